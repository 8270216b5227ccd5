/*
 * Pins the MakeSpellCode output for each option flag on one sample place name and on a rare
 * character.
 */
using Xunit;

namespace LBSQQGetAreas.Tests
{
    public class ChineseSpellHelperTests
    {
        [Fact]
        public void MakeSpellCodeFollowsItsOptions()
        {
            Assert.Equal("dōng,chéng,qū", ChineseSpellHelper.MakeSpellCode("东城区", ",", SpellOptions.EnableUnicodeLetter));
            Assert.Equal("dong,cheng,qu", ChineseSpellHelper.MakeSpellCode("东城区", ",", 0));
            Assert.Equal("d,c,q", ChineseSpellHelper.MakeSpellCode("东城区", ",", SpellOptions.FirstLetterOnly));
            // 𬇙 gets no reading, so it passes through as itself unless the interrogation flag
            // turns it into "?"; the space separator still splits it from "shui".
            Assert.Equal("𬇙 shui", ChineseSpellHelper.MakeSpellCode("𬇙水", " ", 0));
            Assert.Equal("? shui", ChineseSpellHelper.MakeSpellCode("𬇙水", " ", SpellOptions.TranslateUnknowWordToInterrogation));
        }
    }
}
