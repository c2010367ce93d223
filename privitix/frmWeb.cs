using System;
using System.Windows.Forms;

using privitix.classes;

namespace privitix
{
    /// <summary>
    /// Shows a web page (the customer pages of the web portal, the page of a CoinwayPay payment)
    /// on the monitor MonitorIndex. "abbrechen" sets CancelButtonClicked and closes the window,
    /// "schließen" only closes it. With ReloadCustomersOnClosing the customers are fetched from the
    /// web service and read again when the window closes, so changes made on the page count.
    /// </summary>
    public partial class frmWeb : Form
    {
        public frmWeb()
        {
            InitializeComponent();
        }

        public string Url { get; set; }
        public int MonitorIndex { get; set; }
        public bool CancelButtonClicked { get; private set; }
        public bool ReloadCustomersOnClosing { get; set; }

        private void frmWeb_Load(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(Url))
                {
                    wbBrowser.Navigate(Url);
                }
                this.BackColor = GlobalVars.Setting.BackColor;
                this.Bounds = Screen.AllScreens[MonitorIndex].Bounds;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmWeb.Load", true);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            CancelButtonClicked = true;
            this.Close();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void frmWeb_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (!ReloadCustomersOnClosing)
            {
                return;
            }
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                GlobalVars.WebTransfer.GetData(false);
                GlobalVars.DataBase.LoadCustomersAsync().Wait();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmWeb.FormClosed", true);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }
    }
}
