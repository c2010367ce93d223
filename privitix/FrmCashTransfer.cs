/*
 * Books a cash hand-over between two users. The form checks the amount, users and payment
 * category, writes two cash book entries through GlobalVars.SQLCommand, sends them with
 * GlobalVars.WebTransfer and prints a slip. The amount comes from one of two places. The touch
 * keypad edits the text box named in sLastFocusedControl, and the coin-and-note count grid writes
 * its total into the amount box whenever a row edit is committed. Each change of user, category or
 * amount reruns Calculate, which shows both users' current and projected balances. In count mode,
 * the non-zero counts are also exported as XML and sent, and the file moves to a backup folder
 * once sending succeeds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using privitix.classes;
using privitix.classes.entity;

namespace privitix
{
    public partial class frmCashTransfer : Form
    {
        /// <summary>
        /// Name of the control the keypad writes into. It is looked up with Controls.Find on every
        /// key, so it must name an existing control, and only a TextBox target is edited.
        /// </summary>
        private string sLastFocusedControl = "txtAmount";
        /// <summary>
        /// True until the first digit is typed, so the first digit replaces the shown text (such as
        /// the initial 0,00) instead of being appended; the -3 key sets it back to true.
        /// </summary>
        private bool bFirstNumberClick = true;

        /// <summary>
        /// Flipped by btnCoins_Click; while true, SaveTransfer also exports and sends the counted
        /// coins and notes.
        /// </summary>
        private bool _collectCoinsAndNotes = false;
        /// <summary>
        /// Count table bound to ugCoinsNotes. LoadData adds the Amount and computed Total columns
        /// to the settings table taken from _coinsNotes.
        /// </summary>
        private DataTable dtCoinsNotes;
        private classes.CoinsNotes _coinsNotes = new classes.CoinsNotes();

        /// <summary>
        /// Template whose id, yyyyMMdd and HHmm parts are replaced in SaveTransfer. With a booking
        /// result of 42 it becomes 42~ followed by the eight-digit date, the four-digit time and
        /// ~Transfer.xml.
        /// </summary>
        private const string FILE_NAME = "id~yyyyMMdd~HHmm~Transfer.xml";
        /// <summary>
        /// Both folders are appended to the roaming application data path plus \SYNOVIA. Files wait
        /// in the export folder and move to backup only after a successful send.
        /// </summary>
        private const string EXPORT_FOLDER = "\\KASSA\\coinsnotes\\";
        private const string BACKUP_FOLDER = "\\KASSA\\coinsnotes\\backup\\";

        /// <summary>
        /// Both are refilled by Total on each call: total over all rows, totalBankTransfer over
        /// rows flagged BankTransfer.
        /// </summary>
        private decimal totalBankTransfer = 0;
        private decimal total = 0;

        public frmCashTransfer()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// LoadData runs before SetupLayout, so the combo boxes and grid are filled before the
        /// controls are restyled and the keypad buttons are created.
        /// </summary>
        private void frmCashTransfer_Load(object sender, EventArgs e)
        {
            this.LoadData();
            this.SetupLayout();
        }

        private void btnBook_Click(object sender, EventArgs e)
        {
            this.SaveTransfer();
        }

        /// <summary>
        /// Fills the user, note and payment category lists and prepares the count table. Any
        /// exception stops loading at that point and is logged.
        /// </summary>
        private void LoadData()
        {
            try
            {
                foreach (User u in GlobalVars.UserDataList.UserDataList)
                {
                    this.cbFromUser.Items.Add(u.UserName);
                    this.cbToUser.Items.Add(u.UserName);
                }

                // Notes come from a semicolon-separated setting; each piece becomes one entry,
                // empty pieces included.
                foreach (string note in GlobalVars.Setting.CashBookEntries.Split(';'))
                    this.cbNote.Items.Add(note);

                // Preselects the logged-in database user as the giving user.
                this.cbFromUser.Text = GlobalVars.Setting.DatabaseUser;

                // Only categories whose Id appears in this semicolon-separated list are offered.
                // Each item keeps its Id in Value for the bookings and balance queries, and a
                // piece that is not a whole number makes int.Parse throw.
                List<int> allowedPayments = GlobalVars.Setting.DayCloseToCashBookPayments.Split(';').Select(int.Parse).ToList();
                foreach (PaymentCategory p in GlobalVars.DataBase.PaymentCategoryList.Where(p => allowedPayments.Contains(p.Id)))
                {
                    ComboboxItem item = new ComboboxItem();
                    item.Text = p.Description;
                    item.Value = p.Id;

                    this.cbPaymentCategory.Items.Add(item);
                }

                this.dtCoinsNotes = this._coinsNotes.CoinsNotesSettingData;
                // Amount holds the count typed into the grid. Total is computed by the DataTable
                // expression: with Amount 3 and Value 20 it reads 60, and it stays null while
                // Amount is null.
                DataColumn dc = new DataColumn("Amount");
                dc.DataType = System.Type.GetType("System.Int32");
                this.dtCoinsNotes.Columns.Add(dc);

                DataColumn dcTotal = new DataColumn("Total");
                dcTotal.DataType = System.Type.GetType("System.Decimal");
                dcTotal.Expression = "Amount * Value";
                this.dtCoinsNotes.Columns.Add(dcTotal);

                // Binding raises the grid's InitializeLayout, which addresses the columns of this
                // table by name.
                this.ugCoinsNotes.DataSource = this.dtCoinsNotes;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".LoadData", true);
            }
        }

        private void ClearCoinsAndNotes()
        {
        }

        /// <summary>
        /// Validates the input, books the transfer as two cash book entries, optionally exports the
        /// coin count, sends the data and prints. A failed check shows a message and returns before
        /// anything is written.
        /// </summary>
        private void SaveTransfer()
        {
            try
            {
                decimal dAmount = 0;
                // Text that fails to parse under Utils.Culture leaves dAmount at 0, which the next
                // check rejects like a negative amount.
                decimal.TryParse(this.txtAmount.Text, System.Globalization.NumberStyles.Number, Utils.Culture, out dAmount);

                if (dAmount <= 0)
                {
                    MessageBox.Show("Betrag muss größer als 0 sein.", "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }

                // A transfer needs two different, non-empty users.
                if (string.IsNullOrEmpty(this.cbFromUser.Text) || string.IsNullOrEmpty(this.cbToUser.Text) || this.cbToUser.Text == this.cbFromUser.Text)
                {
                    MessageBox.Show("Die Benutzer dürfen nicht gleich oder leer sein.", "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }

                if (string.IsNullOrEmpty(this.cbPaymentCategory.Text))
                {
                    MessageBox.Show("Sie müssen eine Zahlungsart auswählen.", "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }

                ComboboxItem item = (ComboboxItem)cbPaymentCategory.SelectedItem;

                // For note Kassa, category Bar, receiver B and giver A this gives "Kassa Bar an B
                // von A"; Trim removes the leading space when no note is chosen.
                string sNote = (this.cbNote.Text + " " + this.cbPaymentCategory.Text + " an " + this.cbToUser.Text + " von " + this.cbFromUser.Text).Trim();

                // First entry: the amount goes in the fifth argument and is booked for the
                // receiving user. The returned value names the export file and is sent with the
                // count data.
                int iResult = GlobalVars.SQLCommand.UpdateCashBook(0, DateTime.Today, sNote, 0, dAmount, 0, 0, this.cbToUser.Text, Convert.ToInt32(item.Value));

                // The count export has its own try, so a failure there is logged while the second
                // booking and the printing still go ahead.
                try
                {
                if (this._collectCoinsAndNotes)
                {
                    string sFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\SYNOVIA" + EXPORT_FOLDER;
                    string sBackupFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\SYNOVIA" + BACKUP_FOLDER;
                    string sFileName = FILE_NAME
                        .Replace("yyyyMMdd", DateTime.Now.ToString("yyyyMMdd"))
                        .Replace("HHmm", DateTime.Now.ToString("HHmm"))
                        .Replace("id", iResult.ToString())
                        .Replace("EWS", sNote);

                    sFileName = privitix.classes.Utils.VaildFileName(sFileName);

                    // CreateDirectory creates any missing part of each path and does nothing when
                    // the folder already exists, so it can run on every save.
                    Directory.CreateDirectory(sFolder);
                    Directory.CreateDirectory(sBackupFolder);

                    // Works on a copy, so removing uncounted rows leaves the grid's table
                    // untouched.
                    DataTable dtTransfers = this.dtCoinsNotes.Copy();

                    // Drops rows with no count or a zero count. Walking backwards keeps the
                    // indexes of unvisited rows valid if a delete removes a row at once;
                    // AcceptChanges then removes rows that were only marked as deleted.
                    for (int i = dtTransfers.Rows.Count - 1; i >= 0; i--)
                    {
                        DataRow dr = dtTransfers.Rows[i];
                        if (Convert.IsDBNull(dr["Amount"]) || Convert.ToDecimal(dr["Amount"]) == 0)
                            dr.Delete();
                    }
                    dtTransfers.AcceptChanges();

                    // Nothing is written or sent when every count is empty or zero.
                    if (dtTransfers.Rows.Count > 0)
                    {
                        dtTransfers.WriteXml(sFolder + sFileName);

                        // The XML just written is read back as text so it can be sent along with
                        // the booking id, the note and the database user.
                        StreamReader sr = new StreamReader(sFolder + sFileName);
                        string sXMLData = sr.ReadToEnd();
                        sr.Close();
                        sr.Dispose();

                        GlobalVars.WebTransfer.SendCashBookData();
                        // Only a successful send moves the file to backup; otherwise it stays in
                        // the export folder.
                        if (GlobalVars.WebTransfer.SendBankTransferData(iResult, sNote, sXMLData, GlobalVars.Setting.DatabaseUser, DateTime.Now))
                        {
                            File.Move(sFolder + sFileName, sBackupFolder + sFileName);
                        }
                    }
                }
                }
                catch (Exception exCounts)
                {
                    Log.LogError(exCounts, this.Name + ".SaveTransfer", true);
                }

                // Second entry for the giving user. The note names the users in the opposite
                // order, the amount goes in the sixth argument instead of the fifth, and the cash
                // book data is sent again.
                sNote = (this.cbNote.Text + " " + this.cbPaymentCategory.Text + " von " + this.cbFromUser.Text + " an " + this.cbToUser.Text).Trim();
                GlobalVars.SQLCommand.UpdateCashBook(0, DateTime.Today, sNote, 0, 0, dAmount, 0, this.cbFromUser.Text, Convert.ToInt32(item.Value));
                GlobalVars.WebTransfer.SendCashBookData();

                // Printing receives its values by key name before PrintCashTransfer uses them; the
                // amount is formatted with two decimals.
                classes.Printing p = new classes.Printing();
                p.AddStringToKnow("FromUser", this.cbFromUser.Text);
                p.AddStringToKnow("ToUser", this.cbToUser.Text);
                p.AddStringToKnow("Amount", dAmount.ToString("#,##0.00"));
                p.AddStringToKnow("Note", this.cbNote.Text);
                p.AddStringToKnow("PaymentCategory", this.cbPaymentCategory.Text);

                p.PrintCashTransfer(GlobalVars.Setting.PrinterName);

                // The form closes only after both entries are booked and the slip is printed. On
                // any exception outside the count export it stays open and the error is logged.
                this.Dispose();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".SaveTransfer", true);
            }
        }

        /// <summary>
        /// Places the form on the monitor chosen by GlobalVars.MonitorIndex, sizes it from the main
        /// form, applies the configured colors and fonts, then sets up the keypad.
        /// </summary>
        private void SetupLayout()
        {
            Screen[] screenList = System.Windows.Forms.Screen.AllScreens;
            this.Location = screenList[GlobalVars.MonitorIndex].Bounds.Location;

            this.BackColor = GlobalVars.Setting.BackColor;
            this.Left = screenList[GlobalVars.MonitorIndex].Bounds.Left;
            this.Top = screenList[GlobalVars.MonitorIndex].Bounds.Top;
            this.Width = GlobalVars.MainFormWidth + 5;
            this.Height = GlobalVars.MainFormHeight + 25;

            // Buttons get the button style. Labels (except one named lblHeader), text boxes, combo
            // boxes and date pickers get the default colors and, if that font is installed, the
            // default font. Other controls, such as the keypad and grid, get colors only.
            foreach (Control c in this.Controls)
            {
                if (c is Button)
                {
                    Button b = (Button)c;
                    b.ForeColor = classes.GlobalVars.Setting.ButtonForeColor;
                    b.BackColor = classes.GlobalVars.Setting.ButtonBackColor;
                    b.Font = classes.GlobalVars.Setting.ButtonFont;
                    b.FlatStyle = FlatStyle.Flat;
                }
                else if ((c is Label && c.Name != "lblHeader") || c is TextBox || c is ComboBox || c is DateTimePicker)
                {
                    c.ForeColor = GlobalVars.Setting.DefaultForeColor;
                    if (privitix.classes.Utils.FontExists(GlobalVars.Setting.DefaultFormFont.Name))
                        c.Font = GlobalVars.Setting.DefaultFormFont;
                    c.BackColor = GlobalVars.Setting.BackColor;
                }
                else
                {
                    c.BackColor = GlobalVars.Setting.BackColor;
                    c.ForeColor = GlobalVars.Setting.DefaultForeColor;
                }
            }

            // The keypad is configured after the loop, so its colors here replace those the loop
            // gave it. CreateButtons then builds the keys from GlobalVars.DataBase.NumberControl.
            this.ucNumbers.Columns = 3;
            this.ucNumbers.Rows = 5;
            this.ucNumbers.BackColor = classes.GlobalVars.Setting.BackColor;
            this.ucNumbers.MouseDownColor = GlobalVars.Setting.ButtonBackColor;
            this.ucNumbers.MouseUpColor = GlobalVars.Setting.ButtonBackColor;
            this.ucNumbers.MouseLeaveColor = GlobalVars.Setting.ButtonBackColor;
            this.ucNumbers.Triangle = GlobalVars.Setting.ButtonTriangle;
            this.ucNumbers.Gap = GlobalVars.Setting.ButtonGap;
            this.ucNumbers.BorderStyle = BorderStyle.FixedSingle;
            this.ucNumbers.CreateButtons(GlobalVars.DataBase.NumberControl(false, true, false));
        }

        /// <summary>
        /// Writes the count total into the amount box. The resulting TextChanged reruns Calculate,
        /// so the balances follow the grid.
        /// </summary>
        private void AmountChanged()
        {
            this.txtAmount.Text = this.Total().ToString("#,##0.00");
        }

        /// <summary>
        /// Shows each user's balance for the selected category followed by ==&gt;, and beside it
        /// the balance after the transfer. With a giver at 100, a receiver at 20 and an amount of
        /// 30, it shows 100 then 70, and 20 then 50.
        /// </summary>
        private void Calculate()
        {
            try
            {
                decimal dAmount = 0;
                decimal.TryParse(this.txtAmount.Text, System.Globalization.NumberStyles.Number, Utils.Culture, out dAmount);

                // Same checks as SaveTransfer; when they fail, all four balance labels are reset
                // instead of querying the database.
                if (string.IsNullOrEmpty(this.cbFromUser.Text) || string.IsNullOrEmpty(this.cbToUser.Text) || this.cbToUser.Text == this.cbFromUser.Text)
                {
                    this.lblFromBalance.Text = "0,00";
                    this.lblFromBalance2.Text = "0,00";
                    this.lblToBalance.Text = "0,00";
                    this.lblToBalance2.Text = "0,00";
                    return;
                }

                if (string.IsNullOrEmpty(this.cbPaymentCategory.Text))
                {
                    this.lblFromBalance.Text = "0,00";
                    this.lblFromBalance2.Text = "0,00";
                    this.lblToBalance.Text = "0,00";
                    this.lblToBalance2.Text = "0,00";
                    return;
                }

                ComboboxItem item = (ComboboxItem)cbPaymentCategory.SelectedItem;

                // Both queries pass tomorrow's date and the selected category's Id.
                decimal dFromBalance = GlobalVars.SQLCommand.CashBookBalance(DateTime.Today.AddDays(1), this.cbFromUser.Text, Convert.ToInt32(item.Value));
                decimal dToBalance = GlobalVars.SQLCommand.CashBookBalance(DateTime.Today.AddDays(1), this.cbToUser.Text, Convert.ToInt32(item.Value));

                this.lblFromBalance.Text = dFromBalance.ToString("#,##0.00") + "==>";
                this.lblToBalance.Text = dToBalance.ToString("#,##0.00") + "==>";

                this.lblFromBalance2.Text = (dFromBalance - dAmount).ToString("#,##0.00");
                this.lblToBalance2.Text = (dToBalance + dAmount).ToString("#,##0.00");
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".Calculate()", true);
            }
        }

        /// <summary>
        /// Keypad handler: non-negative IDs are digits and negative IDs are the keys handled below.
        /// The -4 key hides the keypad before the target control is looked up.
        /// </summary>
        private void ucNumbers_Clicked(object sender, touchme.ClickedEventArgs e)
        {
            try
            {
                if (e.IDClicked == -4)
                {
                    this.ucNumbers.Visible = false;
                    return;
                }

                // Find searches child controls too and the first match is used; an empty result
                // throws, and the catch below logs it.
                Control c = this.Controls.Find(this.sLastFocusedControl, true)[0];

                if (c is TextBox)
                {
                    // Typing 5, 0, the -2 key and 2 into a box showing 0,00 gives 5, then 50, then
                    // "50,", then "50,2". A leading minus is kept on the first digit.
                    if (e.IDClicked >= 0)
                    {
                        if (this.bFirstNumberClick)
                        {
                            if (c.Text.StartsWith("-"))
                            {
                                c.Text = "-" + e.IDClicked.ToString();
                            }
                            else
                            {
                                c.Text = e.IDClicked.ToString();
                            }
                            this.bFirstNumberClick = false;
                        }
                        else
                            c.Text = c.Text + e.IDClicked.ToString();
                    }
                    else if (e.IDClicked == -1 && c.Text.Length > 0)
                        c.Text = c.Text.Substring(0, c.Text.Length - 1);
                    else if (e.IDClicked == -2 && c.Text.Length > 0)
                        c.Text = c.Text + ",";
                    else if (e.IDClicked == -3 && c.Text.Length > 0)
                    {
                        // The -3 key sets the text to 1 and rearms the first-digit rule so the
                        // next digit replaces it. Like -1 (remove the last character) and -2
                        // (append a comma), it does nothing on empty text.
                        c.Text = "1";
                        this.bFirstNumberClick = true;
                    }
                    else if (e.IDClicked == -4)
                        this.ucNumbers.Visible = false;
                    else if (e.IDClicked == -5)
                    {
                        try
                        {
                            // The -5 key flips the sign of the whole-number value, so 12 becomes
                            // -12. Text that int.TryParse rejects, such as text with a comma,
                            // yields 0.
                            int i = 0;
                            int.TryParse(c.Text, out i);
                            i = i * (-1);
                            c.Text = i.ToString();
                        }
                        catch
                        {
                            c.Text = "1";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + "ucNumbers_Clicked",true);
            }
        }

        /// <summary>
        /// Each selection or amount change reruns Calculate, so the balance labels follow the
        /// current inputs.
        /// </summary>
        private void cbFromUser_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.Calculate();
        }

        private void cbToUser_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.Calculate();
        }

        private void cbPaymentCategory_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.Calculate();
        }

        private void txtAmount_TextChanged(object sender, EventArgs e)
        {
            Calculate();
        }

        /// <summary>
        /// Disposes the form without booking anything.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Dispose();
        }

        /// <summary>
        /// The grid and the keypad share one spot on the form. Starting with the keypad shown and
        /// the grid hidden, each click swaps them and flips count mode for SaveTransfer.
        /// </summary>
        private void btnCoins_Click(object sender, EventArgs e)
        {
            this.ucNumbers.Visible = !this.ucNumbers.Visible;
            this.ugCoinsNotes.Visible = !this.ugCoinsNotes.Visible;
            this._collectCoinsAndNotes = !this._collectCoinsAndNotes;
        }

        /// <summary>
        /// Sums the computed Total of every counted row and, separately, of rows flagged
        /// BankTransfer, skipping rows whose Total is null. On any exception the error is logged
        /// and 0 is returned, which AmountChanged then shows.
        /// </summary>
        private decimal Total()
        {
            try
            {
                this.total = 0;
                this.totalBankTransfer = 0;
                foreach (System.Data.DataRow r in this.dtCoinsNotes.Rows)
                {
                    if (!Convert.IsDBNull(r["Total"]))
                        this.total += Convert.ToDecimal(r["Total"]);

                    if (!Convert.IsDBNull(r["Total"]) && Convert.ToBoolean(r["BankTransfer"]))
                        this.totalBankTransfer += Convert.ToDecimal(r["Total"]);
                }
                return this.total;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".Total", true);
                return 0;
            }
        }

        /// <summary>
        /// Styles the grid from the settings and hides the Value, BankTransfer and CoinCategory
        /// columns. It puts the count column first, leaves Amount as the only visible editable
        /// column, and splits the width into thirds.
        /// </summary>
        private void ugCoinsNotes_InitializeLayout(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
        {
            Infragistics.Win.Appearance appearanceLayout = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearanceRowNormal = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearanceRowAlternate = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearanceRowSelected = new Infragistics.Win.Appearance();


            appearanceLayout.BackColor = classes.GlobalVars.Setting.BackColor;

            appearanceRowNormal.BackColorDisabled = classes.GlobalVars.Setting.GridRowColor;
            appearanceRowNormal.ForeColorDisabled = classes.GlobalVars.Setting.GridForeColor;
            appearanceRowNormal.BackColor = classes.GlobalVars.Setting.GridRowColor;
            appearanceRowNormal.ForeColor = classes.GlobalVars.Setting.GridForeColor;
            appearanceRowNormal.FontData.Bold = Infragistics.Win.DefaultableBoolean.False;
            appearanceRowNormal.FontData.Name = classes.GlobalVars.Setting.DefaultGridFont.FontFamily.Name;
            appearanceRowNormal.FontData.SizeInPoints = classes.GlobalVars.Setting.DefaultGridFont.SizeInPoints;
            appearanceRowNormal.TextHAlign = Infragistics.Win.HAlign.Center;
            appearanceRowNormal.TextVAlign = Infragistics.Win.VAlign.Middle;


            appearanceRowAlternate.BackColorDisabled = classes.GlobalVars.Setting.GridAlternateRowColor;
            appearanceRowAlternate.ForeColorDisabled = classes.GlobalVars.Setting.GridForeColor;
            appearanceRowAlternate.BackColor = classes.GlobalVars.Setting.GridAlternateRowColor;
            appearanceRowAlternate.ForeColor = classes.GlobalVars.Setting.GridForeColor;
            appearanceRowAlternate.FontData.Bold = Infragistics.Win.DefaultableBoolean.False;
            appearanceRowAlternate.FontData.Name = classes.GlobalVars.Setting.DefaultGridFont.FontFamily.Name;
            appearanceRowAlternate.FontData.SizeInPoints = classes.GlobalVars.Setting.DefaultGridFont.SizeInPoints;
            appearanceRowAlternate.TextHAlign = Infragistics.Win.HAlign.Center;
            appearanceRowAlternate.TextVAlign = Infragistics.Win.VAlign.Middle;

            this.ugCoinsNotes.DisplayLayout.Bands[0].HeaderVisible = false;
            this.ugCoinsNotes.DisplayLayout.Appearance = appearanceLayout;
            this.ugCoinsNotes.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.ugCoinsNotes.DisplayLayout.Override.RowAppearance = appearanceRowNormal;
            this.ugCoinsNotes.DisplayLayout.Override.RowAlternateAppearance = appearanceRowAlternate;
            this.ugCoinsNotes.DisplayLayout.Override.DefaultRowHeight = classes.GlobalVars.Setting.GridRowHeight;
            this.ugCoinsNotes.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            this.ugCoinsNotes.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;

            e.Layout.Bands[0].Columns["Value"].Hidden = true;
            e.Layout.Bands[0].Columns["BankTransfer"].Hidden = true;
            e.Layout.Bands[0].Columns["CoinCategory"].Hidden = true;
            e.Layout.Bands[0].Columns["Amount"].Header.VisiblePosition = 0;
            e.Layout.Bands[0].Columns["Amount"].Header.Caption = "Stk.";
            e.Layout.Bands[0].Columns["Description"].Header.Caption = "Schein/Münze/...";
            e.Layout.Bands[0].Columns["Total"].Header.Caption = "Gesamt";

            e.Layout.Bands[0].Columns["Description"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            e.Layout.Bands[0].Columns["Total"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            e.Layout.Bands[0].Columns["Amount"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
            e.Layout.Bands[0].Columns["Description"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Center; ;
            e.Layout.Bands[0].Columns["Total"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
            e.Layout.Bands[0].Columns["Total"].Format = "#,##0.00";

            // The width left after the vertical scroll bar is split by integer division. A
            // 293-pixel grid with a 17-pixel bar leaves 276, so each column gets 92.
            Int32 scrollBarWidth = this.ugCoinsNotes.Width - privitix.classes.Utils.VerticalScrollBarWidth;
            e.Layout.Bands[0].Columns["Amount"].Width = scrollBarWidth / 3;
            e.Layout.Bands[0].Columns["Description"].Width = scrollBarWidth / 3;
            e.Layout.Bands[0].Columns["Total"].Width = scrollBarWidth / 3;
        }

        /// <summary>
        /// Runs once an edited row is committed, pushing the new count total into the amount box.
        /// </summary>
        private void ugCoinsNotes_AfterRowUpdate(object sender, Infragistics.Win.UltraWinGrid.RowEventArgs e)
        {
            this.AmountChanged();
        }
    }
}
