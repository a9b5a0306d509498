/*
 * Named character and line-break constants. The chars are compile-time constants, while the
 * strings are static readonly because Environment.NewLine is only known at run time and depends on
 * the platform. The three suffixed variants fix the sequence instead: carriage return, line feed,
 * and carriage return followed by line feed.
 */
using System;

namespace belrafen.Utilities
{
    [Serializable]
    public static class ControlChars
    {
        #region - - - - - ControlChars constants - - - - - 

        public const Char Null = '\0';
        public const Char Back = '\b';
        public const Char Tab = '\t';
        public const Char VerticalTab = '\v';
        public const Char LineFeed = '\n';
        public const Char FormFeed = '\f';
        public const Char SingleQuote = '\'';
        public const Char DoubleQuote = '"';
        public const Char WhiteSpace = ' ';

        #endregion - - - - - ControlChars constants - - - - - 

        #region - - - - - ControlChars constants with VisualBasic - - - - - 

        public static readonly string NewLine = Environment.NewLine;
        public static readonly string NewLineMacintosh = ((Char)13).ToString();
        public static readonly string NewLineUnix = ((Char)10).ToString();
        public static readonly string NewLineWindows = ((Char)13).ToString() + ((Char)10).ToString();

        #endregion - - - - - ControlChars constants with VisualBasic - - - - - 

    }
}
