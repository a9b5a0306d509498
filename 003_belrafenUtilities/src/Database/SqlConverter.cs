using System;
using System.Text;
using System.Data.SqlClient;
using System.Data.SqlTypes;

namespace belrafen.Utilities.Database
{
	/// <summary>
	/// SQL Server のデータ型コンバータです。
	/// </summary>
	public static class SqlConverter
	{
		#region メソッドの定義
		/* メソッドの定義
		===========================================*/

		/// <summary>
		/// SqlDataReader の列値を指定の型で抽出します。
		/// </summary>
		/// <param name="dataReader">SqlDataReader</param>
		/// <param name="name">列名</param>
		/// <param name="nullValue">null の代わりの値</param>
		/// <returns>値</returns>
		public static bool GetBool(SqlDataReader dataReader, string name, bool nullValue)
		{
			try
			{
				// A closed reader returns nullValue instead of throwing.
				if (dataReader.IsClosed)
				{
					return nullValue;
				}

				/* カラム index の抽出
				===========================================*/
				int index = dataReader.GetOrdinal(name);

				/* データ
				===========================================*/
				if (dataReader.IsDBNull(index))
				{
					return nullValue;
				}
				else
				{
					try
					{
						// The typed getter does no conversion; on InvalidCastException the
						// SqlTypes getter is tried, and whatever it throws reaches the caller.
						return dataReader.GetBoolean(index);
					}
					catch (InvalidCastException)
					{
						return dataReader.GetSqlBoolean(index).Value;
					}
				}
			}
			catch
			{
				// The bare rethrow keeps the original stack trace.
				throw;
			}
		}

		/// <summary>
		/// SqlDataReader の列値を指定の型で抽出します。
		/// </summary>
		/// <param name="dataReader">SqlDataReader</param>
		/// <param name="name">列名</param>
		/// <returns>値</returns>
		public static bool GetBool(SqlDataReader dataReader, string name)
		{
			try
			{
				return GetBool(dataReader, name, false);
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// SqlDataReader の列値を指定の型で抽出します。
		/// </summary>
		/// <param name="dataReader">SqlDataReader</param>
		/// <param name="name">列名</param>
		/// <param name="nullValue">null の代わりの値</param>
		/// <returns>値</returns>
		public static char GetChar(SqlDataReader dataReader, string name, char nullValue)
		{
			try
			{
				if (dataReader.IsClosed)
				{
					return nullValue;
				}

				/* カラム index の抽出
				===========================================*/
				int index = dataReader.GetOrdinal(name);

				/* データ
				===========================================*/
				if (dataReader.IsDBNull(index))
				{
					return nullValue;
				}
				else
				{
					// A column that is not character data throws here, before the fallback is
					// reached.
					string s	= dataReader.GetString(index);
					if (s == null)
					{
						s		= dataReader.GetSqlString(index).Value;
					}

					if (s.Length == 0)
					{
						return nullValue;
					}
					else
					{
						// Only the first character is kept, e.g. "ABC" gives 'A'.
						return s[0];
					}
				}
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// SqlDataReader の列値を指定の型で抽出します。
		/// </summary>
		/// <param name="dataReader">SqlDataReader</param>
		/// <param name="name">列名</param>
		/// <returns>値</returns>
		public static char GetChar(SqlDataReader dataReader, string name)
		{
			try
			{
				return GetChar(dataReader, name, '\0');
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// SqlDataReader の列値を指定の型で抽出します。
		/// </summary>
		/// <param name="dataReader">SqlDataReader</param>
		/// <param name="name">列名</param>
		/// <param name="nullValue">null の代わりの値</param>
		/// <returns>値</returns>
		public static string GetString(SqlDataReader dataReader, string name, string nullValue)
		{
			try
			{
				if (dataReader.IsClosed)
				{
					return nullValue;
				}

				/* カラム index の抽出
				===========================================*/
				int index = dataReader.GetOrdinal(name);

				/* データ
				===========================================*/
				if (dataReader.IsDBNull(index))
				{
					return nullValue;
				}
				else
				{
					try
					{
						return dataReader.GetString(index);
					}
					catch (InvalidCastException)
					{
						return dataReader.GetSqlString(index).Value;
					}
				}
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// SqlDataReader の列値を指定の型で抽出します。
		/// </summary>
		/// <param name="dataReader">SqlDataReader</param>
		/// <param name="name">列名</param>
		/// <returns>値</returns>
		public static string GetString(SqlDataReader dataReader, string name)
		{
			try
			{
				return GetString(dataReader, name, string.Empty);
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// SqlDataReader の列値を指定の型で抽出します。
		/// </summary>
		/// <param name="dataReader">SqlDataReader</param>
		/// <param name="name">列名</param>
		/// <param name="nullValue">null の代わりの値</param>
		/// <returns>値</returns>
		public static DateTime GetDateTime(SqlDataReader dataReader, string name, DateTime nullValue)
		{
			try
			{
				if (dataReader.IsClosed)
				{
					return nullValue;
				}

				/* カラム index の抽出
				===========================================*/
				int index = dataReader.GetOrdinal(name);

				/* データ
				===========================================*/
				if (dataReader.IsDBNull(index))
				{
					return nullValue;
				}
				else
				{
					try
					{
						return dataReader.GetDateTime(index);
					}
					catch (InvalidCastException)
					{
						return dataReader.GetSqlDateTime(index).Value;
					}
				}
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// SqlDataReader の列値を指定の型で抽出します。
		/// </summary>
		/// <param name="dataReader">SqlDataReader</param>
		/// <param name="name">列名</param>
		/// <returns>値</returns>
		public static DateTime GetDateTime(SqlDataReader dataReader, string name)
		{
			try
			{
				return GetDateTime(dataReader, name, DateTime.MinValue);
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// SqlDataReader の列値を指定の型で抽出します。
		/// </summary>
		/// <param name="dataReader">SqlDataReader</param>
		/// <param name="name">列名</param>
		/// <param name="nullValue">null の代わりの値</param>
		/// <returns>値</returns>
		public static byte GetByte(SqlDataReader dataReader, string name, byte nullValue)
		{
			try
			{
				if (dataReader.IsClosed)
				{
					return nullValue;
				}

				/* カラム index の抽出
				===========================================*/
				int index = dataReader.GetOrdinal(name);

				/* データ
				===========================================*/
				if (dataReader.IsDBNull(index))
				{
					return nullValue;
				}
				else
				{
					try
					{
						return dataReader.GetByte(index);
					}
					catch (InvalidCastException)
					{
						return dataReader.GetSqlByte(index).Value;
					}
				}
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// SqlDataReader の列値を指定の型で抽出します。
		/// </summary>
		/// <param name="dataReader">SqlDataReader</param>
		/// <param name="name">列名</param>
		/// <returns>値</returns>
		public static byte GetByte(SqlDataReader dataReader, string name)
		{
			try
			{
				return GetByte(dataReader, name, 0);
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// SqlDataReader の列値を指定の型で抽出します。
		/// </summary>
		/// <param name="dataReader">SqlDataReader</param>
		/// <param name="name">列名</param>
		/// <param name="size">値のサイズ</param>
		/// <param name="nullValue">null の代わりの値</param>
		/// <returns>値</returns>
		public static byte[] GetBytes(SqlDataReader dataReader, string name, long size, byte[] nullValue)
		{
			try
			{
				// The buffer is allocated before any other check, so size must be non-negative
				// even when the reader is closed.
				byte[] value	= new byte[size];
				long len = 0;
				if (dataReader.IsClosed)
				{
					return nullValue;
				}

				/* カラム index の抽出
				===========================================*/
				int index = dataReader.GetOrdinal(name);

				/* データ
				===========================================*/
				if (dataReader.IsDBNull(index))
				{
					return nullValue;
				}
				else
				{
					// At most size bytes are read from offset 0; a longer value is cut at size
					// bytes, and a shorter one leaves zero bytes after its end.
					len		= dataReader.GetBytes(index, 0, value, 0, value.Length);
					if (len == 0)
					{
						// When nothing was read, e.g. for an empty value or a size of 0, the whole
						// value is fetched instead, and the array length then matches the stored
						// value.
						value	= dataReader.GetSqlBytes(index).Value;
					}

					return value;
				}
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// SqlDataReader の列値を指定の型で抽出します。
		/// </summary>
		/// <param name="dataReader">SqlDataReader</param>
		/// <param name="name">列名</param>
		/// <param name="size">値のサイズ</param>
		/// <returns>値</returns>
		public static byte[] GetBytes(SqlDataReader dataReader, string name, long size)
		{
			try
			{
				byte[] value	= new byte[size];
				return GetBytes(dataReader, name, size, value);
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// SqlDataReader の列値を指定の型で抽出します。
		/// </summary>
		/// <param name="dataReader">SqlDataReader</param>
		/// <param name="name">列名</param>
		/// <param name="nullValue">null の代わりの値</param>
		/// <returns>値</returns>
		public static short GetShort(SqlDataReader dataReader, string name, short nullValue)
		{
			try
			{
				if (dataReader.IsClosed)
				{
					return nullValue;
				}

				/* カラム index の抽出
				===========================================*/
				int index = dataReader.GetOrdinal(name);

				/* データ
				===========================================*/
				if (dataReader.IsDBNull(index))
				{
					return nullValue;
				}
				else
				{
					try
					{
						return dataReader.GetInt16(index);
					}
					catch (InvalidCastException)
					{
						return dataReader.GetSqlInt16(index).Value;
					}
				}
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// SqlDataReader の列値を指定の型で抽出します。
		/// </summary>
		/// <param name="dataReader">SqlDataReader</param>
		/// <param name="name">列名</param>
		/// <returns>値</returns>
		public static short GetShort(SqlDataReader dataReader, string name)
		{
			try
			{
				return GetShort(dataReader, name, 0);
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// SqlDataReader の列値を指定の型で抽出します。
		/// </summary>
		/// <param name="dataReader">SqlDataReader</param>
		/// <param name="name">列名</param>
		/// <param name="nullValue">null の代わりの値</param>
		/// <returns>値</returns>
		public static int GetInt(SqlDataReader dataReader, string name, int nullValue)
		{
			try
			{
				if (dataReader.IsClosed)
				{
					return nullValue;
				}

				/* カラム index の抽出
				===========================================*/
				int index = dataReader.GetOrdinal(name);

				/* データ
				===========================================*/
				if (dataReader.IsDBNull(index))
				{
					return nullValue;
				}
				else
				{
					try
					{
						return dataReader.GetInt32(index);
					}
					catch (InvalidCastException)
					{
						return dataReader.GetSqlInt32(index).Value;
					}
				}
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// SqlDataReader の列値を指定の型で抽出します。
		/// </summary>
		/// <param name="dataReader">SqlDataReader</param>
		/// <param name="name">列名</param>
		/// <returns>値</returns>
		public static int GetInt(SqlDataReader dataReader, string name)
		{
			try
			{
				return GetInt(dataReader, name, 0);
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// SqlDataReader の列値を指定の型で抽出します。
		/// </summary>
		/// <param name="dataReader">SqlDataReader</param>
		/// <param name="name">列名</param>
		/// <param name="nullValue">null の代わりの値</param>
		/// <returns>値</returns>
		public static long GetLong(SqlDataReader dataReader, string name, long nullValue)
		{
			try
			{
				if (dataReader.IsClosed)
				{
					return nullValue;
				}

				/* カラム index の抽出
				===========================================*/
				int index = dataReader.GetOrdinal(name);

				/* データ
				===========================================*/
				if (dataReader.IsDBNull(index))
				{
					return nullValue;
				}
				else
				{
					try
					{
						return dataReader.GetInt64(index);
					}
					catch (InvalidCastException)
					{
						return dataReader.GetSqlInt64(index).Value;
					}
				}
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// SqlDataReader の列値を指定の型で抽出します。
		/// </summary>
		/// <param name="dataReader">SqlDataReader</param>
		/// <param name="name">列名</param>
		/// <returns>値</returns>
		public static long GetLong(SqlDataReader dataReader, string name)
		{
			try
			{
				return GetLong(dataReader, name, 0L);
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// SqlDataReader の列値を指定の型で抽出します。
		/// </summary>
		/// <param name="dataReader">SqlDataReader</param>
		/// <param name="name">列名</param>
		/// <param name="nullValue">null の代わりの値</param>
		/// <returns>値</returns>
		public static double GetDouble(SqlDataReader dataReader, string name, double nullValue)
		{
			try
			{
				if (dataReader.IsClosed)
				{
					return nullValue;
				}

				/* カラム index の抽出
				===========================================*/
				int index = dataReader.GetOrdinal(name);

				/* データ
				===========================================*/
				if (dataReader.IsDBNull(index))
				{
					return nullValue;
				}
				else
				{
					try
					{
						return dataReader.GetDouble(index);
					}
					catch (InvalidCastException)
					{
						return dataReader.GetSqlDouble(index).Value;
					}
				}
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// SqlDataReader の列値を指定の型で抽出します。
		/// </summary>
		/// <param name="dataReader">SqlDataReader</param>
		/// <param name="name">列名</param>
		/// <returns>値</returns>
		public static double GetDouble(SqlDataReader dataReader, string name)
		{
			try
			{
				return GetDouble(dataReader, name, 0);
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// SqlDataReader の列値を指定の型で抽出します。
		/// </summary>
		/// <param name="dataReader">SqlDataReader</param>
		/// <param name="name">列名</param>
		/// <param name="nullValue">null の代わりの値</param>
		/// <returns>値</returns>
		public static float GetFloat(SqlDataReader dataReader, string name, float nullValue)
		{
			try
			{
				if (dataReader.IsClosed)
				{
					return nullValue;
				}

				/* カラム index の抽出
				===========================================*/
				int index = dataReader.GetOrdinal(name);

				/* データ
				===========================================*/
				if (dataReader.IsDBNull(index))
				{
					return nullValue;
				}
				else
				{
					try
					{
						// Unlike most getters here, this catch takes any exception, not only
						// InvalidCastException, before the SqlSingle fallback.
						return dataReader.GetFloat(index);
					}
					catch
					{
						return dataReader.GetSqlSingle(index).Value;
					}
				}
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// SqlDataReader の列値を指定の型で抽出します。
		/// </summary>
		/// <param name="dataReader">SqlDataReader</param>
		/// <param name="name">列名</param>
		/// <returns>値</returns>
		public static float GetFloat(SqlDataReader dataReader, string name)
		{
			return GetFloat(dataReader, name, 0);
		}

		/// <summary>
		/// SqlDataReader の列値を指定の型で抽出します。
		/// </summary>
		/// <param name="dataReader">SqlDataReader</param>
		/// <param name="name">列名</param>
		/// <param name="nullValue">null の代わりの値</param>
		/// <returns>値</returns>
		public static decimal GetDecimal(SqlDataReader dataReader, string name, decimal nullValue)
		{
			try
			{
				if (dataReader.IsClosed)
				{
					return nullValue;
				}

				/* カラム index の抽出
				===========================================*/
				int index = dataReader.GetOrdinal(name);

				/* データ
				===========================================*/
				if (dataReader.IsDBNull(index))
				{
					return nullValue;
				}
				else
				{
					try
					{
						return dataReader.GetDecimal(index);
					}
					catch
					{
						// Any exception from GetDecimal leads to a second read as SqlMoney.
						return dataReader.GetSqlMoney(index).Value;
					}
				}
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// SqlDataReader の列値を指定の型で抽出します。
		/// </summary>
		/// <param name="dataReader">SqlDataReader</param>
		/// <param name="name">列名</param>
		/// <returns>値</returns>
		public static decimal GetDecimal(SqlDataReader dataReader, string name)
		{
			try
			{
				return GetDecimal(dataReader, name, 0);
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// SqlDataReader の列値を指定の型で抽出します。
		/// </summary>
		/// <param name="dataReader">SqlDataReader</param>
		/// <param name="name">列名</param>
		/// <param name="nullValue">null の代わりの値</param>
		/// <returns>値</returns>
		public static Guid GetGuid(SqlDataReader dataReader, string name, Guid nullValue)
		{
			try
			{
				if (dataReader.IsClosed)
				{
					return nullValue;
				}

				/* カラム index の抽出
				===========================================*/
				int index = dataReader.GetOrdinal(name);

				/* データ
				===========================================*/
				if (dataReader.IsDBNull(index))
				{
					return nullValue;
				}
				else
				{
					try
					{
						return dataReader.GetGuid(index);
					}
					catch (InvalidCastException)
					{
						return dataReader.GetSqlGuid(index).Value;
					}
				}
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// SqlDataReader の列値を指定の型で抽出します。
		/// </summary>
		/// <param name="dataReader">SqlDataReader</param>
		/// <param name="name">列名</param>
		/// <returns>値</returns>
		public static Guid GetGuid(SqlDataReader dataReader, string name)
		{
			return GetGuid(dataReader, name, Guid.Empty);
		}

		/// <summary>
		/// SqlDataReader の列値を指定の型で抽出します。
		/// </summary>
		/// <param name="dataReader">SqlDataReader</param>
		/// <param name="name">列名</param>
		/// <param name="nullValue">null の代わりの値</param>
		/// <returns>値</returns>
		public static DateTimeOffset GetDateTimeOffset(SqlDataReader dataReader, string name, DateTimeOffset nullValue)
		{
			try
			{
				if (dataReader.IsClosed)
				{
					return nullValue;
				}

				/* カラム index の抽出
				===========================================*/
				int index = dataReader.GetOrdinal(name);

				/* データ
				===========================================*/
				if (dataReader.IsDBNull(index))
				{
					return nullValue;
				}
				else
				{
					// There is no SqlTypes fallback here; a non-datetimeoffset column throws to
					// the caller.
					return dataReader.GetDateTimeOffset(index);
				}
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// SqlDataReader の列値を指定の型で抽出します。
		/// </summary>
		/// <param name="dataReader">SqlDataReader</param>
		/// <param name="name">列名</param>
		/// <returns>値</returns>
		public static DateTimeOffset GetDateTimeOffset(SqlDataReader dataReader, string name)
		{
			return GetDateTimeOffset(dataReader, name, DateTimeOffset.MinValue);
		}

		/// <summary>
		/// SqlDataReader の列値を指定の型で抽出します。
		/// </summary>
		/// <param name="dataReader">SqlDataReader</param>
		/// <param name="name">列名</param>
		/// <param name="nullValue">null の代わりの値</param>
		/// <returns>値</returns>
		public static object GetObject(SqlDataReader dataReader, string name, object nullValue)
		{
			try
			{
				if (dataReader.IsClosed)
				{
					return nullValue;
				}

				/* カラム index の抽出
				===========================================*/
				int index = dataReader.GetOrdinal(name);

				/* データ
				===========================================*/
				if (dataReader.IsDBNull(index))
				{
					return nullValue;
				}
				else
				{
					try
					{
						// GetValue returns a CLR type while the fallback returns a SqlTypes value,
						// so callers may receive either kind.
						return dataReader.GetValue(index);
					}
					catch (InvalidCastException)
					{
						return dataReader.GetSqlValue(index);
					}
				}
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// SqlDataReader の列値を指定の型で抽出します。
		/// </summary>
		/// <param name="dataReader">SqlDataReader</param>
		/// <param name="name">列名</param>
		public static object GetObject(SqlDataReader dataReader, string name)
		{
			try
			{
				return GetObject(dataReader, name, null);
			}
			catch
			{
				throw;
			}
		}
		#endregion
	}
}
