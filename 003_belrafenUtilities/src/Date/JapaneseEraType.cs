namespace belrafen.Utilities.Date
{
    /// <summary>
    /// 和暦日付(元号)を定義する値。
    /// </summary>
    public enum JapaneseEraType
    {
        /// <summary>
        /// 明治（略称 : M または メ）。
        /// <para>対応期間：明治元年 (1868年) 9月8日から 明治 45年 (1912年) 7月29日 まで。</para>
        /// </summary>
        MeijiEra = 0,

        /// <summary>
        /// 大正（略称 : T または タ）。
        /// <para>対応期間：大正元年 (1912年) 7月30日から 大正 15年 (1926年) 12月24日 まで。</para>
        /// </summary>
        TaishoEra,

        /// <summary>
        /// 昭和（略称 : S または シ）。
        /// <para>対応期間：昭和元年 (1926年) 12月25日から 昭和 64年 (1989年) 1月7日 まで。</para>
        /// </summary>
        ShowaEra,

        /// <summary>
        /// 平成（略称 : H または ヘ）。
        /// <para>対応期間：平成元年 (1989年) 1月8日から。</para>
        /// </summary>
        HeiseiEra,
    }
}
