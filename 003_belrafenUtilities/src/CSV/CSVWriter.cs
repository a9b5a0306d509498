/*
 * Writes a DataTable to a text file as delimited lines, using the quotation marks, separator and
 * encoding inherited from CSVBase. Write checks its arguments, opens the shared writer field, and
 * emits free header lines, an optional caption line, group header lines and then one line per row.
 * Every write goes through WriteString, which sends nothing once the writer is closed and set back
 * to null. The caption and row builders only produce strings and do not touch the file.
 */
using System;
using System.IO;
using System.Text;
using System.Data;

namespace belrafen.Utilities.CSV
{
	/// <summary>
	/// Comma Separated Value 書き込みクラス
	/// </summary>
	public class CSVWriter : CSVBase
	{
		/* 変数の定義
		=======================================*/
		protected StreamWriter	writer				= null;
		/// <summary>
		/// When true, each WriteString ends its text with a line terminator. When false, headers,
		/// caption and rows run together unless the strings carry their own line breaks.
		/// </summary>
		protected bool			isAppendNewLine		= true;

		/* メソッドの定義
		=======================================*/

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CSVWriter()
		{
		}

		/// <summary>
		/// デストラクタ
		/// </summary>
		~CSVWriter()
		{
			writer = null;
		}

		public bool IsAppendNewLine
		{
			get
			{
				return isAppendNewLine;
			}
			set
			{
				isAppendNewLine = value;
			}
		}

		/// <summary>
		/// CSV に書き込みます
		/// </summary>
		/// <param name="fileName">ファイル名</param>
		/// <param name="table">データ テーブル</param>
		/// <param name="isAppend">true の場合、ファイルの末尾に追加記録します。false の場合、ファイルを上書きします。</param>
		/// <param name="isShowColumnCaption">true の場合、カラムキャプションも記録します</param>
		/// <param name="headers">ヘッダー配列</param>
		/// <param name="groupHeaders">グループ ヘッダー配列</param>
		/// <returns>成否</returns>
		public bool Write(string fileName, DataTable table, bool isShowColumnCaption, string[] headers, string[] groupHeaders, bool isAppend)
		{
			bool	isSuccess		= false;
            // Validation runs before the StreamWriter is created, so a rejected call never creates
            // or truncates the file. The finally block closes the writer on every path that opened
            // it.
            try
            {
				/* パラメータの評価
				=======================================*/
				CheckParameter(fileName, table);


				/* ライタの初期化
				=======================================*/
				writer = new StreamWriter(fileName, isAppend, encoding);

				/* ヘッダーの記録
				=======================================*/
				if (headers != null && headers.Length > 0)
				{
					for (int i = 0; i < headers.Length; i++)
					{
						WriteString(headers[i]);
					}
				}

				/* カラムキャプションの記録
				=======================================*/
				if (isShowColumnCaption)
				{
					// The caption line sits after the free headers and before the group headers.
					WriteString(CreateColumnCaptionString(table));
				}

				/* グループ ヘッダーの記録
				=======================================*/
				if (groupHeaders != null && groupHeaders.Length > 0)
				{
					for (int i = 0; i < groupHeaders.Length; i++)
					{
						WriteString(groupHeaders[i]);
					}
				}

				/* 本体の記録
				=======================================*/
				for (int i = 0; i < table.Rows.Count; i++)
				{
					// Rows are written one per call, in table order.
					WriteString(CreateRowData(table.Rows[i]));
				}
				
				isSuccess = true;
			}
			catch
			{
				isSuccess = false;
				throw;
			}
			finally
			{
				/* ライタの解放
				=======================================*/
				if (writer != null)
				{
					writer.Close();
				}
				writer = null;
			}

			// This is reached only on success, because any failure is rethrown to the caller.
			return isSuccess;
		}

		/// <summary>
		/// パラメータの評価
		/// </summary>
		/// <param name="fileName">ファイル名</param>
		/// <param name="table">データ テーブル</param>
		protected void CheckParameter(string fileName, DataTable table)
		{
			FileInfo	fi		= null;
            try
            {
				if (fileName == null)
				{
					throw new ArgumentNullException("fileName");
				}
				if (table == null)
				{
					throw new ArgumentNullException("table");
				}
				fi		= new FileInfo(fileName);
				if (!fi.Directory.Exists)
				{
					throw new ArgumentException("ディレクトリが存在しません。", "fileName");
				}
				// A table with zero rows is rejected, so a file holding only headers is never
				// produced.
				if (table.Rows.Count <= 0)
				{
					throw new ArgumentException("書き込むデータがありません。", "table");
				}
			}
			finally
			{
				fi		= null;
			}
		}

		/// <summary>
		/// 文字列を記録します。
		/// </summary>
		/// <param name="value">文字列</param>
		protected void WriteString(string value)
		{
			// The writer is set only inside Write, so calls made outside it do nothing.
			if (writer == null)
			{
				return;
			}

			if (isAppendNewLine)
			{
				writer.WriteLine(value);
			}
			else
			{
				writer.Write(value);
			}
		}

		/// <summary>
		/// カラムキャプションの文字列を生成します。
		/// </summary>
		/// <param name="table">データ テーブル</param>
		/// <returns>キャプション文字列</returns>
		protected string CreateColumnCaptionString(DataTable table)
		{
			string		val				= null;
			if (table == null)
			{
				return val;
			}

			StringBuilder	sb			= new StringBuilder();
			for (int i = 0; i < table.Columns.Count; i++)
			{
				/* キャプションと前後引用符
				=======================================*/
				sb.Append(startQuotationMark);
				// Embedded double quotes are doubled, so the caption a"b becomes a""b between the
				// quotation marks.
				sb.Append(table.Columns[i].Caption.Replace("\"", "\"\""));
				sb.Append(endQuotationMark);

				/* カラム デリミッタ
				=======================================*/
				if (i < table.Columns.Count - 1)
				{
					// The separator goes only between columns: three columns give two separators
					// and no trailing one.
					sb.Append(separate);
				}
			}

			val		= sb.ToString();
			sb		= null;
			return val;
		}

		/// <summary>
		/// 行データを文字列に変換
		/// </summary>
		/// <param name="row">行データ</param>
		/// <returns>文字列</returns>
		protected string CreateRowData(DataRow row)
		{
			int				count			= row.ItemArray.Length;
			StringBuilder	sb				= new StringBuilder();
			string			val;
			// Only Int16, Int32 and Int64 values are left unquoted. Decimals, doubles, dates and
			// DBNull are quoted, and DBNull becomes an empty quoted field.
			for (int i = 0; i < count; i++)
			{
				/* 引用符とデータ
				===================================*/
				if (!(row[i] is Int16 || row[i] is Int32 || row[i] is Int64))
				{
					sb.Append(startQuotationMark);
					sb.Append(row[i].ToString().Replace("\"", "\"\""));
					sb.Append(endQuotationMark);
				}
				else
				{
					// For example, a row holding 42 and x"y yields 42, the separator, then x""y
					// inside quotation marks.
					sb.Append(row[i].ToString());
				}

				/* カラム デリミッタ
				===================================*/
				if (i < count - 1)
				{
					sb.Append(this.separate);
				}
			}
			
			val				= sb.ToString();
			sb				= null;
			return val;
		}
	}
}
