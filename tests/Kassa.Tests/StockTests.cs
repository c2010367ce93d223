// The web page's stock screens (002): the stock list, the count at the day close and the goods order made from the stock
// list, through WebTouchInterop as the page calls it (host object "wbv"), on the restaurant's stock data (products with
// recipes, the store Lager as default stock place, the bar Schank, the supplier, the last stocktaking). Runs under xvfb-run.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using privitix;
using privitix.classes;
using Xunit;

namespace Kassa.Tests
{
    [Collection("Till")]
    public class StockTests
    {
        private const int Schnitzel = 201, Lager = 2, Meat = 1; // item, stock place and product (recipe: 1 Stk a plate)
        private const int Schank = 3, Beer = 3; // the bar and its beer, counted by its tap's counter (5 dl a glass)
        private readonly TillFixture m_till;
        private readonly Page m_page;

        public StockTests(TillFixture till)
        {
            m_till = till;
            m_page = till.LoadDataAndLogIn();
        }

        /// <summary>The stock list as the page gets it (setStock).</summary>
        private JObject Stock(bool ForDayClose = false)
        {
            lock (m_page.Js) m_page.Js.Clear();
            m_page.Call(w => w.GetStock(ForDayClose));
            string js = m_page.Js.Single(j => j.StartsWith("setStock("));
            return JObject.Parse(js.Substring("setStock(".Length, js.IndexOf(");render", StringComparison.Ordinal) - "setStock(".Length));
        }

        private static JObject Item(JObject Stock, int ProductId, int StockPlaceId) =>
            (JObject)Stock["stockItems"].Single(i => (int)i["productId"] == ProductId && (int)i["stockPlaceId"] == StockPlaceId);

        private void SellInCash(int ItemId, int Pieces)
        {
            m_page.Call(w => w.AddItemToCartById(ItemId, Pieces, false));
            m_page.Call(w => w.AddPaymentToCart(1, (double)GlobalVars.Billing.Total));
            using (var d = new Dialogs())
                Assert.True(m_page.Call(w => w.CreateBill()), string.Join("; ", d.Texts));
        }

        private static void Until(Func<bool> Done, string What)
        {
            var watch = Stopwatch.StartNew();
            while (!Done())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(60), What);
                Thread.Sleep(200);
            }
        }

        [Fact]
        public void The_stock_list_shows_the_last_count_plus_deliveries_less_what_the_recipes_of_the_sold_items_used()
        {
            var before = Item(Stock(), Meat, Lager);
            Assert.Equal("Gasthaus Zur Linde/Lager", (string)before["stockPlaceDescription"]);
            Assert.Equal("Karton", (string)before["orderUnit"]);

            SellInCash(Schnitzel, 3);

            var after = Item(Stock(), Meat, Lager);
            Assert.Equal((decimal)before["amount"] - 3, (decimal)after["amount"]);
            Assert.Equal((decimal)before["soldAmount"] - 3, (decimal)after["soldAmount"]);
            Assert.Equal((decimal)after["previousStock"] + (decimal)after["deliveredAmount"] + (decimal)after["soldAmount"], (decimal)after["amount"]);
        }

        [Fact]
        public void Counts_made_at_the_day_close_by_amount_and_by_counter_are_stored_in_its_stocktaking()
        {
            Assert.True(m_page.Call(w => w.LoginUser("Chefin", "9999"))); // the day close needs its right
            GlobalVars.DataBase.ExecuteNonQuery("DELETE FROM tOpenTables"); // tables other tests left open (the day close refuses them)
            SellInCash(Schnitzel, 1);
            using (var d = new Dialogs())
            {
                m_page.Call(w => w.MoreButtonClicked(GlobalVars.ButtonActions.DayClose));
                Until(() => { lock (m_page.Js) return m_page.Js.Contains("openStock(true);"); }, "no stock screen at the day close: " + string.Join("; ", d.Texts));

                var stock = Stock(true);
                var booked = Item(stock, Meat, Lager);
                decimal counted = Math.Floor((decimal)booked["amount"] / 10) - 1; // whole cartons (10 Stk), one fewer than booked
                m_page.Call(w => w.StockCorrectionSubmitted(Meat, Lager, counted, 0));
                decimal tap = (decimal)Item(stock, Beer, Schank)["counter"] + 3; // the tap (in dl) shows 0,3 l more than booked: no whole glass
                m_page.Call(w => w.StockCorrectionSubmitted(Beer, Schank, tap, 0));
                m_page.Call(w => w.SubmitStockCheck());
                Assert.Contains(m_page.Js, j => j.EndsWith("openCorrectionBooking();"));
                m_page.Call(w => w.SubmitCorrectionBooking());
                Until(() => { lock (m_page.Js) return m_page.Js.Contains("openDayClose();"); }, "the day close did not end: " + string.Join("; ", d.Texts));

                object amount = GlobalVars.DataBase.ExecuteScalar("SELECT p.amount FROM tProductStocktaking p JOIN tStockTaking s ON s.ID_Stocktaking=p.ID_Stocktaking"
                    + " WHERE s.note='ABRECHNUNG " + GlobalVars.CurrentDayClose + "' AND p.ID_Product=" + Meat + " AND p.ID_StockPlace=" + Lager);
                Assert.Equal(counted * 10, Convert.ToDecimal(amount));
                object counter = GlobalVars.DataBase.ExecuteScalar("SELECT p.Counter FROM tProductStocktaking p JOIN tStockTaking s ON s.ID_Stocktaking=p.ID_Stocktaking"
                    + " WHERE s.note='ABRECHNUNG " + GlobalVars.CurrentDayClose + "' AND p.ID_Product=" + Beer + " AND p.ID_StockPlace=" + Schank);
                Assert.Equal(tap, Convert.ToDecimal(counter));
            }
        }

        [Fact]
        public void A_goods_order_made_from_the_stock_list_is_stored_and_sent_to_the_central_service()
        {
            var stock = Stock();
            var meat = Item(stock, Meat, Lager);
            meat["isChecked"] = true;
            int orders = Directory.GetFiles(m_till.Received, "*_SendOrders.xml").Length;

            m_page.Call(w => w.OrderByStock(stock.ToString()));
            Assert.Contains(m_page.Js, j => j.Contains("openOrder(" + (int)GlobalVars.OrderCategory.GoodsIn + ");"));
            m_page.Call(w => w.SaveOrder(900)); // the supplier

            var order = GlobalVars.DataBase.ExecuteGetDataTable("SELECT o.ID_DeliveryContact, p.ID_StockPlace, p.deliveryamount FROM tOrder o JOIN tProductOrder p ON p.ID_Order=o.ID_Order"
                + " WHERE o.ID_Order=(SELECT MIN(ID_Order) FROM tOrder) AND p.ID_Product=" + Meat).Rows.Cast<System.Data.DataRow>().Single();
            Assert.Equal($"900 {Lager} 10", $"{order[0]} {order[1]} {Convert.ToDecimal(order[2]):0}"); // one carton (10 Stk) into the store
            Until(() => Directory.GetFiles(m_till.Received, "*_SendOrders.xml").Length > orders, "no order reached the central service");
            string sent = File.ReadAllText(Directory.GetFiles(m_till.Received, "*_SendOrders.xml").OrderBy(f => f, StringComparer.Ordinal).Last());
            Assert.Contains("ID_DeliveryContact&gt;900&lt;", sent);
            Assert.Contains("ID_Product&gt;" + Meat + "&lt;", sent);
        }

        [Fact]
        public void A_goods_order_saved_with_OK_on_the_order_screen_is_sent_to_the_central_service()
        {
            int orders = Directory.GetFiles(m_till.Received, "*_SendOrders.xml").Length;
            using (new Dialogs())
                // as frmTouchMe opens it for a goods order (Show instead of ShowDialog), on the window's thread
                m_page.Call(w =>
                {
                    var f = new frmOrder { OrderCategory = (int)GlobalVars.OrderCategory.GoodsIn };
                    f.Show();
                    Application.DoEvents();
                    // the meat's product button, then OK
                    var meat = ((touchme.uctouchme)f.Controls.Find("uctmProducts", true).Single()).GetLabel(Meat);
                    typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(meat, new object[] { EventArgs.Empty });
                    ((Button)f.Controls.Find("btnSaveOrder", true).Single()).PerformClick();
                });
            Until(() => Directory.GetFiles(m_till.Received, "*_SendOrders.xml").Length > orders, "no order reached the central service");
            string sent = File.ReadAllText(Directory.GetFiles(m_till.Received, "*_SendOrders.xml").OrderBy(f => f, StringComparer.Ordinal).Last());
            Assert.Contains("ID_Product&gt;" + Meat + "&lt;", sent);
        }
    }
}
