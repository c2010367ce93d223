/*
 * Wraps a SIX TimApi Terminal to run card debits, credits, reversals and an end-of-day balance,
 * and turns the library's callbacks into this class's Display and PaymentFinished events.
 * Connection settings are set through properties; Init then builds the terminal, wires the three
 * callbacks and logs in, and the Send methods and DayClose assume Init has run. Each Send method
 * starts the library call on a thread-pool task and returns, and terminal_TransactionCompleted
 * later fills the receipt, card and reference fields, commits debits and credits, and raises
 * PaymentFinished. DayClose instead blocks and polls fields that terminal_BalanceCompleted sets.
 */
using SIX.TimApi;
using System;
using System.IO;
using System.Linq;
using System.Text;
using cardsandkeys.classes;

namespace cardsandkeys
{
    class TimApi
    {
        public delegate void DisplayEventHandler(object sender, DisplayEventArgs e);
        public event DisplayEventHandler Display;

        public delegate void PaymentFinishedEventHandler(object sender, PaymentFinishedEventArgs e);
        public event PaymentFinishedEventHandler PaymentFinished;

        private int m_comport = 1;
        private ushort m_language = 1;
        private string m_terminalip = "127.0.0.1";
        private int m_terminalport = 0;
        private string m_terminalid = string.Empty;

        private string m_logPath = string.Empty;

        private string m_posId = "1";
        private ushort m_cashRegisterNumber = 1;

        private string m_customerReceipt = string.Empty;
        private string m_merchantReceipt = string.Empty;
        private string m_origResponse = string.Empty;
        private string m_displayText;
        private bool m_signature = false;
        private string m_idnr;
        private string m_endOfDayText;
        private string m_cardType = string.Empty;
        private string m_cardDescription = string.Empty;
        private string m_cardText = string.Empty;
        private string m_lastCustomerReceipt = string.Empty;
        private string m_lastMerchantReceipt = string.Empty;
        private string m_lastOrigResponse = string.Empty;
        /// <summary>
        /// Holds the message of the last day-close error and is cleared by ClearReceipts.
        /// </summary>
        private string m_lastTransactionResult = string.Empty;
        /// <summary>
        /// Written only by Init and Close; IsConnected reports it without querying the terminal.
        /// </summary>
        private bool m_isConnected = false;

        private int m_amount = 0;
        /// <summary>
        /// Paid amount in cents, taken from a debit or credit response; AmountPayed converts it to
        /// decimal without dividing, so 1250 stays 1250.
        /// </summary>
        private int m_amountpayed = 0;
        /// <summary>
        /// Invoice of the request in progress; the completion handler reads it to tag the result,
        /// the log line and the backup file names, so it is set before the library call starts.
        /// </summary>
        private long m_currentInvoiceNr = 0;

        private string m_transactionId = "";
        /// <summary>
        /// SIX reference of the last completed transaction; SendReversal falls back to it when
        /// given no reference.
        /// </summary>
        private string m_sixTrxRefNum = "";

        private const int MAX_WAIT_SECONDS = 180;

        private string EUR_CURRENCY = "EUR";

        TerminalSettings m_settings = new TerminalSettings();
        Terminal m_terminal;

        /// <summary>
        /// _trxResponse, _balanceResponse and _timException are written from the library's callback
        /// threads and read by LastTransactionSucceeded and by DayClose's polling loop.
        /// </summary>
        TransactionResponse _trxResponse;
        BalanceResponse _balanceResponse;
        TimException _timException;
        private const string LOG_LEVEL_FINEST = "FINEST";
        private const string LOG_LEVEL = "INFO";
        private const string INTEGRATOR_ID = "INTEGRATOR-ID-PLACEHOLDER";

        /// <summary>
        /// A second Init on an existing terminal only logs in and activates again, keeping the
        /// settings and event wiring from the first call, so connection properties changed
        /// afterwards are not applied.
        /// </summary>
        public void Init()
        {
            if(m_terminal != null)
            {
                m_terminal.Login();
                m_terminal.Activate();
                m_isConnected = true;

                return;
            }

            // IP mode needs an address accepted by Utils.ValidateIPv4 and a port above zero;
            // otherwise a COM port above zero selects serial, and with neither the connection mode
            // keeps whatever TerminalSettings starts with.
            if (Utils.ValidateIPv4(m_terminalip) && m_terminalport > 0)
            {
                m_settings.ConnectionMode = Constants.ConnectionMode.IP;
                m_settings.ConnectionIPPort = m_terminalport;
                m_settings.ConnectionIPString = m_terminalip;
            }
            else if (m_comport > 0)
            {
                m_settings.ConnectionMode = Constants.ConnectionMode.SERIAL;
                m_settings.SerialPort = m_comport.ToString();
            }

            m_settings.TerminalId = m_terminalid;
            // With AutoCommit off, each debit or credit stays open until
            // terminal_TransactionCompleted calls Commit.
            m_settings.AutoCommit = false;

            m_settings.LogComm = LOG_LEVEL_FINEST;
            m_settings.LogStateMachine = LOG_LEVEL_FINEST;
            m_settings.LogTerminal = LOG_LEVEL_FINEST;
            m_settings.LogBackend = LOG_LEVEL;
            m_settings.Guides.Add(Constants.Guides.TERMINAL_CUSTOMER_RECEIPT);

            // Strips the trailing backslash that LogPath adds, e.g. "logs\" becomes "logs"; an
            // empty path leaves LogDir unset.
            if (m_logPath.Length > 1)
            {
                m_settings.LogDir = m_logPath.Substring(0, m_logPath.Length - 1);
            }

            m_settings.IntegratorId = INTEGRATOR_ID;

            // The handlers are attached before Login and Activate, so any callback those calls
            // trigger is already handled.
            m_terminal = new Terminal(m_settings);
            m_terminal.TerminalStatusChanged += terminal_TerminalStatusChanged;
            m_terminal.TransactionCompleted += terminal_TransactionCompleted;
            m_terminal.BalanceCompleted += terminal_BalanceCompleted;


            m_terminal.Login();
            m_terminal.Activate();
            // Set only after both calls return; if either throws, the flag stays false.
            m_isConnected = true;
        }

        public int ComPort
		{
            set
			{
                this.m_comport = value;
			}
            get
			{
                return m_comport;
            }
		}

        public ushort Language
        {
            set
            {
                this.m_language = value;
            }
            get
            {
                return m_language;
            }
        }

        public string TerminalIp
        {
            set
            {
                this.m_terminalip = value;
            }
            get
            {
                return m_terminalip;
            }
        }

        public int TerminalPort
        {
            set
            {
                this.m_terminalport = value;
            }
            get
            {
                return m_terminalport;
            }
        }

        public string TerminalId
        {
            set
            {
                this.m_terminalid = value;
            }
            get
            {
                return m_terminalid;
            }
        }

        public string LogPath
        {
            set
            {
                m_logPath = value;

                // There is no empty check here: an empty or null value passes Directory.Exists as
                // false and reaches Directory.CreateDirectory, which throws.
                if (!Directory.Exists(m_logPath))
                {
                    Directory.CreateDirectory(m_logPath);
                }

                if (!m_logPath.EndsWith(@"\"))
                {
                    m_logPath = m_logPath + @"\";
                }
            }
            get
            {
                return m_logPath;
            }
        }

        public string LastDisplayText => m_displayText;

        public string LastTransactionResult => m_lastTransactionResult;

        /// <summary>
        /// Logs out only when logged in and disconnects while any connection remains; with Dispose
        /// true it also disposes the terminal and releases the library through
        /// Terminal.TimApiDispose. All errors are swallowed, and the call ends with a two-second
        /// pause.
        /// </summary>
        public void Close(bool Dispose = true)
        {
            try
            {
                if (m_terminal != null)
                {
                    if (m_terminal.TerminalStatus.ConnectionStatus != Constants.ConnectionStatus.NOT_CONNECTED && m_terminal.TerminalStatus.ConnectionStatus == Constants.ConnectionStatus.LOGGED_IN)
                    {
                        m_terminal.Logout();
                    }

                    if (m_terminal.TerminalStatus.ConnectionStatus != Constants.ConnectionStatus.NOT_CONNECTED)
                    {
                        m_terminal.Disconnect();
                    }

                    if (Dispose)
                    {
                        m_terminal.Dispose();
                    }

                    m_isConnected = false;
                }
                else
                {
                    m_isConnected = false;
                }

                if (Dispose)
                {
                    Terminal.TimApiDispose();
                }

                System.Threading.Thread.Sleep(2000);
            }
            catch
            {
            }
        }

        public bool IsConnected
        {
            get 
            {
                if(m_terminal == null)
                {
                    return false;
                }

                return m_isConnected;
            }
        }

        public string CustomerReceipt
        {
            get { return m_customerReceipt; }
        }

        public string MerchantReceipt
        {
            get { return m_merchantReceipt; }
        }

        public string EndOfDayText
        {
            set
            {
                m_endOfDayText = value;
            }
            get
            {
                return m_endOfDayText;
            }
        }

        public string LastCustomerReceipt
        {
            get { return m_lastCustomerReceipt; }
        }

        public string LastMerchantReceipt
        {
            get { return m_lastMerchantReceipt; }
        }

        public string LastSuccessFullResponse
        {
            get { return m_lastOrigResponse; }
        }

        /// <summary>
        /// True once a transaction response has arrived with no error stored; ClearReceipts empties
        /// both fields, so this reads false from the start of a debit or credit until the terminal
        /// answers.
        /// </summary>
        public bool LastTransactionSucceeded
        {
            get 
            {
                if (_trxResponse == null)
                    return false;

                if (_timException != null)
                    return false;

                return true;
            }
        }

        public decimal AmountPayed
        {
            get { return System.Convert.ToDecimal(m_amountpayed); }
        }

        public int Amount
		{
            get { return m_amount; }
		}

        public string IDNR
        {
            get { return m_idnr; }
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

        public bool Signature
        {
            get { return m_signature; }
        }

        public ushort CashRegisterNumber
		{
            set
			{
                this.m_cashRegisterNumber = value;
			}
            get
			{
                return this.m_cashRegisterNumber;
			}
		}

        public string PosId
        {
            set
            {
                this.m_posId = value;
            }
            get
            {
                return this.m_posId;
            }
        }

        public string TransactionId
        {
            get { return m_transactionId; }
        }

        public string ReversalReferenceNumber
		{
            get { return m_sixTrxRefNum; }
		}

        /// <summary>
        /// Returns once the library call is queued on a task; the outcome arrives through
        /// terminal_TransactionCompleted, or through the catch below when the call throws
        /// TimException at once.
        /// </summary>
        public void SendPayment(int Amount, long InvoiceNumber)
        {
            WriteLog(string.Format("RequestPayment;;" + Amount.ToString() + ";" + InvoiceNumber.ToString()));

            // Activate is called again only when the status is NOT_CONNECTED.
            if (m_terminal.TerminalStatus.ConnectionStatus == Constants.ConnectionStatus.NOT_CONNECTED)
            {
                m_terminal.Activate();
            }

            // Clears the transaction data left on the terminal object by the previous request.
            m_terminal.TransactionData = null;

            // Empties receipts, references, _trxResponse and _timException before the new request.
            ClearReceipts();

            m_currentInvoiceNr = InvoiceNumber;

            TransactionRequest trxRequest = new TransactionRequest();
            // Amount is in cents: 1250 becomes 12.50 EUR.
            trxRequest.Amount = new SIX.TimApi.Amount(Convert.ToDecimal(Amount) / 100, EUR_CURRENCY);
            trxRequest.TransactionData = new TransactionData();
            // The invoice number travels as TransRef and comes back in the response as the
            // transaction id.
            trxRequest.TransactionData.TransRef = InvoiceNumber.ToString();

            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    m_terminal.TransactionAsync(Constants.TransactionType.DEBIT, trxRequest);
                }
                catch (TimException tim)
                {
                    // The failure is reported through PaymentFinished from this task's thread;
                    // this path stores nothing in _timException, but LastTransactionSucceeded
                    // still reads false because no response is stored.
                    var r = new CardPaymentResult(InvoiceNumber, Amount, InvoiceNumber.ToString(), InvoiceNumber.ToString(), null, null, null, tim.Message, false, false);
                    this.PaymentFinished.Invoke(this, new PaymentFinishedEventArgs(r));
                }
            });
        }

        /// <summary>
        /// Same flow as SendPayment, but as a CREDIT that also carries the date of the original
        /// transaction.
        /// </summary>
        public void SendCredit(int Amount, long InvoiceNumber, DateTime OriginalDate)
        {
            WriteLog(string.Format("RequestCredit;;" + Amount.ToString() + ";" + InvoiceNumber.ToString()));

            if (m_terminal.TerminalStatus.ConnectionStatus == Constants.ConnectionStatus.NOT_CONNECTED)
            {
                m_terminal.Activate();
            }

            m_terminal.TransactionData = null;

            ClearReceipts();

            m_currentInvoiceNr = InvoiceNumber;

            TransactionRequest trxRequest = new TransactionRequest();
            trxRequest.Amount = new SIX.TimApi.Amount(Convert.ToDecimal(Amount) / 100, EUR_CURRENCY);
            trxRequest.TransactionData = new TransactionData();
            trxRequest.TransactionData.TransRef = InvoiceNumber.ToString();
            trxRequest.TransactionData.TrxOriginalDate = OriginalDate;

            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    m_terminal.TransactionAsync(Constants.TransactionType.CREDIT, trxRequest);
                }
                catch (TimException tim)
                {
                    var r = new CardPaymentResult(InvoiceNumber, Amount, InvoiceNumber.ToString(), InvoiceNumber.ToString(), null, null, null, tim.Message, false, false);
                    this.PaymentFinished.Invoke(this, new PaymentFinishedEventArgs(r));

                    // Stored after PaymentFinished has been raised; a handler reading
                    // LastTransactionSucceeded already sees false because no response is stored.
                    _timException = tim;
                }
            });
        }

        /// <summary>
        /// Reverses an earlier transaction by its SIX reference. Unlike the other Send methods it
        /// does not call ClearReceipts, so the reference kept from the last debit or credit is
        /// still available for the fallback below.
        /// </summary>
        public void SendReversal(string reversableTrxRefNum, long InvoiceNumber)
        {
            // Amount here is the class property, not a parameter; the reversal request itself
            // carries no amount.
            WriteLog(string.Format("RequestReversal;;" + this.Amount.ToString() + ";" + InvoiceNumber.ToString()));

            if (m_terminal.TerminalStatus.ConnectionStatus == Constants.ConnectionStatus.NOT_CONNECTED)
            {
                m_terminal.Activate();
            }
            m_terminal.TransactionData = null;

            // An empty or null reference falls back to m_sixTrxRefNum, which is empty if no
            // transaction has completed since the last ClearReceipts.
            if (string.IsNullOrEmpty(reversableTrxRefNum))
			{
                reversableTrxRefNum = m_sixTrxRefNum;
			}

            m_currentInvoiceNr = InvoiceNumber;

            TransactionRequest trxRequest = new TransactionRequest();
            trxRequest.TransactionData = new TransactionData();
            trxRequest.TransactionData.SixTrxRefNum = reversableTrxRefNum;

            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    m_terminal.TransactionAsync(Constants.TransactionType.REVERSAL, trxRequest);
                }
                catch (TimException tim)
                {
                    // Amount is the class property, as this method has no amount parameter.
                    var r = new CardPaymentResult(InvoiceNumber, Amount, InvoiceNumber.ToString(), InvoiceNumber.ToString(), null, null, null, tim.Message, false, false);
                    this.PaymentFinished.Invoke(this, new PaymentFinishedEventArgs(r));

                    _timException = tim;
                }
            });
        }

        /// <summary>
        /// Synchronous, unlike the transaction methods. It polls every 50 ms for up to 180 s until
        /// a balance response or an error arrives. An error or a timeout throws.
        /// </summary>
        public void DayClose()
        {
            WriteLog(string.Format("DayClose Started;;;"));
            ClearReceipts();

            // Response and error are cleared before the balance starts, so the wait loop below
            // reacts only to this run's outcome.
            m_endOfDayText = string.Empty;
            _balanceResponse = null;
            _timException = null;

            if (m_terminal.TerminalStatus.ConnectionStatus == Constants.ConnectionStatus.NOT_CONNECTED)
            {
                m_terminal.Activate();
            }

            // BalanceAsync runs on a task while this thread polls; a TimException it throws lands
            // in _timException and ends the wait.
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    m_terminal.BalanceAsync();
                }
                catch (TimException tim)
                {
                    _timException = tim;
                }
            });

            // Deadline for the polling loop; the loop also ends as soon as
            // terminal_BalanceCompleted sets _balanceResponse or any path sets _timException.
            var lWaitUntil = DateTime.Now.AddSeconds(MAX_WAIT_SECONDS);
            
            while(_balanceResponse == null && _timException == null && lWaitUntil > DateTime.Now)
			{
                System.Threading.Thread.Sleep(50);
            }

            // An error takes precedence over a response; its message is kept in
            // LastTransactionResult before throwing.
            if(_timException != null)
            {
                WriteLog(string.Format("DayClose Failed;" + _timException.Message + ";;"));
                m_lastTransactionResult = _timException.Message;
                throw new Exception("Tagesabschluss konnte nicht duchgeführt werden\n" + _timException.Message);
            }

            // Neither field was set before the deadline.
            if (_balanceResponse == null)
            {
                WriteLog(string.Format("DayClose Failed;Timeout;;"));
                throw new TimeoutException("Tagesabschluss konnte nicht duchgeführt werden\nDas Terminal hat nicht geantwortet");
            }

            // On success EndOfDayText holds the receipts joined by terminal_BalanceCompleted.
            WriteLog(string.Format("DayClose OK;;;"));
        }

        /// <summary>
        /// m_signature, m_amountpayed and m_currentInvoiceNr are not reset here; they keep their
        /// values until the next request or completion overwrites them.
        /// </summary>
        private void ClearReceipts()
        {
            _timException = null;
            _trxResponse = null;
            m_customerReceipt = string.Empty;
            m_merchantReceipt = string.Empty;
            m_endOfDayText = string.Empty;
            m_cardType = string.Empty;
            m_cardDescription = string.Empty;
            m_cardText = string.Empty;
            m_lastTransactionResult = string.Empty;
            m_transactionId = string.Empty;
            m_sixTrxRefNum = string.Empty;
        }

        /// <summary>
        /// Appends a timestamped line to a daily file prefixed TimApi_PROTOKOLL_; ASCII encoding
        /// turns non-ASCII characters into '?', and nothing is written without a log path.
        /// </summary>
        private void WriteLog(string sLogLine)
        {
            if (m_logPath.Length > 0)
            {
                var logTimestamp = DateTime.Now;

                using (var lStream = new FileStream(m_logPath + @"TimApi_PROTOKOLL_" + logTimestamp.ToString("yyyyMMdd") + ".txt", FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                {
                    byte[] lbValue = Encoding.ASCII.GetBytes(logTimestamp.ToString("dd.MM.yyyy HH:mm:ss.fff") + ";" + sLogLine + "\r\n");
                    lStream.Write(lbValue, 0, lbValue.Length);
                    lStream.Close();
                }
            }
        }

        /// <summary>
        /// Writes a receipt copy under the log directory, replacing any file of the same name;
        /// skipped without a log path.
        /// </summary>
        private void BackupTicket(string FileName, string FileContent)
        {
            if(!String.IsNullOrEmpty(m_logPath))
            {
                System.IO.File.WriteAllText((m_logPath + FileName), FileContent);
            }
        }
    


        /// <summary>
        /// Joins the terminal's display lines with CRLF, e.g. lines "A" and "B" give "A\r\nB", and
        /// raises Display with that text on the library's thread; an empty list sends an empty
        /// string.
        /// </summary>
        private void terminal_TerminalStatusChanged(object sender, TerminalStatus status)
        {
            if (status.DisplayContent.Count > 0)
            {
                m_displayText = status.DisplayContent.Aggregate((i, j) => i + "\r\n" + j);
            }
            else
            {
                m_displayText = string.Empty;
            }

            this.Display.Invoke(this, new DisplayEventArgs(m_displayText));
        }

        /// <summary>
        /// Runs on the library's callback thread for each finished transaction and raises
        /// PaymentFinished once per outcome; a successful response of a type other than debit,
        /// credit or reversal raises nothing.
        /// </summary>
        private void terminal_TransactionCompleted(object sender, Terminal.TransactionCompletedEventArgs transactionCompletedEventArgs)
        {
            if (transactionCompletedEventArgs.TimError == null)
            {
	            _trxResponse = transactionCompletedEventArgs.TransactionResponse;

                if (_trxResponse.TransactionType == Constants.TransactionType.DEBIT || _trxResponse.TransactionType == Constants.TransactionType.CREDIT)
                {
                    if (_trxResponse.TransactionInformation.NeedsSignature())
                    {
                        m_signature = true;
                    }
                    else
                    {
                        m_signature = false;
                    }

	                m_customerReceipt = _trxResponse.PrintData.CardholderReceipt;
	                m_merchantReceipt = _trxResponse.PrintData.MerchantReceipt;
	                m_transactionId = _trxResponse.TransactionInformation.TransRef;
                    // Kept so that a later SendReversal without a reference can undo this
                    // transaction.
                    m_sixTrxRefNum = _trxResponse.TransactionInformation.SixTrxRefNum;

                    // Converts euros back to cents, truncating toward zero: 12.50 gives 1250.
                    m_amountpayed = (int)(_trxResponse.Amount.DecValue * 100);

					// Needed because AutoCommit is off; it runs before the backups and
					// PaymentFinished, so subscribers hear of the payment only after Commit
					// returns.
					m_terminal.Commit();

					// File names carry the time to the second and the invoice, e.g.
					// merchant_receipt_<yyyyMMddHHmmss>_42.txt; two results for the same invoice
					// within one second overwrite each other.
					BackupTicket("merchant_receipt_" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + m_currentInvoiceNr.ToString("0") + ".txt" , m_merchantReceipt);
                    BackupTicket("customer_receipt_" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + m_currentInvoiceNr.ToString("0") + ".txt", m_customerReceipt);

                    // Amount in this result is the class property, not the amount from the
                    // response.
                    var r = new CardPaymentResult(m_currentInvoiceNr, Amount, m_currentInvoiceNr.ToString(), m_currentInvoiceNr.ToString(), m_transactionId, m_merchantReceipt, m_customerReceipt, "OK", true, m_signature);
                    this.PaymentFinished.Invoke(this, new PaymentFinishedEventArgs(r));

                    WriteLog(string.Format("Payment OK" + ";" + _trxResponse.TransactionInformation.AcqId.ToString() + ";" + this.Amount.ToString() + ";" + m_currentInvoiceNr.ToString()));
	            }
                else if (_trxResponse.TransactionType == Constants.TransactionType.REVERSAL)
				{
                    // A reversal is not committed, needs no signature and sets the paid amount to
                    // zero.
                    m_signature = false;

                    m_customerReceipt = _trxResponse.PrintData.CardholderReceipt;
                    m_merchantReceipt = _trxResponse.PrintData.MerchantReceipt;
                    m_transactionId = _trxResponse.TransactionInformation.TransRef;
                    m_sixTrxRefNum = _trxResponse.TransactionInformation.SixTrxRefNum;

                    m_amountpayed = 0;

                    BackupTicket("merchant_reversal_" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + m_currentInvoiceNr.ToString("0") + ".txt", m_merchantReceipt);
                    BackupTicket("customer_reversal_" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + m_currentInvoiceNr.ToString("0") + ".txt", m_customerReceipt);

                    var r = new CardPaymentResult(m_currentInvoiceNr, Amount, m_currentInvoiceNr.ToString(), m_currentInvoiceNr.ToString(), m_transactionId, m_merchantReceipt, m_customerReceipt, "OK", true, m_signature);
                    this.PaymentFinished.Invoke(this, new PaymentFinishedEventArgs(r));

                    WriteLog(string.Format("Reversal OK" + ";" + _trxResponse.TransactionInformation.AcqId.ToString() + ";" + this.Amount.ToString() + ";" + m_currentInvoiceNr.ToString()));
                }
            }
            else
            {
                // Stored before PaymentFinished, so handlers already see LastTransactionSucceeded
                // as false.
                _timException = transactionCompletedEventArgs.TimError;

                var r = new CardPaymentResult(m_currentInvoiceNr, Amount, m_currentInvoiceNr.ToString(), m_currentInvoiceNr.ToString(), null, null, null, _timException.Message, false, false);
                this.PaymentFinished.Invoke(this, new PaymentFinishedEventArgs(r));
            }
        }

        /// <summary>
        /// Collects the end-of-day receipts for DayClose, which is polling _balanceResponse and
        /// _timException.
        /// </summary>
        private void terminal_BalanceCompleted(object sender, Terminal.BalanceCompletedEventArgs balanceCompletedEventArgs)
		{
            try
			{
                var balanceResponse = balanceCompletedEventArgs.BalanceResponse;

                if (balanceCompletedEventArgs.Error == null)
                {
                    foreach (var receipt in balanceResponse.PrintData.Receipts)
                    {
                        // Receipts are separated by a blank line: "A" then "B" give "A\r\n\r\nB";
                        // DayClose empties the text first, so no earlier run prefixes it.
                        if (!string.IsNullOrEmpty(m_endOfDayText))
                        {
                            m_endOfDayText += "\r\n\r\n";
                        }

                        m_endOfDayText += receipt.Value;

                        // A backup is written after each receipt with the text so far; the name
                        // only has second precision, so later writes within that second replace
                        // earlier ones.
                        BackupTicket("endofday_" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt", m_endOfDayText);
                    }

                    // Set only after all receipts are joined, so DayClose cannot return before
                    // EndOfDayText is complete.
                    _balanceResponse = balanceResponse;
                }
                else
                {
                    // Storing the error ends DayClose's wait with an exception.
                    _timException = balanceCompletedEventArgs.TimError;
                    return;
                }
            }
            catch (Exception ex)
			{
                // Any other failure also ends DayClose's wait, using a generic TIM_SERVER_ERROR
                // unless an error is already stored, before the exception is rethrown.
                if (_timException == null)
                {
                    _timException = new TimException(Constants.ResultCode.TIM_SERVER_ERROR);
                }

                throw ex;
			}
        }
    }
}
