// The till's prints (002): the receipt at the bill with its RKSV code, the kitchen's production ticket, the totals and
// the day close's report, printed through Mono's PrintDocument onto the run's CUPS queues (stubs/Cups: cups-pdf, one
// folder of PDF files a queue) and read back with pdftotext. Runs under xvfb-run.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using privitix.classes;
using Xunit;

namespace Kassa.Tests
{
    [Collection("Till")]
    public class PrintingTests
    {
        private readonly TillFixture m_till;
        private readonly Page m_page;

        // the restaurant's data loaded, Anna logged in and an empty bill without table, as the page starts a sale
        public PrintingTests(TillFixture till)
        {
            m_till = till;
            m_page = till.LoadDataAndLogIn();
        }

        [Fact]
        public void The_receipt_of_a_cash_sale_holds_its_items_total_and_payment()
        {
            string[] before = Pdfs("BONDRUCKER");
            Sell();
            string receipt = NewPdfText("BONDRUCKER", before);
            Assert.Contains("Wiener Schnitzel vom Schwein", receipt);
            Assert.Contains("Märzen 0,5l", receipt);
            Assert.Contains(29.80m.ToString("#,##0.00"), receipt);
            Assert.Contains(34.60m.ToString("#,##0.00"), receipt);
            Assert.Contains("bar", receipt);
            // the RKSV code of the signed bill: its QR image and the lines beside it
            Assert.Contains("Kassa-ID:KASSE-1", receipt);
            Assert.Contains("FT-Nr:", receipt);
            Assert.Contains("FT-Datum:" + DateTime.Today.ToString("yyyy-MM-dd"), receipt);
        }

        [Fact]
        public void The_kitchen_ticket_of_a_sale_holds_only_the_kitchens_items()
        {
            string[] before = Pdfs("KÜCHE"), beforeBar = Pdfs("SCHANK");
            Sell();
            string kitchen = NewPdfText("KÜCHE", before);
            Assert.Contains("Wiener Schnitzel vom Schwein", kitchen);
            Assert.DoesNotContain("Märzen", kitchen);
            string bar = NewPdfText("SCHANK", beforeBar);
            Assert.Contains("Märzen 0,5l", bar);
            Assert.DoesNotContain("Schnitzel", bar);
        }

        [Fact]
        public void A_note_to_an_item_reaches_the_kitchen_beside_the_same_item_without_one()
        {
            string[] before = Pdfs("KÜCHE");
            m_page.Call(w => GlobalVars.Billing.AddMenue(201, 1));
            m_page.Call(w => GlobalVars.Billing.AddMenue(201, 1, TextEntered: "ohne Zitrone"));
            Bill(29.80);
            Assert.Contains("ohne Zitrone", NewPdfText("KÜCHE", before));
        }

        [Fact]
        public void The_totals_print_the_categories_sold_in_the_chosen_time()
        {
            Sell();
            string[] before = Pdfs("BONDRUCKER");
            GlobalVars.CurrentUser = GlobalVars.UserDataList.GetUserByUserName("Chefin");
            m_page.Call(w => w.MoreButtonClicked(GlobalVars.ButtonActions.Umsatz));
            m_page.Call(w => w.GetTotals(DateTime.Today.ToString("yyyy-MM-ddT00:00"), DateTime.Now.AddMinutes(1).ToString("yyyy-MM-ddTHH:mm"), ""));
            m_page.Call(w => w.PrintTotals());
            string totals = NewPdfText("BONDRUCKER", before);
            Assert.Contains("UMSATZ:" + DateTime.Today.ToString("dd.MM.yyyy") + " 00:00", totals);
            Assert.Contains("Hauptspeisen", totals); // the Schnitzel's category
            Assert.Contains("Bier und Wein", totals); // the Märzen's
        }

        [Fact]
        public void The_day_close_prints_its_report_with_the_days_totals()
        {
            Assert.True(m_page.Call(w => w.LoginUser("Chefin", "9999"))); // the day close right
            GlobalVars.DataBase.ExecuteNonQuery("DELETE FROM tOpenTables"); // tables other tests left open (a day close refuses them)
            Sell();
            TillFixture.Set("m_checkstockondayclose", (bool?)false); // without the stock count (the stock tests take that way)
            try
            {
                using (new Dialogs(System.Windows.Forms.DialogResult.Yes)) // confirmed
                {
                    m_page.Call(w => w.MoreButtonClicked(GlobalVars.ButtonActions.DayClose));
                    Func<bool> ended = () => { lock (m_page.Js) return m_page.Js.Contains("openDayClose();") && !GlobalVars.Billing.RunningBill; };
                    for (int i = 0; i < 600 && !ended(); i++)
                        Thread.Sleep(100);
                    Assert.True(ended(), "the day close did not end");
                }
                string[] before = Pdfs("BONDRUCKER");
                m_page.Call(w => w.GetDayCloseData()); // as the page shows the close
                string report = NewPdfText("BONDRUCKER", before, "Summe EUR"); // not the terminal's report, printed by the close
                decimal total = Convert.ToDecimal(GlobalVars.DataBase.ExecuteScalar("SELECT SUM(p.Amount) FROM tInvoiceContactPayments p JOIN tInvoiceContact i ON i.ID_InvoiceContact=p.ID_InvoiceContact"
                    + " JOIN tDayCloseInvoices d ON d.ID_Invoice=i.ID_Invoice WHERE d.ID_DayClose=" + GlobalVars.CurrentDayClose));
                Assert.Contains("Tagesabschluss", report);
                Assert.Contains("x bar", report);
                Assert.Contains("Summe EUR", report);
                Assert.Contains(total.ToString("#,##0.00"), report);
            }
            finally { GlobalVars.ResetSettings(); }
        }

        /// <summary>Two Wiener Schnitzel (kitchen) and a Märzen (bar) for 34,60, paid in cash and billed.</summary>
        private void Sell()
        {
            m_page.Call(w => w.AddItemToCartById(201, 2, false));
            m_page.Call(w => w.AddItemToCartById(501, 1, false));
            Bill(34.60);
        }

        /// <summary>The cart paid in cash and billed, as the page bills it.</summary>
        private void Bill(double Paid)
        {
            using (new Dialogs())
            {
                m_page.Call(w => w.BillingButtonClicked(GlobalVars.ButtonActions.Rechnung));
                m_page.Call(w => w.AddPaymentToCart(1, Paid));
                Assert.True(m_page.Call(w => w.CreateBill()));
            }
        }

        private string[] Pdfs(string queue)
        {
            string dir = Path.Combine(m_till.PrintsDir, queue);
            return Directory.Exists(dir) ? Directory.GetFiles(dir, "*.pdf") : new string[0];
        }

        /// <summary>The text of the PDF that the queue prints next (after those of before) and that holds the text holding,
        /// read with pdftotext.</summary>
        private string NewPdfText(string queue, string[] before, string holding = "")
        {
            var seen = before.ToList();
            for (int i = 0; i < 300; i++)
            {
                string pdf = Pdfs(queue).Except(seen).FirstOrDefault();
                // cups-pdf writes the file and then hands it over: its size stays put once it is done
                if (pdf != null && new FileInfo(pdf).Length > 0)
                {
                    Thread.Sleep(500);
                    var info = new ProcessStartInfo("pdftotext", "\"" + pdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true };
                    using (var process = Process.Start(info))
                    {
                        string text = process.StandardOutput.ReadToEnd();
                        process.WaitForExit();
                        if (text.Contains(holding))
                            return text;
                        seen.Add(pdf);
                    }
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException("nothing printed on " + queue);
        }
    }
}
