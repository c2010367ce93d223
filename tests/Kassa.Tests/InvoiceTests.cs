// The invoices of the web page's invoice screen (002): items of a sale, the cancel of an invoice, the change of payment
// category and the day close over the bills, through WebTouchInterop as the page calls it. Runs under xvfb-run.
using System;
using System.Linq;
using System.Windows.Forms;
using privitix.classes;
using Xunit;

namespace Kassa.Tests
{
    [Collection("Till")]
    public class InvoiceTests : IDisposable
    {
        private readonly Page m_page;

        // the restaurant's data loaded, Anna logged in and an empty bill without table, as the page starts a sale
        public InvoiceTests(TillFixture till) => m_page = till.LoadDataAndLogIn();

        public void Dispose()
        {
            m_page.Call(w => GlobalVars.Billing.DeleteBill(true));
            GlobalVars.DataBase.ExecuteNonQuery("DELETE FROM tOpenTables WHERE ID_Contact=21 OR ID_Table=9");
            GlobalVars.CurrentUser = null;
        }

        /// <summary>A sale paid in cash, for the customer when given, as the page books it; its invoice number.</summary>
        private long Sale(int? customer, params (int Id, bool SideDish)[] items)
        {
            if (customer != null)
                m_page.Call(w => w.GetCustomer(customer.Value));
            foreach (var item in items)
                m_page.Call(w => w.AddItemToCartById(item.Id, 1, item.SideDish));
            m_page.Call(w => w.AddPaymentToCart(1, (double)GlobalVars.Billing.Total));
            using (var d = new Dialogs())
                Assert.True(m_page.Call(w => w.CreateBill()), string.Join("|", d.Texts));
            return GlobalVars.Billing.LastSavedInvoiceNr;
        }

        private static string Scalar(string sql) => GlobalVars.DataBase.ExecuteScalar(sql);

        [Fact]
        public void Items_of_a_sale_go_to_the_page_with_their_pieces_price_and_tax()
        {
            m_page.Call(w => w.AddItemToCartById(201, 2, false)); // Wiener Schnitzel 14,90 at 10 %
            long nr = Sale(null, (501, false));                   // Märzen 4,80 at 20 %
            m_page.Call(w => w.GetInvoiceItems(nr));
            Assert.StartsWith("setInvoiceItems(", m_page.Last);
            var items = Newtonsoft.Json.Linq.JArray.Parse(m_page.Last.Substring("setInvoiceItems(".Length, m_page.Last.IndexOf(");renderInvoicePrintItems();") - "setInvoiceItems(".Length));
            Assert.Equal(new[] { "2 29.80 10 13.55", "1 4.80 20 4.00" }, // with the net price of a piece, to the cent
                items.OrderBy(i => (decimal)i["tax"]).Select(i => $"{(decimal)i["pieces"]:0} {(decimal)i["grossTotal"]:0.00} {(decimal)i["tax"]:0} {(decimal)i["netPrice"]:0.00}"));
        }

        [Theory]
        [InlineData(21, "ID_Contact=21")] // K0001's invoice goes back to K0001
        [InlineData(null, "ID_Table=9")]  // an invoice without table or customer goes to the cancel table "Storno"
        public void Cancel_books_a_negative_invoice_and_puts_the_items_back(int? customer, string back)
        {
            long nr = Sale(customer, (201, false), (403, true), (501, false)); // Wiener Schnitzel 14,90, Cola 3,80 as its side dish, Märzen 4,80
            using (new Dialogs(DialogResult.Yes))
                m_page.Call(w => w.CancelInvoice(nr));

            Assert.NotNull(Scalar("SELECT CanceledAt FROM tInvoiceContact WHERE ID_Invoice=" + nr));
            long cancel = GlobalVars.Billing.LastInvoiceNumber;
            Assert.NotEqual(nr, cancel);
            Assert.Equal(-23.50m, Convert.ToDecimal(Scalar("SELECT SUM(Amount) FROM tInvoiceContactPayments p JOIN tInvoiceContact i ON i.ID_InvoiceContact=p.ID_InvoiceContact WHERE i.ID_Invoice=" + cancel)));
            var sold = GlobalVars.DataBase.ExecuteGetDataTable("SELECT ID_BuffetMenue, pieces, spprice, SaleNr, IsSideDishFrom FROM tBuffetMenueSold WHERE ID_Invoice=" + cancel + " ORDER BY ID_BuffetMenue")
                .Rows.Cast<System.Data.DataRow>().ToList();
            Assert.Equal(new[] { "201 -1 -14.90", "403 -1 -3.80", "501 -1 -4.80" }, sold.Select(r => $"{r[0]} {Convert.ToDecimal(r[1]):0} {Convert.ToDecimal(r[2]):0.00}"));
            Assert.Equal(sold[0]["SaleNr"].ToString(), sold[1]["IsSideDishFrom"].ToString()); // the side dish of the cancel's own Schnitzel
            Assert.Equal("3", Scalar("SELECT COUNT(*) FROM tOpenTables WHERE " + back));
        }

        [Theory]
        [InlineData(GlobalVars.ButtonActions.PaymentCategory, "Zahlungsartwechsel")]
        [InlineData(GlobalVars.ButtonActions.SammelRechnung, "Sammelrechnung")]
        public void Collective_invoice_and_change_of_payment_category_book_the_invoices_off_and_on_again(GlobalVars.ButtonActions action, string code)
        {
            long a = Sale(21, (201, false)), b = Sale(21, (501, false)); // K0001, paid in cash: 14,90 and 4,80
            m_page.Call(w => GlobalVars.WebTransfer.SendInvoicesAsync(0L));
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            m_page.Call(w => w.GetInvoiceList(action, 21, 1, today, today));
            Assert.StartsWith("renderInvoicePaymentList(", m_page.Last);
            Assert.Contains("" + a, m_page.Last);
            Assert.Contains("" + b, m_page.Last);

            using (var d = new Dialogs())
            {
                m_page.Call(w => w.CreateInvoiceCollection(action, a + "," + b, 21, 1, 2)); // bar to Bankomat
                Assert.Contains("Erstellung der " + code + "\n war erfolgreich!", d.Texts);
            }
            var booked = GlobalVars.DataBase.ExecuteGetDataTable("SELECT r.RequestNr, i.ID_Person, p.ID_ContactPaymentCategory, p.Amount, (SELECT SUM(spprice) FROM tBuffetMenueSold s WHERE s.ID_Invoice=i.ID_Invoice) FROM tInvoiceContactRequestNrs r JOIN tInvoiceContact i ON i.ID_InvoiceContact=r.ID_InvoiceContact JOIN tInvoiceContactPayments p ON p.ID_InvoiceContact=i.ID_InvoiceContact WHERE r.RequestNote='" + a + "," + b + "' ORDER BY i.ID_Invoice, p.Amount");
            Assert.Equal(new[] { code + " Abbuchung|21|1|-14.90|-19.70", code + " Abbuchung|21|1|-4.80|-19.70", // the items and payments off
                                 code + " Gegenbuchung|21|2|4.80|19.70", code + " Gegenbuchung|21|2|14.90|19.70" },     // on again, paid by Bankomat
                booked.Rows.Cast<System.Data.DataRow>().Select(r => $"{r[0]}|{r[1]}|{r[2]}|{Convert.ToDecimal(r[3]):0.00}|{Convert.ToDecimal(r[4]):0.00}"));
            if (action == GlobalVars.ButtonActions.SammelRechnung) // a collected invoice is not offered again
            {
                m_page.Call(w => w.GetInvoiceList(action, 21, 1, today, today));
                Assert.StartsWith("renderInvoicePaymentList(", m_page.Last);
                Assert.DoesNotContain("" + a, m_page.Last);
            }
        }

        /// <summary>A day close as the page makes it: DayCloseAsync, then, the restaurant counting its stock at the day close
        /// (openStock(true)), the stock list confirmed as it is (SubmitStockCheck runs the close on, up to openDayClose).
        /// Whether the close came to the stock screen (it didn't when it found no bills).</summary>
        private bool DayClose(DateTime date)
        {
            lock (m_page.Js) m_page.Js.Clear();
            using (new Dialogs())
            {
                m_page.Call(w => w.DayCloseAsync(date));
                lock (m_page.Js)
                    if (!m_page.Js.Contains("openStock(true);"))
                        return false;
                m_page.Call(w => w.GetStock(true));
                m_page.Call(w => w.SubmitStockCheck());
                for (int i = 0; i < 300; i++, System.Threading.Thread.Sleep(200))
                    lock (m_page.Js)
                        if (m_page.Js.Contains("openDayClose();") && !GlobalVars.Billing.RunningBill) // the close ran to its end (terminal day close, transfer)
                            return true;
            }
            throw new TimeoutException("the day close did not end");
        }

        [Fact]
        public void Day_close_takes_a_bill_made_in_its_own_second()
        {
            Assert.True(m_page.Call(w => w.LoginUser("Chefin", "9999"))); // may close the day
            GlobalVars.DataBase.ExecuteNonQuery("DELETE FROM tOpenTables"); // tables other tests left open (the day close refuses them)
            DayClose(DateTime.Now); // the bills before closed, so only this one counts
            long nr = Sale(null, (501, false));
            var billed = (DateTime)GlobalVars.DataBase.ExecuteGetDataTable("SELECT InvoiceDate FROM tInvoiceContact WHERE ID_Invoice=" + nr).Rows[0][0];
            DateTime close = billed.AddTicks(-(billed.Ticks % TimeSpan.TicksPerSecond)).AddMilliseconds(999); // later in the same second
            Assert.True(DayClose(close)); // it found the bill
            Assert.NotNull(Scalar("SELECT ID_DayClose FROM tDayCloseInvoices WHERE ID_Invoice=" + nr));
        }
    }
}
