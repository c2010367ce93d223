// Stand-in for the bkeps42 payment terminal library: the EPS42_* calls of 001's EPS42 driver. The terminal is
// simulated: requests are queued and EPS42_WaitForResponses (the caller's background thread) works them off,
// writing state, display and receipts into the caller's variables and flagging what changed. A payment is
// declined (state aborted) unless a test's own call has set StandIn.Approve; a loyalty query answers the card
// in StandIn.CardId; each end-of-day settlement answers its report as merchant receipt.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace bkeps42
{
    /// <summary>Switches of the simulated terminal.</summary>
    public static class StandIn
    {
        public static bool Approve { get; set; }
        public static string CardId { get; set; }
    }

    public class Class1
    {
        private const int RESPONSE_STATE = 1, RESPONSE_DISPLAY = 2, RESPONSE_RECEIPT = 4;
        private const int IDLE = 0, IN_PROGRESS = 1, ABORTED = 2, SUCCESSFUL = 3;
        private const int OK = 0, NOT_OPEN = -1, BUSY = 1;

        private static BlockingCollection<string[]> s_requests;
        private static int s_settlements;
        private static string s_current;

        public static int EPS42_Init(int port, int baud, string logPath)
        {
            s_requests = new BlockingCollection<string[]>();
            return OK;
        }

        public static int EPS42_Close()
        {
            s_requests?.CompleteAdding();
            return OK;
        }

        public static int EPS42_SendPayment_RefNr(int amount, string reference)
        {
            return Queue("PAY", amount.ToString(), reference);
        }

        public static int EPS42_LoyaltyQuery()
        {
            return Queue("LOYALTY");
        }

        public static int EPS42_EndOfDay_Credit()
        {
            return Queue("CREDIT");
        }

        public static int EPS42_EndOfDay_Debit()
        {
            return Queue("DEBIT");
        }

        public static void EPS42_GetCardData(ref string cardType, ref string cardDescription, ref string cardText, ref int signature)
        {
            cardType = "DEMO";
            cardDescription = "Demokarte";
            cardText = "DEMO ****1234";
            signature = 0;
        }

        /// <summary>Returns when EPS42_Close is called.</summary>
        public static void EPS42_WaitForResponses(ref int changed, ref short eps48State, ref int eps42State, ref string display,
            ref string customerReceipt, ref string merchantReceipt, ref string origResponse)
        {
            BlockingCollection<string[]> requests = s_requests;
            eps48State = 1;
            foreach (string[] request in requests.GetConsumingEnumerable())
            {
                s_current = request[0];
                eps42State = IN_PROGRESS;
                bool success;
                if (request[0] == "PAY")
                {
                    decimal euro = int.Parse(request[1]) / 100m;
                    success = StandIn.Approve;
                    display = success ? "Zahlung erfolgt" : "Zahlung abgelehnt";
                    string text = "ZAHLUNG EUR " + euro.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " Ref " + request[2];
                    customerReceipt = success ? "KUNDENBELEG\r\n" + text : string.Empty;
                    merchantReceipt = success ? "HAENDLERBELEG\r\n" + text : string.Empty;
                    origResponse = success ? "00" : "05";
                }
                else if (request[0] == "LOYALTY")
                {
                    success = !string.IsNullOrEmpty(StandIn.CardId);
                    display = success ? "Karte gelesen" : "Keine Karte";
                    origResponse = success ? StandIn.CardId : string.Empty;
                    // the card data is there a moment before the state says so
                    Thread.Sleep(250);
                }
                else
                {
                    success = true;
                    display = "Abschluss";
                    merchantReceipt = (request[0] == "CREDIT" ? "ABSCHLUSS KREDIT " : "ABSCHLUSS DEBIT ") + (++s_settlements);
                }
                eps42State = success ? SUCCESSFUL : ABORTED;
                changed = RESPONSE_STATE | RESPONSE_DISPLAY | RESPONSE_RECEIPT;
                // The caller clears the flags when it has taken the answer; then the terminal is idle again.
                DateTime until = DateTime.Now.AddSeconds(1);
                while (changed != 0 && DateTime.Now < until)
                    Thread.Sleep(20);
                eps42State = IDLE;
                s_current = null;
            }
        }

        /// <summary>One settlement of a kind at a time: a repeated request while one waits or runs is refused as busy.</summary>
        private static int Queue(params string[] request)
        {
            if (s_requests == null || s_requests.IsAddingCompleted)
                return NOT_OPEN;
            if (request[0] == s_current && request[0] != "PAY" && request[0] != "LOYALTY")
                return BUSY;
            if (request[0] != "PAY" && request[0] != "LOYALTY")
                foreach (string[] waiting in s_requests)
                    if (waiting[0] == request[0])
                        return BUSY;
            s_requests.Add(request);
            return OK;
        }
    }
}
