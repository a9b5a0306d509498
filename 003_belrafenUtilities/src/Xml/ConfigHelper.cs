/*
 * Reads and edits settings stored in XML files. The read and remove methods work on the
 * appSettings section of the entry assembly's configuration file, located by appending ".config"
 * to the assembly path, and use add elements with key and value attributes. The Write overloads
 * take any file and element name and store each value as the text of a child element named by its
 * key. Each call loads the whole file into a new XmlDocument, edits it in memory and, for writers
 * and removers, saves it back, so nothing is shared between calls. Failures inside the public
 * methods surface as ApplicationException with the cause as the inner exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;


namespace belrafen.Utilities.Xml
{
    /// <summary>
    /// アプリケーションの構成ファイルから構成情報を取得しまたは構成ファイルに構成情報を設定する 
    /// メソッドを公開します。
    /// </summary>
    /// <remarks>
    /// このクラスは継承できません。
    /// </remarks>
    [Serializable]
    public static class ConfigHelper
    {
        /// <summary>アプリケーション構成ファイルの拡張子が格納されています。</summary>
        public const string ConfigExt = ".config";

        /// <summary>空のアプリケーション構成ファイルのXmlが格納されています。</summary>
        public const string EmptyAppConfigXml = @"<?xml version=""1.0"" encoding=""utf-8""?><configuration><appSettings></appSettings></configuration>";

        /// <summary>指定されたキーを使用してアプリケーション構成ファイルから構成情報を取得するメソッドです ( <see cref="ConfigHelper.Read(String)"/> )。</summary>
        /// <param name="key">構成情報を読取る時使用するキー。</param>
        /// <returns>指定されたキーの構成情報。</returns>
        /// <exception cref="System.ApplicationException">
        /// <para>アプリケーション構成ファイルの読込みに失敗しました。</para>
        /// </exception>
        public static string Read(string key)
        {
            string retValue = null;
            FileInfo acFileInfo = null;

            XmlDocument acXmlDoc = null;

            try
            {
                // The entry assembly path gets the extension appended, so "C:\App\Tool.exe"
                // becomes "C:\App\Tool.exe.config".
                string configFilePath = entryAssembly.Location + ConfigExt;
                acFileInfo = new FileInfo(configFilePath);
                if (!acFileInfo.Exists)
                {
                    // A missing file gives null, the same result as a file that lacks the key, so
                    // callers cannot tell the two apart.
                    return null;
                }

                acXmlDoc = new XmlDocument();
                // With no resolver, Load does not fetch external DTDs or entities referenced by
                // the file.
                acXmlDoc.XmlResolver = null;
                acXmlDoc.Load(acFileInfo.FullName);

                // This loop throws if the configuration or appSettings element is missing. The
                // failure is reported as ApplicationException.
                foreach (XmlElement element in acXmlDoc[xmlElementConfiguration][xmlElementAppSettings].OfType<XmlElement>())
                {
                    // The comparison is ordinal and case-sensitive, and only add elements are
                    // checked. The first matching add wins, so later duplicates are ignored. An
                    // add element without a key attribute makes the indexer return null, so
                    // reading Value throws and the search ends in ApplicationException.
                    if (element.Name == xmlElementAdd && element.Attributes[xmlAttributesKey].Value == key)
                    {
                        retValue = element.Attributes[xmlAttributesValue].Value;
                        break;
                    }
                }

                return retValue;

            }
            catch (Exception ex)
            {
                throw new ApplicationException("アプリケーション構成ファイルの読込みに失敗しました。", ex);
            }
            finally
            {
                acXmlDoc = null;
                acFileInfo = null;
            }
        }

        /// <summary>アプリケーション構成ファイルから構成情報を取得するメソッドです。</summary>
        /// <returns>キーと値を含む構成情報。</returns>
        /// <exception cref="System.ApplicationException">
        /// <para>アプリケーション構成ファイルの読込みに失敗しました。</para>
        /// </exception>
        public static Dictionary<string, string> Read()
        {
            Dictionary<string, string> config = new Dictionary<string, string>();
            FileInfo acFileInfo = null;

            XmlDocument acXmlDoc = null;

            try
            {
                string configFilePath = entryAssembly.Location + ConfigExt;
                acFileInfo = new FileInfo(configFilePath);
                if (!acFileInfo.Exists)
                {
                    // A missing file yields an empty dictionary rather than null.
                    return config;
                }

                acXmlDoc = new XmlDocument();
                acXmlDoc.XmlResolver = null;
                acXmlDoc.Load(acFileInfo.FullName);

                string key, value;
                foreach (XmlElement element in acXmlDoc[xmlElementConfiguration][xmlElementAppSettings].OfType<XmlElement>())
                {
                    if (element.Name == xmlElementAdd)
                    {
                        key = element.Attributes[xmlAttributesKey].Value;
                        value = element.Attributes[xmlAttributesValue].Value;

                        // The indexer is used instead of Add, so a repeated key overwrites the
                        // earlier entry. For example, adds of "a"=1 and then "a"=2 leave "a"
                        // mapped to 2, while Read(key) returns 1 for the same file.
                        config[key] = value;
                    }
                }

                return config;

            }
            catch (Exception ex)
            {
                throw new ApplicationException("アプリケーション構成ファイルの読込みに失敗しました。", ex);
            }
            finally
            {
                acXmlDoc = null;
                acFileInfo = null;
            }
        }

        /// <summary>
        /// 指定された要素の指定されたキーを使用して XML ファイルに構成情報を設定します ( 存在しない場合は新規追加する )。
        /// </summary>
        /// <param name="sFilePath">構成情報を設定する XML ファイルのパス。</param>
        /// <param name="sElement">構成情報を格納する要素名。</param>
        /// <param name="key">構成情報を設定する時使うキー。</param>
        /// <param name="value">構成情報を設定する値。</param>
        /// <exception cref="System.ApplicationException">
        /// <para>XMLファイルの書込みに失敗しました。</para>
        /// </exception>
        public static void Write(string sFilePath, string sElement, string key, string value)
        {
            FileInfo fileInfo = null;
            XmlDocument xmlDoc = null;
            bool isExist = false;
            try
            {
                fileInfo = new FileInfo(sFilePath);

                if (fileInfo == null)
                {
                    return;
                }

                xmlDoc = new XmlDocument();
                // A missing file is replaced by EmptyAppConfigXml in memory, and its only
                // top-level element is configuration.
                LoadXmlDocument(xmlDoc, fileInfo);

                // The indexer on the document looks only at the document's direct children, so
                // sElement must name the root element; any other name gives null, and the loop
                // throws into ApplicationException. Children are matched by element name, not by
                // add elements with a key attribute.
                foreach (XmlElement element in xmlDoc[sElement].OfType<XmlElement>())
                {
                    if (element.Name == key)
                    {
                        // 値を更新する
                        element.InnerText = value;
                        isExist = true;
                        // Only the first child with that name is updated; any later duplicates
                        // keep their old text.
                        break;
                    }
                }

                if (!isExist)
                {
                    // キーが見つからなかったのでキーと値を新規作成する
                    XmlElement newElement = CreateElement(xmlDoc, key, value);
                    // A new entry is appended as the last child of the element.
                    xmlDoc[sElement].AppendChild(newElement);
                }

                // Save rewrites the whole file. If the file was missing, this creates it.
                xmlDoc.Save(fileInfo.FullName);

           }
           catch (Exception ex)
           {
                throw new ApplicationException("XMLファイルの書込みに失敗しました。", ex);
            }
            finally
            {
                xmlDoc = null;
                fileInfo = null;
            }
        }

        /// <summary>
        /// 指定された要素に XML ファイルの構成情報を設定します。
        /// </summary>
        /// <param name="sFilePath">構成情報を設定する XML ファイルのパス。</param>
        /// <param name="sElement">構成情報を格納する要素名。</param>
        /// <param name="datas">キーと値を含む構成情報を設定する値。</param>
        /// <exception cref="System.ApplicationException">
        /// <para>XMLファイルの書込みに失敗しました。</para>
        /// </exception>
        public static void Write(string sFilePath, string sElement, Dictionary<string, string> datas)
        {
            FileInfo fileInfo = null;
            XmlDocument xmlDoc = null;

            try
            {
                fileInfo = new FileInfo(sFilePath);

                if (fileInfo == null)
                {
                    return;
                }

                xmlDoc = new XmlDocument();
                LoadXmlDocument(xmlDoc, fileInfo);

                // ToList takes a snapshot of the children. Removing nodes from the live ChildNodes
                // list while enumerating it would skip the node after each one removed. Every
                // child whose name is a key is removed, including duplicates.
                foreach (XmlElement element in xmlDoc[sElement].ChildNodes.OfType<XmlElement>().ToList())
                {
                    if (datas.ContainsKey(element.Name))
                    {
                        xmlDoc[sElement].RemoveChild(element);
                    }
                }

                string value;
                XmlElement newElement;
                // Every entry is re-created at the end of the element, so replaced entries move
                // after the untouched ones. For example, children a, b and c with datas holding
                // only a end up in the order b, c, a.
                foreach (string key in datas.Keys)
                {
                    value = datas[key];

                    // キーと値を新規作成する
                    newElement = CreateElement(xmlDoc, key, value);
                    xmlDoc[sElement].AppendChild(newElement);
                }

                xmlDoc.Save(fileInfo.FullName);

        	}
	        catch (Exception ex)
	        {
                throw new ApplicationException("XMLファイルの書込みに失敗しました。", ex);
	        }
            finally
            {
                xmlDoc = null;
                fileInfo = null;
            }
        }

        /// <summary>アプリケーション構成ファイルに指定されたキーの構成情報を削除するメソッドです。</summary>
        /// <param name="key">削除する構成情報をヒットさせるキー。</param>
        /// <exception cref="System.ApplicationException">
        /// <para>アプリケーション構成ファイルの書込みに失敗しました。</para>
        /// </exception>
        public static void Remove(string key)
        {
            FileInfo fileInfo = null;
            XmlDocument xmlDoc = null;

            try
            {
                string configFilePath = entryAssembly.Location + ConfigExt;
                fileInfo = new FileInfo(configFilePath);

                if (fileInfo == null)
                {
                    return;
                }

                xmlDoc = new XmlDocument();
                LoadXmlDocument(xmlDoc, fileInfo);

                foreach (XmlElement element in xmlDoc[xmlElementConfiguration][xmlElementAppSettings].OfType<XmlElement>())
                {
                    // The loop breaks right after RemoveChild, so enumeration never continues over
                    // the changed list; only the first matching add element is removed.
                    if (element.Name == xmlElementAdd && element.Attributes[xmlAttributesKey].Value == key)
                    {
                        xmlDoc[xmlElementConfiguration][xmlElementAppSettings].RemoveChild(element);
                        break;
                    }
                }

                // The document is saved even when no key matched. A missing file is therefore
                // created with an empty appSettings section.
                xmlDoc.Save(fileInfo.FullName);

		    }
	        catch (Exception ex)
	        {
                throw new ApplicationException("アプリケーション構成ファイルの書込みに失敗しました。", ex);
	        }
            finally
            {
                xmlDoc = null;
                fileInfo = null;
            }
        }

        /// <summary>アプリケーション構成ファイルの構成情報を削除するメソッドです。</summary>
        /// <exception cref="System.ApplicationException">
        /// <para>アプリケーション構成ファイルの書込みに失敗しました。</para>
        /// </exception>
        public static void RemoveAll()
        {
            FileInfo fileInfo = null;
            XmlDocument xmlDoc = null;

            try
            {
                string configFilePath = entryAssembly.Location + ConfigExt;
                fileInfo = new FileInfo(configFilePath);

                if (fileInfo == null)
                {
                    return;
                }

                xmlDoc = new XmlDocument();
                LoadXmlDocument(xmlDoc, fileInfo);

                // The elements are first copied into a list so that removing them does not disturb
                // the enumeration of the live child list.
                List<XmlElement> elements = new List<XmlElement>();
                foreach (XmlElement element in xmlDoc[xmlElementConfiguration][xmlElementAppSettings].OfType<XmlElement>())
                {
                    elements.Add(element);
                }

                foreach (XmlElement element in elements)
                {
                    // Only add elements are removed; any other elements under appSettings stay in
                    // the file.
                    if (element.Name == xmlElementAdd)
                    {
                        xmlDoc[xmlElementConfiguration][xmlElementAppSettings].RemoveChild(element);
                    }
                }

                xmlDoc.Save(fileInfo.FullName);

		    }
	        catch (Exception ex)
	        {
                throw new ApplicationException("アプリケーション構成ファイルの書込みに失敗しました。", ex);
	        }
            finally
            {
                xmlDoc = null;
                fileInfo = null;
            }
        }

        /// <summary>
        /// Shared by the Write overloads, Remove and RemoveAll, so each of them creates the file's
        /// content from EmptyAppConfigXml when the file does not exist, instead of failing.
        /// </summary>
        private static void LoadXmlDocument(XmlDocument xmlDoc, FileInfo fileInfo)
        {
            xmlDoc.XmlResolver = null;
            if (!fileInfo.Exists)
            {
                xmlDoc.LoadXml(EmptyAppConfigXml);
            }
            else
            {
                xmlDoc.Load(fileInfo.FullName);
            }
        }

        private static XmlElement CreateAddElement(XmlDocument xmlDoc, string key, string value)
        {
            XmlElement newElement = xmlDoc.CreateElement(xmlElementAdd);
            newElement.Attributes.Append(xmlDoc.CreateAttribute(xmlAttributesKey));
            newElement.Attributes.Append(xmlDoc.CreateAttribute(xmlAttributesValue));
            newElement.Attributes[xmlAttributesKey].Value = key;
            newElement.Attributes[xmlAttributesValue].Value = value;
            return newElement;
        }

        /// <summary>
        /// The key becomes the element name, so a key that is not a valid XML name makes
        /// CreateElement throw XmlException, which callers wrap in ApplicationException.
        /// </summary>
        private static XmlElement CreateElement(XmlDocument xmlDoc, string sElement, string value)
        {
            XmlElement newElement = xmlDoc.CreateElement(sElement);
            newElement.InnerText = value;
            return newElement;
        }

        /// <summary>
        /// Captured once when the type is initialised. The configuration path therefore follows the
        /// process's entry executable, not this library's own assembly.
        /// </summary>
        private static readonly Assembly entryAssembly = Assembly.GetEntryAssembly();
        /// <summary>
        /// Section, element and attribute names follow the standard app.config layout and are
        /// matched case-sensitively.
        /// </summary>
        private const string xmlElementConfiguration = "configuration";
        private const string xmlElementAppSettings = "appSettings";
        private const string xmlElementAdd = "add";
        private const string xmlAttributesKey = "key";
        private const string xmlAttributesValue = "value";
    }
}
