using System;
using System.Collections.Generic;
using System.Data;

namespace belrafen.Utilities.Database
{
	/// <summary>
	/// データへのヘルパークラスです。
	/// </summary>
	public static class DataHelper
	{
		#region メソッドの定義
		/* メソッドの定義
		===========================================*/

		/// <summary>
		/// 指定した DataView から新しい DataTable を生成します。
		/// </summary>
		/// <param name="tableName">テーブル名</param>
		/// <param name="view">データ ビュー</param>
		public static DataTable ToTable(string tableName, DataView view)
		{
			if (view == null)
			{
				return null;
			}
			if (view.Table == null)
			{
				return null;
			}

			try
			{
				if (tableName == null)
				{
					tableName = string.Empty;
				}
				// The new table holds the rows visible through the view's filter and sort order; a
				// null name is replaced by an empty one.
				return view.ToTable(tableName);
			}
			catch (Exception ex)
			{
				// Any failure is wrapped in ApplicationException with the cause kept as the inner
				// exception.
				throw new ApplicationException("データ テーブルの生成に失敗しました。", ex);
			}
		}

		/// <summary>
		/// 指定した DataRow 配列から新しい DataTable を生成します。
		/// </summary>
		/// <param name="tableName">テーブル名</param>
		/// <param name="rows">行配列</param>
		public static DataTable ToTable(string tableName, DataRow[] rows)
		{
			if (rows == null)
			{
				return null;
			}
			// An empty array returns null rather than an empty table because there is no row to
			// take the schema from.
			if (rows.Length == 0)
			{
				return null;
			}
			if (rows[0].Table == null)
			{
				return null;
			}

			DataTable		tab		= null;

			try
			{
				if (tableName == null)
				{
					tableName = string.Empty;
				}
				// Clone copies schema and constraints but no rows; every row is taken to share
				// rows[0]'s schema, and a mismatch surfaces as the wrapped exception.
				tab = rows[0].Table.Clone();
				tab.TableName = tableName;
				foreach (DataRow row in rows)
				{
					DataRow	newRow			= tab.NewRow();
					// Values are copied through the value array, so the new rows hold no link to
					// their source rows.
					newRow.ItemArray		= row.ItemArray;
					tab.Rows.Add(newRow);
				}
				// Rows added as Added are marked Unchanged, so the copy reports no pending
				// changes.
				tab.AcceptChanges();

				return tab;
			}
			catch (Exception ex)
			{
				throw new ApplicationException("データ テーブルの生成に失敗しました。", ex);
			}
		}

		/// <summary>
		/// 指定した object 配列からデータ テーブルを生成するためのヘルパーメソッドです。
		/// </summary>
		/// <param name="tableName">テーブル名</param>
		/// <param name="data">object 配列</param>
		public static DataTable ToTable(string tableName, object[,] data)
		{
			if (data == null)
			{
				return null;
			}

			try
			{
				if (tableName == null)
				{
					tableName = string.Empty;
				}
				// Dimension 0 gives the rows and dimension 1 the columns, e.g. a 3 by 2 array
				// becomes string columns Column1 and Column2 with three rows.
				int				rowCount		= data.GetLength(0);
				int				columnCount		= data.GetLength(1);

				DataTable		tab				= new DataTable(tableName);
				tab.Columns.AddRange(CreateDataColumns(columnCount, typeof(string), "Column", null));
				for (int i = 0; i < rowCount; i++)
				{
					DataRow		row			= tab.NewRow();
					for (int j = 0; j < columnCount; j++)
					{
						row[j]	= data[i, j];
					}
					tab.Rows.Add(row);
				}

				return tab;
			}
			catch (Exception ex)
			{
				throw new ApplicationException("データ テーブルの生成に失敗しました。", ex);
			}
		}

		/// <summary>
		/// 指定したデータ テーブルを object 配列に変換します。
		/// </summary>
		/// <param name="dataTable">データ テーブル</param>
		/// <param name="containColumnName">false の場合、カラム名を含めない。true の場合、カラム名を含める。</param>
		/// <returns>object 配列</returns>
		public static object[,] ToObjectArray(DataTable dataTable, bool containColumnName)
		{
			if (dataTable == null)
			{
				return null;
			}

			// One extra row is reserved for the names, e.g. 5 data rows with names give a 6-row
			// array.
			int		rowCount	= dataTable.Rows.Count + (containColumnName ? 1 : 0);
			int		columnCount	= dataTable.Columns.Count;
			object[,]	data	= new object[rowCount, columnCount];

			try
			{
				int	ri = 0;

				/* カラム名
				=======================================*/
				if (containColumnName)
				{
					for (int ci = 0; ci < columnCount; ci++)
					{
						data[ri, ci] = dataTable.Columns[ci].ColumnName;
					}
					ri++;
				}

				/* データ
				=======================================*/
				foreach (DataRow row in dataTable.Rows)
				{
					for (int ci = 0; ci < columnCount; ci++)
					{
						// DBNull becomes plain null so callers need not know about ADO.NET null
						// markers.
						data[ri, ci] = row.IsNull(ci) ? null : row[ci];
					}
					ri++;
				}

				return data;
			}
			catch (Exception ex)
			{
				throw new ApplicationException("object 配列への変換に失敗しました。", ex);
			}
		}

		/// <summary>
		/// DataTable オブジェクトから指定列番号を抽出して object 配列に変換します。
		/// </summary>
		/// <param name="dataTable">データ テーブル</param>
		/// <param name="containColumnName">false の場合、カラム名を含めない。true の場合、カラム名を含める。</param>
		/// <returns>object 配列</returns>
		public static object[,] ToObjectArray(DataTable dataTable, bool containColumnName, params int[] columns)
		{
			if (dataTable == null)
			{
				return null;
			}

			// Out-of-range indexes are silently dropped, so the result may have fewer columns than
			// requested, or none; order and duplicates are kept.
			columns	= GetColumnIndexes(dataTable, columns);

			int		rowCount	= dataTable.Rows.Count + (containColumnName ? 1 : 0);
			object[,]	data	= new object[rowCount, columns.Length];

			try
			{
				int	ri = 0;

				/* カラム名
				=======================================*/
				if (containColumnName)
				{
					for (int ci = 0; ci < columns.Length; ci++)
					{
						data[ri, ci] = dataTable.Columns[columns[ci]].ColumnName;
					}
					ri++;
				}

				/* データ
				=======================================*/
				foreach (DataRow row in dataTable.Rows)
				{
					for (int ci = 0; ci < columns.Length; ci++)
					{
						data[ri, ci] = row.IsNull(columns[ci]) ? null : row[columns[ci]];
					}
					ri++;
				}

				return data;
			}
			catch (Exception ex)
			{
				throw new ApplicationException("object 配列への変換に失敗しました。", ex);
			}
		}

		/// <summary>
		/// DataTable オブジェクトから指定列に対応するカラム名を抽出して object 配列に変換します。
		/// </summary>
		/// <param name="dataTable">データ テーブル</param>
		/// <param name="containColumnName">false の場合、カラム名を含めない。true の場合、カラム名を含める。</param>
		/// <param name="columns">列名からなる配列</param>
		/// <returns>object 配列</returns>
		public static object[,] ToObjectArray(DataTable dataTable, bool containColumnName, params string[] columns)
		{
			if (dataTable == null)
			{
				return null;
			}

			// Names are matched case-insensitively and unknown names are dropped before the index
			// overload runs.
			int[]	indexes	= GetColumnIndexes(dataTable, columns);
			return ToObjectArray(dataTable, containColumnName, indexes);
		}

		/// <summary>
		/// DataTable に指定した列番号配列のうち、存在しないものを除去します。
		/// </summary>
		/// <param name="dataTable">対象 DataTable</param>
		/// <param name="columns">DataTable の列 index の配列</param>
		/// <returns>半兄対象の列 index の配列</returns>
		private static int[] GetColumnIndexes(DataTable dataTable, int[] columns)
		{
			int[]	temp	= new int[0];

			int		columnCount		= dataTable.Columns.Count;
			foreach (int column in columns)
			{
				if (0 <= column && column < columnCount)
				{
					// The array grows one slot at a time, keeping the caller's order, including
					// repeats.
					Array.Resize(ref temp, temp.Length + 1);
					temp[temp.Length - 1]	= column;
				}
			}

			return temp;
		}

		/// <summary>
		/// DataTable に指定したカラム名配列のうち、存在しないものを除去します。
		/// </summary>
		/// <param name="dataTable">対象 DataTable</param>
		/// <param name="columns">DataTable の列 name の配列</param>
		/// <returns>半兄対象の列 index の配列</returns>
		private static int[] GetColumnIndexes(DataTable dataTable, string[] columns)
		{
			int[]	temp	= new int[0];

			int		column;
			foreach (string columnName in columns)
			{
				column				= GetOrdinal(dataTable, columnName);
				if (column >= 0)
				{
					Array.Resize(ref temp, temp.Length + 1);
					temp[temp.Length - 1]	= column;
				}
			}

			return temp;
		}

		/// <summary>
		/// 指定したデータ テーブル内から、指定したカラム名のカラム インデックスを取得します。
		/// </summary>
		/// <param name="dataTable">取得対象となるデータ テーブル</param>
		/// <param name="columnName">カラム名</param>
		/// <returns>列 index</returns>
		private static int GetOrdinal(DataTable dataTable, string columnName)
		{
			for (int i = 0, count = dataTable.Columns.Count; i < count; i++)
			{
				DataColumn	dataColumn		= dataTable.Columns[i];
				// The comparison ignores case and uses the current culture; the first matching
				// column wins.
				if (string.Compare(dataColumn.ColumnName, columnName, true) == 0)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// 指定したカラム配列とタイプ名前配列からデータ カラム配列を生成します。
		/// </summary>
		/// <param name="columnNames">カラム名</param>
		/// <param name="dataTypes">カラム型</param>
		/// <returns>カラム配列</returns>
		public static DataColumn[] CreateDataColumns(string[] columnNames, Type[] dataTypes)
		{
			// The shorter of the two arrays sets the column count; extra names or types are
			// ignored.
			int		columnCount		= Math.Max(0, Math.Min(columnNames.Length, dataTypes.Length));
			try
			{
				/* 重複カラム名の検証
				=======================================*/
				string[] tempColumnNames = (string[])columnNames.Clone();
				// Sorting puts equal names side by side, so one pass over neighbours finds
				// duplicates; null and empty names are exempt, and names past columnCount are
				// checked too.
				Array.Sort(tempColumnNames);
				for (int i = 0, max = tempColumnNames.Length - 1; i < max; i++)
				{
					if (tempColumnNames[i] != null && tempColumnNames[i + 1] != null)
					{
						if (tempColumnNames[i] != string.Empty && tempColumnNames[i + 1] != string.Empty)
						{
							// This comparison is ordinal and case-sensitive.
							if (tempColumnNames[i] == tempColumnNames[i + 1])
							{
								throw new ApplicationException("指定された列名が重複しています。");
							}
						}
					}
				}


				/* データ カラムの生成
				=======================================*/
				DataColumn[] columns	= new DataColumn[columnCount];
				for (int i = 0; i < columnCount; i++)
				{
					columns[i] = new DataColumn(columnNames[i], dataTypes[i]);
					columns[i].AllowDBNull = true;
				}

				return columns;
			}
			catch (Exception ex)
			{
				throw new ApplicationException("データ カラムの生成に失敗しました。", ex);
			}
		}

		/// <summary>
		/// 成分を生成します。
		/// </summary>
		/// <param name="columnCount">成分数</param>
		/// <param name="type">タイプ</param>
		/// <param name="columnNamePrefix">成分名の先頭</param>
		/// <param name="columnNameSuffix">成分名の末尾</param>
		/// <returns>成分配列</returns>
		public static DataColumn[] CreateDataColumns(int columnCount, Type type, string columnNamePrefix, string columnNameSuffix)
		{
			DataColumn[]	columns			= new DataColumn[columnCount];
			// Numbering starts at 1, e.g. prefix "Column" with no suffix gives Column1, Column2,
			// and so on.
			string			format			= (columnNamePrefix == null ? string.Empty : columnNamePrefix) + "{0}" + (columnNameSuffix == null ? string.Empty : columnNameSuffix);
			for (int i = 0; i < columnCount; i++)
			{
				string		columnName		= string.Format(format, i + 1);
				columns[i]					= new DataColumn(columnName, type);
				columns[i].AllowDBNull		= true;
			}

			return columns;
		}

		/// <summary>
		/// 列挙体の最大列で DataTable を生成します。
		/// </summary>
		/// <param name="tableName">テーブル名</param>
		/// <param name="enumType">列挙体のタイプ</param>
		/// <returns>DataTable</returns>
		public static DataTable CreateDataTable(Type enumType, string tableName)
		{
			int				maxColumnIndex		= Convert.ToInt32(Enum.GetMaxValue(enumType));
			return CreateDataTable(maxColumnIndex, enumType, tableName);
		}

		/// <summary>
		/// 列挙体の列インデックスで指定した DataTable を生成します。
		/// </summary>
		/// <param name="maxColumnIndex">最大列インデックス</param>
		/// <param name="enumType">列挙体のタイプ</param>
		/// <param name="tableName">テーブル名</param>
		/// <returns>DataTable</returns>
		public static DataTable CreateDataTable(int maxColumnIndex, Type enumType, string tableName)
		{
			using (DataTable table = new DataTable())
			{
				table.TableName		= tableName;

				// The bound is inclusive, so maxColumnIndex 2 gives three columns; each is named
				// after the enum member with that value, or after the number itself when no member
				// has it.
				for (int i = 0; i <= maxColumnIndex; i++)
				{
					string		number	= i.ToString();
					string		name	= System.Enum.Parse(enumType, number).ToString();

					// The columns get the default string type.
					DataColumn	c		= new DataColumn(name);
					table.Columns.Add(c);
				}

				return table;
			}
		}

		/// <summary>
		/// 列挙体の列インデックスで指定したデータセットを生成します。
		/// </summary>
		/// <param name="maxColumnIndex">最大列インデックス</param>
		/// <param name="enumType">列挙体のタイプ</param>
		/// <returns>データセット</returns>
		public static DataSet CreateDataSet(int maxColumnIndex, Type enumType)
		{
			using (DataSet ds = new DataSet())
			{
				ds.Tables.Add(CreateDataTable(maxColumnIndex, enumType, string.Empty));
				return ds;
			}
		}

		/// <summary>
		/// 列挙体で指定したデータセットを生成します。
		/// </summary>
		/// <param name="enumType">列挙体のタイプ</param>
		/// <returns>データセット</returns>
		public static DataSet CreateDataSet(Type enumType)
		{
			using (DataSet ds = new DataSet())
			{
				ds.Tables.Add(CreateDataTable(enumType, string.Empty));
				return ds;
			}
		}

		/// <summary>
		/// Distinct select query
		/// </summary>
		/// <param name="tableName">テーブル名</param>
		/// <param name="sourceTable">対象 DataTable</param>
		/// <param name="columnNames">対象となる列名の情報</param>
		/// <returns>結果</returns>
		public static DataTable SelectDistinct(string tableName, DataTable sourceTable, params string[] columnNames)
		{
			DataView	view			= null;
			try
			{
				if (tableName == null)
				{
					tableName = string.Empty;
				}
				view		= new DataView(sourceTable);
				// With distinct set to true the result keeps only the listed columns and one row
				// per unique combination of their values.
				return view.ToTable(tableName, true, columnNames);
			}
			catch
			{
				throw;
			}
			finally
			{
				view		= null;
			}
		}

		/// <summary>
		/// Distinct select query
		/// </summary>
		/// <param name="tableName">テーブル名</param>
		/// <param name="sourceTable">対象DataTable</param>
		/// <param name="columnIndexes">対象となる列インデックスの情報</param>
		/// <returns>結果</returns>
		public static DataTable SelectDistinct(string tableName, DataTable sourceTable, params int[] columnIndexes)
		{
			string[]	columnNames		= new string[columnIndexes.Length];
			for (int i = 0, max = columnIndexes.Length; i < max; i++)
			{
				// An index outside the column range throws before any table is built.
				columnNames[i]	= sourceTable.Columns[columnIndexes[i]].ColumnName;
			}
			return SelectDistinct(tableName, sourceTable, columnNames);
		}

		/// <summary>
		/// 列の int の値を単純に合算します。
		/// </summary>
		/// <param name="table">対象 DataTable</param>
		/// <param name="column">列 index</param>
		/// <param name="filter">計算対象データを絞り込むためのフィルタ</param>
		/// <returns>合算値</returns>
		public static int ComputeIntSum(DataTable table, int column, string filter)
		{
			string		columnName		= table.Columns[column].ColumnName;
			return ComputeIntSum(table, columnName, filter, 0);
		}

		/// <summary>
		/// 列の int の値を単純に合算します。
		/// </summary>
		/// <param name="table">対象 DataTable</param>
		/// <param name="columnName">列名</param>
		/// <param name="filter">計算対象データを絞り込むためのフィルタ</param>
		/// <param name="nullValue">値の初期値</param>
		/// <returns>合算値</returns>
		public static int ComputeIntSum(DataTable table, string columnName, string filter, int nullValue)
		{
			if (table == null)
			{
				return nullValue;
			}
			// An empty table returns 0, while a null table returns nullValue.
			if (table.Rows.Count == 0)
			{
				return 0;
			}

			// The column name is inserted into the expression as given, so a name with spaces or
			// special characters must already be bracketed by the caller.
			string		expression		= string.Format("Sum({0})", columnName);
			object		value			= table.Compute(expression, filter);
			// When no row passes the filter, Sum yields DBNull and nullValue is returned; a total
			// outside the int range throws OverflowException.
			return DataConverter.GetInt(value, nullValue);
		}

		/// <summary>
		/// 列の long の値を単純に合算します。
		/// </summary>
		/// <param name="table">対象 DataTable</param>
		/// <param name="column">列 index</param>
		/// <param name="filter">計算対象データを絞り込むためのフィルタ</param>
		/// <returns>合算値</returns>
		public static long ComputeLongSum(DataTable table, int column, string filter)
		{
			string		columnName		= table.Columns[column].ColumnName;
			return ComputeLongSum(table, columnName, filter, 0);
		}

		/// <summary>
		/// 列の long の値を単純に合算します。
		/// </summary>
		/// <param name="table">対象 DataTable</param>
		/// <param name="columnName">列名</param>
		/// <param name="filter">計算対象データを絞り込むためのフィルタ</param>
		/// <param name="nullValue">値の初期値</param>
		/// <returns>合算値</returns>
		public static long ComputeLongSum(DataTable table, string columnName, string filter, long nullValue)
		{
			if (table == null)
			{
				return nullValue;
			}
			if (table.Rows.Count == 0)
			{
				return 0;
			}

			string		expression		= string.Format("Sum({0})", columnName);
			object		value			= table.Compute(expression, filter);
			// When no row passes the filter, Sum yields DBNull and nullValue is returned.
			return DataConverter.GetLong(value, nullValue);
		}

		/// <summary>
		/// 列の decimal の値を単純に合算します。
		/// </summary>
		/// <param name="table">対象 DataTable</param>
		/// <param name="column">列 index</param>
		/// <param name="filter">計算対象データを絞り込むためのフィルタ</param>
		/// <returns>合算値</returns>
		public static decimal ComputeDecimalSum(DataTable table, int column, string filter)
		{
			string		columnName		= table.Columns[column].ColumnName;
			return ComputeDecimalSum(table, columnName, filter, 0);
		}

		/// <summary>
		/// 列の decimal の値を単純に合算します。
		/// </summary>
		/// <param name="table">対象 DataTable</param>
		/// <param name="columnName">列名</param>
		/// <param name="filter">計算対象データを絞り込むためのフィルタ</param>
		/// <param name="nullValue">値の初期値</param>
		/// <returns>合算値</returns>
		public static decimal ComputeDecimalSum(DataTable table, string columnName, string filter, decimal nullValue)
		{
			if (table == null)
			{
				return nullValue;
			}
			if (table.Rows.Count == 0)
			{
				return 0;
			}

			string		expression		= string.Format("Sum({0})", columnName);
			object		value			= table.Compute(expression, filter);
			return DataConverter.GetDecimal(value, nullValue);
		}

		/// <summary>
		/// 列の double の値を単純に合算します。
		/// </summary>
		/// <param name="table">対象 DataTable</param>
		/// <param name="column">列 index</param>
		/// <param name="filter">計算対象データを絞り込むためのフィルタ</param>
		/// <returns>合算値</returns>
		public static double ComputeDoubleSum(DataTable table, int column, string filter)
		{
			string		columnName		= table.Columns[column].ColumnName;
			return ComputeDoubleSum(table, columnName, filter, 0);
		}

		/// <summary>
		/// 列の double の値を単純に合算します。
		/// </summary>
		/// <param name="table">対象 DataTable</param>
		/// <param name="columnName">列名</param>
		/// <param name="filter">計算対象データを絞り込むためのフィルタ</param>
		/// <param name="nullValue">値の初期値</param>
		/// <returns>合算値</returns>
		public static double ComputeDoubleSum(DataTable table, string columnName, string filter, double nullValue)
		{
			if (table == null)
			{
				return nullValue;
			}
			if (table.Rows.Count == 0)
			{
				return 0;
			}

			string		expression		= string.Format("Sum({0})", columnName);
			object		value			= table.Compute(expression, filter);
			return DataConverter.GetDouble(value, nullValue);
		}

		/// <summary>
		/// 列の int の件数を単純に取得します。
		/// </summary>
		/// <param name="table">対象 DataTable</param>
		/// <param name="columnName">列名</param>
		/// <param name="filter">計算対象データを絞り込むためのフィルタ</param>
		/// <returns>件数</returns>
		public static int ComputeIntCount(DataTable table, string columnName, string filter)
		{
			if (table == null)
			{
				return 0;
			}
			if (table.Rows.Count == 0)
			{
				return 0;
			}

			// Count counts the non-null values of the column among the rows that pass the filter.
			string		expression		= string.Format("Count({0})", columnName);
			object		value			= table.Compute(expression, filter);
			return DataConverter.GetInt(value);
		}

		/// <summary>
		/// 列の long の件数を単純に取得します。
		/// </summary>
		/// <param name="table">対象 DataTable</param>
		/// <param name="columnName">列名</param>
		/// <param name="filter">計算対象データを絞り込むためのフィルタ</param>
		/// <returns>件数</returns>
		public static long ComputeLongCount(DataTable table, string columnName, string filter)
		{
			if (table == null)
			{
				return 0;
			}
			if (table.Rows.Count == 0)
			{
				return 0;
			}

			string		expression		= string.Format("Count({0})", columnName);
			object		value			= table.Compute(expression, filter);
			return DataConverter.GetLong(value);
		}

		#endregion
	}
}
