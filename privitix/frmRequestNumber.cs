/*
 * Collects a request number, its date and a note in a small dialog. The caller fills the three
 * properties, shows the form, and reads them back after OK. The getters trim the texts and drop
 * the time from the date. On load, the colors come from the global settings and an on-screen
 * keypad is set up. The keypad edits only the request number field. Both its confirm key and the
 * OK button set DialogResult to OK.
 */
using System;
using System.Windows.Forms;

using privitix.classes;

using touchme;

namespace privitix
{
    /// <summary>
    /// Asks for the request (order) number, its date and a note that the bill prints. The caller
    /// sets the current values; OK hides the form and the caller reads them back, abbrechen
    /// disposes it.
    /// </summary>
    public partial class frmRequestNumber : Form
    {
        public frmRequestNumber()
        {
            InitializeComponent();
        }

        public string RequestNumber
        {
            // Leading and trailing blanks are trimmed, so an entry of spaces only reads back as an
            // empty string.
            get { return txtRequestNumber.Text.Trim(); }
            set { txtRequestNumber.Text = value; }
        }

        public DateTime RequestDate
        {
            // Only the date part is returned, so a value set as 14:30 on a given day reads back as
            // midnight of that day.
            get { return dtpRequestDate.Value.Date; }
            set { dtpRequestDate.Value = value; }
        }

        public string RequestNote
        {
            get { return txtRequestNote.Text.Trim(); }
            set { txtRequestNote.Text = value; }
        }

        private void frmRequestNumber_Load(object sender, EventArgs e)
        {
            // Any failure while styling is logged, and the form still opens unstyled.
            try
            {
                this.BackColor = GlobalVars.Setting.BackColor;
                lblRequestNumber.ForeColor = GlobalVars.Setting.DefaultForeColor;
                lblRequestDate.ForeColor = GlobalVars.Setting.DefaultForeColor;
                lblRequestNote.ForeColor = GlobalVars.Setting.DefaultForeColor;
                GlobalVars.ControlSetting.SetupNumberControl(ucNumbers, false, true, true, false, false);
                txtRequestNumber.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmRequestNumber.Load", true);
            }
        }

        private void ucNumbers_Clicked(object sender, ClickedEventArgs e)
        {
            try
            {
                // The keypad types into the request number: a digit is appended, -1 deletes the
                // last character, -3 clears and -4 confirms.
                if (e.IDClicked >= 0)
                {
                    // Digits are appended as text, so pressing 1, 2 and then 3 gives "123".
                    txtRequestNumber.Text += e.IDClicked.ToString();
                }
                else if (e.IDClicked == -1 && txtRequestNumber.Text.Length > 0)
                {
                    txtRequestNumber.Text = txtRequestNumber.Text.Substring(0, txtRequestNumber.Text.Length - 1);
                }
                else if (e.IDClicked == -3)
                {
                    txtRequestNumber.Text = "";
                }
                else if (e.IDClicked == -4)
                {
                    this.DialogResult = DialogResult.OK;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmRequestNumber.ucNumbers_Clicked", true);
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // This sets no DialogResult of OK and disposes the form together with its text boxes.
            this.Dispose();
        }
    }
}
