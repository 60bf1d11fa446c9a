/*
 * Converts between compact date and time digit strings and DateTime, reads typed values from
 * DataRows, decodes byte arrays to text, turns the public string properties of a type into
 * string-only DataTables, sends SMTP mail, downloads over FTP and writes or compares files. The
 * date methods first pass compact input through ValidateDateTimeString, which inserts separators,
 * and then parse it with the he-IL culture. Mail passes through a chain of SendMail overloads. The
 * shorter ones fill in null attachments or content ids, the six-argument one applies the
 * configuration gate, and the eight-argument one builds and sends the message. GetMailParameters
 * builds the MailParamters they all consume. The table helpers share GetFieldNames, so column
 * order and value order come from the same reflection call.
 */
using RALRIZA.Common;
using RALRIZA.BrimeNex.Priority.Entities.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using System.Reflection;
using System.Text;
using MailParametrs = RALRIZA.BrimeNex.Priority.Entities.Enums.TableFields.Tables.MailParametrs;

namespace RALRIZA.BrimeNex.Priority.Common
{
    public static class StaticMethods
    {
        /// <summary>
        /// Selects the compact layout a string uses: eight digits as day, month, year or as year,
        /// month, day, or six digits as hours, minutes, seconds.
        /// </summary>
        public enum StrDTFormat
        {
            DDMMYYYY = 0,
            YYYYMMDD = 1,
            HHMMSS = 2,
        }

        /// <summary>
        /// Reads hours, minutes and seconds from fixed positions 0, 3 and 6, so "12:34:56" gives
        /// 12:34:56 and the characters at positions 2 and 5 are never checked ("12.34.56" passes
        /// too). A null string, a string shorter than eight characters or non-digit parts throw
        /// inside the try and yield false with ts at zero. Values are not range-checked beyond what
        /// int.Parse and the TimeSpan constructor accept, so "25:00:00" returns true as one day and
        /// one hour.
        /// </summary>
        public static bool IsValidTime(string rowTime, out TimeSpan ts)
        {
            bool bRes = false;
            try
            {
                TimeSpan val = new TimeSpan(int.Parse(rowTime.Substring(0, 2)), int.Parse(rowTime.Substring(3, 2)), int.Parse(rowTime.Substring(6, 2)));
                ts = val;
                bRes = true;
            }
            catch
            {
                ts = new TimeSpan();
            }
            return bRes;
        }

        /// <summary>
        /// read canonical string to DateTime
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static DateTime GetDateTimeFromCanonicalString(string str)
        {
            // A value without '-' is taken as compact year-month-day digits and rewritten by
            // ValidateDateTimeString, so eight digits abcdefgh become "abcd-ef-gh" before parsing.
            // A value that already has a dash is parsed as given, and a null str throws here.
            if (str.IndexOf('-') < 0)
                str = ValidateDateTimeString(str, StrDTFormat.YYYYMMDD);
            System.Globalization.CultureInfo provider = new System.Globalization.CultureInfo("he-IL", false);
            System.Globalization.DateTimeStyles styles = System.Globalization.DateTimeStyles.None;
            DateTime dtRes;
            // The TryParse result is ignored. On failure, including the empty string that
            // ValidateDateTimeString returns for short or unparsable input, dtRes stays
            // DateTime.MinValue and that value is returned, so failure can only be detected by
            // comparing with MinValue.
            DateTime.TryParse(str, provider, styles, out dtRes);
            return dtRes;
        }

        /// <summary>
        /// Each part is normalized only when it lacks its own separator, and then the two are
        /// joined with a space and parsed with the he-IL culture: "abcdefgh" and "123456" become
        /// "abcd-ef-gh 12:34:56". If parsing fails, DateTime.MinValue is returned, and null
        /// arguments throw on IndexOf.
        /// </summary>
        public static DateTime GetDateTimeFromStrings(string strDate, string strTime)
        {
            if (strDate.IndexOf('-') < 0)
                strDate = ValidateDateTimeString(strDate, StrDTFormat.YYYYMMDD);
            if (strTime.IndexOf(':') < 0)
                strTime = ValidateDateTimeString(strTime, StrDTFormat.HHMMSS);
            strDate = strDate + " " + strTime;
            System.Globalization.CultureInfo provider = new System.Globalization.CultureInfo("he-IL", false);
            System.Globalization.DateTimeStyles styles = System.Globalization.DateTimeStyles.None;
            DateTime dtRes;
            DateTime.TryParse(strDate, provider, styles, out dtRes);
            return dtRes;
        }

        /// <summary>
        /// Formats dt into the separator-free layout named by format, the compact form that
        /// ValidateDateTimeString expands again; 13:05:09 with HHMMSS gives "130509". A format
        /// value outside the three members leaves the result empty.
        /// </summary>
        public static string GetDateTimeStringFromDateTime(DateTime dt, StrDTFormat format)
        {
            string strRes = string.Empty;
            switch (format)
            {
                case StrDTFormat.DDMMYYYY:
                    strRes = dt.ToString("ddMMyyyy");
                    break;
                case StrDTFormat.YYYYMMDD:
                    strRes = dt.ToString("yyyyMMdd");
                    break;
                case StrDTFormat.HHMMSS:
                    strRes = dt.ToString("HHmmss");
                    break;
            }
            return strRes;
        }

        /// <summary>
        /// Turns a compact digit string into the separated form the parse methods expect:
        /// "yyyy-MM-dd" for both date layouts and "HH:mm:ss" for times. Null or empty input comes
        /// back unchanged. Input shorter than eight characters (other than exactly six for HHMMSS),
        /// and input that does not parse once the separators are in, both return string.Empty
        /// rather than throwing.
        /// </summary>
        public static string ValidateDateTimeString(string str, StrDTFormat format)
        {
            string strRes = string.Empty;
            if (!string.IsNullOrEmpty(str))
            {
                if ((str.Length >= 8) || (str.Length == 6 && format == StrDTFormat.HHMMSS))
                {
                    System.Globalization.CultureInfo provider = new System.Globalization.CultureInfo("he-IL", false);
                    System.Globalization.DateTimeStyles styles = System.Globalization.DateTimeStyles.None;
                    DateTime dt;
                    switch (format)
                    {
                        case StrDTFormat.DDMMYYYY:
                            // Separators go in at the later index first, so the earlier index
                            // still points into the original text: abcdefgh becomes "abcd-efgh"
                            // and then "ab-cd-efgh". Whether that day-month-year text parses
                            // depends on the he-IL date order, and on success it is written back
                            // as year-month-day.
                            str = str.Insert(4, "-").Insert(2, "-");
                            if (DateTime.TryParse(str, provider, styles, out dt))
                            {
                                strRes = dt.ToString("yyyy-MM-dd");
                            }
                            break;
                        case StrDTFormat.YYYYMMDD:
                            // Same insertion order for year-month-day digits: abcdefgh becomes
                            // "abcd-ef-gh", and any characters past the eighth stay attached to
                            // the day part.
                            str = str.Insert(6, "-").Insert(4, "-");
                            if (DateTime.TryParse(str, provider, styles, out dt))
                            {
                                strRes = dt.ToString("yyyy-MM-dd");
                            }
                            break;
                        case StrDTFormat.HHMMSS:
                            // Six digits 123456 become "12:34:56", and only the time portion of
                            // the parsed value is formatted back. Input of eight or more
                            // characters also reaches this case and keeps its extra characters
                            // after the second colon.
                            str = str.Insert(4, ":").Insert(2, ":");
                            if (DateTime.TryParse(str, provider, styles, out dt))
                            {
                                strRes = dt.ToString("HH:mm:ss");
                            }
                            break;
                    }
                }
            }
            else
                strRes = str;
            return strRes;
        }

        /// <summary>
        /// Parses with the he-IL culture and no style flags and returns TryParse's success flag; on
        /// failure dtRes is DateTime.MinValue. Unlike the methods above, compact digit strings are
        /// not normalized first.
        /// </summary>
        public static bool ParceStringToDateTime(string str, out DateTime dtRes)
        {
            bool bRes = false;
            System.Globalization.CultureInfo provider = new System.Globalization.CultureInfo("he-IL", false);
            System.Globalization.DateTimeStyles styles = System.Globalization.DateTimeStyles.None;
            bRes = DateTime.TryParse(str, provider, styles, out dtRes);
            return bRes;
        }

        #region get Value methods
        /// <summary>
        /// These overloads fix T for callers that pass an out variable of that type, and each
        /// succeeds only when the cell holds exactly that type.
        /// </summary>
        public static bool setValue(DataRow row, string fieldName, out long val)
        {
            return setValue<long>(row, fieldName, out val);
        }
        public static bool setValue(DataRow row, string fieldName, out int val)
        {
            return setValue<int>(row, fieldName, out val);
        }
        public static bool setValue(DataRow row, string fieldName, out bool val)
        {
            return setValue<bool>(row, fieldName, out val);
        }
        public static bool setValue(DataRow row, string fieldName, out string val)
        {
            return setValue<string>(row, fieldName, out val);
        }
        /// <summary>
        /// Compares the cell's runtime type with T exactly. A DBNull cell, or an Int32 column read
        /// through the long overload, returns false and leaves val at default(T) instead of
        /// throwing. A column name that is not in the table throws from the DataRow indexer.
        /// </summary>
        public static bool setValue<T>(DataRow row, string fieldName, out T val)
        {
            bool bRes = false;
            val = default(T);
            if (row[fieldName].GetType() == typeof(T))
            {
                val = (T)row[fieldName];
                bRes = true;
            }
            return bRes;
        }
        /// <summary>
        /// Returns defaultVal only for DBNull. Any other value is cast straight to T, so the boxed
        /// type must match T exactly: an Int32 cell requested as long throws InvalidCastException,
        /// where the bool-returning overload would report false.
        /// </summary>
        public static T setValue<T>(DataRow row, string fieldName, T defaultVal)
        {
            T res = default(T);
            if (!(row[fieldName] is DBNull))
            {
                res = (T)row[fieldName];
            }
            else
                res = defaultVal;
            return res;
        }
        #endregion get Value methods

        #region Convert
        /// <summary>
        /// Быстрое преобразование в строку, при этом, если строка представляет UTF8, то неидентифицированные символы нормально отображаются
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        public static string GetString(byte[] array)
        {
            // Decodes the whole array; a null array throws on Length.
            return GetString(array, 0, array.Length);
        }
        /// <summary>
        /// Быстрое преобразование в строку, при этом, если строка представляет UTF8, то неидентифицированные символы нормально отображаются
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        public static string GetString(byte[] array, int offset, int count)
        {
            // ASCII decoding is tried first because it yields exactly one char per byte and maps
            // every byte above 127 to '?', which lets the loop below match string positions to
            // byte positions.
            string str = Encoding.ASCII.GetString(array, offset, count);
            //??-это нехарактерное сочетание в кодировках нелатинских символов
            int i = str.IndexOf("??");
            // Every character that UTF-8 stores in two or more bytes produces at least two
            // adjacent '?' marks. A single byte above 127 between ASCII bytes is not looked for
            // and stays as '?'.
            if (i >= 0)
            {
                bool non_latin = false;
                // Scans from the first "??" to the end for a '?' whose source byte is not a
                // literal '?', that is, a byte ASCII could not represent. Example: 'a', 'b' and
                // two bytes above 127 decode to "ab??", i is 2, and array[offset + 2] is not '?',
                // so the text is decoded again. Text whose "??" came from real question marks
                // keeps the ASCII result.
                for (int ie = i, ke = str.Length; ie < ke; ie++)
                {
                    if (str[ie] == '?' && array[offset + ie] != (byte)'?')
                    {
                        non_latin = true;
                        break;
                    }
                }
                if (non_latin)
                {
                    // An encoding named in an XML declaration takes precedence. Without one, or
                    // when the name is unknown, UTF-8 is used, and the same byte range is decoded
                    // again from the original array.
                    Encoding enc = GetXmlEncoding(str);
                    if (null == enc)
                        enc = Encoding.UTF8;
                    str = enc.GetString(array, offset, count);
                }
            }
            return str;
        }
        /// <summary>
        /// Extracts the encoding name from an XML declaration in the ASCII text. It cuts at the
        /// first "?&gt;" (which must not be at index 0), finds "encoding" after position 0 in what
        /// remains, skips its eight letters and trims spaces, tabs, '=' and quotes, so a prefix
        /// ending encoding="utf-8"?&gt; leaves utf-8. An unknown name makes Encoding.GetEncoding
        /// throw, which is swallowed, so the result is null whenever no usable name is found.
        /// </summary>
        private static Encoding GetXmlEncoding(string str)
        {
            Encoding res = null;
            int i = -1;
            if ((i = str.IndexOf("?>")) > 0)
            {
                const int len_encoding = 8;
                str = str.Substring(0, i);
                if ((i = str.IndexOf("encoding")) > 0)
                {
                    str = str.Substring(i + len_encoding);
                    char[] find = new char[] { ' ', '\t', '=', '"', '\'' };
                    str = str.Trim(find);
                    try
                    {
                        res = Encoding.GetEncoding(str);
                    }
                    catch
                    { }
                }
            }
            return res;
        }
        #endregion Convert

        #region Tables
        /// <summary>
        /// Lists the public property names of T, skipping any named Item, the name C# gives an
        /// indexer, which cannot be read without arguments. Fields and methods are ignored. The
        /// order is whatever reflection returns, so the table helpers call this once and reuse the
        /// array for both columns and values.
        /// </summary>
        public static string[] GetFieldNames<T>()
		{
			MemberInfo[] members = typeof(T).GetMembers();
            string[] columns = (
				members.Where( (MemberInfo mi) => mi.MemberType == MemberTypes.Property && mi.Name != "Item")
				.Select( (MemberInfo mi) => mi.Name)).ToArray<string>();
			return columns;
		}
        /// <summary>
        /// Reads each listed property by reflection and casts it to string, so a property of any
        /// other type throws InvalidCastException, while a null value stays null. Values come back
        /// in GetFieldNames order.
        /// </summary>
        public static string[] GetFieldValues<T>(T obj)
        {
            string[] columns = GetFieldNames<T>();
            List<string> values = new List<string>();
            for (int i = 0; i < columns.Length; i++)
            {
                string value = (string)typeof(T).InvokeMember(columns[i], BindingFlags.GetProperty, null, obj, null);
                values.Add(value);
            }
            return values.ToArray();
        }
        /// <summary>
        /// Passes a null name list, so the worker below reads every property of T.
        /// </summary>
        public static int GetFields<T>(T obj, ref string[] names, ref object[] values)
        {
            string[] fldNames = null;
            return GetFields<T>(obj, ref names, ref values, fldNames);
        }
        /// <summary>
        /// Fills names and values with parallel arrays for the requested properties and returns
        /// their count. Both outputs are reset first and end as empty arrays, not null, when there
        /// are no properties. BuildTable passes the same array as names and fldNames; this works
        /// because fldNames keeps its own reference while names is reset and then replaced by a new
        /// array with the same contents. Values are strings stored as objects, so the array can be
        /// assigned to DataRow.ItemArray directly.
        /// </summary>
        public static int GetFields<T>(T obj, ref string[] names, ref object[] values, string[] fldNames)
        {
            int rc = 0;
            if (null == fldNames)
            {
                fldNames = GetFieldNames<T>();
            }
            names = null;
            values = null;
            List<KeyValuePair<string, string>> nameValue = new List<KeyValuePair<string, string>>();
            for (int i = 0; i < fldNames.Length; i++)
            {
                string value = (string)typeof(T).InvokeMember(fldNames[i], BindingFlags.GetProperty, null, obj, null);
                nameValue.Add(new KeyValuePair<string, string>(fldNames[i], value));
            }
            if (nameValue.Count > 0)
            {
                names = new string[nameValue.Count];
                values = new object[nameValue.Count];
                for (int i = 0; i < nameValue.Count; i++)
                {
                    names[i] = nameValue[i].Key;
                    values[i] = nameValue[i].Value;
                }
                rc = nameValue.Count;
            }
            else
            {
                names = new string[0];
                values = new object[0];
            }
            return rc;
        }
        /// <summary>
        /// Builds a table with one string column per property of T and one row per element of data.
        /// A null data array gives an empty table with no columns, and a T without readable
        /// properties gives neither columns nor rows.
        /// </summary>
        public static DataTable BuildTable<T>(string tableName, T[] data)
        {
            DataTable dt = new DataTable(tableName);
            string[] names = null;
            object[] values = null;
            if (null != data)
            {
                names = GetFieldNames<T>();
                if (names.Length > 0)
                {
                    for (int i = 0; i < names.Length; i++)
                    {
                        string s = names[i];
                        dt.Columns.Add(s, typeof(string));
                    }
                    foreach (T t in data)
                    {
                        // Every element is read with the same names array that created the
                        // columns, so each row's values line up with the column order.
                        int count = GetFields<T>(t, ref names, ref values, names);
                        if (count > 0)
                        {
                            DataRow row = dt.NewRow();
                            row.ItemArray = values;
                            dt.Rows.Add(row);
                        }
                    }
                }
            }
            return dt;
        }
        /// <summary>
        /// Builds a one-row table from a single object, limited to the given column names, or to
        /// every property of T when columns is null. Each name must be a readable string property
        /// of T, or InvokeMember throws. A null obj returns an empty table with no columns.
        /// </summary>
        public static DataTable BuildTable<T>(string tableName, T obj, string[] columns)
        {
            DataTable dt = new DataTable(tableName);
            object[] values = null;
            if (null != obj)
            {
                if (null == columns)
                {
                    columns = GetFieldNames<T>();
                }
                if (columns.Length > 0)
                {
                    for (int i = 0; i < columns.Length; i++)
                    {
                        string column = columns[i];
                        dt.Columns.Add(column, typeof(string));
                    }
                    int count = GetFields<T>(obj, ref columns, ref values, columns);
                    if (count > 0)
                    {
                        DataRow row = dt.NewRow();
                        row.ItemArray = values;
                        dt.Rows.Add(row);
                    }
                }
            }
            return dt;
        }
        #endregion Tables

        #region e-mail
        /// <summary>
        ///  test e-mail
        /// </summary>
        /// <param name="subject"></param>
        /// <param name="body"></param>
        /// <param name="mailParamters"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public static bool SendMail(string subject, string body, MailParamters mailParamters, ref string errorMessage)
        {
            // Sends without attachments through the configuration gate in the six-argument
            // overload.
            string[] attachFiles = null;

            return SendMail(subject, body, mailParamters, attachFiles, ref errorMessage);
        }
        /// <summary>
        /// Applies the same configuration gate as the six-argument SendMail, then builds and sends
        /// the message itself, taking the send mode from synchSend rather than from the parameters
        /// or the configuration. It does not set IsBodyHtml, a sender display name or attachment
        /// content ids.
        /// </summary>
        public static bool SendMail_bk(string subject, string body, MailParamters mailParamters,
                                string[] attachFiles, ref string errorMessage, bool synchSend)
        {
            bool bRes = false;
            errorMessage = string.Empty;

            string mailTo = mailParamters.MailTo;
            string mailCC = mailParamters.MailCC;
            try
            {
                // The configuration is refreshed on every send, so changes to the mail switches
                // apply without a restart. A refresh failure is ignored, and the method carries on
                // with whatever GetAppConfig then returns.
                SingletonT<AppConfiguration>.Instance.RefreshConfig();
            }
            catch { }

            bool bSendOk = false;
            // When regular sending is disabled, mail goes out only if a forced To or CC address is
            // configured, and the forced pair then replaces the caller's recipients entirely: a
            // forced To alone leaves CC empty. With neither set, the method returns false with
            // "Disabled from app.config". The comparison ignores case, so "True" and "TRUE" both
            // disable.
            bool bDisableRegularSendMail = SingletonT<AppConfiguration>.Instance.GetAppConfig(Constants.DISABLE_REGULAR_SEND_MAIL).ToLower() == bool.TrueString.ToLower();
            if (bDisableRegularSendMail)
            {
                string forceSendMainTo = SingletonT<AppConfiguration>.Instance.GetAppConfig(Constants.FORCE_SEND_MAIL_TO);
                string forceSendMainCC = SingletonT<AppConfiguration>.Instance.GetAppConfig(Constants.FORCE_SEND_MAIL_CC);
                //force debug
                if (!string.IsNullOrEmpty(forceSendMainTo) || !string.IsNullOrEmpty(forceSendMainCC))
                {
                    mailTo = forceSendMainTo;
                    mailCC = forceSendMainCC;
                    bSendOk = true;
                    errorMessage = "Disabled from app.config; Force mode is Defined (for Debug Send E-Mail)";
                }
            }
            else
                bSendOk = true;

            if (bSendOk)
            {
                System.Net.Mail.MailMessage message = new MailMessage();
                if (!string.IsNullOrEmpty(mailParamters.MailFrom))
                {
                    // Only the first address of a separated list becomes the sender. A bad address
                    // is recorded in errorMessage, and sending is still attempted.
                    string[] mailAdress = mailParamters.MailFrom.Split(',', ';', '|'); //add распознает уже лишь 1-й e-mail
                    try
                    {
                        message.From = new MailAddress(mailAdress[0]);
                    }
                    catch (Exception exc)
                    {
                        errorMessage += "[" + mailAdress[0] + "]; " + exc.Message;
                    }
                }
                if (!string.IsNullOrEmpty(mailTo))
                {
                    // Each address is added separately, with the same per-entry error handling
                    // described for the eight-argument overload below.
                    string[] mailAdress = mailTo.Split(',', ';', '|');
                    foreach (string sAdr in mailAdress)
                    {
                        try
                        {
                            message.To.Add(new MailAddress(sAdr));
                        }
                        catch (Exception exc)
                        {
                            if (!string.IsNullOrEmpty(errorMessage))
                                errorMessage += "\n";
                            errorMessage += "[" + sAdr + "]; " + exc.Message;
                        }
                    }
                }
                if (!string.IsNullOrEmpty(mailCC))
                {
                    string[] mailAdress = mailCC.Split(',', ';', '|');
                    foreach (string sAdr in mailAdress)
                    {
                        try
                        {
                            message.CC.Add(new MailAddress(sAdr));
                        }
                        catch (Exception exc)
                        {
                            if (!string.IsNullOrEmpty(errorMessage))
                                errorMessage += "\n";
                            errorMessage += "[" + sAdr + "]; " + exc.Message;
                        }
                    }
                }

                message.Subject = subject;
                message.Body = body;
                if (null != attachFiles)
                {
                    foreach (string file in attachFiles)
                    {
                        if (!string.IsNullOrEmpty(file))
                        {
                            // A missing file throws out of this method after the message and the
                            // attachments already opened are disposed.
                            Attachment data;
                            try { data = new Attachment(file, MediaTypeNames.Application.Octet); }
                            catch { message.Dispose(); throw; }
                            System.Net.Mime.ContentDisposition disposition = data.ContentDisposition;
                            disposition.CreationDate = System.IO.File.GetCreationTime(file);
                            disposition.ModificationDate = System.IO.File.GetLastWriteTime(file);
                            disposition.ReadDate = System.IO.File.GetLastAccessTime(file);
                            message.Attachments.Add(data);

                            // Attaching any file switches to a synchronous send, so the attachment
                            // file handles can be released as soon as Send returns.
                            synchSend = true;
                        }
                    }
                }
                // Timeout is in milliseconds; GetMailParameters converts small configured values
                // from seconds.
                SmtpClient smtpClient = new SmtpClient(mailParamters.SmtpServer, mailParamters.Port) { Timeout = mailParamters.SmtpTimeout };
                if (!string.IsNullOrEmpty(mailParamters.SendUserName) && !string.IsNullOrEmpty(mailParamters.SendPassword))
                {
                    smtpClient.UseDefaultCredentials = true;
                    string[] splAcc = mailParamters.SendUserName.Split('\\');
                    string userName = string.Empty;
                    string domain = null;
                    if (splAcc.Length > 1)
                    {
                        domain = splAcc[0];
                        userName = splAcc[1];
                    }
                    else
                        userName = splAcc[0];
                    smtpClient.Credentials = new NetworkCredential(userName, mailParamters.SendPassword, domain);
                    smtpClient.EnableSsl = mailParamters.EnableSsl;
                }
                smtpClient.DeliveryMethod = SmtpDeliveryMethod.Network;
                try
                {
                    if (synchSend)
                        smtpClient.Send(message);
                    else
                        smtpClient.SendAsync(message, null);
                    bRes = true;
                }
                catch (Exception exc)
                {
                    if (!string.IsNullOrEmpty(errorMessage))
                        errorMessage += "\n";
                    errorMessage += exc.Message;
                }

                // Attachments are disposed only after a synchronous send, because after SendAsync
                // the client may still be reading them when this method returns.
                if (synchSend)
                {
                    foreach (Attachment data in message.Attachments)
                    {
                        data.Dispose();
                        GC.SuppressFinalize(data);
                    }
                }
            }
            else
            {
                errorMessage = "Disabled from app.config";
            }
            return bRes;
        }

        /// <summary>
        /// send mail with additonal attachments (if attach doesn't null or empty) with true smtp client
        /// </summary>
        /// <param name="subject"></param>
        /// <param name="body"></param>
        /// <param name="mailParamters"></param>
        /// <param name="attachFiles"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public static bool SendMail(string subject, string body, MailParamters mailParamters,
                               string[] attachFiles, ref string errorMessage)
        {
            // Passes no embedded content ids.
            string[] embeddeds = null;

            return SendMail(subject, body, mailParamters, attachFiles, embeddeds, ref errorMessage);
        }
        /// <summary>
        /// send mail with additonal attachments (if attach doesn't null or empty) with true smtp client
        /// </summary>
        /// <param name="subject"></param>
        /// <param name="body"></param>
        /// <param name="mailParamters"></param>
        /// <param name="attachFiles"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public static bool SendMail(string subject, string body, MailParamters mailParamters,
                                string[] attachFiles, string[] embeddeds, ref string errorMessage)
        {
            bool bRes = false;
            errorMessage = string.Empty;

            string mailTo = mailParamters.MailTo;
            string mailCC = mailParamters.MailCC;
            try
            {
                SingletonT<AppConfiguration>.Instance.RefreshConfig();
            }
            catch { }

            bool bSendOk = false;
            // Disabled sending proceeds only with a forced To or CC, which replaces both of the
            // recipients taken from mailParamters.
            bool bDisableRegularSendMail = SingletonT<AppConfiguration>.Instance.GetAppConfig(Constants.DISABLE_REGULAR_SEND_MAIL).ToLower() == bool.TrueString.ToLower();
            if (bDisableRegularSendMail)
            {
                string forceSendMainTo = SingletonT<AppConfiguration>.Instance.GetAppConfig(Constants.FORCE_SEND_MAIL_TO);
                string forceSendMainCC = SingletonT<AppConfiguration>.Instance.GetAppConfig(Constants.FORCE_SEND_MAIL_CC);
                //force debug
                if (!string.IsNullOrEmpty(forceSendMainTo) || !string.IsNullOrEmpty(forceSendMainCC))
                {
                    mailTo = forceSendMainTo;
                    mailCC = forceSendMainCC;
                    bSendOk = true;
                    errorMessage = "Disabled from app.config; Force mode is Defined (for Debug Send E-Mail)";
                }
            }
            else
                bSendOk = true;
            if (bSendOk)
            {
                // The eight-argument overload clears errorMessage as it starts, so the force-mode
                // note set above does not reach the caller; only errors from building and sending
                // the message do.
                bRes = SendMail(mailTo, mailCC, subject, body, mailParamters, attachFiles, embeddeds, ref errorMessage);
            }
            else
            {
                errorMessage = "Disabled from app.config";
            }
            return bRes;
        }
        /// <summary>
        /// Sends to explicit recipients without embedded content ids and, like the overload it
        /// calls, does not consult the disable switch.
        /// </summary>
        public static bool SendMail(string mailTo, string mailCC, string subject, string body, MailParamters mailParamters,
                                 string[] attachFiles, ref string errorMessage)
        {
            string[] embeddeds = null;

            return SendMail(mailTo, mailCC, subject, body, mailParamters, attachFiles, embeddeds, ref errorMessage);
        }
        /// <summary>
        /// Builds and sends the message to the recipients given rather than those in mailParamters.
        /// The send mode starts from HasSynchronSend and becomes synchronous when any file is
        /// attached or the configuration asks for it. A true result means only that SmtpClient
        /// accepted the call, which for SendAsync means the send has started. Invalid addresses are
        /// reported in errorMessage without making the result false.
        /// </summary>
        public static bool SendMail(string mailTo, string mailCC, string subject, string body, MailParamters mailParamters,
                                 string[] attachFiles, string[] embeddeds, ref string errorMessage)
        {
            bool bRes = false;
            errorMessage = string.Empty;

            bool synchSend = mailParamters.HasSynchronSend;
            MailMessage message = new MailMessage();
            if (!string.IsNullOrEmpty(mailParamters.MailFrom))
            {
                string[] mailAdress = mailParamters.MailFrom.Split(',', ';', '|'); //add распознает уже лишь 1-й e-mail
                try
                {
                    // The sender address doubles as its display name.
                    message.From = new MailAddress(mailAdress[0], mailAdress[0]);
                }
                catch (Exception exc)
                {
                    errorMessage += "[" + mailAdress[0] + "]; " + exc.Message;
                }
            }
            if (!string.IsNullOrEmpty(mailTo))
            {
                string[] mailAdress = mailTo.Split(',', ';', '|');
                // The list may be separated by ',', ';' or '|'. An invalid or empty entry, such as
                // the one after the trailing ';' in "A;B;", adds a line to errorMessage while the
                // valid entries stay, so a true result can come with a non-empty errorMessage.
                foreach (string sAdr in mailAdress)
                {
                    try
                    {
                        message.To.Add(new MailAddress(sAdr));
                    }
                    catch (Exception exc)
                    {
                        if (!string.IsNullOrEmpty(errorMessage))
                            errorMessage += "\n";
                        errorMessage += "[" + sAdr + "]; " + exc.Message;
                    }
                }
            }
            if (!string.IsNullOrEmpty(mailCC))
            {
                string[] mailAdress = mailCC.Split(',', ';', '|');
                foreach (string sAdr in mailAdress)
                {
                    try
                    {
                        message.CC.Add(new MailAddress(sAdr));
                    }
                    catch (Exception exc)
                    {
                        if (!string.IsNullOrEmpty(errorMessage))
                            errorMessage += "\n";
                        errorMessage += "[" + sAdr + "]; " + exc.Message;
                    }
                }
            }

            message.Subject = subject;
            message.Body = body;
            message.IsBodyHtml = mailParamters.IsBodyHtml;
            if (null != attachFiles)
            {
                // embeddeds is a parallel array of content ids, one per attachment position. If
                // its length differs from attachFiles, it is dropped entirely, so with three files
                // and two ids no attachment gets an id. An HTML body can refer to an attachment
                // through a cid: URL equal to its ContentId.
                if (null != embeddeds)
                {
                    if (attachFiles.Length != embeddeds.Length)
                    {
                        embeddeds = null;
                    }
                }
                for (int i = 0; i < attachFiles.Length; i++)
                {
                    // Null or empty entries are skipped without error. Any other path must exist,
                    // or the Attachment constructor throws out of this method, after the message
                    // and the attachments already opened are disposed.
                    string file = attachFiles[i];
                    if (!string.IsNullOrEmpty(file))
                    {
                        Attachment data;
                        try { data = new Attachment(file, MediaTypeNames.Application.Octet); }
                        catch { message.Dispose(); throw; }
                        System.Net.Mime.ContentDisposition disposition = data.ContentDisposition;
                        disposition.CreationDate = System.IO.File.GetCreationTime(file);
                        disposition.ModificationDate = System.IO.File.GetLastWriteTime(file);
                        disposition.ReadDate = System.IO.File.GetLastAccessTime(file);

                        if (null != embeddeds)
                        {
                            // The id is taken by index i, so skipped null or empty file entries
                            // still use up their slot, and later ids stay matched to their files.
                            data.ContentId = embeddeds[i];
                        }

                        message.Attachments.Add(data);

                        // Any real attachment forces a synchronous send so that the cleanup below
                        // can close the files.
                        synchSend = true;
                    }
                }
            }
            SmtpClient smtpClient = new SmtpClient(mailParamters.SmtpServer, mailParamters.Port) { Timeout = mailParamters.SmtpTimeout };
            if (!string.IsNullOrEmpty(mailParamters.SendUserName) && !string.IsNullOrEmpty(mailParamters.SendPassword))
            {
                string[] splAcc = mailParamters.SendUserName.Split('\\');
                string userName = string.Empty;
                string domain = null;
                if (splAcc.Length > 1)
                {
                    domain = splAcc[0];
                    userName = splAcc[1];
                }
                else
                    userName = splAcc[0];
                smtpClient.Credentials = new NetworkCredential(userName, mailParamters.SendPassword, domain);
                smtpClient.EnableSsl = mailParamters.EnableSsl;
            }
            else
            {
                smtpClient.UseDefaultCredentials = true;
            }
            smtpClient.DeliveryMethod = SmtpDeliveryMethod.Network;
            // This switch can only turn synchronous sending on, never off, and it is read without
            // refreshing the configuration in this method.
            if (SingletonT<AppConfiguration>.Instance.GetAppConfig(Constants.SYNCHRON_SEND_MAIL).ToLower() == bool.TrueString.ToLower())
            {
                synchSend = true;
            }
            // A failure from Send, or from starting SendAsync, becomes false plus the exception
            // text. Failures of an asynchronous send after it has started do not surface here.
            try
            {
                if (synchSend)
                    smtpClient.Send(message);
                else
                    smtpClient.SendAsync(message, null);
                bRes = true;
            }
            catch (Exception exc)
            {
                if (!string.IsNullOrEmpty(errorMessage))
                    errorMessage += "\n";
                errorMessage += exc.Message;
            }

            // Disposing after SendAsync could close files that the background send still reads, so
            // attachments are released only on the synchronous path.
            if (synchSend)
            {
                foreach (Attachment data in message.Attachments)
                {
                    data.Dispose();
                    GC.SuppressFinalize(data);
                }
            }

            return bRes;
        }

        /// <summary>
        /// Maps the first row of a mail-settings table onto a new MailParamters, using the
        /// MailParametrs enum member names as column names. Further rows are ignored, and a null or
        /// empty table returns the new object unchanged. DBNull text cells become empty strings;
        /// other cells must be strings or the cast throws, and a missing column throws from the row
        /// indexer. EnableSsl, IsBodyHtml and HasSynchronSend are not read here.
        /// </summary>
        public static MailParamters GetMailParameters(DataTable table)
        {
            MailParamters res = new MailParamters();
            if (null != table)
            {
                if (table.Rows.Count > 0)
                {
                    res.MailFrom = table.Rows[0][MailParametrs.MailFrom.ToString()] is DBNull ? "" : (string)table.Rows[0][MailParametrs.MailFrom.ToString()];
                    res.MailTo = table.Rows[0][MailParametrs.MailTo.ToString()] is DBNull ? "" : (string)table.Rows[0][MailParametrs.MailTo.ToString()];
                    res.MailCC = table.Rows[0][MailParametrs.MailCc.ToString()] is DBNull ? "" : (string)table.Rows[0][MailParametrs.MailCc.ToString()];
                    res.SmtpServer = table.Rows[0][MailParametrs.SMTP.ToString()] is DBNull ? "" : (string)table.Rows[0][MailParametrs.SMTP.ToString()];
                    //if in SmtpServer trapped port
                    string sPort = 25.ToString();
                    if (res.SmtpServer.IndexOf(':') > 0)
                    {
                        string[] sar = res.SmtpServer.Split(':');
                        sPort = sar[1];
                        res.SmtpServer = res.SmtpServer.Split(':')[0];
                    }
                    else
                    {
                        sPort = table.Rows[0][MailParametrs.SMTPPort.ToString()] is DBNull ? 25.ToString() : (string)table.Rows[0][MailParametrs.SMTPPort.ToString()];
                    }
                    // An unparsable port from either source falls back to 25.
                    try
                    {
                        res.Port = int.Parse(sPort);
                    }
                    catch
                    {
                        res.Port = 25;
                    }
                    string sTimeout = table.Rows[0][MailParametrs.SMTPTimeout.ToString()] is DBNull ? 15.ToString() : (string)table.Rows[0][MailParametrs.SMTPTimeout.ToString()];
                    try
                    {
                        res.SmtpTimeout = int.Parse(sTimeout);
                    }
                    catch
                    {
                        res.SmtpTimeout = 15;
                    }
                    // Timeouts under 1000 are taken as seconds and converted to the milliseconds
                    // that SmtpClient.Timeout uses: the default 15 becomes 15000, while 30000 is
                    // kept as it is.
                    if (res.SmtpTimeout < 1000) res.SmtpTimeout *= 1000;
                    res.SendUserName = table.Rows[0][MailParametrs.SendUserName.ToString()] is DBNull ? "" : (string)table.Rows[0][MailParametrs.SendUserName.ToString()];
                    res.SendPassword = table.Rows[0][MailParametrs.SendPassword.ToString()] is DBNull ? "" : (string)table.Rows[0][MailParametrs.SendPassword.ToString()];
                }
            }
            return res;
        }
        #endregion e-mail

        public static bool FTP_DownloadFile(string ftpServer, string location, string fileName, string ftpUserName, string ftpPassword, string Target)
        {
            bool bRes = false;
            string url = "ftp://" + Path.Combine(ftpServer, location, fileName);
            url = url.Replace('\\', '/');
            using (WebClient myWebClient = new WebClient())
            {
                myWebClient.Credentials = new NetworkCredential(ftpUserName, ftpPassword);
                myWebClient.DownloadFile(url, Target);
                if (File.Exists(Target))
                    bRes = true;
            }
            return bRes;
        }

        /// <summary>
        /// Returns true only when both files have the same length and identical bytes. It reads
        /// both files in step through buffered streams and stops at the first difference, so two
        /// empty files compare equal. A missing file throws FileNotFoundException from the Length
        /// check.
        /// </summary>
        public static bool CompareFiles(string fileName1, string fileName2)
        {
            FileInfo file1 = new FileInfo(fileName1);
            FileInfo file2 = new FileInfo(fileName2);

            bool bRes = file1.Length == file2.Length;
            if (bRes)
            {
                using (FileStream stream1 = file1.OpenRead())
                {
                    using (FileStream stream2 = file2.OpenRead())
                    {
                        using (BufferedStream buffered1 = new BufferedStream(stream1))
                        {
                            using (BufferedStream buffered2 = new BufferedStream(stream2))
                            {
                                for (long i = 0; i < file1.Length; i++)
                                {
                                    if (buffered1.ReadByte() != buffered2.ReadByte())
                                    {
                                        bRes = false;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return bRes;
        }

        /// <summary>
        /// Decodes base64 text and writes the raw bytes to fileName, creating or truncating the
        /// file. An empty image produces a zero-length file and still returns true. A null fileName
        /// or image throws ArgumentNullException before anything is opened, and invalid base64
        /// throws FormatException after the file has already been truncated.
        /// </summary>
        public static bool SaveImage(string fileName, string image)
        {
            bool bRes = false;
            if (!string.IsNullOrEmpty(fileName) && null != image)
            {
                using (Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                {
                    using (BinaryWriter writer = new BinaryWriter(stream))
                    {
                        byte[] buf = null;
                        if (!string.IsNullOrEmpty(image))
                            buf = Convert.FromBase64String(image);
                        if (null != buf)
                            writer.Write(buf);
                    }
                }
                bRes = true;
            }
            else
            {
                throw new ArgumentNullException();
            }
            return bRes;
        }
        /// <summary>
        /// Writes data as raw bytes under the same create-or-truncate, empty and null rules as
        /// SaveImage. UTF-8 output carries no byte order mark because GetBytes emits none, and the
        /// ASCII option turns every non-ASCII character into '?'. BinaryWriter.Write(byte[]) writes
        /// the bytes without the length prefix that Write(string) would add.
        /// </summary>
        public static bool SaveData(string fileName, string data, bool utf8)
        {
            bool bRes = false;
            if (!string.IsNullOrEmpty(fileName) && null != data)
            {
                using (Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                {
                    using (BinaryWriter writer = new BinaryWriter(stream))
                    {
                        byte[] buf = null;
                        if (!string.IsNullOrEmpty(data))
                        {
                            if (utf8)
                                buf = Encoding.UTF8.GetBytes(data);
                            else
                                buf = Encoding.ASCII.GetBytes(data);
                        }
                        if (null != buf)
                            writer.Write(buf);
                    }
                }
                bRes = true;
            }
            else
            {
                throw new ArgumentNullException();
            }
            return bRes;
        }
    }
}
