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
        private readonly TillFixture m_till;

        public OpenTablesTests(TillFixture till) => m_till = till;

        [Fact]
        public void Open_tables_screen_shows_the_items_booked_on_the_table()
        {
            var page = m_till.LoadData();
            // the page's cart on table 2 ("Tisch 2"), booked onto the table as the web screen books it
            page.Call(w => GlobalVars.Billing.TableId = 2);
            page.Call(w => w.AddItemToCartById(201, 2, false));
            page.Call(w => w.AddItemToCartById(501, 1, false));
            Assert.True(page.Call(w => GlobalVars.Billing.TableBookAsync(false)));

            // as frmTouchMe opens it for a table (Show instead of ShowDialog), on the window's thread
            var rows = page.Call(w =>
            {
                using (var f = new frmOpenTables { CurrentTableNr = 2, CurrentChairNr = 0 })
                {
                    f.Show();
                    Application.DoEvents();
                    var grid = (UltraGrid)f.Controls.Find("ugtSell", true).Single();
                    var cells = grid.Rows.Cast<UltraGridRow>().Select(r => r.Cells["MenueDesc"].Value.ToString()).ToList();
                    f.Close();
                    return cells;
                }
            });
            Assert.Equal(new[] { "Wiener Schnitzel vom Schwein", "Märzen 0,5l" }, rows);
        }
    }
}
