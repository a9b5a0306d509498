/*
 * Finds the smallest and largest numeric values declared by an enum type, and checks whether a
 * value is defined, by wrapping System.Enum. Because this static class is itself named Enum, the
 * framework type is written as System.Enum throughout. Values of signed underlying types are
 * compared as long and all other underlying types as ulong. The extremes therefore come back boxed
 * as long or ulong, not as the enum type.
 */
using System;

namespace belrafen.Utilities
{
    /// <summary>
    /// Enum型に関する操作を行います。
    /// </summary>
    [Serializable()]
    public static class Enum
    {
        /// <summary>
        /// Enum型情報から、列挙型が持つ値のうち、最小値を取得します。
        /// </summary>
        /// <param name="enumType">Enum型情報。</param>
        /// <returns>Enum型情報が持つ最小値。</returns>
        public static object GetMinValue(Type enumType)
        {
            // Enum型情報から、Enum型でなければ例外を発生
            if (enumType.BaseType != typeof(System.Enum))
            {
                // Only types whose direct base type is System.Enum pass this check. A null
                // enumType throws NullReferenceException when BaseType is read.
                throw new ArgumentException("enumType パラメータが不正です。列挙体を指定してください。");
            }

            // Enum型情報から、列挙体に定義されたすべての値を取得
            Array values = System.Enum.GetValues(enumType);

            object result = null;

            // 基になる整数型が符号あるの場合
            if (System.Enum.GetUnderlyingType(enumType) == typeof(sbyte) ||
                System.Enum.GetUnderlyingType(enumType) == typeof(short) ||
                System.Enum.GetUnderlyingType(enumType) == typeof(int) ||
                System.Enum.GetUnderlyingType(enumType) == typeof(long))
            {
                // The first value seeds the search, so an enum with no members throws
                // IndexOutOfRangeException here.
                long minValue = Convert.ToInt64(values.GetValue(0));

                // 型情報配列をループして、最小の値を探す
                for (int i = 1; i < values.Length; i++)
                {
                    if (Convert.ToInt64(values.GetValue(i)).CompareTo(minValue) < 0)
                    {
                        minValue = Convert.ToInt64(values.GetValue(i));
                    }
                }

                result = minValue;
            }
            else
            {
                // Unsigned underlying types take the ulong path, which can hold values above
                // long.MaxValue.
                ulong minValue = Convert.ToUInt64(values.GetValue(0));

                // 型情報配列をループして、最小の値を探す
                for (int i = 1; i < values.Length; i++)
                {
                    if (Convert.ToUInt64(values.GetValue(i)).CompareTo(minValue) < 0)
                    {
                        minValue = Convert.ToUInt64(values.GetValue(i));
                    }
                }

                result = minValue;
            }

            // Example: for members A = -3, B = 5, C = 0 with an int underlying type, this returns
            // the boxed long -3.
            return result;
        }

        /// <summary>
        /// Enum型情報から、列挙型が持つ値のうち、最大値を取得します。
        /// </summary>
        /// <param name="enumType">Enum型情報。</param>
        /// <returns>Enum型情報が持つ最大値。</returns>
        public static object GetMaxValue(Type enumType)
        {
            // Enum型情報から、Enum型でなければ例外を発生
            if (enumType.BaseType != typeof(System.Enum))
            {
                throw new ArgumentException("enumType パラメータが不正です。列挙体を指定してください。");
            }

            // Enum型情報から、列挙体に定義されたすべての値を取得
            Array values = System.Enum.GetValues(enumType);

            object result = null;

            // 基になる整数型が符号あるの場合
            if (System.Enum.GetUnderlyingType(enumType) == typeof(sbyte) ||
                System.Enum.GetUnderlyingType(enumType) == typeof(short) ||
                System.Enum.GetUnderlyingType(enumType) == typeof(int) ||
                System.Enum.GetUnderlyingType(enumType) == typeof(long))
            {
                // This is the same scan as GetMinValue with the comparison reversed. Duplicate
                // values compare equal and do not change the result.
                long maxValue = Convert.ToInt64(values.GetValue(0));

                // 型情報配列をループして、最大の値を探す
                for (int i = 1; i < values.Length; i++)
                {
                    if (Convert.ToInt64(values.GetValue(i)).CompareTo(maxValue) > 0)
                    {
                        maxValue = Convert.ToInt64(values.GetValue(i));
                    }
                }

                result = maxValue;
            }
            else
            {
                ulong maxValue = Convert.ToUInt64(values.GetValue(0));

                // 型情報配列をループして、最大の値を探す
                for (int i = 1; i < values.Length; i++)
                {
                    if (Convert.ToUInt64(values.GetValue(i)).CompareTo(maxValue) > 0)
                    {
                        maxValue = Convert.ToUInt64(values.GetValue(i));
                    }
                }

                result = maxValue;
            }

            return result;
        }

        /// <summary>
        /// 指定した値が列挙体に定義されているかどうかを返します。
        /// </summary>
        /// <param name="enumType">Enum型情報。</param>
        /// <param name="value">確認する値。</param>
        /// <returns>定義されている場合は true。</returns>
        public static bool IsDefined(Type enumType, object value)
        {
            // Delegates directly to System.Enum.IsDefined, so that method's argument rules and
            // exceptions apply unchanged.
            return System.Enum.IsDefined(enumType, value);
        }
    }
}
