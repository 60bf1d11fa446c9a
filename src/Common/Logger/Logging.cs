/*
 * Keeps one process-wide text log. Callers format a line with MakeLogObject, and WriteLine queues
 * it in _synchronizationBuffer. The nested ThWrite thread drains that queue and passes each line
 * to Trace.WriteLine, whose listeners are a dated file and, optionally, the console. The LogFile
 * setter picks the day's file and rebuilds the listener set, and a write made after the local date
 * changes calls it again, so files roll over by day. Every 1000th pass, the writer thread also
 * checks disk free space, which can switch writing off through _evLoggerDisable, and deletes dated
 * files older than the SetDaysLimitationAgo limit. Configuration flows through InitHostSupport
 * into RegLog or RegTrace, which set up the instance returned by SingletonT<Logging>.Instance.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.IO;
using System.Management;
using System.Runtime.ConstrainedExecution;
using System.Timers;
using RALRIZA.Common;

namespace RALRIZA.Common.Logger
{
    public class Logging:CriticalFinalizerObject
    {
        #region EventLog or File or Console Definition
        /// <summary>
        /// None and Trace leave the bracketed tag in a formatted line empty; every other value adds
        /// a label such as ** ERROR **.
        /// </summary>
        public enum LogStatus : int
        {
            None = 0,
            Trace,
            Info,
            Warning,
            Error,
            Fatal,
            Exception,
        }

        /// <summary>
        /// Signature shared by RegLog and RegTrace, so InitHostSupport can pass either one after it
        /// has normalized the directory.
        /// </summary>
        public delegate void RegisterSupport(FileDefParameters Parameters);
        /// <summary>
        /// Order matters here: logDirectory is set before LogFile so that the first file path uses
        /// it. A template of App with extension log gives App.log, which the LogFile setter cuts
        /// back to App. Console is set to false last, which removes any console listener present
        /// and logs the change only if one was there.
        /// </summary>
        public static void RegLog(FileDefParameters Parameters)
        {
            SingletonT<Logging>.Instance.logDirectory = Parameters.directory;
            SingletonT<Logging>.Instance.LogFile = Parameters.templateFileName + "." + Parameters.templateFileExt;
            SingletonT<Logging>.Instance.LogFileExt = Parameters.templateFileExt;
            SingletonT<Logging>.Instance.Console = false;
        }

        /// <summary>
        /// Only records the trace directory, which the traceDirectory setter trims so it ends in
        /// exactly one backslash.
        /// </summary>
        public static void RegTrace(FileDefParameters Parameters)
        {
            SingletonT<Logging>.Instance.traceDirectory = Parameters.directory;
        }
        #endregion

        public void SetTraceLavel(TraceLevel level)
        {
            _traceLevel = level;
        }


        /// <summary>
        /// Compares case-insensitively against each level name, so normal and NORMAL both select
        /// Normal. A string that matches no name leaves the level unchanged, and a null string
        /// throws on ToLower.
        /// </summary>
        public void SetTraceLevel(string strValue)
        {
            if (strValue.ToLower() == TraceLevel.AboveNormal.ToString().ToLower())
                SetTraceLavel(TraceLevel.AboveNormal);
            if (strValue.ToLower() == TraceLevel.Absolute.ToString().ToLower())
                SetTraceLavel(TraceLevel.Absolute);
            if (strValue.ToLower() == TraceLevel.BelowNormal.ToString().ToLower())
                SetTraceLavel(TraceLevel.BelowNormal);
            if (strValue.ToLower() == TraceLevel.High.ToString().ToLower())
                SetTraceLavel(TraceLevel.High);
            if (strValue.ToLower() == TraceLevel.Low.ToString().ToLower())
                SetTraceLavel(TraceLevel.Low);
            if (strValue.ToLower() == TraceLevel.Normal.ToString().ToLower())
                SetTraceLavel(TraceLevel.Normal);
        }

        public TraceLevel traceLevel
        {
            get
            {
                return _traceLevel;
            }
        }

        /// <summary>
        /// Normalizes to exactly one trailing backslash: Logs with any number of trailing
        /// backslashes becomes Logs\, so the LogFile setter can append the file name directly. A
        /// null value throws.
        /// </summary>
        public string logDirectory
        {
            set
            {
                _directory = value.TrimEnd('\\');
                _directory = _directory + '\\';
            }
        }

        public string traceDirectory
        {
            get { return _traceDirectory; }
            set
            {
                _traceDirectory = value.TrimEnd('\\');
                _traceDirectory = _traceDirectory + '\\';
            }
        }

        public bool overWrite
        {
            set
            {
                _overWrite = value;
            }
        }

        /// <summary>
        /// Takes effect only while the current value is zero or less. It starts at -1, so the first
        /// positive value sticks and later sets are ignored. A positive value turns on the
        /// free-space check, measured in units of 1,024,000 bytes as
        /// DoFreeSpaceCalculationCheckAndSet computes it.
        /// </summary>
        public int MinFreeSpace
        {
            set
            {
                if (_minFreeSpace <= 0)
                {
                    _minFreeSpace = value;
                }
            }
        }

        
        /// <summary>
        /// Backed by a ManualResetEvent used as a flag shared across threads, where signaled means
        /// disabled. WaitOne(0) reads it without blocking, and the setter changes the event only
        /// when the new value differs.
        /// </summary>
        public bool IsLoggerDisable
        {
            get { return _evLoggerDisable.WaitOne(0); }
            set
            {
                if (value)
                {
                    if (!_evLoggerDisable.WaitOne(0))
                        _evLoggerDisable.Set();
                }
                else
                {
                    if (_evLoggerDisable.WaitOne(0))
                        _evLoggerDisable.Reset();
                }
            }
        }
        
        /// <summary>
        /// Called from the writer thread with a batch size. The counts add up, and only once their
        /// sum exceeds cMinFreeSpaceReadCount (10) is the disk queried; the sum then restarts at
        /// zero. Nothing happens while _minFreeSpace is not positive or m_LocalDisk is empty.
        /// </summary>
        internal void DoFreeSpaceCalculationCheckAndSet(int cnt)
        {
            if (_minFreeSpace > 0)
            {
                if ((_minFreeSpaceReadCount += cnt) > cMinFreeSpaceReadCount)
                {
                    _minFreeSpaceReadCount = 0;
                    if (!string.IsNullOrEmpty(m_LocalDisk))
                    {
                        // Queries WMI Win32_LogicalDisk for the drive letter; for example, D gives
                        // deviceid="D:".
                        ManagementObject localDisk = new ManagementObject("win32_logicaldisk.deviceid=\"" + m_LocalDisk + ":\"");
                        localDisk.Get();
                        UInt64 ulFreeSpace = (UInt64)localDisk["FreeSpace"];
                        localDisk.Dispose();

                        // Free bytes are divided by 1024 and then by 1000, so 2,048,000,000 bytes
                        // gives 2000. Logging is then disabled when MinFreeSpace is 2000 or more,
                        // and it is re-enabled once the result exceeds MinFreeSpace.
                        if (ulFreeSpace / 1024 / 1000 <= (UInt64)_minFreeSpace)
                        {
                            IsLoggerDisable = true;
                        }
                        else
                        {
                            IsLoggerDisable = false;
                        }
                    }
                }
            }
        }

        #region members
        private ThWrite _thWrite = null;
        private TraceLevel _traceLevel = TraceLevel.Normal;
        /// <summary>
        /// Listeners this class added, keyed by "Console" or by the full log file path, so they can
        /// be found again in Trace.Listeners and closed.
        /// </summary>
        private Dictionary<string, TextWriterTraceListener> _outputChanel = null;
        private const int cMinFreeSpaceReadCount = 10;
        /// <summary>
        /// Drive letter without its colon, set by InitHostSupport or LocalDisk; when it is empty,
        /// the free-space query is skipped.
        /// </summary>
        private string m_LocalDisk = "";

        private SynchronizedStorageQueueT<StringBuilder> _synchronizationBuffer;
        /// <summary>
        /// Date of the last listener rebuild. Its default value differs from any real date, so the
        /// first LogFile set always rebuilds.
        /// </summary>
        private DateTime _lastFileLog;
        /// <summary>
        /// _fileName is the base name kept from the first non-empty LogFile value. _fileNameNew is
        /// the full path of the open file and also serves as the lock object in LogFile.
        /// </summary>
        private string _fileNameNew;
        private string _fileName;
        private string _custom;
        private bool _isCustom;
        /// <summary>
        /// An int rather than a bool so that Interlocked.Exchange can set it; nonzero means console
        /// output is on.
        /// </summary>
        private int _isConsole;
        private string _directory;
        private string _traceDirectory;
        /// <summary>
        /// Zero turns old-file deletion off; SetDaysLimitationAgo stores a negative count of days
        /// here.
        /// </summary>
        internal int _logDaysAgo = 0;
        private bool _overWrite;
        private int _minFreeSpace;
        /// <summary>
        /// Signaled while logging is disabled for low disk space; the constructor creates it
        /// unsignaled.
        /// </summary>
        internal ManualResetEvent _evLoggerDisable;
        private int _minFreeSpaceReadCount;
        #endregion

        #region Constructor
        private Logging()
        {
            _isCustom = false;
            _fileName = "";
            _fileNameNew = "";
            _directory = "";
            _custom = "";
            _isConsole = 0;
            _outputChanel = new Dictionary<string, TextWriterTraceListener>();
            _synchronizationBuffer = new SynchronizedStorageQueueT<StringBuilder>();
            _overWrite = false;
            // A value of -1 keeps the disk free-space check off until MinFreeSpace is given a
            // positive value.
            _minFreeSpace = -1;
            _minFreeSpaceReadCount = 0;
            _evLoggerDisable = new ManualResetEvent(false);
        }
        #endregion

        #region properties
        static bool _firstTimeLine;
        /// <summary>
        /// Static, so it applies to every instance; when true, each listener rebuild writes a
        /// separator line first.
        /// </summary>
        public static bool FirstTimeLine
        {
            get { return _firstTimeLine; }
            set { _firstTimeLine = value; }
        }

        /// <summary>
        /// Only the first value set is kept, and later sets return without change. The value
        /// becomes the leading tab-separated field of each line that MakeLogObject builds.
        /// </summary>
        public string FirstField
        {
            set
            {
                bool locktaken = false;
                if (_isCustom) return;
                // The lock is taken on the current string instance, and _isCustom is checked again
                // inside it because another thread may have set it first.
                string lockObject = _custom;
                try
                {
                    Monitor.Enter(lockObject, ref locktaken);
                    if (_isCustom) return;
                    _custom = value;
                    _isCustom = true;
                }
                finally
                {
                    if (locktaken)
                        Monitor.Exit(lockObject);
                }
            }
        }

        public bool Console
        {
            get
            {
                return (_isConsole == 0) ? false : true;
            }
            // The flag is set first, and then the console listener is added or removed under
            // Trace.UseGlobalLock. bAdd records whether the listener set really changed (1 for
            // added, -1 for removed), so setting the same value twice logs nothing.
            set
            {
                int bAdd = 0;

                Interlocked.Exchange(ref _isConsole, (value) ? 1 : 0);

                Trace.UseGlobalLock = true;
                if (_isConsole != 0)
                {
                    if (!_outputChanel.ContainsKey("Console"))
                    {
                        _outputChanel["Console"] = new TextWriterTraceListener(System.Console.Out);
                        Trace.Listeners.Add(_outputChanel["Console"]);
                        bAdd = 1;
                    }
                }
                else
                {
                    if (_outputChanel.ContainsKey("Console"))
                    {
                        // The index is looked up before the dictionary entry is removed, because
                        // the lookup needs the listener instance stored there.
                        int iIndex = Trace.Listeners.IndexOf(_outputChanel["Console"]);
                        _outputChanel.Remove("Console");
                        Trace.Listeners.RemoveAt(iIndex);
                        bAdd = -1;
                    }
                }
                Trace.UseGlobalLock = false;

                if (bAdd != 0)
                    WriteLine("Logging", "Console", string.Format("Log Console Mode is changed to {0}", (bAdd > 0) ? "ENABLE" : "DISABLE"));
            }
        }

        public string LogFile
        {
            // Returns the full path of the current dated file, or empty if no file has been opened
            // yet.
            get
            {
                string sLogFile = "";
                bool locktaken = false;
                string lockObject = _fileNameNew;
                try
                {
                    Monitor.Enter(lockObject, ref locktaken);
                    sLogFile = _fileNameNew;
                }
                finally
                {
                    if (locktaken) Monitor.Exit(lockObject);
                }
                return sLogFile;
            }
            // Each call can switch on console-only mode, and it fixes the base name only once.
            // Listeners are rebuilt only when the local date differs from _lastFileLog. An empty
            // value given after a base name exists, as WriteBufferedLogInternal passes, keeps that
            // name and just rolls over to the new day.
            set
            {
                string strValue = value;
                bool isLogToFile = true;
                // Console-only mode applies only when no base name has ever been set and the value
                // is empty. File output is then skipped for this call, and the console flag is
                // forced on.
                if (_fileName.Length == 0 && strValue.Length == 0)     // Console Only Mode
                {
                    Interlocked.Exchange(ref _isConsole, 1);   // Console On
                    isLogToFile = false;
                }

                // .log 뒤는 모두 절삭
                int nPos = strValue.IndexOf(".log");
                // Cuts at the first .log found anywhere in the value, so App.log.bak becomes App,
                // and a value starting with .log becomes empty.
                if (nPos >= 0)
                    strValue = strValue.Substring(0, nPos);

                // _fileName 이 없을 때에만 적용
                if (_fileName.Length == 0 && strValue.Length != 0)
                    _fileName = strValue;

                // 파일명 앞에 \가 붙어있을경우 강제로 없에준다.
                _fileName = _fileName.TrimStart('\\');

                DateTime nowDay;
                string fileToOpen;

                // Only the date part is compared, so the time of day never forces a new file.
                nowDay = DateTime.Now.ToLocalTime().Date;

                if ((_lastFileLog != nowDay))
                {
                    _lastFileLog = nowDay;
                    fileToOpen = "";
                    if (isLogToFile)
                    {
                        try
                        {
                            if (Directory.Exists(_directory) == false)
                                Directory.CreateDirectory(_directory);

                        }
                        catch
                        {
                            // When the directory cannot be created, the file path loses its
                            // directory part and is opened relative to the current directory.
                            _directory = "";
                        }
                        // For example, directory Logs\ and base name App give Logs\App followed by
                        // the eight-digit date and .log.
                        fileToOpen = _directory + _fileName + nowDay.ToString("yyyyMMdd") + ".log";
                        //lock
                        if (_fileNameNew != fileToOpen)
                        {
                            bool locktaken = false;
                            string lockObject = _fileNameNew;
                            try
                            {
                                Monitor.Enter(lockObject, ref locktaken);
                                _fileNameNew = fileToOpen;
                            }
                            finally
                            {
                                if (locktaken) Monitor.Exit(lockObject);
                            }
                        }
                        // With overWrite set, any existing file for the new day is deleted before
                        // its listener opens, so every rebuild starts that file empty.
                        if (_overWrite == true)
                        {
                            File.Delete(_fileNameNew);
                        }
                    }
                    Trace.UseGlobalLock = true;

                    // Clearing removes every Trace listener in the process, not only the ones this
                    // class added, and then re-adds the file and console listeners. The previous
                    // day's file listener is closed; the console one stays open.
                    Trace.Listeners.Clear();
                    foreach (var chanel in _outputChanel)
                        if (chanel.Key != "Console") chanel.Value.Close();
                    _outputChanel.Clear();
                    if (isLogToFile)
                    {
                        _outputChanel[fileToOpen] = new TextWriterTraceListener(fileToOpen);
                        Trace.Listeners.Add(_outputChanel[fileToOpen]);
                    }
                    if (_isConsole != 0)
                    {
                        _outputChanel["Console"] = new TextWriterTraceListener(System.Console.Out);
                        Trace.Listeners.Add(_outputChanel["Console"]);
                    }

                    // AutoFlush makes each Trace.WriteLine reach the file at once, so nothing
                    // waits in listener buffers.
                    Trace.AutoFlush = true;
                    if (FirstTimeLine == true)
                    {
                        Trace.WriteLine("\r\n-----------------------");
                    }
                    Trace.UseGlobalLock = false;
                }
            }
        }

        public string LogFileExt
        {
            get;
            set;
        }
        #endregion

        #region method

        /// <summary>
        /// WriteLine NA  AND MAKE AND ADD QUEUE
        /// </summary>
        public void WriteBufferedLog(StringBuilder FormatedFullLogMessage)
        {
            // The line is queued with the arguments 10000 and 3 as SetData requires. The writer
            // thread is started or restarted only when queueing succeeds; the lock lets only one
            // caller create it.
            if (_synchronizationBuffer.SetData(FormatedFullLogMessage, 10000, 3))
            {
                // The lock covers only the null check and the thread creation below it; the
                // stopped check after it runs outside the lock.
                lock (_synchronizationBuffer)
                if (null == _thWrite)
                {
                    _thWrite = new ThWrite(this, _synchronizationBuffer);
                    _thWrite.Start(null);
                }
                // A thread left stopped by FlushStop is started again here, so logging resumes
                // after FlushStop.
                if (_thWrite.IsStoped(0))
                {
                    _thWrite.Start(null);
                }
            }
        }

        /// <summary>
        /// Runs on the writer thread. When the local date has moved past the open file's day,
        /// setting LogFile to empty keeps the base name and opens the new day's file before the
        /// line is written.
        /// </summary>
        public void WriteBufferedLogInternal(StringBuilder FormatedFullLogMessage)
        {
            DateTime nowDay = DateTime.Now.ToLocalTime();
            if ((_lastFileLog != nowDay.Date))
            {
                LogFile = "";
            }
            Trace.WriteLine(FormatedFullLogMessage.ToString());
        }

        /// <summary>
        /// WRITE LOG
        /// </summary>
        public void WriteLine(string Class, string MethodName, string LogMessage)
        {
            WriteLine(Class, MethodName, LogStatus.None, LogMessage);
        }

        /// <summary>
        /// Builds one tab-separated line: the optional FirstField value, the time as HH:mm:ss.fff,
        /// T: with the managed thread id, Class::MethodName, the status tag in brackets, and then
        /// the message. For example, Info from class A, method B, on thread 7 gives 12:00:00.000,
        /// T:7 and A::B[** INFO **] followed by the message, all joined by tabs. Any exception,
        /// such as one from a null MethodName, is swallowed and null is returned, which WriteLine
        /// then skips.
        /// </summary>
        public StringBuilder MakeLogObject(string Class, string MethodName, LogStatus Status, string LogMessage)
        {
            StringBuilder sStringBuilder = null;
            try
            {
                string str = "";
                switch (Status)
                {
                    case LogStatus.Error:
                        str = "** ERROR **";
                        break;
                    case LogStatus.Warning:
                        str = "** WARNING **";
                        break;
                    case LogStatus.Info:
                        str = "** INFO **";
                        break;
                    case LogStatus.Fatal:
                        str = "** FATAL **";
                        break;
                    case LogStatus.Exception:
                        str = "** EXCEPTION **";
                        break;
                }
                var sFirstField = "";
                if (_isCustom) sFirstField = _custom + "\t";
                var strFormated = sFirstField + DateTime.Now.ToLocalTime().ToString("HH:mm:ss.fff")
                        + "\tT:" + (Thread.CurrentThread.ManagedThreadId).ToString("") + "\t"
                        + Class + "::"
                        + MethodName.ToString() + "[" + str + "]\t"
                        + LogMessage;
                sStringBuilder = new StringBuilder(strFormated);
            }
            catch
            {

            }
            return sStringBuilder;
        }

        /// <summary>
        /// WRITE LOG
        /// </summary>
        /// <param name="LogMessage">meesage U-8 string</param>
        public void WriteLine(string Class, string MethodName, LogStatus Status, string LogMessage)
        {
            StringBuilder sStringBuilder = MakeLogObject(Class, MethodName, Status, LogMessage);
            if (null != sStringBuilder)
                WriteBufferedLog(sStringBuilder);
        }
        #endregion

        public string LocalDisk
        {
            get { return m_LocalDisk; }
            set { m_LocalDisk = value; }
        }

        /// <summary>
        /// Resolves the directory before handing Parameters to RegProc. A relative path is placed
        /// under DirectoryDefault, which is the current directory when empty. A drive path also
        /// sets m_LocalDisk. A path that cannot be created or found falls back to DirectoryDefault.
        /// </summary>
        public void InitHostSupport(FileDefParameters Parameters, string DirectoryDefault, RegisterSupport RegProc)
        {
            bool useDefaultDir = true;

            if (DirectoryDefault.Length == 0)
            {
                DirectoryDefault = Directory.GetCurrentDirectory();
            }

            if (null == Parameters.directory) Parameters.directory = "";
            if (Parameters.directory.Length > 0)
            {
                Parameters.directory = Parameters.directory.TrimEnd('\\');
                Parameters.directory = Parameters.directory.TrimStart(' ', '\t');
                // A path counts as absolute when its second character is a colon or it starts with
                // two backslashes. For example, Logs with the default D:\App becomes D:\App\Logs
                // and sets the local disk to D, while a UNC path leaves m_LocalDisk as it was.
                if (Parameters.directory.IndexOf(':') != 1 && Parameters.directory.IndexOf(@"\\") != 0)
                    Parameters.directory = DirectoryDefault + "\\" + Parameters.directory;

                if (Parameters.directory.IndexOf(':') == 1)
                    m_LocalDisk = Parameters.directory.Substring(0, 1);

                try
                {
                    if (Directory.Exists(Parameters.directory) == false)
                        Directory.CreateDirectory(Parameters.directory);
                    // Checked again after CreateDirectory, so any outcome that leaves no directory
                    // lands in the catch and triggers the fallback to the default.
                    if (Directory.Exists(Parameters.directory) == false)
                        throw new DirectoryNotFoundException("Access denied. Path=" + Parameters.directory);
                }
                catch
                {
                    Parameters.directory = "";
                }
                if (Parameters.directory.Length > 0) useDefaultDir = false;
            }

            if (useDefaultDir == true)
            {
                Parameters.directory = DirectoryDefault;
            }

            // Exceptions from RegProc are swallowed, so a failing registration leaves the logger
            // as it was without telling the caller.
            try
            {
                if (null != RegProc)
                {
                    RegProc.Invoke(Parameters);
                }
            }
            catch
            {

            }
        }

        #region Log Clear
        /// <summary>
        /// 매입력마다 오랜된 log를 지우면 성능문제가 발생음.
        /// 별도로 정기적으로 호출해 주어야 한다. 
        /// </summary>
        public void SetDaysLimitationAgo(int logDaysAgo)
        {
            // Any positive count is stored negated for use with AddDays in ClearForOldFiles; for
            // example, 7 becomes -7. Zero disables deletion, and a negative count is kept as
            // given.
            if (logDaysAgo > 0) logDaysAgo *= -1;
            _logDaysAgo = logDaysAgo;
        }

        /// <summary>
        /// Check & Set Log Clear
        /// </summary>
        internal void ClearForOldFiles(bool checkWrite)
        {
            // With checkWrite true, as the writer thread passes it, a file's age comes from its
            // last write time. Otherwise the date is parsed from the file name, which throws if
            // those eight characters are not a valid date.
            if (_logDaysAgo < 0)
            {
                DateTime theday = DateTime.Now;
                // The pattern matches the dated logs, base name + yyyyMMdd + ".log", and not other
                // files that start with the base name.
                string[] files = Directory.GetFiles(_directory, _fileName + "????????.log");
                DateTime fileTime = theday;
                foreach (var onefile in files)
                {
                    if (checkWrite) fileTime = File.GetLastWriteTime(onefile);
                    else
                    {
                        // Strips the directory and base name and then the dot and LogFileExt,
                        // which leaves only the date when LogFileExt is log.
                        string onefileName = onefile.Replace(_directory + _fileName, "");
                        onefileName = onefileName.Replace("." + LogFileExt, "");
                        fileTime = DateTime.ParseExact(onefileName, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                    }
                    // A file is deleted when it is older than now minus the limit: with -7, a file
                    // last written eight days ago is deleted and one written six days ago stays.
                    if (theday.AddDays(_logDaysAgo) > fileTime)
                    {
                        File.Delete(onefile);
                    }
                }
            }
        }
        #endregion

        #region Write Logging Thread
        /// <summary>
        /// Writer thread run by ThreadBase. Each pass pulls queued lines, writes them while logging
        /// is enabled, and then waits about _interval milliseconds before the next pass.
        /// </summary>
        private class ThWrite : ThreadBase
        {
            const int _interval = 10;       //ms
            private long _counter = 0;
            private Logging _parent = null;
            private SynchronizedStorageQueueT<StringBuilder> _buffer = null;
            private List<StringBuilder> _tempMsgs = new List<StringBuilder>();
            /// <summary>
            /// Remembers whether logging was enabled on the last pass, so each change between
            /// enabled and disabled writes exactly one notice.
            /// </summary>
            private bool _prevState = true;

            private ThWrite() { }
            public ThWrite(Logging Parent, SynchronizedStorageQueueT<StringBuilder> Buffer)
            {
                _parent = Parent;
                _buffer = Buffer;
                if (null == _buffer) throw new NullReferenceException("ThWrite Buffer Exception");
            }

            protected override bool Process(object param)
            {
                bool bReturn = true;
                _counter++;
                int retSize = 0;

                try
                {
                    // GetData is given 10/10 = 1 as its second argument. When it returns true, the
                    // lines in _tempMsgs are handled, and their count also feeds the free-space
                    // counter.
                    if (_buffer.GetData(ref _tempMsgs, (_interval/10)))
                    {

                        int iSize = retSize = _tempMsgs.Count;
                        if (_parent.IsLoggerDisable == false)
                        {
                            if (false == this._prevState)
                            {
                                StringBuilder notice = _parent.MakeLogObject("Logging::ThWrite", "Process", LogStatus.Warning, "Enable Logging Again");
                                if (null != notice)
                                    _parent.WriteBufferedLogInternal(notice);
                                this._prevState = !this._prevState;
                            }
                            for (int ndx = 0; ndx < iSize; ndx++)
                            {
                                // Each line has its own catch, so one failing write does not drop
                                // the rest of the batch.
                                try
                                {
                                    _parent.WriteBufferedLogInternal(_tempMsgs[ndx]);
                                }
                                catch (Exception )
                                { }
                            }
                            // An empty batch adds one more wait of _interval, which slows the loop
                            // while it is idle.
                            if (iSize == 0)
                                IsStoped(_interval);
                        }
                        else
                        {
                            // While logging is disabled, the fetched batch is not written, so
                            // those lines do not reach the log. Only the single notice is written,
                            // and it goes out even though logging is off.
                            if (true == this._prevState)
                            {
                                StringBuilder notice = _parent.MakeLogObject("Logging::ThWrite", "Process", LogStatus.Warning, "Not enough Disk Free Space. Disable Logging!");
                                if (null != notice)
                                    _parent.WriteBufferedLogInternal(notice);
                                this._prevState = !this._prevState;
                            }
                        }
                    }
                }
                catch
                {

                }
                // _counter counts passes. Every 1000th pass runs the free-space check with this
                // pass's batch size and then runs old-file deletion.
                if (_counter % 1000 == 0)  // 10초 
                {
                    try
                    {
                        _parent.DoFreeSpaceCalculationCheckAndSet(retSize);
                    }
                    catch
                    {

                    }
                    // This call is outside the try, so its exceptions are caught by Svc in
                    // ThreadBase, which then skips the rest of this pass.
                    _parent.ClearForOldFiles(true);
                }
                // Sleep() 함수를 사용하지 않고 Thread 중지 및 지정 시간 대기
                IsStoped(_interval);
                // Always returns true, so the loop in ThreadBase ends only through Stop.
                return bReturn;
            }

            // Stop ends the loop between passes; one more pass writes the lines queued meanwhile.
            protected override void Epilogue()
            {
                Process(null);
            }
        }
        #endregion

        /// <summary>
        /// Blocks until the writer thread, including its Epilogue pass, has ended; a later
        /// WriteBufferedLog starts a new thread.
        /// </summary>
        public void FlushStop()
        {
            if (null != _thWrite)
                _thWrite.Stop();
        }
    }
}
