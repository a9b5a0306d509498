/*
 * Holds the guide text for one screen as an unchangeable value: the constructor copies its six
 * arguments into properties whose setters are private, so nothing outside the class can alter them
 * after construction.
 */
namespace belrafen.Models
{
    /// <summary>
    /// 画面のガイド情報です。
    /// </summary>
    public class Guide
    {
        /// <summary>
        /// ガイド情報を初期化します。
        /// </summary>
        public Guide(int guideId, string guideKey, string guideTitle, string guideDescription, string guideReference, string guideOthers)
        {
            // Each argument is stored exactly as given; null or empty strings are kept as they
            // are, with no check or trimming.
            this.GuideId = guideId;
            this.GuideKey = guideKey;
            this.GuideTitle = guideTitle;
            this.GuideDescription = guideDescription;
            this.GuideReference = guideReference;
            this.GuideOthers = guideOthers;
        }

        /// <summary>ガイドID</summary>
        public int GuideId { get; private set; }
        /// <summary>ガイドキー</summary>
        public string GuideKey { get; private set; }
        /// <summary>タイトル</summary>
        public string GuideTitle { get; private set; }
        /// <summary>説明</summary>
        public string GuideDescription { get; private set; }
        /// <summary>参照</summary>
        public string GuideReference { get; private set; }
        /// <summary>その他</summary>
        public string GuideOthers { get; private set; }
    }
}
