/*
 * Offers static conversions that return a fixed fallback instead of throwing: -1, "", false,
 * white, or 1990-01-01. It also has a fixed-point "double value" mode and enum casts that do throw
 * on undefined values. DoubleValue and DecimalLengthValue are static, so one setting applies to
 * every caller in the process. Apart from ConvertT, the Convert calls parse with the current
 * culture.
 */
using System;
using System.Globalization;
using System.Drawing;
using System.Data;

namespace RALRIZA.Common
{
    public class ConvertHelper
    {
        #region Member variable
        /// <summary>
        /// Starts false, and the decimal length below starts at 0.
        /// </summary>
        private static bool _doubleValue;
        private static int _decimalLengthValue;
        #endregion

        #region Attribute
        public static bool DoubleValue
        {
            get { return _doubleValue; }
            set { _doubleValue = value; }
        }
        public static int DecimalLengthValue
        {
            get { return _decimalLengthValue; }
            set { _decimalLengthValue = value; }
        }
        #endregion

        public static int[] ToIntArray(Enum o)
        {
            return Converter.ToIntArray<Enum>(o);
        }

        /// <summary>
        /// For a [Flags] enum with Read=1 and Write=2, the value Read|Write gives "1,2".
        /// </summary>
        public static string ToIntArrayString(Enum o)
        {
            return string.Join(",", ToIntArray(o));
        }


        #region Get Value
        /// <summary>
        /// DBNull, null for a value type, and any failed conversion all come back as default(T).
        /// Parsing uses the invariant culture.
        /// </summary>
        public static T ConvertT<T>(object value)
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

        /// <summary>
        /// The -1 fallback cannot be told apart from a real -1. A string such as "3.5" fails and
        /// gives -1, while a double 3.5 is rounded to even and gives 4.
        /// </summary>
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
        public static long GetLong(object obj)
        {
            if (obj == null || obj.ToString() == "") return -1;
            else
            {
                try
                {
                    return Convert.ToInt64(obj);
                }
                catch
                {
                    return -1;
                }
            }
        }
        public static string GetString(object obj)
        {
            if (obj == null || obj.ToString() == "") return "";
            else
            {
                try
                {
                    return obj.ToString();
                }
                catch
                {
                    return "";
                }
            }
        }
        /// <summary>
        /// For strings, Convert.ToBoolean accepts only "True" or "False", in any case. The string
        /// "1" therefore gives false, while the integer 1 gives true.
        /// </summary>
        public static bool GetBool(object obj)
        {
            if (obj == null || obj.ToString() == "") return false;
            else
            {
                try
                {
                    return Convert.ToBoolean(obj);
                }
                catch
                {
                    return false;
                }
            }
        }
        public static double GetDouble(object obj)
        {
            if (obj == null || obj.ToString() == "") return -1;
            else
            {
                try
                {
                    return Convert.ToDouble(obj);
                }
                catch
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// Bad input reaches FromArgb as GetInt's -1, which is 0xFFFFFFFF, opaque white. So invalid
        /// text also yields white.
        /// </summary>
        public static Color GetColor(object obj)
        {
            if (obj == null || obj.ToString() == "") return Color.White;
            else
            {
                try
                {
                    return Color.FromArgb(ConvertHelper.GetInt(obj));
                }
                catch
                {
                    return Color.White;
                }
            }
        }

        public static DateTime GetDateTime(object obj)
        {
            if (obj == null || obj.ToString() == "") return new DateTime(1990, 1, 1);
            else
            {
                try
                {
                    return Convert.ToDateTime(obj);
                }
                catch
                {
                    return new DateTime(1990, 1, 1);
                }
            }
        }
        #endregion

        #region For double value

        /// <summary>
        /// Input with a dot is parsed as it is. Input without a dot, in DoubleValue mode, gets a
        /// dot before its last DecimalLengthValue digits. For example, "12345" with length 2
        /// becomes "123.45". A string shorter than that length, or a null, throws inside the try
        /// and gives -1. An empty string gives 0.
        /// </summary>
        public static double ConvertToDoubleValue(string value)
        {
            try
            {
                double dTmp = 0;
                if (value != string.Empty)
                {
                    if ((value.IndexOf('.') > -1))
                    {
                        dTmp = Convert.ToDouble(value);
                    }
                    else
                    {
                        if (_doubleValue)
                        {
                            dTmp = Convert.ToDouble(value.Substring(0, value.Length - _decimalLengthValue) + "." + value.Substring(value.Length - _decimalLengthValue, _decimalLengthValue));
                        }
                        else
                        {
                            dTmp = Convert.ToDouble(value);
                        }
                    }
                }
                return dTmp;
            }
            catch
            {
                return -1;
            }
        }

        public static string ConvertToDoubleValueString(string value)
        {
            double dTmp = ConvertToDoubleValue(value);
            return GetDoubleValueString(dTmp);
        }

        /// <summary>
        /// Negative input, including the -1 error value, gives "". The format comes from the
        /// decimal length: length 2 builds "{0:0.00}", so 123.45 gives "123.45". PadLeft never
        /// shortens, so length 0 still gives "0.0". Without DoubleValue, "{0:0}" rounds 123.45 to
        /// "123".
        /// </summary>
        public static string GetDoubleValueString(double value)
        {
            string ret = "";
            if (value >= 0)
            {
                if (_doubleValue)
                {
                    string zeros = "0".PadLeft(_decimalLengthValue, '0');
                    ret = string.Format("{0:0." + zeros + "}", value);
                }
                else
                {
                    ret = string.Format("{0:0}", value);
                }
            }
            return ret;
        }

        public static string GetDoubleValueString(string value)
        {
            double dTmp = GetDoubleValue(value);
            return GetDoubleValueString(dTmp);
        }

        /// <summary>
        /// Unlike ConvertToDoubleValue, a value without a dot is read as a whole number. For
        /// example, "123" with length 2 becomes "123.00", which is 123. There is no try, so a bad
        /// string or a null throws.
        /// </summary>
        public static double GetDoubleValue(string value)
        {
            double dTmp = 0;
            if (value != string.Empty)
            {
                if ((value.IndexOf('.') > -1))
                {
                    dTmp = Convert.ToDouble(value);
                }
                else
                {
                    if (_doubleValue)
                    {
                        string zeros = "0".PadLeft(_decimalLengthValue, '0');
                        dTmp = Convert.ToDouble(value + "." + zeros);
                    }
                    else
                    {
                        dTmp = Convert.ToDouble(value);
                    }
                }
            }
            return dTmp;
        }
        #endregion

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
                // Enum.IsDefined with a string is case-sensitive and rejects numeric text and
                // comma lists. Only an exact member name gets this far.
                return (T)Enum.Parse(typeof(T), name, false);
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
                // IsDefined throws ArgumentException here if the enum's underlying type is not
                // int.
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
                // For a [Flags] enum with A=1 and B=2, the value 3 prints "A, B" and is returned.
                // The value 4 prints "4" and throws. A non-flags enum throws for any undefined
                // value.
                return (T)Enum.ToObject(typeof(T), number);
            }

            else
            {
                throw new ArgumentOutOfRangeException(
                    String.Format("The value {0} can't be bound with an item of the \"{1}\" enum", number, typeof(T).ToString())
                );
            }
        }
    }
}
