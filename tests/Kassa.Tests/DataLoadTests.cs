// The till's data load (002 InitApplicationAsync behind the activation check: WebTransfer.GetDataAsync, then
// DataBase.LoadDataSetAsync) and the categories and items that the main window hands the web page; runs under xvfb-run.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using privitix.classes;
using privitix.classes.interop;
using Xunit;

namespace Kassa.Tests
{
    [Collection("Till")]
    public class DataLoadTests
    {
        private readonly TillFixture m_till;

        public DataLoadTests(TillFixture till) => (m_till = till).Start();

        [Fact]
        public void Full_transfer_brings_the_restaurants_categories_and_items_to_the_page()
        {
            Run(() => GlobalVars.WebTransfer.GetDataAsync(true));
            Run(() => GlobalVars.DataBase.LoadDataSetAsync());

            // frmWebTouch: setStartItemCategory with the start category, then GetItems of a category for renderItems
            var categories = GlobalVars.DataBase.StartItemCategory.SubCategories;
            Assert.Equal(new[] { "Vorspeisen", "Hauptspeisen", "Desserts", "Alkoholfreie Getränke", "Bier und Wein" }, categories.Select(c => c.Description));
            var page = m_till.LoadData();
            foreach (var category in categories)
                page.Call(w => w.GetItems(category.Id));
            var rendered = page.Js.Where(j => j.StartsWith("renderItems(")).ToList();
            Assert.Equal(5, rendered.Count);
            Assert.StartsWith("renderItems(3,", rendered[1]);
            Assert.Contains("Wiener Schnitzel vom Schwein", rendered[1]);
            Assert.Equal(20, categories.Sum(c => GlobalVars.DataBase.PriceListByCategory(c.Id).Count));
        }

        [Fact]
        public void Incremental_transfer_brings_only_central_changes_a_full_one_replaces_all()
        {
            const string name = "SELECT MenueDesc FROM tBuffetMenue WHERE ID_BuffetMenue=101";
            Run(() => GlobalVars.WebTransfer.GetDataAsync(true));
            GlobalVars.DataBase.ExecuteNonQuery("UPDATE tBuffetMenue SET MenueDesc='lokal' WHERE ID_BuffetMenue=101");
            Run(() => GlobalVars.WebTransfer.GetDataAsync(false)); // the restaurant's data is older than the last transfer
            Assert.Equal("lokal", GlobalVars.DataBase.ExecuteScalar(name));
            Run(() => GlobalVars.WebTransfer.GetDataAsync(true));
            Assert.Equal("Frittatensuppe", GlobalVars.DataBase.ExecuteScalar(name));
        }

        // off the UI thread, as Program.InitApplicationAsync runs (GlobalVars' controls gave this thread the WinForms context)
        private static void Run(System.Func<Task> step) => Task.Run(step).Wait();
    }
}
