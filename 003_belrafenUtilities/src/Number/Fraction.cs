using System;

namespace belrafen.Utilities.Number
{
    /// <summary>
    /// 数値の端数処理を行うメソッドを提供します。
    /// </summary>
    public static class Fraction
    {
        /// <summary>
        /// 小数部を切り捨てた整数部（0 方向への切り捨て）を返します。
        /// </summary>
        /// <param name="value">対象の値</param>
        /// <returns>整数部</returns>
        public static double Fix(double value)
        {
            return Math.Truncate(value);
        }
    }
}
