/*
 * Tests string and list extension methods: ToAscii and ToBoolean on text, joining lists with a
 * delimiter, and ToDataTable for strings, enums, nullable numbers and plain objects. Each case
 * checks one shaping rule, such as column naming, text conversion or DBNull for nulls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RALRIZA.BrimeNex.Priority.Common;
using Xunit;

namespace RALRIZA.Common.Tests
{
    public class TextAndTableTests
    {
        public enum Shade { Light, Dark, Deep }

        public class Person
        {
            public string Name { get; set; }
            public int? Age { get; set; }
        }

        [Fact]
        public void ToAsciiKeepsCodePage1255AndToBooleanKnowsFourWords()
        {
            // Hebrew and Latin text comes back unchanged, while the Japanese text is altered.
            Assert.Equal("שלום abc", "שלום abc".ToAscii());
            Assert.NotEqual("日本", "日本".ToAscii());
            // Only single markers count as true, such as "כ", "y", "Y" and "1", so "yes" is false.
            Assert.True("כ".ToBoolean() && "y".ToBoolean() && "Y".ToBoolean() && "1".ToBoolean());
            Assert.False("yes".ToBoolean());
        }

        [Fact]
        public void ListsJoinWithTheDelimiter()
        {
            // The default delimiter is a comma, dates are quoted in year-month-day form, and an
            // empty list gives "".
            Assert.Equal("1,2,3", new List<int> { 1, 2, 3 }.ToString2());
            Assert.Equal("1;2", new List<int> { 1, 2 }.ToString(';'));
            Assert.Equal("'2020-01-31','2020-02-01'", new List<DateTime> { new DateTime(2020, 1, 31), new DateTime(2020, 2, 1) }.ToString2());
            Assert.Equal("", new List<int>().ToString2());
            Assert.Equal("", new List<DateTime>().ToString2());
        }

        [Fact]
        public void ToDataTableForStringsEnumsNumbersAndObjects()
        {
            DataTable strings = new List<string> { "a", "b" }.ToDataTable();
            // A string list gets one column named after the type, "String".
            Assert.Equal("String", strings.Columns[0].ColumnName);
            Assert.Equal("b", strings.Rows[1][0]);

            DataTable shades = new List<Shade> { Shade.Deep }.ToDataTable();
            // An enum list gets one row per enum member, whatever the list holds: a single Deep
            // gives Light, Dark and Deep.
            Assert.Equal(new object[] { "Light", "Dark", "Deep" }, new[] { shades.Rows[0][0], shades.Rows[1][0], shades.Rows[2][0] });

            DataTable numbers = new List<int?> { 5, null }.ToDataTable();
            // Nullable numbers use the underlying type's name as the table name, store values as
            // text and store null as DBNull.
            Assert.Equal("Int32", numbers.TableName);
            Assert.Equal("5", numbers.Rows[0][0]);
            Assert.Equal(DBNull.Value, numbers.Rows[1][0]);

            DataTable people = new List<Person> { new Person { Name = "Dana", Age = 30 }, new Person() }.ToDataTable();
            // A nullable int property gets a column typed int, and a missing value becomes DBNull.
            Assert.Equal(typeof(int), people.Columns["Age"].DataType);
            Assert.Equal(30, people.Rows[0]["Age"]);
            Assert.Equal(DBNull.Value, people.Rows[1]["Name"]);

            // A null list returns null instead of an empty table.
            Assert.Null(((List<Person>)null).ToDataTable());
        }
    }
}
