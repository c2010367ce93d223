using System;
using System.Windows.Forms;

using privitix.classes;

namespace privitix
{
    /// <summary>
    /// Shown before the legacy screen is built: waits until the local database can be opened (its
    /// service may still be starting with the machine), checking once a second, and closes
    /// itself then. "weiter" closes it at once.
    /// </summary>
    public partial class frmPreLoad : Form
    {
        public frmPreLoad()
        {
            InitializeComponent();
        }

        private void timCheck_Tick(object sender, EventArgs e)
        {
            timCheck.Enabled = false;
            try
            {
                if (GlobalVars.DataBase.ConnectionIsValid())
                {
                    this.Close();
                    return;
                }
                lblInfo.Text = "Warten auf die Datenbank... (" + DateTime.Now.ToString("HH:mm:ss") + ")";
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmPreLoad.timCheck_Tick", true);
            }
            timCheck.Enabled = true;
        }

        private void btnContinue_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
