/*
 * Writes errors and messages to the Windows Application event log. Each public WriteEventLog
 * overload builds a text block of labeled sections, such as Message; followed by its value, and
 * passes it to WriteEventLogCs along with the entry type. When writeToEvent is false, nothing is
 * written. WriteEventLogCs creates the event source on first use, and its failures are rethrown as
 * a plain Exception whose message carries the original one; the overloads pass that exception on
 * to the caller.
 */
using System;
using System.Text;
using System.Diagnostics;
using RALRIZA.BrimeNex.Priority.Entities.Entities;

namespace RALRIZA.Common
{
    public class LogginEventLog
    {
        /// <summary>
        /// Writes an Error entry with the exception's Source, Message and StackTrace sections,
        /// separated by blank lines. A null ex throws NullReferenceException when its Source is
        /// read.
        /// </summary>
        public static void WriteEventLog(Exception ex, bool writeToEvent, string source)
        {
            try
            {
                if (writeToEvent == true)
                {
                    var strBuilder = new StringBuilder();
                    strBuilder.AppendLine("Source;");
                    strBuilder.AppendLine(ex.Source);
                    strBuilder.AppendLine("");
                    strBuilder.AppendLine("Message;");
                    strBuilder.AppendLine(ex.Message);
                    strBuilder.AppendLine("");
                    strBuilder.AppendLine("StackTrace;");
                    strBuilder.AppendLine(ex.StackTrace);

                    WriteEventLogCs(strBuilder.ToString(), EventLogEntryType.Error, writeToEvent, source);
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Same as the exception-only overload, but with an Error Message section placed first.
        /// </summary>
        public static void WriteEventLog(Exception ex, string errorMessage, bool writeToEvent, string source)
        {
            try
            {
                if (writeToEvent == true)
                {
                    var strBuilder = new StringBuilder();
                    strBuilder.AppendLine("Error Message;");
                    strBuilder.AppendLine(errorMessage);
                    strBuilder.AppendLine("Source;");
                    strBuilder.AppendLine(ex.Source);
                    strBuilder.AppendLine("");
                    strBuilder.AppendLine("Message;");
                    strBuilder.AppendLine(ex.Message);
                    strBuilder.AppendLine("");
                    strBuilder.AppendLine("StackTrace;");
                    strBuilder.AppendLine(ex.StackTrace);

                    WriteEventLogCs(strBuilder.ToString(), EventLogEntryType.Error, writeToEvent, source);
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        public static void WriteEventLog(string errorMessage, bool writeToEvent, string source)
        {
            try
            {
                if (writeToEvent == true)
                {
                    var strBuilder = new StringBuilder();
                    strBuilder.AppendLine("Error Message;");
                    strBuilder.AppendLine(errorMessage);
                    WriteEventLogCs(strBuilder.ToString(), EventLogEntryType.Error, writeToEvent, source);
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// The only overload that lets the caller choose the entry type.
        /// </summary>
        public static void WriteEventLog(string message, EventLogEntryType entryType, bool writeToEvent, string source)
        {
            try
            {
                if (writeToEvent == true)
                {
                    var strBuilder = new StringBuilder();
                    strBuilder.AppendLine("Message;");
                    strBuilder.AppendLine(message);
                    WriteEventLogCs(strBuilder.ToString(), entryType, writeToEvent, source);
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }
        private static void WriteEventLogCs(string message, EventLogEntryType entryType, bool writeToEvent, string source)
        {
            try
            {
                if (writeToEvent == true)
                {
                    try
                    {
                        // CreateEventSource registers the source under the Application log and
                        // usually needs administrative rights. Its failure is wrapped in a message
                        // that includes the source name.
                        if (!EventLog.SourceExists(source)) EventLog.CreateEventSource(source, "Application");
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("WriteEventLogCs CreateEventSource :source:" + source + "    Message" + ex.Message);
                    }
                    // SourceExists is checked again, so if the source is still not registered, the
                    // entry is skipped without error.
                    if (EventLog.SourceExists(source)) EventLog.WriteEntry(source, message, entryType);
                }
            }
            catch (Exception exception)
            {
                throw new Exception("WriteEventLogCs :" + exception.Message);
            }
        }

        /// <summary>
        /// Entries that succeeded go out as Information with their message, and the others go out
        /// as Error with their exception and message. An exception stops the loop, so later entries
        /// are not written; a failed entry whose Exception is null is one such case.
        /// </summary>
        public static void WriteEventLog(EventInfoList eventInfoList, bool writeToEvent, string source)
        {
            try
            {
                foreach (EventInfo per in eventInfoList)
                {
                    if (per.Succeeded == true)
                    {
                        WriteEventLog(per.Message, EventLogEntryType.Information, writeToEvent, source);
                    }
                    else
                    {
                        WriteEventLog(per.Exception, per.Message, writeToEvent, source);
                    }
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }
    }
}
