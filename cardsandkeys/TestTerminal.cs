/*
 * Simulates a card payment terminal with no hardware. Init and ClearReceipts reset the
 * per-transaction state. SendPayment starts a background task that picks the outcome at random and
 * delivers it through PaymentFinished, while progress text goes out through Display. Amounts above
 * 1000 always fail; otherwise each two-second polling round may succeed, fail or keep running, so
 * such a payment takes at least two seconds. TransactionId, Signature and AmountPayed are written
 * by that background task, so callers should read them after PaymentFinished fires.
 */
using System;
using System.IO;
using System.Text;
using cardsandkeys.classes;

namespace cardsandkeys
{
    internal class TestTerminal
    {
        /// <summary>
        /// Holds RESULT_OK, RESULT_FAILED, or TRANSACTION_RUNNING while the background task is
        /// still deciding; LastTransactionSucceeded compares only against RESULT_OK, so it reads
        /// false while a payment is in progress.
        /// </summary>
        private int m_lastTransactionResult = 0;
        private long m_currentInvoiceNr = 0;

        public delegate void DisplayEventHandler(object sender, DisplayEventArgs e);
        public event DisplayEventHandler Display;

        public delegate void PaymentFinishedEventHandler(object sender, PaymentFinishedEventArgs e);
        public event PaymentFinishedEventHandler PaymentFinished;

        private const int RESULT_OK = 0;
        private const int RESULT_FAILED = -1;

        /// <summary>
        /// Sentinel that keeps the polling loop in PaymentTransaction going; it is distinct from
        /// RESULT_OK (0) and RESULT_FAILED (-1).
        /// </summary>
        private const int TRANSACTION_RUNNING = Int32.MinValue;

        private string m_logPath = string.Empty;
        private bool m_quickMode = true;

        private string m_customerReceipt;
        private string m_merchantReceipt;
        private string m_endOfDayText;
        private bool m_signature = false;

        private string m_cardType = string.Empty;
        private string m_cardDescription = string.Empty;
        private string m_cardText = string.Empty;
        private decimal m_amountpayed = 0;

        private string m_transactionId = string.Empty;

        private string m_settingPath = string.Empty;

        private string m_displayText = string.Empty;
        private string m_lastResultDescription = string.Empty;

        private const string RECEIPT_TYPE_MERCHANT = "merchant";
        private const string RECEIPT_TYPE_CUSTOMER = "customer";
        private const string RECEIPT_TYPE_SERVICE = "service";
        private const string RECEIPT_TYPE = "receipttype";
        private const string AUTHENTICATION_SIGNATURE = "signature";
        private const int MAX_WAIT_MS = 5000;

        public TestTerminal()
        {
        }

        public string LogPath
        {
            set
            {
                m_logPath = value;
                // An empty path leaves logging off, because WriteLog and BackupTicket both skip
                // when the path has no characters.
                if (!String.IsNullOrEmpty(m_logPath))
                {
                    if (!Directory.Exists(m_logPath))
                    {
                        Directory.CreateDirectory(m_logPath);
                    }
                    // The trailing backslash lets WriteLog and BackupTicket append a bare file
                    // name, e.g. logs becomes logs\ and the daily log lands at
                    // logs\EASYBPI_PROTOKOLL_<date>.txt.
                    if (!m_logPath.EndsWith(@"\"))
                    {
                        m_logPath = m_logPath + @"\";
                    }
                }
            }
            get
            {
                return m_logPath;
            }
        }

        public string LastDisplayText => m_displayText;

        public string LastTransactionResult => m_lastResultDescription;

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

        public string SettingPath
        {
            set 
            {
                m_settingPath = value;
            }
            get
            {
                return m_settingPath;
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

        public bool LastTransactionSucceeded => m_lastTransactionResult == RESULT_OK;

        public bool Signature
        {
            get { return m_signature; }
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

        public decimal AmountPayed
        {
            get { return m_amountpayed; }
        }

        /// <summary>
        /// Only logs and resets the per-transaction fields; there is no device to connect to.
        /// </summary>
        public void Init()
        {
            WriteLog(string.Format("Init Started;;;"));

            ClearReceipts();

            WriteLog(string.Format("Init Finished;;;"));
        }

        public void Close()
        {
            try
            {
                ClearReceipts();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Blocks the calling thread for ten seconds between the two display messages, then sets
        /// the text read through EndOfDayText; these Display events are raised on the caller's
        /// thread, unlike those raised during a payment.
        /// </summary>
        public void DayClose()
        {
            Display.Invoke(this, new DisplayEventArgs("TEST TERMINAL TAGESABSCHLUSS"));
            System.Threading.Thread.Sleep(10000);
            Display.Invoke(this, new DisplayEventArgs("TAGESABSCHLUSS BEENDET"));

            m_endOfDayText = "TEST TERMINAL DAYCLOSE";
        }

        /// <summary>
        /// Returns as soon as the background task is started; the outcome arrives later through
        /// PaymentFinished, raised on a thread-pool thread.
        /// </summary>
        public void SendPayment(int Amount, long InvoiceNumber)
        {
            WriteLog(string.Format("RequestPayment;;" + Amount.ToString() + ";" + InvoiceNumber.ToString()));

            // Empties receipts, card data, transaction id and paid amount from the previous
            // payment before the new one begins.
            ClearReceipts();

            m_lastTransactionResult = RESULT_OK;

            if (m_lastTransactionResult == RESULT_OK)
            {
                // Marking the transaction as running before the task starts is what keeps the loop
                // in PaymentTransaction going; if the task saw RESULT_OK it would skip the loop
                // and report success at once.
                m_lastTransactionResult = TRANSACTION_RUNNING;
                m_lastResultDescription = string.Empty;
                
                m_currentInvoiceNr = InvoiceNumber;
                m_displayText = "Transaktion läuft";
                Display.Invoke(this, new DisplayEventArgs(m_displayText));
                System.Threading.Tasks.Task.Run(() => PaymentTransaction(Amount, InvoiceNumber));
            }
            else
            {
                WriteLog(string.Format("Payment Failed;Terminal Not Ready;" + Amount.ToString() + ";" + InvoiceNumber.ToString()));
                m_displayText = "Payment Failed;Terminal Not Ready;" + Amount.ToString() + ";" + InvoiceNumber.ToString();
                Display.Invoke(this, new DisplayEventArgs(m_displayText));
                throw new Exception("Terminal nicht bereit\n" + m_lastResultDescription);
            }
        }

        /// <summary>
        /// Decides the simulated outcome, updates Display along the way and raises PaymentFinished
        /// once at the end, or throws if no handler is attached.
        /// </summary>
        private async System.Threading.Tasks.Task PaymentTransaction(int Amount, long InvoiceNumber)
        {
            await System.Threading.Tasks.Task.Run(() =>
            {
                int lDisplayAge = 0;

                // Any amount above 1000 fails without polling: 1000 enters the loop, 1001 fails at
                // once.
                if (Amount > 1000)
                {
                    m_lastTransactionResult = RESULT_FAILED;
                }
                else
                {
                    // Each round draws 0 to 9: 0, 1 or 2 (30%) ends in success, 9 (10%) ends in
                    // failure, and 3 to 8 (60%) keeps the transaction running for another
                    // two-second round.
                    while (m_lastTransactionResult == TRANSACTION_RUNNING)
                    {
                        lDisplayAge++;
                        int lRndResult = new Random().Next(0, 10);
                        if (lRndResult < 3)
                        {
                            m_lastTransactionResult = RESULT_OK;
                        }
                        else if (lRndResult > 8)
                        {
                            m_lastTransactionResult = RESULT_FAILED;
                        }

                        // The number after the colon counts the rounds so far, e.g. the third
                        // round shows "Transaktion läuft:3".
                        m_displayText = "Transaktion läuft" + ":" + lDisplayAge.ToString();
                        Display?.Invoke(this, new DisplayEventArgs(m_displayText));
                        System.Threading.Thread.Sleep(2000);
                    }
                }

                CardPaymentResult r;

                // Any value other than RESULT_OK counts as failure; the message embeds the numeric
                // result, so a failure reads "Payment Failed;-1;<amount>;<invoice>".
                if (m_lastTransactionResult != RESULT_OK)
                {
                    r = new CardPaymentResult(InvoiceNumber, Amount, InvoiceNumber.ToString(), InvoiceNumber.ToString(), null, null, null, "Payment Failed;" + m_lastTransactionResult.ToString() + ";" + Amount.ToString() + ";" + InvoiceNumber.ToString(), false, false);

                    WriteLog(string.Format("Payment Failed" + ";" + m_lastTransactionResult.ToString() + ";" + Amount.ToString() + ";" + InvoiceNumber.ToString()));
                    m_displayText = "Die Zahlung konnte nicht duchgeführt werden\n" + m_lastResultDescription;
                    Display.Invoke(this, new DisplayEventArgs(m_displayText));
                }
                else
                {
                    Random lRnd = new Random();
                    // Draws 0 to 7 out of 0 to 9 request a signature, so about eight in ten
                    // successful payments need one.
                    m_signature = lRnd.Next(0, 10) < 8;
                    m_transactionId = Guid.NewGuid().ToString();
                    // The receipt texts built here go only into the result object; the
                    // MerchantReceipt and CustomerReceipt properties keep the empty values set by
                    // ClearReceipts.
                    r = new CardPaymentResult(InvoiceNumber, Amount, InvoiceNumber.ToString(), InvoiceNumber.ToString(), m_transactionId, "Haendlerbeleg\n"+ DateTime.Now.ToString()+ "\n" + InvoiceNumber.ToString() + "\n" + m_transactionId, "Kundenbeleg\n" + DateTime.Now.ToString()+ "\n" + InvoiceNumber.ToString() + "\n" + m_transactionId, "OK;", true, m_signature);
                    // The Pan field receives the generated GUID transaction id.
                    r.Pan = r.TransactionId;
                    WriteLog(string.Format("Payment OK" + ";" + m_lastTransactionResult.ToString() + ";" + Amount.ToString() + ";" + InvoiceNumber.ToString()));
                    m_displayText = "Payment OK\n" + m_lastResultDescription;
                    Display.Invoke(this, new DisplayEventArgs(m_displayText));

                    m_amountpayed = Amount;
                }
     
                // Without a subscriber the task throws; SendPayment does not await the task, so
                // that exception never reaches SendPayment's caller.
                if (PaymentFinished != null)
                {
                    PaymentFinished.Invoke(this, new PaymentFinishedEventArgs(r));
                }
                else
                {
                    throw new NotImplementedException("no event is subscribed to payment finished on test terminal");
                }
            });

            return;
        }

        /// <summary>
        /// Resets per-transaction output only; m_lastTransactionResult, m_displayText and
        /// m_lastResultDescription are left untouched.
        /// </summary>
        public void ClearReceipts()
        {
            m_customerReceipt = "";
            m_merchantReceipt = "";
            m_endOfDayText = "";
            m_cardType = "";
            m_signature = false;
            m_cardDescription = "";
            m_cardText = "";
            m_transactionId = "";
            m_currentInvoiceNr = 0;
            m_amountpayed = 0;
        }

        /// <summary>
        /// Appends one line to a file per day named with the yyyyMMdd date, e.g. a payment request
        /// of 250 for invoice 42 writes "&lt;timestamp&gt;;RequestPayment;;250;42". Does nothing
        /// without a log path.
        /// </summary>
        private void WriteLog(string sLogLine)
        {
            if (m_logPath.Length > 0)
            {
                var logTimestamp = DateTime.Now;

                // FileShare.ReadWrite lets other readers and writers open the log while this
                // stream has it open.
                using (var lStream = new FileStream(m_logPath + @"EASYBPI_PROTOKOLL_" + logTimestamp.ToString("yyyyMMdd") + ".txt", FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                {
                    // Encoded as ASCII, so characters outside ASCII, such as umlauts, are written
                    // as '?'.
                    byte[] lbValue = Encoding.ASCII.GetBytes(logTimestamp.ToString("dd.MM.yyyy HH:mm:ss.fff") + ";" + sLogLine + "\r\n");
                    lStream.Write(lbValue, 0, lbValue.Length);
                    lStream.Close();
                }
            }
        }

        /// <summary>
        /// Writes the content under the log directory, replacing any file of that name; skipped
        /// when no log path is set.
        /// </summary>
        private void BackupTicket(string FileName, string FileContent)
        {
            if (!String.IsNullOrEmpty(m_logPath))
            {
                System.IO.File.WriteAllText((m_logPath + FileName), FileContent);
            }
        }
    }
}
