/*
 * Builds multi-line reports of an exception with Japanese labels. Each report gives the user and
 * machine, the entry assembly's module name and title, then the exception's message, source, type,
 * method and stack trace. CreateMessage covers only the outer exception. GetExportContexts adds a
 * timestamp at depth 0 and calls itself for each InnerException, indenting each nested level with
 * one tab per depth.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Reflection;

namespace belrafen.Utilities
{
    /// <summary>
    /// 例外に関する便利メソッドを提供します。
    /// </summary>
    public static class ExceptionHelper
    {
        /// <summary>
        /// 指定された例外を元に、基本情報が書かれた
        /// メッセージ文を作成します。
        /// </summary>
        /// <param name="ex">例外を元に作成したいException</param>
        /// <returns>指定された例外を元に作成されたメッセージ文。</returns>
        public static string CreateMessage(Exception ex)
        {
            if (ex == null)
            {
                // A null exception yields an empty string instead of an exception.
                return String.Empty;
            }

            StringBuilder builder = null;
            Assembly asm = null;
            AssemblyTitleAttribute title = null;

            try
            {
                builder = new StringBuilder();
                // GetEntryAssembly can return null when no managed entry point exists, and the
                // entry assembly may have no AssemblyTitleAttribute; both are then left blank.
                asm = Assembly.GetEntryAssembly();
                title = asm == null ? null : (AssemblyTitleAttribute)Attribute.GetCustomAttribute(asm, typeof(AssemblyTitleAttribute));

                #region 例外情報作成
                builder.AppendLine("【 基本情報 】");
                builder.AppendFormat("ユーザー : {0}\r\n", Environment.UserName);
                builder.AppendFormat("端末     : {0}\r\n", Environment.MachineName);
                builder.AppendLine();
                
                builder.AppendLine("【 実行時情報 】");
                // The module name and title print as empty when the entry assembly or its title
                // attribute is missing, because a null format argument is written as an empty
                // string.
                builder.AppendFormat("アセンブリ         : {0}\r\n", asm == null ? null : asm.ManifestModule.Name);
                builder.AppendFormat("アプリケーション名 : {0}\r\n", title == null ? null : title.Title);
                builder.AppendLine();
                
                builder.AppendLine("【 例外情報 】");
                builder.AppendFormat("メッセージ : {0}\r\n", ex.Message);
                builder.AppendFormat("原因       : {0}\r\n", ex.Source);
                builder.AppendFormat("種類       : {0}\r\n", ex.GetType().FullName);
                // TargetSite is null for an exception that was never thrown, and then prints as
                // empty.
                builder.AppendFormat("メソッド   : {0}\r\n", ex.TargetSite);
                builder.AppendFormat("場所       : \r\n");
                if (ex.StackTrace != null)
                {
                    // Every occurrence of 場所 is removed from the trace text. A never-thrown
                    // exception has a null StackTrace, and this part is skipped.
                    builder.Append(ex.StackTrace.Replace("場所", ""));
                }
                #endregion

                return builder.ToString();
            }
            finally
            {
                title = null;
                asm = null;
                builder = null;
            }
        }

        /// <summary>
        /// 指定された例外を基に、表示用の文字列を作成します。
        /// </summary>
        /// <param name="ex">例外情報</param>
        /// <param name="depth">再帰関数の深さ</param>
        /// <returns>指定された例外を基に作成された、表示用文字列。</returns>
        public static string GetExportContexts(Exception ex, int depth)
        {
            StringBuilder sBuilder = null;
            Assembly asm = null;
            AssemblyTitleAttribute title = null;

            try
            {
                sBuilder = new StringBuilder();
                asm = Assembly.GetEntryAssembly();
                title = asm == null ? null : (AssemblyTitleAttribute)Attribute.GetCustomAttribute(asm, typeof(AssemblyTitleAttribute));

                // Unlike CreateMessage, this method reads ex without a null check. depth must be
                // zero or more, because it sets the length of the tab string.
                string tabs = new string('\t', depth);

                #region 例外情報作成
                // Only the top level writes the basic and runtime sections and the timestamp.
                // Nested calls write a numbered inner-exception heading instead.
                if (depth == 0)
                {
                    #region 本体の情報
                    sBuilder.AppendLine("【 基本情報 】");
                    sBuilder.AppendFormat("ユーザー : {0}\r\n", Environment.UserName);
                    sBuilder.AppendFormat("端末     : {0}\r\n", Environment.MachineName);
                    sBuilder.AppendLine();

                    sBuilder.AppendLine("【 実行時情報 】");
                    sBuilder.AppendFormat("アセンブリ         : {0}\r\n", asm == null ? null : asm.ManifestModule.Name);
                    sBuilder.AppendFormat("アプリケーション名 : {0}\r\n", title == null ? null : title.Title);
                    sBuilder.AppendFormat("例外発生日時       : {0}\r\n", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
                    sBuilder.AppendLine();

                    sBuilder.AppendLine("【 例外情報 】");
                    #endregion
                }
                else
                {
                    // 内部例外用
                    sBuilder.AppendLine();
                    // At depth 2, for example, the heading is two tabs followed by 内部例外情報2.
                    sBuilder.AppendFormat("{0}内部例外情報{1}\r\n", tabs, depth);
                }

                sBuilder.AppendFormat("{0}メッセージ : {1}\r\n", tabs, ex.Message);
                sBuilder.AppendFormat("{0}原因       : {1}\r\n", tabs, ex.Source);
                sBuilder.AppendFormat("{0}種類       : {1}\r\n", tabs, ex.GetType().FullName);
                sBuilder.AppendFormat("{0}メソッド   : {1}\r\n", tabs, ex.TargetSite);
                if (ex.StackTrace != null)
                {
                    sBuilder.AppendFormat("{0}場所       : \r\n", tabs);
                    // Every CRLF in the trace is followed by this level's tabs, so each frame line
                    // stays indented under its heading.
                    sBuilder.AppendFormat("{0}{1}\r\n", tabs, ex.StackTrace.Replace("場所", "").Replace("\r\n", "\r\n" + tabs));
                }
                #endregion

                // Recursion ends at the first exception with no InnerException. Each nested
                // level's text is appended after its parent's, and the call passes depth + 1.
                if (ex.InnerException != null)
                {
                    // 再帰呼び出し
                    sBuilder.Append(GetExportContexts(ex.InnerException, depth = depth + 1));
                }

                return sBuilder.ToString();
            }
            finally
            {
                title = null;
                asm = null;
                sBuilder = null;
            }
        }
    }
}
