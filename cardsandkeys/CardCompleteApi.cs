/*
 * Drives card payments, credits, refunds, end-of-day clearing and receipt reprints on a terminal
 * through the completeConnect client library, which is reached on localhost at ApiPort and talks
 * to the terminal at TerminalIp and TerminalPort. Each operation builds the client on demand with
 * CreateConnection, clears the stored receipt state, sends one TransactionData through
 * DoTransaction and copies receipts, card type and signature flag from the result into fields that
 * the read-only properties expose. Payments and credits report their outcome by raising
 * PaymentFinished, while day close and reprint return or throw; terminal status messages are
 * forwarded through Display. A shared started flag with a start time keeps a second payment,
 * credit or day close from beginning within MAX_WAIT_SECONDS of the first, and some failure codes
 * trigger a day close or a rebuild of the client. When LogPath is set, every step is appended to a
 * daily log file and receipts are saved as text files beside it.
 */
using cardsandkeys.classes;
using completeConnect.Common;
using completeConnect.Kassensystem.Windows;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace cardsandkeys
{
    class CardCompleteApi
    {
        #region Declares

        /// <summary>
        /// Seconds after which a started transaction no longer blocks a new one; with a start at
        /// 10:00:00, a call at 10:04:59 is refused and one at 10:05:01 proceeds even if the flag
        /// was never reset.
        /// </summary>
        public const int MAX_WAIT_SECONDS = 300;

        public delegate void DisplayEventHandler(object sender, DisplayEventArgs e);
        /// <summary>
        /// Raised from the terminal's status callback and, like PaymentFinished, invoked without a
        /// null check, so handlers must be attached before the first transaction.
        /// </summary>
        public event DisplayEventHandler Display;
        public delegate void PaymentFinishedEventHandler(object sender, PaymentFinishedEventArgs e);
        public event PaymentFinishedEventHandler PaymentFinished;

        private string m_displayText;
        private string m_endOfDayText;
        private bool m_signatureRequired;
        private string m_logPath = string.Empty;
        private string m_posId = "1";
        private UInt16 m_cashRegisterNumber = 1;
        private string m_customerReceipt = string.Empty;
        private string m_merchantReceipt = string.Empty;
        private string m_cardType = string.Empty;
        private string m_cardDescription = string.Empty;
        private string m_cardText = string.Empty;
        private UInt16 m_language = 1;

        private long m_currentInvoiceNr;
        private long m_lastRefInvoiceNr;

        private string m_transactionId;
        private int m_amountPayed;
        private int m_amountFailed;
        private long m_InvoiceNrFailed;

        private string m_terminalip = "127.0.0.1";
        private string m_terminalid = string.Empty;
        private int m_terminalport = 20007;
        private int m_apiport = 2345;

        /// <summary>
        /// Set when a payment, credit or day close begins and cleared when it ends; together with
        /// m_transactionStartTime it forms the busy guard.
        /// </summary>
        private bool m_transactionStarted = false;
        private DateTime m_transactionStartTime = DateTime.MinValue;

        /// <summary>
        /// Client created on demand by CreateConnection; setting it to null forces a fresh client,
        /// built from the current port and address settings, on the next call.
        /// </summary>
        private completeConnectApi completeConnectApi;
        private ConnectionData connectionData;
        /// <summary>
        /// Result of the last DoTransaction; ClearReceipts resets it to null, so properties reading
        /// it see null between the clear and the next result.
        /// </summary>
        private TransactionResult m_lastransactionResult;

        private PrintType m_ecrPrintType = PrintType.BothMerchantAndConsumer;

        #endregion

        #region Properties

        public string TerminalIp { get => m_terminalip; set => m_terminalip = value; }
        public int TerminalPort { get => m_terminalport; set => m_terminalport = value; }
        public int ApiPort { get => m_apiport; set => m_apiport = value; }
        public string PosId { get => m_posId; set => m_posId = value; }

        public string LogPath
        {
            get { return m_logPath; }
            // An empty value turns off logging and receipt backups; otherwise the folder is
            // created if needed and a trailing backslash is added, so C:\logs becomes C:\logs\ and
            // file names can be appended directly.
            set
            {
                m_logPath = value;
                if (value == string.Empty)
                {
                    return;
                }
                if (!Directory.Exists(m_logPath))
                {
                    Directory.CreateDirectory(m_logPath);
                }
                if (!m_logPath.EndsWith("\\"))
                {
                    m_logPath = m_logPath + "\\";
                }
            }
        }

        public string LastDisplayText
        {
            get { return m_displayText; }
        }

        public bool Signature
        {
            get { return m_signatureRequired; }
        }

        /// <summary>
        /// Name of the last result code, or null before any result or after ClearReceipts.
        /// </summary>
        public string LastTransactionResult
        {
            get
            {
                if (m_lastransactionResult == null)
                {
                    return null;
                }
                else
                {
                    return m_lastransactionResult.ResultCode.ToString();
                }
            }
        }

        /// <summary>
        /// Requires a stored result: before the first transaction, and after ClearReceipts, the
        /// field is null.
        /// </summary>
        public bool LastTransactionSucceeded
        {
            get
            {
                return m_lastransactionResult.ResultCode == TransactionResultCode.Success;
            }
        }

        public int AmountPayed
        {
            get { return m_amountPayed; }
        }

        public string CustomerReceipt
        {
            get { return m_customerReceipt; }
        }

        public string MerchantReceipt
        {
            get { return m_merchantReceipt; }
        }

        public string CardType
        {
            get { return m_cardType; }
        }

        public string CardDescription
        {
            get { return m_cardDescription; }
        }

        public string CardText
        {
            get { return m_cardText; }
        }

        public string TransactionId
        {
            get { return m_transactionId; }
        }

        public string EndOfDayText
        {
            get { return m_endOfDayText; }
        }

        #endregion

        #region public members

        /// <summary>
        /// Builds the client and terminal connection data; changing TerminalIp, TerminalPort or
        /// ApiPort afterwards has no effect until the client is dropped by Close() or a failure
        /// reset.
        /// </summary>
        public void Init()
        {
            CreateConnection();
        }

        /// <summary>
        /// An int-to-enum cast does not check the value, so any integer passed is stored and sent
        /// with later transactions as is.
        /// </summary>
        public void SetEcrPrintType(int printType)
        {
            try
            {
                m_ecrPrintType = (PrintType)printType;
            }
            catch
            {
                m_ecrPrintType = PrintType.BothMerchantAndConsumer;
            }
        }

        /// <summary>
        /// Amount is in cents and InvoiceNumber is sent as the merchant reference. The outcome is
        /// not returned: it arrives through PaymentFinished, with receipts and transaction id on
        /// success and an error text on failure.
        /// </summary>
        public async Task SendPaymentAsync(int Amount, long InvoiceNumber)
        {
            // Busy guard: throws only while a transaction started less than MAX_WAIT_SECONDS ago
            // is still flagged; an older flag is ignored.
            if (m_transactionStarted && m_transactionStartTime.AddSeconds(MAX_WAIT_SECONDS) > DateTime.Now)
            {
                WriteLog("Payment Error;transaction running");

                throw new Exception("transaction running");
            }

            WriteLog("RequestPayment;;" + Amount.ToString() + ";" + InvoiceNumber.ToString());

            CreateConnection();

            ClearReceipts();

            m_currentInvoiceNr = InvoiceNumber;
            m_lastRefInvoiceNr = InvoiceNumber;

            m_transactionStarted = true;
            m_transactionStartTime = DateTime.Now;

            TransactionData transactionData = new TransactionData();
            transactionData.PrintType = m_ecrPrintType;
            transactionData.Type = TransactionType.Transaction;
            // Cents to currency units: 1250 becomes 12.50.
            transactionData.Amount = (decimal)Amount / 100;
            transactionData.MerchantReferenceId = InvoiceNumber.ToString();
            transactionData.TerminalConnectionData = connectionData;

            try
            {
                m_lastransactionResult = await completeConnectApi.DoTransaction(transactionData);
            }
            catch (Exception ex)
            {
                // If DoTransaction throws, the terminal transaction is aborted and a failed result
                // is still reported through PaymentFinished. The flag is cleared only after the
                // event, so a new payment started from inside the handler would be refused.
                completeConnectApi.AbortTransaction();
                WriteLog("Payment Aborted;" + ex.Message + ";" + Amount.ToString() + ";" + InvoiceNumber.ToString());
                CardPaymentResult errorresult = new CardPaymentResult(m_currentInvoiceNr, Amount, m_currentInvoiceNr.ToString(), m_currentInvoiceNr.ToString(), null, null, null, "Payment Aborted;" + ex.Message, false, false);
                PaymentFinished(this, new PaymentFinishedEventArgs(errorresult));
                m_transactionStarted = false;
                return;
            }

            // Cleared before the events below are raised, so a handler may start the next
            // transaction.
            m_transactionStarted = false;

            if (m_lastransactionResult.ResultCode == TransactionResultCode.Success)
            {
                m_amountPayed = Amount;
                m_customerReceipt = m_lastransactionResult.CustomerReceipt;
                m_merchantReceipt = m_lastransactionResult.MerchantReceipt;
                m_transactionId = m_lastransactionResult.ReceiptNumber.ToString();

                // Only the first card type entry is kept; a null or empty list leaves m_cardType
                // empty from ClearReceipts.
                if (m_lastransactionResult.CardData != null)
                {
                    if (m_lastransactionResult.CardData.CardType != null && m_lastransactionResult.CardData.CardType.Count > 0)
                    {
                        m_cardType = m_lastransactionResult.CardData.CardType[0];
                    }
                }

                // A signature is needed if either the customer or the merchant flag is present and
                // true; a missing flag counts as false.
                m_signatureRequired = (m_lastransactionResult.CustomerSignatureRequired.HasValue && m_lastransactionResult.CustomerSignatureRequired.Value) || (m_lastransactionResult.MerchantSignatureRequired.HasValue && m_lastransactionResult.MerchantSignatureRequired.Value);

                WriteLog("Payment OK;" + m_lastransactionResult.ReceiptNumber.ToString() + ";" + m_lastransactionResult.Amount.ToString() + ";" + InvoiceNumber.ToString());

                // Backup names carry a timestamp to the second plus the invoice number, so two
                // backups of the same kind for one invoice within a second overwrite each other.
                BackupTicket("merchant_receipt_" + DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + m_currentInvoiceNr.ToString("0") + ".txt", m_merchantReceipt);
                BackupTicket("customer_receipt_" + DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + m_currentInvoiceNr.ToString("0") + ".txt", m_customerReceipt);

                m_amountFailed = 0;
                m_InvoiceNrFailed = 0;

                CardPaymentResult result = new CardPaymentResult(m_currentInvoiceNr, Amount, m_currentInvoiceNr.ToString(), m_currentInvoiceNr.ToString(), m_transactionId, m_merchantReceipt, m_customerReceipt, "OK", true, m_signatureRequired);
                PaymentFinished(this, new PaymentFinishedEventArgs(result));
            }
            else
            {
                WriteLog("Payment Failed;" + m_lastransactionResult.Message + ";" + Amount.ToString() + ";" + InvoiceNumber.ToString());

                m_amountFailed = Amount;
                m_InvoiceNrFailed = InvoiceNumber;


                // The terminal asks for clearing first, so a day close is run right away.
                // DayCloseAsync clears and replaces m_lastransactionResult, so the declined result
                // is saved and restored to keep its message for the failure report. If the day
                // close throws, that exception leaves this method and PaymentFinished is not
                // raised.
                if (m_lastransactionResult.ResultCode == TransactionResultCode.DeclinedClearingNeeded)
                {
                    WriteLog("Declined_clearingNeeded;" + m_lastransactionResult.Message + ";" + Amount.ToString() + ";" + InvoiceNumber.ToString());
                    TransactionResult declinedResult = m_lastransactionResult;

                    await DayCloseAsync();
                    m_lastransactionResult = declinedResult;
                }
                else if (m_lastransactionResult.ResultCode == TransactionResultCode.TimeoutTransaction || m_lastransactionResult.ResultCode == TransactionResultCode.SystemError || m_lastransactionResult.ResultCode == TransactionResultCode.Abort || m_lastransactionResult.ResultCode == TransactionResultCode.MoneyIsMissing)
                {
                    // For timeouts, system errors, aborts and missing money, Close shuts the
                    // terminal link without dropping the client, which is then discarded here and
                    // rebuilt, so the next transaction starts on a new connection.
                    Close(false);
                    completeConnectApi = null;
                    CreateConnection();
                }

                // The failure text puts the terminal's message on a line after a fixed German
                // sentence.
                CardPaymentResult failedResult = new CardPaymentResult(m_currentInvoiceNr, Amount, m_currentInvoiceNr.ToString(), m_currentInvoiceNr.ToString(), null, null, null, "Die Zahlung konnte nicht duchgeführt werden\n" + m_lastransactionResult.Message, false, false);
                PaymentFinished(this, new PaymentFinishedEventArgs(failedResult));
            }
        }

        /// <summary>
        /// Same flow as SendPaymentAsync, but for money paid back. A ReferencingInvoiceNumber above
        /// 0 makes it a refund of that receipt number, and 0 or less makes it a plain credit.
        /// Success does not set AmountPayed, which stays 0 from ClearReceipts.
        /// </summary>
        public async Task SendCreditAsync(int Amount, long InvoiceNumber, DateTime OriginalDate, int ReferencingInvoiceNumber = 0)
        {
            if (m_transactionStarted && m_transactionStartTime.AddSeconds(MAX_WAIT_SECONDS) > DateTime.Now)
            {
                WriteLog("Credit Error;transaction running");

                throw new Exception("transaction running");
            }

            WriteLog("RequestCredit;;" + Amount.ToString() + ";" + InvoiceNumber.ToString());

            CreateConnection();

            ClearReceipts();

            m_transactionStarted = true;
            m_transactionStartTime = DateTime.Now;

            m_currentInvoiceNr = InvoiceNumber;
            m_lastRefInvoiceNr = InvoiceNumber;

            TransactionData transactionData = new TransactionData();
            transactionData.PrintType = m_ecrPrintType;
            transactionData.Amount = (decimal)Amount / 100;
            transactionData.MerchantReferenceId = InvoiceNumber.ToString();

            // Example: ReferencingInvoiceNumber 57 sends a Refund with ReceiptNumber 57; the
            // default 0 sends a Credit.
            if (ReferencingInvoiceNumber > 0)
            {
                transactionData.ReceiptNumber = ReferencingInvoiceNumber;
                transactionData.Type = TransactionType.Refund;
            }
            else
            {
                transactionData.Type = TransactionType.Credit;
            }

            transactionData.TerminalConnectionData = connectionData;

            try
            {
                m_lastransactionResult = await completeConnectApi.DoTransaction(transactionData);
            }
            catch (Exception ex)
            {
                completeConnectApi.AbortTransaction();
                WriteLog("Credit Aborted;" + ex.Message + ";" + Amount.ToString() + ";" + InvoiceNumber.ToString());
                CardPaymentResult errorresult = new CardPaymentResult(m_currentInvoiceNr, Amount, m_currentInvoiceNr.ToString(), m_currentInvoiceNr.ToString(), null, null, null, "Die Gutschrift konnte nicht duchgeführt werden\n" + ex.Message, false, false);
                PaymentFinished(this, new PaymentFinishedEventArgs(errorresult));
                m_transactionStarted = false;
                return;
            }

            m_transactionStarted = false;

            if (m_lastransactionResult.ResultCode == TransactionResultCode.Success)
            {
                m_customerReceipt = m_lastransactionResult.CustomerReceipt;
                m_merchantReceipt = m_lastransactionResult.MerchantReceipt;
                m_transactionId = m_lastransactionResult.ReceiptNumber.ToString();
                m_signatureRequired = (m_lastransactionResult.CustomerSignatureRequired.HasValue && m_lastransactionResult.CustomerSignatureRequired.Value) || (m_lastransactionResult.MerchantSignatureRequired.HasValue && m_lastransactionResult.MerchantSignatureRequired.Value);
                if (m_lastransactionResult.CardData != null)
                {
                    if (m_lastransactionResult.CardData.CardType != null && m_lastransactionResult.CardData.CardType.Count > 0)
                    {
                        m_cardType = m_lastransactionResult.CardData.CardType[0];
                    }
                }

                WriteLog("Credit OK;" + m_lastransactionResult.ReceiptNumber.ToString() + ";" + m_lastransactionResult.Amount.ToString() + ";" + InvoiceNumber.ToString());

                BackupTicket("merchant_receipt_" + DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + m_currentInvoiceNr.ToString("0") + ".txt", m_merchantReceipt);
                BackupTicket("customer_receipt_" + DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + m_currentInvoiceNr.ToString("0") + ".txt", m_customerReceipt);

                m_amountFailed = 0;
                m_InvoiceNrFailed = 0;

                CardPaymentResult result = new CardPaymentResult(m_currentInvoiceNr, Amount, m_currentInvoiceNr.ToString(), m_currentInvoiceNr.ToString(), m_transactionId, m_merchantReceipt, m_customerReceipt, "OK", true, m_signatureRequired);
                PaymentFinished(this, new PaymentFinishedEventArgs(result));
            }
            else
            {
                WriteLog("Credit Failed;" + m_lastransactionResult.Message + ";" + Amount.ToString() + ";" + InvoiceNumber.ToString());
                // The message is captured first because DayCloseAsync below clears and replaces
                // m_lastransactionResult.
                string errorMessage = m_lastransactionResult.Message;

                if (m_lastransactionResult.ResultCode == TransactionResultCode.DeclinedClearingNeeded)
                {
                    await DayCloseAsync();
                }
                else if (m_lastransactionResult.ResultCode == TransactionResultCode.TimeoutTransaction || m_lastransactionResult.ResultCode == TransactionResultCode.SystemError || m_lastransactionResult.ResultCode == TransactionResultCode.Abort || m_lastransactionResult.ResultCode == TransactionResultCode.MoneyIsMissing)
                {
                    Close(false);
                    completeConnectApi = null;
                    CreateConnection();
                }

                CardPaymentResult failedResult = new CardPaymentResult(m_currentInvoiceNr, Amount, m_currentInvoiceNr.ToString(), m_currentInvoiceNr.ToString(), null, null, null, "Die Gutschrift konnte nicht duchgeführt werden\n" + errorMessage, false, false);
                PaymentFinished(this, new PaymentFinishedEventArgs(failedResult));
            }
        }

        /// <summary>
        /// Runs an end-of-day clearing. Returns true on success and stores the clearing receipt in
        /// EndOfDayText; any failure is thrown as an Exception carrying only the message text. Also
        /// called from the payment and credit paths when the terminal reports that clearing is
        /// needed.
        /// </summary>
        public async Task<bool> DayCloseAsync()
        {
            if (m_transactionStarted && m_transactionStartTime.AddSeconds(MAX_WAIT_SECONDS) > DateTime.Now)
            {
                WriteLog("DayClose Error;transaction running");

                throw new Exception("transaction running");
            }

            try
            {
                WriteLog("DayClose Started;;;");

                CreateConnection();
                m_endOfDayText = string.Empty;
                ClearReceipts();

                m_transactionStarted = true;
                m_transactionStartTime = DateTime.Now;

                TransactionData transactionData = new TransactionData();
                transactionData.PrintType = m_ecrPrintType;
                transactionData.Type = TransactionType.ClearingIsPerformedNow;
                transactionData.TerminalConnectionData = connectionData;

                m_lastransactionResult = await completeConnectApi.DoTransaction(transactionData);
            }
            catch (Exception ex)
            {
                // ClearReceipts nulls the stored result before DoTransaction, so a null here means
                // the request itself failed: the flag is cleared and the message is thrown again.
                // A non-null value can only remain when the exception came before ClearReceipts;
                // that old result is marked as Error and handled by the failure branch below.
                if (m_lastransactionResult == null)
                {
                    m_transactionStarted = false;
                    WriteLog("DayClose Error;" + ex.Message);
                    throw new Exception(ex.Message);
                }
                m_lastransactionResult.ResultCode = TransactionResultCode.Error;
            }

            m_transactionStarted = false;

            if (m_lastransactionResult.ResultCode == TransactionResultCode.Success)
            {
                m_endOfDayText = m_lastransactionResult.ClearingReceipt;
                BackupTicket("endofday_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt", m_endOfDayText);
                WriteLog("DayClose OK;" + m_lastransactionResult.Message + ";;");
                return true;
            }
            else
            {
                WriteLog("DayClose Error;" + m_lastransactionResult.Message);

                // Error, as set by the catch above, is not in this list, so that case throws
                // without rebuilding the client.
                if (m_lastransactionResult.ResultCode == TransactionResultCode.TimeoutTransaction || m_lastransactionResult.ResultCode == TransactionResultCode.SystemError || m_lastransactionResult.ResultCode == TransactionResultCode.Abort || m_lastransactionResult.ResultCode == TransactionResultCode.MoneyIsMissing)
                {
                    Close(false);
                    completeConnectApi = null;
                    CreateConnection();
                }

                throw new Exception(m_lastransactionResult.Message);
            }
        }

        /// <summary>
        /// Asks the terminal to reprint from its journal without printing on the register side, and
        /// stores the returned receipts. Unlike the other operations it skips the busy guard and
        /// CreateConnection, so the client must already exist from Init or an earlier call. Backup
        /// names reuse the invoice number of the last payment or credit.
        /// </summary>
        public async Task RepeatReceiptAsync()
        {
            WriteLog("RepeatReceipt Started;;;");
            ClearReceipts();

            TransactionData transactionData = new TransactionData();
            transactionData.PrintType = PrintType.NoPrint;
            transactionData.Type = TransactionType.JournalPrint;
            transactionData.TerminalConnectionData = connectionData;

            m_lastransactionResult = await completeConnectApi.DoTransaction(transactionData);

            if (m_lastransactionResult.ResultCode == TransactionResultCode.Success)
            {
                m_customerReceipt = m_lastransactionResult.CustomerReceipt;
                m_merchantReceipt = m_lastransactionResult.MerchantReceipt;
                BackupTicket("repeat_merchant_receipt_" + DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + m_currentInvoiceNr.ToString("0") + ".txt", m_merchantReceipt);
                BackupTicket("repeat_customer_receipt_" + DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + m_currentInvoiceNr.ToString("0") + ".txt", m_customerReceipt);
                WriteLog("RepeatReceipt OK;" + m_lastransactionResult.Message + ";;");
            }
            else
            {
                WriteLog("RepeatReceipt Error;" + m_lastransactionResult.Message);
                throw new Exception(m_lastransactionResult.Message);
            }
        }

        /// <summary>
        /// Closes the terminal connection, blocking until the async close finishes. With Dispose
        /// true the client is dropped so the next call builds a new one; with false the reference
        /// is kept and callers null it themselves. Exceptions are swallowed.
        /// </summary>
        public void Close(bool Dispose = true)
        {
            try
            {
                if (completeConnectApi != null)
                {
                    completeConnectApi.closeConnection2Terminal().GetAwaiter().GetResult();
                    if (Dispose)
                    {
                        completeConnectApi = null;
                    }
                }
                // The two-second pause runs after every close attempt that does not throw,
                // including when there was no client; it is skipped if closing throws.
                Thread.Sleep(2000);
            }
            catch
            {

            }
        }

        #endregion

        #region privates

        /// <summary>
        /// Status updates from the terminal: the message becomes LastDisplayText, is logged, and is
        /// passed on through Display.
        /// </summary>
        private void CompleteConnectApi_IntermediateStatusChanged(object sender, IntermediateStatusChangedEventArgs e)
        {
            m_displayText = e.CurrentStatus.Message;
            WriteLog(m_displayText);
            Display(this, new DisplayEventArgs(m_displayText));
        }

        private void CreateConnection()
        {
            if (completeConnectApi == null)
            {
                completeConnectApi = new completeConnectApi("localhost", m_apiport.ToString());
                completeConnectApi.IntermediateStatusChanged += new EventHandler<IntermediateStatusChangedEventArgs>(CompleteConnectApi_IntermediateStatusChanged);
                // The terminal link stays open between transactions; Close ends it explicitly.
                connectionData = new ConnectionData { TypeOfConnectionToTerminal = ConnectionType.Ip, Port = m_terminalport.ToString(), Host = m_terminalip, CloseConnection2TerminalWhenTransactionEnds = false };
            }
        }

        /// <summary>
        /// Resets the per-transaction outputs, including the stored result, so receipt, card and id
        /// properties do not carry values from the previous transaction into a new one.
        /// </summary>
        public void ClearReceipts()
        {
            m_amountPayed = 0;
            m_customerReceipt = string.Empty;
            m_merchantReceipt = string.Empty;
            m_endOfDayText = string.Empty;
            m_cardType = string.Empty;
            m_cardDescription = string.Empty;
            m_cardText = string.Empty;
            m_lastransactionResult = null;
            m_transactionId = string.Empty;
        }

        /// <summary>
        /// Appends one line per call to CardComplete_PROTOKOLL_yyyyMMdd.txt in LogPath, so a new
        /// file starts each day; each line begins with a millisecond timestamp and a semicolon.
        /// ASCII encoding turns characters outside ASCII, such as umlauts, into question marks.
        /// Nothing is written while LogPath is empty.
        /// </summary>
        private void WriteLog(string sLogLine)
        {
            if (m_logPath.Length > 0)
            {
                DateTime dtNow = DateTime.Now;
                // FileShare.ReadWrite lets other processes read or write the log while it is open.
                using (FileStream outFile = new FileStream(m_logPath + "CardComplete_PROTOKOLL_" + dtNow.ToString("yyyyMMdd") + ".txt", FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                {
                    byte[] outText = Encoding.ASCII.GetBytes(dtNow.ToString("dd.MM.yyyy HH:mm:ss.fff") + ";" + sLogLine + "\r\n");
                    outFile.Write(outText, 0, outText.Length);
                    outFile.Close();
                }
            }
        }

        /// <summary>
        /// Saves a receipt as a text file in LogPath, replacing any file of the same name; skipped
        /// when LogPath is empty.
        /// </summary>
        private void BackupTicket(string FileName, string FileContent)
        {
            if (!string.IsNullOrEmpty(m_logPath))
            {
                System.IO.File.WriteAllText(m_logPath + FileName, FileContent);
            }
        }
        #endregion
    }
}
