namespace LBSQQGetAreas
{
    /// <summary>
    /// Each value is a single bit, so options can be OR-ed together.
    /// </summary>
    public enum SpellOptions
    {
        /// <summary>
        /// 是否只提取首字母
        /// </summary>
        FirstLetterOnly = 0x0001,

        /// <summary>
        /// 遇到未知的汉字字符,是否转换成问号
        /// </summary>
        TranslateUnknowWordToInterrogation = 0x0002,

        /// <summary>
        /// 是否使用Unicode增强字符,如带声调的拼音字母
        /// </summary>
        EnableUnicodeLetter = 0x0004,
    }
}
