/*
 * Holds one message shown on screen as an unchangeable value whose constructor sets every
 * property, each with a private setter.
 */
namespace belrafen.Models
{
    /// <summary>
    /// 画面に表示するメッセージ情報です。
    /// </summary>
    public class Message
    {
        /// <summary>
        /// メッセージ情報を初期化します。
        /// </summary>
        public Message(int messageId, string messageKey, string messageText, string messageCope)
        {
            // Arguments land in the properties in the same order, unchecked, so null or empty text
            // is kept as passed.
            this.MessageId = messageId;
            this.MessageKey = messageKey;
            this.MessageText = messageText;
            this.MessageCope = messageCope;
        }

        /// <summary>メッセージID</summary>
        public int MessageId { get; private set; }
        /// <summary>メッセージキー</summary>
        public string MessageKey { get; private set; }
        /// <summary>メッセージ本文</summary>
        public string MessageText { get; private set; }
        /// <summary>対処方法</summary>
        public string MessageCope { get; private set; }
    }
}
