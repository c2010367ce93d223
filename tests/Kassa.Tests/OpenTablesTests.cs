// A legacy WinForms screen on the Infragistics stand-in: frmOpenTables (002) shows a table's booked items in its grid;
// runs under xvfb-run.
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using privitix;
using privitix.classes;
using privitix.classes.interop;
using Xunit;

namespace Kassa.Tests
{
    [Collection("Till")]
    public class OpenTablesTests
    {
        public OpenTablesTests(TillFixture till) => till.Start();

        [Fact]
        public void Open_tables_screen_shows_the_items_booked_on_the_table()
        {
            Task.Run(async () =>
            {
                await GlobalVars.WebTransfer.GetDataAsync(true);
                await GlobalVars.DataBase.LoadDataSetAsync();
            }).Wait();
            // the page's cart on table 2 ("Tisch 2"), booked onto the table as the web screen books it
            var wbv = new WebTouchInterop();
            wbv.InteropFinished += (s, e) => { };
            GlobalVars.Billing.TableId = 2;
            wbv.AddItemToCartById(201, 2, false);
            wbv.AddItemToCartById(501, 1, false);
            Assert.True(Task.Run(() => GlobalVars.Billing.TableBookAsync(false)).Result);

            // as frmTouchMe opens it for a table (Show instead of ShowDialog)
            using (var f = new frmOpenTables { CurrentTableNr = 2, CurrentChairNr = 0 })
            {
                f.Show();
                Application.DoEvents();
                var grid = (UltraGrid)f.Controls.Find("ugtSell", true).Single();
                var rows = grid.Rows.Cast<UltraGridRow>().Select(r => r.Cells["MenueDesc"].Value.ToString()).ToList();
                f.Close();
                Assert.Equal(new[] { "Wiener Schnitzel vom Schwein", "Märzen 0,5l" }, rows);
            }
        }
    }
}
