// The hotel next to the restaurant (002's vallania/classes/cloudbed, the hotel system's stand-in stubs/Cloudbed with its
// hotel.txt): a room charge posts the cart to a checked-in guest's reservation and pays it with the hotel payment (payment
// category 9 of stubs/DataExchange's restaurant.txt); a check-out's transactions come into the cart to be billed;
// runs under xvfb-run.
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Newtonsoft.Json.Linq;
using privitix.classes;
using Xunit;

namespace Kassa.Tests
{
    /// <summary>
    /// Shares the "Till" collection and its fixture with the other till tests, which keeps them
    /// from running in parallel.
    /// </summary>
    [Collection("Till")]
    public class HotelTests : IDisposable
    {
        /// <summary>
        /// Passed to AddPaymentToCart and expected again as ID_ContactPaymentCategory of the stored
        /// bill payment.
        /// </summary>
        private const int HOTEL_PAYMENT = 9;
        private readonly Page m_page;

        /// <summary>
        /// Every test starts logged in with loaded data; calls to the page's methods go through
        /// m_page.Call.
        /// </summary>
        public HotelTests(TillFixture till)
        {
            m_page = till.LoadDataAndLogIn();
        }

        /// <summary>
        /// Deletes any bill left in the cart and clears the user, so the next test in the
        /// collection starts empty.
        /// </summary>
        public void Dispose()
        {
            m_page.Call(w => GlobalVars.Billing.DeleteBill());
            GlobalVars.CurrentUser = null;
        }

        [Fact]
        public void A_room_charge_posts_the_cart_to_the_guests_reservation_and_pays_it_with_the_hotel_payment()
        {
            m_page.Call(w => w.AddItemToCartById(201, 1, false));
            m_page.Call(w => w.AddItemToCartById(501, 2, false));
            // 14.90 for item 201 plus 2 × 4.80 for item 501 (9.60) gives 24.50.
            Assert.Equal(24.5m, GlobalVars.Billing.FinalTotal);
            using (var dialogs = new Dialogs())
            {
                // the hotel payment chosen: first the guests in house, nothing paid yet
                m_page.Call(w => w.AddPaymentToCart(HOTEL_PAYMENT, (double)GlobalVars.Billing.FinalTotal));
                var rooms = Rendered("openRoomReservationDialog(");
                Assert.Equal(new[] { "Zimmer 12 Maria Huber 4711001", "Zimmer 14 Jan de Vries 4711002" },
                    rooms.Select(r => r["roomName"] + " " + r["customerName"] + " " + r["reservationId"]));
                // Choosing the hotel payment only opens the room list; no payment is added until a
                // reservation is clicked.
                Assert.Empty(GlobalVars.Billing.CurrentCart.Payments);

                m_page.Call(w => w.RoomReservationClicked("4711001"));
                // The booking finishes asynchronously, so the test polls up to 100 × 100 ms for
                // the cart to empty.
                for (int i = 0; i < 100 && GlobalVars.Billing.CurrentCart.ItemCount > 0; i++)
                    Thread.Sleep(100);
                Assert.Equal(0, GlobalVars.Billing.CurrentCart.ItemCount);
                // A successful booking shows no message dialog.
                Assert.Empty(dialogs.Texts);
            }
            // The invoice with the highest ID is taken as the one this booking just wrote.
            string invoice = Convert.ToString(GlobalVars.DataBase.ExecuteScalar("SELECT TOP 1 ID_InvoiceContact FROM tInvoiceContact ORDER BY ID_InvoiceContact DESC"));
            var payment = GlobalVars.DataBase.ExecuteGetDataTable("SELECT ID_ContactPaymentCategory, Amount FROM tInvoiceContactPayments WHERE ID_InvoiceContact=" + invoice).Rows.Cast<System.Data.DataRow>().Single();
            Assert.Equal(HOTEL_PAYMENT, Convert.ToInt32(payment["ID_ContactPaymentCategory"]));
            Assert.Equal(24.5m, Convert.ToDecimal(payment["Amount"]));
            // The room name is stored as the invoice's request number.
            Assert.Equal("Zimmer 12", Convert.ToString(GlobalVars.DataBase.ExecuteScalar("SELECT RequestNr FROM tInvoiceContactRequestNrs WHERE ID_InvoiceContact=" + invoice)));

            // the hotel booked the lines on the guest's reservation
            var booked = HotelTransactions("4711001").Where(t => (string)t["transactionCategory"] == "custom_item");
            Assert.Equal(new[] { "Wiener Schnitzel vom Schwein 1 14.90", "Märzen 0,5l 2 9.60" },
                booked.Select(t => t["description"] + " " + (decimal)t["quantity"] + " " + ((decimal)t["amount"]).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)));
        }

        [Fact]
        public void A_cart_whose_lines_the_hotel_cannot_take_whole_is_not_charged_to_the_room()
        {
            m_page.Call(w => w.AddItemToCartById(201, 1.5, false)); // the hotel takes whole pieces only: 1 x 14.90 is not 22.35
            using (var dialogs = new Dialogs())
            {
                // The reservation dialog must appear before a room can be clicked; its content is
                // not checked here.
                m_page.Call(w => w.AddPaymentToCart(HOTEL_PAYMENT, (double)GlobalVars.Billing.FinalTotal));
                Rendered("openRoomReservationDialog(");
                m_page.Call(w => w.RoomReservationClicked("4711002"));
                // A failed booking shows an error dialog, which the test waits for for up to about
                // 10 seconds.
                for (int i = 0; i < 100 && dialogs.Texts.Count == 0; i++)
                    Thread.Sleep(100);
                Assert.Contains(dialogs.Texts, t => t.Contains("Die Buchung auf die Zimmerreservierung ist fehlgeschlagen"));
            }
            // After the failure the line stays in the cart, no payment is added, and the hotel has
            // no custom_item on the reservation.
            Assert.Equal(1, GlobalVars.Billing.CurrentCart.ItemCount);
            Assert.Empty(GlobalVars.Billing.CurrentCart.Payments);
            Assert.DoesNotContain(HotelTransactions("4711002"), t => (string)t["transactionCategory"] == "custom_item");
        }

        [Fact]
        public void A_check_outs_transactions_come_into_the_cart_and_once_billed_it_is_no_longer_offered()
        {
            // The GetCloudbedTransaction button opens a list of checked-out reservations.
            m_page.Call(w => w.MoreButtonClicked(GlobalVars.ButtonActions.GetCloudbedTransaction));
            Assert.Equal(new[] { "4710950 Zimmer 21" }, Rendered("openRoomCheckOutDialog(").Select(r => r["reservationId"] + " " + r["roomName"]));

            m_page.Call(w => w.CheckOutClicked("4710950"));
            // Waits until the cart has been pushed to the page before reading it.
            Rendered("setCurrentCart(");
            // the restaurant's lines of the stay; the payment and the deleted line stay away
            Assert.Equal(new[] { "Frittatensuppe 2 4.90", "Zweigelt 1/8 3 4.20" },
                GlobalVars.Billing.CurrentCart.Items.Select(i => i.Description + " " + i.Pieces + " " + i.GrossPrice.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)));
            // The prices are per piece: 2 × 4.90 + 3 × 4.20 = 9.80 + 12.60 = 22.40.
            Assert.Equal(22.4m, GlobalVars.Billing.FinalTotal);

            // Paying in full with payment category 1 lets CreateBill succeed.
            m_page.Call(w => w.AddPaymentToCart(1, (double)GlobalVars.Billing.FinalTotal));
            Assert.True(m_page.Call(w => w.CreateBill()));
            // The recorded calls are cleared so that Rendered finds the new dialog call and not
            // the one from before billing.
            lock (m_page.Js) m_page.Js.Clear();
            m_page.Call(w => w.MoreButtonClicked(GlobalVars.ButtonActions.GetCloudbedTransaction));
            // The dialog is called again, but without a list of check-outs, so Rendered returns an
            // empty array.
            Assert.Empty(Rendered("openRoomCheckOutDialog("));
        }

        // what the page got from a call that goes on without the page waiting (async void), e.g. openRoomReservationDialog([...])
        private JArray Rendered(string function)
        {
            // Polls up to 300 × 100 ms, taking the latest recorded call that starts with the
            // function name; Js is read under its lock.
            for (int i = 0; i < 300; i++)
            {
                string js;
                lock (m_page.Js) js = m_page.Js.LastOrDefault(j => j.StartsWith(function));
                if (js != null)
                    return js.StartsWith(function + "[") ? JArray.Parse(js.Substring(function.Length).TrimEnd(';', ')')) : new JArray();
                Thread.Sleep(100);
            }
            // If the call never appears, the test fails with this exception instead of hanging.
            throw new TimeoutException(function + " did not come");
        }

        private static JArray HotelTransactions(string reservationId)
        {
            using (var http = new HttpClient())
            {
                // Requests the reservation's transactions with the API key from the settings,
                // blocks on the result, and returns the "data" array of the JSON answer.
                http.DefaultRequestHeaders.Add("x-api-key", GlobalVars.Setting.CloudBedApiKey);
                return (JArray)JObject.Parse(http.GetStringAsync(GlobalVars.Setting.CloudBedApiUrl + "getTransactions?reservationID=" + reservationId).Result)["data"];
            }
        }
    }
}
