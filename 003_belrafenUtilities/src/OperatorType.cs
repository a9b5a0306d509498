using System;

namespace belrafen.Utilities
{
    /// <summary>
    /// 論理演算子の種類を定義する値。
    /// </summary>
    [Serializable]
    public enum OperatorType : byte
    {
        /// <summary>
        /// なし。
        /// </summary>
        None,

        /// <summary>
        /// 論理積。
        /// </summary>
        And,

        /// <summary>
        /// 論理和。
        /// </summary>
        Or,

        /// <summary>
        /// 排他的論理和。
        /// </summary>
        Xor,
    }
}
