// The cashier's login, the tables and areas, the customers and the user's area settings as the web page works them through WebTouchInterop
// (002), on the restaurant of stubs/DataExchange (users Anna 1111, Bernd 2222, Chefin 9999 with all rights);
// runs under xvfb-run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using privitix.classes;
using privitix.classes.interop;
using vallania.api;
using Xunit;
using static Kassa.Tests.TillFixture;

namespace Kassa.Tests
{
    /// <summary>
    /// Tests of login, tables, customers and area settings that drive the till's web page interop
    /// through m_page.Call and then check the JavaScript calls the page receives (m_page.Js,
    /// m_page.Last), the GlobalVars state and the database. xUnit creates a new instance for each
    /// test, so the constructor and Dispose clear the cart before and after every test, and Dispose
    /// also clears the user and settings. The helpers Clear, Book, ItemsOnTable and Filter set up
    /// open tables and parse the JSON arguments out of those calls. The "Till" collection keeps
    /// these tests from running in parallel with the other till tests, which share the same
    /// GlobalVars.
    /// </summary>
    [Collection("Till")]
    public class TablesTests : IDisposable
    {
        /// <summary>
        /// The fixture's page. Each Call records the JavaScript it produces in Js, and Last is the
        /// most recent entry, so each assertion checks only the calls made just before it.
        /// </summary>
        private readonly Page m_page;

        /// <summary>
        /// Runs before each test, so a cart left by any earlier test is deleted before a new sale
        /// starts.
        /// </summary>
        public TablesTests(TillFixture till)
        {
            m_page = till.LoadData();
            m_page.Call(w => GlobalVars.Billing.DeleteBill()); // the cart of a test before, as a new sale starts
        }

        /// <summary>
        /// Clears the cart, logs out and calls ResetSettings after each test, so settings changed
        /// with Set and a logged-in user do not carry over into the next test.
        /// </summary>
        public void Dispose()
        {
            m_page.Call(w => GlobalVars.Billing.DeleteBill());
            GlobalVars.CurrentUser = null;
            GlobalVars.ResetSettings();
        }

        /// <summary>
        /// The cases are a right login, a lower-case name that still logs in as Bernd (so the name
        /// match ignores case), a wrong password and an empty password; a null loggedIn means the
        /// login must fail.
        /// </summary>
        [Theory]
        [InlineData("Anna", "1111", "Anna")]
        [InlineData("bernd", "2222", "Bernd")]
        [InlineData("Anna", "2222", null)]
        [InlineData("Chefin", "", null)]
        public void Cashier_logs_in_with_his_password_and_out(string name, string password, string loggedIn)
        {
            Set("m_lock_cashier", (bool?)true);
            Assert.Equal(loggedIn != null, m_page.Call(w => w.LoginUser(name, password)));
            Assert.Equal(loggedIn, GlobalVars.CurrentUser?.UserName);
            if (loggedIn == null)
            {
                // A failed login shows the message dialog on the page and sets no user, so there
                // is nothing to log out and the test ends here.
                Assert.StartsWith("OpenModalMessageDialog('Anmeldung', 'Benutzer unbekannt'", m_page.Last);
                return;
            }
            m_page.Call(w => w.LogOut());
            Assert.Null(GlobalVars.CurrentUser);
            Assert.Equal("logOutUser();", m_page.Last);
        }

        /// <summary>
        /// With easy unlock the page lists a button for each user; the same button click logs Bernd
        /// in only when no password is asked.
        /// </summary>
        [Theory]
        [InlineData(false, "Bernd")]
        [InlineData(true, null)]
        public void Easy_unlock_shows_a_button_per_user_that_logs_in_unless_a_password_is_asked(bool passwordAsked, string loggedIn)
        {
            Set("m_lock_cashier", (bool?)true);
            Set("m_easyUnlock", (bool?)true);
            Set("m_easyUnlockPassword", (bool?)passwordAsked);
            m_page.Call(w => w.InitLogin());
            m_page.Call(w => w.LoadEasyUnlockButtons());
            Assert.StartsWith("renderTouchButtonContainer(", m_page.Last);
            Assert.All(new[] { "Anna", "Bernd", "Chefin" }, n => Assert.Contains("\"" + n + "\"", m_page.Last));
            // With passwordAsked false this click must log in Bernd; with it true, CurrentUser
            // stays null because a password would still be needed.
            m_page.Call(w => w.EasyUnlock(12));
            Assert.Equal(loggedIn, GlobalVars.CurrentUser?.UserName);
        }

        [Fact]
        public void Items_booked_onto_a_table_are_open_there_until_taken_back_and_billed()
        {
            // Table 3 is cleared first so the first click finds it unopened and the page must ask
            // for its table order.
            Clear(3);
            m_page.Call(w => w.AreaClicked(1));
            Assert.StartsWith("setAreaTableInfos(1,", m_page.Last);
            m_page.Call(w => w.TableChairClicked(3)); // a table not opened yet: the page opens its table order first
            Assert.Equal("openTableOrder(3);", m_page.Last);
            m_page.Call(w => w.OpenTableOrder(3)); // through the till's REST API (stubs/DataExchange/Api.cs)
            Assert.NotNull(m_page.Call(w => TableOrder.GetTableIdentifier(3)));
            m_page.Call(w => w.TableChairClicked(3)); // now the empty table opens into the cart
            Assert.Contains("changeScreen(0);", m_page.Js);
            m_page.Call(w => w.AddItemToCartById(201, 2, false));
            m_page.Call(w => w.AddItemToCartById(501, 1, false));
            m_page.Call(w => w.TableChairClicked(3)); // the filled cart goes onto the table
            // Booking moves the cart onto the table, so the cart is empty and the table holds 2 +
            // 1 = 3 pieces.
            Assert.Equal(0, GlobalVars.Billing.CurrentCart.ItemCount);
            Assert.Equal(3m, Convert.ToDecimal(GlobalVars.DataBase.ExecuteScalar("SELECT SUM(pieces) FROM tOpenTables WHERE ID_Table=3")));

            m_page.Call(w => w.GetOpenTables());
            Assert.StartsWith("renderOpenTables(", m_page.Last);
            Assert.Contains("Tisch 3", m_page.Last);

            m_page.Call(w => w.AreaClicked(1));
            m_page.Call(w => w.TableChairClicked(3));
            Assert.Contains(m_page.Js, j => j.StartsWith("renderTableContext(") && j.Contains("Wiener Schnitzel vom Schwein"));
            // Booking the selection brings all 3 pieces back into the cart, which is then paid in
            // full in cash.
            m_page.Call(w => w.TableContextButtonClicked(GlobalVars.TableButtonActions.AuswahlBuchen));
            Assert.Equal(3m, GlobalVars.Billing.CurrentCart.Items.Sum(i => i.Pieces));
            m_page.Call(w => w.AddPaymentToCart(1, (double)GlobalVars.Billing.FinalTotal));
            Assert.True(m_page.Call(w => w.CreateBill()));
            // After billing, table 3 has no open rows left in tOpenTables.
            Assert.Null(GlobalVars.DataBase.ExecuteScalar("SELECT ID_OpenTable FROM tOpenTables WHERE ID_Table=3"));
            // the emptied table's order is closed at the REST API (sent without waiting for it)
            for (int i = 0; i < 50 && m_page.Call(w => TableOrder.GetTableIdentifier(3)) != null; i++)
                System.Threading.Thread.Sleep(100);
            // The close is sent without waiting, so the loop polls for up to 50 × 100 ms = 5 s
            // before this final check.
            Assert.Null(m_page.Call(w => TableOrder.GetTableIdentifier(3)));
        }

        [Fact]
        public void Items_on_a_table_go_to_the_page_with_their_price_and_tax()
        {
            // Items are given in pairs: 2 of item 201 and 1 of item 501 booked onto table 2.
            Book(2, 201, 2m, 501, 1m);
            var items = ItemsOnTable(2);
            Assert.Equal(new[] { "Wiener Schnitzel vom Schwein", "Märzen 0,5l" }, items.Select(i => (string)i["description"]));
            Assert.Equal(new[] { 2m, 1m }, items.Select(i => (decimal)i["pieces"]));
            // Gross prices and tax rates come out per item in booking order: 14.9 at 10 and 4.8 at
            // 20.
            Assert.Equal(new[] { 14.9m, 4.8m }, items.Select(i => (decimal)i["grossPrice"]));
            Assert.Equal(new[] { 10m, 20m }, items.Select(i => (decimal)i["tax"]));
            Assert.Contains(m_page.Js, j => j.Contains("\"OT_Liste\"")); // the table's buttons follow
        }

        [Fact]
        public void A_split_bills_only_the_pieces_moved_and_the_rest_stays_on_the_table()
        {
            Book(2, 201, 2m, 501, 1m);
            var items = ItemsOnTable(2);
            // Only the first entry, the Schnitzel, gets movePieces; the beer has none and is left
            // out of the split.
            items[0]["movePieces"] = 1; // one of the two Schnitzel, no beer
            m_page.Call(w => w.OpenTableBook(items.ToString(), (int)Billing.BookCategory.Split));
            Assert.Equal(new[] { 1m }, GlobalVars.Billing.CurrentCart.Items.Select(i => i.Pieces));
            // One Schnitzel moved at 14.9 gives Total and FinalTotal of 1 × 14.9 = 14.9.
            Assert.Equal(14.9m, GlobalVars.Billing.Total);
            Assert.Equal(14.9m, GlobalVars.Billing.FinalTotal);
            Assert.Contains(m_page.Js, j => j.StartsWith("renderPaymentCategories(") && j.Contains("\"bar\""));

            m_page.Call(w => w.AddPaymentToCart(1, 14.9));
            Assert.True(m_page.Call(w => w.CreateBill()));
            Assert.Equal(0, GlobalVars.Billing.CurrentCart.ItemCount);
            // After billing the split, the table still holds the other Schnitzel and the beer, one
            // piece each.
            Assert.Equal(new[] { "Wiener Schnitzel vom Schwein 1", "Märzen 0,5l 1" }, ItemsOnTable(2).Select(i => (string)i["description"] + " " + (decimal)i["pieces"]));
        }

        [Fact]
        public void A_table_locked_by_another_till_shows_locked_and_keeps_its_lock_when_this_till_unlocks()
        {
            // Tables 4 and 5 are cleared and reopened with fresh unlocked rows in tOpens.
            foreach (int table in new[] { 4, 5 })
            {
                Clear(table);
                GlobalVars.DataBase.ExecuteNonQuery("INSERT INTO tOpens (ID_Table,OpenedAt,IsDeleted) VALUES (" + table + ",GETDATE(),0)");
            }
            // Table 4 gets a lock by POS 99 that lasts five minutes, so it is still active during
            // the test.
            GlobalVars.DataBase.ExecuteNonQuery("UPDATE tOpens SET LockedUntil=DATEADD(minute,5,GETDATE()),LockedByPos=99 WHERE ID_Table=4");
            m_page.Call(w => w.LockOpenTable(5)); // this till (POSNR 1)
            m_page.Call(w => w.AreaClicked(1));
            // The JSON array is taken from the last setAreaTableInfos call by cutting off its
            // prefix and the trailing ");".
            var tables = JArray.Parse(m_page.Last.Substring("setAreaTableInfos(1,".Length).TrimEnd(';', ')'));
            Assert.True((bool)tables.Single(t => (int)t["id"] == 4)["isLocked"]);
            Assert.False((bool)tables.Single(t => (int)t["id"] == 5)["isLocked"]);

            // The unlock is not waited for, so the loop polls up to 5 s until table 5's lock is
            // gone.
            m_page.Call(w => w.UnlockOpenTables());
            for (int i = 0; i < 50 && GlobalVars.DataBase.ExecuteScalar("SELECT LockedByPos FROM tOpens WHERE ID_Table=5") != null; i++)
                System.Threading.Thread.Sleep(100);
            Assert.Null(GlobalVars.DataBase.ExecuteScalar("SELECT LockedByPos FROM tOpens WHERE ID_Table=5"));
            // Only this till's lock is released; table 4 still shows POS 99.
            Assert.Equal(99, Convert.ToInt32(GlobalVars.DataBase.ExecuteScalar("SELECT LockedByPos FROM tOpens WHERE ID_Table=4")));
        }

        [Theory]
        [InlineData("Anna", false)] // no rights
        [InlineData("Chefin", true)] // all rights
        public void Only_a_user_with_the_right_gets_the_tables_print_button(string user, bool printButton)
        {
            // The user is set directly, without logging in, so only the user's rights decide
            // whether the print button appears.
            GlobalVars.CurrentUser = GlobalVars.UserDataList.GetUserByUserName(user);
            m_page.Call(w => w.CreateOnTableButtons(6, 0, 0));
            Assert.Equal(printButton, m_page.Js.Any(j => j.Contains("\"OT_drucken\"")));
        }

        [Fact]
        public void An_area_unticked_in_the_users_settings_no_longer_opens_until_he_cancels()
        {
            // Loading the user's settings with no area chosen yet shows both areas, 1 and 2, as
            // ticked.
            m_page.Call(w => w.LoadUserSettings()); // an empty choice shows as all areas ticked
            Assert.Equal(new[] { 1, 2 }, UserSettings.Areas);
            m_page.Call(w => w.UserSettingAreaClicked(2));
            m_page.Call(w => w.UserSettingSubmit());
            m_page.Call(w => w.AreaClicked(2));
            Assert.DoesNotContain(m_page.Js, j => j.StartsWith("setAreaTableInfos(2,"));
            m_page.Call(w => w.AreaClicked(1));
            Assert.StartsWith("setAreaTableInfos(1,", m_page.Last);
            // Cancelling goes back to the settings from before LoadUserSettings, so area 2 opens
            // again.
            m_page.Call(w => w.UserSettingCancel()); // the settings before LoadUserSettings again
            m_page.Call(w => w.AreaClicked(2));
            Assert.StartsWith("setAreaTableInfos(2,", m_page.Last);
        }

        [Theory]
        [InlineData("1002", 22, "K0002")]
        [InlineData("9999", null, null)] // an unknown number clears the customer
        public void Customer_found_by_number_becomes_the_carts_customer(string number, int? contact, string code)
        {
            // Customer 21 is set first, so the unknown-number case shows that a failed lookup
            // clears the customer.
            m_page.Call(w => w.GetCustomer(21));
            Assert.Equal(21, GlobalVars.Customer.ID_Person);
            m_page.Call(w => w.GetCustomerByNr(number));
            Assert.Equal(contact != null, GlobalVars.Customer.Exists);
            if (contact != null)
            {
                Assert.Equal(contact, GlobalVars.Customer.ID_Person);
                Assert.Contains(m_page.Js, j => j.Contains(code));
            }
        }

        [Fact]
        public void Customer_filter_narrows_while_typing_and_starts_over_on_a_new_search()
        {
            // "g" matches K0002 and K0003, "gr" narrows that to K0002, and "hu" does not continue
            // "gr", so it searches the whole list and finds K0001.
            Assert.Equal(new[] { "K0002", "K0003" }, Filter("g"));
            Assert.Equal(new[] { "K0002" }, Filter("gr"));
            Assert.Equal(new[] { "K0001" }, Filter("hu")); // not a continuation: the whole list again
            Assert.Equal(new[] { "K0003" }, Filter("", phone: "333"));
            Set("m_cardtype", "manual"); // no card reader: the page shows the customer list
            Set("m_maxcustomerbuttons", (int?)1); // of the first customer only
            // its end closes the legacy screens' Access connection, which Mono lacks (README): that throws here only
            Record.Exception(() => m_page.Call(w => w.SelectCustomerAsync()));
            Assert.Contains("changeScreen(3);", m_page.Js);
            Assert.StartsWith("setCustomerList(", m_page.Last);
            // With only one customer button shown, "3333" still finds K0003, so the search covers
            // all customers.
            Assert.Equal(new[] { "K0003" }, Filter("", phone: "3333")); // typing on searches all customers, not the ones shown
        }

        [Fact]
        public void A_customer_with_nothing_open_clicked_in_the_list_opens_the_empty_cart_for_him()
        {
            // Customer 22's open items and open entries are deleted so that clicking on him finds
            // nothing open.
            GlobalVars.DataBase.ExecuteNonQuery("DELETE FROM tOpenTables WHERE ID_Contact=22; DELETE FROM tOpens WHERE ID_Contact=22");
            m_page.Call(w => w.AreaClicked(1)); // the tables screen, whose customer buttons are the customers with open items
            m_page.Call(w => w.CustomerClicked(22));
            Assert.Equal(22, GlobalVars.Customer.ID_Person);
            Assert.Contains("changeScreen(0);", m_page.Js);
            Assert.Contains(m_page.Js, j => j.StartsWith("renderCart("));
        }

        /// <summary>
        /// Returns the customer codes, in order, from the JSON of the last setCustomerList call.
        /// </summary>
        private IEnumerable<string> Filter(string text, string phone = null)
        {
            m_page.Call(w => w.FilterCustomer(text, null, phone));
            return JArray.Parse(m_page.Last.Substring("setCustomerList(".Length).TrimEnd(';', ')')).Select(c => (string)c["code"]);
        }

        // a cart booked onto a table, as the page books it (item, pieces, item, pieces, ...)
        private void Book(int table, params object[] items)
        {
            // The table is cleared first, so the test sees only what this call books onto it.
            Clear(table);
            m_page.Call(w => GlobalVars.Billing.TableId = table);
            for (int i = 0; i < items.Length; i += 2)
            {
                int id = (int)items[i];
                // The pieces arrive as boxed decimals, which must be unboxed as decimal before the
                // double cast; casting the boxed object straight to double throws
                // InvalidCastException.
                double pieces = (double)(decimal)items[i + 1];
                m_page.Call(w => w.AddItemToCartById(id, pieces, false));
            }
            // Books the filled cart onto the table set above and asserts that booking it
            // succeeded.
            Assert.True(m_page.Call(w => GlobalVars.Billing.TableBookAsync(false)));
        }

        // the table's items as the page gets them to pick from (renderItemsOnTable)
        private JArray ItemsOnTable(int table)
        {
            m_page.Call(w => w.GetItemsOnTableCustomer(table, 0, 0));
            string js;
            // The recorded calls are read under the Js lock, as other readers take it, and Last
            // skips earlier renders from the same test.
            lock (m_page.Js) js = m_page.Js.Last(j => j.StartsWith("renderItemsOnTable("));
            return JArray.Parse(js.Substring("renderItemsOnTable(".Length).TrimEnd(';', ')'));
        }

        /// <summary>
        /// Deletes both the table's open items (tOpenTables) and its open entries (tOpens), so the
        /// next click treats the table as never opened.
        /// </summary>
        private static void Clear(int table) =>
            GlobalVars.DataBase.ExecuteNonQuery("DELETE FROM tOpenTables WHERE ID_Table=" + table + "; DELETE FROM tOpens WHERE ID_Table=" + table);
    }
}
