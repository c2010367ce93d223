/*
 * Shows a list of crypto pay rates as touch buttons and returns the chosen source. The caller sets
 * PayRates before the form loads. On load, each rate becomes one button labelled with its source,
 * rate and target, tagged with its source. A click stores that tag in CryptoId and closes the
 * form.
 */
using System;
using cardsandkeys;
using privitix.classes;
using System.Linq;
using touchme;
using System.Collections.Generic;

namespace privitix.forms
{
    public partial class frmCryptoPayRates : System.Windows.Forms.Form
    {
        public CoinwayPayRates PayRates { get; set; }
        public string CryptoId { get; set; }

        public frmCryptoPayRates()
        {
            InitializeComponent();
        }

        private void frmCryptoPayRates_Load(object sender, EventArgs e)
        {
            // With no rates, no buttons are created.
            if (PayRates.Items.Count() > 0)
            {
                List<TouchButton> btns = new List<TouchButton>();
                int i = 0;

                foreach (CoinwayPayRate item in PayRates.Items)
                {
                    btns.Add(new TouchButton()
                    {
                        Description = item.Source + " (" + item.Rate.ToString("#,##0.0000") + ") " + item.Target,
                        Tag = item.Source,
                        ID = i,
                        Columns = 1,
                        Rows = 1,
                        Position = i,
                        BackColor = GlobalVars.Setting.HTMLButtonBackColor
                    });
                    i++;
                }

                ucRates.Columns = 2;
                // Decimal division rounds an odd count up, so 5 rates give Ceiling(2.5) = 3 rows
                // in two columns.
                ucRates.Rows = (short)Math.Ceiling(PayRates.Items.Count() / new decimal(2));
                ucRates.CreateButtons(btns);
            }
        }

        private void ucRates_Clicked(object sender, ClickedEventArgs e)
        {
            // Only this handler sets CryptoId inside the form.
            CryptoId = e.CurrentTag;
            Close();
        }
    }
}
