/*
 * Drives barcode payments and refunds against a merchant HTTP API. SendPaymentAsync posts a
 * payment, polls GetStatus on the intervals and deadline the service returns, and calls
 * CancelPayment once that deadline passes; SendRefundAsync, SendReceiptAsync, HeartBeat and
 * GetLoyaltyStatus each post a single request. Every request is built by CreateWebRequest, which
 * fills a JSON template with the current Branch, Barcode and Currency plus the given amount and
 * reference, adds Basic authentication and writes the body before returning. The payment, refund,
 * cancel, status, receipt and loyalty paths share m_blueCodePaymentResult, m_transactionNumber and
 * m_runningTransaction, so each later call changes what the Last* and TransactionId properties
 * report. Progress goes out through the Display, TransactionStateChanged and PaymentFinished
 * events, with texts looked up by ErrorMessage, and each step is appended to a daily log file once
 * LogPath is set.
 */
using Newtonsoft.Json;
using cardsandkeys.classes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using static cardsandkeys.BlueCode;
using System.Net;

namespace cardsandkeys
{
    /// <summary>
    /// Holds one terminal's configuration together with the state of its current transaction;
    /// payment, refund, cancel and status calls all write the same instance fields rather than
    /// per-call state.
    /// </summary>
    class BlueCode
    {
        /// <summary>
        /// Base address; CreateWebRequest appends the action name directly, for example "payment"
        /// or "loyalty/status", so the value has to end with a slash.
        /// </summary>
        public string Url { get; set; } = "https://merchant-api.bluecode.biz/v4/";
        /// <summary>
        /// Display texts keyed by prefix plus service code; ErrorMessage builds the key, for
        /// example "ERROR_" + "INVALID_BARCODE", and falls back to its own switch when the key is
        /// missing.
        /// </summary>
        private readonly Dictionary<string, string> BLUECODE_MESSAGES = new Dictionary<string, string>
        {
            { "ERROR_TIMEOUT", "Server konnte nicht erreicht werden. Eventuell funktioniert die Internetverbindung nicht. Versuchen Sie es bitte erneut." },
            { "ERROR_NON_CANCELED_TIMEOUTS", "Blue Code kann gerade keine Transaktionen annehmen. Versuchen Sie es später bitte erneut." },
            { "ERROR_UNAVAILABLE", "Blue Code kann gerade keine Transaktionen annehmen. Versuchen Sie es bitte erneut." },
            { "ERROR_CANCELED", "Vorgang abgebrochen. Die Transaktion wurde nicht durchgeführt." },
            { "ERROR_SYSTEM_FAILURE", "Systemfehler. Versuchen Sie es bitte später erneut. Bitte kontaktieren Sie die Service-Hotline wenn der Fehler besteht." },
            { "ERROR_INVALID_PARAMETER", "Technischer Fehler (\"invalid parameter\"). Bitte kontaktieren Sie die Service-Hotline." },
            { "ERROR_MERCHANT_TX_ID_NOT_UNIQUE", "Technischer Fehler (\"transaction ID not unique\"). Bitte versuchen Sie es erneut. Kontaktieren Sie die Service-Hotline wenn der Fehler besteht." },
            { "ERROR_ISSUER_NOT_SUPPORTED", "Dieses Blue Code-Konto wird leider nicht unterstützt." },
            { "ERROR_INVALID_BARCODE", "Falscher Strichcode. Bitten Sie den Kunden einen neuen Code zu generieren und versuchen Sie es erneut." },
            { "ERROR_BRANCH_NOT_FOUND", "Falsche Kassenkonfiguration (Blue Code Branch ID ist ungültig). Bitte einen Administrator kontaktieren." },
            { "ERROR_FRAUD_DETECTED", "Zahlung wurde abgelehnt. Bitte anderes Zahlungsmittel benutzen." },
            { "ERROR_INSUFFICIENT_FUNDS", "Zahlung wurde abgelehnt. Bitte anderes Zahlungsmittel benutzen." },
            { "ERROR_INVALID_STATE", "Zahlung wurde abgelehnt. Bitte anderes Zahlungsmittel benutzen." },
            { "ERROR_LIMIT_EXCEEDED", "Zahlung wurde abgelehnt. Bitte anderes Zahlungsmittel benutzen." },
            { "ERROR_CANCELED_BY_USER", "Der Kunde hat die Bezahlung in der App abgelehnt." },
            { "ERROR_TRANSACTION_NOT_FOUND", "Unbekannte Transaktion. Rückerstattung wurde nicht durchgeführt." },
            { "ERROR_AMOUNT_TOO_HIGH", "Die Transaktion ist entweder schon vollständig rückerstattet oder Sie haben einen zu hohen Rückerstattungsbetrag angegeben." },
            { "ERROR_UNAUTHORIZED", "Falsche Kassenkonfiguration (Benutzername oder Passwort ist ungültig). Bitte einen Administrator kontaktieren." },

            { "STATUS_CONNECTING", "Verbindung wird aufgebaut..." },
            { "STATUS_PROCESSING", "In Behandlung..." },
            { "STATUS_APPROVED", "Bezahlung erfolgreich." },
            { "STATUS_CANCELED", "Vorgang abgebrochen. Die Transaktion wurde nicht durchgeführt." },
            { "STATUS_REFUNDED", "Rückerstattung erfolgreich." } };


        /// <summary>
        /// Joined with Password as "User:Password" and sent as Basic authentication on every
        /// request.
        /// </summary>
        public string User { get; set; }

        public string Password { get; set; }
        /// <summary>
        /// Sent as barcode in payments, but also as acquirer_tx_id in refunds and as the reference
        /// for receipts; SendReceiptAsync overwrites it with the receipt's acquirer transaction id.
        /// </summary>
        public string Barcode { get; set; }

        /// <summary>
        /// Filled into branch_ext_id of the payment and heartbeat bodies and copied onto each
        /// receipt.
        /// </summary>
        public string Branch { get; set; }

        /// <summary>
        /// Every payment, refund and loyalty call sets this back to true and DigitalEnabled to
        /// false.
        /// </summary>
        public bool PhysicalEnabled { get; set; } = true;

        public bool DigitalEnabled { get; set; } = false;

        string m_company;
        /// <summary>
        /// Built only by the Company setter; while it is null, SendReceiptAsync returns without
        /// sending anything.
        /// </summary>
        classes.BlueCodeReceipt.Merchant m_merchant;
        /// <summary>
        /// Expects at least four semicolon-separated parts: name, zip, city and street. With fewer
        /// parts the previous merchant is kept, and a null value makes Split throw.
        /// </summary>
        public string Company
        {
            get
            {
                return m_company;
            }
            set
            {
                m_company = value;

                // For "Shop;1010;Town;Main St 1" the merchant gets Name "Shop", Zip "1010", City
                // "Town" and Street "Main St 1"; any parts beyond the fourth are ignored.
                string[] parts = m_company.Split(';');
                if (parts.Length >= 4)
                {
                    m_merchant = new classes.BlueCodeReceipt.Merchant()
                    {
                        Branch = new classes.BlueCodeReceipt.Branch()
                        {
                            Zip = parts[1],
                            City = parts[2],
                            Street = parts[3]
                        },
                        Name = parts[0]
                    };
                }
            }
        }

        /// <summary>
        /// Used only in the heartbeat body.
        /// </summary>
        public uint Terminal { get; set; }
        public string Currency { get; set; } = "EUR";
        /// <summary>
        /// Zero until a payment is approved, then the Requested_Amount the service returned rather
        /// than the amount passed in; a successful cancel and every new payment or refund reset it
        /// to zero.
        /// </summary>
        public int AmountPayed { get { return m_amountPayed; } }

        /// <summary>
        /// Set on approval to a short text carrying the acquirer transaction id and cleared by a
        /// successful cancel.
        /// </summary>
        public string CustomerReceipt { get { return customerReceipt; } }


        /// <summary>
        /// Empty by default, which keeps WriteLog from writing anything.
        /// </summary>
        string m_logPath = "";
        /// <summary>
        /// Event name placed into the next heartbeat body; Init and Close set it just before
        /// calling HeartBeat.
        /// </summary>
        string m_event = "";
        string m_displayText = "";
        string m_lastTransactionResult = "";



        /// <summary>
        /// The setter creates the directory when it is missing and adds a trailing backslash, so
        /// "C:\logs" is stored as "C:\logs\" and WriteLog can append the file name directly.
        /// </summary>
        public string LogPath
        {
            get { return m_logPath; }
            set
            {
                m_logPath = value;
                if (!Directory.Exists(m_logPath))
                {
                    Directory.CreateDirectory(m_logPath);
                }
                if (!m_logPath.EndsWith(@"\"))
                    m_logPath += @"\";
            }
        }

        /// <summary>
        /// Receipt body handed from SendReceiptAsync to CreateWebRequest, which uses it in place of
        /// a template for the receipt action.
        /// </summary>
        string m_receiptJson = "";
        public string LastDisplayText { get { return m_displayText; } }

        /// <summary>
        /// User-facing outcome text, rewritten by the payment, refund and cancel paths.
        /// </summary>
        public string LastTransactionResult { get { return m_lastTransactionResult; } }

        /// <summary>
        /// True only when the stored reply reports OK and carries a payment in state APPROVED; any
        /// later call that replaces or clears m_blueCodePaymentResult, including GetLoyaltyStatus
        /// or a failed receipt upload, changes the answer.
        /// </summary>
        public bool LastTransactionSucceeded
        {
            get
            {
                if (m_blueCodePaymentResult == null)
                    return false;
                return m_blueCodePaymentResult.Result == RESULT_OK && m_blueCodePaymentResult.Payment != null && m_blueCodePaymentResult.Payment.State == PAYMENT_APPROVED;
            }
        }

        /// <summary>
        /// Checks Result only and ignores the payment state, so it is also true after any other
        /// stored reply with Result OK.
        /// </summary>
        public bool LastRefundSucceeded
        {
            get
            {
                if (m_blueCodePaymentResult == null)
                    return false;
                return m_blueCodePaymentResult.Result == RESULT_OK;
            }
        }


        /// <summary>
        /// m_event is set before HeartBeat because CreateWebRequest reads it while filling the
        /// heartbeat body; the heartbeat goes out synchronously and a WebException is swallowed
        /// inside it.
        /// </summary>
        public void Init()
        {
            m_event = "startup";
            SchemeTimeOuts = new Dictionary<string, int>();
            SchemeTimeOuts.Add("BLUE_CODE", 10000);
            SchemeTimeOuts.Add("ALI_PAY", DEFAULT_CANCELIME_OUT);
            HeartBeat();
        }

        /// <summary>
        /// Sends the shutdown heartbeat synchronously in the same way.
        /// </summary>
        public void Close()
        {
            m_event = "shutdown";
            HeartBeat();
        }


        public delegate void DisplayEventHandler(object sender, DisplayEventArgs e);
        public delegate void TransactionStateChangedEventHandler(object sender, TransactionStateChangeEventArgs e);
        public delegate void PaymentFinishedEventHandler(object sender, PaymentFinishedEventArgs e);

        /// <summary>
        /// The send methods raise these without null checks, so all three need a subscriber before
        /// SendPaymentAsync or SendRefundAsync runs, and Display also before CancelPayment.
        /// </summary>
        public event DisplayEventHandler Display;
        public event TransactionStateChangedEventHandler TransactionStateChanged;
        public event PaymentFinishedEventHandler PaymentFinished;


        /// <summary>
        /// Action names serve both as URL suffixes and as the selector for the body template in
        /// CreateWebRequest.
        /// </summary>
        private const string PAYMENT_ACTION = "payment";
        private const string STATUS_ACTION = "status";
        private const string CANCEL_ACTION = "cancel";
        private const string HEARTBEAT_ACTION = "heartbeat";
        private const string REFUND_ACTION = "refund";
        private const string CREATE_RECEIPT_ACTION = "receipt";
        private const string LOYALTY_STATUS_ACTION = "loyalty/status";




        /// <summary>
        /// Body templates whose angle-bracket placeholders CreateWebRequest replaces; string
        /// placeholders sit inside quotes and receive escaped text, while &lt;REQUESTED_AMOUNT&gt;
        /// stands bare, so the amount goes out as a JSON number.
        /// </summary>
        private const string PAYMENT_JSON = "{\"branch_ext_id\": \"<BRANCH>\",  \n\"merchant_tx_id\": \"<UNIQUE_STRING>\",  \"barcode\": \"<BARCODE>\",  \"requested_amount\": <REQUESTED_AMOUNT>,  \"currency\": \"<CURRENCY>\"}";
        private const string STATUS_JSON = "{  \n\"merchant_tx_id\": \"<UNIQUE_STRING>\"}";
        private const string HEARTBEAT_JSON = "{  \n\"branch_ext_id\": \"<BRANCH>\",\n\"event\": \"<EVENT>\",\n\"terminal\": \"<TERMINAL>\",\n\"unixtime_ms\": \"<UNIXTIME_MS>\",\n\"timezone\": \"Europe/Vienna\"}";
        private const string CANCEL_JSON = "{\"merchant_tx_id\": \"<UNIQUE_STRING>\"}";
        private const string REFUND_JSON = "{\"acquirer_tx_id\":\"<UNIQUE_STRING>\",\"amount\":<REQUESTED_AMOUNT>}";
        /// <summary>
        /// Compared against Result and Payment.State of parsed replies; PAYMENT_CANCELLED is not
        /// taken from the service here but written onto the stored payment result by CancelPayment,
        /// so the payment flow can recognise a local cancel.
        /// </summary>
        const string RESULT_OK = "OK";
        const string PAYMENT_APPROVED = "APPROVED";
        const string PAYMENT_PROCESSING = "PROCESSING";
        const string PAYMENT_CANCELLED = "CANCEL";


        /// <summary>
        /// Service codes handled by the fallback switch in ErrorMessage.
        /// </summary>
        const string ISSUER_NOT_SUPPORTED = "ISSUER_NOT_SUPPORTED";
        const string INVALID_BARCODE = "INVALID_BARCODE";
        const string INVALID_BRANCH = "INVALID_BRANCH";
        const string CANCELLED_BY_USER = "CANCELLED_BY_USER";
        const string FRAUD_DETECTED = "FRAUD_DETECTED";
        const string INSUFFICIENT_FUNDS = "INSUFFICIENT_FUNDS";
        const string INVALID_STATE = "INVALID_STATE";
        const string LIMIT_EXCEEDED = "LIMIT_EXCEEDED";

        /// <summary>
        /// Progress texts raised through Display during payment, refund and cancel.
        /// </summary>
        const string TRANSACTION_STARTED = "Bluecode Transaktion gestartet";
        const string TRANSACTION_RESULT_RECIEVED = "Bluecode Antwort verarbeiten....";
        const string TRANSACTION_PROCESSING = "Transaktion wird verarbeitet";
        const string TRANSACTION_SUCCESSFULL = "Transaktion durchgeführt";
        const string CANCEL_SUCCESSFULL = "Storno durchgeführt";
        const string PAYMENT_CANCELLED_MESSAGE = "Bluecode Zahlung storniert";


        /// <summary>
        /// Returns the local merchant reference until a stored reply has a payment block, then the
        /// acquirer id from that block; for example "4711-2" while polling, and the service's own
        /// id after approval.
        /// </summary>
        public string TransactionId
        {
            get
            {
                if (m_blueCodePaymentResult == null || m_blueCodePaymentResult.Payment == null)
                {
                    return m_transactionNumber;
                }
                else
                {
                    return m_blueCodePaymentResult.Payment.Acquirer_Tx_Id;
                }
            }
        }
        const int MAX_COUNTER = 3;
        int m_amountPayed = 0;
        /// <summary>
        /// Counts attempts since the last approved payment and is appended to the invoice number,
        /// so retries for invoice 4711 send "4711-1", "4711-2" and so on as merchant_tx_id;
        /// approval resets it to 0, and refunds increment it too.
        /// </summary>
        int m_paymentCounter = 0;
        /// <summary>
        /// Invoice of the last approved payment; a successful refund reports this number instead of
        /// its own InvoiceNumber argument.
        /// </summary>
        long m_lastSuceededInvoiceNr = 0;
        string m_transactionNumber = string.Empty;
        DateTime m_paymentStartTime = DateTime.MinValue;
        /// <summary>
        /// Polling deadline; MaxValue means no deadline until a reply carries a status block with a
        /// TTL.
        /// </summary>
        DateTime m_paymentCancelTime = DateTime.MaxValue;
        Dictionary<string, int> SchemeTimeOuts = new Dictionary<string, int>();

        const int DEFAULT_CANCELIME_OUT = 60000;
        /// <summary>
        /// The payment result is shared by the payment, refund, status, receipt-error and loyalty
        /// paths, while the cancel result is written only by CancelPayment.
        /// </summary>
        BlueCodeResult m_blueCodePaymentResult = null;
        BlueCodeResult m_blueCodeCancelResult = null;

        /// <summary>
        /// True only while SendPaymentAsync is polling; CancelPayment throws unless it is set, and
        /// a successful cancel clears it to end the loop.
        /// </summary>
        bool m_runningTransaction = false;


        string customerReceipt = "";
        /// <summary>
        /// Runs one payment attempt from request to final report. Every route through the result
        /// checks at the end raises PaymentFinished once and then reports Idle; exceptions other
        /// than WebException, for example from a missing event subscriber or unparsable JSON,
        /// propagate to the caller.
        /// </summary>
        public async Task SendPaymentAsync(int Amount, long InvoiceNumber)
        {
            m_paymentCounter++;
            TransactionStateChanged(this, new TransactionStateChangeEventArgs(TransactionState.Running));
            Display(this, new DisplayEventArgs(TRANSACTION_STARTED));

            // Clearing the previous results first means a failure without a response body leaves
            // m_blueCodePaymentResult null and lands in the generic branch at the end.
            m_amountPayed = 0;
            WriteLog("send payment;" + Amount.ToString() + ";" + InvoiceNumber.ToString() + "-" + m_paymentCounter.ToString() + "; " + Barcode);
            m_blueCodePaymentResult = null;
            m_blueCodeCancelResult = null;

            string message = "";


            // Invoice 4711 on its second attempt gives "4711-2"; GetStatus and CancelPayment send
            // this same reference while the payment runs.
            m_transactionNumber = InvoiceNumber.ToString() + "-" + m_paymentCounter.ToString();
            m_paymentStartTime = DateTime.Now;
            m_paymentCancelTime = DateTime.MaxValue;


            DigitalEnabled = false;
            PhysicalEnabled = true;

            try
            {
                // CreateWebRequest has already written the body, so only the response is awaited
                // here; an HTTP error status surfaces as the WebException handled below.
                HttpWebRequest request = CreateWebRequest(PAYMENT_ACTION, Amount, m_transactionNumber);
                HttpWebResponse response = (HttpWebResponse)await request.GetResponseAsync();
                TransactionStateChanged(this, new TransactionStateChangeEventArgs(TransactionState.Requested));
                Display(this, new DisplayEventArgs(TRANSACTION_RESULT_RECIEVED));
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        message = reader.ReadToEnd();
                        // When this first reply is no longer PROCESSING or has no status block,
                        // the loop below is skipped and the result is judged as it is.
                        m_blueCodePaymentResult = JsonConvert.DeserializeObject<BlueCodeResult>(message);
                        int counter = 0;
                        DateTime startTime = DateTime.Now;
                        DateTime nextPoll = DateTime.Now;
                        // TTL counts from the moment the first reply was read; TTL 30000 sets the
                        // deadline 30 s after startTime, and later polls recompute it from that
                        // same startTime, not from the poll time.
                        if (m_blueCodePaymentResult.Status != null)
                            m_paymentCancelTime = startTime.AddMilliseconds(m_blueCodePaymentResult.Status.TTL);
                        m_runningTransaction = true;
                        // Poll until the service leaves PROCESSING, stops sending a status block,
                        // the deadline passes, or a cancel clears m_runningTransaction. The 50 ms
                        // wait is awaited, so the calling thread is free between polls.
                        while (m_blueCodePaymentResult.Result == PAYMENT_PROCESSING && m_blueCodePaymentResult.Status != null && m_paymentCancelTime > DateTime.Now && m_runningTransaction)
                        {
                            counter++;
                            Display(this, new DisplayEventArgs(TRANSACTION_PROCESSING));
                            await Task.Delay(50);
                            // nextPoll starts at now, so the first status request goes out after
                            // the first 50 ms wait; after that the gap is the Check_Status_In the
                            // service last returned, e.g. 2000 ms means about forty turns of the
                            // loop between requests.
                            if (DateTime.Now > nextPoll)
                            {
                                // GetStatus replaces m_blueCodePaymentResult with the new reply,
                                // or leaves it untouched when the request fails, so the old
                                // timings are reused; a final reply without a status block ends
                                // the loop at the next check.
                                GetStatus(m_transactionNumber);

                                if (m_blueCodePaymentResult.Status != null)
                                {
                                    nextPoll = DateTime.Now.AddMilliseconds(m_blueCodePaymentResult.Status.Check_Status_In);
                                    m_paymentCancelTime = startTime.AddMilliseconds(m_blueCodePaymentResult.Status.TTL);
                                    // Shows the status text for the current Result, e.g.
                                    // PROCESSING maps to the STATUS_PROCESSING entry; a result
                                    // with no entry shows an empty text.
                                    Display(this, new DisplayEventArgs(ErrorMessage(m_blueCodePaymentResult.Result, "STATUS_")));
                                }

                            }
                            // Past the deadline CancelPayment runs synchronously; on success it
                            // marks the result CANCEL and clears m_runningTransaction, and in any
                            // case the loop condition fails on the next check because the deadline
                            // has passed.
                            if (DateTime.Now > m_paymentCancelTime)
                            {
                                CancelPayment();
                                TransactionStateChanged(this, new TransactionStateChangeEventArgs(TransactionState.TimeOut));
                            }

                        }
                    }
                    // Raised whenever the first reply had status 200, whatever the final payment
                    // state turns out to be.
                    TransactionStateChanged(this, new TransactionStateChangeEventArgs(TransactionState.Committed));


                }
                m_runningTransaction = false;
            }
            catch (WebException webEx)
            {
                m_runningTransaction = false;
                // webEx.Response is null when no HTTP reply arrived, for instance on a timeout or
                // a connection failure; then no body is parsed and the result stays null.
                using (WebResponse response = webEx.Response)
                {
                    HttpWebResponse httpResponse = (HttpWebResponse)response;
                    WriteLog("payment failure;" + Amount.ToString() + ";" + InvoiceNumber.ToString() + ";" + Barcode);

                    if (response != null)
                    using (Stream data = response.GetResponseStream())
                    using (var reader = new StreamReader(data))
                    {
                        message = reader.ReadToEnd();
                        m_blueCodePaymentResult = JsonConvert.DeserializeObject<BlueCodeResult>(message);
                    }
                    WriteLog("payment ERROR;" + Amount.ToString() + ";" + InvoiceNumber.ToString() + ";" + Barcode);
                    if (m_blueCodePaymentResult != null)
                    {
                        // The payment's own code is used when a payment block exists, otherwise
                        // the top-level Error_Code; either one is translated through the ERROR_
                        // entries.
                        m_lastTransactionResult = "Die Zahlung konnte nicht duchgeführt werden\n" + httpResponse.StatusCode.ToString() + "\n" + ErrorMessage(m_blueCodePaymentResult.Payment != null ? m_blueCodePaymentResult.Payment.Code : m_blueCodePaymentResult.Error_Code, "ERROR_"); ;

                    }

                    else
                        m_lastTransactionResult = "Die Zahlung konnte nicht duchgeführt werden";

                }
                // Error is reported here, yet the result checks below still run, so the caller
                // also receives PaymentFinished.
                TransactionStateChanged(this, new TransactionStateChangeEventArgs(TransactionState.Error));

            }
            // Approval needs a payment block in state APPROVED; from here on TransactionId returns
            // the acquirer id, because the stored result keeps its payment block.
            if (m_blueCodePaymentResult != null && m_blueCodePaymentResult.Payment != null && m_blueCodePaymentResult.Payment.State == PAYMENT_APPROVED)
            {
                Display(this, new DisplayEventArgs(TRANSACTION_SUCCESSFULL));
                customerReceipt = "Transaktion Nr:\r\n" + m_blueCodePaymentResult.Payment.Acquirer_Tx_Id;
                WriteLog("payment OK;" + Amount.ToString() + ";" + InvoiceNumber.ToString() + ";" + Barcode);
                m_amountPayed = m_blueCodePaymentResult.Payment.Requested_Amount;
                m_lastTransactionResult = "Zahlung war erfogreich";
                m_lastSuceededInvoiceNr = InvoiceNumber;
                // Resetting the counter and the reference makes the next invoice start again at
                // "-1".
                m_paymentCounter = 0;
                m_transactionNumber = string.Empty;

                TransactionStateChanged(this, new TransactionStateChangeEventArgs(TransactionState.Succeed));
                CardPaymentResult cardPaymentResult = new CardPaymentResult(m_lastSuceededInvoiceNr, Amount, m_lastSuceededInvoiceNr.ToString(), m_lastSuceededInvoiceNr.ToString(), m_blueCodePaymentResult.Payment.Acquirer_Tx_Id, null, customerReceipt, RESULT_OK, true, false);
                 PaymentFinished(this, new PaymentFinishedEventArgs(cardPaymentResult));
            }
            else if(m_blueCodePaymentResult != null)
            {
                // A payment block without approval is a decline, and its Code is translated for
                // the message.
                if (m_blueCodePaymentResult.Payment != null)
                {
                   WriteLog("payment " + m_blueCodePaymentResult.Payment.State + ";" + Amount.ToString() + ";" + InvoiceNumber.ToString() + ";" + Barcode);
                    m_lastTransactionResult = ErrorMessage(m_blueCodePaymentResult.Payment != null ? m_blueCodePaymentResult.Payment.Code : "", "ERROR_");
                    CardPaymentResult cardPaymentResult = new CardPaymentResult(InvoiceNumber, Amount, InvoiceNumber.ToString(), InvoiceNumber.ToString(), null, null, null, m_lastTransactionResult, false, false);
                    PaymentFinished(this, new PaymentFinishedEventArgs(cardPaymentResult));
                }
                else if (m_blueCodePaymentResult.Result == PAYMENT_CANCELLED)
                {
                    WriteLog("payment " + m_blueCodePaymentResult.Error_Code + ";" + Amount.ToString() + ";" + InvoiceNumber.ToString() + ";" + Barcode);

                    m_lastTransactionResult = "Die Zahlung wurde storniert\n" + ErrorMessage(m_blueCodePaymentResult.Error_Code, "ERROR_");
                    CardPaymentResult cardPaymentResult = new CardPaymentResult(InvoiceNumber, Amount, InvoiceNumber.ToString(), InvoiceNumber.ToString(), null, null, null, m_lastTransactionResult, false, false);
                    PaymentFinished(this, new PaymentFinishedEventArgs(cardPaymentResult));

                }
                else
                {
                    WriteLog("payment " + m_blueCodePaymentResult.Error_Code + ";" + Amount.ToString() + ";" + InvoiceNumber.ToString() + ";" + Barcode);
                    m_lastTransactionResult = ErrorMessage(m_blueCodePaymentResult.Error_Code, "ERROR_");
                    CardPaymentResult cardPaymentResult = new CardPaymentResult(InvoiceNumber, Amount, InvoiceNumber.ToString(), InvoiceNumber.ToString(), null, null, null, m_lastTransactionResult, false, false);
                    PaymentFinished(this, new PaymentFinishedEventArgs(cardPaymentResult));
                }

                TransactionStateChanged(this, new TransactionStateChangeEventArgs(TransactionState.Error));
            }
            else
            {
                m_lastTransactionResult = "";
                CardPaymentResult cardPaymentResult = new CardPaymentResult(InvoiceNumber, Amount, InvoiceNumber.ToString(), InvoiceNumber.ToString(), null, null, null, "Die Zahlung konnte nicht duchgeführt werden.", false, false);
                PaymentFinished(this, new PaymentFinishedEventArgs(cardPaymentResult));
            }



            m_runningTransaction = false;
            TransactionStateChanged(this, new TransactionStateChangeEventArgs(TransactionState.Idle));
        }

        /// <summary>
        /// Posts one refund and reports it through the same events as a payment; there is no
        /// polling, and success needs only Result OK in the reply.
        /// </summary>
        public async Task SendRefundAsync(int Amount, long InvoiceNumber)
        {
            m_paymentCounter++;
            TransactionStateChanged(this, new TransactionStateChangeEventArgs(TransactionState.Running));
            Display(this, new DisplayEventArgs(TRANSACTION_STARTED));

            m_amountPayed = 0;
            WriteLog("send refund;" + Amount.ToString() + ";; " + Barcode);
            m_blueCodePaymentResult = null;
            m_blueCodeCancelResult = null;

            string message = "";

            m_transactionNumber = TransactionId;



            DigitalEnabled = false;
            PhysicalEnabled = true;

            try
            {
                // Barcode fills <UNIQUE_STRING>, which the refund template sends as
                // acquirer_tx_id, so the caller sets Barcode to the acquirer id of the payment
                // being refunded before calling; Amount becomes the refund amount.
                HttpWebRequest request = CreateWebRequest(REFUND_ACTION, Amount, Barcode);
                HttpWebResponse response = (HttpWebResponse)await request.GetResponseAsync();
                TransactionStateChanged(this, new TransactionStateChangeEventArgs(TransactionState.Requested));
                Display(this, new DisplayEventArgs(TRANSACTION_RESULT_RECIEVED));
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        message = reader.ReadToEnd();
                        m_blueCodePaymentResult = JsonConvert.DeserializeObject<BlueCodeResult>(message);
                    }
                    TransactionStateChanged(this, new TransactionStateChangeEventArgs(TransactionState.Committed));


                }
                m_runningTransaction = false;
            }
            catch (WebException webEx)
            {
                m_runningTransaction = false;
                using (WebResponse response = webEx.Response)
                {
                    HttpWebResponse httpResponse = (HttpWebResponse)response;
                    WriteLog("refund failure;" + Amount.ToString() + ";;" + Barcode);

                    if (response != null)
                    using (Stream data = response.GetResponseStream())
                    using (var reader = new StreamReader(data))
                    {
                        message = reader.ReadToEnd();
                        m_blueCodePaymentResult = JsonConvert.DeserializeObject<BlueCodeResult>(message);
                    }
                    WriteLog("refund ERROR;" + Amount.ToString() + ";;" + Barcode);
                    if (m_blueCodePaymentResult != null)
                    {
                        m_lastTransactionResult = "Die Rückzahlung konnte nicht duchgeführt werden\n" + httpResponse.StatusCode.ToString() + "\n" + ErrorMessage(m_blueCodePaymentResult.Payment != null ? m_blueCodePaymentResult.Payment.Code : m_blueCodePaymentResult.Error_Code, "ERROR_"); ;
                    }
                    else
                        m_lastTransactionResult = "Die Rückzahlung konnte nicht duchgeführt werden";

                }
                TransactionStateChanged(this, new TransactionStateChangeEventArgs(TransactionState.Error));

            }
            // Success reports m_lastSuceededInvoiceNr, the invoice of the last approved payment,
            // rather than InvoiceNumber, and passes whatever receipt text the last payment or
            // cancel left in customerReceipt.
            if (m_blueCodePaymentResult != null && m_blueCodePaymentResult.Result == RESULT_OK)
            {
                Display(this, new DisplayEventArgs(TRANSACTION_SUCCESSFULL));
                WriteLog("refund OK;" + Amount.ToString() + ";;" + Barcode);
                m_lastTransactionResult = "Rückzahlung erfogreich";
                m_paymentCounter = 0;
                m_transactionNumber = string.Empty;

                TransactionStateChanged(this, new TransactionStateChangeEventArgs(TransactionState.Succeed));
                CardPaymentResult cardPaymentResult = new CardPaymentResult(m_lastSuceededInvoiceNr, Amount, m_lastSuceededInvoiceNr.ToString(), m_lastSuceededInvoiceNr.ToString(), Barcode, null, customerReceipt, RESULT_OK, true, false);
                PaymentFinished(this, new PaymentFinishedEventArgs(cardPaymentResult));

            }
            else if (m_blueCodePaymentResult != null)
            {
                WriteLog("refund " + m_blueCodePaymentResult.Error_Code + ";" + Amount.ToString() + ";" + m_transactionNumber + ";" + Barcode);

                // Unlike the payment path, the raw Error_Code is shown here without translation.
                m_lastTransactionResult = "Die Rückzahlung konnte nicht duchgeführt werden\n" + m_blueCodePaymentResult.Error_Code;
                TransactionStateChanged(this, new TransactionStateChangeEventArgs(TransactionState.Error)); CardPaymentResult cardPaymentResult = new CardPaymentResult(InvoiceNumber, Amount, InvoiceNumber.ToString(), InvoiceNumber.ToString(), null, null, null, m_lastTransactionResult, false, false);
                PaymentFinished(this, new PaymentFinishedEventArgs(cardPaymentResult));



            }
            else
            {
                m_lastTransactionResult = "Die Rückzahlung konnte nicht duchgeführt werden.";
                CardPaymentResult cardPaymentResult = new CardPaymentResult(InvoiceNumber, Amount, InvoiceNumber.ToString(), InvoiceNumber.ToString(), null, null, null, m_lastTransactionResult, false, false);
                PaymentFinished(this, new PaymentFinishedEventArgs(cardPaymentResult));
            }



            m_runningTransaction = false;
            TransactionStateChanged(this, new TransactionStateChangeEventArgs(TransactionState.Idle));
        }

        /// <summary>
        /// Uploads a receipt for a finished payment and does nothing unless Company has produced a
        /// merchant. Barcode, branch and merchant are set on the receipt before it is serialised,
        /// because CreateWebRequest takes the body from m_receiptJson.
        /// </summary>
        public async Task SendReceiptAsync(classes.BlueCodeReceipt blueCodeReceipt)
        {
            if (m_merchant == null) return;
            // Overwrites the shared Barcode property, so a later payment sends this value unless
            // Barcode is set again.
            Barcode = blueCodeReceipt.AcquirerTxId;
            WriteLog("send receipt;0;; " + Barcode);

            blueCodeReceipt.BranchExtId = Branch;
            blueCodeReceipt.ReceiptDocument.Merchant = m_merchant;
            m_receiptJson = blueCodeReceipt.ToJson();
            // The receipt JSON also passes through the placeholder replacements, so any literal
            // <BRANCH>, <BARCODE> or similar text inside it would be replaced.
            HttpWebRequest request = CreateWebRequest(CREATE_RECEIPT_ACTION, 0, Barcode);
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)await request.GetResponseAsync())
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        WriteLog("send receipt OK;0;;" + Barcode);
                    }
                }
            }
            catch (WebException webEx)
            {
                using (WebResponse response = webEx.Response)
                {
                    using (Stream data = response.GetResponseStream())
                    using (var reader = new StreamReader(data))
                    {
                        string message = reader.ReadToEnd();
                        // An error reply replaces the stored payment result, which changes
                        // LastTransactionSucceeded and TransactionId afterwards.
                        m_blueCodePaymentResult = JsonConvert.DeserializeObject<BlueCodeResult>(message);
                    }
                    WriteLog("send receipt  failure;0;;" + Barcode);
                }
                return;
            }
        }

        /// <summary>
        /// Cancels the running payment synchronously, keyed by m_transactionNumber. The polling
        /// loop calls it at its deadline, and outside code may call it while SendPaymentAsync
        /// awaits its delay; it throws InvalidOperationException when no poll is running.
        /// </summary>
        public void CancelPayment()
        {
            string message = "";
            WriteLog("request cancel;;" + m_transactionNumber + ";" + Barcode);

            if (!m_runningTransaction)
            {
                throw new InvalidOperationException("Storno nicht möglich da keine Transaktion läuft");
            }
            try
            {
                HttpWebRequest request = CreateWebRequest(CANCEL_ACTION, 0, m_transactionNumber);
                // GetResponse blocks the calling thread until the service answers.
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                Display(this, new DisplayEventArgs(TRANSACTION_RESULT_RECIEVED));
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        message = reader.ReadToEnd();
                        m_blueCodeCancelResult = JsonConvert.DeserializeObject<BlueCodeResult>(message);
                        if (m_blueCodePaymentResult != null)
                        {
                            // Marking the stored payment result stops the polling loop, since
                            // Result is no longer PROCESSING, and routes SendPaymentAsync to its
                            // cancelled branch; this happens for any 200 reply, before the cancel
                            // reply's own Result is checked.
                            m_blueCodePaymentResult.Result = PAYMENT_CANCELLED;
                            m_blueCodePaymentResult.Error_Code = PAYMENT_CANCELLED_MESSAGE;
                        }
                    }
                }
            }
            catch (WebException webEx)
            {
                using (WebResponse response = webEx.Response)
                {
                    HttpWebResponse httpResponse = (HttpWebResponse)response;
                    WriteLog("cancel failure;0;" + m_transactionNumber + ";");

                    if (response != null)
                    using (Stream data = response.GetResponseStream())
                    using (var reader = new StreamReader(data))
                    {
                        message = reader.ReadToEnd();
                        m_blueCodeCancelResult = JsonConvert.DeserializeObject<BlueCodeResult>(message);
                    }
                    WriteLog("payment ERROR;;" + m_transactionNumber + ";");

                    if (m_blueCodeCancelResult != null && httpResponse != null)
                    {
                        m_lastTransactionResult = "Storno konnte nicht duchgeführt werden\n" + httpResponse.StatusCode.ToString() + "\n" + ErrorMessage(m_blueCodeCancelResult.Payment != null ? m_blueCodeCancelResult.Payment.Code : m_blueCodeCancelResult.Error_Code, "ERROR_");
                    }
                    else
                        m_lastTransactionResult = "Storno konnte nicht duchgeführt werden";

                }
            }
            // Only an OK cancel reply clears m_runningTransaction and resets the amount, receipt
            // text and reference.
            if (m_blueCodeCancelResult != null && m_blueCodeCancelResult.Result == RESULT_OK)
            {
                m_runningTransaction = false;
                Display(this, new DisplayEventArgs(CANCEL_SUCCESSFULL));
                customerReceipt = string.Empty;
                WriteLog("cancel OK;;" + m_transactionNumber + ";");
                m_amountPayed = 0;
                m_lastTransactionResult = "Storno war erfogreich";
                m_transactionNumber = string.Empty;
            }
            else if (m_blueCodeCancelResult != null)
            {
                WriteLog("payment " + m_blueCodeCancelResult.Error_Code + ";;" + m_lastTransactionResult + ";");
                m_lastTransactionResult = "Storno konnte nicht duchgeführt werden\n" + m_blueCodeCancelResult.Error_Code;
                Display(this, new DisplayEventArgs(m_lastTransactionResult));

            }
            else
            {
                m_lastTransactionResult = "Die Zahlung konnte nicht duchgeführt werden.";
                Display(this, new DisplayEventArgs(m_lastTransactionResult));
            }
        }

        /// <summary>
        /// Posts a status request for the given merchant reference and stores the parsed reply in
        /// m_blueCodePaymentResult; callers read that field, since the method returns -1 on every
        /// path. A failed request is logged, its body read and discarded, and the previous result
        /// kept.
        /// </summary>
        public int GetStatus(string TransactionNumber)
        {
            string message = "";
            WriteLog("get status;" + TransactionNumber + ";; " + Barcode);

            try
            {
                HttpWebRequest request = CreateWebRequest(STATUS_ACTION, 0, TransactionNumber);
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        message = reader.ReadToEnd();
                        m_blueCodePaymentResult = JsonConvert.DeserializeObject<BlueCodeResult>(message);
                        if (m_blueCodePaymentResult.Status != null)
                            WriteLog("get status Ok;" + TransactionNumber + ";Result:" + m_blueCodePaymentResult.Result + "/CheckStatusIn:" + m_blueCodePaymentResult.Status.Check_Status_In.ToString() + "/TTL:" + m_blueCodePaymentResult.Status.TTL.ToString() + "; " + Barcode);
                        else if (m_blueCodePaymentResult.Payment != null)
                            WriteLog("get status Ok;" + TransactionNumber + ";Result:" + m_blueCodePaymentResult.Result + "/PaymentState:" + m_blueCodePaymentResult.Payment.State + "/TransactionId:" + m_blueCodePaymentResult.Payment.Acquirer_Tx_Id + "; " + Barcode);
                    }

                }
            }
            catch (WebException webEx)
            {
                WriteLog("get status failed;" + TransactionNumber + ";;" + Barcode);
                using (WebResponse response = webEx.Response)
                {
                    if (response != null)
                    using (Stream data = response.GetResponseStream())
                    using (var reader = new StreamReader(data))
                    {
                        message = reader.ReadToEnd();
                    }
                }
            }
            return -1;

        }

        /// <summary>
        /// Synchronous notification carrying m_event, Terminal and the current time; the reply is
        /// read and discarded and a WebException is swallowed, so Init and Close do not fail when
        /// the service cannot be reached over HTTP.
        /// </summary>
        public void HeartBeat()
        {
            string message = "";
            try
            {
                // The heartbeat template has no <UNIQUE_STRING> placeholder, so the "0" reference
                // does not appear in the body.
                HttpWebRequest request = CreateWebRequest(HEARTBEAT_ACTION, 0, "0");
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        message = reader.ReadToEnd();
                    }
                }
            }
            catch (WebException webEx)
            {
                using (WebResponse response = webEx.Response)
                {
                    if (response != null)
                    using (Stream data = response.GetResponseStream())
                    using (var reader = new StreamReader(data))
                    {
                        message = reader.ReadToEnd();
                    }
                }
            }
        }


        /// <summary>
        /// Builds a POST to Url + Action, picks the body template by action, fills the placeholders
        /// and writes the body before returning, so callers only need to fetch the response;
        /// unknown actions and the loyalty action send an empty body.
        /// </summary>
        HttpWebRequest CreateWebRequest(string Action, int Amount, string TransactionReference)
        {
            // User "a" with Password "b" gives "a:b", which is encoded as ISO-8859-1 bytes and
            // then Base64 to "YTpi".
            var requestvalues = User + ":" + Password;

            string authHeader = Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(requestvalues));
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url + Action);
            request.Headers.Add("Authorization", "Basic " + authHeader);
            request.ContentType = "application/json";
            request.Method = "POST";

            string text = "";
            if (Action == PAYMENT_ACTION)
            {
                text = PAYMENT_JSON;
            }
            else if (Action == STATUS_ACTION)
            {
                text = STATUS_JSON;
            }
            else if (Action == HEARTBEAT_ACTION)
            {
                text = HEARTBEAT_JSON;
                text = text.Replace("<TERMINAL>", Terminal.ToString());
                text = text.Replace("<EVENT>", JsonStringContent(m_event));
                // Milliseconds since the Unix epoch in UTC, rounded to a whole number by the "0"
                // format and sent quoted as a string.
                text = text.Replace("<UNIXTIME_MS>", (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)).TotalMilliseconds.ToString("0"));
            }
            else if (Action == CANCEL_ACTION)
            {
                text = CANCEL_JSON;
            }
            else if (Action == REFUND_ACTION)
            {
                text = REFUND_JSON;
            }
            else if (Action == CREATE_RECEIPT_ACTION)
            {
                text = m_receiptJson;
            }
            else if (Action == LOYALTY_STATUS_ACTION)
            {
                text = string.Empty;
            }

            // Every replacement runs for every action, and a placeholder missing from the chosen
            // template leaves the text unchanged; string values pass through JsonStringContent, so
            // quotes or backslashes in them stay inside their JSON string.
            text = text.Replace("<BRANCH>", JsonStringContent(Branch));
            text = text.Replace("<UNIQUE_STRING>", JsonStringContent(TransactionReference));
            text = text.Replace("<BARCODE>", JsonStringContent(Barcode));
            text = text.Replace("<REQUESTED_AMOUNT>", Amount.ToString());
            text = text.Replace("<CURRENCY>", JsonStringContent(Currency));

            // Opening the request stream already connects, so a connection error can surface as a
            // WebException from this method itself; disposing the writer here completes the body
            // before the caller asks for the response.
            using (Stream stream = request.GetRequestStream())
            using (StreamWriter output = new StreamWriter(stream))
            {
                output.Write(text);
            }

            return request;
        }

        /// <summary>
        /// Escapes a value for use between the quotes of a template: JsonConvert.ToString returns a
        /// quoted JSON string, and the outer quotes are cut off. For example ab"c becomes "ab\"c"
        /// and then ab\"c; null gives an empty string.
        /// </summary>
        private static string JsonStringContent(string value)
        {
            if (value == null)
                return string.Empty;
            string quoted = JsonConvert.ToString(value);
            return quoted.Substring(1, quoted.Length - 2);
        }

        /// <summary>
        /// Posts the loyalty status action with an empty body; the reply is read and discarded, and
        /// a WebException ends the method quietly. Clearing both stored results first makes
        /// LastTransactionSucceeded and LastRefundSucceeded false afterwards.
        /// </summary>
        public async Task GetLoyaltyStatus()
        {

            WriteLog("get loyalty staus;0;-;" + Barcode);
            m_blueCodePaymentResult = null;
            m_blueCodeCancelResult = null;

            DigitalEnabled = false;
            PhysicalEnabled = true;

            var request = CreateWebRequest(LOYALTY_STATUS_ACTION, 0, m_transactionNumber);

            try
            {
                HttpWebResponse response = (HttpWebResponse)await request.GetResponseAsync();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        var message = reader.ReadToEnd();
                    }

                }
            }
            catch (WebException webEx)
            {
                return;
            }
        }

        /// <summary>
        /// Appends one line per call to a file in LogPath named with the day as yyyyMMdd, so each
        /// day gets its own file; nothing is written while LogPath is empty.
        /// </summary>
        void WriteLog(string sLogLine)
        {
            if (m_logPath.Length > 0)
            {
                DateTime dt = DateTime.Now;
                {
                    using (FileStream file = new FileStream(m_logPath + "BLUECODE_PROTOKOLL_" + dt.ToString("yyyyMMdd") + ".txt", FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                    {
                        // Each line starts with a millisecond timestamp; Encoding.ASCII turns any
                        // character outside ASCII, such as an umlaut, into '?'.
                        byte[] fileBytes = Encoding.ASCII.GetBytes(dt.ToString("dd.MM.yyyy HH:mm:ss.fff") + ";" + sLogLine + "\r\n");
                        file.Write(fileBytes, 0, fileBytes.Length);
                        file.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Looks up Prefix + Code in BLUECODE_MESSAGES first; on a miss TryGetValue leaves Message
        /// null and the switch on the bare code supplies a shorter text, else an empty string.
        /// "INVALID_BARCODE" hits the table, "INVALID_BRANCH" has no ERROR_ entry and reaches the
        /// switch, and a null Code looks up the bare prefix, matches no case and returns empty.
        /// </summary>
        string ErrorMessage(string Code, string Prefix = "ERROR_")
        {
            string Message = string.Empty;
            BLUECODE_MESSAGES.TryGetValue(Prefix + Code, out Message);
            if (!string.IsNullOrEmpty(Message))
                return Message;
            // With the default ERROR_ prefix the first four cases and INVALID_BARCODE and
            // ISSUER_NOT_SUPPORTED are already answered by the table, so those cases are reached
            // only with another prefix such as STATUS_.
            switch (Code)
            {
                case FRAUD_DETECTED:
                    return "Zahlung verweigert";
                case INSUFFICIENT_FUNDS:
                    return "Zahlung verweigert";
                case INVALID_STATE:
                    return "Zahlung verweigert";
                case LIMIT_EXCEEDED:
                    return "Zahlung verweigert";
                case ISSUER_NOT_SUPPORTED:
                    return "Der Kunde kann an diesem Standort nicht bezahlen";
                case INVALID_BARCODE:
                    return "Der Barcode ist ungültig";
                case INVALID_BRANCH:
                    return "POS nicht angelegt";

                case CANCELLED_BY_USER:
                    return "Der Kunde hat die Zahlung abgebrochen";
            }
            return "";
        }
    }
}
