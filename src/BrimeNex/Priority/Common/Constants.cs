/*
 * Gathers fixed string names into one class so callers share a single literal instead of repeating
 * it; most members are const, and two are static fields.
 */
namespace RALRIZA.BrimeNex.Priority.Common
{
    public class Constants
    {
        public const string SQL_SERVER_CONNECTION = "SqlServerConnection";
        public const string SQL_SERVER_CONNECTION_TIME_OUT = "SqlServerConnectionTimeOut";
        public const string TEST_PORT = "TestPort";
        public const string IGNORE_CONTROL_DATE = "IgnoreControlDate";
        public const string IS_INTERNAL_CHECK = "InternalCheck";
        public const string DEBUG_CURRENT_DATE_TIME = "DebugCurrentDateTime";
        public const string IS_DEBUG_CURRENT_DATE_TIME = "IsDebugCurrentDateTime";
        public const string IS_DEBUG_ONE_TIME = "IsDebugOneTime";
        public const string DEBUG_CHECK_CLIENTS = "DebugCheckClients";
        public const string SERVICE_OPERATION_USER = "ServiceOperationUser";

        public const string IS_DB_READ_ONLY = "IsDbReadOnly";
        public const string SYNCHRON_SEND_MAIL = "SynchronSendMail"; 
        public const string DISABLE_REGULAR_SEND_MAIL = "DisableRegularSendMail";
        public const string FORCE_SEND_MAIL_TO = "ForceSendMainTo";
        public const string FORCE_SEND_MAIL_CC = "ForceSendMainCC";
        public const string WriteEventLog_APP_SETTING_NAME = "WriteEventLog";
        public const string CsEventLog_APP_SETTING_NAME = "CsEventLog";
        /// <summary>
        /// All other members are const or static, so an instance created through this empty public
        /// constructor carries no state.
        /// </summary>
        public Constants()
        {
        }
        
        /// <summary>
        /// This is a static field, not a const, so it can be reassigned at run time and readers see
        /// the current value instead of a copy inlined at compile time. The same holds for the next
        /// field.
        /// </summary>
        public static string HAZ_TRANSACTION = "HazTransaction";
        public static string HAZ_NO_ORACLE_DATA = "NoOracleInput";
    }

}
