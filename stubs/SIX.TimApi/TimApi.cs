// Stand-in for the SIX TimApi SDK: the members that 001's TimApi driver calls. The terminal is simulated here:
// a transaction or balance runs on a worker thread, shows one display line and completes. A transaction is
// declined unless a test's own call has set StandIn.Approve; a balance (day close) always completes with a
// receipt that counts the terminal's approved transactions since its last one.
using System;
using System.Collections.Generic;
using System.Threading;

namespace SIX.TimApi
{
    /// <summary>Switch of the simulated terminal: approve transactions (default: decline).</summary>
    public static class StandIn
    {
        public static bool Approve { get; set; }
    }

    public static class Constants
    {
        public enum ConnectionStatus { NOT_CONNECTED, CONNECTED, LOGGED_IN }
        public enum TransactionType { DEBIT, CREDIT, REVERSAL }
        public enum ConnectionMode { IP, SERIAL }
        public enum Guides { RETAIL, TERMINAL_CUSTOMER_RECEIPT }
        public enum ResultCode { OK, DECLINED, TIM_SERVER_ERROR }
    }

    public class TerminalSettings
    {
        public Constants.ConnectionMode ConnectionMode { get; set; }
        public int ConnectionIPPort { get; set; }
        public string ConnectionIPString { get; set; }
        public string SerialPort { get; set; }
        public string TerminalId { get; set; }
        public bool AutoCommit { get; set; }
        public string LogComm { get; set; }
        public string LogStateMachine { get; set; }
        public string LogTerminal { get; set; }
        public string LogBackend { get; set; }
        public string LogDir { get; set; }
        public string IntegratorId { get; set; }
        public List<Constants.Guides> Guides { get; } = new List<Constants.Guides>();
    }

    public class TimException : Exception
    {
        public TimException(Constants.ResultCode resultCode) : base(resultCode.ToString()) { ResultCode = resultCode; }
        public Constants.ResultCode ResultCode { get; }
    }

    public class Amount
    {
        public Amount(decimal value, string currency) { DecValue = value; Currency = currency; }
        public decimal DecValue { get; }
        public string Currency { get; }
    }

    public class TransactionData
    {
        public string TransRef { get; set; }
        public DateTime TrxOriginalDate { get; set; }
        public string SixTrxRefNum { get; set; }
    }

    public class TransactionRequest
    {
        public Amount Amount { get; set; }
        public TransactionData TransactionData { get; set; }
    }

    public class TransactionInformation
    {
        public string TransRef { get; set; }
        public string SixTrxRefNum { get; set; }
        public int AcqId { get; set; }
        /// <summary>
        /// NeedsSignature always returns false in this stub, so no simulated transaction ever asks
        /// for a cardholder signature. In the real SDK the answer comes from how the cardholder was
        /// verified for that transaction.
        /// </summary>
        public bool NeedsSignature() { return false; }
    }

    public class Receipt
    {
        public string Value { get; set; }
    }

    public class PrintData
    {
        public string CardholderReceipt { get; set; }
        public string MerchantReceipt { get; set; }
        public List<Receipt> Receipts { get; } = new List<Receipt>();
    }

    public class TransactionResponse
    {
        public Constants.TransactionType TransactionType { get; set; }
        public TransactionInformation TransactionInformation { get; set; }
        public PrintData PrintData { get; set; }
        public Amount Amount { get; set; }
    }

    public class BalanceResponse
    {
        public PrintData PrintData { get; } = new PrintData();
    }

    public class TerminalStatus
    {
        public Constants.ConnectionStatus ConnectionStatus { get; set; }
        public List<string> DisplayContent { get; } = new List<string>();
    }

    public class Terminal : IDisposable
    {
        public class TransactionCompletedEventArgs : EventArgs
        {
            public TimException TimError { get; set; }
            public TransactionResponse TransactionResponse { get; set; }
        }

        public class BalanceCompletedEventArgs : EventArgs
        {
            public TimException Error { get; set; }
            public TimException TimError => Error;
            public BalanceResponse BalanceResponse { get; set; }
        }

        private readonly TerminalSettings m_settings;
        // the terminal's own counts, whichever connection made them: its transaction numbers and, per terminal id,
        // the approved transactions since its last day close
        private static int s_sequence;
        private static readonly Dictionary<string, int> s_sinceDayClose = new Dictionary<string, int>();

        public Terminal(TerminalSettings settings) { m_settings = settings; Released = false; }

        public event EventHandler<TerminalStatus> TerminalStatusChanged;
        public event EventHandler<TransactionCompletedEventArgs> TransactionCompleted;
        public event EventHandler<BalanceCompletedEventArgs> BalanceCompleted;

        public TerminalStatus TerminalStatus { get; } = new TerminalStatus();
        public TransactionData TransactionData { get; set; }

        /// <summary>
        /// Login only sets the status to LOGGED_IN. It opens no connection, ignores the settings
        /// and cannot fail. The real Login connects to the terminal as TerminalSettings say and
        /// reports failures as a TimException.
        /// </summary>
        public void Login() { TerminalStatus.ConnectionStatus = Constants.ConnectionStatus.LOGGED_IN; }
        public void Activate() { if (TerminalStatus.ConnectionStatus == Constants.ConnectionStatus.NOT_CONNECTED) Login(); }
        public void Logout() { TerminalStatus.ConnectionStatus = Constants.ConnectionStatus.CONNECTED; }
        public void Disconnect() { TerminalStatus.ConnectionStatus = Constants.ConnectionStatus.NOT_CONNECTED; }
        /// <summary>Number of transactions the caller has committed.</summary>
        public int Committed { get; private set; }
        /// <summary>
        /// Commit only counts calls, whatever AutoCommit says. In the real SDK, Commit confirms the
        /// pending transaction to the terminal.
        /// </summary>
        public void Commit() { Committed++; }
        public void Dispose() { Disconnect(); }
        /// <summary>True after TimApiDispose released the library's global state, until the next Terminal.</summary>
        public static bool Released { get; private set; }
        /// <summary>
        /// TimApiDispose only sets Released and frees nothing. In the real SDK it releases the
        /// library's global resources, after which terminals must not be used.
        /// </summary>
        public static void TimApiDispose() { Released = true; }

        public void TransactionAsync(Constants.TransactionType type, TransactionRequest request)
        {
            if (TerminalStatus.ConnectionStatus != Constants.ConnectionStatus.LOGGED_IN)
                throw new TimException(Constants.ResultCode.TIM_SERVER_ERROR);
            new Thread(() =>
            {
                ShowDisplay(type == Constants.TransactionType.REVERSAL ? "Storno" : "Karte bitte");
                var e = new TransactionCompletedEventArgs();
                if (!StandIn.Approve)
                    e.TimError = new TimException(Constants.ResultCode.DECLINED);
                else
                {
                    int nr = Interlocked.Increment(ref s_sequence);
                    lock (s_sinceDayClose)
                        s_sinceDayClose[m_settings.TerminalId ?? ""] = SinceDayClose() + 1;
                    decimal value = request.Amount?.DecValue ?? 0;
                    string text = type + " EUR " + value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " Ref " + request.TransactionData?.TransRef;
                    e.TransactionResponse = new TransactionResponse
                    {
                        TransactionType = type,
                        Amount = request.Amount ?? new Amount(0, "EUR"),
                        TransactionInformation = new TransactionInformation { TransRef = request.TransactionData?.TransRef, SixTrxRefNum = m_settings.TerminalId + nr.ToString("000000"), AcqId = 1 },
                        PrintData = new PrintData { CardholderReceipt = "KUNDENBELEG\r\n" + text, MerchantReceipt = "HAENDLERBELEG\r\n" + text },
                    };
                }
                TransactionCompleted?.Invoke(this, e);
            }).Start();
        }

        public void BalanceAsync()
        {
            new Thread(() =>
            {
                ShowDisplay("Tagesabschluss");
                var response = new BalanceResponse();
                int count;
                lock (s_sinceDayClose)
                {
                    count = SinceDayClose();
                    s_sinceDayClose[m_settings.TerminalId ?? ""] = 0;
                }
                response.PrintData.Receipts.Add(new Receipt { Value = "TAGESABSCHLUSS Terminal " + m_settings.TerminalId + " Transaktionen " + count });
                BalanceCompleted?.Invoke(this, new BalanceCompletedEventArgs { BalanceResponse = response });
            }).Start();
        }

        private int SinceDayClose() => s_sinceDayClose.TryGetValue(m_settings.TerminalId ?? "", out int count) ? count : 0;

        private void ShowDisplay(string line)
        {
            TerminalStatus.DisplayContent.Clear();
            TerminalStatus.DisplayContent.Add(line);
            TerminalStatusChanged?.Invoke(this, TerminalStatus);
        }
    }
}
