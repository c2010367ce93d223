/*
 * Shows stock per product and stock place in ugStock and lets the user correct amounts or counters
 * through a keypad panel, order checked items, filter by stock place and print the visible rows.
 * Clicking a row's correction button stores the product, stock place, row and mode that
 * btnOK_Click reads, and the keypad edits whichever text box DisplayNumberControl last named.
 * Corrections are written onto the StockItem objects bound to the grid, where DoCorrections finds
 * them. With CheckStockForDayClose set before loading, negative stock blocks the day close, and
 * btnStock moves GlobalVars.CurrentDayCloseStatus through booking review (Gegenbuchen) to Succeed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Privitix.Languages;
using Infragistics.Win.UltraWinGrid;
using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;
using privitix.classes;
using privitix.classes.entity;
using touchme;

namespace privitix
{
    public partial class frmStock : Form
    {
        #region Members
        /// <summary>
        /// Column keys for addressing grid cells and columns by name. C_CorrectionAmountForDisplay
        /// resolves to the CorrectionAmount column, which SetGridLayout hides.
        /// </summary>
        private const string C_AmountForCorrection = "AmountForCorrection";
        private const string C_Amount = "Amount";
        private const string C_Corr = "Corr";
        private const string C_Counter = "Counter";
        private const string C_Divisor = "Divisor";
        private const string C_CorrectionAmountForDisplay = "CorrectionAmount";

        /// <summary>
        /// Product and stock place of the row whose correction button was clicked last. btnOK_Click
        /// uses this pair to find the matching StockItem in m_currentStock, so
        /// ugStock_ClickCellButton must set them first.
        /// </summary>
        private int m_currentproduct;
        private int m_currentstockplace;
        /// <summary>
        /// Stock list bound to ugStock, and the place where corrections are stored. OpenOrder
        /// replaces it with a freshly loaded list, which drops any correction values held by the
        /// previous items.
        /// </summary>
        private List<StockItem> m_currentStock;
        /// <summary>
        /// Built by DoCorrections from the corrected items. It stays null until then, which is why
        /// CorrectionBookings can return null.
        /// </summary>
        private StockItemCorrection m_stockItemCorrection;
        /// <summary>
        /// Name of the text box (txtOU or txtSU) that keypad clicks write into. ucNumbers_Clicked
        /// looks it up with Controls.Find, so the field holds a control name, not a reference.
        /// </summary>
        private string sLastFocusedControl;
        /// <summary>
        /// Grid row of the item under correction. btnOK_Click colours its cells yellow to flag the
        /// change.
        /// </summary>
        private UltraGridRow m_currentrow;
        private frmOrder fOrder;
        /// <summary>
        /// Chosen per row in ugStock_ClickCellButton: Counter when the row's HasCounter is true,
        /// otherwise Stock. btnOK_Click branches on this value.
        /// </summary>
        private CorrectionMode m_correctionmode;
        /// <summary>
        /// Stays true until the first digit after the panel opens, so that digit replaces the box
        /// content instead of being appended. ugStock_ClickCellButton resets it.
        /// </summary>
        private bool bFirstNumberClick = true;
        private long m_lastinvoicenr = GlobalVars.Billing.LastSavedInvoiceNr;

        /// <summary>
        /// Counter edits a meter reading and converts the difference into an amount. Stock edits
        /// the amount directly from the txtOU and txtSU counts.
        /// </summary>
        private enum CorrectionMode
        {
            Stock = 0,
            Counter = 1
        }
        #endregion

        #region Properties
        /// <summary>
        /// Switches the form into day-close mode. frmStock_Load reads it, so it must be set before
        /// the form is shown. It also hides the IsChecked column and sends btnStock_Click to
        /// DoCorrections.
        /// </summary>
        public bool CheckStockForDayClose { get; set; }
        #endregion

        #region Construct
        public frmStock()
        {
            InitializeComponent();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Bookings computed by DoCorrections. The value is null when no correction set was built,
        /// and an empty list, not null, after btnCancelDayClose_Click clears it.
        /// </summary>
        public List<StockCartItem> CorrectionBookings
        {
            get
            {
                if (m_stockItemCorrection == null)
                {
                    return null;
                }
                return m_stockItemCorrection.CartItemList;
            }
        }
        /// <summary>
        /// Exposes the whole correction object as DoCorrections left it. It is null under the same
        /// conditions as CorrectionBookings.
        /// </summary>
        public StockItemCorrection StockItemCorrectionDone
        {
            get
            {
                return m_stockItemCorrection;
            }
        }


        #endregion

        #region Events
        /// <summary>
        /// Styles the form, checks authorization and loads the stock. In day-close mode it also
        /// checks for negative amounts. Only after that does it build the grid layout and the stock
        /// place filter buttons, because SetGridLayout addresses band columns by name and needs the
        /// data bound.
        /// </summary>
        private void frmStock_Load(object sender, EventArgs e)
        {
            // Runs before the authorization check and outside the try block, so the catch below
            // does not log an exception thrown from it.
            SetupLayout();
            // Bit value 2 of the authorization mask grants access. For example, 3 or 6 pass, while
            // 1 or 4 close the form.
            if ((GlobalVars.Setting.UserAuthorization & 2) == 0)
            {
                MessageBox.Show("Nicht berechtigt!");
                Close();
                return;
            }
            try
            {
                // Day-close mode leaves only btnStock visible. It is stretched over the full form
                // width as the single way to confirm or leave.
                if (CheckStockForDayClose)
                {
                    lblHeader.Text = "Abrechnung " + DateTime.Now.ToString("dd.MM.yyyy HH:mm") + " letzte Rechnung: " + GlobalVars.Billing.LastInvoiceNumber.ToString() + "\n1) Lagerstand kontrollieren";
                    btnDoWithMarked.Visible = false;
                    btnOrder.Visible = false;
                    btnPrint.Visible = false;
                    btnStock.Left = 0;
                    btnStock.Width = Width;
                }
                else
                {
                    lblHeader.Text = "Lagerstand " + DateTime.Now.ToString("dd.MM.yyyy HH:mm");
                }

                m_currentStock = GlobalVars.DataBase.CurrentStock(CheckStockForDayClose);
                // The grid binds directly to the list, so the rows show the same StockItem objects
                // that btnOK_Click later changes.
                ugStock.DataSource = m_currentStock;

                if (CheckStockForDayClose)
                {
                    // Any negative amount blocks the day close. The status becomes
                    // StockMustBeCorrected, btnStock turns red, and clicking it only disposes the
                    // form. With no negative amount the status becomes Started, one of the two
                    // states in which DoCorrections builds bookings.
                    List<StockItem> errorstockitems = m_currentStock.Where(q => q.Amount < 0).ToList();
                    if (errorstockitems.Count() > 0)
                    {
                        int i = 0;
                        string sError = "Bei folgenden Produkten ist der Lagerstand negativ.\nBitte vorweg korrigieren!";
                        foreach (var stockItem in errorstockitems)
                        {
                            i++;
                            // Appends one numbered line per negative item: the count, a closing
                            // parenthesis, then stock place and product description.
                            sError = sError + "\n" + i.ToString() + ")" + stockItem.StockPlaceDescription + " " + stockItem.ProductDescription;
                        }
                        btnStock.BackColor = Color.Red;
                        btnStock.Text = "Abbrechen";
                        GlobalVars.CurrentDayCloseStatus = GlobalVars.DayCloseStatus.StockMustBeCorrected;
                        MessageBox.Show(sError, "Lagerkorrektur!", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    }
                    else
                    {
                        btnStock.BackColor = Color.Green;
                        GlobalVars.CurrentDayCloseStatus = GlobalVars.DayCloseStatus.Started;
                        btnStock.Text = "Lagerstand wurde überprüft und ich bestätige diesen!";
                    }
                }
                // Runs after the day-close status has been set above. SetGridLayout adds the
                // btnCorr button column only when the status is None at that moment, so this order
                // decides whether correction buttons appear.
                SetGridLayout(ugStock);
                CreateStockPlaceButtons();
            }
            catch (Exception ex)
            {
                // The error is logged and the form stays open with whatever was set up before the
                // failure.
                Log.LogError(ex, "frmStock_Load", true);
            }
        }
        /// <summary>
        /// Sizes the form to the main form on the configured monitor and styles the top-level
        /// controls from the settings. It then builds the correction panel around a 3 by 5 keypad
        /// and places the five bottom buttons in a row.
        /// </summary>
        private void SetupLayout()
        {
            Screen[] sc;

            sc = Screen.AllScreens;
            // Indexing throws when MonitorIndex is not below the number of attached screens.
            Location = sc[GlobalVars.MonitorIndex].Bounds.Location;
            BackColor = GlobalVars.Setting.BackColor;
            Width = GlobalVars.MainFormWidth;
            Height = GlobalVars.MainFormHeight + 25;
            // Five buttons share the width with six gaps. For example, Width 1000 and gap 10 give
            // (1000 - 60) / 5 = 188 per button.
            int buttonwidth = (Width - (int)GlobalVars.MinButtonGap * 6) / 5;
            // Only direct children of the form are visited. Controls inside pnlCorrection, such as
            // btnOK and the text boxes, are not styled here, and the panel itself falls into the
            // last branch.
            foreach (Control c in Controls)
            {
                if (c.Name == "lblHeader")
                {
                    c.ForeColor = GlobalVars.Setting.DefaultForeColor;
                    c.Font = new Font(GlobalVars.Setting.FontName, GlobalVars.Setting.FontSize + 4);
                    c.BackColor = GlobalVars.Setting.BackColor;
                }
                else if (c is Button)
                {
                    Button btn = (Button)c;
                    btn.ForeColor = GlobalVars.Setting.ButtonForeColor;
                    btn.BackColor = GlobalVars.Setting.ButtonBackColor;
                    btn.Font = GlobalVars.Setting.ButtonFont;
                    btn.FlatStyle = FlatStyle.Flat;
                    btn.Width = buttonwidth;
                }
                else if ((c is Label && c.Name != "lblHeader") || c is TextBox || c is ComboBox || c is DateTimePicker)
                {
                    c.ForeColor = GlobalVars.Setting.DefaultForeColor;
                    // The form font is applied only if that font family is installed; otherwise
                    // the control keeps its current font.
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
            // The panel is three keypad columns wide plus 10 pixels and is centred on the main
            // form width. For example, MinButtonWidth 100 gives 310, and on a form 1000 wide, Left
            // = 500 - 155 = 345.
            pnlCorrection.Width = 3 * (int)GlobalVars.MinButtonWidth + 10;
            pnlCorrection.Top = 50;
            pnlCorrection.Left = GlobalVars.MainFormWidth / 2 - pnlCorrection.Width / 2;
            ucNumbers.Left = 5;
            ucNumbers.Gap = GlobalVars.Setting.ButtonGap;
            ucNumbers.Triangle = GlobalVars.Setting.ButtonTriangle;
            // Columns and Rows must be set before Width and Height, which are computed from them,
            // and before CreateButtons fills the keypad.
            ucNumbers.Columns = 3;
            ucNumbers.Rows = 5;
            ucNumbers.Width = ucNumbers.Columns * (int)GlobalVars.MinButtonWidth;
            ucNumbers.Height = ucNumbers.Rows * (int)GlobalVars.MinButtonHeight;
            // btnOK sits 5 pixels below the keypad at the same width. The panel height set at the
            // end stops at btnOK's bottom edge.
            btnOK.Top = ucNumbers.Height + ucNumbers.Top + 5;
            btnOK.Left = ucNumbers.Left;
            btnOK.Width = ucNumbers.Width;
            btnOK.BackColor = GlobalVars.Setting.ButtonImportantBackColor;
            ucNumbers.BackColor = GlobalVars.Setting.BackColor;
            ucNumbers.MouseDownColor = GlobalVars.Setting.ButtonBackColor;
            ucNumbers.MouseUpColor = GlobalVars.Setting.ButtonBackColor;
            ucNumbers.MouseLeaveColor = GlobalVars.Setting.ButtonBackColor;
            ucNumbers.BorderStyle = BorderStyle.FixedSingle;
            // ucNumbers_Clicked interprets the IDs of the buttons created from this table: digits
            // for non-negative IDs and editing commands for -1 to -4.
            ucNumbers.CreateButtons(GlobalVars.DataBase.NumberControl(false, false, false));

            ucFilterStockPlace.BackColor = GlobalVars.Setting.BackColor;
            ucFilterStockPlace.Gap = GlobalVars.Setting.ButtonGap;
            ucFilterStockPlace.Triangle = 0;

            // Places the buttons left to right, each starting one gap after the right edge of the
            // previous one. frmStock_Load, DoCorrections and btnCancelDayClose_Click later move
            // btnStock again.
            btnOrder.Left = (int)GlobalVars.MinButtonGap;
            btnCancelDayClose.Left = btnOrder.Left + btnOrder.Width + (int)GlobalVars.MinButtonGap;
            btnDoWithMarked.Left = btnCancelDayClose.Left + btnCancelDayClose.Width + (int)GlobalVars.MinButtonGap;
            btnPrint.Left = btnDoWithMarked.Left + btnDoWithMarked.Width + (int)GlobalVars.MinButtonGap;
            btnStock.Left = btnPrint.Left + btnPrint.Width + (int)GlobalVars.MinButtonGap;


            pnlCorrection.Height = btnOK.Top + btnOK.Height;
        }
        /// <summary>
        /// Applies the shared grid styling to either grid, then configures columns by key for
        /// ugStock or for ugCorrection. Every named column must exist in the bound data. A missing
        /// key throws, the catch logs it, and every setting after that point is skipped.
        /// </summary>
        private void SetGridLayout(UltraGrid uG)
        {
            try
            {
                ugStock.DisplayLayout.Override.FilterUIType = FilterUIType.FilterRow;
                uG.DisplayLayout.Override.DefaultRowHeight = GlobalVars.Setting.GridRowHeight;
                uG.DisplayLayout.Override.ActiveRowAppearance.BackColor = Color.Yellow;
                uG.Font = new Font(GlobalVars.Setting.FontName, GlobalVars.Setting.FontSize);
                UltraGridBand band = uG.DisplayLayout.Bands[0];

                //set layout of ui ultragrid
                uG.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
                uG.DisplayLayout.Appearance = GlobalVars.Setting.GridAppereance;
                uG.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;

                uG.DisplayLayout.Override.RowAppearance = GlobalVars.Setting.GridRowAppereance;
                uG.DisplayLayout.Override.RowAlternateAppearance = GlobalVars.Setting.GridAlternateRowAppereance;
                uG.DisplayLayout.Override.ActiveRowAppearance = GlobalVars.Setting.GridSelectedRowAppereance;
                uG.DisplayLayout.Override.SelectedRowAppearance = GlobalVars.Setting.GridSelectedRowAppereance;
                uG.DisplayLayout.Override.HeaderAppearance = GlobalVars.Setting.GridHeaderAppereance;
                uG.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
                uG.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
                uG.DisplayLayout.Override.RowSizing = RowSizing.AutoFree;
                // Reference comparison picks the column set for the grid that was passed in.
                if (uG == ugStock)
                {
                    band.Columns["ProductId"].Hidden = true;
                    band.Columns["ProductCategoryId"].Hidden = true;
                    band.Columns["StockPlaceId"].Hidden = true;
                    band.Columns["OrderUnit"].Hidden = true;
                    band.Columns["CalcAmount"].Hidden = true;
                    band.Columns["AmountPerUnit"].Hidden = true;
                    band.Columns["LastStockTaking"].Hidden = true;
                    band.Columns["OrderAmount"].Hidden = true;
                    band.Columns["CalcAmount"].Hidden = true;
                    band.Columns["PreviousStock"].Hidden = true;
                    band.Columns["CalcUnit"].Hidden = true;
                    band.Columns["DeliveredAmount"].Hidden = true;
                    band.Columns["SoldAmount"].Hidden = true;
                    band.Columns["MinStockAmount"].Hidden = true;
                    band.Columns["ValueBeforeCorrection"].Hidden = true;
                    band.Columns["HasCounter"].Hidden = true;
                    band.Columns[C_Divisor].Hidden = true;
                    band.Columns["DivisorDescription"].Hidden = true;
                    band.Columns[C_CorrectionAmountForDisplay].Hidden = true;
                    band.Columns["CorrectionPrice"].Hidden = true;
                    band.Columns["CorrectionItemId"].Hidden = true;
                    band.Columns["DisplayCorrectionAmount"].Hidden = true;
                    // IsChecked marks rows for btnOrder_Click and btnDoWithMarked_Click. It is
                    // hidden in day-close mode, where frmStock_Load also hides those buttons.
                    band.Columns["IsChecked"].Hidden = CheckStockForDayClose;
                    band.Columns["ProductDescription"].Header.Caption = "Artikel";
                    band.Columns["StockPlaceDescription"].Header.Caption = "Lagerort"; 
                    band.Columns["ProductCategoryDescription"].Header.Caption = "Kat";
                    band.Columns[C_Amount].Header.Caption = "Menge";
                    band.Columns["CalcUnit"].Header.Caption = "EH";
                    band.Columns["OrderAmount"].Header.Caption = "BE";
                    band.Columns[C_Counter].Header.Caption = "Zähler";
                    band.Columns["PreviousCounter"].Header.Caption = "davor";
                    band.Columns["PreviousStock"].Header.Caption = "davor";
                    band.Columns["PreviousAmountToString"].Header.Caption = "Stand zuletzt";
                    band.Columns["AmountToString"].Header.Caption = "Stand aktuell";
                    band.Columns["DeliveredAmountToString"].Header.Caption = "Eingang";
                    band.Columns["SoldAmountToString"].Header.Caption = "Ausgang";
                    band.Columns["StockPlaceDescription"].Width = 150;
                    band.Columns["ProductCategoryDescription"].Width = 150;
                    band.Columns["ProductDescription"].Width = 200;
                    // Shares the width left over after fixed amounts among seven value columns.
                    // For example, grid width 974 and a 17-pixel scroll bar give (974 - 350 - 200
                    // - 17) / 7 = 58 after integer division.
                    int _Width = (uG.Width - 350 - 200 - Utils.VerticalScrollBarWidth) / 7;
                    band.Columns["OrderAmount"].Width = _Width;
                    band.Columns["PreviousAmountToString"].Width = _Width;
                    band.Columns["AmountToString"].Width = _Width;
                    band.Columns["DeliveredAmountToString"].Width = _Width;
                    band.Columns["SoldAmountToString"].Width = _Width;
                    band.Columns[C_Amount].Width = _Width;
                    band.Columns["CalcUnit"].Width = 50;
                    band.Columns["AmountToString"].Width = _Width;
                    band.Columns[C_Counter].Width = _Width;
                    band.Columns["PreviousCounter"].Width = _Width;
                    band.Columns["PreviousStock"].Width = _Width;

                    // Sets the left-to-right order of the visible columns. Columns not listed here
                    // keep their default positions.
                    band.Columns["StockPlaceDescription"].Header.VisiblePosition = 0;
                    band.Columns["ProductCategoryDescription"].Header.VisiblePosition = 1;
                    band.Columns["PreviousAmountToString"].Header.VisiblePosition = 2;
                    band.Columns["DeliveredAmountToString"].Header.VisiblePosition = 3;
                    band.Columns["SoldAmountToString"].Header.VisiblePosition = 4;
                    band.Columns["ProductDescription"].Header.VisiblePosition = 5;
                    band.Columns["AmountToString"].Header.VisiblePosition = 6;
                    band.Columns[C_Amount].Header.VisiblePosition = 7;
                    band.Columns["CalcUnit"].Header.VisiblePosition = 8;
                    band.Columns["PreviousCounter"].Header.VisiblePosition = 9;
                    band.Columns[C_Counter].Header.VisiblePosition = 10;


                    band.Columns[C_Counter].CellAppearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.True;
                    band.Columns["AmountToString"].CellAppearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.True;

                    band.Columns[C_Counter].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
                    band.Columns["StockPlaceDescription"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
                    band.Columns["ProductCategoryDescription"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
                    band.Columns["ProductDescription"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
                    band.Columns[C_Amount].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
                    band.Columns["AmountPerUnit"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
                    band.Columns["OrderAmount"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
                    band.Columns["AmountToString"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
                    band.Columns["CalcUnit"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
                    band.Columns["DeliveredAmount"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
                    band.Columns["SoldAmount"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
                    band.Columns["PreviousCounter"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
                    band.Columns["PreviousAmountToString"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;

                    // These are .NET custom numeric formats: #,##0 rounds to whole numbers with
                    // group separators, and #,##0.00 shows two decimals.
                    band.Columns[C_Amount].Format = "#,##0";
                    band.Columns["OrderAmount"].Format = "#,##0.00";
                    band.Columns[C_Counter].Format = "#,##0";
                    band.Columns["PreviousCounter"].Format = "#,##0";
                    band.Columns["AmountPerUnit"].Format = "#,##0.00";

                    // Every shown data column is made non-editable, so stock values change only
                    // through the correction panel and btnOK_Click.
                    band.Columns["StockPlaceDescription"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
                    band.Columns["ProductCategoryDescription"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
                    band.Columns["ProductDescription"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
                    band.Columns["OrderAmount"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
                    band.Columns["AmountPerUnit"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
                    band.Columns[C_Amount].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
                    band.Columns["CalcUnit"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
                    band.Columns["AmountToString"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
                    band.Columns[C_Counter].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
                    band.Columns["PreviousCounter"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
                    band.Columns["PreviousAmountToString"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
                    band.Columns["DeliveredAmountToString"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
                    band.Columns["SoldAmountToString"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;

                    band.Columns["DeliveredAmount"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
                    band.Columns["SoldAmount"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
                    band.Columns["IsChecked"].Style = ColumnStyle.CheckBox;
                    band.Columns["IsChecked"].Width = 50;
                    band.Columns["IsChecked"].Header.Caption = "UL";

                    // The unbound btnCorr button column fires ugStock_ClickCellButton. It is added
                    // only while the day-close status is None.
                    if (GlobalVars.CurrentDayCloseStatus == GlobalVars.DayCloseStatus.None)
                    {
                        band.Columns.Add("btnCorr");
                        band.Columns["btnCorr"].Style = ColumnStyle.Button;
                        band.Columns["btnCorr"].ButtonDisplayStyle = Infragistics.Win.UltraWinGrid.ButtonDisplayStyle.Always;
                        band.Columns["btnCorr"].NullText = "Korr.";
                        band.Columns["btnCorr"].Width = 50;
                        band.Columns["btnCorr"].Header.Caption = "";
                        band.Columns["btnCorr"].CellAppearance.FontData.SizeInPoints = 12;
                    }
                }
                else if (uG == ugCorrection)
                {
                    // Hides the cart item columns not needed for reviewing bookings. Pieces,
                    // Total, Description and SoldCategoryDescription get captions below and stay
                    // read-only.
                    band.Columns["SoldCategoryId"].Hidden = true;
                    band.Columns["ID_Sell"].Hidden = true;
                    band.Columns["Note"].Hidden = true;
                    band.Columns["Id"].Hidden = true;
                    band.Columns["IsPrinted"].Hidden = true;
                    band.Columns["IsSideDishFrom"].Hidden = true;
                    band.Columns["MaxSideDish"].Hidden = true;
                    band.Columns["MinSideDish"].Hidden = true;
                    band.Columns["GrossPrice"].Hidden = true;
                    band.Columns["NetTotal"].Hidden = true;
                    band.Columns["OrderDate"].Hidden = true;
                    band.Columns["PersonId"].Hidden = true;
                    band.Columns["PersonOpenedId"].Hidden = true;
                    band.Columns["PrintDescription"].Hidden = true;
                    band.Columns["PrintSeparatorLine"].Hidden = true;
                    band.Columns["PrintTo"].Hidden = true;
                    band.Columns["ProductAmount"].Hidden = true;
                    band.Columns["ProductId"].Hidden = true;
                    band.Columns["ProductionInfo"].Hidden = true;
                    band.Columns["ProductJson"].Hidden = true;
                    band.Columns["SaleCounter"].Hidden = true;
                    band.Columns["SaleId"].Hidden = true;
                    band.Columns["SellType"].Hidden = true;
                    band.Columns["SoldCategoryId"].Hidden = true;
                    band.Columns["Support"].Hidden = true;
                    band.Columns["Supporting"].Hidden = true;
                    band.Columns["TableOpenedId"].Hidden = true;
                    band.Columns["Tare"].Hidden = true;
                    band.Columns["Tax"].Hidden = true;
                    band.Columns["TaxSupport"].Hidden = true;
                    band.Columns["TextEntered"].Hidden = true;
                    band.Columns["Uid"].Hidden = true;
                    band.Columns["IsAddition"].Hidden = true;
                    band.Columns["UseAreaPrinter"].Hidden = true;
                    band.Columns["UserName"].Hidden = true;
                    band.Columns["VoucherTotal"].Hidden = true;
                    band.Columns["Weight"].Hidden = true;
                    band.Columns["CourseNr"].Hidden = true;
                    band.Columns["AddSupport"].Hidden = true;
                    band.Columns["DispensingSystemCode"].Hidden = true;
                    band.Columns["EnterWeight"].Hidden = true;
                    band.Columns["GivenRebatePercentage"].Hidden = true;
                    band.Columns["HashKey"].Hidden = true;
                    band.Columns["Pieces"].Header.Caption = "Stk.";
                    band.Columns["Total"].Header.Caption = "Preis";
                    band.Columns["Description"].Header.Caption = "Artikel";
                    band.Columns["SoldCategoryDescription"].Header.Caption = "Buchung";

                    band.Columns["SoldCategoryDescription"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
                    band.Columns["Description"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
                    band.Columns["Pieces"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
                    band.Columns["Total"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;


                    band.Columns["Pieces"].Format = "#,##0";
                    band.Columns["Total"].Format = "#,##0.00";
                    band.Columns["Pieces"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
                    band.Columns["Total"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
                }

            }
            catch (Exception ex)
            {
                Log.LogError(ex, Resources.Error_Message + " frmStock uG_InitializeLayout", true);
            }
        }
        /// <summary>
        /// Colours each row as it is bound. A negative amount gets a dark red AmountToString cell,
        /// a zero counter is drawn in the background colour so it looks blank, and a row with a
        /// stored ValueBeforeCorrection gets yellow amount and counter cells.
        /// </summary>
        private void ugStock_InitializeRow(object sender, InitializeRowEventArgs e)
        {
            UltraGridCell uC = e.Row.Cells[C_Amount];
            // Convert.ToDecimal turns a null value into 0. A null amount is therefore not treated
            // as negative, and a null counter is blanked like a zero one.
            if (Convert.ToDecimal(uC.Value) < 0)
            {
                uC = e.Row.Cells["AmountToString"];
                uC.Appearance.BackColorDisabled = Color.DarkRed;
                uC.Appearance.ForeColorDisabled = Color.White;
            }
            uC = e.Row.Cells[C_Counter];
            if (Convert.ToDecimal(uC.Value) == 0)
            {
                uC.Appearance.BackColorDisabled = GlobalVars.Setting.BackColor;
                uC.Appearance.ForeColorDisabled = GlobalVars.Setting.BackColor;
            }
            if (e.Row.Cells.Contains("ValueBeforeCorrection"))
            {
                uC = e.Row.Cells["ValueBeforeCorrection"];
                // Any value other than DBNull, including one stored by btnOK_Click, marks the row
                // as corrected.
                if (!Convert.IsDBNull(uC.Value))
                {
                    e.Row.Cells[C_Amount].Appearance.BackColorDisabled = Color.Yellow;
                    e.Row.Cells[C_Counter].Appearance.BackColorDisabled = Color.Yellow;
                }
            }
        }
        /// <summary>
        /// Applies one keypad press to the text box named by sLastFocusedControl. IDs 0 and up
        /// append a digit, or replace the content on the first press. -1 deletes the last
        /// character, -2 appends a comma, -3 clears the box and -4 closes the panel.
        /// </summary>
        private void ucNumbers_Clicked(object sender, ClickedEventArgs e)
        {
            try
            {
                Control c;
                // Controls.Find searches nested controls, which is needed because the text boxes
                // live in pnlCorrection. A null or unknown name makes this line throw, and the
                // catch logs it.
                c = Controls.Find(sLastFocusedControl, true)[0];
                if (e.IDClicked >= 0)
                {
                    if (bFirstNumberClick)
                    {
                        c.Text = e.IDClicked.ToString();
                        bFirstNumberClick = false;
                    }
                    else
                    {
                        c.Text += e.IDClicked.ToString();
                    }
                }
                else if (e.IDClicked == -1 && c.Text.Length > 0)
                {
                    c.Text = c.Text.Substring(0, c.Text.Length - 1);
                }
                else if (e.IDClicked == -2 && c.Text.Length > 0)
                {
                    c.Text += ",";
                }
                else if (e.IDClicked == -3 && c.Text.Length > 0)
                {
                    c.Text = "";
                }
                else if (e.IDClicked == -4)
                {
                    pnlCorrection.Visible = false;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "ucNumbers_Clicked", true);
            }
        }
        /// <summary>
        /// Prepares pnlCorrection for the clicked row. It stores product, stock place and row,
        /// picks the correction mode and shows the current value. It then decides whether txtOU is
        /// shown and lays out the two boxes and their labels side by side.
        /// </summary>
        private void ugStock_ClickCellButton(object sender, CellEventArgs e)
        {
            try
            {
                bool showOU = false;
                txtOU.Width = pnlCorrection.Width / 2 - lblOU.Width;
                txtOU.Visible = true;
                lblCorrDesc.Left = 0;
                lblCorrDesc.Width = pnlCorrection.Width;
                lblCurrent.Left = 0;
                lblCurrent.Width = pnlCorrection.Width;
                txtOU.BackColor = Color.White;
                txtSU.BackColor = Color.White;

                bFirstNumberClick = true;
                m_currentrow = e.Cell.Row;
                m_currentproduct = Convert.ToInt32(m_currentrow.Cells["ProductId"].Value);
                m_currentstockplace = Convert.ToInt32(m_currentrow.Cells["StockPlaceId"].Value);
                txtOU.Text = "";
                txtSU.Text = "";
                // Counter rows use only txtSU, relabelled Zähler, and lblCurrent shows the current
                // counter for reference.
                if (Convert.ToBoolean(m_currentrow.Cells["HasCounter"].Value))
                {
                    m_correctionmode = CorrectionMode.Counter;
                    lblCorrDesc.Text = "Korr. Zähler: " + m_currentrow.Cells["ProductDescription"].Value.ToString();
                    lblCurrent.Text = m_currentrow.Cells[C_Counter].Value.ToString();
                    lblSU.Text = "Zähler";
                    txtOU.Visible = false;
                    DisplayNumberControl("txtSU");
                }
                else
                {
                    Control c;
                    m_correctionmode = CorrectionMode.Stock;
                    lblCorrDesc.Text = "Korr. Stand: " + m_currentrow.Cells["ProductDescription"].Value.ToString();
                    lblCurrent.Text = m_currentrow.Cells["AmountToString"].Value.ToString();
                    // A divisor of 1 needs only txtSU. Any other divisor shows txtOU as well and
                    // points the keypad at it first.
                    if (Convert.ToDecimal(m_currentrow.Cells[C_Divisor].Value) == 1)
                    {
                        showOU = false;
                        c = txtSU;
                        c.Focus();
                        DisplayNumberControl("txtSU");
                    }
                    else
                    {
                        showOU = true;
                        c = txtOU;
                        c.Focus();
                        DisplayNumberControl("txtOU");
                    }
                    lblSU.Text = m_currentrow.Cells["DivisorDescription"].Value.ToString();
                }
                // Lays out, from the left: txtOU (zero width when hidden), lblOU, a 5-pixel gap,
                // txtSU, then lblSU at the right edge. For example, with panel width 310, txtOU at
                // 14, lblOU 50 wide and txtOU shown: txtOU is 105 wide, lblOU sits at 119, txtSU
                // at 174, and txtSU is 136 minus lblSU's width wide.
                txtOU.Visible = showOU;
                lblOU.Visible = showOU;
                txtOU.Width = showOU ? pnlCorrection.Width / 2 - lblOU.Width : 0;
                lblOU.Left = txtOU.Left + txtOU.Width;
                txtSU.Left = lblOU.Left + lblOU.Width + 5;
                txtSU.Width = pnlCorrection.Width - txtSU.Left - lblSU.Width;
                lblSU.Left = txtSU.Left + txtSU.Width;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmStock ugStock_ClickCellButton", true);
            }
        }
        /// <summary>
        /// Records which text box the keypad edits and brings the panel above the grids. The lookup
        /// searches nested controls, so an unknown name throws before the panel is shown.
        /// </summary>
        private void DisplayNumberControl(string sFocusedControl, string sCell = null)
        {
            sLastFocusedControl = sFocusedControl;
            Control c = Controls.Find(sFocusedControl, true)[0];
            pnlCorrection.BringToFront();
            pnlCorrection.Visible = true;
        }
        /// <summary>
        /// Applies the panel input to the StockItem matching the stored product and stock place and
        /// records CorrectionAmount, which DoCorrections uses to select corrected items. The panel
        /// closes only on valid input.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                txtSU.BackColor = Color.White;
                txtOU.BackColor = Color.White;
                // If no item matches, nothing changes and the panel stays open.
                StockItem item = m_currentStock.FirstOrDefault(q => q.ProductId == m_currentproduct && q.StockPlaceId == m_currentstockplace);
                if (item == null)
                {
                    return;
                }
                if (m_correctionmode == CorrectionMode.Counter)
                {
                    // The counter cell turns yellow as soon as OK is pressed in counter mode,
                    // before the input is checked.
                    m_currentrow.Cells[C_Counter].Appearance.BackColorDisabled= Color.Yellow;
                    //Counter
                    if (!item.ValueBeforeCorrection.HasValue)
                    {
                        // Only the first correction stores the original value, so repeated
                        // corrections are measured against the value from before the first one.
                        item.ValueBeforeCorrection = item.Counter;
                    }
                    // Invalid counter input leaves the panel open without a message or red
                    // marking, unlike stock mode.
                    if (txtSU.Text.Length > 0 && Utils.IsInteger(txtSU.Text))
                    {
                        item.Counter = Convert.ToDecimal(txtSU.Text);
                        decimal corrcount = 0;
                        if (item.ValueBeforeCorrection != null)
                        {
                            // Takes new minus original and converts it to an amount. For example,
                            // original 1200, entered 1250 and 0.02 per counter unit give 50 * 0.02
                            // = 1.00. If GetAmountForCounter fails it returns 0, the correction
                            // becomes 0 and DoCorrections skips the item.
                            corrcount = (item.Counter - ((decimal)item.ValueBeforeCorrection));
                        }
                        decimal amountpercounter = GetAmountForCounter(item.ProductId, item.StockPlaceId);
                        item.CorrectionAmount = corrcount * amountpercounter;
                        pnlCorrection.Visible = false;
                    }
                }
                else if (m_correctionmode == CorrectionMode.Stock)
                {
                    decimal netamount;
                    m_currentrow.Cells["AmountToString"].Appearance.BackColorDisabled = Color.Yellow;
                    if (!item.ValueBeforeCorrection.HasValue)
                    {
                        item.ValueBeforeCorrection = item.Amount;
                    }
                    if (item.Divisor == 1 && txtSU.Text.Length > 0 && Utils.IsInteger(txtSU.Text))
                    {
                        // Converts the entered count through CalcAmount / AmountPerUnit. For
                        // example, 3 entered with CalcAmount 500 and AmountPerUnit 1 gives 1500.
                        // The correction is old minus new, the opposite sign to counter mode, so
                        // 1800 before gives 300. A zero AmountPerUnit throws, and the catch only
                        // logs it.
                        item.Amount = Convert.ToInt32(txtSU.Text) * item.CalcAmount / item.AmountPerUnit;
                        netamount = item.Amount;
                        item.CorrectionAmount = item.ValueBeforeCorrection - netamount;
                        // AmountToString takes the typed text and unit, so the grid shows what was
                        // entered rather than a formatted Amount.
                        item.AmountToString = txtSU.Text + " " + item.OrderUnit;
                        pnlCorrection.Visible = false;
                    }
                    else if (item.Divisor != 1 && txtSU.Text.Length > 0 && Utils.IsInteger(txtSU.Text) && txtOU.Text.Length > 0 && Utils.IsInteger(txtOU.Text))
                    {
                        // Converts the txtOU count as above and adds txtSU times Divisor. For
                        // example, 2 and 7 with CalcAmount 500, AmountPerUnit 1 and Divisor 50
                        // give 1000 + 350 = 1350.
                        netamount = Convert.ToDecimal(txtOU.Text) * item.CalcAmount / item.AmountPerUnit + Convert.ToDecimal(txtSU.Text) * item.Divisor;
                        item.Amount = netamount;
                        item.CorrectionAmount = item.ValueBeforeCorrection - netamount;
                        item.AmountToString = txtOU.Text + " " + item.OrderUnit + " " + txtSU.Text + " " + item.DivisorDescription;
                        pnlCorrection.Visible = false;
                    }
                    else
                    {
                        // Marks each empty or invalid box red, and TextChanged resets it to white
                        // as soon as the user types. With a divisor of 1 the hidden txtOU is
                        // normally empty, so it gets marked too.
                        if (!(txtSU.Text.Length > 0 && Utils.IsInteger(txtSU.Text)))
                        {
                            txtSU.BackColor = Color.LightCoral;
                        }
                        if (!(txtOU.Text.Length > 0 && Utils.IsInteger(txtOU.Text)))
                        {
                            txtOU.BackColor = Color.LightCoral;
                        }
                        MessageBox.Show("Lagerstandkorrektur konnte nicht durchgeführt werden.\nBitte überprüfen Sie die Eingabe");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmStock btnOK_Click", true);
            }
        }
        /// <summary>
        /// Outside day-close mode, and while negative stock blocks the day close, the button only
        /// disposes the form. Otherwise it advances the day close through DoCorrections.
        /// </summary>
        private void btnStock_Click(object sender, EventArgs e)
        {
            try
            {
                if (!CheckStockForDayClose)
                {
                    Dispose();
                    return;
                }
                if (GlobalVars.CurrentDayCloseStatus == GlobalVars.DayCloseStatus.StockMustBeCorrected)
                {
                    Dispose();
                    return;
                }
                DoCorrections();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmStock btnStock_Click", true);
            }
        }
        /// <summary>
        /// Clicking a box redirects keypad input to it without resetting bFirstNumberClick.
        /// </summary>
        private void txtOU_Click(object sender, EventArgs e)
        {
            DisplayNumberControl("txtOU");
        }
        private void txtSU_Click(object sender, EventArgs e)
        {
            DisplayNumberControl("txtSU");
        }
        /// <summary>
        /// Copies every checked item into the shared tmpProductOrder table as a transfer line from
        /// the default stock place to the item's own place, then opens the order form with category
        /// 100. Rows are added to whatever the table already holds; this method does not clear it.
        /// </summary>
        private void btnDoWithMarked_Click(object sender, EventArgs e)
        {
            try
            {
                if (GlobalVars.Setting.DefaultStockPlace > 0)
                {
                    int ipos = 0;
                    foreach (var item in m_currentStock.Where(q => q.IsChecked == true).ToList())
                    {
                        ipos++;
                        DataRow r = GlobalVars.DataBase.OrderData.Tables["tmpProductOrder"].NewRow();
                        r["ID_Product"] = item.ProductId;
                        r["ProductDesc"] = item.ProductDescription;
                        // Non-negative stock orders one AmountPerUnit. Negative stock orders
                        // enough to cover the shortfall, rounded up: OrderAmount -2.5 with
                        // AmountPerUnit 6 gives 15, and -0.3 gives ceiling(1.8) = 2.
                        if (item.Amount >= 0)
                        {
                            r[C_Amount] = item.AmountPerUnit;
                        }
                        else
                        {
                            r[C_Amount] = Math.Ceiling(Math.Abs(item.OrderAmount) * item.AmountPerUnit);
                        }
                        r["price"] = 0;
                        r["ID_Unit"] = item.OrderUnit;
                        // Line numbers start at 1 and follow the order of the checked items.
                        r["OrderDetailNumber"] = ipos;
                        r["ID_StockPlace"] = item.StockPlaceId;
                        r["ID_FromStockPlace"] = GlobalVars.Setting.DefaultStockPlace;
                        GlobalVars.DataBase.OrderData.Tables["tmpProductOrder"].Rows.Add(r);
                    }
                    OpenOrder(100);
                }
                else
                {
                    MessageBox.Show("Es ist kein Standardlager hinterlegt!");
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmStock btnDoWithMarked_Click", true);
            }
        }
        /// <summary>
        /// Shows the order form modally. After it closes, it reloads the stock, rebinds ugStock and
        /// applies the layout again, so the grid matches the database after the order.
        /// </summary>
        private void OpenOrder(int OrderCategory)
        {
            fOrder = new frmOrder();
            fOrder.OrderCategory = OrderCategory;
            fOrder.ShowDialog();
            m_currentStock = GlobalVars.DataBase.CurrentStock(CheckStockForDayClose);
            ugStock.DataSource = m_currentStock;
            SetGridLayout(ugStock);
        }
        /// <summary>
        /// Builds lines like btnDoWithMarked_Click but with category 10, the stock place
        /// description and no source stock place. Without a default stock place nothing happens and
        /// no message appears. There is no try block, so a failure leaves the click handler
        /// unlogged.
        /// </summary>
        private void btnOrder_Click(object sender, EventArgs e)
        {
            if (GlobalVars.Setting.DefaultStockPlace > 0)
            {
                int ipos = 0;
                foreach (var item in m_currentStock.Where(q => q.IsChecked == true).ToList())
                {
                    ipos++;
                    DataRow r = GlobalVars.DataBase.OrderData.Tables["tmpProductOrder"].NewRow();
                    r["ID_Product"] = item.ProductId;
                    r["ProductDesc"] = item.ProductDescription;
                    if (item.Amount >= 0)
                    {
                        r[C_Amount] = item.AmountPerUnit;
                    }
                    else
                    {
                        r[C_Amount] = Math.Ceiling(Math.Abs(item.OrderAmount) * item.AmountPerUnit);
                    }
                    r["price"] = 0;
                    r["ID_Unit"] = item.OrderUnit;
                    r["OrderDetailNumber"] = ipos;
                    r["ID_StockPlace"] = item.StockPlaceId;
                    r["StockPlaceDesc"] = item.StockPlaceDescription;
                    GlobalVars.DataBase.OrderData.Tables["tmpProductOrder"].Rows.Add(r);
                }
                OpenOrder(10);
            }
        }
        #endregion

        #region Functions
        /// <summary>
        /// Typing clears the red error marking set by btnOK_Click.
        /// </summary>
        private void txtOU_TextChanged(object sender, EventArgs e)
        {
            txtOU.BackColor = Color.White;
        }
        private void txtSU_TextChanged(object sender, EventArgs e)
        {
            txtSU.BackColor = Color.White;
        }
        private void DoCorrections()
        {
            // Collects the items with a non-null, non-zero CorrectionAmount. If there are none,
            // the day close succeeds and the form hides at once.
            List<StockItem> corrections = m_currentStock.Where(q => q.CorrectionAmount != null && q.CorrectionAmount != 0).ToList();
            if (corrections.Count > 0)
            {
                // Confirmation takes two steps. The first click with status None or Started builds
                // the bookings and switches to Gegenbuchen, and the second click with Gegenbuchen
                // confirms. With corrections pending and any other status, nothing changes.
                if (GlobalVars.CurrentDayCloseStatus == GlobalVars.DayCloseStatus.None || GlobalVars.CurrentDayCloseStatus == GlobalVars.DayCloseStatus.Started)
                {
                    // Builds the correction object from the corrected items. Its booking list is
                    // bound to ugCorrection before GetCorrectionForProduct and
                    // SetBookingInformationTable run on it.
                    m_stockItemCorrection = new StockItemCorrection(corrections);
                    m_stockItemCorrection.SetCorrectionAmount();
                    m_stockItemCorrection.GetCorrectionFromOtherProduct();
                    ugCorrection.DataSource = m_stockItemCorrection.CartItemList;
                    SetGridLayout(ugCorrection);
                    ugCorrection.Visible = true;
                    ugStock.Visible = false;
                    btnStock.Text = "Korrekturen übernehmen";
                    lblHeader.Text = "folgende Korrekturen wurden vorgenommen";
                    ugCorrection.BringToFront();
                    m_stockItemCorrection.GetCorrectionForProduct();
                    m_stockItemCorrection.SetBookingInformationTable();
                    // Splits the bottom row into two halves of the grid width, cancel on the left
                    // and confirm on the right. For example, a grid 969 wide at left 4 gives
                    // cancel 484 wide, and confirm starts at 488 and is 481 wide.
                    btnCancelDayClose.Visible = true;
                    btnCancelDayClose.Left = ugCorrection.Left;
                    btnCancelDayClose.Width = ugCorrection.Width / 2;
                    btnStock.Text = "Buchungen überpüft und bestätigen";
                    btnStock.Left = btnCancelDayClose.Width + btnCancelDayClose.Left;
                    btnStock.Width = ugCorrection.Width - btnStock.Left;
                    btnStock.BackColor = Color.DarkOrange;
                    // Correction buttons stay hidden while bookings are under review, so stock
                    // values cannot be edited between building and confirming them.
                    // btnCancelDayClose_Click shows them again.
                    if (ugStock.DisplayLayout.Bands[0].Columns.Exists("btnCorr"))
                    {
                        ugStock.DisplayLayout.Bands[0].Columns["btnCorr"].Hidden = true;
                    }
                    GlobalVars.CurrentDayCloseStatus = GlobalVars.DayCloseStatus.Gegenbuchen;
                    return;
                }
                else if (GlobalVars.CurrentDayCloseStatus == GlobalVars.DayCloseStatus.Gegenbuchen)
                {

                    // Marks the day close as done and hides the form instead of disposing it, as
                    // the other exits in btnStock_Click do.
                    GlobalVars.CurrentDayCloseStatus = GlobalVars.DayCloseStatus.Succeed;
                    Hide();
                }
            }
            else
            {
                GlobalVars.CurrentDayCloseStatus = GlobalVars.DayCloseStatus.Succeed;
                Hide();
            }
        }
        /// <summary>
        /// Asks the database for the amount one counter unit stands for at this product and stock
        /// place, using the shared connection as it is. A null result converts to 0. Any failure,
        /// including a DBNull result, is logged and returns 0.
        /// </summary>
        private decimal GetAmountForCounter(int ID_Product, int ID_StockPlace)
        {
            try
            {
                System.Data.SqlClient.SqlCommand oCmd = new System.Data.SqlClient.SqlCommand(GlobalVars.SQLCommand.AmountForCounter(ID_Product, ID_StockPlace), GlobalVars.DataBase.WBVSQLConnection);
                return Convert.ToDecimal(oCmd.ExecuteScalar());
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmStock GetAmountForCounter [" + ID_Product.ToString() + "," + ID_StockPlace.ToString() + "]", true);
                return 0;
            }
        }
        /// <summary>
        /// Prints the stock rows currently visible in ugStock. It loads the full stock table, sets
        /// IsViewed = 1 on rows matching a visible product and stock place pair, deletes the rest
        /// and passes the remainder to Printing.
        /// </summary>
        private void btnPrint_Click(object sender, EventArgs e)
        {
            try
            {
                Printing oPrint = new Printing();
                var filterRows = ugStock.Rows.GetFilteredInNonGroupByRows();
                var filteredStock = GlobalVars.DataBase.CurrentStockTable(false);
                DataColumn viewedColumn = new DataColumn("IsViewed", typeof(int));
                viewedColumn.DefaultValue = 0;
                filteredStock.Columns.Add(viewedColumn);
                foreach (var row in filterRows)
                {
                    // Each visible grid row selects its table rows by product and stock place id.
                    // Both ids are integers, so the filter string needs no quoting.
                    var arr = filteredStock.Select("ID_Product=" + row.Cells["ProductId"].Value.ToString() + " AND ID_StockPlace=" + row.Cells["StockPlaceId"].Value.ToString());
                    foreach (var filteredRow in arr)
                    {
                        filteredRow["IsViewed"] = 1;
                    }
                }
                filteredStock.AcceptChanges();
                foreach (var filteredRow in filteredStock.Select("IsViewed=0"))
                {
                    filteredRow.Delete();
                }
                // The second AcceptChanges removes the rows marked by Delete, leaving only viewed
                // rows in the table handed to Printing.
                filteredStock.AcceptChanges();
                oPrint.DetailData = filteredStock;
                oPrint.PrintStock(GlobalVars.Setting.PrinterName);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmStock.btnPrint_Click", true);
            }
        }
        /// <summary>
        /// Leaves the booking review: clears the built bookings, shows the stock grid again and
        /// resets the day close to Started. The corrected values stay on the items in
        /// m_currentStock, so the next confirm builds the bookings from them again.
        /// </summary>
        private void btnCancelDayClose_Click(object sender, EventArgs e)
        {
            try
            {
                ugStock.DataSource = m_currentStock;
                if (m_stockItemCorrection != null)
                {
                    m_stockItemCorrection.CartItemList.Clear();
                }
                ugCorrection.Visible = false;
                ugStock.Visible = true;
                btnCancelDayClose.Visible = false;
                btnStock.BackColor = Color.Green;
                GlobalVars.CurrentDayCloseStatus = GlobalVars.DayCloseStatus.Started;
                btnStock.Text = "Lagerstand wurde überprüft und ich betsätige diesen!";
                btnStock.Left = ugStock.Left;
                btnStock.Width = ugStock.Width;
                if (ugStock.DisplayLayout.Bands[0].Columns.Exists("btnCorr"))
                {
                    ugStock.DisplayLayout.Bands[0].Columns["btnCorr"].Hidden = false;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmStock.btnCancelDayClose_Click", true);
            }
        }
        private void ugStock_ClickCell(object sender, ClickCellEventArgs e)
        {
            // Makes the clicked row active so the grid's active row appearance highlights it.
            ugStock.ActiveRow = e.Cell.Row;
        }
        /// <summary>
        /// creates buttons for filtering cstocktable by stockPLace-name
        /// title of button is structured as follows: [locationnumber]/[stockplacename]
        /// e.g. 1/Bar
        /// </summary>
        private void CreateStockPlaceButtons()
        {
            int pos = 0;
            DataTable table = GlobalVars.DataBase.EmptyButtons();
            string stockplacename;
            string[] parts;
            foreach (var item in m_currentStock)
            {
                stockplacename = item.StockPlaceDescription;
                // Descriptions with more than one slash get no button. A name without a slash is
                // shown in full, and one like 1/Bar is shown as Bar.
                parts = stockplacename.Split('/');
                // Tag holds the full description and prevents duplicate buttons. Single quotes are
                // doubled so the Select filter stays valid, e.g. O'Bar becomes O''Bar.
                if (parts.Length <= 2 && table.Select("Tag='" + stockplacename.Replace("'", "''") + "'").Length == 0)
                {
                    DataRow row = table.NewRow();
                    row["ID"] = pos;
                    row["Description"] = parts.Length == 1 ? stockplacename : parts[1];
                    row["Tag"] = stockplacename;
                    row["Position"] = pos;
                    row["ImagePath"] = "";
                    row["BackColor"] = GlobalVars.ControlSetting.StockColor;
                    row["LeaveColor"] = GlobalVars.ControlSetting.StockColor;
                    row["Columns"] = 1;
                    row["Rows"] = 1;
                    table.Rows.Add(row);
                    pos++;
                }
            }
            // One column per button puts all stock place buttons side by side in the control's
            // single row.
            ucFilterStockPlace.Columns = (short)pos;
            ucFilterStockPlace.CreateButtons(table);
        }
        private void ucFilterStockPlace_Clicked(object sender, ClickedEventArgs e)
        {
            try
            {
                // Replaces any stock place filter with a Contains condition on the clicked tag. An
                // empty tag leaves the filter cleared, so all rows show. Contains is a substring
                // test, so a tag also matches any longer description that includes it.
                UltraGridColumn c = ugStock.DisplayLayout.Bands[0].Columns["StockPlaceDescription"];
                ColumnFilter cf = c.Band.ColumnFilters[c];
                cf.ClearFilterConditions();
                if (e.CurrentTag.Length > 0)
                {
                    cf.FilterConditions.Add(FilterComparisionOperator.Contains, e.CurrentTag);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmStock.ucFilterStockPlace_Clicked", true);
            }
        }
        #endregion
    }
}
