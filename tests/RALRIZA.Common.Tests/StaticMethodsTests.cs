/*
 * Covers StaticMethods helpers: parsing and formatting dates and times from text, typed reads from
 * DataRow cells, decoding bytes to strings, and building DataTables from an object's properties.
 * The Format alias shortens the nested date-format enum.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using RALRIZA.BrimeNex.Priority.Common;
using Xunit;
using Format = RALRIZA.BrimeNex.Priority.Common.StaticMethods.StrDTFormat;

namespace RALRIZA.Common.Tests
{
    public class StaticMethodsTests
    {
        public class Branch
        {
            public string Code { get; set; }
            public string City { get; set; }
        }

        [Fact]
        public void DatesAndTimesFromText()
        {
            TimeSpan ts;
            // A valid time has a two-digit hour with seconds; "8:30" fails and sets the out value
            // to TimeSpan.Zero.
            Assert.True(StaticMethods.IsValidTime("08:30:15", out ts));
            Assert.Equal(new TimeSpan(8, 30, 15), ts);
            Assert.False(StaticMethods.IsValidTime("8:30", out ts));
            Assert.Equal(TimeSpan.Zero, ts);

            // Both "yyyyMMdd" and "yyyy-MM-dd" are accepted, and a four-character "2023" gives
            // DateTime.MinValue instead of throwing.
            Assert.Equal(new DateTime(2023, 12, 31), StaticMethods.GetDateTimeFromCanonicalString("20231231"));
            Assert.Equal(new DateTime(2023, 12, 31), StaticMethods.GetDateTimeFromCanonicalString("2023-12-31"));
            Assert.Equal(DateTime.MinValue, StaticMethods.GetDateTimeFromCanonicalString("2023"));
            // The date and time pieces can be combined with or without separators.
            Assert.Equal(new DateTime(2023, 12, 31, 8, 30, 15), StaticMethods.GetDateTimeFromStrings("20231231", "083015"));
            Assert.Equal(new DateTime(2023, 12, 31, 8, 30, 15), StaticMethods.GetDateTimeFromStrings("2023-12-31", "08:30:15"));

            DateTime dt = new DateTime(2023, 12, 31, 8, 30, 15);
            Assert.Equal("31122023", StaticMethods.GetDateTimeStringFromDateTime(dt, Format.DDMMYYYY));
            Assert.Equal("20231231", StaticMethods.GetDateTimeStringFromDateTime(dt, Format.YYYYMMDD));
            Assert.Equal("083015", StaticMethods.GetDateTimeStringFromDateTime(dt, Format.HHMMSS));

            // A valid input comes back in dashed year-month-day form, an invalid one such as month
            // 13 day 99 or a four-digit time gives "", and null stays null.
            Assert.Equal("2023-12-31", StaticMethods.ValidateDateTimeString("31122023", Format.DDMMYYYY));
            Assert.Equal("", StaticMethods.ValidateDateTimeString("20231399", Format.YYYYMMDD));
            Assert.Equal("", StaticMethods.ValidateDateTimeString("0830", Format.HHMMSS));
            Assert.Null(StaticMethods.ValidateDateTimeString(null, Format.HHMMSS));

            DateTime parsed;
            // Minutes with no seconds parse, and the seconds are set to 0.
            Assert.True(StaticMethods.ParceStringToDateTime("2023-12-31 08:30", out parsed));
            Assert.Equal(new DateTime(2023, 12, 31, 8, 30, 0), parsed);
            Assert.False(StaticMethods.ParceStringToDateTime("soon", out parsed));
        }

        [Fact]
        public void SetValueReadsOnlyItsOwnType()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Id", typeof(long));
            table.Columns.Add("Count", typeof(int));
            table.Columns.Add("Active", typeof(bool));
            table.Columns.Add("Name", typeof(string));
            DataRow row = table.Rows.Add(7L, 3, true, "x");
            // The second row is all DBNull, to test the missing-value paths.
            DataRow empty = table.Rows.Add(DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value);

            long id; int count; bool active; string name;
            // The out overload succeeds only when the out type matches the column type exactly.
            Assert.True(StaticMethods.setValue(row, "Id", out id) && id == 7);
            Assert.True(StaticMethods.setValue(row, "Count", out count) && count == 3);
            Assert.True(StaticMethods.setValue(row, "Active", out active) && active);
            Assert.True(StaticMethods.setValue(row, "Name", out name) && name == "x");
            // An int column read into a long out returns false.
            Assert.False(StaticMethods.setValue(row, "Count", out id));
            Assert.False(StaticMethods.setValue(empty, "Name", out name));
            // A DBNull cell returns false and leaves the out value at its default, null for a
            // string.
            Assert.Null(name);

            // This overload returns the cell value, or the given default when the cell is DBNull.
            Assert.Equal(7L, StaticMethods.setValue(row, "Id", -1L));
            Assert.Equal(-1, StaticMethods.setValue(empty, "Count", -1));
            // On a non-null cell, a type mismatch throws instead of falling back to the default.
            Assert.Throws<InvalidCastException>(() => StaticMethods.setValue(row, "Count", -1L));
        }

        [Fact]
        public void GetStringFindsTheEncoding()
        {
            // ASCII input comes back unchanged, including its question marks.
            Assert.Equal("plain ??", StaticMethods.GetString(Encoding.ASCII.GetBytes("plain ??")));
            Assert.Equal("שלום", StaticMethods.GetString(Encoding.UTF8.GetBytes("שלום")));

            string xml = "<?xml version=\"1.0\" encoding=\"windows-1255\"?><a>שלום</a>";
            // The bytes follow the XML declaration's windows-1255 encoding and decode back to the
            // same text.
            Assert.Equal(xml, StaticMethods.GetString(Encoding.GetEncoding(1255).GetBytes(xml)));

            byte[] slice = new byte[] { (byte)'?', (byte)'?', (byte)'?', (byte)'?', 0xD7, 0xA9 };
            // Offset 4 with length 2 decodes only the last two bytes and skips the leading
            // question marks.
            Assert.Equal("ש", StaticMethods.GetString(slice, 4, 2));
        }

        [Fact]
        public void ObjectsBecomeTables()
        {
            Branch branch = new Branch { Code = "B1", City = "Haifa" };
            // Property names come in declaration order, Code then City.
            Assert.Equal(new[] { "Code", "City" }, StaticMethods.GetFieldNames<Branch>());
            Assert.Equal(new[] { "B1", "Haifa" }, StaticMethods.GetFieldValues(branch));
            string[] names = null;
            object[] values = null;
            // GetFields fills both ref arrays and returns how many fields there are.
            Assert.Equal(2, StaticMethods.GetFields(branch, ref names, ref values));
            Assert.Equal(new object[] { "B1", "Haifa" }, values);

            // There is one column per property and one row per object; a null property becomes
            // DBNull.
            DataTable all = StaticMethods.BuildTable("Branches", new[] { branch, new Branch { Code = "B2" } });
            Assert.Equal("Branches", all.TableName);
            Assert.Equal(2, all.Columns.Count);
            Assert.Equal("B2", all.Rows[1]["Code"]);
            Assert.Equal(DBNull.Value, all.Rows[1]["City"]);

            // The column list limits the single-object table to City.
            DataTable one = StaticMethods.BuildTable("Branch", branch, new[] { "City" });
            Assert.Equal("City", Assert.Single(one.Columns.Cast<DataColumn>()).ColumnName);
            Assert.Equal("Haifa", one.Rows[0][0]);

            // A null sequence, or a null object with no column list, gives a table with no columns
            // instead of null.
            Assert.Empty(StaticMethods.BuildTable<Branch>("None", null).Columns);
            Assert.Empty(StaticMethods.BuildTable<Branch>("None", (Branch)null, null).Columns);
        }
    }
}
