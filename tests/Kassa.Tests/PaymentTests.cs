// The web page's payments (002) through WebTouchInterop, as the page calls it (host object "wbv"): a bill paid on the
// card terminal (the SIX TimApi stand-in, Paymentcardtype tim), the terminal's day close, a bill paid from the credit
// of the customer card (the KT2 reader stand-in, cardtype kt2) and a voucher sold and paid with. Runs under xvfb-run.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using privitix.classes;
using privitix.classes.interop;
using Xunit;

namespace Kassa.Tests
{
    [Collection("Till")]
    public class PaymentTests
    {
        private readonly Page m_page;

        // the restaurant's data loaded, Anna logged in and an empty bill without table, as the page starts a sale
        public PaymentTests(TillFixture till) => m_page = till.LoadDataAndLogIn();

        [Fact]
        public void Bill_paid_on_the_card_terminal_declined_once_then_approved_keeps_the_terminals_receipt()
        {
            m_page.Call(w => w.AddItemToCartById(201, 1, false)); // Wiener Schnitzel 14,90
            m_page.Call(w => w.AddPaymentToCart(2, 14.90));        // Bankomat: the card terminal
            long last = GlobalVars.Billing.LastSavedInvoiceNr;
            using (var d = new Dialogs())
            {
                SIX.TimApi.StandIn.Approve = false;
                Assert.True(m_page.Call(w => w.CreateBill()));
                WaitForBillEnd();
            }
            lock (m_page.Js) Assert.Contains(m_page.Js, j => j.Contains("TRANSAKTION FEHLGESCHLAGEN"));
            Assert.Equal(last, GlobalVars.Billing.LastSavedInvoiceNr);
            Assert.Equal(1, GlobalVars.Billing.CurrentCart.ItemCount);

            using (var d = new Dialogs())
            {
                SIX.TimApi.StandIn.Approve = true;
                try
                {
                    Assert.True(m_page.Call(w => w.CreateBill()));
                    WaitForBillEnd();
                }
                finally { SIX.TimApi.StandIn.Approve = false; }
                Assert.Empty(d.Texts);
            }
            long nr = GlobalVars.Billing.LastSavedInvoiceNr;
            Assert.NotEqual(last, nr);
            Assert.Equal(0, GlobalVars.Billing.CurrentCart.ItemCount);
            var receipt = GlobalVars.DataBase.ExecuteGetDataTable("SELECT CustomerReciept, MerchantReciept FROM tInvoiceContactTerminalReciepts WHERE ID_Invoice=" + nr);
            Assert.Equal(1, receipt.Rows.Count);
            Assert.Contains("DEBIT EUR 14.90 Ref ", (string)receipt.Rows[0][0]); // the bill's amount, sent to the terminal
            Assert.StartsWith("HAENDLERBELEG", (string)receipt.Rows[0][1]);
        }

        [Fact]
        public void Day_close_from_the_admin_menu_ends_with_the_terminals_report_of_the_payments_since_its_last()
        {
            Assert.True(m_page.Call(w => w.LoginUser("Chefin", "9999"))); // the day close right
            GlobalVars.DataBase.ExecuteNonQuery("DELETE FROM tOpenTables; DELETE FROM tOpens"); // no table left open, which refuses a day close
            DateTime now = DateTime.Now, minute = now.Date.AddHours(now.Hour).AddMinutes(now.Minute); // saved to the minute
            DayClose(); // the terminal's last close
            Assert.True(m_page.Call(w => w.LoginUser("Chefin", "9999")));
            SIX.TimApi.StandIn.Approve = true;
            try
            {
                for (int i = 0; i < 2; i++) // two bills paid on the terminal, each on a connection of its own (PaymentAutoClose)
                {
                    m_page.Call(w => w.AddItemToCartById(201, 1, false));
                    m_page.Call(w => w.AddPaymentToCart(2, 14.90));
                    using (new Dialogs())
                        Assert.True(m_page.Call(w => w.CreateBill()));
                    WaitForBillEnd();
                }
            }
            finally { SIX.TimApi.StandIn.Approve = false; }

            Assert.Matches(@"^TAGESABSCHLUSS Terminal \S* Transaktionen 2$", DayClose().Trim());
            Assert.True(GlobalVars.Setting.LastPaymentControllDayClose >= minute); // saved: the next auto close does not run it again
        }

        /// <summary>The day close from the admin menu, through the stock count as the restaurant asks, up to the terminal's
        /// report and the close's end; the report.</summary>
        private string DayClose()
        {
            string logs = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\WBV\KASSA\logs\";
            Func<string[]> reports = () => Directory.Exists(logs) ? Directory.GetFiles(logs, "PaymentDayClose_*.log") : new string[0];
            DateTime started = DateTime.Now; // a report is named to the second: a close in the same second as one before rewrites it
            Func<string[]> written = () => reports().Where(f => File.GetLastWriteTime(f) >= started).ToArray();
            lock (m_page.Js) m_page.Js.Clear();
            using (new Dialogs())
            {
                m_page.Call(w => w.MoreButtonClicked(GlobalVars.ButtonActions.DayClose));
                bool counted = false;
                var watch = Stopwatch.StartNew();
                while (written().Length == 0 || GlobalVars.Billing.RunningBill) // the report, then the close's end
                {
                    Assert.True(watch.Elapsed < TimeSpan.FromSeconds(60), "the day close wrote no terminal report");
                    bool stock;
                    lock (m_page.Js) stock = m_page.Js.Contains("openStock(true);");
                    if (stock && !counted) // the restaurant counts its stock at the day close: the list confirmed as it is
                    {
                        m_page.Call(w => w.GetStock(true));
                        m_page.Call(w => w.SubmitStockCheck());
                        counted = true;
                    }
                    Thread.Sleep(200);
                }
            }
            return File.ReadAllText(written().Single());
        }

        [Fact]
        public void Bill_paid_from_the_customer_cards_credit_debits_the_card_and_becomes_an_invoice()
        {
            // the KT2 reader on COM1 (cardtype kt2, cardPort 1) holds Maria Huber's card 4711 with 50,00
            using (var card = new Kt2Card("COM1", "4711 5000"))
            {
                // the card read as SelectCustomerAsync reads it; that call itself is left out: its end makes an OleDbConnection
                // (the legacy screens' Access database, which Mono lacks), whose finalizer throws and ends the test process
                typeof(WebTouchInterop).GetField("_identityNr", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(m_page.Wbv, "4711");
                m_page.Call(w => w.GetCustomer(21)); // Maria Huber, IdentityNr 4711
                m_page.Call(w => w.AddItemToCartById(201, 1, false)); // Wiener Schnitzel 14,90
                m_page.Call(w => w.AddPaymentToCart(5, 14.90));        // Kundenkarte: from the card's credit
                long last = GlobalVars.Billing.LastSavedInvoiceNr;
                using (var d = new Dialogs())
                {
                    Assert.True(m_page.Call(w => w.CreateBill()));
                    Assert.Empty(d.Texts);
                }
                Assert.Equal("4711 3510", File.ReadAllText(card.File).Trim());
                Assert.False(GlobalVars.Billing.RunningBill);
                long nr = GlobalVars.Billing.LastSavedInvoiceNr;
                Assert.NotEqual(last, nr);
                Assert.Equal(14.90m, Convert.ToDecimal(GlobalVars.DataBase.ExecuteScalar("SELECT SUM(Amount) FROM tInvoiceContactPayments p JOIN tInvoiceContact i ON i.ID_InvoiceContact=p.ID_InvoiceContact WHERE p.ID_ContactPaymentCategory=5 AND i.ID_Invoice=" + nr)));
            } // the card leaves the reader
        }

        [Fact]
        public void Voucher_sold_gets_a_code_from_the_central_service_and_pays_a_later_bill()
        {
            m_page.Call(w => w.CreateVoucher(1, 25));          // a voucher of 25,00 (item PLU 901, CTRL:VoucherProductNr)
            m_page.Call(w => w.AddPaymentToCart(1, 25));       // paid in cash
            using (var d = new Dialogs())
            {
                Assert.True(m_page.Call(w => w.CreateBill()));
                Assert.Empty(d.Texts);
            }
            long sold = GlobalVars.Billing.LastSavedInvoiceNr;
            string code = (string)GlobalVars.DataBase.ExecuteScalar("SELECT ProductionInfo FROM tBuffetMenueSold WHERE ID_BuffetMenue=901 AND ID_Invoice=" + sold);
            Assert.Equal(25m, GlobalVars.WebTransfer.GetVoucherValue(code));

            m_page.Call(w => w.AddItemToCartById(201, 1, false)); // Wiener Schnitzel 14,90
            m_page.Call(w => w.PayoutVoucher(code));            // the voucher scanned at the payment
            m_page.Call(w => w.AddPaymentToCart(1, (double)GlobalVars.Billing.FinalTotal));
            using (var d = new Dialogs())
            {
                Assert.True(m_page.Call(w => w.CreateBill()));
                Assert.Empty(d.Texts);
            }
            long nr = GlobalVars.Billing.LastSavedInvoiceNr;
            Assert.NotEqual(sold, nr);
            Assert.Equal(0, GlobalVars.Billing.CurrentCart.ItemCount);
            Assert.Equal(25m, Convert.ToDecimal(GlobalVars.DataBase.ExecuteScalar("SELECT SUM(Amount) FROM tInvoiceContactPayments p JOIN tInvoiceContact i ON i.ID_InvoiceContact=p.ID_InvoiceContact WHERE p.ID_ContactPaymentCategory=4 AND i.ID_Invoice=" + nr)));
            Assert.Equal(0m, GlobalVars.WebTransfer.GetVoucherValue(code)); // redeemed
        }

        /// <summary>A terminal payment runs on after CreateBill returned; it ends with RunningBill false.</summary>
        private static void WaitForBillEnd()
        {
            var watch = Stopwatch.StartNew();
            while (GlobalVars.Billing.RunningBill)
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(60), "the terminal payment did not end");
                Thread.Sleep(100);
            }
        }
    }
}
