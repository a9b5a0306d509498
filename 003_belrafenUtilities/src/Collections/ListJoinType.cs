using System;
using System.Collections;

namespace belrafen.Utilities.Collections
{
	/// <summary>
	/// <see cref="System.Collections.IList"/> コレクションの結合操作を定義する値。
	/// </summary>
    [Serializable]
    public enum ListJoinType : byte
    {
        /// <summary>
        /// すべて結合する。
        /// </summary>
        Join,

        /// <summary>
        /// 重複を許容しない。重複が認められた場合は結合しない。
        /// </summary>
        Cancel,

		/// <summary>
		/// ArgumentException をスローする。
		/// </summary>
		RaiseException,
    }
}
