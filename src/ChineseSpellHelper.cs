/*
 * Turns Chinese text into pinyin through an ICU4N transliterator, one piece per code point joined
 * by the separator; the option flags pick tone marks or plain ASCII, "?" for Han characters
 * without a reading, and first letters only.
 */
using System.Collections.Generic;
using System.Text;
using ICU4N.Globalization;
using ICU4N.Text;

namespace LBSQQGetAreas
{
    public static class ChineseSpellHelper
    {
        /// <summary>
        /// 汉字转拼音：每个汉字一个音节，以separator连接
        /// </summary>
        public static string MakeSpellCode(string text, string separator, SpellOptions options)
        {
            Transliterator transliterator = Transliterator.GetInstance((options & SpellOptions.EnableUnicodeLetter) != 0 ? "Han-Latin" : "Han-Latin; Latin-ASCII");
            List<string> syllables = new List<string>();
            // Runes keep a character outside the BMP, such as 𬇙, as one piece rather than two
            // surrogate halves.
            foreach (Rune rune in text.EnumerateRunes())
            {
                string syllable = transliterator.Transliterate(rune.ToString());
                // An unchanged result means no reading was found; this runs before the
                // first-letter step, so an unknown Han character still gives "?".
                if (syllable == rune.ToString() && UScript.GetScript(rune.Value) == UScript.Han && (options & SpellOptions.TranslateUnknowWordToInterrogation) != 0)
                {
                    syllable = "?";
                }
                if ((options & SpellOptions.FirstLetterOnly) != 0)
                {
                    syllable = Rune.GetRuneAt(syllable, 0).ToString();
                }
                syllables.Add(syllable);
            }
            return string.Join(separator, syllables);
        }
    }
}
