/*
 * Shared constants: waiting-time defaults, a loopback host and port, a log file name, and the
 * configuration property and subproperty names for logging, terminal sequence-id options and the
 * sequence id. The units of the timing values are not stated here.
 */
namespace completeConnect.Internal.Common
{
    public class CommonConstants
    {
        public const int MAX_WAITING_TIME_DEFAULT = 30;
        public const int TIME_STEP = 500;

        public const string HOST_NAME = "127.0.0.1";
        public const int HOST_PORT = 20007;

        public const int MAX_WAITING_ECR_CONFIRMATION_TIME = 5;

        public const string LOG_FILE_NAME = "mKasseLog.txt";

        public const string CONFPROP_LOGGING_2FILE = "Logging2File";
        public const string CONFSUBPROP_LOGGING_ERR = "Error";
        public const string CONFSUBPROP_LOGGING_WARN = "Warning";
        public const string CONFSUBPROP_LOGGING_INFO = "Info";
        public const string CONFSUBPROP_LOGGING_DEBG = "Debug";

        public const string CONFPROP_TERMINAL = "Terminal";
        public const string CONFSUBPROP_USE_SEQUENCEID = "UseSequenceId";
        public const string CONFSUBPROP_STRICT_SEQUENCEID = "UseSequenceIdStrict";

        public const string CONFPROP_SEQUENCE_ID = "SequId";
    }
}
