/*
 * Base class for the terminal back ends that the facade drives. Subclasses implement the lifecycle
 * and payment operations over a PbxTerm handle held in pbxTerm, and report the last transaction
 * and terminal error through the protected-set properties. Log prefixes each message with the API
 * name, the handle and the calling thread.
 */
using System;

namespace PbxTermDotNet
{
    public abstract class AbstractPbxTermHighlevel
    {
        protected PbxTerm pbxTerm;
        protected readonly String serialNumber;
        protected readonly String cashpointId;
        private readonly String apiName;

        public abstract PbxErrorCode Init();
        public abstract PbxErrorCode Open();
        public abstract PbxErrorCode Free();
        public abstract PbxErrorCode DailyCloseing();
        public abstract PbxErrorCode Close();
        public abstract PbxErrorCode Diagnose(bool local);
        public abstract PbxErrorCode Payment(UInt32 cents, String transactionNumber, int timeout);
        public abstract void CancelPayment();

        protected AbstractPbxTermHighlevel(String serialNumber, String cashpointId, string apiName)
        {
            this.serialNumber = serialNumber;
            this.cashpointId = cashpointId;
            this.apiName = apiName;
            LastTerminalErrorNumber = 0;
            LastTransactionId = "";
        }

        public String LastTransactionId { get; protected set; }
        public int LastTerminalErrorNumber { get; protected set; }

        /// <summary>
        /// Returns at once when no logger is set. With no args the message is written unformatted,
        /// so literal braces pass through unchanged. Output looks like
        /// "Api=hl-c,Handle=0x1F40,ThreadId=7; Open()", with "Handle=0x0" when pbxTerm is null.
        /// </summary>
        protected void Log(String message, params object[] args)
        {
            if (PbxLog.WriteLog == null)
            {
                return;
            }
            String newFormat = message;
            if (args.Length > 0)
            {
                newFormat = String.Format(message, args);
            }
            var threadInfo = String.Format("Api={0},Handle=0x{1},ThreadId={2}; ", apiName,
                (pbxTerm != null ? pbxTerm.Pointer.ToString("X") : "0"),
                System.Threading.Thread.CurrentThread.ManagedThreadId);
            PbxLog.WriteLog(threadInfo + newFormat);
        }

        /// <summary>
        /// True only while a handle object exists and its pointer has not been zeroed by Close or
        /// by a failed transfer.
        /// </summary>
        protected bool IsPbxTermAvailable { get { return pbxTerm != null && !pbxTerm.PointerIsZero; } }
    }
}
