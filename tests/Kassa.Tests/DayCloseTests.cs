// The day close (automatic and manual), the online cash book, the coins and notes of a bank deposit and the cash
// drawer after a cash bill (002), as the web page and the till's timer work them through WebTouchInterop, on the
// restaurant of stubs/DataExchange; runs under xvfb-run.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using privitix.classes;
using Xunit;
using static Kassa.Tests.TillFixture;

namespace Kassa.Tests
{
    /// <summary>
    /// The "Till" collection makes xUnit run these tests one after another with the other till
    /// tests, since all of them share GlobalVars and one database. xUnit builds a new instance for
    /// each test, so the constructor and Dispose wrap every test.
    /// </summary>
    [Collection("Till")]
    public class DayCloseTests : IDisposable
    {
        /// <summary>
        /// Every interop call of these tests goes through Call, and its Js list collects the script
        /// the till hands the page.
        /// </summary>
        private readonly Page m_page;

        public DayCloseTests(TillFixture till)
        {
            m_page = till.LoadDataAndLogIn();
            GlobalVars.DataBase.ExecuteNonQuery("DELETE FROM tOpenTables"); // tables other tests left open (a day close refuses them)
        }

        /// <summary>
        /// Runs after each test, failed ones too: it drops the bill the page still holds, and
        /// ResetSettings follows the Set calls the tests make.
        /// </summary>
        public void Dispose()
        {
            m_page.Call(w => GlobalVars.Billing.DeleteBill());
            GlobalVars.ResetSettings();
        }

        [Fact]
        public void Automatic_day_close_leaves_out_a_bill_made_after_its_cut_off()
        {
            long before = CashBill();
            // cutOff is the next whole minute, from a moment to one minute ahead: at 14:05:37.4,
            // adding a minute gives 14:06:37.4, and cutting the seconds gives 14:06:00.
            DateTime cutOff = DateTime.Now.AddMinutes(1);
            cutOff = cutOff.Date.AddHours(cutOff.Hour).AddMinutes(cutOff.Minute);
            // The first bill lies before the cut-off and the second just after it, so the close
            // has one bill on each side. The wait can last up to a minute.
            Thread.Sleep(cutOff.AddSeconds(0.2) - DateTime.Now); // past the cut-off
            long after = CashBill();
            object last = Scalar("SELECT MAX(ID_DayClose) FROM tDayClose");
            // lastId is the newest close before this test, so the wait below can spot the row this
            // close adds. Null, when there is no close yet, counts as 0.
            int lastId = last == null ? 0 : Convert.ToInt32(last);
            Set("m_autodayclose", (bool?)true);
            Set("m_checkstockondayclose", (bool?)false); // an automatic close needs a till without a stock count
            // The delay is the cut-off as minutes after midnight: 14:06 gives 14 × 60 + 6 = 846.
            // The DayCloseDate assertion below checks that the close takes this time, not the
            // moment it ran.
            Set("m_dayclosedelay", (int?)(int)(cutOff - DateTime.Today).TotalMinutes);
            using (var d = new Dialogs(DialogResult.Yes))
            {
                m_page.Call(w => w.DoAutoDayClose()); // as the transfer timer calls it on an idle till
                // The close goes on after DoAutoDayClose returns, so the test waits for the new
                // row and for the running bill to end before it reads the close's invoices.
                WaitFor(() => Convert.ToInt32(Scalar("SELECT COUNT(*) FROM tDayClose WHERE ID_DayClose>" + lastId)) > 0 && !GlobalVars.Billing.RunningBill);
                Assert.Empty(d.Texts);
            }
            int id = Convert.ToInt32(Scalar("SELECT MAX(ID_DayClose) FROM tDayClose"));
            Assert.Equal(cutOff, Convert.ToDateTime(Scalar("SELECT DayCloseDate FROM tDayClose WHERE ID_DayClose=" + id)));
            var closed = GlobalVars.DataBase.ExecuteGetDataTable("SELECT ID_Invoice FROM tDayCloseInvoices WHERE ID_DayClose=" + id)
                .Rows.Cast<System.Data.DataRow>().Select(r => Convert.ToInt64(r[0])).ToList();
            // The bill from before the cut-off must be in the close, and the one from after it
            // must not.
            Assert.Contains(before, closed);
            Assert.DoesNotContain(after, closed);
        }

        [Fact]
        public void Manual_day_close_confirmed_shows_the_close_and_sends_it()
        {
            // The close is started by a user other than the one the fixture logs in, and that
            // login must succeed.
            Assert.True(m_page.Call(w => w.LoginUser("Chefin", "9999"))); // the day close right
            long bill = CashBill();
            Set("m_checkstockondayclose", (bool?)false); // without the stock count (the stock tests take that way)
            using (new Dialogs(DialogResult.Yes)) // confirmed
            {
                m_page.Call(w => w.MoreButtonClicked(GlobalVars.ButtonActions.DayClose));
                // The Dialogs scope stays open until the page is told to open the day close, so
                // the confirmation is answered Yes. The list is read under a lock on itself.
                WaitFor(() => { lock (m_page.Js) return m_page.Js.Contains("openDayClose();"); });
            }
            int id = GlobalVars.CurrentDayClose;
            // ID_Online filled in marks the close as sent. ?? DBNull.Value turns a null result
            // into DBNull, so the wait goes on while there is no value.
            WaitFor(() => !GlobalVars.Billing.RunningBill && !Convert.IsDBNull(Scalar("SELECT ID_Online FROM tDayClose WHERE ID_DayClose=" + id) ?? DBNull.Value));
            Assert.Equal(id, Convert.ToInt32(Scalar("SELECT ID_DayClose FROM tDayCloseInvoices WHERE ID_Invoice=" + bill)));
        }

        [Fact]
        public void Cash_book_shows_the_saved_entries_with_their_balance()
        {
            // Two entries, 200.00 in and 12.40 out, give running balances of 200.00 and then
            // 187.60. A first balance of exactly 200.00 needs no earlier entry in the range.
            m_page.Call(w => w.SaveCashbook(0, "2021-03-01", "Wechselgeld", 200.00, 0));
            m_page.Call(w => w.SaveCashbook(0, "2021-03-02", "Einkauf Brot", -12.40, 10));
            m_page.Call(w => w.GetCashbook("2021-03-01", "2021-03-02"));
            Assert.EndsWith(");renderCashbook();", m_page.Last);
            // The page gets "setCashbook(" + JSON + ");renderCashbook();". Cutting 12 characters
            // off the front and 19 off the end leaves the JSON object.
            var cashbook = JObject.Parse(m_page.Last.Substring("setCashbook(".Length, m_page.Last.Length - "setCashbook(".Length - ");renderCashbook();".Length));
            Assert.Equal(new[] { "Wechselgeld 200.00 200.00", "Einkauf Brot -12.40 187.60" },
                cashbook["records"].Select(r => $"{r["note"]} {(decimal)r["amount"]:0.00} {(decimal)r["balance"]:0.00}"));
            Assert.Equal(187.60m, (decimal)cashbook["endBalance"]);
        }

        [Fact]
        public void Counted_coins_and_notes_are_booked_out_of_the_cash_book_and_sent_as_a_bank_transfer()
        {
            m_page.Call(w => w.LoadCoinsNotes());
            var coins = JArray.Parse(m_page.Last.Substring("openCoinsNotes(".Length, m_page.Last.Length - "openCoinsNotes(".Length - ");".Length));
            // The counts add up to 100 + 50 + 20 + 3 × 0.50 + 0.20 + 3 × 0.10 = 172.00. Single
            // throws if the page's list lacks a value or holds it twice.
            foreach (var (value, pieces) in new[] { (100m, 1), (50m, 1), (20m, 1), (0.5m, 3), (0.2m, 1), (0.1m, 3) }) // 172.00
                coins.Single(c => (decimal)c["value"] == value)["amount"] = pieces;
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\WBV\KASSA\coinsnotes\backup\";
            // The files already in the backup folder are noted first, so Except below leaves only
            // the file this deposit adds.
            string[] sent = Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
            CultureInfo culture = null;
            Assert.True(m_page.Call(w =>
            {
                // The culture is switched on the thread that runs the call and set back in
                // finally, so other code on that thread keeps its own.
                culture = Thread.CurrentThread.CurrentCulture;
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-AT"); // the till's own culture
                try { return w.SaveCashCoinData("4711", coins.ToString()); }
                finally { Thread.CurrentThread.CurrentCulture = culture; }
            }));

            m_page.Call(w => w.GetCashbook(DateTime.Today.ToString("yyyy-MM-dd"), DateTime.Today.ToString("yyyy-MM-dd")));
            var cashbook = JObject.Parse(m_page.Last.Substring("setCashbook(".Length, m_page.Last.Length - "setCashbook(".Length - ");renderCashbook();".Length));
            // The deposit is one negative entry whose note carries the number passed to
            // SaveCashCoinData. Last takes today's newest such entry, since earlier runs may have
            // booked the same note.
            Assert.Equal(-172.00m, (decimal)cashbook["records"].Last(r => (string)r["note"] == "Banktransfer EWS: 4711")["amount"]);
            string file = Assert.Single(Directory.GetFiles(folder).Except(sent)); // sent, so moved to the backup
            Assert.EndsWith("~4711.xml", file);
            var counted = new System.Data.DataSet();
            counted.ReadXml(file);
            // Rows with an empty Amount were not counted and are left out. Value is parsed with
            // the invariant culture.
            Assert.Equal(172.00m, counted.Tables[0].Rows.Cast<System.Data.DataRow>().Where(r => !Convert.IsDBNull(r["Amount"]))
                .Sum(r => Convert.ToInt32(r["Amount"]) * Convert.ToDecimal(r["Value"], CultureInfo.InvariantCulture)));
        }

        [Fact]
        public void Cash_bill_opens_the_drawer()
        {
            using (var pty = new PtyPair(Path.GetFullPath("COM48"))) // ucDrawer opens "COM" + port, a path under Mono
            {
                Set("m_draweropenevent", (int?)1);
                GlobalVars.Billing.CashDrawer.ComPort = 48;
                GlobalVars.Billing.CashDrawer.Setting = GlobalVars.Setting.DrawerSetting; // as the Billing of the till's start reads it
                // finally sets the port back from the settings, so later bills stop writing to
                // COM48 once the terminal is gone.
                try
                {
                    CashBill();
                    // The single byte "o" is the drawer's open command, as in DrawerTests.
                    Assert.Equal("o", pty.Read(1));
                }
                finally { GlobalVars.Billing.CashDrawer.ComPort = (short)GlobalVars.Setting.DrawerPort; }
            }
        }

        private static object Scalar(string sql) => GlobalVars.DataBase.ExecuteScalar(sql);

        /// <summary>A sale of one Märzen paid in cash, as the page bills it; its invoice number.</summary>
        private long CashBill()
        {
            m_page.Call(w => w.AddItemToCartById(501, 1, false));
            // Paying exactly FinalTotal lets CreateBill close the bill. Any other sum leaves the
            // bill open, as CartTests shows.
            m_page.Call(w => w.AddPaymentToCart(1, (double)GlobalVars.Billing.FinalTotal));
            Assert.True(m_page.Call(w => w.CreateBill()));
            return GlobalVars.Billing.LastSavedInvoiceNr;
        }

        /// <summary>Waits on the UI thread (between the steps the till runs there) until <paramref name="done"/> holds.</summary>
        private static void WaitFor(Func<bool> done)
        {
            // Up to 300 checks, 200 ms apart, take about a minute plus the checks' own time. done
            // runs through Page.Run, so it reads the database and the billing flags between the
            // till's steps on that thread.
            for (int i = 0; i < 300; i++)
            {
                if (Page.Run(() => Task.FromResult(done())))
                    return;
                Thread.Sleep(200);
            }
            throw new TimeoutException("the till did not get there");
        }
    }
}
