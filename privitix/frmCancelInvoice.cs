/*
 * Lists invoices from the local database, shows the sold items of the chosen invoice, and cancels
 * that invoice on request. Load clears the billing transaction number, styles the form and fills
 * ugInvoices through CreateInvoiceList; typing three or more characters in the search box restarts
 * a 500 ms timer whose tick reloads the list. Binding ugInvoices runs its InitializeLayout, which
 * activates the first row; row activation fills dtBM and binds it to ugSold, whose
 * InitializeLayout reads dtBM's columns. CancelInvoice asks for confirmation, runs the cancel SQL,
 * signs and prints, clears the bill and hides the form.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Privitix.Languages;
using privitix.classes;
using System.Data.OleDb;

namespace privitix
{
    public partial class frmCancelInvoice : Form
    {
        /// <summary>
        /// Delay timer for the search box. It is null while no search is pending, created by
        /// RestartQueryTimer and dropped by RevokeQueryTimer.
        /// </summary>
        private Timer queryTimer;
        /// <summary>
        /// Sold items of the active invoice row. It is replaced on each row activation and read by
        /// ugSold_InitializeLayout to walk the grid's columns by index.
        /// </summary>
        private DataTable dtBM = null;
        /// <summary>
        /// Result of the last invoice list query; ugInvoices_InitializeLayout reads its row count
        /// to decide whether to activate a row.
        /// </summary>
        private DataTable dtInvoices;

        public frmCancelInvoice()
        {
            InitializeComponent();
        }

        private void frmCancelInvoice_Load(object sender, EventArgs e)
        {
            // The transaction number is cleared before styling and loading, so nothing on this
            // form sees a previous value.
            GlobalVars.Billing.TransactionNr = "";

            SetupLayout();
            try
            {
                // Binding the list here raises ugInvoices_InitializeLayout, which in turn loads
                // the first invoice's items into ugSold.
                CreateInvoiceList();
            }
            catch (Exception err)
            {
                Log.LogError(err, this.Name + ".frmCancelInvoice_Load", true);
            }
        }

        private void btnCancelInvoice_Click(object sender, EventArgs e)
        {
            CancelInvoice();
        }

        private void txtSFilter_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // Below three characters any pending search is cancelled and the list stays as it
                // is; from three characters on, the query runs 500 ms after the last keystroke.
                // Typing "ab" therefore never reloads the list through the timer.
                if (this.txtSFilter.Text.Length < 3)
                {
                    this.RevokeQueryTimer();
                }
                else
                {
                    this.RestartQueryTimer();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmCanceInvoice.txtSFilter_TextChanged", true);
            }
        }

        /// <summary>
        /// Stops the timer, detaches the tick handler and drops the reference, so the next
        /// RestartQueryTimer builds a fresh timer. Calling it with no timer does nothing.
        /// </summary>
        private void RevokeQueryTimer()
        {
            try
            {
                if (this.queryTimer != null)
                {
                    this.queryTimer.Stop();
                    this.queryTimer.Tick -= (queryTimer_Tick);
                    this.queryTimer = null;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmCanceInvoice.RevokeQueryTimer", true);
            }
        }

        private void RestartQueryTimer()
        {
            try
            {
                // The first keystroke creates the timer already enabled, so the countdown starts
                // at once. Later keystrokes stop and start it again, which resets the 500 ms.
                // Typing four characters 200 ms apart fires one tick, 500 ms after the last one.
                if (this.queryTimer == null)
                {
                    this.queryTimer = new Timer
                    {
                        Enabled = true,
                        Interval = 500
                    };
                    this.queryTimer.Tick += (queryTimer_Tick);
                }
                else
                {
                    this.queryTimer.Stop();
                    this.queryTimer.Start();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmCanceInvoice.RestartQueryTimer", true);
            }
        }

        private void queryTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Revoking first makes the tick one-shot. A Windows Forms timer keeps firing every
                // interval, so without this the list would be queried again every 500 ms.
                this.RevokeQueryTimer();
                this.CreateInvoiceList();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmCanceInvoice.cbPrinters_SelectedIndexChanged", true);
            }
        }

        private void txtSFilter_Enter(object sender, EventArgs e)
        {
            try
            {
                // The text is cleared only while it is still the placeholder, so a search the user
                // already typed survives refocusing. Clearing it raises TextChanged with length 0,
                // which revokes any pending timer.
                if (this.txtSFilter.Text == "suche...")
                {
                    this.txtSFilter.Text = "";
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmCanceInvoice.cbPrinters_SelectedIndexChanged", true);
            }
        }

        private void lstvInvoice_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Makes every sold-item cell read-only, hides all columns except item, pieces and price,
        /// and gives pieces and price a quarter of the grid width each. With the designer width of
        /// 392 that is 98 pixels each; the item column takes what is left under ResizeAllColumns.
        /// </summary>
        private void ugSold_InitializeLayout(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
        {
            try
            {
                e.Layout.Appearance = (Infragistics.Win.AppearanceBase)GlobalVars.Setting.GridAppereance;
                e.Layout.Override.RowAppearance = (Infragistics.Win.AppearanceBase)GlobalVars.Setting.GridRowAppereance;
                e.Layout.Override.RowAlternateAppearance = (Infragistics.Win.AppearanceBase)GlobalVars.Setting.GridAlternateRowAppereance;
                e.Layout.Override.DefaultRowHeight = GlobalVars.Setting.GridRowHeight;

                e.Layout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
                e.Layout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
                e.Layout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
                e.Layout.Override.RowSizing = Infragistics.Win.UltraWinGrid.RowSizing.AutoFree;
                e.Layout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;

                e.Layout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
                e.Layout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
                e.Layout.Override.SummaryValueAppearance.FontData.SizeInPoints = (float)(GlobalVars.Setting.DefaultGridFont.SizeInPoints + 5);
                e.Layout.Override.SummaryValueAppearance.ForeColor = GlobalVars.Setting.DefaultForeColor;

                // Grid column i is assumed to match dtBM column i. dtBM must already hold the
                // bound table, which ugInvoices_AfterRowActivate ensures by filling it before
                // setting ugSold's data source.
                for (int i = 0; i < dtBM.Columns.Count; i++)
                {
                    e.Layout.Bands[0].Columns[i].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
                    if (dtBM.Columns[i].ColumnName != "MenueDesc" &&
                        dtBM.Columns[i].ColumnName != "spprice" &&
                        dtBM.Columns[i].ColumnName != "pieces")
                    {
                        e.Layout.Bands[0].Columns[i].Hidden= true;
                    } 
                }
                e.Layout.Bands[0].Columns["pieces"].MinWidth = this.ugSold.Width /4;
                e.Layout.Bands[0].Columns["pieces"].MaxWidth = this.ugSold.Width / 4;

                e.Layout.Bands[0].Columns["spprice"].MinWidth = this.ugSold.Width / 4;
                e.Layout.Bands[0].Columns["spprice"].MaxWidth = this.ugSold.Width / 4;

                e.Layout.Bands[0].Columns["MenueDesc"].Header.Caption = "Artikel";
                e.Layout.Bands[0].Columns["pieces"].Header.Caption = "Stk.";
                e.Layout.Bands[0].Columns["spprice"].Header.Caption = "Preis";

                e.Layout.Bands[0].Columns["MenueDesc"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
                e.Layout.Bands[0].Columns["pieces"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
                e.Layout.Bands[0].Columns["spprice"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;

                e.Layout.Bands[0].Columns["pieces"].Header.VisiblePosition = 0;
                e.Layout.Bands[0].Columns["MenueDesc"].Header.VisiblePosition = 1;
                e.Layout.Bands[0].Columns["spprice"].Header.VisiblePosition = 2;

                // The price column is shown with two decimals and group separators of the current
                // culture.
                ugSold.DisplayLayout.Bands[0].Columns["spprice"].Format = "#,##0.00";

                var bnd = ugSold.DisplayLayout.Bands[0];
                // The sum is added only when missing, because this layout event runs again on
                // every rebind and adding the same key twice would fail.
                if (!bnd.Summaries.Exists("sumspprice"))
                {
                    bnd.Summaries.Add("sumspprice", Infragistics.Win.UltraWinGrid.SummaryType.Sum, e.Layout.Bands[0].Columns["spprice"]);
                    bnd.Summaries["sumspprice"].DisplayFormat = "{0:#,##0.00}";
                    bnd.Summaries["sumspprice"].Appearance = (Infragistics.Win.AppearanceBase)GlobalVars.Setting.GridSummaryAppereance;

                }
                // The footer caption uses the first cell of the active invoice row by position; it
                // is empty when no invoice row is active.
                if (this.ugInvoices.ActiveRow != null)
                {
                    bnd.SummaryFooterCaption = "Summe RNR " + this.ugInvoices.ActiveRow.Cells[0].Text;
                }
                else
                {
                    bnd.SummaryFooterCaption = "";
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmCanceInvoice.ugSold_InitializeLayout", true);
            }
        }

        /// <summary>
        /// Sets the invoice grid so a click selects the whole row, every column can be activated
        /// but not edited, and columns get German captions, width limits and a fixed order.
        /// </summary>
        private void ugInvoices_InitializeLayout(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
        {
            try
            {
                e.Layout.Appearance = (Infragistics.Win.AppearanceBase)GlobalVars.Setting.GridAppereance;
                e.Layout.Override.RowAppearance = (Infragistics.Win.AppearanceBase)GlobalVars.Setting.GridRowAppereance;
                e.Layout.Override.RowAlternateAppearance = (Infragistics.Win.AppearanceBase)GlobalVars.Setting.GridAlternateRowAppereance;
                e.Layout.Override.DefaultRowHeight = GlobalVars.Setting.GridRowHeight;

                e.Layout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
                e.Layout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
                e.Layout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
                e.Layout.Override.RowSizing = Infragistics.Win.UltraWinGrid.RowSizing.AutoFree;
                e.Layout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;

                // The table column stays in the data and only its visibility depends on the table
                // booking setting.
                if (!GlobalVars.Setting.TableBooking)
                {
                    e.Layout.Bands[0].Columns["TableDesc"].Hidden= true;
                }

                e.Layout.Bands[0].Columns["TableDesc"].Header.Caption = "Tisch";
                e.Layout.Bands[0].Columns["ContactCode"].Header.Caption = "Kunde";
                e.Layout.Bands[0].Columns["ID_Invoice"].Header.Caption = "RechnungNr";
                e.Layout.Bands[0].Columns["InvoiceDate"].Header.Caption = "Datum";
                e.Layout.Bands[0].Columns["UserName"].Header.Caption = "User";
                e.Layout.Bands[0].Columns["Sale"].Header.Caption = "Betrag";

                e.Layout.Bands[0].Columns["TableDesc"].MinWidth = 50;
                e.Layout.Bands[0].Columns["TableDesc"].MaxWidth = 100;
                e.Layout.Bands[0].Columns["ID_Invoice"].MinWidth = 100;
                e.Layout.Bands[0].Columns["ID_Invoice"].MaxWidth = 150;
                e.Layout.Bands[0].Columns["InvoiceDate"].MinWidth = 100;
                e.Layout.Bands[0].Columns["InvoiceDate"].MaxWidth = 150;
                e.Layout.Bands[0].Columns["UserName"].MinWidth = 50;
                e.Layout.Bands[0].Columns["UserName"].MaxWidth = 150;
                e.Layout.Bands[0].Columns["Sale"].MinWidth = 100;
                e.Layout.Bands[0].Columns["Sale"].MaxWidth = 150;


                e.Layout.Bands[0].Columns["Sale"].Format = "#,##0.00";
                // Invoice dates show day, month and 24-hour time without the year.
                e.Layout.Bands[0].Columns["InvoiceDate"].Format = "dd.MM HH:mm";

                e.Layout.Bands[0].Columns["ID_Invoice"].Header.VisiblePosition = 0;
                e.Layout.Bands[0].Columns["InvoiceDate"].Header.VisiblePosition = 1;
                e.Layout.Bands[0].Columns["UserName"].Header.VisiblePosition = 2;
                e.Layout.Bands[0].Columns["TableDesc"].Header.VisiblePosition = 3;
                e.Layout.Bands[0].Columns["ContactCode"].Header.VisiblePosition = 4;
                e.Layout.Bands[0].Columns["Sale"].Header.VisiblePosition = 5;


                e.Layout.Bands[0].Columns["ID_Invoice"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
                e.Layout.Bands[0].Columns["InvoiceDate"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
                e.Layout.Bands[0].Columns["UserName"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
                e.Layout.Bands[0].Columns["TableDesc"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
                e.Layout.Bands[0].Columns["ContactCode"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
                e.Layout.Bands[0].Columns["Sale"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
                e.Layout.Bands[0].Columns["Sale"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;

                // Activating the first row raises AfterRowActivate, so a freshly loaded non-empty
                // list shows the items of its top invoice. An empty list activates nothing and
                // ugSold keeps its previous data.
                if (dtInvoices.Rows.Count > 0)
                {
                    this.ugInvoices.Rows[0].Activate();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".ugInvoices_InitializeLayout", true);
            }
        }

        private void CreateInvoiceList()
        {
            try
            {
                String sFilter = null;

                // The filter is passed only for text longer than one character that is not the
                // default search text; otherwise null is handed to CancelInvoiceList.
                if (txtSFilter.Text.Length > 1 && txtSFilter.Text != GlobalVars.DEFAULT_SEARCH_TEXT)
                {
                    sFilter = txtSFilter.Text;
                }
                String sSQL = GlobalVars.SQLCommand.CancelInvoiceList(sFilter);

                // Each call replaces dtInvoices and rebinds the grid; on an error the failure is
                // logged and the previous list stays bound.
                dtInvoices = GlobalVars.DataBase.ExecuteGetDataTable(sSQL, classes.DataBase.DatabaseType.LocaleDatabase);
                ugInvoices.DataSource = dtInvoices;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Rechnungsliste erstellen", true);
            }
        }

        private void CancelInvoice()
        {
            try
            {

                // With no active row, ActiveRow is null and the exception goes to the catch below,
                // so nothing is cancelled. DBNull cell values turn into empty strings.
                long lInvoiceNr = Convert.ToInt64(ugInvoices.ActiveRow.Cells["ID_Invoice"].Value);
                string tableDesc = ugInvoices.ActiveRow.Cells["TableDesc"].Value.ToString();
                string customerCode = ugInvoices.ActiveRow.Cells["ContactCode"].Value.ToString();
                string userName = ugInvoices.ActiveRow.Cells["UserName"].Value.ToString();

                // The prompt names where the invoice is booked back. A blank or "0" table uses the
                // customer if one is set, otherwise the configured cancel table. Example: table
                // "0" with customer "K12" gives "Auf Kunde: K12". Button2 is the default, so
                // pressing Enter chooses Cancel.
                if (System.Windows.Forms.MessageBox.Show(string.IsNullOrWhiteSpace(tableDesc) || tableDesc == "0" ? string.IsNullOrWhiteSpace(customerCode) ? $"Rechnung: {lInvoiceNr.ToString()} wird storniert\nAuf Tisch: {GlobalVars.Setting.InvoiceCancelTableNr} zurück gebucht!" : $"Rechnung: {lInvoiceNr.ToString()} wird storniert\nAuf Kunde: {customerCode} zurück gebucht!" : $"Rechnung: {lInvoiceNr.ToString()} wird storniert\nAuf Tisch: {tableDesc} zurück gebucht!", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2)== System.Windows.Forms.DialogResult.OK)
                {

                    // The question is asked only when the invoice was made by a different user.
                    // Answering No switches to the current database user; Yes keeps the original
                    // user.
                    if (userName != GlobalVars.Setting.DatabaseUser)
                    {
                        if (System.Windows.Forms.MessageBox.Show(
                            $"Soll die Rechnung mit dem Benutzer: {userName}\nstorniert werden?\nWenn Sie auf Nein klicken wird der aktuelle Benutzer verwendet!",
                            "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No)
                            userName = GlobalVars.Setting.DatabaseUser;
                    }

                    // The chosen user is passed into the cancel SQL, and every later step runs
                    // only after this statement succeeded.
                    string sSQL = GlobalVars.SQLCommand.CancelInvoiceToTable(lInvoiceNr, userName);

                    GlobalVars.DataBase.ExecuteNonQuery(sSQL, classes.DataBase.DatabaseType.LocaleDatabase);
                    GlobalVars.Billing.ZeroBillRequired = 0;
                    // Signing and the second print use LastInvoiceNumber as read after the cancel
                    // SQL ran. The cancelled invoice is printed by its own number first.
                    GlobalVars.Billing.SignInvoiceAfterCreation(GlobalVars.Billing.LastInvoiceNumber);

                    var oPrinting = new Printing();
                    oPrinting.PrintInvoiceAsync(lInvoiceNr, null, 1, false);

                    oPrinting.PrintInvoiceAsync(GlobalVars.Billing.LastInvoiceNumber, null, 1, false);

                    // Hide keeps the form object alive, unlike btnCancel_Click, which disposes it.
                    GlobalVars.Billing.DeleteBill(true);

                    Hide();
                }
            }
            catch(Exception ex)
            {
                Log.LogError(ex, this.Name + ".btnCancelInvoice_Click", true);
            }
        }

        /// <summary>
        /// Caps the form at 1200 by 1000 and centres it over the main form area on the monitor at
        /// MonitorIndex. For a 1920 by 1080 main form the size becomes 1200 by 1000, Left is the
        /// screen X plus 360 and Top is the screen Y plus 40.
        /// </summary>
        private void SetupLayout()
        {

            Screen[] screens = Screen.AllScreens;

            this.BackColor = GlobalVars.Setting.BackColor;
            if (GlobalVars.MainFormWidth >= 1200)
            {
                this.Width = 1200;
            }
            else
            {
                this.Width = GlobalVars.MainFormWidth;
            }

            if (GlobalVars.MainFormHeight >= 1000)
            {
                this.Height = 1000;
            } else
                this.Height = GlobalVars.MainFormHeight;

            // MonitorIndex must be a valid index into Screen.AllScreens. This method runs outside
            // the try in the Load handler, so an exception here is not logged there.
            this.Left = screens[GlobalVars.MonitorIndex].Bounds.Location.X +
                        (int)(0.5 * (GlobalVars.MainFormWidth - this.Width));
            this.Top = screens[GlobalVars.MonitorIndex].Bounds.Location.Y + (int)(0.5 * (GlobalVars.MainFormHeight - this.Height)); ;

            // Only direct children of the form are visited, so the footer's buttons need the
            // second loop below. Labels other than one named lblHeader get the form font only when
            // that font is installed.
            foreach (Control c in this.Controls)
            {
                if (c is Button)
                {
                    Button b = (Button)c;
                    b.ForeColor = GlobalVars.Setting.ButtonForeColor;
                    b.BackColor = GlobalVars.Setting.ButtonBackColor;
                    b.Font = GlobalVars.Setting.ButtonFont;
                    b.FlatStyle = FlatStyle.Flat;
                }
                else if (c is Label && c.Name != "lblHeader")
                {
                    c.ForeColor = GlobalVars.Setting.DefaultForeColor;
                    if (Utils.FontExists(GlobalVars.Setting.DefaultFormFont.Name))
                    {
                        c.Font = GlobalVars.Setting.DefaultFormFont;
                    }
                    c.BackColor = GlobalVars.Setting.BackColor;
                }
                else
                {
                    c.BackColor = GlobalVars.Setting.BackColor;
                    c.ForeColor = GlobalVars.Setting.DefaultForeColor;
                }

            }
            foreach (Control c in this.pnlFooter.Controls)
            {
                if (c is Button)
                {
                    Button b = (Button)c;
                    b.ForeColor = GlobalVars.Setting.ButtonForeColor;
                    b.BackColor = GlobalVars.Setting.ButtonBackColor;
                    b.Font = GlobalVars.Setting.ButtonFont;
                    b.FlatStyle = FlatStyle.Flat;
                }
                else
                {
                    c.BackColor = GlobalVars.Setting.BackColor;
                    c.ForeColor = GlobalVars.Setting.DefaultForeColor;
                }
            }
            int iGridWidth = this.ugInvoices.Width;
            int iScrollWidthColumnDishes = Utils.VerticalScrollBarWidth;

            // This runs after the loops, so the close button ends up showing only the close image
            // instead of text.
            this.btnCancel.Text = string.Empty;
            this.btnCancel.BackgroundImage = Resources.imgClose;
            this.btnCancel.BackgroundImageLayout = ImageLayout.Center;
            this.btnCancel.FlatStyle = FlatStyle.Flat;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Disposing closes the form and releases it, so it cannot be shown again.
            Dispose();
        }

        private void ugInvoices_AfterRowActivate(object sender, EventArgs e)
        {
            try
            {
                // A new table per activation keeps columns and rows of the previous invoice out of
                // the result. If the query fails, dtBM is already this empty table while ugSold
                // still shows the old rows.
                dtBM = new DataTable();

                long invoiceNr = Convert.ToInt64(ugInvoices.ActiveRow.Cells["ID_Invoice"].Value);
                // The query goes through an OleDbDataAdapter on the shared connection rather than
                // through ExecuteGetDataTable; Fill opens and closes the connection itself if it
                // was closed.
                OleDbDataAdapter da = new OleDbDataAdapter(new OleDbCommand(privitix.classes.GlobalVars.SQLCommand.InvoicePrint(invoiceNr), privitix.classes.GlobalVars.DataBase.Connection));
                da.Fill(dtBM);

                // Setting the data source after Fill raises ugSold_InitializeLayout, which reads
                // dtBM's columns.
                ugSold.DataSource = dtBM;
            }
            catch (Exception ex)
            {
                privitix.classes.Log.LogError(ex, this.Name + ".ugInvoices_AfterRowActivate", true);
            }
        }
    }
}
