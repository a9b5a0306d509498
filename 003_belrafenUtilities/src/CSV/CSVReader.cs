/*
 * Reads a delimited text file line by line into a DataTable whose cells are strings. Read skips a
 * given number of leading lines and can turn the next line into column names. It then splits each
 * further non-empty line with SplitRow, passes it to the virtual check CheckColumnHeader or
 * CheckAddRowToDataTable, fits it to the table width with AdjustColumnCount and adds it. Rejected
 * lines go into ErrorTable with their row count, detail and data, and IsDiscontinuedAtError stops
 * reading at the first one. Each Read that passes its argument checks resets ReadRowCount,
 * ReadColumnCount and ErrorTable.
 */
namespace belrafen.Utilities.CSV
{
    using System;
    using System.Collections;
    using System.Data;
    using System.IO;

    public class CSVReader : CSVBase
    {
        #region - - - - - CSVReader constant - - - - - 

        /// <summary>
        /// エラーログ情報
        /// </summary>
        public enum ErrTableCol
        {
            /// <summary>行数</summary>
            RowNo = 0, 
            /// <summary>詳細</summary>
            Details = 1, 
            /// <summary>データ</summary>
            Data = 2
        } // ErrTableCol end 

        #endregion - - - - - CSVReader constant - - - - - 

        #region - - - - - CSVReader variables - - - - - 

        protected int readRowCount = 0;
        /// <summary>
        /// Starts as the columnCount argument, is replaced by the header width, and grows by one
        /// for each column that flexible mode adds.
        /// </summary>
        protected int readColumnCount = 0;
        protected bool isDiscontinuedAtError = false;
        /// <summary>
        /// Rebuilt by each Read with three object columns in ErrTableCol order: row count, detail,
        /// data.
        /// </summary>
        protected DataTable errorTable = null;
        /// <summary>
        /// When true, a row longer than the table adds columns instead of being cut to columnCount.
        /// </summary>
        protected bool isFlexibleColumnCount = false;

        #endregion - - - - - CSVReader variables - - - - - 

        #region - - - - - CSVReader contracture and destructure - - - - - 

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CSVReader() : base()
        {
            // DO NOTHING
        }


        /// <summary>
        /// デストラクタ
        /// </summary>
        ~CSVReader()
        {
            this.errorTable = null;
        }

        #endregion - - - - - CSVReader contracture and destructure - - - - - 

        #region - - - - - CSVReader properties - - - - - 

        /// <summary>
        /// 最終読込行番号
        /// </summary>
        public int ReadRowCount
        {
            get
            {
                return this.readRowCount;
            }

        }


        /// <summary>
        /// 最終読込列数
        /// </summary>
        public int ReadColumnCount
        {
            get
            {
                return this.readColumnCount;
            }

        }


        /// <summary>
        /// エラーテーブル
        /// </summary>
        public DataTable ErrorTable
        {
            get
            {
                return this.errorTable;
            }
        }


        /// <summary>
        /// エラー発生時に読込を中断するか、判定結果を取得または設定する
        /// </summary>
        /// <value>true : 中断する false : 中断しない（デフォルト）</value>
        public bool IsDiscontinuedAtError
        {
            get
            {
                return this.isDiscontinuedAtError;
            }
            set
            {
                this.isDiscontinuedAtError = value;
            }
        }


        /// <summary>
        /// 読込む行と、列ヘッダの列数が異なる場合に、その列を拡張するかを判定する値を取得または設定する
        /// （例：列ヘッダに3列 読込む行が4列あるので、列を１列追加する）
        /// </summary>
        public bool IsFlexibleColumnCount {
            get
            {
                return this.isFlexibleColumnCount;
            }
            
            set
            {
                this.isFlexibleColumnCount = value;
            }
        }

        #endregion - - - - - CSVReader properties - - - - - 

        #region - - - - - CSVReader methods - - - - - 

        /// <summary>
        /// CSVファイルを読み込む
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        /// <param name="skipFirstRowCount">先頭から読み飛ばす行数</param>
        /// <param name="isExistsHeaderRow">列ヘッダがあるならtrue</param>
        /// <param name="columnCount">読込む行の列数にも影響する（列ヘッダに１列＋読込列が２列なら、columnCountに３すれば、３列まで取得できる）</param>
        /// <returns>DataTable</returns>
        public DataTable Read(string fileName, int skipFirstRowCount, bool isExistsHeaderRow, int columnCount)
        {
            #region Initialize

            FileStream fs = null;
            StreamReader reader = null;
            string orgLine;
            DataTable dt = null;
            int vi;

            #endregion

            try
            {
                #region ArgumentException

                // The checks run inside try, so when one throws, the finally block finds both
                // streams null and closes nothing.
                if (fileName == null)
                {
                    throw new ArgumentNullException("fileName");
                }

                if (!File.Exists(fileName))
                {
                    throw new FileNotFoundException("指定したファイルは存在しません。", fileName);
                }

                // columnCount sets the number of placeholder columns and the length long rows are
                // cut to, so it must be at least 1.
                if (columnCount <= 0)
                {
                    throw new ArgumentException("columnCount には１以上の数値を指定してください。", "columnCount");
                }

                #endregion

                this.readRowCount = 0;
                this.readColumnCount = columnCount;

                dt = new DataTable();

                // FileShare.ReadWrite allows the file to be read while another process still has
                // it open for writing.
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                reader = new StreamReader(fs, this.encoding);

                // A new table per call, so errors from an earlier Read are dropped.
                this.errorTable = new DataTable();
                this.errorTable.Columns.Add("行数", typeof(System.Object));
                this.errorTable.Columns.Add("詳細", typeof(System.Object));
                this.errorTable.Columns.Add("データ", typeof(System.Object));

                // 先頭の指定行数を読み飛ばす
                for (vi = 0; vi < skipFirstRowCount; vi++)
                {
                    // ReadLine returns null past the end of the file, so a skip count larger than
                    // the file just leaves nothing to read.
                    orgLine = reader.ReadLine();
                }

                if (isExistsHeaderRow)
                {

                    #region 列ヘッダのある場合

                    // 列ヘッダを取得する
                    orgLine = reader.ReadLine();

                    // The header line counts as row 1 only if it exists.
                    if (orgLine != null)
                    {
                        this.readRowCount++;
                    }

                    // 行が空の場合スキップ出来るようにする

                    // 空行チェック
                    if (orgLine != null && orgLine.Length > 0)
                    {

                        // A blank or missing header line leaves the table without columns, so the
                        // first data row later gets placeholder names.
                        string[] vals = SplitRow(orgLine);

                        string errorInfo = null;
                        string errorData = null;

                        if (CheckColumnHeader(vals, ref errorInfo, ref errorData))
                        {
                            // SplitRow always returns at least one value and dt has no columns
                            // yet, so AdjustColumnCount always acts here. Without flexible mode
                            // the names are cut, or padded with nulls, to exactly columnCount
                            // entries: 1 header name with columnCount 3 gives 3 columns. With
                            // flexible mode it adds placeholder columns that SetDataTableColumns
                            // then clears.
                            AdjustColumnCount(columnCount, dt, ref vals);

                            SetDataTableColumns(dt, vals);
                            // Replaces the count that flexible mode raised inside
                            // AdjustColumnCount with the real header width.
                            this.readColumnCount = dt.Columns.Count;
                        }
                        else
                        {
                            this.errorTable.Rows.Add(new object[]{ 
                                this.readRowCount, 
                                errorInfo, 
                                errorData
                            });

                            if (this.isDiscontinuedAtError)
                            {
                                // Returns before AcceptChanges and before reading any data, with a
                                // table that has no columns.
                                return dt;
                            }
                        }
                    }

                    #endregion

                } // if (isExistsHeaderRow)

                // Blank lines still raise readRowCount, so error row numbers keep pace with the
                // lines read.
                while ((orgLine = reader.ReadLine()) != null)
                {
                    this.readRowCount++;

                    // 行が空の場合スキップ出来るようにする
                    if (orgLine.Length > 0)
                    {

                        string[] vals = SplitRow(orgLine);

                        #region 列ヘッダがない場合

                        // Reached when there was no header, or it was blank or rejected; the names
                        // run Column001, Column002 and on up to columnCount.
                        if (dt.Columns.Count == 0)
                        {
                            // 列ヘッダがなかった場合の仮の列ヘッダを作成
                            SetDataTableColumns(dt, columnCount);
                        }

                        #endregion

                        string errorInfo = null;
                        string errorData = null;

                        if (CheckAddRowToDataTable(vals, ref errorInfo, ref errorData))
                        {
                            // Applied after the check, so CheckAddRowToDataTable sees the whole
                            // split row before any cut.
                            AdjustColumnCount(columnCount, dt, ref vals);

                            // The string array is passed as the params object array, so its
                            // elements fill the columns in order.
                            dt.Rows.Add(vals);
                        }
                        else
                        {
                            this.errorTable.Rows.Add(new object[]{ 
                                this.readRowCount, 
                                errorInfo, 
                                errorData
                            });

                            // break rather than return, so the method still runs AcceptChanges and
                            // returns the rows added so far.
                            if (this.isDiscontinuedAtError)
                            {
                                break;
                            }
                        }
                    }
                } // while

            }
            finally
            {
                // Runs on every exit, including the early return and any thrown exception.
                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                }

                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
            }

            // Marks the loaded rows as unchanged, so the returned table reports no pending
            // changes.
            dt.AcceptChanges();

            return dt;
        }


        /// <summary>
        /// Does nothing when the row fits the current columns. In flexible mode it adds
        /// object-typed columns named after their position: 3 columns and a 5-value row add
        /// Column004 and Column005 and raise readColumnCount by 2. Otherwise the values are cut to
        /// columnCount elements.
        /// </summary>
        private void AdjustColumnCount(int columnCount, DataTable dt, ref string[] values)
        {
            if (values.Length > dt.Columns.Count)
            {
                if (this.isFlexibleColumnCount)
                {
                    int colCount = dt.Columns.Count;
                    // 足りない列数を生成
                    for (int i = 0, n = values.Length - dt.Columns.Count; i < n; i++)
                    {
                        dt.Columns.Add(CreateColumnHeaderString(colCount + i), typeof(object));
                        this.readColumnCount++;
                    }
                }
                else
                {
                    // 実行時指定の列数より多くデータを読出さない
                    string[] newVals = new string[columnCount];

                    for (int i = 0; i < columnCount && i < values.Length; i++)
                    {
                        newVals[i] = values[i];
                    }

                    values = newVals;
                }
            }
        }


        /// <summary>
        /// 列ヘッダの文字列の状態をチェックする(派生クラスで上書き）
        /// </summary>
        /// <param name="columns">CSVファイルの1行から分かたれた文字の配列</param>
        /// <param name="errorInfo">エラーの内容を記述する文字列</param>
        /// <param name="errorData">エラー発生時の、その該当行のデータ</param>
        /// <returns>列ヘッダのデータとして有効ならtrue, 無効ならfalseを返す</returns>
        protected virtual bool CheckColumnHeader(string[] columns, ref string errorInfo, ref string errorData)
        {
            // The base version accepts every header. An override that returns false should fill
            // errorInfo and errorData, which Read stores in ErrorTable with the row count.
            return true;
        }


        /// <summary>
        /// DataTableに行を追加する前に対象配列をチェックする（派生クラスで上書き）
        /// </summary>
        /// <param name="values">CSVファイルの1行から分割・分離した文字列の配列</param>
        /// <param name="errorInfo">エラーの内容を記述する文字列</param>
        /// <param name="errorData">エラー発生時の、その該当行のデータ</param>
        /// <returns>有効な行のデータならtrue, 無効ならfalseを返す</returns>
        protected virtual bool CheckAddRowToDataTable(string[] values, ref string errorInfo, ref string errorData)
        {
            // The base version accepts every row; on false, Read records the row instead of adding
            // it, and stops only if IsDiscontinuedAtError is set.
            return true;
        }


        /// <summary>
        /// 列名の配列から列を作成する
        /// </summary>
        /// <param name="table">DataTable</param>
        /// <param name="columns">列名の配列</param>
        protected void SetDataTableColumns(DataTable table, string[] columns)
        {
            // An empty array keeps the existing columns; otherwise they are cleared and each name
            // becomes a string column, unlike the object columns that flexible mode adds.
            if (columns.Length <= 0)
            {
                return;
            }

            table.Columns.Clear();

            for (int i = 0; i < columns.Length; i++)
            {
                table.Columns.Add(columns[i], typeof(string));
            }
        }

        protected void SetDataTableColumns(DataTable table, int columnCount)
        {
            if (columnCount <= 0)
            {
                return;
            }

            // Names come from CreateColumnHeaderString, so index 0 becomes Column001.
            string[] columns = CreateColumnHeaderStrings(columnCount);

            table.Columns.Clear();

            for (int i = 0; i < columnCount; i++)
            {
                table.Columns.Add(columns[i], typeof(string));
            }
        }

        protected string[] CreateColumnHeaderStrings(int columnCount)
        {
            string[] ret = new string[columnCount];

            for (int i = 0; i < columnCount; i++)
            {
                ret[i] = CreateColumnHeaderString(i);
            }

            return ret;
        }

        protected string CreateColumnHeaderString(int columnIndex)
        {
            // The one-based position is padded to three digits, so index 11 gives Column012; from
            // index 999 the names simply get longer, as in Column1000.
            return string.Format("Column{0:000}", columnIndex + 1);
        }

        /// <summary>
        /// Returns at least one element: an empty line gives a single empty string, and a trailing
        /// separator adds an empty last cell, so a, gives a and an empty string. Doubled double
        /// quotes become one in every cell, quoted or not, using a fixed double quote rather than
        /// the configured marks.
        /// </summary>
        public string[] SplitRow(string value)
        {
            #region ArgumentNullException

            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            #endregion

            // 行末の改行を取り除く
            value = value.Trim(new char[] { '\r', '\n' });

            // Cells are collected here in order and copied to a string array at the end.
            ArrayList columns = ArrayList.Synchronized(new ArrayList());

            // asdf,"qwer","sdf"""
            // 8丁目,"banchi,11g","hikji""hjo""teji"
            string stat = null;

            // The bound is <= Length so that a separator at the very end leaves i equal to Length,
            // which produces the empty last cell below.
            for (int i = 0; i <= value.Length; i++)
            {
                if (i + 1 > value.Length)
                {
                    columns.Add(string.Empty);
                    break;
                }

                // Arguments are evaluated left to right, so both tests read the character at the
                // cell start before i moves. A quoted cell is searched from just past its opening
                // quote for the end mark followed by the separator, which lets separators inside
                // the quotes through. An unquoted cell is searched for the separator alone.
                int n1 = value.IndexOf(stat = (value[i].ToString() == this.startQuotationMark ? this.endQuotationMark + this.separate : this.separate), i += (value[i].ToString() == this.startQuotationMark ? 1 : 0));
                int vLength = n1 - i;

                // 後続の区切り文字が見つからない場合（最終列）、IndexOfは-1を返す
                if (n1 < 0)
                {
                    // vLength is always negative here, so it is replaced by the length of the rest
                    // of the line; a quoted last cell then drops its closing quote.
                    if (vLength < 0)
                    {
                        vLength = value.Length - i;
                    }
                    if (stat[0].ToString() == this.endQuotationMark)
                    {
                        vLength--;
                    }
                }

                // Trace for asdf,"qwer","sdf""": asdf ends at the comma at index 4; qwer runs from
                // 6 up to the quote-comma at 10; the last cell starts at 13 and finds no
                // quote-comma, so it takes 6 characters minus the closing quote, sdf"", which the
                // next line turns into sdf".
                string orgStr = value.Substring(i, vLength);
                orgStr = orgStr.Replace("\"\"", "\"");

                columns.Add(orgStr);

                // Moves i to the separator after this cell, searching from the closing quote when
                // the cell was quoted; the loop's i++ then steps onto the next cell's first
                // character.
                i = value.IndexOf(this.separate, i + vLength);

                // No further separator means the cell just read was the last one.
                if (i < 0)
                {
                    break;
                }

            } // for end

            columns.TrimToSize();

            return columns.ToArray(typeof(string)) as string[];
        }

        #endregion - - - - - CSVReader methods - - - - - 
    }
}
