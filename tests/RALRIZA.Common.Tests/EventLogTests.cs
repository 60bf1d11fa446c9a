/*
 * Writes entries through LogginEventLog and reads them back from the Application log, filtered by
 * a source name unique to each test. On Mono, MONO_EVENTLOG_TYPE set to local: plus a folder keeps
 * the log as files in that folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using RALRIZA.BrimeNex.Priority.Entities.Entities;
using Xunit;

namespace RALRIZA.Common.Tests
{
    public class EventLogTests
    {
        /// <summary>
        /// The static constructor runs before any test of the class, so the variable is set before
        /// it opens a log. A new temp folder gives each run an empty log.
        /// </summary>
        static EventLogTests()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ralriza-eventlog-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + folder);
        }

        private static EventLogEntry[] Entries(string source)
        {
            return new EventLog("Application").Entries.Cast<EventLogEntry>().Where(e => e.Source == source).ToArray();
        }

        [Fact]
        public void EntriesAreWrittenAndReadBack()
        {
            LogginEventLog.WriteEventLog("started", EventLogEntryType.Warning, true, "RalrizaTest1");
            // With the flag false nothing is written, so only the first entry is found.
            LogginEventLog.WriteEventLog("not written", false, "RalrizaTest1");
            EventLogEntry entry = Assert.Single(Entries("RalrizaTest1"));
            Assert.Equal(EventLogEntryType.Warning, entry.EntryType);
            Assert.Contains("Message;", entry.Message);
            Assert.Contains("started", entry.Message);
        }

        [Fact]
        public void EventInfoListWritesSuccessAsInformationAndFailureAsError()
        {
            Exception failure;
            try { throw new InvalidOperationException("disk gone"); }
            catch (Exception ex) { failure = ex; }
            EventInfoList list = new EventInfoList
            {
                new EventInfo { Succeeded = true, Message = "job done" },
                new EventInfo { Succeeded = false, Message = "job failed", Exception = failure },
            };
            LogginEventLog.WriteEventLog(list, true, "RalrizaTest2");

            EventLogEntry[] entries = Entries("RalrizaTest2");
            Assert.Equal(2, entries.Length);
            // A success is written as Information and a failure as Error. The error text carries
            // the exception message and a StackTrace; section.
            EventLogEntry info = entries.Single(e => e.EntryType == EventLogEntryType.Information);
            Assert.Contains("job done", info.Message);
            EventLogEntry error = entries.Single(e => e.EntryType == EventLogEntryType.Error);
            Assert.Contains("job failed", error.Message);
            Assert.Contains("disk gone", error.Message);
            Assert.Contains("StackTrace;", error.Message);
        }
    }
}
