/*
 * Unit tests for the general utility library: enum ranges, assembly attributes, array resizing,
 * CSV writing and reading, collection joins, hashing and symmetric encryption, value converters,
 * DataTable helpers, date arithmetic and Japanese era formatting, exception reports, number
 * formats, text measurement, byte-length string helpers, and XML and config files. Each test
 * builds its own inputs and writes files under random names in the system temp folder; the config
 * test restores the entry assembly's config file afterwards. The ExceptionHelper test runs part of
 * its work in a second AppDomain and passes the result back through domain data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Xunit;
using belrafen.Utilities;
using belrafen.Utilities.Collections;
using belrafen.Utilities.Cryptograms;
using belrafen.Utilities.CSV;
using belrafen.Utilities.Database;
using belrafen.Utilities.Date;
using belrafen.Utilities.Format;
using belrafen.Utilities.Graphics;
using belrafen.Utilities.Text;
using belrafen.Utilities.Xml;
using UEnum = belrafen.Utilities.Enum;

namespace belrafen.Tests
{
    /// <summary>
    /// A negative minimum, a zero and a gap up to 7 let the tests check signed ranges and that 3,
    /// inside the range, is not defined.
    /// </summary>
    public enum Sample { A = -2, B = 0, C = 7 }

    public class UtilitiesTests
    {
        /// <summary>
        /// Only builds a unique path from a new Guid without creating the file, so a fresh one also
        /// serves as a file that does not exist.
        /// </summary>
        private static string TempFile(string ext)
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ext);
        }

        [Fact]
        public void General_ReadsMachineUserAndScreen()
        {
            Assert.False(string.IsNullOrEmpty(General.ComputerName));
            Assert.False(string.IsNullOrEmpty(General.UserName));
            Assert.False(string.IsNullOrEmpty(General.HomeDesktopPath));
            Assert.True(General.PrimaryMonitorSize.Width > 0);
            // The primary monitor size must equal the size of the primary screen rectangle.
            Assert.Equal(General.PrimaryMonitorSize, General.PrimaryScreenRectangle.Size);
        }

        [Fact]
        public void Enum_MinMaxAndIsDefined()
        {
            Assert.Equal(-2L, UEnum.GetMinValue(typeof(Sample)));
            Assert.Equal(7L, UEnum.GetMaxValue(typeof(Sample)));
            // ListJoinType's largest member value is expected to be 2.
            Assert.Equal(2UL, UEnum.GetMaxValue(typeof(ListJoinType)));
            Assert.True(UEnum.IsDefined(typeof(Sample), 7));
            Assert.False(UEnum.IsDefined(typeof(Sample), 3));
            // A type that is not an enum is rejected with ArgumentException.
            Assert.Throws<ArgumentException>(() => UEnum.GetMaxValue(typeof(int)));
        }

        [Fact]
        public void AssemblyAttribute_ReadsTitleVersionAndCulture()
        {
            Assembly asm = typeof(General).Assembly;
            Assert.Equal("belrafen.Utilities", AssemblyAttribute.GetAssemblyTitleAttribute(asm).Title);
            Assert.Equal(asm.GetName().Version.ToString(), AssemblyAttribute.GetAssemblyVersionAttribute(asm).Version);
            // The library assembly has no culture, so its culture attribute reads as an empty
            // string.
            Assert.Equal("", AssemblyAttribute.GetAssemblyCultureAttribute(asm).Culture);
        }

        [Fact]
        public void ArrayValue_RepeatsWhenGrowingAndFoldsWhenShrinking()
        {
            // Growing repeats the source from its start: two bytes grown to five give 1,2,1,2,1.
            Assert.Equal(new byte[] { 1, 2, 1, 2, 1 }, ArrayValue.ResizeByteArray(new byte[] { 1, 2 }, 5));
            // Shrinking folds position i+n onto i with the given operator: four bytes shrunk to
            // two give 1^4 and 2^8, that is 5 and 10.
            Assert.Equal(new byte[] { 1 ^ 4, 2 ^ 8 }, ArrayValue.ResizeByteArray(new byte[] { 1, 2, 4, 8 }, 2, OperatorType.Xor));
            // Shrinking 1,4,2 to two with Or gives 1|2 = 3, and 4 has no partner, so it stays.
            Assert.Equal(new short[] { 3, 4 }, ArrayValue.ResizeShortArray(new short[] { 1, 4, 2 }, 2, OperatorType.Or));
            // And folds 0xFF with 0xF0 and 0x0F with 0x3C, giving 0xF0 and 0x0C.
            Assert.Equal(new byte[] { 0xF0, 0x0C }, ArrayValue.ResizeByteArray(new byte[] { 0xFF, 0x0F, 0xF0, 0x3C }, 2, OperatorType.And));
            // 7&6 = 6, while 3 has no partner and is kept.
            Assert.Equal(new long[] { 6, 3 }, ArrayValue.ResizeLongArray(new long[] { 7, 3, 6 }, 2, OperatorType.And));
            // Without an operator the later element replaces the earlier one, so 5 and 6 remain.
            Assert.Equal(new int[] { 5, 6 }, ArrayValue.ResizeIntArray(new int[] { 1, 2, 5, 6 }, 2));
            Assert.Equal(new long[] { 9, 9, 9 }, ArrayValue.ResizeLongArray(new long[] { 9 }, 3));
        }

        [Fact]
        public void CSV_WriteThenReadRoundTrip()
        {
            string path = TempFile(".csv");
            DataTable table = new DataTable();
            table.Columns.Add("Name");
            table.Columns.Add("Note");
            table.Rows.Add("a", "x,y");
            table.Rows.Add("b", "say \"hi\"");
            CSVWriter writer = new CSVWriter();
            // The first write puts a header, a title line and a group line and overwrites the
            // file; the second appends the two data rows without a header.
            Assert.True(writer.Write(path, table, true, new[] { "title" }, new[] { "group" }, false));
            Assert.True(writer.Write(path, table, false, null, null, true));

            CSVReader reader = new CSVReader();
            DataTable read = reader.Read(path, 1, true, 2);
            Assert.Equal(new[] { "Name", "Note" }, new[] { read.Columns[0].ColumnName, read.Columns[1].ColumnName });
            // the group header row is read as data; the appended rows follow
            Assert.Equal(5, read.Rows.Count);
            // A value with a comma and one with embedded quotes both read back unchanged.
            Assert.Equal("x,y", read.Rows[1][1]);
            Assert.Equal("say \"hi\"", read.Rows[2][1]);
            Assert.Equal("b", read.Rows[4][0]);
            Assert.Empty(reader.ErrorTable.Rows);
            // Reading with 1 as the last argument yields a single column.
            Assert.Equal(1, reader.Read(path, 1, true, 1).Columns.Count);
            reader.IsFlexibleColumnCount = true;
            // A row of three fields is appended; with IsFlexibleColumnCount set, the table widens
            // to three columns and ReadColumnCount reports 3.
            File.AppendAllText(path, "x,y,z\r\n", Encoding.Default);
            Assert.Equal(3, reader.Read(path, 1, true, 2).Columns.Count);
            Assert.Equal(3, reader.ReadColumnCount);
            // A quoted field keeps its comma, and a trailing comma yields an empty last field.
            Assert.Equal(new[] { "1", "2,3", "" }, reader.SplitRow("1,\"2,3\","));
            // no quotation marks: quotes are kept as data
            reader.StartQuotationMark = null;
            reader.EndQuotationMark = null;
            Assert.Equal(new[] { "\"1", "2\"" }, reader.SplitRow("\"1,2\""));
            // A file that does not exist throws FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => reader.Read(TempFile(".csv"), 0, false, 1));
        }

        [Fact]
        public void Collections_JoinAndConvert()
        {
            var a = new Dictionary<string, int> { { "k", 1 }, { "a", 2 } };
            var b = new Dictionary<string, int> { { "k", 9 }, { "b", 3 } };
            // Both inputs hold key k: FirstWinning keeps a's 1 in a union of three keys,
            // LastWinning takes b's 9, and RaiseException throws on the shared key.
            var first = DictionaryHelper<string, int>.Join(a, b, DictionaryJoinType.FirstWinning);
            Assert.Equal(1, first["k"]);
            Assert.Equal(3, first.Count);
            Assert.Equal(9, DictionaryHelper<string, int>.Join(a, b, DictionaryJoinType.LastWinning)["k"]);
            Assert.Throws<Exception>(() => DictionaryHelper<string, int>.Join(a, b, DictionaryJoinType.RaiseException));

            var l1 = new List<int> { 1, 2 };
            var l2 = new List<int> { 2, 3 };
            // Join keeps the shared 2 twice and Cancel keeps it once; RaiseException throws
            // because 2 is in both lists, and And keeps only the shared value.
            Assert.Equal(new[] { 1, 2, 2, 3 }, ListHelper<int>.Join(l1, l2, ListJoinType.Join));
            Assert.Equal(new[] { 1, 2, 3 }, ListHelper<int>.Join(l1, l2, ListJoinType.Cancel));
            Assert.Throws<Exception>(() => ListHelper<int>.Join(l1, l2, ListJoinType.RaiseException));
            Assert.Equal(new[] { 2 }, ListHelper<int>.And(l1, l2));

            var words = new List<string> { "ab", "ac", "b" };
            // Groups words by first letter, keeping list order; the nested converter groups by
            // first letter and then by length, so 'a' then 2 gives ab and ac.
            var byFirst = ListDictionaryConverter<char, string>.ToDictionary(words, w => w[0]);
            Assert.Equal(new[] { "ab", "ac" }, byFirst['a']);
            var nested = ListDictionaryConverterMultiple<char, int, string>.ToDictinary(words, w => w[0], w => w.Length);
            Assert.Equal(new[] { "ab", "ac" }, nested['a'][2]);
            Assert.Equal(new[] { "b" }, nested['b'][1]);
        }

        [Fact]
        public void Cryptograms_HashAndSymmetricRoundTrip()
        {
            string abc = Convert.ToBase64String(Encoding.ASCII.GetBytes("abc"));
            // Digests come back as base64 text; the input here is itself the base64 text of abc.
            Assert.Equal("kAFQmDzST7DWlj99KOF/cg==", Hash.Compute(HashAlgorithmType.MD5, abc));
            Assert.Equal("qZk+NkcGgWq6PiVxeFDCbJzQ2J0=", Hash.Compute(HashAlgorithmType.SHA1, abc));
            // Every algorithm in the enum must turn non-ASCII text into different text and decrypt
            // it back; the overloads without a type round-trip as well.
            foreach (SymmetricAlgorithmType type in System.Enum.GetValues(typeof(SymmetricAlgorithmType)))
            {
                string cipher = SymmetricCrypt.Encrypt(type, "パスワード");
                Assert.NotEqual("パスワード", cipher);
                Assert.Equal("パスワード", SymmetricCrypt.Decrypt(type, cipher));
            }
            Assert.Equal("secret", SymmetricCrypt.Decrypt(SymmetricCrypt.Encrypt("secret")));
        }

        [Fact]
        public void DataConverter_ConvertsAndFallsBackOnNull()
        {
            Assert.Equal(5, DataConverter.GetInt("5"));
            // DBNull and null fall back to the supplied default, and a double converts to decimal.
            Assert.Equal(-1, DataConverter.GetInt(DBNull.Value, -1));
            Assert.True(DataConverter.GetBool("True"));
            Assert.Equal("x", DataConverter.GetString(null, "x"));
            Assert.Equal(1.5m, DataConverter.GetDecimal(1.5));
        }

        [Fact]
        public void DataHelper_TablesArraysAndSums()
        {
            // An enum type yields one column per enum name, both as a table and as the first table
            // of a data set.
            DataTable t = DataHelper.CreateDataTable(typeof(DateInterval), "t");
            Assert.Equal(System.Enum.GetNames(typeof(DateInterval)).Length, t.Columns.Count);
            Assert.Equal(t.Columns.Count, DataHelper.CreateDataSet(typeof(DateInterval)).Tables[0].Columns.Count);
            // Column 1 of the table built from ListJoinType is expected to be named Cancel.
            Assert.Equal("B", DataHelper.CreateDataTable(2, typeof(ListJoinType), "x").Columns[1].ColumnName == "Cancel" ? "B" : "?");

            // A two-dimensional array becomes columns Column1 and Column2; the computed column n
            // converts Column2 to int so it can be summed.
            DataTable data = DataHelper.ToTable("d", new object[,] { { "a", 1 }, { "a", 2 }, { "b", 3 } });
            data.Columns.Add("n", typeof(int), "Convert(Column2, 'System.Int32')");
            // The distinct Column1 values are a and b; for a, n sums to 1+2 = 3 over 2 rows.
            Assert.Equal(2, DataHelper.SelectDistinct("u", data, "Column1").Rows.Count);
            Assert.Equal(3, DataHelper.ComputeIntSum(data, "n", "Column1 = 'a'", 0));
            Assert.Equal(2, DataHelper.ComputeIntCount(data, "n", "Column1 = 'a'"));
            // With the header flag, row 0 holds the column names, so the third data row, b, sits
            // at index 3.
            object[,] arr = DataHelper.ToObjectArray(data, true, "Column1");
            Assert.Equal("Column1", arr[0, 0]);
            Assert.Equal("b", arr[3, 0]);
            // Duplicate column names throw ApplicationException.
            Assert.Throws<ApplicationException>(() => DataHelper.CreateDataColumns(new[] { "x", "x" }, new[] { typeof(int), typeof(int) }));
        }

        [Fact]
        public void DateTimeHelper_FirstLastBusinessAndNthWeekday()
        {
            Assert.Equal(new DateTime(2024, 2, 29), DateTimeHelper.GetLastDate(2024, 2));
            Assert.Equal(new DateTime(2024, 6, 1), DateTimeHelper.GetFirstDate(new DateTime(2024, 6, 17)));
            // The holiday list covers the first two days and the last day of the month.
            var holidays = new List<DateTime> { new DateTime(2024, 6, 1), new DateTime(2024, 6, 2), new DateTime(2024, 6, 30) };
            // The first business date is the day after the two listed holidays.
            Assert.Equal(new DateTime(2024, 6, 3), DateTimeHelper.GetFirstBusinessDate(2024, 6, holidays));
            // The last business date is the day before the listed last day; that day is a
            // Saturday, so only the holiday list decides, not the weekday.
            Assert.Equal(new DateTime(2024, 6, 29), DateTimeHelper.GetLastBusinessDate(2024, 6, holidays));
            // Month 0 or 13 gives DateTime.MinValue instead of an exception.
            Assert.Equal(DateTime.MinValue, DateTimeHelper.GetLastDate(2026, 0));
            Assert.Equal(DateTime.MinValue, DateTimeHelper.GetLastBusinessDate(2026, 13, holidays));
            // Occurrence 2 of Monday is the first Monday of the month plus seven days.
            Assert.Equal(new DateTime(2024, 6, 10), DateTimeHelper.GetDayOfWeekWithManyTimes(2024, 6, 2, DayOfWeek.Monday));
        }

        [Fact]
        public void DateTimeHelper_EraStringsUseReiwaFromMay2019()
        {
            DateTime d = new DateTime(2019, 5, 1);
            // First day of the Reiwa era: the Western form uses a four-digit year with slashes,
            // and the Japanese forms start with the era's full name, its first kanji or its
            // initial R.
            Assert.Equal("2019/05/01", DateTimeHelper.ToChristianDateString(d, EditingType.Slash, ChristianEraYearDigit.Four, FormatPartFlags.YearMonthDay, false, true));
            Assert.StartsWith("令和", DateTimeHelper.ToJapaneseDateString(d, EditingType.Kanji, JapaneseEraFormat.Name, FormatPartFlags.YearMonthDay, false, false));
            Assert.StartsWith("令", DateTimeHelper.ToJapaneseDateString(d, EditingType.Kanji, JapaneseEraFormat.ShortName, FormatPartFlags.YearMonthDay, false, false));
            Assert.StartsWith("R", DateTimeHelper.ToJapaneseDateString(d, EditingType.Slash, JapaneseEraFormat.Initial, FormatPartFlags.YearMonthDay, false, false));
            // The day before still belongs to the previous era, whose initial is H.
            Assert.StartsWith("H", DateTimeHelper.ToJapaneseDateString(new DateTime(2019, 4, 30), EditingType.Slash, JapaneseEraFormat.Initial, FormatPartFlags.YearMonthDay, false, false));
        }

        [Fact]
        public void DateTimeHelper_DateDiffTruncatesTowardZero()
        {
            DateTime a = new DateTime(2024, 1, 1, 12, 0, 0);
            // Day counts truncate elapsed time toward zero: 36 hours is 1 day in either direction,
            // with the sign of the direction.
            Assert.Equal(1L, DateTimeHelper.DateDiff(DateInterval.Day, a, a.AddHours(36)));
            Assert.Equal(-1L, DateTimeHelper.DateDiff(DateInterval.Day, a, a.AddHours(-36)));
            // Weekday counts whole weeks, so 13 days gives 1.
            Assert.Equal(1L, DateTimeHelper.DateDiff(DateInterval.Weekday, a, a.AddDays(13)));
            Assert.Equal(90L, DateTimeHelper.DateDiff(DateInterval.Minute, a, a.AddMinutes(90.9)));
            // Year counts the calendar boundary crossed, not elapsed time: one day across the year
            // end gives 1.
            Assert.Equal(1L, DateTimeHelper.DateDiff(DateInterval.Year, new DateTime(2023, 12, 31), new DateTime(2024, 1, 1)));
        }

        [Fact]
        public void ExceptionHelper_MessageAndExportIncludeInnerCauses()
        {
            Exception ex = new InvalidOperationException("outer", new IOException("inner"));
            Assert.Contains("outer", ExceptionHelper.CreateMessage(ex));
            // The export text includes the inner exception's message as well as the outer one.
            string export = ExceptionHelper.GetExportContexts(ex, 0);
            Assert.Contains("outer", export);
            Assert.Contains("inner", export);
            Assert.Equal(string.Empty, ExceptionHelper.CreateMessage(null));

            // a host with no managed entry assembly still gets the report
            AppDomain domain = AppDomain.CreateDomain("no entry assembly", null, new AppDomainSetup { ApplicationBase = Blc.Bin });
            try
            {
                // DoCallBack runs the static method inside the new domain, and the report string
                // comes back through SetData and GetData; Unload sits in finally so the domain is
                // removed even when an assertion fails.
                domain.DoCallBack(ReportWithoutEntryAssembly);
                Assert.Contains("outer", (string)domain.GetData("report"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// Runs inside the second domain, so the message and export are built there and their
        /// concatenation is stored under the key report.
        /// </summary>
        private static void ReportWithoutEntryAssembly()
        {
            Exception ex = new InvalidOperationException("outer");
            AppDomain.CurrentDomain.SetData("report", ExceptionHelper.CreateMessage(ex) + ExceptionHelper.GetExportContexts(ex, 0));
        }

        [Fact]
        public void NumberFormat_BuildsFormat()
        {
            // Four integer digits, two decimals and grouping give 1,234.50 with the trailing zero
            // kept; without decimals or grouping the result is 1234, and zero integer digits is
            // out of range.
            Assert.Equal("1,234.50", 1234.5.ToString(NumberFormat.CreateNumberFormat(4, 2, true, true)));
            Assert.Equal("1234", 1234.0.ToString(NumberFormat.CreateNumberFormat(4, 0, false)));
            Assert.Throws<ArgumentOutOfRangeException>(() => NumberFormat.CreateNumberFormat(0, 0, false));
        }

        [Fact]
        public void GraphicsHelper_MeasuresWiderForMoreBytes()
        {
            using (Font font = new Font(FontFamily.GenericMonospace, 9))
            {
                // Twenty bytes must measure wider than two, and the height must be positive.
                Size small = GraphicsHelper.GetRenderingTextControlSize(font, 2);
                Size large = GraphicsHelper.GetRenderingTextControlSize(font, 20);
                Assert.True(large.Width > small.Width && small.Height > 0);
            }
        }

        [Fact]
        public void Text_StringHelperAndShiftJisByteString()
        {
            Assert.Equal("ab", StringHelper.Left("abc", 2));
            Assert.Equal("bc", StringHelper.Right("abc", 2));
            Assert.True(StringHelper.IsNumberOnly("123"));
            Assert.False(StringHelper.IsUpperOnly("aB"));
            Assert.NotEqual("a(b)", StringHelper.Escape("a(b)"));
            // The wildcards %, _ and [ are each wrapped in brackets, while ] stays as it is.
            Assert.Equal("50[%][_]a[[]b]", StringHelper.Escape("50%_a[b]"));
            Assert.Equal('\f', ControlChars.FormFeed);

            // Byte length counts a as 1 and each kana as 2, giving 5.
            Assert.Equal(5, ByteString.LengthB("aあい"));
            // LeftB of 4 stops after aあ (3 bytes) because い would make 5; RightB of 3 keeps い (2
            // bytes) because あい would take 4.
            Assert.Equal("aあ", ByteString.LeftB("aあい", 4));
            Assert.Equal("い", ByteString.RightB("aあい", 3));
            // Padding to 5 bytes adds two spaces to the 3-byte aあ.
            Assert.Equal("aあ  ", ByteString.PadRightB("aあ", 5, ' '));
            Assert.Equal("  aあ", ByteString.PadLeftB("aあ", 5, ' '));
            // Each full-width asterisk takes 2 bytes, so 5 bytes fit two of them.
            Assert.Equal("＊＊", ByteString.Parse('＊', 5));
        }

        [Fact]
        public void XmlHelper_WriteAndReadWithAndWithoutSchema()
        {
            string xml = TempFile(".xml");
            DataSet ds = new DataSet("set");
            DataTable t = ds.Tables.Add("row");
            t.Columns.Add("Id", typeof(int));
            t.Rows.Add(3);
            XmlHelper.Write(ds, xml);
            // files in the working directory are left alone, whatever their names
            string[] others = new[] { DateTime.Now, DateTime.Now.AddSeconds(1) }.Select(time => Path.Combine(Environment.CurrentDirectory, time.ToString("yyyyMMddhhmmss") + ".xml")).ToArray();
            foreach (string other in others) { File.WriteAllText(other, "other"); }
            // Without a schema, Id reads back as the string 3.
            Assert.Equal("3", XmlHelper.Read(xml).Tables["row"].Rows[0]["Id"]);
            foreach (string other in others)
            {
                Assert.Equal("other", File.ReadAllText(other));
                File.Delete(other);
            }
            // With the schema written alongside, both the int column type and the value 3 come
            // back.
            XmlHelper.WriteWithSchema(ds, xml);
            DataSet typed = XmlHelper.ReadWithSchema(xml);
            Assert.Equal(typeof(int), typed.Tables["row"].Columns["Id"].DataType);
            Assert.Equal(3, typed.Tables["row"].Rows[0]["Id"]);
        }

        [Fact]
        public void ConfigHelper_WriteDictionaryTwiceKeepsOneOfEachKey()
        {
            string xml = TempFile(".xml");
            var data = new Dictionary<string, string> { { "A", "1" }, { "B", "2" } };
            // Writing the same dictionary again replaces A's value instead of adding a second A,
            // and writing C twice leaves only the last value; the expected XML starts with an
            // empty appSettings element.
            ConfigHelper.Write(xml, "configuration", data);
            data["A"] = "3";
            ConfigHelper.Write(xml, "configuration", data);
            ConfigHelper.Write(xml, "configuration", "C", "4");
            ConfigHelper.Write(xml, "configuration", "C", "5");
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.Load(xml);
            // Newlines and spaces are removed before comparing, so indentation does not matter.
            Assert.Equal("<appSettings></appSettings><A>3</A><B>2</B><C>5</C>", doc.DocumentElement.InnerXml.Replace("\n", "").Replace(" ", ""));
        }

        [Fact]
        public void ConfigHelper_ReadAndRemoveAppSettings()
        {
            // The config file sits next to the entry assembly; its contents are saved here and put
            // back in finally, or the file is deleted if there was none.
            string config = Assembly.GetEntryAssembly().Location + ConfigHelper.ConfigExt;
            string saved = File.Exists(config) ? File.ReadAllText(config) : null;
            try
            {
                // The XML comment inside appSettings is not counted as a setting, so only two
                // entries are read.
                File.WriteAllText(config, "<configuration><appSettings><!-- backup --><add key=\"a\" value=\"1\"/><add key=\"b\" value=\"2\"/></appSettings></configuration>");
                Assert.Equal("1", ConfigHelper.Read("a"));
                Assert.Equal(2, ConfigHelper.Read().Count);
                // Removing a leaves b in place; RemoveAll then empties the section.
                ConfigHelper.Remove("a");
                Assert.Null(ConfigHelper.Read("a"));
                Assert.Equal("2", ConfigHelper.Read("b"));
                ConfigHelper.RemoveAll();
                Assert.Empty(ConfigHelper.Read());
            }
            finally
            {
                if (saved == null) { File.Delete(config); } else { File.WriteAllText(config, saved); }
            }
        }
    }
}
