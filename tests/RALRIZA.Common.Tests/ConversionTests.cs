/*
 * Pins down what Converter and ConvertHelper return on good and bad input: sentinel fallbacks,
 * generic conversion, dates, colours, enum casts, image bytes, CSV text and a fixed-decimal mode
 * driven by static settings. The class is not in the Shared collection. The fixed-decimal test
 * sets the statics and the thread culture itself and restores them in finally.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;

namespace RALRIZA.Common.Tests
{
    public class ConversionTests
    {
        /// <summary>
        /// A flags enum with single-bit values, so 5 is Read | Delete and splitting it into an int
        /// array gives 1 and 4.
        /// </summary>
        [Flags]
        public enum Rights { None = 0, Read = 1, Write = 2, Delete = 4 }

        /// <summary>
        /// A byte-backed enum without [Flags]: 2 casts to High, but 3 is expected to throw from
        /// ConvertHelper.CastToEnumFlag even though it equals Low | High.
        /// </summary>
        public enum Small : byte { Low = 1, High = 2 }

        [Fact]
        public void ValuesFallBackToSentinels()
        {
            Assert.Equal(5, Converter.GetInt("5"));
            Assert.Equal(-1, Converter.GetInt("five"));
            Assert.Equal(-1, ConvertHelper.GetInt(null));
            // 300 does not fit in a byte, and the expected result is 0, not the -1 that the int,
            // long and double getters give.
            Assert.Equal(0, Converter.GetByte("300"));
            Assert.Equal(-1L, ConvertHelper.GetLong(""));
            Assert.Equal(-1.0, ConvertHelper.GetDouble("x"));
            Assert.Equal("", ConvertHelper.GetString(null));
            Assert.False(ConvertHelper.GetBool("maybe"));
            // "no" gives true, while "FALSE", "0" and null give false.
            Assert.True(Converter.ToBoolean("no"));
            Assert.False(Converter.ToBoolean("FALSE") || Converter.ToBoolean("0") || Converter.ToBoolean(null));

            Assert.Equal(0, Converter.ConvertValue<int>(""));
            Assert.True(Converter.ConvertValue<bool>("On"));
            Assert.Equal(DateTime.MinValue, Converter.ConvertValue<DateTime>(""));
            // Empty text converts to the type's default, but text that will not parse throws here,
            // while ConvertHelper.ConvertT returns 0 for it.
            Assert.Throws<FormatException>(() => Converter.ConvertValue<int>("x"));
            Assert.Equal(1.5, Converter.ConvertValue<double>((object)"1.5"));
            Assert.Equal(0, Converter.ConvertValue<int>((object)DBNull.Value));
            Assert.Equal(0, ConvertHelper.ConvertT<int>("x"));

            Assert.Equal(new DateTime(2024, 3, 5), Converter.GetDateTime("05/03/2024", "dd/MM/yyyy"));
            // Unparsable or empty dates do not throw; each getter returns its own fixed fallback
            // date.
            Assert.Equal(new DateTime(1900, 1, 1), Converter.GetDateTime("bad", "dd/MM/yyyy"));
            Assert.Equal(new DateTime(1990, 1, 1), ConvertHelper.GetDateTime(""));
            Assert.Equal(Color.White.ToArgb(), ConvertHelper.GetColor("").ToArgb());
        }

        [Fact]
        public void ColoursToAndFromHtml()
        {
            // The string is a decimal number: 16761035 is 0xFFC0CB, so the result is the six hex
            // digits with no hash, while the Color overload adds one.
            Assert.Equal("FFC0CB", Converter.ToHtmlColor("16761035"));
            Assert.Equal("", Converter.ToHtmlColor(""));
            Assert.Equal("#FFC0CB", Converter.ToHtmlColor(Color.FromArgb(255, 192, 203)));
            // FromHtmlColor returns ToArgb as text. That value includes the alpha byte, so it is
            // negative for an opaque colour.
            Assert.Equal(Color.FromArgb(255, 192, 203).ToArgb().ToString(), Converter.FromHtmlColor("FFC0CB"));
            Assert.Equal(Color.FromArgb(255, 192, 203).ToArgb(), Converter.FromHtmlColorToColor("#FFC0CB").ToArgb());
            Assert.Equal(Color.White, Converter.FromHtmlColorToColor(""));
            Assert.Equal(Color.White.ToArgb(), Converter.ToColor("").ToArgb());
        }

        [Fact]
        public void EnumsByNameNumberAndFlags()
        {
            Assert.Equal(Rights.Write, Converter.CastToEnum<Rights>("Write"));
            Assert.Equal(Rights.Delete, ConvertHelper.CastToEnum<Rights>(4));
            Assert.Equal(Small.High, Converter.CastToEnumFlag<Small>(2));
            Assert.Equal(Rights.Read | Rights.Delete, Converter.CastToEnumFlag<Rights>(5));
            Assert.Equal(Rights.Read | Rights.Delete, ConvertHelper.CastToEnumFlag<Rights>(5));
            Assert.Throws<ArgumentOutOfRangeException>(() => ConvertHelper.CastToEnum<Rights>("write"));
            Assert.Throws<ArgumentOutOfRangeException>(() => Converter.CastToEnum<Rights>(3));
            Assert.Throws<ArgumentOutOfRangeException>(() => ConvertHelper.CastToEnumFlag<Small>(3));

            Assert.Equal(new[] { 1, 4 }, Converter.ToIntArray<Rights>(Rights.Read | Rights.Delete));
            Assert.Equal(new[] { 1, 4 }, ConvertHelper.ToIntArray(Rights.Read | Rights.Delete));
            Assert.Equal("1,4", ConvertHelper.ToIntArrayString(Rights.Read | Rights.Delete));
        }

        [Fact]
        public void ImageBytesToImageAndBitmapAndBack()
        {
            byte[] png;
            using (Bitmap source = new Bitmap(3, 2))
            using (MemoryStream stream = new MemoryStream())
            {
                source.SetPixel(1, 1, Color.Red);
                source.Save(stream, ImageFormat.Png);
                png = stream.ToArray();
            }
            // The PNG is built in memory, so decoding can be checked against a known size and one
            // known red pixel.
            Image image = Converter.ByteArrayToImage(png);
            Assert.Equal(new Size(3, 2), image.Size);
            Bitmap bitmap = Converter.ToBitmap(png);
            Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(1, 1).ToArgb());

            string file = Path.Combine(Path.GetTempPath(), "ralriza-" + Guid.NewGuid().ToString("N") + ".png");
            File.WriteAllBytes(file, png);
            // The file's bytes are expected to come back unchanged, and a missing file gives null
            // rather than an exception.
            Assert.Equal(png, Converter.BitmapToByteArray(file));
            Assert.Null(Converter.BitmapToByteArray(file + ".missing"));
        }

        [Fact]
        public void DataTableToCsvText()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Name");
            table.Columns.Add("Note");
            table.Rows.Add("Dana", "a,b");
            // Every header and value is followed by a comma, and the header line ends in \r\n plus
            // an extra \n. A comma inside a value becomes a semicolon.
            Assert.Equal("Name,Note,\r\n\nDana,a;b,\r\n", Converter.ConvertDataTable2CsvString(table));
        }

        [Fact]
        public void FixedDecimalMode()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Invariant culture makes the decimal point a dot, so the expected strings do not
            // depend on the machine's culture.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                ConvertHelper.DoubleValue = true;
                ConvertHelper.DecimalLengthValue = 2;
                // With the mode on and two decimals, digits-only text gets a point inserted: 12345
                // becomes 123.45. Text that already has a point is read as is, and a single digit
                // 1 is expected to give -1.
                Assert.Equal(123.45, ConvertHelper.ConvertToDoubleValue("12345"));
                Assert.Equal(1.5, ConvertHelper.ConvertToDoubleValue("1.5"));
                Assert.Equal(-1, ConvertHelper.ConvertToDoubleValue("1"));
                Assert.Equal("123.45", ConvertHelper.ConvertToDoubleValueString("12345"));
                // GetDoubleValue does no shifting: 12 stays 12 and formats as 12.00, and -1
                // formats as an empty string.
                Assert.Equal(12, ConvertHelper.GetDoubleValue("12"));
                Assert.Equal("12.00", ConvertHelper.GetDoubleValueString("12"));
                Assert.Equal("", ConvertHelper.GetDoubleValueString(-1));

                ConvertHelper.DoubleValue = false;
                Assert.Equal(12345, ConvertHelper.ConvertToDoubleValue("12345"));
                // With the mode off, 2.6 is formatted with no decimals and rounds to 3.
                Assert.Equal("3", ConvertHelper.GetDoubleValueString(2.6));
            }
            finally
            {
                ConvertHelper.DoubleValue = false;
                ConvertHelper.DecimalLengthValue = 0;
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
