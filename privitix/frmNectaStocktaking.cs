/*
 * Runs a stock count against the Necta web interface. On load the form is styled and, unless
 * ReadOnly is set, the service's stocktaking list for the chosen stock is reset; the list is then
 * fetched and its products are bound to the grid. Clicking an InStock cell opens the on-screen
 * keypad, whose key presses build the text in sCurrent and write the parsed number into the active
 * row, and so into the bound product list. OK sends that list back and books every negative
 * correction returned as sale items on a bill, then posts export files and closes; Print copies
 * the same products into a table for the stock printout. ReadOnly must be set before the form
 * loads, since loading, layout, cell clicks and OK all read it.
 */
using privitix.classes;
using privitix.classes.entity;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using touchme;

namespace privitix
{
    public partial class frmNectaStocktaking : Form
    {
        /// <summary>
        /// When true the service list is not reset, InStock cells are locked, the keypad never
        /// opens and OK only closes the form.
        /// </summary>
        public bool ReadOnly { get; set; }

        /// <summary>
        /// One client serves every call; the reset, the fetch and OK each log in first with the
        /// credentials from the settings.
        /// </summary>
        NectaWebInterface necta = new NectaWebInterface();
        /// <summary>
        /// Stock and class definitions, fetched again by both reset and fetch; the loaded stock
        /// list is given them before its stock and class names are filled in.
        /// </summary>
        private NectaDefinitions nectaDefinitions;
        /// <summary>
        /// Bound to the grid once a fetch returns products, so keypad edits land in its products,
        /// which OK serializes and Print copies.
        /// </summary>
        private NectaStockList nectaStockList;
        /// <summary>
        /// True while the next digit should replace sCurrent instead of being appended; set each
        /// time the keypad opens and cleared by the first digit.
        /// </summary>
        private bool bFirstNumberClick = true;
        /// <summary>
        /// Text typed on the keypad for the active InStock cell. It is not cleared when the keypad
        /// opens, so while the first digit replaces it, backspace, comma or the -3 key pressed
        /// first work on the text left from the previous entry.
        /// </summary>
        private string sCurrent = "";
        /// <summary>
        /// Name of the control the keypad types into, looked up with Controls.Find; the keypad
        /// handler writes a value only when it is "ugtStocktaking".
        /// </summary>
        private string sLastFocusedControl = "Actual";
        /// <summary>
        /// Id of the Necta stock being counted; it stays empty until a session succeeds, and OK
        /// sends nothing while it is empty.
        /// </summary>
        private string stockId = "";
        public frmNectaStocktaking()
        {
            InitializeComponent();
        }

        /// <summary>
        /// SetupLayout runs first so the form, and with it the anchored grid, already has its final
        /// size when binding the data raises InitializeLayout, whose column widths are fractions of
        /// the grid width.
        /// </summary>
        private void frmNectaStocktaking_Load(object sender, EventArgs e)
        {
            SetupLayout();
            LoadData();
        }

        private void LoadData()
        {
            try
            {
                // In read-only mode the current list is only shown; otherwise the service list for
                // the stock is reset before it is fetched.
                if (!ReadOnly)
                {
                    ResetNectaStockTaking();
                }
                
                GetNectaStocktaking();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".LoadData", true);
            }
        }

        /// <summary>
        /// Runs when GetNectaStocktaking sets the grid's DataSource. The column keys must match the
        /// product properties; a missing key throws, the remaining settings are skipped and the
        /// error is logged.
        /// </summary>
        private void ugtStocktaking_InitializeLayout(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
        {
            try
            {
                Infragistics.Win.Appearance appBase = new Infragistics.Win.Appearance();
                Infragistics.Win.Appearance appBand = new Infragistics.Win.Appearance();
                Infragistics.Win.Appearance appRowAlt = new Infragistics.Win.Appearance();
                Infragistics.Win.Appearance appHeader = new Infragistics.Win.Appearance();

                // appBand and appRowAlt differ only in their back colour, giving alternating row
                // colours; their disabled colours match the normal ones so disabled rows look the
                // same.
                appBase.BackColor = GlobalVars.Setting.BackColor;
                appBand.BackColorDisabled = GlobalVars.Setting.GridRowColor;
                appBand.ForeColorDisabled = GlobalVars.Setting.GridForeColor;
                appBand.BackColor = GlobalVars.Setting.GridRowColor;
                appBand.ForeColor = GlobalVars.Setting.GridForeColor;
                appBand.FontData.Bold = Infragistics.Win.DefaultableBoolean.False;
                appBand.FontData.Name = GlobalVars.Setting.DefaultGridFont.FontFamily.Name;
                appBand.FontData.SizeInPoints = GlobalVars.Setting.DefaultGridFont.SizeInPoints;
                appBand.TextHAlign = Infragistics.Win.HAlign.Center;
                appBand.TextVAlign = Infragistics.Win.VAlign.Middle;

                appRowAlt.BackColorDisabled = GlobalVars.Setting.GridAlternateRowColor;
                appRowAlt.ForeColorDisabled = GlobalVars.Setting.GridForeColor;
                appRowAlt.BackColor = GlobalVars.Setting.GridAlternateRowColor;
                appRowAlt.ForeColor = GlobalVars.Setting.GridForeColor;
                appRowAlt.FontData.Bold = Infragistics.Win.DefaultableBoolean.False;
                appRowAlt.FontData.Name = GlobalVars.Setting.DefaultGridFont.FontFamily.Name;
                appRowAlt.FontData.SizeInPoints = GlobalVars.Setting.DefaultGridFont.SizeInPoints;
                appRowAlt.TextHAlign = Infragistics.Win.HAlign.Center;
                appRowAlt.TextVAlign = Infragistics.Win.VAlign.Middle;


                ugtStocktaking.DisplayLayout.Appearance = appBase;
                ugtStocktaking.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
                ugtStocktaking.DisplayLayout.Override.RowAppearance = appBand;
                ugtStocktaking.DisplayLayout.Override.RowAlternateAppearance = appRowAlt;
                ugtStocktaking.DisplayLayout.Override.DefaultRowHeight = GlobalVars.Setting.GridRowHeight;
                ugtStocktaking.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
                ugtStocktaking.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
   

                // Hidden columns stay in the bound objects; only the grid leaves them out.
                ugtStocktaking.DisplayLayout.Bands[0].Columns["Id"].Hidden = true;
                ugtStocktaking.DisplayLayout.Bands[0].Columns["Artnr"].Hidden = true;
                ugtStocktaking.DisplayLayout.Bands[0].Columns["Debit"].Hidden = true;
                ugtStocktaking.DisplayLayout.Bands[0].Columns["Costs"].Hidden = true;
                ugtStocktaking.DisplayLayout.Bands[0].Columns["ClassId"].Hidden = true;
                ugtStocktaking.DisplayLayout.Bands[0].Columns["StockId"].Hidden = true;
                ugtStocktaking.DisplayLayout.Bands[0].Columns["Actual"].Hidden = true;
                ugtStocktaking.DisplayLayout.Bands[0].Columns["Charge"].Hidden = true;
                ugtStocktaking.DisplayLayout.Bands[0].Columns["Desc"].Header.Caption = "Artikel";
                ugtStocktaking.DisplayLayout.Bands[0].Columns["InStock"].Header.Caption = "Lagerstand";
                ugtStocktaking.DisplayLayout.Bands[0].Columns["Unit"].Header.Caption = "Einheit";
                ugtStocktaking.DisplayLayout.Bands[0].Columns["ClassName"].Header.Caption = "Gruppe";
                ugtStocktaking.DisplayLayout.Bands[0].Columns["MainClassName"].Header.Caption = "Hauptgruppe";
                ugtStocktaking.DisplayLayout.Bands[0].Columns["StockName"].Header.Caption = "Lager";

                // Fixes the left-to-right order of the six visible columns.
                ugtStocktaking.DisplayLayout.Bands[0].Columns["StockName"].Header.VisiblePosition = 0;
                ugtStocktaking.DisplayLayout.Bands[0].Columns["MainClassName"].Header.VisiblePosition = 1;
                ugtStocktaking.DisplayLayout.Bands[0].Columns["ClassName"].Header.VisiblePosition = 2;
                ugtStocktaking.DisplayLayout.Bands[0].Columns["Desc"].Header.VisiblePosition = 3;
                ugtStocktaking.DisplayLayout.Bands[0].Columns["InStock"].Header.VisiblePosition = 4;
                ugtStocktaking.DisplayLayout.Bands[0].Columns["Unit"].Header.VisiblePosition = 5;

                // Every visible column except InStock is NoEdit, so InStock is the only cell a
                // user can change; the read-only branch below locks it as well.
                ugtStocktaking.DisplayLayout.Bands[0].Columns["StockName"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
                ugtStocktaking.DisplayLayout.Bands[0].Columns["MainClassName"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
                ugtStocktaking.DisplayLayout.Bands[0].Columns["ClassName"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
                ugtStocktaking.DisplayLayout.Bands[0].Columns["Desc"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
                ugtStocktaking.DisplayLayout.Bands[0].Columns["Unit"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
                ugtStocktaking.DisplayLayout.Bands[0].Columns["Debit"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
                ugtStocktaking.DisplayLayout.Bands[0].Columns["Actual"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
                ugtStocktaking.DisplayLayout.Bands[0].Columns["Charge"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;


                if (ReadOnly)
                {
                    ugtStocktaking.DisplayLayout.Bands[0].Columns["InStock"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
                }

                ugtStocktaking.DisplayLayout.Bands[0].Columns["StockName"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
                ugtStocktaking.DisplayLayout.Bands[0].Columns["MainClassName"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
                ugtStocktaking.DisplayLayout.Bands[0].Columns["ClassName"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
                ugtStocktaking.DisplayLayout.Bands[0].Columns["Desc"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
                ugtStocktaking.DisplayLayout.Bands[0].Columns["Unit"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
                ugtStocktaking.DisplayLayout.Bands[0].Columns["InStock"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
                // Two decimals with digit grouping, e.g. 1234.5 shows as "1,234.50" or "1.234,50"
                // depending on the current culture.
                ugtStocktaking.DisplayLayout.Bands[0].Columns["InStock"].Format = "#,##0.00";


                // The fractions 3 × 1/6 + 1/3 + 2 × 1/12 add up to the whole grid width, with Desc
                // giving up the scrollbar width. At a width of 885, integer division yields 147
                // for each of the first three, 295 minus the scrollbar for Desc and 73 for the
                // last two.
                ugtStocktaking.DisplayLayout.Bands[0].Columns["StockName"].Width = ugtStocktaking.Width / 6;
                ugtStocktaking.DisplayLayout.Bands[0].Columns["MainClassName"].Width = ugtStocktaking.Width / 6;
                ugtStocktaking.DisplayLayout.Bands[0].Columns["ClassName"].Width = ugtStocktaking.Width / 6;
                ugtStocktaking.DisplayLayout.Bands[0].Columns["Desc"].Width = ugtStocktaking.Width / 3 - Utils.VerticalScrollBarWidth;
                ugtStocktaking.DisplayLayout.Bands[0].Columns["InStock"].Width = ugtStocktaking.Width / 12;
                ugtStocktaking.DisplayLayout.Bands[0].Columns["Unit"].Width = ugtStocktaking.Width / 12;
                
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".ugtStocktaking_InitializeLayout", true);
            }
        }

        private void SetupLayout()
        {
            try
            {
                // MonitorIndex must name an existing screen; otherwise the index throws, the error
                // is logged and the rest of this styling is skipped.
                Screen[] screens = Screen.AllScreens;
                Location = screens[GlobalVars.MonitorIndex].Bounds.Location;


                // Set the same layout to each control.
                BackColor = GlobalVars.Setting.BackColor;
                // The form takes its size from the global settings; the anchored grid and buttons
                // stretch or move with it.
                Width = GlobalVars.MainFormWidth;
                Height = GlobalVars.MainFormHeight;
                // Only top-level controls are styled. The header is matched by name before the
                // type checks, so it gets its own font four points larger than the setting.
                foreach (Control control in Controls)
                {
                    if (control.Name == "lblHeader")
                    {
                        control.ForeColor = GlobalVars.Setting.DefaultForeColor;
                        control.Font = new System.Drawing.Font(GlobalVars.Setting.FontName, GlobalVars.Setting.FontSize + 4);
                        control.BackColor = GlobalVars.Setting.BackColor;
                    }
                    else if (control is Button)
                    {
                        Button button = (Button)control;
                        button.ForeColor = GlobalVars.Setting.ButtonForeColor;
                        button.BackColor = GlobalVars.Setting.ButtonBackColor;
                        button.Font = GlobalVars.Setting.ButtonFont;
                        button.FlatStyle = FlatStyle.Flat;
                    }
                    else if ((control is Label && control.Name != "lblHeader") || control is TextBox || control is ComboBox || control is DateTimePicker)
                    {
                        control.ForeColor = GlobalVars.Setting.DefaultForeColor;
                        // The form font is applied only if it is installed; otherwise the control
                        // keeps its designer font.
                        if (Utils.FontExists(GlobalVars.Setting.DefaultFormFont.Name))
                        {
                            control.Font = GlobalVars.Setting.DefaultFormFont;
                        }
                        control.BackColor = GlobalVars.Setting.BackColor;
                    }
                    else
                    {
                        control.BackColor = GlobalVars.Setting.BackColor;
                        control.ForeColor = GlobalVars.Setting.DefaultForeColor;
                    }
                }

                // The keypad's designer geometry is replaced here: 3 columns by 5 rows, each sized
                // by the minimum button size, e.g. a minimum width of 100 makes it 300 wide.
                ucNumbers.Left = 5;
                ucNumbers.Gap = 5;
                ucNumbers.Triangle = 0;
                ucNumbers.Columns = 3;
                ucNumbers.Rows = 5;
                ucNumbers.Width = ucNumbers.Columns * (int)GlobalVars.MinButtonWidth;
                ucNumbers.Height = ucNumbers.Rows * (int)GlobalVars.MinButtonHeight;
                ucNumbers.BackColor = GlobalVars.Setting.BackColor;
                ucNumbers.MouseDownColor = GlobalVars.Setting.ButtonBackColor;
                ucNumbers.MouseUpColor = GlobalVars.Setting.ButtonBackColor;
                ucNumbers.MouseLeaveColor = GlobalVars.Setting.ButtonBackColor;
                ucNumbers.BorderStyle = BorderStyle.FixedSingle;
                // Builds the keys from the database's number-control definition; their IDs come
                // back in ucNumbers_Clicked, where non-negative IDs are digits and -1 to -4 are
                // control keys.
                ucNumbers.CreateButtons(GlobalVars.DataBase.NumberControl(true, false, true));
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".SetupLayout", true);
            }
        }

        /// <summary>
        /// Only clicks in the InStock column open the keypad, and not in read-only mode.
        /// </summary>
        private void ugtStocktaking_ClickCell(object sender, Infragistics.Win.UltraWinGrid.ClickCellEventArgs e)
        {
            if (e.Cell.Column.Key == "InStock" && !ReadOnly)
            {
                DisplayNumberControl("ugtStocktaking", "InStock");
            }
        }

        private void DisplayNumberControl(string sFocusedControl, string sCell = null)
        {
            Log.LogInfo("DisplayNumberControl", this.Name);

            // Remembered so the later key presses know which control to write into.
            sLastFocusedControl = sFocusedControl;

            var ctrl = this.Controls.Find(sFocusedControl, true)[0];

            if (sFocusedControl == "ugtStocktaking")
            {
                // The keypad goes to the grid's left edge unless that would run past the right
                // edge of the form, and one row height below the cursor unless that would run past
                // the bottom. Example: cursor at y 500, row height 30, form height 768, keypad
                // height 400, gap 10 gives min(530, 358) = 358, pushing it up. Rows[0] exists
                // because a cell was just clicked.
                ucNumbers.Left = Math.Min(ugtStocktaking.Left, GlobalVars.MainFormWidth - ucNumbers.Width - GlobalVars.Setting.ButtonGap);
                ucNumbers.Top = Math.Min(PointToClient(Cursor.Position).Y + ugtStocktaking.DisplayLayout.Rows[0].Height, GlobalVars.MainFormHeight - ucNumbers.Height - GlobalVars.Setting.ButtonGap);
            }

            // Makes the first digit typed replace the old value instead of extending it.
            bFirstNumberClick = true;
            ucNumbers.BringToFront();
            ucNumbers.Visible = true;
        }

        private void ucNumbers_Clicked(object sender, touchme.ClickedEventArgs e)
        {
            Log.LogInfo("ucNumbers_Clicked", this.Name);

            try
            {
                // -4 hides the keypad without touching the cell, whatever control it was opened
                // for.
                if (e.IDClicked == -4)
                {
                    ucNumbers.Visible = false;
                }
                else
                {
                    Control ctrl = Controls.Find(sLastFocusedControl, true)[0];

                    // A value is written only when the keypad targets the grid and a row is
                    // active.
                    if (sLastFocusedControl == "ugtStocktaking" && ugtStocktaking.DisplayLayout.ActiveRow != null)
                    {
                        int iMaxRow = ugtStocktaking.DisplayLayout.ActiveRow.Index;

                        // Digits replace, then append: pressing 1, 2, 5 gives "1", "12", "125".
                        if (e.IDClicked >= 0)
                        {
                            if (bFirstNumberClick)
                            {
                                sCurrent = e.IDClicked.ToString();
                                bFirstNumberClick = false;
                            }
                            else
                            {
                                sCurrent += e.IDClicked.ToString();
                            }
                        }
                        else if (e.IDClicked == -1 && sCurrent.Length > 0)
                        {
                            // Backspace removes the last character; an empty text stays empty.
                            sCurrent = sCurrent.Substring(0, sCurrent.Length - 1);
                        }
                        else if (e.IDClicked == -3 && sCurrent.Length > 0)
                        {
                            // With any text present, the -3 key sets it to "1"; on empty text it
                            // does nothing.
                            sCurrent = "1";
                        }
                        else if (e.IDClicked == -2)
                        {
                            // The decimal key appends a comma, turning empty text into "0," and
                            // "12" into "12,".
                            if (sCurrent.Length == 0)
                            {
                                sCurrent = "0";
                            }

                            sCurrent += ",";
                        }
                        else if (e.IDClicked == -4)
                        {
                            ucNumbers.Visible = false;
                            sLastFocusedControl = "";
                        }

                        // Ends any editing the click started in the grid before the value is set
                        // from code.
                        ugtStocktaking.PerformAction(Infragistics.Win.UltraWinGrid.UltraGridAction.ExitEditMode);

                        decimal dValue;
                        // Parsed with the application's number style and culture, so "12,5"
                        // becomes 12.5 where the comma is the decimal separator. If parsing fails,
                        // as for empty text after backspacing, the cell keeps its previous value.
                        if (decimal.TryParse(sCurrent, Utils.NumberStyle, Utils.Culture, out dValue))
                        {
                            // Each key press updates the cell at once, and through the binding the
                            // product in nectaStockList.
                            ugtStocktaking.DisplayLayout.ActiveRow.Cells["InStock"].Value = dValue;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "ucNumbers_Clicked", true);
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // In read-only mode no service call is made and the form simply closes.
                if (!ReadOnly)
                {
                    necta.Login(GlobalVars.Setting.NectaClient, GlobalVars.Setting.NectaUser, GlobalVars.Setting.NectaPassword, GlobalVars.Setting.NectaLanguage);

                    // Without a session or a stock id nothing is sent, but the form still closes
                    // below.
                    if (necta.HasValidSession() && !string.IsNullOrEmpty(stockId))
                    {
                        // The counted list is saved first, then the correction for the same stock
                        // is requested.
                        necta.SaveStocktaking(stockId, nectaStockList.SaveStockListXML());

                        NectaStockCorrection nectaStockChangeResult = necta.GetStockTakingCorrection(stockId);

                        foreach (NectaCorrProduct nectaCorrProduct in nectaStockChangeResult.Product)
                        {
                            // Only shortages, i.e. negative corrections, of products that carry a
                            // bon article number become sale items; surpluses and unlinked
                            // products are skipped.
                            if (nectaCorrProduct.CorrectionAmount < 0 && !string.IsNullOrEmpty(nectaCorrProduct.Bon_artnr))
                            {
                                // The quantity is the shortage divided by BonAmount, rounded up:
                                // -2.5 with BonAmount 0.5 gives 5, -1.2 with 0.5 gives 2.4 and so
                                // 3. With BonAmount 0 the shortage itself is rounded up, -1.2
                                // giving 2. A non-numeric Bon_artnr makes Convert throw, which
                                // skips the rest of OK and leaves the form open.
                                if (nectaCorrProduct.BonAmount != 0)
                                {
                                    GlobalVars.Billing.AddMenue(Convert.ToInt32(nectaCorrProduct.Bon_artnr), Math.Ceiling(-nectaCorrProduct.CorrectionAmount / nectaCorrProduct.BonAmount));
                                }
                                else
                                {
                                    GlobalVars.Billing.AddMenue(Convert.ToInt32(nectaCorrProduct.Bon_artnr), Math.Ceiling(-nectaCorrProduct.CorrectionAmount));
                                }
                            }
                        }

                        // A bill is made only if sale data exists. The total is computed, paid in
                        // full with the cash category, computed again with that payment, billed,
                        // and the pending bill deleted before the export files are created and
                        // posted.
                        if (GlobalVars.DataBase.SaleDataCount > 0)
                        {
                            GlobalVars.Billing.CurrentSoldCategory = Billing.SoldCategory.Nachbuchen;
                            GlobalVars.Billing.CalculateTotal();
                            GlobalVars.Billing.AddPayment(GlobalVars.Setting.CashPaymentCategory, GlobalVars.Billing.FinalTotal);
                            GlobalVars.Billing.CalculateTotal();
                            GlobalVars.Billing.CreateBill(0, true, false);
                            GlobalVars.Billing.DeleteBill(true);

                            necta.CreateExportFile();
                            necta.PostExportFiles();
                        }

                        // The logout runs only on this path, after a valid session with a stock
                        // id.
                        necta.Logout();
                    }
                }
                // Reached in read-only mode and after a completed send; an exception skips it and
                // the form stays open.
                Dispose();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".btnOK_Click", true);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Closes without sending anything; a reset made during load is not undone.
                Dispose();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".btnCancel_Click", true);
            }
        }
        private void ResetNectaStockTaking()
        {
            try
            {
                // Still 0 when shown in the header below.
                int retryCount = 0;

                if (GlobalVars.Setting.UseNectaInterface)
                {
                    lblHeader.Text = "Inventur Necta läuft. Versuch: " + retryCount.ToString();
                    necta.Login(GlobalVars.Setting.NectaClient, GlobalVars.Setting.NectaUser, GlobalVars.Setting.NectaPassword, GlobalVars.Setting.NectaLanguage);
                    
                    
                    if (necta.HasValidSession())
                    {
                        nectaDefinitions = necta.GetDefinitions();

                        // On the first run the first stock from the definitions is chosen and
                        // stored in the settings, so later counts use the same stock; this
                        // requires at least one stock in the definitions.
                        if (string.IsNullOrEmpty(GlobalVars.Setting.NectaStockId))
                        {
                            stockId = nectaDefinitions.StockDef.Stock[0].Id;
                            GlobalVars.Setting.NectaStockId = stockId;
                        }
                        else
                        {
                            stockId = GlobalVars.Setting.NectaStockId;
                        }
                    
                        // Up to nine attempts with a 10 s sleep after each failure, up to about 90
                        // s, blocking the thread that raised Load. The loop ends at the first
                        // successful reset; if all fail, the fetch still runs.
                        for (retryCount = 1; retryCount < 10; retryCount++)
                        {

                            if (necta.ResetStocktakingList(stockId))
                            {
                                break;  //Inventur zurückgesetzt
                            }
                            else
                            {
                                System.Threading.Thread.Sleep(10000);
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".ResetNectaStockTaking()", true);
            }
        }

        /// <summary>
        /// Logs in again and repeats the stock selection of the reset, then polls for the list
        /// until it holds products.
        /// </summary>
        private void GetNectaStocktaking()
        {
            try
            {
                int retryCount=0;

                if (GlobalVars.Setting.UseNectaInterface)
                {
                    lblHeader.Text = "Inventur Necta läuft. Versuch: " + retryCount.ToString();
                    necta.Login(GlobalVars.Setting.NectaClient, GlobalVars.Setting.NectaUser, GlobalVars.Setting.NectaPassword, GlobalVars.Setting.NectaLanguage);
                    if (necta.HasValidSession())
                    {
                        nectaDefinitions = necta.GetDefinitions();

                        if (string.IsNullOrEmpty(GlobalVars.Setting.NectaStockId))
                        {
                            stockId = nectaDefinitions.StockDef.Stock[0].Id;
                            GlobalVars.Setting.NectaStockId = stockId;
                        }
                        else
                        {
                            stockId = GlobalVars.Setting.NectaStockId;
                        }

                        // Up to nine fetches with 10 s between them. A list is accepted only with
                        // products, and its stock and class names are filled in before binding, so
                        // the name columns are set when InitializeLayout runs.
                        for (retryCount = 1; retryCount < 10; retryCount++)
                        {

                            if (nectaDefinitions.StockDef.Stock.Count > 0)
                            {
                                nectaStockList = necta.GetStockTakingList(stockId, GlobalVars.Setting.NectaStockClassification);

                                if (nectaStockList.Products.Count > 0)
                                {
                                    nectaStockList.Definition = nectaDefinitions;
                                    nectaStockList.SetStock(stockId);
                                    nectaStockList.SetProductClassNames();
                                    ugtStocktaking.DataSource = nectaStockList.Products;
                                    break;
                                }
                            }

                            System.Threading.Thread.Sleep(10000);
                        }
                    }
                    else
                    {
                        // A failed login is shown in the header and the grid stays empty.
                        lblHeader.Text = "Inventur Necta. Login fehlgeschlagen!";
                    }

                    // Runs whether or not the login succeeded.
                    necta.Logout();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".GetNectaSTocktaking()", true);
            }
        }

        /// <summary>
        /// Flattens the loaded products into the columns the stock printout reads; the main class
        /// name is not carried over.
        /// </summary>
        private DataTable CreateStockDataTable()
        {
            try
            {
                var tbl = new DataTable();
                DataColumn col = new DataColumn("StockPlaceDesc");
                col.DataType = System.Type.GetType("System.String");
                tbl.Columns.Add(col);
                col = new DataColumn("ProductCategoryDesc");
                col.DataType = System.Type.GetType("System.String");
                tbl.Columns.Add(col);
                col = new DataColumn("ProductDesc");
                col.DataType = System.Type.GetType("System.String");
                tbl.Columns.Add(col);
                col = new DataColumn("Unit");
                col.DataType = System.Type.GetType("System.String");
                tbl.Columns.Add(col);
                col = new DataColumn("Pieces");
                col.DataType = System.Type.GetType("System.Decimal");
                tbl.Columns.Add(col);
                col = new DataColumn("TotalDesc");
                col.DataType = System.Type.GetType("System.String");
                tbl.Columns.Add(col);

                foreach(NectaProduct rec in nectaStockList.Products)
                {
                    var dataRow = tbl.NewRow();
                    dataRow["StockPlaceDesc"] = rec.StockName;
                    dataRow["ProductCategoryDesc"] = rec.ClassName;
                    dataRow["ProductDesc"] = rec.Desc;
                    dataRow["Unit"] = rec.Unit;
                    dataRow["Pieces"] = rec.InStock;
                    // Combines count and unit, e.g. 1234.5 and "kg" give "1.234,50 kg" in a German
                    // culture or "1,234.50 kg" in an English one.
                    dataRow["TotalDesc"] = rec.InStock.ToString("#,##0.00") + " " +  rec.Unit;
                    tbl.Rows.Add(dataRow);
                }
                return tbl;
            }
            catch (Exception ex)
            {
                // Any error yields an empty table without columns, e.g. when no list was loaded
                // and nectaStockList is null.
                Log.LogError(ex, Name + ".CreateStockDataTable", true);
                return new DataTable();
            }
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            try
            {
                // Prints the current grid values, including edits not yet sent, on the printer
                // named in the settings.
                Printing print = new Printing();

                print.DetailData = CreateStockDataTable();
                print.PrintStock(GlobalVars.Setting.PrinterName);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmNectaStocktaking.btnPrint_Click", true);
            }
        }
    }
}
