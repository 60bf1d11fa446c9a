/*
 * Checks the process-wide Logging singleton and LogHelper by writing lines that carry a unique
 * marker, then polling the shared daily log file with SharedLog.WaitFor until that marker shows
 * up. All tests write to one file, so the marker is what picks out each test's own line. The
 * constructor opens the log before each test, and SharedLog.Open acts only on its first call.
 * Tests that change the singleton's console mode, trace level or days limit reset them in finally
 * blocks, so later tests do not inherit them.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using RALRIZA.Common.Logger;
using Xunit;

namespace RALRIZA.Common.Tests
{
    /// <summary>
    /// The Shared collection disables parallel runs, because these tests change singleton settings
    /// and read a file that other tests also write to.
    /// </summary>
    [Collection("Shared")]
    public class LoggingTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this runs each time, but the log is
        /// opened only once per process.
        /// </summary>
        public LoggingTests()
        {
            SharedLog.Open();
        }

        /// <summary>
        /// The result is "m" plus 32 hex digits, with no dashes or tabs, so it stays whole after a
        /// line is split on tabs.
        /// </summary>
        private static string Marker()
        {
            return "m" + Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// This is the smallest ILogInstance, and it gives SetClassDerived a logHelper property to
        /// fill.
        /// </summary>
        public class Worker : ILogInstance
        {
            public LogHelper logHelper { get; set; }
        }

        [Fact]
        public void WriteLineLandsInTheDailyFile()
        {
            Logging log = SingletonT<Logging>.Instance;
            // Backslashes are turned into slashes and the path is made absolute, so the logger's
            // path and the test's Path.Combine result compare equal.
            Assert.Equal(SharedLog.FileName, Path.GetFullPath(log.LogFile.Replace('\\', '/')));
            log.FirstField = "SITE";
            // The assertion below expects the first value to stay, so this second assignment
            // leaves the first field as "SITE".
            log.FirstField = "OTHER";
            string marker = Marker();
            log.WriteLine("Billing", "Run", Logging.LogStatus.Warning, marker);

            // The fields are: first field, time to the millisecond, "T:" plus the managed thread
            // id, then Class::Method with the status in brackets.
            string[] line = SharedLog.WaitFor(marker).Split('\t');
            Assert.Equal("SITE", line[0]);
            Assert.Matches(@"^\d\d:\d\d:\d\d\.\d\d\d$", line[1]);
            Assert.Equal("T:" + Thread.CurrentThread.ManagedThreadId, line[2]);
            Assert.Equal("Billing::Run[** WARNING **]", line[3]);
        }

        [Fact]
        public void ConsoleModeCopiesLinesToTheConsole()
        {
            // Console output is captured in a StringWriter and the original writer is put back in
            // finally, even if the wait fails.
            TextWriter old = Console.Out;
            StringWriter console = new StringWriter();
            Console.SetOut(console);
            string marker = Marker();
            try
            {
                SingletonT<Logging>.Instance.Console = true;
                SingletonT<Logging>.Instance.WriteLine("Billing", "Run", marker);
                SharedLog.WaitFor(marker);
            }
            finally
            {
                SingletonT<Logging>.Instance.Console = false;
                Console.SetOut(old);
            }
            // Turning console mode on writes its own notice, and WriteLine with no status shows an
            // empty "[]".
            Assert.Contains("Log Console Mode is changed to ENABLE", console.ToString());
            Assert.Contains("Billing::Run[]\t" + marker, console.ToString());
        }

        [Fact]
        public void PrintLineWritesTitleStatusAndSocketError()
        {
            // The id is passed as the int 42 here and as the string "7" below, so both constructor
            // forms are tried.
            LogHelper.TitleDataObject title = new LogHelper.TitleDataObject("user", 42, "127.0.0.1");
            LogHelper helper = new LogHelper(title, "Dialer", "", false);
            Assert.Same(title, helper.titleObject);
            string marker = Marker();
            // The expected layout is: TH with a five-digit id, Class::Method, the bracketed
            // address, the bracketed status, an empty field, then SOCK(name,code).
            helper.PrintLine("Call", Logging.LogStatus.Error, new LogHelper.SocketErrorSupport(SocketError.TimedOut, 10060), marker);

            string[] line = SharedLog.WaitFor(marker).Split('\t');
            Assert.Matches(@"^TH\(\d{5}\)$", line[1]);
            Assert.Equal("Dialer::Call", line[2]);
            Assert.Equal("[127.0.0.1]", line[3]);
            Assert.Equal("[** ERROR **]", line[4]);
            Assert.Equal("", line[5]);
            Assert.Equal("SOCK(TimedOut,10060)", line[6]);

            LogHelper.TitleDataObject other = new LogHelper.TitleDataObject("user", "7", "10.1.1.1");
            helper.SetTitleObject(other);
            // Passing null keeps the title already set, as Assert.Same shows.
            helper.SetTitleObject(null);
            Assert.Same(other, helper.titleObject);
            marker = Marker();
            helper.PrintLine("Call", marker);
            // With no status given, the status field is written as "[]".
            Assert.Contains("\t[10.1.1.1]\t[]\t", SharedLog.WaitFor(marker));
        }

        [Fact]
        public void TraceLinesAboveTheLevelAreDropped()
        {
            Logging log = SingletonT<Logging>.Instance;
            try
            {
                log.SetTraceLevel("HIGH");
                // The level name is matched without regard to case, and an unknown name like
                // "loud" leaves the level at High.
                log.SetTraceLevel("loud");
                Assert.Equal(TraceLevel.High, log.traceLevel);
                LogHelper helper = new LogHelper("Dialer");
                string dropped = Marker(), kept = Marker();
                // With the level at High, this Normal line is expected to be left out of the file.
                helper.TraceLine(TraceLevel.Normal, "Call", dropped);
                helper.TraceLine(TraceLevel.High, "Call", "family", kept);

                // The kept line carries TRACE(High), the TRID value in parentheses, and then an
                // empty field before the text.
                Assert.Contains("\t[** TRACE(High) **]\tTRID(family)\t\t" + kept, SharedLog.WaitFor(kept));
                // This check runs only after the later kept line has appeared, so it is not made
                // before the writer has reached that point.
                Assert.DoesNotContain(SharedLog.Lines(), l => l.Contains(dropped));
            }
            finally
            {
                // Put back to Normal so later tests see ordinary trace filtering.
                log.SetTraceLevel("Normal");
            }
        }

        [Fact]
        public void SetClassDerivedNamesTheLinesAfterTheClass()
        {
            Worker worker = new Worker();
            // Lines are then named after the object's runtime class, here "Worker".
            LogHelper.SetClassDerived(worker);
            string marker = Marker();
            worker.logHelper.PrintLine("Run", marker);
            Assert.Contains("\tWorker::Run\t", SharedLog.WaitFor(marker));
            // A plain string is not an ILogInstance, and the cast fails with InvalidCastException.
            Assert.Throws<InvalidCastException>(() => LogHelper.SetClassDerived("not a log instance"));
        }

        [Fact]
        public void StopLoggerWritesWhatIsQueuedAndLaterLinesRestartTheWriter()
        {
            LogHelper helper = new LogHelper("Dialer");
            string before = Marker(), last = Marker(), after = Marker();
            helper.PrintLine("Call", before);
            Assert.NotNull(SharedLog.WaitFor(before));
            helper.PrintLine("Call", last);
            // The next assertion does not poll, so the line queued just before StopLogger must
            // already be in the file when StopLogger returns.
            helper.StopLogger();
            Assert.Contains(SharedLog.Lines(), l => l.Contains(last));
            // After the stop, a new line must still reach the file.
            helper.PrintLine("Call", after);
            Assert.NotNull(SharedLog.WaitFor(after));
        }

        [Fact]
        public void OldFilesAreDeletedAfterTheDaysLimit()
        {
            // Three files are set up: an old ".log" file, a fresh ".log" file, and an old file
            // with a different extension.
            string old = Path.Combine(SharedLog.Folder, "unit20000101.log");
            File.WriteAllText(old, "old");
            File.SetLastWriteTime(old, DateTime.Now.AddDays(-30));
            string recent = Path.Combine(SharedLog.Folder, "unit-recent.log");
            File.WriteAllText(recent, "recent");
            string other = Path.Combine(SharedLog.Folder, "unit.exe.config");
            File.WriteAllText(other, "other");
            File.SetLastWriteTime(other, DateTime.Now.AddDays(-30));
            // The limit is 7 days; files back-dated by 30 days are past it.
            SingletonT<Logging>.Instance.SetDaysLimitationAgo(7);
            try
            {
                // The loop polls up to 600 times at 100 ms each, about 60 seconds, while deletion
                // happens in the background.
                for (int i = 0; i < 600 && File.Exists(old); i++)
                    Thread.Sleep(100);
                // One more pause before the other files are checked, so a delete still running can
                // finish first.
                Thread.Sleep(100);
                Assert.False(File.Exists(old));
                Assert.True(File.Exists(recent));
                // Only the old ".log" file should go: the recent one, the old config file and
                // today's log file all stay.
                Assert.True(File.Exists(other));
                Assert.True(File.Exists(SharedLog.FileName));
            }
            finally
            {
                // Zero resets the limit, so other tests' files are left alone.
                SingletonT<Logging>.Instance.SetDaysLimitationAgo(0);
            }
        }
    }
}
