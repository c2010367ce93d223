// Stand-in for the Hobex ECR terminal library: the members that 001's HobexApi driver calls. The terminal is
// simulated in the process: a purchase or cancel is declined unless a test's own call has set StandIn.Approve;
// the batch close answers with the totals of the purchases and cancels it approved since the last close.
using System;
using System.Globalization;

namespace Hobex.ECR.Terminal
{
    /// <summary>Switch of the simulated terminal: approve purchases and cancels (default: decline).</summary>
    public static class StandIn
    {
        public static bool Approve { get; set; }
    }

    public class Response
    {
        public bool IsOk { get; set; }
        public string CustomerReceipt { get; set; }
        public string MerchantReceipt { get; set; }
        public string ResponseText { get; set; }
        public string ReceiptNo { get; set; }
        public string ReconciliationData { get; set; }
    }

    public abstract class ECRBase
    {
        private int m_nextId;
        private int m_count;
        private double m_total;
        private bool m_open;

        protected ECRBase(string connection) { Connection = connection; }

        /// <summary>How the client reaches its terminal (protocol and address).</summary>
        public string Connection { get; }

        public string Language { get; set; } = "DE";
        public string LastTransactionID { get; private set; }

        public void OpenCommunication() { m_open = true; }
        public void CloseCommunication() { m_open = false; }
        public void Logon() { m_open = true; }

        public string newTransactionId()
        {
            m_nextId++;
            return DateTime.Now.ToString("yyyyMMdd") + m_nextId.ToString("0000");
        }

        public Response Purchase(string transactionId, double amount)
        {
            return Book("KAUF", transactionId, amount);
        }

        public Response Cancel(double amount, string transactionId)
        {
            return Book("STORNO", transactionId, -amount);
        }

        public Response CloseBatch()
        {
            var r = new Response { IsOk = true, ResponseText = "OK", ReconciliationData = "ABSCHLUSS Anzahl " + m_count + " Summe EUR " + m_total.ToString("0.00", CultureInfo.InvariantCulture) };
            m_count = 0;
            m_total = 0;
            return r;
        }

        private Response Book(string kind, string transactionId, double amount)
        {
            if (!m_open)
                return new Response { IsOk = false, ResponseText = "keine Verbindung zum Terminal" };
            if (!StandIn.Approve)
                return new Response { IsOk = false, ResponseText = "abgelehnt" };
            m_count++;
            m_total += amount;
            LastTransactionID = transactionId;
            string text = kind + " EUR " + Math.Abs(amount).ToString("0.00", CultureInfo.InvariantCulture) + " TX " + transactionId;
            return new Response { IsOk = true, ResponseText = "OK", ReceiptNo = m_count.ToString(), CustomerReceipt = "KUNDENBELEG\r\n" + text, MerchantReceipt = "HAENDLERBELEG\r\n" + text };
        }
    }
}

namespace Hobex.ECR.Terminal.ZVT
{
    public class ZVTClient : ECRBase
    {
        public ZVTClient() : base("ZVT") { }
        public ZVTClient(string ip, int port, int timeout3, int timeout4, string configByte) : base("ZVT " + ip + ":" + port) { }
        public ZVTClient(string ip, int baud, int stopbits, int timeout3, int timeout4, string configByte) : base("ZVT " + ip + " " + baud + " baud") { }
    }
}

namespace Hobex.ECR.Terminal.Tecs
{
    public class TecsClient : ECRBase
    {
        public TecsClient() : base("Tecs") { }
        public TecsClient(string terminalId, string password, string ip, int port, int timeout, bool ssl, string language) : base("Tecs " + terminalId + "@" + ip + ":" + port) { Language = language; }
    }
}
