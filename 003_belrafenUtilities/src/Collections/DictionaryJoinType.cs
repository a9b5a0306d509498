using System;
using System.Collections;
using System.Collections.Generic;

namespace belrafen.Utilities.Collections
{
	/// <summary>
	/// System.Collections.Generic.IDictionary コレクションの結合操作を定義する値。
	/// </summary>
    [Serializable]
    public enum DictionaryJoinType : byte
    {
        /// <summary>
        /// 先勝法。指定された２つの Dictionary 内に存在するキーが見つかった時、基準となる Dictionary に登録する。
        /// </summary>
		FirstWinning,

        /// <summary>
        /// 後勝法。指定された２つの Dictionary 内に存在するキーが見つかった時、結合しようとする Dictionary に登録し直す。
        /// </summary>
        LastWinning,

		/// <summary>
		/// ArgumentException をスローする。
		/// </summary>
		RaiseException,
    }
}
