using System;
using System.Windows.Forms;

using privitix.classes;

using touchme;

namespace privitix
{
    /// <summary>
    /// Asks for a code (rebate, voucher or sale code) from the keyboard, a scanner or the touch
    /// keypad. OK hides the form and the caller reads Code; abbrechen disposes it.
    /// </summary>
    public partial class frmCode : Form
    {
        public frmCode()
        {
            InitializeComponent();
        }

        public string Code
        {
            get { return txtCode.Text.Trim(); }
        }

        private void frmCode_Load(object sender, EventArgs e)
        {
            try
            {
                this.BackColor = GlobalVars.Setting.BackColor;
                lblHeader.ForeColor = GlobalVars.Setting.DefaultForeColor;
                // Ziffern, löschen, leeren und OK (-4)
                GlobalVars.ControlSetting.SetupNumberControl(ucNumbers, false, true, true, false, false);
                txtCode.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmCode.Load", true);
            }
        }

        private void ucNumbers_Clicked(object sender, ClickedEventArgs e)
        {
            try
            {
                // Keypad codes: zero and above is a digit, -1 deletes the last character, -3
                // clears and -4 confirms.
                if (e.IDClicked >= 0)
                {
                    txtCode.Text += e.IDClicked.ToString();
                }
                else if (e.IDClicked == -1 && txtCode.Text.Length > 0)
                {
                    txtCode.Text = txtCode.Text.Substring(0, txtCode.Text.Length - 1);
                }
                else if (e.IDClicked == -3)
                {
                    txtCode.Text = "";
                }
                else if (e.IDClicked == -4)
                {
                    this.DialogResult = DialogResult.OK;
                }
                txtCode.Focus();
                txtCode.SelectionStart = txtCode.Text.Length;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmCode.ucNumbers_Clicked", true);
            }
        }

        private void txtCode_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                this.DialogResult = DialogResult.OK;
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Dispose();
        }
    }
}
