// The till's background jobs (002) on the restaurant of stubs/DataExchange, which switches them on: head-office
// messages over the Service Bus (the in-process stubs/Microsoft.ServiceBus), a mobile order from the till's queue, the
// ERP export folder and the preorders; runs under xvfb-run.
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Microsoft.ServiceBus.Messaging;
using privitix;
using privitix.classes;
using Xunit;
using static Kassa.Tests.TillFixture;

namespace Kassa.Tests
{
    [Collection("Till")]
    public class BackgroundJobsTests : IDisposable
    {
        private readonly Page m_page;

        public BackgroundJobsTests(TillFixture till)
        {
            m_page = till.LoadData();
            m_page.Call(w => GlobalVars.Billing.DeleteBill());
        }

        public void Dispose()
        {
            m_page.Call(w => GlobalVars.Billing.DeleteBill());
            GlobalVars.CurrentUser = null;
            GlobalVars.DataBase.Preorder = null; // not loaded, as on a till that has not asked for them
            GlobalVars.ResetSettings();
        }

        private static void Clear(int table) =>
            GlobalVars.DataBase.ExecuteNonQuery("DELETE FROM tOpenTables WHERE ID_Table=" + table + "; DELETE FROM tOpens WHERE ID_Table=" + table);

        private static decimal Pieces(int table) =>
            Convert.ToDecimal(GlobalVars.DataBase.ExecuteScalar("SELECT SUM(pieces) FROM tOpenTables WHERE ID_Table=" + table) ?? "0");

        private static bool WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 300 && !done(); i++)
                Thread.Sleep(100);
            return done();
        }

        [Fact]
        public void A_head_office_getData_message_makes_the_till_transfer_and_reload_its_data()
        {
            const string lastTransfer = "SELECT SettingValue FROM tOfflinePOSSettings WHERE OfflineSettingKey='LastTransfer' AND ComputerName='-'";
            string last = GlobalVars.DataBase.ExecuteScalar(lastTransfer);
            int reloaded = 0;
            Billing.DataReloadedEventHandler count = (s, e) => Interlocked.Increment(ref reloaded);
            GlobalVars.Billing.DataReloaded += count;
            try
            {
                MessageBroker.Connect(); // as the message reader's timer connects
                // the head office sends to the restaurant's incoming topic, to every till
                var headOffice = TopicClient.CreateFromConnectionString(GlobalVars.Setting.ServiceBusEndpoint, MessageBroker.TOPIC_LOCATION);
                headOffice.SendAsync(new BrokeredMessage(new MemoryStream(Encoding.UTF8.GetBytes("{\"messageType\":9,\"message\":\"getData\",\"fromPosNr\":0,\"toPosNr\":0}")))).Wait();

                Assert.True(WaitFor(() => reloaded > 0 && GlobalVars.DataBase.ExecuteScalar(lastTransfer) != last)); // read on a connection of its own, as the transfer writes it
            }
            finally
            {
                GlobalVars.Billing.DataReloaded -= count;
                GlobalVars.Action(); // active again: the reload set the till inactive, which lets the transfer timer work in later tests
            }
        }

        [Fact]
        public void A_mobile_order_from_the_queue_is_booked_onto_its_table()
        {
            Clear(6);
            Set("m_ismobilehost", (bool?)true);
            Set("m_mobileQueuePort", (int?)0); // no push listener: the queue is read on the push the page gets
            const string guid = "6f1c2a34-0000-4000-8000-000000000018";
            GlobalVars.DataBase.ExecuteNonQuery("DELETE FROM tQueue WHERE GUID='" + guid + "'");
            // as the waiter's handheld queues it on the mobile host
            GlobalVars.DataBase.ExecuteNonQuery("INSERT INTO tQueue (ID_CommandType,GUID,CommandText,cDate,ErrorCount) VALUES (0,'" + guid + "','"
                + "{\"guid\":\"" + guid + "\",\"userName\":\"Anna\",\"tableId\":6,\"clientIP\":\"127.0.0.1\",\"productionPrinterList\":\"\",\"pageMessage\":\"\","
                + "\"orderItemList\":[{\"product\":{\"productId\":202,\"productDescription\":\"Zwiebelrostbraten\",\"price\":21.5,\"soldType\":\"BM\"},\"pieces\":2,\"price\":21.5,\"soldType\":\"BM\",\"courseNr\":2,\"userName\":\"Anna\"}]}"
                + "',GETDATE(),0)");
            try
            {
                using (new Dialogs())
                    m_page.Call(w => w.RunMobileQueueAsync(true));

                Assert.Equal(2m, Pieces(6));
                Assert.Equal("Zwiebelrostbraten", GlobalVars.DataBase.ExecuteScalar("SELECT m.MenueDesc FROM tOpenTables o JOIN tBuffetMenue m ON m.ID_BuffetMenue=o.ID_BuffetMenue WHERE o.ID_Table=6"));
                Assert.Equal(-1, Convert.ToInt32(GlobalVars.DataBase.ExecuteScalar("SELECT ID_CommandType FROM tQueue WHERE GUID='" + guid + "'")));
                Assert.Contains(m_page.Js, j => j.StartsWith("renderMobileLog(") && j.Contains("Terrasse 1"));
            }
            finally
            {
                Clear(6);
            }
        }

        [Fact]
        public void A_table_order_sent_by_the_head_office_lands_on_its_table_of_the_mobile_host()
        {
            Clear(5);
            Set("m_ismobilehost", (bool?)true);
            Set("m_mobileQueuePort", (int?)0);
            const string guid = "6f1c2a34-0000-4000-8000-000000000022";
            GlobalVars.DataBase.ExecuteNonQuery("DELETE FROM tQueue WHERE GUID='" + guid + "'");
            Billing.MobilePushEventHandler push = (s, e) => m_page.Call(w => w.RunMobileQueueAsync(true)); // as frmWebTouch joins it on a mobile host
            GlobalVars.Billing.MobilePushOccurred += push;
            try
            {
                MessageBroker.Connect(); // as the message reader's timer connects
                string order = "{\"OrderGuid\":\"" + guid + "\",\"TableId\":5,\"OrderItems\":[{\"itemId\":202,\"pieces\":2},{\"itemId\":501,\"pieces\":1}]}";
                string message = new Newtonsoft.Json.Linq.JObject { ["messageType"] = 21, ["message"] = order, ["fromPosNr"] = 0, ["toPosNr"] = 0 }.ToString();
                using (new Dialogs())
                {
                    TopicClient.CreateFromConnectionString(GlobalVars.Setting.ServiceBusEndpoint, MessageBroker.TOPIC_LOCATION)
                        .SendAsync(new BrokeredMessage(new MemoryStream(Encoding.UTF8.GetBytes(message)))).Wait();
                    Assert.True(WaitFor(() => Pieces(5) == 3m));
                }
                Assert.Equal("1 Märzen 0,5l, 2 Zwiebelrostbraten", string.Join(", ", GlobalVars.DataBase.ExecuteGetDataTable("SELECT o.pieces, m.MenueDesc FROM tOpenTables o JOIN tBuffetMenue m ON m.ID_BuffetMenue=o.ID_BuffetMenue WHERE o.ID_Table=5 ORDER BY m.MenueDesc")
                    .Rows.Cast<DataRow>().Select(r => Convert.ToDecimal(r[0]).ToString("0") + " " + r[1])));
            }
            finally
            {
                GlobalVars.Billing.MobilePushOccurred -= push;
                Clear(5);
            }
        }

        [Fact]
        public void A_customer_identified_by_the_card_gets_the_preorder_in_the_cart()
        {
            // the KT2 reader on COM1 (cardtype kt2) holds Maria Huber's card 4711
            using (new Kt2Card("COM1", "4711 5000"))
            {
                Assert.True(m_page.Call(w => w.LoginUser("Anna", "1111")));
                using (new Dialogs())
                {
                    m_page.Call(w => w.MoreButtonClicked(GlobalVars.ButtonActions.Vorbestellung)); // the preorders loaded
                    m_page.Call(w => w.BillingButtonClicked(GlobalVars.ButtonActions.Kunden));     // the card read
                }
                Assert.Equal(21, GlobalVars.Customer.ID_Person);
                Assert.Equal(201, GlobalVars.Billing.CurrentCart.Items.Single().ID_Sell); // her Wiener Schnitzel
            }
        }

        [Theory]
        [InlineData("", 2)]        // both open on their tables
        [InlineData(";;Bar", 0)]   // the first billed in cash; the second, without a payment, still open on its own table
        public void Two_ERP_files_are_imported_in_one_tick_onto_their_tables_unless_paid(string firstPayment, int firstTablePieces)
        {
            Clear(1);
            Clear(2);
            var folder = new DirectoryInfo(GlobalVars.Setting.WatchERPDirectory);
            folder.Create();
            var encoding = Encoding.GetEncoding(1252);
            File.WriteAllText(Path.Combine(folder.FullName, "auftrag1.csv"), "", encoding);
            File.WriteAllText(Path.Combine(folder.FullName, "auftrag2.csv"), "", encoding);
            // PLU;text;total;pieces;order (table)[;invoice;payment]; "first" in the order the job reads the folder (the file
            // system's, not the names')
            FileInfo[] files = folder.GetFiles();
            File.WriteAllText(files[0].FullName, "201;Wiener Schnitzel vom Schwein;29,80;2;1" + firstPayment + "\r\n", encoding);
            File.WriteAllText(files[1].FullName, "501;Märzen 0,5l;14,40;3;2\r\n", encoding);
            try
            {
                using (new Dialogs())
                    m_page.Call(w => GlobalVars.Billing.GetERPFilesAsync());

                Assert.Equal(firstTablePieces, Pieces(1));
                Assert.Equal(3m, Pieces(2));
                Assert.Empty(folder.GetFiles());
                Assert.Equal(2, new DirectoryInfo(Path.Combine(folder.FullName, "Backup")).GetFiles("*_auftrag?.csv").Length);
            }
            finally
            {
                foreach (var file in folder.GetFiles("*", SearchOption.AllDirectories))
                    file.Delete();
                Clear(1);
                Clear(2);
            }
        }

        [Fact]
        public void The_preorders_are_loaded_on_the_more_menus_button_and_shown_per_customer()
        {
            using (var dialogs = new Dialogs())
            {
                m_page.Call(w => w.MoreButtonClicked(GlobalVars.ButtonActions.Vorbestellung));
                Assert.DoesNotContain(dialogs.Texts, t => t.Contains("Vorbestellungen wurden noch nicht geladen!"));
            }
            Assert.Equal(2, GlobalVars.DataBase.Preorder.Rows.Count);

            // as frmTouchMe shows them (Show instead of ShowDialog), on the window's thread
            var rows = m_page.Call(w =>
            {
                using (var f = new frmPreorder())
                {
                    f.Show();
                    Application.DoEvents();
                    var grid = (UltraGrid)f.Controls.Find("ugpreorder", true).Single();
                    var cells = grid.Rows.Cast<UltraGridRow>().Select(r => r.Cells["ContactCode"].Value + " " + r.Cells["Anzahl"].Value).ToList();
                    f.Close();
                    return cells;
                }
            });
            Assert.Equal(new[] { "K0001 1", "K0002 1" }, rows.OrderBy(r => r));
        }
    }
}
