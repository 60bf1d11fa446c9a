/*
 * Offers static helpers for image bytes, lenient scalar getters with fixed fallbacks, typed
 * parsing of strings, colors as ARGB integer strings or HTML hex, enum casts, and DataTable-to-CSV
 * text. The methods differ in how they fail. GetInt, GetByte, the object ConvertValue and ToBitmap
 * swallow errors, while the string ConvertValue, the color parsers and ByteArrayToImage let them
 * propagate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.IO;
using System.Data;
using System.Globalization;


namespace RALRIZA.Common
{
    public class Converter
    {

        /// <summary>
        /// The stream is not closed here. An Image created by FromStream needs its stream kept open
        /// for as long as the image is used.
        /// </summary>
        public static Image ByteArrayToImage(Byte[] byteArrayIn)
        {
            MemoryStream ms = new MemoryStream(byteArrayIn);
            Image returnImage = Image.FromStream(ms);
            return returnImage;
        }

        public static int GetInt(object obj)
        {
            if (obj == null || obj.ToString() == "") return -1;
            else
            {
                try
                {
                    return Convert.ToInt32(obj);
                }
                catch
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// Falls back to 0, and out-of-range input such as 256 also gives 0.
        /// </summary>
        public static byte GetByte(object obj)
        {
            if (obj == null || obj.ToString() == "") return 0;
            else
            {
                try
                {
                    return Convert.ToByte(obj);
                }
                catch
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Picks a branch by T, and any other type returns default(T). A null string returns
        /// default(T). An empty string gives 0 for numbers and DateTime.MinValue for dates. There
        /// is no try, so unparsable text throws. For example, bool accepts "on", "true" or "1" in
        /// any case, so "ON" gives true.
        /// </summary>
        public static T ConvertValue<T>(string strValue)
        {
            object oValue = default(T);
            if (strValue != null)
            {
                if (typeof(T) == typeof(string))
                {
                    oValue = strValue;
                }
                else if (typeof(T) == typeof(int))
                {
                    oValue = (strValue == "" ? 0 : Convert.ToInt32(strValue));
                }
                else if (typeof(T) == typeof(decimal))
                {
                    oValue = (strValue == "" ? 0 : Convert.ToDecimal(strValue));
                }
                else if (typeof(T) == typeof(double))
                {
                    oValue = (strValue == "" ? 0 : Convert.ToDouble(strValue));
                }
                else if (typeof(T) == typeof(bool))
                {
                    if (strValue.ToLower() == "on" || strValue.ToLower() == "true" || strValue.ToLower() == "1") oValue = true;
                    else oValue = false;
                }
                else if (typeof(T) == typeof(DateTime))
                {
                    oValue = (strValue == "" ? DateTime.MinValue : Convert.ToDateTime(strValue));
                }
            }

            return (T)oValue;
        }

        /// <summary>
        /// False only for null, "", "0" or "false" in any case. Every other text, including "no" or
        /// "off", counts as true.
        /// </summary>
        public static bool ToBoolean(object obj)
        {
            return (obj == null || obj.ToString() == "" || obj.ToString() == "0" || obj.ToString().ToLower() == "false") ? false : true;
        }
        /// <summary>
        /// The text must match dateTimeFormat exactly, parsed with the invariant culture. An empty
        /// or unmatched value gives midnight of 1900-01-01.
        /// </summary>
        public static DateTime GetDateTime(object obj, string dateTimeFormat)
        {
            if (obj == null || obj.ToString() == "") return Convert.ToDateTime("1900-01-01");
            else
            {
                try
                {
                    return DateTime.ParseExact(obj.ToString(), dateTimeFormat, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch
                {
                    return Convert.ToDateTime("1900-01-01");
                }
            }
        }

        public static T ConvertValue<T>(object value)
        {
            try
            {
                if (Convert.IsDBNull(value)) return default(T);
                object res = Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
                if (res == null) return default(T);
                return (T)res;
            }
            catch
            {
                return default(T);
            }
        }

        //------------------------ HTML Color --------------------------//
        /// <summary>
        ///將DB 的Integer Array色碼轉成HTML色碼
        /// </summary>
        public static string ToHtmlColor(string color)
        {
            //return a value like 'FFC0CB'
            if (!string.IsNullOrEmpty(color))
            {
                // A color built from an ARGB number has no name, so ToHtml gives "#RRGGBB". Remove
                // then drops the '#', and alpha is lost. For example, "-16776961" (0xFF0000FF)
                // gives "0000FF". Non-numeric text throws.
                return System.Drawing.ColorTranslator.ToHtml(
                    System.Drawing.Color.FromArgb(
                    Convert.ToInt32(color))).Remove(0, 1);
            }
            return string.Empty;
        }
        /// <summary>
        /// 將.Net 色碼轉成HTML色碼
        /// </summary>
        public static string ToHtmlColor(Color color)
        {
            // Named colors come back as names, so Color.Red gives "Red", not hex.
            return ColorTranslator.ToHtml(color);
        }
        /// <summary>
        /// 將DB色碼轉成.Net 的System.Drawing.Color格式
        /// </summary>
        public static Color ToColor(string color)
        {
            // Bad text becomes -1 through GetInt, which yields opaque white.
            return Color.FromArgb(GetInt(color));
        }

        /// <summary>
        /// 將HTML色碼轉成DB色碼
        /// </summary>
        public static string FromHtmlColor(string color)
        {
            // Adds a leading '#' when none is present, so "0000FF" becomes "#0000FF" and then
            // "-16776961". This reverses ToHtmlColor(string).
            if (!string.IsNullOrEmpty(color))
            {
                if (!color.Contains("#"))
                {
                    color = "#" + color;
                }
                return System.Drawing.ColorTranslator.FromHtml(color).ToArgb().ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 將HTML色碼轉成.Net 的System.Drawing.Color格式
        /// </summary>
        public static Color FromHtmlColorToColor(string color)
        {
            if (!string.IsNullOrEmpty(color))
            {
                if (!color.Contains("#"))
                {
                    color = "#" + color;
                }
                return System.Drawing.ColorTranslator.FromHtml(color);
            }
            return Color.White;
        }

        /// <summary>
        /// Convert a string in an enum item.
        /// The equivalent syntax for this conversion in VB.Net is :
        /// CType([String],[Enum]) or [String].CastToEnum
        /// </summary>
        /// <typeparam name="T">Enum in which you want convert the string.</typeparam>
        /// <param name="name">String you want to convert.</param>
        /// <returns>Item of the enum converted</returns>
        /// <exception cref="System.ArgumentOutOfRangeException"/>
        public static T CastToEnum<T>(string name)
        {
            // If the string doesn't match any enum item it return an exception.
            if (Enum.IsDefined(typeof(T), name))
            {
                return (T)Enum.Parse(typeof(T), name);
            }
            else
            {
                throw new ArgumentOutOfRangeException(
                    String.Format("The string {0} can't be bound with an item of the \"{1}\" enum", name, typeof(T).ToString())
                );
            }
        }

        /// <summary>
        /// Convert a number in an enum item.
        /// The equivalent syntax for this convertion in VB.Net is :
        /// CType([Int32],[Enum]) or [Int32].CastToEnum
        /// </summary>
        /// <typeparam name="T">Enum in which you want convert the string.</typeparam>
        /// <param name="number">Number you want to convert.</param>
        /// <returns>The item from the enum converted.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException"/>
        public static T CastToEnum<T>(int number)
        {
            // If the number doesn't match any enum item it return an exception.
            if (Enum.IsDefined(typeof(T), number))
            {
                return (T)Enum.ToObject(typeof(T), number);
            }

            else
            {
                throw new ArgumentOutOfRangeException(
                    String.Format("The value {0} can't be bound with an item of the \"{1}\" enum", number, typeof(T).ToString())
                );
            }
        }

        public static T CastToEnumFlag<T>(byte number)
        {
            // If the number doesn't match any enum item or flag combination it return an
            // exception: such a value prints as digits, while a defined one prints as names.
            if (!char.IsDigit(Enum.ToObject(typeof(T), number).ToString()[0]))
            {
                return (T)Enum.ToObject(typeof(T), number);
            }

            else
            {
                throw new ArgumentOutOfRangeException(
                    String.Format("The value {0} can't be bound with an item of the \"{1}\" enum", number, typeof(T).ToString())
                );
            }
        }

        /// <summary>
        /// Splits the enum's text on ", " and parses each name back. For example, a [Flags] value
        /// Read|Write with values 1 and 2 gives [1, 2]. An undefined value prints as digits, which
        /// parse back to themselves. The (int) unboxing throws unless the enum's underlying type is
        /// int.
        /// </summary>
        public static int[] ToIntArray<T>(Enum o)
        {
            return o.ToString().Split(new string[] { ", " }, StringSplitOptions.None).Select(i => (int)Enum.Parse(o.GetType(), i)).ToArray();
        }

        /// <summary>
        /// Any failure, including a null array, returns null. As with ByteArrayToImage, the stream
        /// stays open under the bitmap.
        /// </summary>
        public static Bitmap ToBitmap(Byte[] ByteArray)
        {
            Bitmap ret = null;
            try
            {
                MemoryStream ms = new MemoryStream(ByteArray, 0, ByteArray.Length);
                ret = new Bitmap(ms);
            }
            catch { }
            return ret;
        }

        /// <summary>
        /// Reads any file, not only bitmaps, as raw bytes in a single Read call. A missing file, a
        /// file too large for an int, or any other error returns null.
        /// </summary>
        public static byte[] BitmapToByteArray(string fileName)
        {
            if (!File.Exists(fileName)) return null;
            FileStream fileStream = null;
            try
            {
                fileStream = new FileStream(fileName, FileMode.Open);
                FileInfo fileInfo = new FileInfo(fileName);
                long size = fileInfo.Length;

                Int32 imgSize = Convert.ToInt32(size);
                byte[] fileData = new byte[imgSize];
                fileStream.Read(fileData, 0, imgSize);
                fileStream.Close();

                return fileData;
            }
            catch
            {
                if (null != fileStream) fileStream.Close();
            }
            return null;
        }

        /// <summary>
        /// Each header name and cell is followed by a comma, so every line ends with one. The
        /// header ends with "\r\n\n" and each row with "\r\n". Commas in a value become ';' and
        /// nothing is quoted. For example, columns Id and Name with row 1 and "a,b" give
        /// "Id,Name,\r\n\n1,a;b,\r\n".
        /// </summary>
        public static string ConvertDataTable2CsvString(DataTable dt2convert)
        {
            string rslt = string.Empty;
            foreach (DataColumn dc in dt2convert.Columns)
            {
                rslt += dc.ColumnName + ',';
            }
            rslt += "\r\n\n";
            foreach (DataRow dr in dt2convert.Rows)
            {
                foreach (DataColumn dc in dt2convert.Columns)
                {
                    rslt += dr[dc.ColumnName].ToString().Replace(",", ";") + ',';
                }
                rslt += "\r\n";
            }
            return rslt;
        }
    }
}
