using System;
using System.Windows.Forms;

using privitix.classes;

namespace privitix
{
    /// <summary>
    /// Asks for a date range (e.g. of the journal to send). The caller sets StartDate; EndDate
    /// starts at today. OK hides the form and the caller reads both dates; Abbrechen disposes it.
    /// </summary>
    public partial class frmDateSelect : Form
    {
        public frmDateSelect()
        {
            InitializeComponent();
            EndDate = DateTime.Today;
        }

        public DateTime StartDate
        {
            get { return mcStartDate.SelectionStart.Date; }
            set { mcStartDate.SetDate(value); }
        }

        public DateTime EndDate
        {
            get { return mcEndDate.SelectionStart.Date; }
            set { mcEndDate.SetDate(value); }
        }

        private void frmDateSelect_Load(object sender, EventArgs e)
        {
            try
            {
                this.BackColor = GlobalVars.Setting.BackColor;
                lblStartDate.ForeColor = GlobalVars.Setting.DefaultForeColor;
                lblEndDate.ForeColor = GlobalVars.Setting.DefaultForeColor;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmDateSelect.Load", true);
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
