/*
 * Builds a borderless message-entry form where quick-text buttons, read from a comma-separated
 * setting, append words to a multiline text box. On load, SetupLayout places and styles the form
 * on the configured monitor, then LoadText fills the touch button block, and only then is the
 * preset Message copied into the text box. If the current cart has items, the send button is
 * relabelled and the printer list is hidden. Otherwise the list is filled with the installed
 * printers. Clicks on the button block are routed through ucTMTextBlock_Clicked, which either
 * opens the on-screen keyboard or appends the clicked button's tag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using privitix.classes;

using touchme;

namespace privitix
{
    public partial class frmMessage : Form
    {
        /// <summary>
        /// Read only in frmMessage_Load, so it must be set before the form is shown to appear in
        /// the text box.
        /// </summary>
        public string Message { get; set; } = string.Empty;
        private classes.Printing m_printmessage = new classes.Printing();
        public frmMessage()
        {
            InitializeComponent();
        }

        private void btnSenMessage_Click(object sender, EventArgs e)
        {
        }

        private void frmMessage_Load(object sender, EventArgs e)
        {
            try
            {
                SetupLayout();
                LoadText();

                txtMessage.Text = this.Message;
                // When the cart has items, the printer choice is hidden and the button is
                // relabelled.
                if (GlobalVars.Billing.CurrentCart.Items.Count() > 0)
                {
                    btnSenMessage.Text = "Nachricht am Bon";
                    cbPrinters.Visible = false;
                }
                else
                {

                    // Fills the list with installed printer names in system order; a configured
                    // printer name is then written into the combo text, even if it is not in the
                    // list.
                    for (int i = 0; i < System.Drawing.Printing.PrinterSettings.InstalledPrinters.Count; i++)
                    {
                        cbPrinters.Items.Add(System.Drawing.Printing.PrinterSettings.InstalledPrinters[i].ToString());
                    }
                    if (GlobalVars.Setting.PrinterName.Length > 0)
                    {
                        cbPrinters.Text = GlobalVars.Setting.PrinterName;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmMessage.Load", true);
            }

        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void LoadText()
        {
            try
            {
                // Each comma-separated entry becomes one button, repeats included, in the order
                // written. For example, "Hallo,Danke" gives rows with ID and Position 0 and 1.
                string[] strText = GlobalVars.Setting.TextBox.Split(',');
                List<string> m_lstText = new List<string>();
                foreach (string m_text in strText)
                    m_lstText.Add(m_text);

                List<string> m_distinct = new List<string>();
                m_distinct.AddRange(m_lstText.Distinct());

                DataTable tbl = GlobalVars.DataBase.EmptyButtons();
                DataRow rw;
                int maxrows = 0;

                foreach (string Text in m_lstText)
                {
                    rw = tbl.NewRow();
                    // ID and Position share the running counter, so buttons keep the setting's
                    // order.
                    rw["ID"] = maxrows;
                    rw["Description"] = Text;
                    // The Tag is what gets appended to the message on click, and here it equals
                    // the caption.
                    rw["Tag"] = Text;
                    rw["Position"] = maxrows;
                    rw["ImagePath"] = "00000";
                    rw["BackColor"] = GlobalVars.Setting.HTMLButtonBackColor;
                    rw["LeaveColor"] = GlobalVars.Setting.HTMLButtonBackColor;
                    tbl.Rows.Add(rw);
                    maxrows++;
                }
                // The keyboard button always comes last; after the example above it would get ID
                // 2. Its "<KB>" tag is the value that ucTMTextBlock_Clicked checks for.
                if (GlobalVars.Setting.OpenWindowsKeyboard)
                {
                    rw = tbl.NewRow();
                    rw["ID"] = maxrows;
                    rw["Description"] = "Tastatur";
                    rw["Tag"] = "<KB>";
                    rw["Position"] = maxrows;
                    rw["ImagePath"] = "00000";
                    rw["BackColor"] = GlobalVars.Setting.HTMLButtonBackColor;
                    rw["LeaveColor"] = GlobalVars.Setting.HTMLButtonBackColor;
                    tbl.Rows.Add(rw);
                    maxrows++;
                }

                // The block is only built and brought in front of the text box when at least one
                // row exists.
                if (maxrows > 0)
                {
                    ucTMTextBlock.CreateButtons(tbl);
                    this.ucTMTextBlock.Visible = true;
                    this.ucTMTextBlock.BringToFront();
                }
                else
                {
                    ucTMTextBlock.Visible = false;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".LoadText", true);
            }

        }

        private void SetupLayout()
        {
            try
            {
                Screen[] scr;
                scr = Screen.AllScreens;
                // Puts the form on the screen picked by MonitorIndex. If that index is out of
                // range, the catch logs it and the rest of the styling is skipped.
                base.Location = scr[GlobalVars.MonitorIndex].Bounds.Location;
                this.Left = scr[GlobalVars.MonitorIndex].Bounds.Left;
                this.Top = scr[GlobalVars.MonitorIndex].Bounds.Top;
                this.Height = GlobalVars.MainFormHeight + 20;
                this.Width = GlobalVars.MainFormWidth;

                this.BackColor = GlobalVars.Setting.BackColor;

                foreach (Control cbo in this.Controls)
                {
                    if (cbo is Button)
                    {
                        Button button = (Button)cbo;
                        button.ForeColor = GlobalVars.Setting.ButtonForeColor;
                        button.BackColor = GlobalVars.Setting.ButtonBackColor;
                        button.Font = GlobalVars.Setting.ButtonFont;
                        button.FlatStyle = FlatStyle.Flat;
                        button.Height = (int)GlobalVars.MinButtonHeight;
                    }
                    else if ((cbo is Label && cbo.Name != "lblHeader") || cbo is TextBox)
                    {
                        cbo.ForeColor = GlobalVars.Setting.DefaultForeColor;
                        cbo.Font = new Font(GlobalVars.Setting.FontName, GlobalVars.Setting.FontSize * 2);
                        cbo.BackColor = GlobalVars.Setting.BackColor;
                    }
                    else
                    {
                        cbo.BackColor = GlobalVars.Setting.BackColor;
                        cbo.ForeColor = GlobalVars.Setting.DefaultForeColor;
                    }
                }
                // Set after the loop because the combo box falls into the general branch, which
                // only sets colours.
                this.cbPrinters.Height = (int)GlobalVars.MinButtonHeight;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".SetupLayout", true);
            }
        }

        private void ucTMTextBlock_Clicked(object sender, ClickedEventArgs e)
        {
            try
            {
                if (e.CurrentTag == "<KB>")
                    GlobalVars.OpenOSKeyboard();
                else
                {
                    // Adds a separating space unless the text is empty or already ends in a space,
                    // so "Hallo" plus "Danke" gives "Hallo Danke".
                    if (txtMessage.Text.Length > 0
                        && txtMessage.Text.LastIndexOf(' ') != txtMessage.Text.Length - 1)
                        txtMessage.Text += " ";
                    txtMessage.Text += e.CurrentTag;
                    txtMessage.Focus();
                    // Moves the caret to the end so typing continues after the appended word.
                    txtMessage.SelectionStart = txtMessage.Text.Length;
                    txtMessage.SelectionLength = 0;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".ucTMTextBlock_Clicked", true);
            }
        }
    }
}
