using System;
using System.Windows.Forms;

using privitix.classes;

namespace privitix
{
    /// <summary>
    /// Asks for one date (e.g. the date of the original card payment of a refund). OK hides the
    /// form and the caller reads Date; Abbrechen disposes it.
    /// </summary>
    public partial class frmDate : Form
    {
        public frmDate()
        {
            InitializeComponent();
        }

        public DateTime Date
        {
            get { return mcDate.SelectionStart.Date; }
            set { mcDate.SetDate(value); }
        }

        private void frmDate_Load(object sender, EventArgs e)
        {
            try
            {
                this.BackColor = GlobalVars.Setting.BackColor;
                lblHeader.ForeColor = GlobalVars.Setting.DefaultForeColor;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmDate.Load", true);
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Dispose();
        }
    }
}
