using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;

namespace belrafen.Utilities.Database
{
	/// <summary>
	/// データ型のコンバータです。
	/// </summary>
	public static class DataConverter
	{
		#region メソッドの定義
		/* メソッドの定義
		===========================================*/

		/// <summary>
		/// オブジェクトを指定の型に変換します。
		/// </summary>
		/// <param name="value">オブジェクト</param>
		/// <param name="nullValue">nullの代わりの値</param>
		/// <returns>値</returns>
		public static bool GetBool(object value, bool nullValue)
		{
			// Both null and DBNull map to nullValue, so database fields and ordinary objects can
			// be passed alike; any other value goes to Convert, which throws when the value cannot
			// be converted.
			if (value == null || Convert.IsDBNull(value))
			{
				return nullValue;
			}

			// Convert.ToBoolean accepts "True"/"False" strings in any case and treats any non-zero
			// number as true.
			return Convert.ToBoolean(value);
		}

		/// <summary>
		/// オブジェクトを指定の型に変換します。
		/// </summary>
		/// <param name="value">オブジェクト</param>
		/// <returns>値</returns>
		public static bool GetBool(object value)
		{
			return GetBool(value, false);
		}

		/// <summary>
		/// オブジェクトを指定の型に変換します。
		/// </summary>
		/// <param name="value">オブジェクト</param>
		/// <param name="nullValue">nullの代わりの値</param>
		/// <returns>値</returns>
		public static char GetChar(object value, char nullValue)
		{
			if (value == null || Convert.IsDBNull(value))
			{
				return nullValue;
			}

			// The value is turned into text and its first character is taken, e.g. 123 gives '1';
			// an empty string gives nullValue.
			string s = GetString(value, string.Empty);
			if (s.Length == 0)
			{
				return nullValue;
			}

			return s[0];
		}

		/// <summary>
		/// オブジェクトを指定の型に変換します。
		/// </summary>
		/// <param name="value">オブジェクト</param>
		/// <returns>値</returns>
		public static char GetChar(object value)
		{
			// '\0' stands for null here, so a real '\0' value cannot be told apart from a null
			// one.
			return GetChar(value, '\0');
		}

		/// <summary>
		/// オブジェクトを指定の型に変換します。
		/// </summary>
		/// <param name="value">オブジェクト</param>
		/// <param name="nullValue">nullの代わりの値</param>
		/// <returns>値</returns>
		public static string GetString(object value, string nullValue)
		{
			if (value == null || Convert.IsDBNull(value))
			{
				return nullValue;
			}

			// Convert.ToString formats numbers and dates with the current culture.
			return Convert.ToString(value);
		}

		/// <summary>
		/// オブジェクトを指定の型に変換します。
		/// </summary>
		/// <param name="value">オブジェクト</param>
		/// <returns>値</returns>
		public static string GetString(object value)
		{
			return GetString(value, string.Empty);
		}

		/// <summary>
		/// オブジェクトを指定の型に変換します。
		/// </summary>
		/// <param name="value">オブジェクト</param>
		/// <param name="nullValue">nullの代わりの値</param>
		/// <returns>値</returns>
		public static DateTime GetDateTime(object value, DateTime nullValue)
		{
			if (value == null || Convert.IsDBNull(value))
			{
				return nullValue;
			}

			// Strings are parsed with the current culture, so the same text can give different
			// dates on different machines.
			return Convert.ToDateTime(value);
		}

		/// <summary>
		/// オブジェクトを指定の型に変換します。
		/// </summary>
		/// <param name="value">オブジェクト</param>
		/// <returns>値</returns>
		public static DateTime GetDateTime(object value)
		{
			// DateTime.MinValue stands for null; callers must compare against it to detect a
			// missing value.
			return GetDateTime(value, DateTime.MinValue);
		}

		/// <summary>
		/// オブジェクトを指定の型に変換します。
		/// </summary>
		/// <param name="value">オブジェクト</param>
		/// <param name="nullValue">nullの代わりの値</param>
		/// <returns>値</returns>
		public static byte GetByte(object value, byte nullValue)
		{
			if (value == null || Convert.IsDBNull(value))
			{
				return nullValue;
			}

			// Values outside 0 to 255 throw OverflowException; fractional values are rounded to
			// the nearest even number, e.g. 2.5 gives 2 and 3.5 gives 4.
			return Convert.ToByte(value);
		}

		/// <summary>
		/// オブジェクトを指定の型に変換します。
		/// </summary>
		/// <param name="value">オブジェクト</param>
		/// <returns>値</returns>
		public static byte GetByte(object value)
		{
			return GetByte(value, 0);
		}

		/// <summary>
		/// オブジェクトを指定の型に変換します。
		/// </summary>
		/// <param name="value">オブジェクト</param>
		/// <param name="nullValue">nullの代わりの値</param>
		/// <returns>値</returns>
		public static short GetShort(object value, short nullValue)
		{
			if (value == null || Convert.IsDBNull(value))
			{
				return nullValue;
			}

			// Values outside the Int16 range throw OverflowException; fractions round to even as
			// in GetByte.
			return Convert.ToInt16(value);
		}

		/// <summary>
		/// オブジェクトを指定の型に変換します。
		/// </summary>
		/// <param name="value">オブジェクト</param>
		/// <returns>値</returns>
		public static short GetShort(object value)
		{
			return GetShort(value, 0);
		}

		/// <summary>
		/// オブジェクトを指定の型に変換します。
		/// </summary>
		/// <param name="value">オブジェクト</param>
		/// <param name="nullValue">nullの代わりの値</param>
		/// <returns>値</returns>
		public static int GetInt(object value, int nullValue)
		{
			if (value == null || Convert.IsDBNull(value))
			{
				return nullValue;
			}

			// Fractions round to even, e.g. 2.5 gives 2 and 3.5 gives 4; values outside the Int32
			// range throw OverflowException.
			return Convert.ToInt32(value);
		}

		/// <summary>
		/// オブジェクトを指定の型に変換します。
		/// </summary>
		/// <param name="value">オブジェクト</param>
		/// <returns>値</returns>
		public static int GetInt(object value)
		{
			return GetInt(value, 0);
		}

		/// <summary>
		/// オブジェクトを指定の型に変換します。
		/// </summary>
		/// <param name="value">オブジェクト</param>
		/// <param name="nullValue">nullの代わりの値</param>
		/// <returns>値</returns>
		public static long GetLong(object value, long nullValue)
		{
			if (value == null || Convert.IsDBNull(value))
			{
				return nullValue;
			}

			// Values outside the Int64 range throw OverflowException.
			return Convert.ToInt64(value);
		}

		/// <summary>
		/// オブジェクトを指定の型に変換します。
		/// </summary>
		/// <param name="value">オブジェクト</param>
		/// <returns>値</returns>
		public static long GetLong(object value)
		{
			return GetLong(value, 0L);
		}

		/// <summary>
		/// オブジェクトを指定の型に変換します。
		/// </summary>
		/// <param name="value">オブジェクト</param>
		/// <param name="nullValue">nullの代わりの値</param>
		/// <returns>値</returns>
		public static decimal GetDecimal(object value, decimal nullValue)
		{
			if (value == null || Convert.IsDBNull(value))
			{
				return nullValue;
			}

			return Convert.ToDecimal(value);
		}

		/// <summary>
		/// オブジェクトを指定の型に変換します。
		/// </summary>
		/// <param name="value">オブジェクト</param>
		/// <returns>値</returns>
		public static decimal GetDecimal(object value)
		{
			// A zero default means a null and a real zero look the same to the caller.
			return GetDecimal(value, 0);
		}

		/// <summary>
		/// オブジェクトを指定の型に変換します。
		/// </summary>
		/// <param name="value">オブジェクト</param>
		/// <param name="nullValue">nullの代わりの値</param>
		/// <returns>値</returns>
		public static double GetDouble(object value, double nullValue)
		{
			if (value == null || Convert.IsDBNull(value))
			{
				return nullValue;
			}

			return Convert.ToDouble(value);
		}

		/// <summary>
		/// オブジェクトを指定の型に変換します。
		/// </summary>
		/// <param name="value">オブジェクト</param>
		/// <returns>値</returns>
		public static double GetDouble(object value)
		{
			return GetDouble(value, 0);
		}

		/// <summary>
		/// オブジェクトを指定の型に変換します。
		/// </summary>
		/// <param name="value">オブジェクト</param>
		/// <param name="nullValue">nullの代わりの値</param>
		/// <returns>値</returns>
		public static Guid GetGuid(object value, Guid nullValue)
		{
			if (value == null || Convert.IsDBNull(value))
			{
				return nullValue;
			}

			// This is a direct unbox with no conversion, so a string or byte array throws
			// InvalidCastException.
			return (Guid)value;
		}

		/// <summary>
		/// オブジェクトを指定の型に変換します。
		/// </summary>
		/// <param name="value">オブジェクト</param>
		/// <returns>値</returns>
		public static Guid GetGuid(object value)
		{
			return GetGuid(value, Guid.Empty);
		}


		/// <summary>
		/// オブジェクトを指定の型に変換します。
		/// </summary>
		/// <param name="value">オブジェクト</param>
		/// <param name="nullValue">nullの代わりの値</param>
		/// <returns>値</returns>
		public static object GetObject(object value, object nullValue)
		{
			if (value == null || Convert.IsDBNull(value))
			{
				return nullValue;
			}

			// The value is returned as the same reference, not converted.
			return value;
		}

		/// <summary>
		/// オブジェクトを指定の型に変換します。
		/// </summary>
		/// <param name="value">オブジェクト</param>
		/// <returns>値</returns>
		public static object GetObject(object value)
		{
			return GetObject(value, null);
		}

		#endregion
	}
}
