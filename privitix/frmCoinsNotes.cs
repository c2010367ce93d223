/*
 * Lets the user count cash by denomination: a grid lists the coin and note rows from the setting
 * data of classes.CoinsNotes, with an added count column and a computed line total. The touch
 * number pad writes counts into the active grid row through ucNumbers_Clicked, and AmountChanged
 * then refreshes the overall sum and the bank-transfer subtotal. The user can print the
 * bank-transfer rows, print every row, or save, which books the bank-transfer total in the cash
 * book and writes the counted rows to an XML file for sending. An export file is moved to the
 * backup folder only after a successful send, so SendData retries files that are still waiting,
 * both when the form loads and after a save.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;


namespace privitix
{
    public partial class frmCoinsNotes : Form
    {
        #region "Private Variables"
        /// <summary>
        /// Relative paths appended to the user's application data folder; the export folder holds
        /// files not yet sent, and the backup folder holds files whose send returned true.
        /// </summary>
        private const string EXPORT_FOLDER = "\\KASSA\\coinsnotes\\";
        private const string BACKUP_FOLDER = "\\KASSA\\coinsnotes\\backup\\";
        /// <summary>
        /// File name template; SaveData replaces the placeholders, and SendData later splits the
        /// resulting name on '~' to recover the id, date, time and EWS parts.
        /// </summary>
        private const string FILE_NAME = "id~yyyyMMdd~HHmm~EWS.xml";
        /// <summary>
        /// Name of the control that number-pad input goes to, resolved with Controls.Find on each
        /// click; the value "ugCoinsNotes" sends digits to the grid's active row instead of to a
        /// text box.
        /// </summary>
        private String sLastFocusedControl = "ugCoinsNotes";
        /// <summary>
        /// While true, the next digit replaces the current entry instead of being appended;
        /// DisplayNumberControl sets it back to true, so the first digit after clicking another
        /// Amount cell starts a new number.
        /// </summary>
        private Boolean bFirstNumberClick = true;
        /// <summary>
        /// Digits typed so far for the grid's active row; the same string is used for every row, so
        /// only the first-click rule keeps one row's entry from running into the next.
        /// </summary>
        private String sCurrent = "";
        /// <summary>
        /// Set only by Total(): the sum of line totals for rows flagged BankTransfer; SaveData
        /// books this value, so it reflects the counts as of the last AmountChanged.
        /// </summary>
        decimal totalBankTransfer;
        private decimal total;
        private int printCount;

        private classes.CoinsNotes _coinsNotes = new classes.CoinsNotes();
        private DataTable dtCoinsNotes;

        #endregion

        #region "Constructor"
        public frmCoinsNotes() => InitializeComponent();
        #endregion

        #region "Formsload"

        /// <summary>
        /// Sends any waiting export files before the grid is built, then binds the data and applies
        /// the screen and colour layout.
        /// </summary>
        private void frmCoinsNotes_Load(object sender, EventArgs e)
        {
            SendData();
            LoadData();
            SetupLayout();
        }

        /// <summary>
        /// Adds an integer count column and a computed Total column to the setting table, then
        /// binds it to the grid. The expression is evaluated by the DataTable itself, so Total
        /// follows every change to Amount; a row with Amount 3 and Value 2.00 shows 6.00, and a row
        /// with no Amount gives a null Total.
        /// </summary>
        private void LoadData()
        {
            try
            {
                dtCoinsNotes = _coinsNotes.CoinsNotesSettingData;
                DataColumn dc = new DataColumn("Amount");
                dc.DataType = typeof(int);
                dtCoinsNotes.Columns.Add(dc);
                DataColumn dct = new DataColumn("Total");
                dct.DataType = typeof(decimal);
                dct.Expression = "Amount * Value";
                dtCoinsNotes.Columns.Add(dct);
                ugCoinsNotes.DataSource = dtCoinsNotes;
            }
            catch (Exception ex)
            {
                classes.Log.LogError(ex, Name + ".LoadData", true);
            }
        }

        /// <summary>
        /// Runs when the grid binds its data; builds row and alternate-row appearances from the
        /// global settings, then hides the Value, BankTransfer and CoinCategory columns and shows
        /// only count, description and total.
        /// </summary>
        private void ugCoinsNotes_InitializeLayout(object sender, InitializeLayoutEventArgs e)
        {
            Infragistics.Win.Appearance gridAppearance = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance row = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance alternateRow = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance header = new Infragistics.Win.Appearance();
            gridAppearance.BackColor = classes.GlobalVars.Setting.BackColor;
            row.BackColorDisabled = classes.GlobalVars.Setting.GridRowColor;
            row.ForeColorDisabled = classes.GlobalVars.Setting.GridForeColor;
            row.BackColor = classes.GlobalVars.Setting.GridRowColor;
            row.ForeColor = classes.GlobalVars.Setting.GridForeColor;
            row.FontData.Bold = DefaultableBoolean.False;
            row.FontData.Name = classes.GlobalVars.Setting.DefaultGridFont.FontFamily.Name;
            row.FontData.SizeInPoints = classes.GlobalVars.Setting.DefaultGridFont.SizeInPoints;
            row.TextHAlign = HAlign.Center;
            row.TextVAlign = VAlign.Middle;
            alternateRow.BackColorDisabled = classes.GlobalVars.Setting.GridAlternateRowColor;
            alternateRow.ForeColorDisabled = classes.GlobalVars.Setting.GridForeColor;
            alternateRow.BackColor = classes.GlobalVars.Setting.GridAlternateRowColor;
            alternateRow.ForeColor = classes.GlobalVars.Setting.GridForeColor;
            alternateRow.FontData.Bold = DefaultableBoolean.False;
            alternateRow.FontData.Name = classes.GlobalVars.Setting.DefaultGridFont.FontFamily.Name;
            alternateRow.FontData.SizeInPoints = classes.GlobalVars.Setting.DefaultGridFont.SizeInPoints;
            alternateRow.TextHAlign = HAlign.Center;
            alternateRow.TextVAlign = VAlign.Middle;

            ugCoinsNotes.DisplayLayout.Bands[0].HeaderVisible = false;
            ugCoinsNotes.DisplayLayout.Appearance = gridAppearance;
            ugCoinsNotes.DisplayLayout.BorderStyle = UIElementBorderStyle.None;
            ugCoinsNotes.DisplayLayout.Override.RowAppearance = row;
            ugCoinsNotes.DisplayLayout.Override.RowAlternateAppearance = alternateRow;
            ugCoinsNotes.DisplayLayout.Override.DefaultRowHeight = classes.GlobalVars.Setting.GridRowHeight;
            ugCoinsNotes.DisplayLayout.Override.RowSelectors = DefaultableBoolean.False;
            ugCoinsNotes.DisplayLayout.ViewStyle = ViewStyle.SingleBand;
            // hide columns
            e.Layout.Bands[0].Columns["Value"].Hidden = true;
            e.Layout.Bands[0].Columns["BankTransfer"].Hidden = true;
            e.Layout.Bands[0].Columns["CoinCategory"].Hidden = true;
            // other layout settings
            e.Layout.Bands[0].Columns["Amount"].Header.VisiblePosition = 0;
            e.Layout.Bands[0].Columns["Amount"].Header.Caption = "Stk.";
            e.Layout.Bands[0].Columns["Description"].Header.Caption = "Schein/Münze/...";
            e.Layout.Bands[0].Columns["Total"].Header.Caption = "Gesamt";
            // disable editing cells
            e.Layout.Bands[0].Columns["Description"].CellActivation = Activation.NoEdit;
            e.Layout.Bands[0].Columns["Total"].CellActivation = Activation.NoEdit;
            e.Layout.Bands[0].Columns["Amount"].CellAppearance.TextHAlign = HAlign.Right;
            e.Layout.Bands[0].Columns["Description"].CellAppearance.TextHAlign = HAlign.Center;
            e.Layout.Bands[0].Columns["Total"].CellAppearance.TextHAlign = HAlign.Right;
            e.Layout.Bands[0].Columns["Total"].Format = "#,##0.00";

            // The three visible columns share the width left after the vertical scroll bar;
            // integer division drops the remainder, so a width of 550 gives each column 183
            // pixels.
            int iWidth = ugCoinsNotes.Width - classes.Utils.VerticalScrollBarWidth;
            e.Layout.Bands[0].Columns["Amount"].Width = iWidth / 3;
            e.Layout.Bands[0].Columns["Description"].Width = iWidth / 3;
            e.Layout.Bands[0].Columns["Total"].Width = iWidth / 3;
        }

        #endregion




        #region "Events"
        /// <summary>
        /// Clicks on the description or total cells do nothing here; only the count column opens
        /// the number pad.
        /// </summary>
        private void ugCoinsNotes_ClickCell(object sender, ClickCellEventArgs e)
        {
            if (e.Cell.Column.Key == "Amount")
            {
                DisplayNumberControl("ugCoinsNotes", "Amount");
            }
        }

        /// <summary>
        /// Records which control receives the digits, resets the first-click flag and shows the
        /// pad; sCell is not read in this method.
        /// </summary>
        private void DisplayNumberControl(String sFocusedControl, String sCell = null)
        {
            classes.Log.LogInfo("DisplayNumberControl", Name);
            sLastFocusedControl = sFocusedControl;
            Control ctl = Controls.Find(sFocusedControl, true)[0];
            bFirstNumberClick = true;
            ucNumbers.Visible = true;
        }
        #endregion
        #region "Form Setup"
        /// <summary>
        /// Moves the form to the top-left corner of the configured monitor, caps its width at 1400
        /// pixels and uses the main form height plus 25. Controls inside a Panel are styled one
        /// level deep, and every other top-level control is styled directly.
        /// </summary>
        private void SetupLayout()
        {
            try
            {
                Screen[] sc = Screen.AllScreens;
                Location = sc[classes.GlobalVars.MonitorIndex].Bounds.Location;
                Left = sc[classes.GlobalVars.MonitorIndex].Bounds.Left;
                Top = sc[classes.GlobalVars.MonitorIndex].Bounds.Top;
                if (classes.GlobalVars.MainFormWidth > 1400)
                {
                    Width = 1400;
                }
                else
                {
                    Width = classes.GlobalVars.MainFormWidth;
                }
                Height = classes.GlobalVars.MainFormHeight + 25;
                BackColor = classes.GlobalVars.Setting.BackColor;
                foreach (Control ctlMain in Controls)
                {
                    if (ctlMain is Panel)
                    {
                        foreach (Control ctlSub in ctlMain.Controls)
                        {
                            SetupControls(ctlSub);
                        }
                        continue;
                    }
                    SetupControls(ctlMain);
                }
                // setup number control
                classes.GlobalVars.ControlSetting.SetupNumberControl(ucNumbers, false, false, false, false, false);
            }
            catch (Exception ex)
            {
                classes.Log.LogError(ex, Name + ".SetupLayout", true);
            }
        }

        #endregion

        #region "Numbers"
        /// <summary>
        /// Recomputes both sums from the bound table rather than from the grid: rows with a null
        /// Total are skipped, and a row adds to the bank-transfer sum as well when its BankTransfer
        /// flag is true. For example, rows totalling 6.00 (bank) and 4.00 (not bank) give 10.00 and
        /// 4.00. On error it logs and returns 0.
        /// </summary>
        private Decimal Total()
        {
            try
            {
                total = 0;
                totalBankTransfer = 0;
                foreach (DataRow dr in dtCoinsNotes.Rows)
                {
                    if (!Convert.IsDBNull(dr["Total"]))
                        total += Convert.ToDecimal(dr["Total"]);
                    if (!Convert.IsDBNull(dr["Total"]) && Convert.ToBoolean(dr["BankTransfer"]))
                        totalBankTransfer += Convert.ToDecimal(dr["Total"]);
                }
                return total;
            }
            catch (Exception ex)
            {
                classes.Log.LogError(ex, Name + ".Total", true);
                return 0;
            }
        }

        /// <summary>
        /// Handles number-pad keys by their id: zero or above is a digit, -1 removes the last
        /// character, -2 adds a comma, -3 clears, and -4 hides the pad. For a text box the text
        /// itself is edited; for the grid the digits build up in sCurrent and are written to the
        /// active row.
        /// </summary>
        private void ucNumbers_Clicked(object sender, touchme.ClickedEventArgs e)
        {
            classes.Log.LogInfo("ucNumbers_Clicked", Name);
            try
            {
                // Checked first so the pad can be hidden even when no target control is set,
                // because Controls.Find on an empty name would leave nothing to index.
                if (e.IDClicked == -4)
                {
                    ucNumbers.Visible = false;
                    return;
                }
                Control[] ctlFocused = Controls.Find(sLastFocusedControl, true);
                if (ctlFocused[0] is TextBox)
                {
                    if (e.IDClicked >= 0)
                    {
                        if (bFirstNumberClick)
                        {
                            ctlFocused[0].Text = e.IDClicked.ToString();
                            bFirstNumberClick = false;
                        }
                        else
                            ctlFocused[0].Text = ctlFocused[0].Text + e.IDClicked.ToString();
                    }
                    else if ((e.IDClicked == -1) && (ctlFocused[0].Text.Length > 0))
                        ctlFocused[0].Text = ctlFocused[0].Text.Substring(0, ctlFocused[0].Text.Length - 1);
                    else if ((e.IDClicked == -2) && (ctlFocused[0].Text.Length > 0))
                        ctlFocused[0].Text += ",";
                    else if ((e.IDClicked == -3) && (ctlFocused[0].Text.Length > 0))
                        ctlFocused[0].Text = "";
                    else if (e.IDClicked == -4)
                    {
                        ucNumbers.Visible = false;
                        sLastFocusedControl = "";

                    }
                }
                else if (sLastFocusedControl == "ugCoinsNotes")
                {
                    // With no active row there is nowhere to write, so the key press is ignored.
                    if (ugCoinsNotes.DisplayLayout.ActiveRow == null)
                        return;
                    int iRow = ugCoinsNotes.DisplayLayout.ActiveRow.Index;
                    if (e.IDClicked >= 0)
                    {
                        if (bFirstNumberClick)
                        {
                            sCurrent = (e.IDClicked).ToString();
                            bFirstNumberClick = false;
                        }
                        else
                            sCurrent = (sCurrent) + e.IDClicked;
                    }
                    else if ((e.IDClicked == -1) && (sCurrent.Length > 0))
                        sCurrent = sCurrent.Substring(0, sCurrent.Length - 1);
                    else if ((e.IDClicked == -3) && (sCurrent.Length > 0))
                        sCurrent = "1";
                    else if (e.IDClicked == -2)
                    {
                        // Rows whose EnterWeight is 1 accept a decimal comma, with a leading zero
                        // added when nothing was typed yet; all other rows get a message and keep
                        // their entry.
                        if (Convert.ToInt32(ugCoinsNotes.DisplayLayout.ActiveRow.Cells["EnterWeight"].Value) == 1)
                        {
                            if (sCurrent.Length == 0)
                                sCurrent = "0";
                            sCurrent = sCurrent + ",";

                        }
                        else
                        {
                            MessageBox.Show("Nur ganze Zahlen möglich!");
                        }
                    }
                    else if (e.IDClicked == -4)
                    {
                        ucNumbers.Visible = false;
                        sLastFocusedControl = "";

                    }

                    // Finds the bound rows that match the active grid row by Value and
                    // Description; doubling apostrophes keeps a description containing a quote
                    // valid inside the DataTable filter string.
                    string sFilter = "Value=" + classes.Utils.SQLNumber(Convert.ToDecimal(ugCoinsNotes.DisplayLayout.ActiveRow.Cells["Value"].Value)) +
                        " AND Description='" + Convert.ToString(ugCoinsNotes.ActiveRow.Cells["Description"].Value).Replace("'", "''") + "'";
                    DataRow[] rows = dtCoinsNotes.Select(sFilter);
                    foreach (DataRow dr in rows)
                        dr["Amount"] = sCurrent;    // int value
                    // Commits the edit so the row is no longer pending before the grid cell is set
                    // and the sums are recomputed.
                    dtCoinsNotes.AcceptChanges();
                    ugCoinsNotes.DisplayLayout.ActiveRow.Cells["Amount"].Value = (Convert.ToInt32(sCurrent)).ToString("0");
                    AmountChanged();
                }
            }
            catch (Exception ex)
            {
                classes.Log.LogError(ex, "ucNumbers_Clicked", true);
            }
        }
        #endregion

        /// <summary>
        /// Refreshes both labels; the overall sum must be computed first because Total() is also
        /// what updates totalBankTransfer.
        /// </summary>
        private void AmountChanged()
        {
            lblSum.Text = Total().ToString("#,##0.00");
            lblBankTransfer.Text = totalBankTransfer.ToString("#,##0.00");
        }

        private void ugCoinsNotes_CellChange(object sender, CellEventArgs e) => AmountChanged();
        /* ***********************************************
		// Setups
		// ***********************************************/
        private void SetupControls(Control ctl)
        {
            classes.Log.LogInfo("SetupControls", this.Name);
            try
            {
                if (ctl is Button)
                {
                    Button btn = (Button)ctl;
                    btn.ForeColor = classes.GlobalVars.Setting.ButtonForeColor;
                    btn.BackColor = classes.GlobalVars.Setting.ButtonBackColor;
                    if (classes.Utils.FontExists(classes.GlobalVars.Setting.ButtonFont.Name))
                        btn.Font = classes.GlobalVars.Setting.ButtonFont;
                    btn.FlatStyle = FlatStyle.Flat;
                    btn.FlatAppearance.BorderSize = 0;
                }
                else if ((ctl is Label && ctl.Name != "lblHeader") || ctl is TextBox)
                {
                    ctl.ForeColor = classes.GlobalVars.Setting.DefaultForeColor;
                    if (classes.Utils.FontExists(classes.GlobalVars.Setting.DefaultFormFont.Name))
                        ctl.Font = classes.GlobalVars.Setting.DefaultFormFont;
                    ctl.BackColor = classes.GlobalVars.Setting.BackColor;
                }
                else if (ctl is UltraGrid)
                {
                    ((UltraGrid)ctl).ForeColor = classes.GlobalVars.Setting.GridForeColor;
                    ctl.BackColor = classes.GlobalVars.Setting.BackColor;
                }
                else
                {
                    ctl.BackColor = classes.GlobalVars.Setting.BackColor;
                    ctl.ForeColor = classes.GlobalVars.Setting.DefaultForeColor;
                }
            }
            catch (Exception ex)
            {
                classes.Log.LogError(ex, "frmTouchMe.SetupControls", true);
            }
        }

        /// <summary>
        /// Confirming closes the form through Dispose without saving or printing.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Geldabgabe abbrechen?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                Dispose();
        }

        /// <summary>
        /// Printing requires at least five characters in the EWS field.
        /// </summary>
        private void btnPrintBank_Click(object sender, EventArgs e)
        {
            if (txtEWS.Text.Length < 5)
            {
                MessageBox.Show("Keine EWS Nummer ausgefüllt.\nMindestens 5 Stellen\nBitte geben Sie diese an!");
                return;
            }
            printBankTransfer();
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            if (txtEWS.Text.Length < 5)
            {
                MessageBox.Show("Keine EWS Nummer ausgefüllt.\nMindestens 5 Stellen\nBitte geben Sie diese an!");
                return;
            }
            printAll();
        }

        /// <summary>
        /// After the same five-character check and a confirmation, the bank-transfer slip is
        /// printed before saving. The form closes only when SaveData returns true, and SendData
        /// runs first to retry any files still waiting in the export folder.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            if (txtEWS.Text.Length < 5)
            {
                MessageBox.Show("Keine EWS Nummer ausgefüllt.\nMindestens 5 Stellen\nBitte geben Sie diese an!");
                return;
            }
            if (MessageBox.Show("Banktransfer speichern und in Kassabuch ablegen?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                printBankTransfer();
                if (SaveData())
                {
                    SendData();
                    Dispose();
                }
            }
        }

        /// <summary>
        /// The QR text is built from today's date, the EWS text and the full table. The details are
        /// a copy with the non-bank rows removed, so the bound grid table is left as it is.
        /// </summary>
        private void printBankTransfer()
        {
            try
            {
                printCount++;
                classes.Printing Rep = new classes.Printing();
                Rep.AddStringToKnow("EWS", txtEWS.Text);
                Rep.AddStringToKnow("QR", _coinsNotes.GSAQR(DateTime.Today, txtEWS.Text, dtCoinsNotes));
                DataTable dt = dtCoinsNotes.Copy();
                // Walking backwards keeps the remaining indexes valid while rows are deleted.
                for (int i = dt.Rows.Count - 1; i >= 0; i--) // only print banktransfer items
                {
                    DataRow dr = dt.Rows[i];
                    if (!Convert.ToBoolean(dr["BankTransfer"]))
                        dr.Delete();
                }
                // Removes the rows marked as deleted so the report sees only the bank-transfer
                // rows.
                dt.AcceptChanges();
                Rep.DetailData = dt;
                Rep.PrintCoins(classes.GlobalVars.Setting.PrinterName);
                Rep = null;
            }
            catch (Exception ex)
            {
                classes.Log.LogError(ex, Name + ".printBankTransfer", true);
            }
        }

        /// <summary>
        /// Prints every row of the bound table, including rows with no count, with only the EWS
        /// value passed as extra text.
        /// </summary>
        private void printAll()
        {
            try
            {
                classes.Printing Rep = new classes.Printing();
                Rep.AddStringToKnow("EWS", txtEWS.Text);
                Rep.DetailData = dtCoinsNotes;
                Rep.PrintCoins(classes.GlobalVars.Setting.PrinterName);
            }
            catch (Exception ex)
            {
                classes.Log.LogError(ex, Name + ".printAll", true);
            }
        }

        /// <summary>
        /// Books the bank-transfer total in the cash book, then exports the counted rows as XML
        /// named after the new cash-book id. It returns true once the file is written, even when
        /// the web send fails. In that case the file stays in the export folder for SendData to
        /// retry.
        /// </summary>
        private Boolean SaveData()
        {
            try
            {
                if (string.IsNullOrEmpty(txtEWS.Text))
                {
                    MessageBox.Show("Keine EWS Nummer ausgefüllt." + "\n" + "Mindestens 5 Stellen" + "\n" + "Bitte geben Sie diese an!",
                                    "",
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
                // Uses the totalBankTransfer from the last Total() call; the returned id goes into
                // the file name so that SendData can recover it later.
                int cashbookId = classes.GlobalVars.SQLCommand.UpdateCashBook(0, DateTime.Today, "Banktransfer EWS: " + txtEWS.Text, 0,
                    0, totalBankTransfer, 0, classes.GlobalVars.Setting.DatabaseUser, classes.GlobalVars.Setting.CashPaymentCategory);
                string Folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\SYNOVIA" + EXPORT_FOLDER;
                string FolderBackup = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\SYNOVIA" + BACKUP_FOLDER;
                // Each placeholder is replaced in turn, then the EWS text is inserted last so that
                // replacing "id" cannot alter it; id 42 with EWS 12345 gives a name of the form
                // 42~date~time~12345.xml.
                string FileName = FILE_NAME.Replace("yyyyMMdd", DateTime.Now.ToString("yyyyMMdd")).Replace("HHmm", DateTime.Now.ToString("HHmm"))
                                                    .Replace("id", cashbookId.ToString()).Replace("EWS", txtEWS.Text);
                FileName = classes.Utils.VaildFileName(FileName);
                Directory.CreateDirectory(Folder);
                Directory.CreateDirectory(FolderBackup);
                DataTable dtx = dtCoinsNotes.Copy();
                for (int i = dtx.Rows.Count - 1; i >= 0; i--) // delete empty rows
                {
                    DataRow dr = dtx.Rows[i];
                    // Rows with no count or a count of zero are left out of the export.
                    if (Convert.IsDBNull(dr["Amount"]) || Convert.ToDecimal(dr["Amount"]) == 0)
                        dr.Delete();
                }
                dtx.AcceptChanges();
                dtx.WriteXml(Folder + FileName);
                // The written XML is read back as text because that text is what is sent.
                StreamReader sr = new StreamReader(Folder + FileName);
                string Data = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();
                // Sends the cash-book data before the bank-transfer data that refers to the new
                // cash-book id.
                classes.GlobalVars.WebTransfer.SendCashBookData();
                if (classes.GlobalVars.WebTransfer.SendBankTransferData(cashbookId, txtEWS.Text, Data, classes.GlobalVars.Setting.DatabaseUser, DateTime.Now))
                    File.Move(Folder + FileName, FolderBackup + FileName);

                return true;
            }
            catch (Exception ex)
            {
                classes.Log.LogError(ex, this.Name + ".SaveData()", true);
                return false;
            }
        }

        /// <summary>
        /// Tries to send every file still in the export folder, moving each one to the backup
        /// folder only when the send returns true. An exception, such as a file name without enough
        /// '~' parts, ends the loop for the remaining files and is logged.
        /// </summary>
        private void SendData()
        {
            try
            {
                string Folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\SYNOVIA" + EXPORT_FOLDER;
                string FolderBackup = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\SYNOVIA" + BACKUP_FOLDER;
                Directory.CreateDirectory(Folder);
                Directory.CreateDirectory(FolderBackup);

                DirectoryInfo di = new DirectoryInfo(Folder);
                string Data;
                StreamReader sr;

                foreach (FileInfo fi in di.GetFiles())
                {
                    sr = new StreamReader(fi.FullName);
                    Data = sr.ReadToEnd();
                    sr.Close();
                    sr.Dispose();
                    // For a name like 42~date~time~12345.xml, the parts are the id, date, time and
                    // EWS; the last part keeps the .xml extension and is passed on that way.
                    string[] stemp = fi.Name.Split('~');
                    int nId = Convert.ToInt32(stemp[0]);
                    string sEws = stemp[3];

                    DateTime servertime;
                    string sfinder = stemp[1] + stemp[2];
                    // Date and time are rejoined and parsed exactly; if parsing fails, servertime
                    // keeps its default value DateTime.MinValue and is sent as that.
                    DateTime.TryParseExact(sfinder, "yyyyMMddHHmm", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out servertime);
                    if (classes.GlobalVars.WebTransfer.SendBankTransferData(nId, sEws, Data, classes.GlobalVars.Setting.DatabaseUser, servertime))
                        File.Move(fi.FullName, FolderBackup + fi.Name);
                }
            }
            catch (Exception ex)
            {
                classes.Log.LogError(ex, this.Name + ".SendData", true);
            }
        }

        /// <summary>
        /// Recomputes the sums after the grid commits a row edit, just as CellChange does while a
        /// cell is being edited.
        /// </summary>
        private void ugCoinsNotes_AfterRowUpdate(object sender, RowEventArgs e) => AmountChanged();
    }
}
