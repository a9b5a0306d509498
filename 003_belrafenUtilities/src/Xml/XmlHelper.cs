using System;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;


namespace belrafen.Utilities.Xml
{
	/// <summary>
	/// XML データの操作および XML スキーマ ファイルのサポートを提供する静的メソッドとプロパティを公開します。
	/// </summary>
	/// <remarks>
	/// このクラスは継承できません。
	/// </remarks>
    [Serializable]
    public static class XmlHelper
    {
        /// <summary>
        /// 指定された XML ファイルから XML データを読込み、<see cref="System.Data.DataSet"/> オブジェクトを作成するメソッドです。
        /// </summary>
        /// <param name="xmlFilePath">XML データが格納された XML ファイルのパス。</param>
        /// <returns>XML データの XML ファイルから作成された <see cref="System.Data.DataSet"/> オブジェクト。</returns>
        /// <exception cref="System.IO.FileNotFoundException">
        /// <para><paramref name="xmlFilePath"/> パラメータで指定された XML ファイルが見つかりません。</para>
        /// </exception>
        /// <exception cref="System.Exception">
        /// <para>XML ファイルの読込みに失敗しました。</para>
        /// </exception>
        public static DataSet Read(string xmlFilePath)
        {
            // Checked before the try, so a missing file is reported as FileNotFoundException
            // rather than wrapped.
            if (!File.Exists(xmlFilePath))
            {
                throw new FileNotFoundException("xmlFilePath パラメータで指定された XML ファイルが見つかりません。", xmlFilePath);
            }

            // The copy goes into a new file of its own in the temporary folder, so calls never
            // share or overwrite a copy.
            string tempPath = Path.GetTempFileName();

            try
            {
                // Data is parsed from the copy; the original is only opened by File.Copy.
                // Overwrite is allowed, so the empty file made for the copy is replaced.
                File.Copy(xmlFilePath, tempPath, true);

                //── 指定したパスに読込みモードでファイルを開く
                using (FileStream acFileStream = new FileStream (tempPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // The text is decoded as UTF-8 unless a byte-order mark in the file names
                    // another encoding.
                    using (StreamReader acStreamReader = new StreamReader(acFileStream, Encoding.UTF8))
                    {
                        using (DataSet ds = new DataSet())
                        {
                            foreach (DataTable dt in ds.Tables)
                            {
                                dt.BeginLoadData();
                            }

                            ds.ReadXml(acStreamReader);

                            foreach (DataTable dt in ds.Tables)
                            {
                                dt.EndLoadData();
                            }

                            return ds;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("XML ファイルの読込みに失敗しました。", ex);
            }
            finally
            {
                // This runs on success and failure alike. File.Delete does not throw when the copy
                // was never made.
                File.Delete(tempPath);
            }
        }

        /// <summary>
        /// 指定された XML ファイルおよび XML スキーマ ファイルから XML データと XML スキーマ定義 (XSD) を読込み、
        /// <see cref="System.Data.DataSet"/> オブジェクトを作成するメソッドです。
        /// </summary>
        /// <param name="xmlFilePath">XML データが格納された XML ファイルのパス。</param>
        /// <param name="xsdFilePath">XML スキーマ定義 (XSD) が格納された XML スキーマ ファイルのパス。</param>
        /// <returns>XML データおよび XML スキーマ定義 (XSD) の XML ファイルから作成された <see cref="System.Data.DataSet"/> オブジェクト。</returns>
        /// <exception cref="System.IO.FileNotFoundException">
        /// <para><paramref name="xmlFilePath"/> パラメータで指定された XML ファイルが見つかりません。</para>
        /// <para><paramref name="xsdFilePath"/> パラメータで指定された XML スキーマ ファイルが見つかりません。</para>
        /// </exception>
        /// <exception cref="System.Exception">
        /// <para>XML ファイルおよび XML スキーマ ファイルの読込みに失敗しました。</para>
        /// </exception>
        public static DataSet ReadWithSchema(string xmlFilePath, string xsdFilePath)
        {
            FileInfo xmlFile = new FileInfo(xmlFilePath);
            FileInfo xsdFile = new FileInfo(xsdFilePath);

            // Both files are checked before reading, so a missing one gives FileNotFoundException
            // rather than a wrapped exception.
            if (!xmlFile.Exists)
            {
                throw new FileNotFoundException("xmlFilePath パラメータで指定された XML ファイルが見つかりません。", xmlFilePath);
            }
            if (!xsdFile.Exists)
            {
                throw new FileNotFoundException("xsdFilePath パラメータで指定された XML スキーマ ファイルが見つかりません。", xsdFilePath);
            }

            string tempXmlPath;
            string tempXsdPath;

            try
            {
                using (DataSet ds = new DataSet())
                {
                    // Unlike Read, these are the original files, opened directly without a
                    // temporary copy.
                    tempXmlPath = xmlFile.FullName;
                    tempXsdPath = xsdFile.FullName;

                    foreach (DataTable dt in ds.Tables)
                    {
                        dt.BeginLoadData();
                    }

                    // The schema is read before the data so that rows load into the tables and
                    // column types the XSD defines. Reading the data first would infer tables and
                    // columns from the XML instead.
                    using (StreamReader xsdReader = new StreamReader(tempXsdPath))
                    {
                        ds.ReadXmlSchema(xsdReader);
                    }
                    // StreamReader with no encoding reads UTF-8 and honors a byte-order mark.
                    using (StreamReader xmlReader = new StreamReader(tempXmlPath))
                    {
                        ds.ReadXml(xmlReader);
                    }

                    foreach (DataTable dt in ds.Tables)
                    {
                        dt.EndLoadData();
                    }

                    return ds;
                }
            }
            catch (Exception ex)
            {
                // The FileNotFoundException checks above sit outside the try, so only failures
                // during reading get this wrapper.
                throw new Exception("XML ファイルおよび XML スキーマ ファイルの読込みに失敗しました。", ex);
            }
            finally
            {
                xmlFile = null;
                xsdFile = null;
            }
        }

        /// <summary>
        /// 指定された XML ファイルから XML データおよび XML スキーマ定義 (XSD) を読込み、
        /// <see cref="System.Data.DataSet"/> オブジェクトを作成するメソッドです。
        /// </summary>
        /// <param name="xmlFilePath">XML データが格納された XML ファイルのパス。</param>
        /// <returns>XML データおよび XML スキーマ定義 (XSD) の XML ファイルから作成された <see cref="System.Data.DataSet"/> オブジェクト。</returns>
        /// <exception cref="System.Exception">
        /// <para>XML ファイルの読込みに失敗しました。</para>
        /// </exception>
        /// <remarks>
        /// XML スキーマ ファイルには、XML ファイルと同じ場所にある拡張子 xsd のファイルが使用されます。
        /// </remarks>
        public static DataSet ReadWithSchema(string xmlFilePath)
        {
            FileInfo tempFile = null;

            try
            {
                tempFile = new FileInfo(xmlFilePath);
                string xmlPath = tempFile.FullName;
                // The schema path is the XML path with its extension replaced:
                // "C:\Data\orders.xml" gives "C:\Data\orders.xsd".
                string xsdPath = CreatePathDiffersExtension(xmlPath, "xsd");
                return ReadWithSchema(xmlPath, xsdPath);
            }
            catch (Exception ex)
            {
                // A missing file reported by the two-path overload arrives here wrapped, so
                // callers see Exception, not FileNotFoundException.
                throw new Exception("XML ファイルの読込みに失敗しました。", ex);
            }
            finally
            {
                tempFile = null;
            }
        }

        /// <summary>
        /// 指定した <see cref="System.Data.DataSet"/> の内容を XML ファイルに書込みます。
        /// </summary>
        /// <param name="dataSet">書込まれる XML ファイルのデータ。</param>
        /// <param name="xmlFilePath">書込まれる XML ファイルのパス。</param>
        /// <exception cref="System.Exception">
        /// <para>XML ファイルの書込みに失敗しました。</para>
        /// </exception>
        /// <remarks>
        /// 指定したパスに XML ファイルのフォルダが存在しない場合は、フォルダを作成しながら XML ファイルを書込みます。
        /// </remarks>
        public static void Write(DataSet dataSet, string xmlFilePath)
        {
            FileInfo tempFile = null;

            try
            {
                tempFile = new FileInfo(xmlFilePath);
                // DirectoryInfo.Create also creates any missing parent folders.
                if (!tempFile.Directory.Exists)
                {
                    tempFile.Directory.Create();
                }

                // IgnoreSchema writes data only, so reading the file back with Read infers tables
                // and columns from the data. An existing file is overwritten.
                dataSet.WriteXml(xmlFilePath, XmlWriteMode.IgnoreSchema);
            }
            catch (Exception ex)
            {
                throw new Exception("XML ファイルの書込みに失敗しました。", ex);
            }
            finally
            {
                tempFile = null;
            }
        }

        /// <summary>
        /// 指定された <see cref="System.Data.DataSet"/> の内容および XML スキーマ定義 (XSD) を XML ファイルに書込みます。
        /// </summary>
        /// <param name="dataSet">書込まれる XML ファイルのデータ。</param>
        /// <param name="xmlFilePath">書込まれる XML ファイルのパス。</param>
        /// <param name="xsdFilePath">書込まれる XML スキーマ ファイルのパス。</param>
        /// <exception cref="System.Exception">
        /// <para>XML ファイルおよび XML スキーマ ファイルの書込みに失敗しました。</para>
        /// </exception>
        /// <remarks>
        /// 指定したパスに XML ファイルのフォルダが存在しない場合は、フォルダを作成しながら XML ファイルを書込みます。
        /// </remarks>
        public static void WriteWithSchema(DataSet dataSet, string xmlFilePath, string xsdFilePath)
        {
            FileInfo xmlFile = null;
            FileInfo xsdFile = null;

            try
            {
                xmlFile = new FileInfo(xmlFilePath);
                xsdFile = new FileInfo(xsdFilePath);

                if (!xmlFile.Directory.Exists)
                {
                    xmlFile.Directory.Create();
                }
                if (!xsdFile.Directory.Exists)
                {
                    xsdFile.Directory.Create();
                }

                // Schema and data go to separate files, and both are overwritten if present.
                dataSet.WriteXmlSchema(xsdFilePath);
                dataSet.WriteXml(xmlFilePath, XmlWriteMode.IgnoreSchema);
            }
            catch (Exception ex)
            {
                throw new Exception("XML ファイルおよび XML スキーマ ファイルの書込みに失敗しました。", ex);
            }
            finally
            {
                xmlFile = null;
                xsdFile = null;
            }
        }

        /// <summary>
        /// 指定された <see cref="System.Data.DataSet"/> の内容および XML スキーマ定義 (XSD) を XML ファイルに書込みます。
        /// </summary>
        /// <param name="dataSet">書込まれる XML ファイルのデータ。</param>
        /// <param name="xmlFilePath">書込まれる XML ファイルのパス。</param>
        /// <exception cref="System.Exception">
        /// <para>xml ファイルの書込みに失敗しました。</para>
        /// </exception>
        /// <remarks>
        /// 指定したパスに XML ファイルのフォルダが存在しない場合は、フォルダを作成しながら XML ファイルを書込みます。
        /// </remarks>
        public static void WriteWithSchema(DataSet dataSet, string xmlFilePath)
        {
            FileInfo tempFile = null;
            string xmlPath = null;
            string xsdPath = null;

            try
            {
                tempFile = new FileInfo(xmlFilePath);
                xmlPath = tempFile.FullName;
                // As in ReadWithSchema, the schema file takes the XML path with extension xsd, so
                // the pair can be read back by ReadWithSchema(xmlFilePath).
                xsdPath = CreatePathDiffersExtension(xmlPath, "xsd");
                WriteWithSchema(dataSet, xmlPath, xsdPath);
            }
            catch (Exception ex)
            {
                throw new Exception("xmlの書込みに失敗しました。", ex);
            }
            finally
            {
                tempFile = null;
            }
        }

        private static string CreatePathDiffersExtension(string path, string extension)
        {
            // Null or empty arguments are rejected here rather than producing a malformed path.
            if (path == null)
            {
                throw new ArgumentNullException("path", "path パラメータが null (Nothing in Visual Basic) 参照です。");
            }
            if (path.Length == 0)
            {
                throw new ArgumentException("path パラメータが未指定です。", "path");
            }
            if (extension == null)
            {
                throw new ArgumentNullException("extension", "extension パラメータが null (Nothing in Visual Basic) 参照です。");
            }
            if (extension.Length == 0)
            {
                throw new ArgumentException("extension パラメータが未指定です。", "extension");
            }

            string newPath = path;
            // Everything from the last dot of the file name on is dropped, so "a.xml" gives "a". A
            // file name with no dot is kept whole, so "a" and "v1.0\a" give "a.xsd" and "v1.0\a.xsd".
            int index = newPath.LastIndexOf('.');
            if (index > newPath.LastIndexOfAny(new char[] { '\\', '/' }))
            {
                newPath = newPath.Substring(0, index);
            }
            // A leading dot is accepted, so "xsd" and ".xsd" give the same result.
            if (extension[0] == '.')
            {
                newPath += extension;
            }
            else
            {
                newPath += '.' + extension;
            }
            return newPath;
        }
    }
}
