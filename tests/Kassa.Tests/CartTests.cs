// The web page's sale (002): items found by search and scan, the cart edited, paid and billed through WebTouchInterop,
// as the page calls it (host object "wbv"); the bill lands in the local database. Runs under xvfb-run.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using privitix.classes;
using privitix.classes.interop;
using System.Windows.Forms;
using Xunit;

namespace Kassa.Tests
{
    [Collection("Till")]
    public class CartTests
    {
        private readonly Page m_page;

        // the restaurant's data loaded, Anna logged in and an empty bill without table, as the page starts a sale
        public CartTests(TillFixture till) => m_page = till.LoadDataAndLogIn();

        [Fact]
        public void Sale_paid_in_cash_becomes_an_invoice_with_its_items_payments_and_taxes()
        {
            m_page.Call(w => w.AddItemToCartById(201, 2, false)); // Wiener Schnitzel 14,90 at 10 %
            m_page.Call(w => w.AddItemToCartById(501, 1, false)); // Märzen 4,80 at 20 %
            Assert.Equal(34.60m, GlobalVars.Billing.Total);
            using (var d = new Dialogs())
            {
                m_page.Call(w => w.BillingButtonClicked(GlobalVars.ButtonActions.Rechnung));
                Assert.Empty(d.Texts);
            }
            Assert.Contains(m_page.Js, j => j.StartsWith("renderPaymentCategories(") && j.Contains("\"bar\""));

            m_page.Call(w => w.AddPaymentToCart(1, 34.60));
            using (var errors = new LoggedErrors())
            using (var d = new Dialogs())
            {
                Assert.True(m_page.Call(w => w.CreateBill()));
                Assert.Empty(d.Texts);
                System.Threading.Thread.Sleep(2000); // the receipt's print and the messages run on after the bill
                Assert.Empty(errors.Texts);
            }

            Assert.Equal(0, GlobalVars.Billing.CurrentCart.ItemCount);
            long nr = GlobalVars.Billing.LastSavedInvoiceNr;
            Assert.Equal(34.60m, System.Convert.ToDecimal(GlobalVars.DataBase.ExecuteScalar("SELECT SUM(Amount) FROM tInvoiceContactPayments p JOIN tInvoiceContact i ON i.ID_InvoiceContact=p.ID_InvoiceContact WHERE i.ID_Invoice=" + nr)));
            var sold = GlobalVars.DataBase.ExecuteGetDataTable("SELECT ID_BuffetMenue, pieces, spprice FROM tBuffetMenueSold WHERE ID_Invoice=" + nr + " ORDER BY ID_BuffetMenue");
            Assert.Equal(new[] { "201 2 29.80", "501 1 4.80" }, sold.Rows.Cast<System.Data.DataRow>().Select(r => $"{r[0]} {System.Convert.ToDecimal(r[1]):0} {System.Convert.ToDecimal(r[2]):0.00}"));
        }

        [Theory]
        [InlineData("2100501007504", "weight", 0.75)]   // PLU 501 weighed: 0,750 kg
        [InlineData("2200501012345", "grossPrice", 12.34)] // PLU 501 priced: 12,34
        [InlineData("2800501000037", "pieces", 3)]     // PLU 501 counted: 3 pieces
        public void Scanned_in_store_codes_give_the_item_of_their_plu_with_weight_price_or_pieces(string ean, string field, double value)
        {
            var item = JObject.Parse(m_page.Call(w => w.GetCartItemByEanJson(ean)));
            Assert.Equal("Märzen 0,5l", (string)item["description"]);
            Assert.Equal((decimal)value, (decimal)item[field]);
        }

        [Fact]
        public void Search_finds_items_by_name_an_unknown_code_finds_none_and_tells_the_cashier()
        {
            m_page.Call(w => w.SearchItems("schnitzel"));
            Assert.StartsWith("renderFoundItems(", m_page.Last);
            Assert.Contains("Wiener Schnitzel vom Schwein", m_page.Last);
            Assert.DoesNotContain("Märzen", m_page.Last);

            var errors = new List<string>();
            Billing.BillingErrorEventHandler onError = (s, e) => errors.Add(e.Message);
            GlobalVars.Billing.BillingErrorOccurred += onError;
            try { Assert.Null(m_page.Call(w => w.GetCartItemByEanJson("9001234567890"))); }
            finally { GlobalVars.Billing.BillingErrorOccurred -= onError; }
            Assert.Equal(new[] { "Zu diesem EAN-Code wurde kein Artikel gefunden." }, errors);
        }

        [Fact]
        public void Quantities_deletes_and_side_dishes_change_the_total_and_its_tax_split()
        {
            m_page.Call(w => w.AddItemToCartById(201, 1, false));      // Wiener Schnitzel 14,90 at 10 %
            m_page.Call(w => w.AddItemToCartById(403, 1, true));       // Cola 3,80 at 20 % as its side dish
            m_page.Call(w => w.AddItemToCartById(501, 1, false));      // Märzen 4,80 at 20 %
            var items = GlobalVars.Billing.CurrentCart.Items;
            m_page.Call(w => w.UpdateItemFromCart(items[0].Uid, 3, null)); // the side dish follows its main item
            Assert.Equal(new[] { 3m, 3m, 1m }, items.Select(i => i.Pieces));
            Assert.Equal(3 * 14.90m + 3 * 3.80m + 4.80m, GlobalVars.Billing.Total);
            var taxes = GlobalVars.Billing.CurrentCart.GetTaxList().GetList().ToDictionary(t => t.TaxValue, t => t.GrossAmount);
            Assert.Equal(44.70m, taxes[10]);
            Assert.Equal(16.20m, taxes[20]);

            m_page.Call(w => w.DeleteItemFromCart(items[0].Uid));      // the main item takes its side dish
            Assert.Equal(new[] { 501 }, GlobalVars.Billing.CurrentCart.Items.Select(i => i.Id));
            Assert.Equal(4.80m, GlobalVars.Billing.Total);
        }

        [Theory]
        [InlineData(10.00, 4.90)]  // less than the total
        [InlineData(20.00, -5.10)] // more: the page books the cash given less the change
        public void A_payment_other_than_the_total_does_not_close_the_bill(double paid, double open)
        {
            m_page.Call(w => w.AddItemToCartById(201, 1, false));
            m_page.Call(w => w.AddPaymentToCart(1, paid));
            long last = GlobalVars.Billing.LastSavedInvoiceNr;
            using (var d = new Dialogs())
            {
                m_page.Call(w => w.CreateBill());
                Assert.NotEmpty(d.Texts);
            }
            Assert.Equal(last, GlobalVars.Billing.LastSavedInvoiceNr);
            Assert.Equal(1, GlobalVars.Billing.CurrentCart.ItemCount);
            Assert.Equal((decimal)open, GlobalVars.Billing.FinalTotal);
        }

        [Fact]
        public void A_rebate_button_lowers_the_items_booked_after_it()
        {
            m_page.Call(w => w.RebateButtonClicked(1000)); // 10 %
            m_page.Call(w => w.AddItemToCartById(201, 1, false));
            Assert.Equal(13.41m, GlobalVars.Billing.Total); // 14,90 less 10 %
        }

        [Fact]
        public void Voucher_info_takes_the_scanners_prefix_and_suffix_off_and_asks_the_central_service()
        {
            string code = GlobalVars.WebTransfer.CreateVoucher(1, 25m); // as the bill hands a voucher out
            m_page.Call(w => w.GetVoucherInfo(GlobalVars.Setting.EANPrefix + code + GlobalVars.Setting.EANSuffix));
            Assert.Matches(@"^setVoucherInfo\(25(\.0+)?\);$", m_page.Last);
            m_page.Call(w => w.GetVoucherInfo(code.Substring(0, 3))); // shorter than a voucher code: not asked for
            Assert.Matches(@"^setVoucherInfo\(0(\.0+)?\);$", m_page.Last);
        }

    }
}
