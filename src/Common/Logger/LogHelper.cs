/*
 * Formats log lines for one owning class and passes them to the shared Logging singleton's buffer.
 * Every TraceLine and PrintLine overload ends in the seven-argument PrintLine that takes a
 * TitleDataObject. Before that, TraceLine drops messages whose level is above the level read from
 * Logging when the helper was constructed. Each line holds the time, thread id, class name,
 * method, client IP (plus user and session when enabled), a status tag, the trace family id, an
 * optional socket error and the message. A title passed to a single call overrides the instance
 * title for that line only.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Threading;

namespace RALRIZA.Common.Logger
{
    [Serializable()]
    public class LogHelper
    {
        #region Constructor

        /// <summary>
        /// This is only the StringBuilder's starting capacity; longer lines still grow the buffer.
        /// </summary>
        private const int cCapacity = 1000;
        private string _coClassName;
        private TraceLevel _traceLevel;
        private bool m_CreateDestroyPrintFlag;
        private TitleDataObject _title;

        public void SetClassDerivedInt(object Class)
        {
            // When the argument is itself a string, it is used directly as the class name;
            // otherwise the runtime type's name is used.
            _coClassName = Class.GetType().Name.ToLower() == "string" ? (string)Class : Class.GetType().Name;
        }
        public static void SetClassDerived(object Class)
        {
            try
            {   // must inplements the interface
                // The cast throws InvalidCastException for objects that do not implement
                // ILogInstance, and the catch rethrows it unchanged. The first call attaches a new
                // helper; later calls only rename the existing one.
                Common.Logger.ILogInstance log = (Common.Logger.ILogInstance)Class;
                if (null == log.logHelper) log.logHelper = new LogHelper(Class);
                else log.logHelper.SetClassDerivedInt(Class);
            }
            catch { throw; }
        }

        #endregion Constructor

        #region User And Session Properties
        /// <summary>
        /// The title given to the constructor or to SetTitleObject.
        /// </summary>
        public TitleDataObject titleObject { get { return _title; } }

        public string CoUserID
        {
            get
            {
                // These members delegate to _title, which the constructor always sets, so they
                // never see a null title.
                return _title.CoUserID;
            }
        }
        public void SetUserID(string User)
        {
            _title.SetUserID(User);
        }
        public string CoSessionID
        {
            get
            {
                return _title.CoSessionID;
            }
        }
        public void SetSessionID(long id)
        {
            _title.SetSessionID(id);
        }
        public string CoIPAddress
        {
            get
            {
                return _title.CoIPAddress;
            }
            set { _title.CoIPAddress = value; }
        }
        #endregion User And Session

        public void SetTitleObject(TitleDataObject obj)
        {
            // A null argument is ignored, so the previous title is kept.
            if (!(null == obj))
                _title = obj;
        }

        public LogHelper(object Class)
            : this(Class, "", false)
        { }

        public LogHelper(object Class, string UserID)
            : this(Class, UserID, false)
        { }

        public LogHelper(object Class, string UserID, bool CreateDestroyPrintFlag)
            : this(null, Class, UserID, CreateDestroyPrintFlag)
        { }
        bool _isUserAndSession = false;

        public LogHelper(TitleDataObject Title, object Class, string UserID
            , bool CreateDestroyPrintFlag)
        {
            _title = Title;
            if (null == _title)
                _title = new TitleDataObject(UserID, "", "");

            SetClassDerivedInt(Class);
            m_CreateDestroyPrintFlag = CreateDestroyPrintFlag;

            // TraceLevel is an enum value copied once here, so this helper keeps the level it saw
            // at construction.
            _traceLevel = SingletonT<Logging>.Instance.traceLevel;
        }


        public void TraceLine(TraceLevel TraceLevel, string MethodName
            , string LogMessage)
        {
            TraceLine(TraceLevel, MethodName, ""
                , (SocketErrorSupport)null, LogMessage);
        }


        public void TraceLine(TitleDataObject Title, TraceLevel TraceLevel, string MethodName
            , string LogMessage)
        {
            TraceLine(Title, TraceLevel, MethodName, ""
                , (SocketErrorSupport)null, LogMessage);
        }


        public void TraceLine(TraceLevel TraceLevel, string MethodName, string TraceFamilyID
            , string LogMessage)
        {
            TraceLine(TraceLevel, MethodName, TraceFamilyID
                , (SocketErrorSupport)null, LogMessage);
        }


        public void TraceLine(TitleDataObject Title, TraceLevel TraceLevel, string MethodName, string TraceFamilyID
            , string LogMessage)
        {
            TraceLine(Title, TraceLevel, MethodName, TraceFamilyID
                , (SocketErrorSupport)null, LogMessage);
        }


        public void TraceLine(TraceLevel TraceLevel, string MethodName, SocketErrorSupport SocketErrorObject
            , string LogMessage)
        {
            TraceLine(TraceLevel, MethodName, ""
                , SocketErrorObject, LogMessage);
        }


        public void TraceLine(TitleDataObject Title, TraceLevel TraceLevel, string MethodName, SocketErrorSupport SocketErrorObject
            , string LogMessage)
        {
            TraceLine(Title, TraceLevel, MethodName, ""
                , SocketErrorObject, LogMessage);
        }


        public void TraceLine(TraceLevel TraceLevel, string MethodName, string TraceFamilyID, SocketErrorSupport SocketErrorObject
            , string LogMessage)
        {
            // A message passes only when its level is numerically at or below the configured one;
            // for example, with the configured level at 2, a level 3 message is dropped.
            if (TraceLevel > _traceLevel)
                return;

            PrintLine(MethodName, Common.Logger.Logging.LogStatus.Trace
                , TraceLevel, SocketErrorObject, LogMessage, TraceFamilyID);
        }


        public void TraceLine(TitleDataObject Title, TraceLevel TraceLevel, string MethodName, string TraceFamilyID, SocketErrorSupport SocketErrorObject
            , string LogMessage)
        {
            if (TraceLevel > _traceLevel)
                return;

            PrintLine(Title, MethodName, Common.Logger.Logging.LogStatus.Trace
                , TraceLevel, SocketErrorObject, LogMessage, TraceFamilyID);
        }



        /// <summary>
        /// PrintLine overloads apply no level filter; those without a level argument pass
        /// TraceLevel.Absolute, which only shows up in the text of Trace lines.
        /// </summary>
        public void PrintLine(string MethodName
            , string LogMessage)
        {
            PrintLine((TitleDataObject)null, MethodName, Common.Logger.Logging.LogStatus.None
                , TraceLevel.Absolute, (SocketErrorSupport)null, LogMessage, "");
        }

        public void PrintLine(TitleDataObject InfoTitle, string MethodName
            , string LogMessage)
        {
            PrintLine(InfoTitle, MethodName, Common.Logger.Logging.LogStatus.None
                , TraceLevel.Absolute, (SocketErrorSupport)null, LogMessage, "");
        }


        public void PrintLine(string MethodName, Common.Logger.Logging.LogStatus Status
            , string LogMessage)
        {
            PrintLine((TitleDataObject)null, MethodName, Status
                , TraceLevel.Absolute, (SocketErrorSupport)null, LogMessage, "");
        }

        public void PrintLine(TitleDataObject InfoTitle, string MethodName, Common.Logger.Logging.LogStatus Status
            , string LogMessage)
        {
            PrintLine(InfoTitle, MethodName, Status
                , TraceLevel.Absolute, (SocketErrorSupport)null, LogMessage, "");
        }



        public void PrintLine(string MethodName, Common.Logger.Logging.LogStatus Status, TraceLevel TraceLevel, string TraceFamilyID
            , string LogMessage)
        {
            PrintLine((TitleDataObject)null, MethodName, Status
                , TraceLevel, (SocketErrorSupport)null, LogMessage, TraceFamilyID);
        }

        public void PrintLine(TitleDataObject InfoTitle, string MethodName, Common.Logger.Logging.LogStatus Status, TraceLevel TraceLevel, string TraceFamilyID
            , string LogMessage)
        {
            PrintLine(InfoTitle, MethodName, Status
                , TraceLevel, (SocketErrorSupport)null, LogMessage, TraceFamilyID);
        }



        public void PrintLine(string MethodName, Common.Logger.Logging.LogStatus Status, SocketErrorSupport SocketErrorObject
            , string LogMessage)
        {
            PrintLine((TitleDataObject)null, MethodName, Status
                , TraceLevel.Absolute, SocketErrorObject, LogMessage, "");
        }

        public void PrintLine(TitleDataObject InfoTitle, string MethodName, Common.Logger.Logging.LogStatus Status, SocketErrorSupport SocketErrorObject
            , string LogMessage)
        {
            PrintLine(InfoTitle, MethodName, Status
                , TraceLevel.Absolute, SocketErrorObject, LogMessage, "");
        }


        public void PrintLine(string MethodName, Common.Logger.Logging.LogStatus Status, TraceLevel TraceLevel, SocketErrorSupport SocketErrorObject
            , string LogMessage, string TraceFamilyID)
        {
            PrintLine((TitleDataObject)null, MethodName, Status, TraceLevel
                , SocketErrorObject, LogMessage, TraceFamilyID);
        }


        public void PrintLine(TitleDataObject InfoTitle, string MethodName, Common.Logger.Logging.LogStatus Status, TraceLevel TraceLevel, SocketErrorSupport SocketErrorObject
            , string LogMessage, string TraceFamilyID)
        {


            TitleDataObject title = _title;

            if (!(null == InfoTitle))
                title = InfoTitle;

            string state = "";
            string traceID = "";
            string socketError = "";

            // Statuses not listed here, such as None, leave the state empty, so the tag prints as
            // "[]".
            switch (Status)
            {
                case Common.Logger.Logging.LogStatus.Trace:
                    // A null family id prints as "TRID()" instead of throwing.
                    if (null == TraceFamilyID)
                        TraceFamilyID = "";
                    // A non-negative level is printed by its enum name inside the tag, while a
                    // negative one gives a plain "** TRACE **".
                    state = (int)TraceLevel >= 0 ? string.Format("** TRACE({0}) **", TraceLevel) : "** TRACE **";

                    traceID = "TRID(" + TraceFamilyID + ")";
                    break;
                case Common.Logger.Logging.LogStatus.Error:
                    state = "** ERROR **";

                    break;
                case Common.Logger.Logging.LogStatus.Warning:
                    state = "** WARNING **";
                    break;
                case Common.Logger.Logging.LogStatus.Info:
                    state = "** INFO **";
                    break;
                case Common.Logger.Logging.LogStatus.Fatal:
                    state = "** FATAL **";
                    break;
                case Common.Logger.Logging.LogStatus.Exception:
                    state = "** EXEPTION **";
                    break;
            }


            if (!(null == SocketErrorObject))
            {

                // Prints the SocketError name and the numeric code, as in "SOCK(name,code)".
                socketError = "SOCK(" + SocketErrorObject.socketError.ToString() + "," + SocketErrorObject.socketErrorCode.ToString() + ")";

            }

            StringBuilder strLine = new StringBuilder(cCapacity);

            // The thread id is padded to five digits; for example, thread 42 prints as "00042".
            // Fields are separated by tabs.
            strLine.AppendFormat("{0}\tTH({1})\t{2}::{3}", DateTime.Now.ToLocalTime().ToString("HH:mm:ss.fff"), Thread.CurrentThread.ManagedThreadId.ToString("00000")
                , _coClassName, MethodName);

            // _isUserAndSession starts false, and in that case only the IP column is written.
            if (_isUserAndSession)
            {
                strLine.AppendFormat("\t[USR({0})]\t[{1}]\t[SES({2})]", title.CoUserID, title.CoIPAddress, title.CoSessionID);
            }
            else
            {
                strLine.AppendFormat("\t[{0}]", title.CoIPAddress);
            }


            // Empty fields still emit their tabs, so columns stay aligned; for example,
            // PrintLine("Run","hi") ends in "\t[]\t\t\thi".
            strLine.AppendFormat("\t[{0}]\t{1}\t{2}\t{3}", state, traceID, socketError, LogMessage);

            SingletonT<Logging>.Instance.WriteBufferedLog(strLine);

        }
        public void StopLogger()
        {
            // Acts on the shared Logging instance, not just on this helper.
            SingletonT<Logging>.Instance.FlushStop();
        }
        #region Support Class

        /// <summary>
        /// Pairs a SocketError value with a numeric error code; both are set only through the
        /// constructor.
        /// </summary>
        public class SocketErrorSupport
        {
            public System.Net.Sockets.SocketError socketError { get; private set; }
            public int socketErrorCode { get; private set; }
            private SocketErrorSupport() { }

            public SocketErrorSupport(System.Net.Sockets.SocketError se, int Code)
            {
                socketErrorCode = Code;
                socketError = se;
            }
        }
        /// <summary>Holds user and session information </summary>
        [Serializable()]
        public class TitleDataObject
        {


            public string CoUserID { get; private set; }
            public void SetUserID(string User)
            {
                CoUserID = User;

            }
            public string CoSessionID { get; private set; }
            public void SetSessionID(long id)
            {
                // Pads the id to at least six digits, so 42 becomes "000042". The long-taking
                // constructor uses a plain ToString instead, which gives "42".
                CoSessionID = id.ToString("000000");

            }
            public string CoIPAddress { get; set; }

            private TitleDataObject()
            { CoIPAddress = CoSessionID = CoUserID = ""; }

            public TitleDataObject(string UserID, long SessionID, string IPAddress)
                : this(UserID, SessionID.ToString(), IPAddress)
            { }
            public TitleDataObject(string UserID, string SessionID, string IPAddress)
                : this()
            {
                CoUserID = UserID;
                CoSessionID = SessionID;
                CoIPAddress = IPAddress;
            }
        }
        #endregion Support Class

    }
}
