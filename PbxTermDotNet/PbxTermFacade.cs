/*
 * Single entry point that lazily builds one back end and routes calls to it under one lock. The
 * back end is PbxTermHighlevelDotNet or PbxTermHighlevelC, chosen by the constructor flag. Init
 * must run first to create and open the terminal. Payment, DailyCloseing and Diagnose go through
 * RunOrReinit, which on a USB error frees, reinitialises and retries the call once. Only
 * CancelPayment can skip the lock, so that it can reach a payment in progress.
 */
using System;

namespace PbxTermDotNet
{
    public class PbxTermFacade
    {
        private readonly bool useHighLevelCApi;
        private AbstractPbxTermHighlevel pbx;
        public String SerialNumber { get; set; }
        public String CashpointId { get; set; }
        public int LastTerminalErrorNumber { get { return PbxInstance().LastTerminalErrorNumber; } }
        public String LastTransactionId { get { return PbxInstance().LastTransactionId; } }
        readonly object monitor = new object();

        public PbxTermFacade() : this(false) { }

        public PbxTermFacade(bool useHighLevelCApi)
        {
            this.useHighLevelCApi = useHighLevelCApi;
        }

        /// <summary>
        /// The back end is built only once, so SerialNumber and CashpointId values set afterwards
        /// are not picked up. With no serial number, the first enumerated device is used if there
        /// is one.
        /// </summary>
        private AbstractPbxTermHighlevel PbxInstance()
        {
            if (pbx != null)
            {
                return pbx;
            }
            //handle default for serial number not set    
            if (pbx == null && String.IsNullOrEmpty(SerialNumber) && PbxTerm.Enumerate().Count > 0) {
                SerialNumber = PbxTerm.Enumerate()[0];
            }
            pbx = !useHighLevelCApi ? (AbstractPbxTermHighlevel) new PbxTermHighlevelDotNet(SerialNumber, CashpointId) : new PbxTermHighlevelC(SerialNumber, CashpointId);
            return pbx;
        }

        public PbxErrorCode Init()
        {
            lock (monitor)
            {
                pbx = PbxInstance();
                return InitAndOpen();
            }
        }
        public PbxErrorCode Payment(int amount, String transactionNumber, int timeout)
        {
            lock (monitor)
            {
                return RunOrReinit(() => PbxInstance().Payment((UInt32)amount, transactionNumber, timeout));
            }
        }
        public void DailyCloseing() {
            lock (monitor) {
                RunOrReinit(PbxInstance().DailyCloseing);
            }
        }

        /// <summary>
        /// A running Payment holds monitor, so taking the lock here would wait until the payment
        /// ended. Reading pbx directly lets the cancel flag be set while the payment runs.
        /// </summary>
        public void CancelPayment()
        {
            var instance = pbx;
            if (instance != null)
            {
                instance.CancelPayment();
                return;
            }
            lock (monitor)
            {
                PbxInstance().CancelPayment();
            }
        }
        public PbxErrorCode Diagnose(bool local)
        {
            lock (monitor)
            {
                return RunOrReinit(() => PbxInstance().Diagnose(local));
            }
        }

        /// <summary>
        /// The operation is retried once, only when it returned PBX_ERRNO_LIBUSB_ERROR and
        /// reopening succeeded. Otherwise the reopen error or the first result is returned.
        /// </summary>
        private PbxErrorCode RunOrReinit(Func<PbxErrorCode> func)
        {
            var result = func();
            if (result == PbxErrorCode.PBX_ERRNO_LIBUSB_ERROR)
            {
                PbxInstance().Free();
                result = InitAndOpen();
                if (result == PbxErrorCode.PBX_SUCCESS)
                {
                    return func();
                }
                return result;
            }
            return result;
        }

        /// <summary>
        /// Init is tried up to 11 times (retryCounter 0 through 10). When the terminal reports a
        /// wrong status, that attempt adds an extra Close and Init. Open runs after the loop even
        /// if every Init failed.
        /// </summary>
        private PbxErrorCode InitAndOpen()
        {
            int retryCounter = 0;
            while (retryCounter <= 10)
            {
                retryCounter++;
                var result = PbxInstance().Init();
                if (result == PbxErrorCode.PBX_ERRNO_WRONG_STATUS)
                {
                    PbxInstance().Close();
                    result = PbxInstance().Init();
                }
                if (result == PbxErrorCode.PBX_SUCCESS)
                {
                    break;
                }
            }
            var returnCode = PbxInstance().Open();
            return returnCode;
        }

        public void Close()
        {
            lock (monitor)
            {
                PbxInstance().Close();
                PbxInstance().Free();
            }
        }
    }
}
