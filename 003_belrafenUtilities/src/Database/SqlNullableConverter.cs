/*
 * Reads one named column of the current row of a SqlDataReader and returns it as a nullable value,
 * so a closed reader or a database NULL comes back as null instead of an exception. Most typed
 * getters follow the same order: check IsClosed, turn the column name into an index with
 * GetOrdinal, test IsDBNull, call the matching typed getter, and only if that throws
 * InvalidCastException, call the matching Sql* getter and take its Value. The string, object and
 * byte-array readers hand the work to SqlConverter instead, passing null or the requested size.
 * The reader must already be on a row (advanced with Read) for the getters to return data.
 */
using System;
using System.Text;
using System.Data.SqlClient;
using System.Data.SqlTypes;

namespace belrafen.Utilities.Database
{
    /// <summary>
    /// SqlDataReader の値を、Nullable属性な値に変換する機能を提供します。
    /// </summary>
    public static class SqlNullableConverter
    {
        #region SqlDataReader の値を bool? 値に変換するメソッド
        /// <summary>
        /// <b>SqlDataReader</b> の値を <b>Nullable&lt;bool&gt;</b> に変換して返します。
        /// </summary>
        /// <param name="dataReader"><b>SqlDataReader</b> オブジェクト。</param>
        /// <param name="name">値を取得するフィールドの名前。</param>
        /// <returns><b>SqlDataReader</b> の値を変換した <b>Nullable&lt;bool&gt;</b> オブジェクト。</returns>
        public static bool? GetBool(SqlDataReader dataReader, string name)
        {
            // The try/catch rethrows with a bare throw, which keeps the original exception and its
            // stack trace. Failures such as an unknown column name therefore reach the caller
            // unchanged. The same wrapper is repeated in every other typed getter.
            try
            {
                // A closed reader yields null instead of throwing. A null result from these
                // methods can therefore mean either a closed reader or a database NULL.
                if (dataReader.IsClosed)
                {
                    return null;
                }

                // The name is looked up again on every call. A name that matches no column makes
                // GetOrdinal throw IndexOutOfRangeException, which the outer catch passes on.
                int columnIndex = dataReader.GetOrdinal(name);
                // The NULL test must come before the typed read, because SqlDataReader's typed
                // getters throw SqlNullValueException when the value is NULL.
                if (dataReader.IsDBNull(columnIndex))
                {
                    return null;
                }

                try
                {
                    return dataReader.GetBoolean(columnIndex);
                }
                catch (InvalidCastException)
                {
                    // This line runs only when GetBoolean throws InvalidCastException. Any
                    // exception raised by the SqlBoolean read or its Value leaves the method
                    // through the outer catch.
                    return dataReader.GetSqlBoolean(columnIndex).Value;
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region SqlDataReader の値を char? 値に変換するメソッド
        /// <summary>
        /// <b>SqlDataReader</b> の値を <b>Nullable&lt;char&gt;</b> に変換して返します。
        /// </summary>
        /// <param name="dataReader"><b>SqlDataReader</b> オブジェクト。</param>
        /// <param name="name">値を取得するフィールドの名前。</param>
        /// <returns><b>SqlDataReader</b> の値を変換した <b>Nullable&lt;char&gt;</b> オブジェクト。</returns>
        public static char? GetChar(SqlDataReader dataReader, string name)
        {
            try
            {
                if (dataReader.IsClosed)
                {
                    return null;
                }

                int columnIndex = dataReader.GetOrdinal(name);
                if (dataReader.IsDBNull(columnIndex))
                {
                    return null;
                }

                // The column is read as a string and only its first character is kept, so "AB"
                // returns 'A'.
                string value = dataReader.GetString(columnIndex) ?? dataReader.GetSqlString(columnIndex).Value;
                // An empty string also returns null, so empty text and a database NULL look the
                // same to the caller.
                if (value.Length == 0)
                {
                    return null;
                }

                return value[0];
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region SqlDataReader の値を string? 値に変換するメソッド
        /// <summary>
        /// <b>SqlDataReader</b> の値を <b>string</b> に変換して返します。
        /// </summary>
        /// <param name="dataReader"><b>SqlDataReader</b> オブジェクト。</param>
        /// <param name="name">値を取得するフィールドの名前。</param>
        /// <returns><b>SqlDataReader</b> の値を変換した <b>string</b> オブジェクト。</returns>
        public static string GetString(SqlDataReader dataReader, string name)
        {
            // Delegates to SqlConverter.GetString with null as the third argument. None of the
            // closed-reader or NULL checks written in this class run here.
            return SqlConverter.GetString(dataReader, name, null);
        }
        #endregion

        #region SqlDataReader の値を DateTime? 値に変換するメソッド
        /// <summary>
        /// <b>SqlDataReader</b> の値を <b>DateTime</b> に変換して返します。
        /// </summary>
        /// <param name="dataReader"><b>SqlDataReader</b> オブジェクト。</param>
        /// <param name="name">値を取得するフィールドの名前。</param>
        /// <returns><b>SqlDataReader</b> の値を変換した <b>DateTime</b> オブジェクト。</returns>
        public static DateTime? GetDateTime(SqlDataReader dataReader, string name)
        {
            try
            {
                if (dataReader.IsClosed)
                {
                    return null;
                }

                int columnIndex = dataReader.GetOrdinal(name);
                if (dataReader.IsDBNull(columnIndex))
                {
                    return null;
                }

                try
                {
                    // GetDateTime is tried first. GetSqlDateTime is used only when that throws
                    // InvalidCastException, and its Value gives the System.DateTime.
                    return dataReader.GetDateTime(columnIndex);
                }
                catch (InvalidCastException)
                {
                    return dataReader.GetSqlDateTime(columnIndex).Value;
                }
            }
            catch
            {
                throw;
            }
        } 
        #endregion

        #region SqlDataReader の値を byte? 値に変換するメソッド
        /// <summary>
        /// <b>SqlDataReader</b> の値を <b>Nullable&lt;byte&gt;</b> に変換して返します。
        /// </summary>
        /// <param name="dataReader"><b>SqlDataReader</b> オブジェクト。</param>
        /// <param name="name">値を取得するフィールドの名前。</param>
        /// <returns><b>SqlDataReader</b> の値を変換した <b>Nullable&lt;byte&gt;</b> オブジェクト。</returns>
        public static byte? GetByte(SqlDataReader dataReader, string name)
        {
            try
            {
                if (dataReader.IsClosed)
                {
                    return null;
                }

                int columnIndex = dataReader.GetOrdinal(name);
                if (dataReader.IsDBNull(columnIndex))
                {
                    return null;
                }

                try
                {
                    // GetByte reads a single unsigned byte (0 to 255). The SqlByte fallback is
                    // used only when it throws InvalidCastException.
                    return dataReader.GetByte(columnIndex);
                }
                catch (InvalidCastException)
                {
                    return dataReader.GetSqlByte(columnIndex).Value;
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region SqlDataReader の値を byte?[] 値に変換するメソッド
        /// <summary>
        /// <b>SqlDataReader</b> の値を <b>Nullable&lt;byte&gt;</b> 配列に変換して返します。
        /// </summary>
        /// <param name="dataReader"><b>SqlDataReader</b> オブジェクト。</param>
        /// <param name="name">値を取得するフィールドの名前。</param>
        /// <param name="size">取得するデータ サイズ。</param>
        /// <returns><b>SqlDataReader</b> の値を変換した <b>Nullable&lt;byte&gt;</b> の配列オブジェクト。</returns>
        public static byte?[] GetBytes(SqlDataReader dataReader, string name, long size)
        {
            try
            {
                // The result has exactly size elements, and size 0 gives an empty array.
                byte?[] bytes = new byte?[size];
                // SqlConverter.GetBytes is asked for the same size, and the loop below reads its
                // array at indexes 0 to size - 1.
                byte[] values = SqlConverter.GetBytes(dataReader, name, size);

                for (long i = 0; i < size; i++)
                {
                    // Each plain byte is wrapped in a nullable slot. After a full copy, no element
                    // of the result is null even though the element type allows it.
                    bytes[i] = values[i];
                }

                return bytes;
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region SqlDataReader の値を short? 値に変換するメソッド
        /// <summary>
        /// <b>SqlDataReader</b> の値を <b>Nullable&lt;short&gt;</b> に変換して返します。
        /// </summary>
        /// <param name="dataReader"><b>SqlDataReader</b> オブジェクト。</param>
        /// <param name="name">値を取得するフィールドの名前。</param>
        /// <returns><b>SqlDataReader</b> の値を変換した <b>Nullable&lt;short&gt;</b> オブジェクト。</returns>
        public static short? GetShort(SqlDataReader dataReader, string name)
        {
            try
            {
                if (dataReader.IsClosed)
                {
                    return null;
                }

                int columnIndex = dataReader.GetOrdinal(name);
                if (dataReader.IsDBNull(columnIndex))
                {
                    return null;
                }

                try
                {
                    // Reads a 16-bit integer. If GetInt16 throws InvalidCastException, the value
                    // comes from GetSqlInt16 instead.
                    return dataReader.GetInt16(columnIndex);
                }
                catch (InvalidCastException)
                {
                    return dataReader.GetSqlInt16(columnIndex).Value;
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region SqlDataReader の値を int? 値に変換するメソッド
        /// <summary>
        /// <b>SqlDataReader</b> の値を <b>Nullable&lt;int&gt;</b> に変換して返します。
        /// </summary>
        /// <param name="dataReader"><b>SqlDataReader</b> オブジェクト。</param>
        /// <param name="name">値を取得するフィールドの名前。</param>
        /// <returns><b>SqlDataReader</b> の値を変換した <b>Nullable&lt;int&gt;</b> オブジェクト。</returns>
        public static int? GetInt(SqlDataReader dataReader, string name)
        {
            try
            {
                if (dataReader.IsClosed)
                {
                    return null;
                }

                int columnIndex = dataReader.GetOrdinal(name);
                if (dataReader.IsDBNull(columnIndex))
                {
                    return null;
                }

                try
                {
                    // GetInt32 and its SqlInt32 fallback both give a 32-bit value. An exception
                    // from the fallback leaves the method through the outer catch.
                    return dataReader.GetInt32(columnIndex);
                }
                catch (InvalidCastException)
                {
                    return dataReader.GetSqlInt32(columnIndex).Value;
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region SqlDataReader の値を long? 値に変換するメソッド
        /// <summary>
        /// <b>SqlDataReader</b> の値を <b>Nullable&lt;long&gt;</b> に変換して返します。
        /// </summary>
        /// <param name="dataReader"><b>SqlDataReader</b> オブジェクト。</param>
        /// <param name="name">値を取得するフィールドの名前。</param>
        /// <returns><b>SqlDataReader</b> の値を変換した <b>Nullable&lt;long&gt;</b> オブジェクト。</returns>
        public static long? GetLong(SqlDataReader dataReader, string name)
        {
            try
            {
                if (dataReader.IsClosed)
                {
                    return null;
                }

                int columnIndex = dataReader.GetOrdinal(name);
                if (dataReader.IsDBNull(columnIndex))
                {
                    return null;
                }

                try
                {
                    // This is the 64-bit read, with GetSqlInt64 as its fallback. The closed,
                    // ordinal and NULL checks above run in the same order as in the other getters.
                    return dataReader.GetInt64(columnIndex);
                }
                catch (InvalidCastException)
                {
                    return dataReader.GetSqlInt64(columnIndex).Value;
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region SqlDataReader の値を double? 値に変換するメソッド
        /// <summary>
        /// <b>SqlDataReader</b> の値を <b>Nullable&lt;double&gt;</b> に変換して返します。
        /// </summary>
        /// <param name="dataReader"><b>SqlDataReader</b> オブジェクト。</param>
        /// <param name="name">値を取得するフィールドの名前。</param>
        /// <returns><b>SqlDataReader</b> の値を変換した <b>Nullable&lt;double&gt;</b> オブジェクト。</returns>
        public static double? GetDouble(SqlDataReader dataReader, string name)
        {
            try
            {
                if (dataReader.IsClosed)
                {
                    return null;
                }

                int columnIndex = dataReader.GetOrdinal(name);
                if (dataReader.IsDBNull(columnIndex))
                {
                    return null;
                }

                try
                {
                    // Reads an eight-byte floating-point value and falls back to SqlDouble on
                    // InvalidCastException.
                    return dataReader.GetDouble(columnIndex);
                }
                catch (InvalidCastException)
                {
                    return dataReader.GetSqlDouble(columnIndex).Value;
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region SqlDataReader の値を float? 値に変換するメソッド
        /// <summary>
        /// <b>SqlDataReader</b> の値を <b>Nullable&lt;float&gt;</b> に変換して返します。
        /// </summary>
        /// <param name="dataReader"><b>SqlDataReader</b> オブジェクト。</param>
        /// <param name="name">値を取得するフィールドの名前。</param>
        /// <returns><b>SqlDataReader</b> の値を変換した <b>Nullable&lt;float&gt;</b> オブジェクト。</returns>
        public static float? GetFloat(SqlDataReader dataReader, string name)
        {
            try
            {
                if (dataReader.IsClosed)
                {
                    return null;
                }

                int columnIndex = dataReader.GetOrdinal(name);
                if (dataReader.IsDBNull(columnIndex))
                {
                    return null;
                }

                try
                {
                    // GetFloat returns a four-byte single, which is why this method yields float?
                    // and not double?. Its fallback reads SqlSingle.
                    return dataReader.GetFloat(columnIndex);
                }
                catch (InvalidCastException)
                {
                    return dataReader.GetSqlSingle(columnIndex).Value;
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region SqlDataReader の値を decimal? 値に変換するメソッド
        /// <summary>
        /// <b>SqlDataReader</b> の値を <b>Nullable&lt;decimal&gt;</b> に変換して返します。
        /// </summary>
        /// <param name="dataReader"><b>SqlDataReader</b> オブジェクト。</param>
        /// <param name="name">値を取得するフィールドの名前。</param>
        /// <returns><b>SqlDataReader</b> の値を変換した <b>Nullable&lt;decimal&gt;</b> オブジェクト。</returns>
        public static decimal? GetDecimal(SqlDataReader dataReader, string name)
        {
            try
            {
                if (dataReader.IsClosed)
                {
                    return null;
                }

                int columnIndex = dataReader.GetOrdinal(name);
                if (dataReader.IsDBNull(columnIndex))
                {
                    return null;
                }

                try
                {
                    return dataReader.GetDecimal(columnIndex);
                }
                catch (InvalidCastException)
                {
                    // On InvalidCastException the decimal is taken from the Value of GetSqlMoney,
                    // not from a SqlDecimal read.
                    return dataReader.GetSqlMoney(columnIndex).Value;
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region SqlDataReader の値を Guid? 値に変換するメソッド
        /// <summary>
        /// <b>SqlDataReader</b> の値を <b>Nullable&lt;Guid&gt;</b> に変換して返します。
        /// </summary>
        /// <param name="dataReader"><b>SqlDataReader</b> オブジェクト。</param>
        /// <param name="name">値を取得するフィールドの名前。</param>
        /// <returns><b>SqlDataReader</b> の値を変換した <b>Nullable&lt;Guid&gt;</b> オブジェクト。</returns>
        public static Guid? GetGuid(SqlDataReader dataReader, string name)
        {
            try
            {
                if (dataReader.IsClosed)
                {
                    return null;
                }

                int columnIndex = dataReader.GetOrdinal(name);
                if (dataReader.IsDBNull(columnIndex))
                {
                    return null;
                }

                try
                {
                    return dataReader.GetGuid(columnIndex);
                }
                catch (InvalidCastException)
                {
                    // GetSqlGuid is used only when GetGuid throws InvalidCastException, and its
                    // Value supplies the Guid.
                    return dataReader.GetSqlGuid(columnIndex).Value;
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        /// <summary>
        /// <b>SqlDataReader</b> の値を <b>object</b> として返します。
        /// </summary>
        /// <param name="dataReader"><b>SqlDataReader</b> オブジェクト。</param>
        /// <param name="name">値を取得するフィールドの名前。</param>
        /// <returns><b>SqlDataReader</b> の値。</returns>
        public static object GetObject(SqlDataReader dataReader, string name)
        {
            // Passes straight to SqlConverter.GetObject with null as the third argument. The
            // closed and NULL checks of the typed getters do not run here.
            return SqlConverter.GetObject(dataReader, name, null);
        }
    }
}
