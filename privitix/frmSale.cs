/*
 * Shows a sales statistic for a date range, grouped by the fields the user switches on in a strip
 * of touch buttons. Load lays out the form, builds the field table dtFields, sets the dates and
 * runs the first query. Each change of either date and each button click calls GetStatistics. That
 * method builds the query from the two pickers and dtFields and rebinds the grid. dtFields is
 * shared state: SelectField edits it, the button strip draws from it and the query builder reads
 * it. The grid's InitializeLayout formats the pcs and spprice columns and adds a total, and
 * printing copies only the rows left visible by the grid filter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using touchme;
using privitix.classes;

namespace privitix
{
    public class frmSale : Form
    {
        private DateTime startDate = DateTime.MinValue;
        private DateTime endDate = DateTime.MaxValue;
        /// <summary>
        /// Earliest start date allowed: today at midnight minus MaxInvoiceDay days. With
        /// MaxInvoiceDay 30 the limit is 30 days before today. It is computed once per form
        /// instance, when the form is constructed.
        /// </summary>
        private DateTime minStartDate = DateTime.Today.AddDays(-GlobalVars.Setting.MaxInvoiceDay);
        /// <summary>
        /// Result of the latest query. GetStatistics replaces it each time and binds it to the
        /// grid.
        /// </summary>
        private DataTable dtStatResult;
        /// <summary>
        /// EmptyButtons() must already supply the BackColor, LeaveColor, ID, Description and Tag
        /// columns, because InitFields writes them. InitFields adds only selected and
        /// DataBaseField.
        /// </summary>
        private DataTable dtFields = GlobalVars.DataBase.EmptyButtons();

        public frmSale()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The steps run in this order so that dtFields exists before any query. Assigning the
        /// picker values raises ValueChanged, so the query may run more than once during load. Any
        /// exception, for example a scalar that cannot convert to a date, skips the rest of the
        /// setup.
        /// </summary>
        private void frmSale_Load(object sender, EventArgs e)
        {
            try
            {
                this.SetupLayout();
                this.InitFields();
                this.startDate = Convert.ToDateTime(GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.StatMinStartDate, DataBase.DatabaseType.LocaleDatabase));
                if (this.startDate < this.minStartDate)
                {
                    this.startDate = this.minStartDate;
                }

                this.dtStartDate.Value = this.startDate;
                // The default end is tomorrow at midnight, so all of today's sales fall inside the
                // range.
                this.dtEndDate.Value = DateTime.Today.AddDays(1);
                this.GetStatistics();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmSale.frmSale_Load", true);
            }
        }

        #region Methods
        /// <summary>
        /// Adds one row per groupable field. ID is what the button click returns, Description is
        /// the button label and DataBaseField is the SQL expression handed to the query. selected
        /// is 1 or 0, and Tag holds the same value as a string ("1"/"0"), which the click handler
        /// reads to toggle. Selected rows use SaleColor and the rest use CancelColor. Row order is
        /// button order, and only Kategorie (ID 1) starts selected.
        /// </summary>
        private void InitFields()
        {
            try
            {
                // Adding these columns a second time would throw a duplicate-name exception, so
                // this method must run only once per form.
                DataColumn dc = new DataColumn("selected");
                dc.DataType = System.Type.GetType("System.Int32");
                this.dtFields.Columns.Add(dc);
                dc = new DataColumn("DataBaseField");
                dc.DataType = System.Type.GetType("System.String");
                this.dtFields.Columns.Add(dc);

                DataRow dr = this.dtFields.NewRow();
                dr["BackColor"] = GlobalVars.ControlSetting.CancelColor;
                dr["LeaveColor"] = GlobalVars.ControlSetting.CancelColor;
                dr["ID"] = 9;
                dr["Description"] = "Materialgruppe";
                dr["DataBaseField"] = "tBuffetCategory.AggregationDesc";
                dr["selected"] = 0;
                dr["Tag"] = "9";
                this.dtFields.Rows.Add(dr);

                dr = this.dtFields.NewRow();
                dr["BackColor"] = GlobalVars.ControlSetting.SaleColor;
                dr["LeaveColor"] = GlobalVars.ControlSetting.SaleColor;
                dr["ID"] = 1;
                dr["Description"] = "Kategorie";
                dr["DataBaseField"] = "tBuffetCategory.BuffetCategoryDesc";
                dr["selected"] = 1;
                dr["Tag"] = "1";
                this.dtFields.Rows.Add(dr);

                dr = this.dtFields.NewRow();
                dr["BackColor"] = GlobalVars.ControlSetting.CancelColor;
                dr["LeaveColor"] = GlobalVars.ControlSetting.CancelColor;
                dr["ID"] = 2;
                dr["Description"] = "Artikel";
                // In SQL Server ' '+NULL yields NULL, which ISNULL turns into ''. An article with
                // no entered text therefore shows only its description, and one with text gets it
                // appended after a space.
                dr["DataBaseField"] = "tBuffetMenue.MenueDesc + ISNULL(' '+tBuffetMenueSold.TextEntered,'')";
                dr["selected"] = 0;
                dr["Tag"] = "0";
                this.dtFields.Rows.Add(dr);

                dr = this.dtFields.NewRow();
                dr["BackColor"] = GlobalVars.ControlSetting.CancelColor;
                dr["LeaveColor"] = GlobalVars.ControlSetting.CancelColor;
                dr["ID"] = 3;
                dr["Description"] = "Bediener";
                dr["DataBaseField"] = "tInvoiceContact.cUser";
                dr["selected"] = 0;
                dr["Tag"] = "0";
                this.dtFields.Rows.Add(dr);

                dr = this.dtFields.NewRow();
                dr["BackColor"] = GlobalVars.ControlSetting.CancelColor;
                dr["LeaveColor"] = GlobalVars.ControlSetting.CancelColor;
                dr["ID"] = 4;
                dr["Description"] = "Raum";
                dr["DataBaseField"] = "tAreas.AreaDesc";
                dr["selected"] = 0;
                dr["Tag"] = "0";
                this.dtFields.Rows.Add(dr);

                dr = this.dtFields.NewRow();
                dr["BackColor"] = GlobalVars.ControlSetting.CancelColor;
                dr["LeaveColor"] = GlobalVars.ControlSetting.CancelColor;
                dr["ID"] = 5;
                dr["Description"] = "Kunde/Tisch";
                // Falls back in order: contact code, then table description, then table ID.
                dr["DataBaseField"] = "ISNULL(tContactEmployeeGroup.ContactCode,ISNULL(tTables.TableDesc,tInvoiceContact.ID_Table))";
                dr["selected"] = 0;
                dr["Tag"] = "0";
                this.dtFields.Rows.Add(dr);

                dr = this.dtFields.NewRow();
                dr["BackColor"] = GlobalVars.ControlSetting.CancelColor;
                dr["LeaveColor"] = GlobalVars.ControlSetting.CancelColor;
                dr["ID"] = 6;
                dr["Description"] = "Tag";
                dr["DataBaseField"] = "CONVERT(Date,tInvoiceContact.InvoiceDate)";
                dr["selected"] = 0;
                dr["Tag"] = "0";
                this.dtFields.Rows.Add(dr);

                dr = this.dtFields.NewRow();
                dr["BackColor"] = GlobalVars.ControlSetting.CancelColor;
                dr["LeaveColor"] = GlobalVars.ControlSetting.CancelColor;
                dr["ID"] = 7;
                dr["Description"] = "Stunde";
                dr["DataBaseField"] = "DATEPART(hour, tInvoiceContact.InvoiceDate)";
                dr["selected"] = 0;
                dr["Tag"] = "0";
                this.dtFields.Rows.Add(dr);

                dr = this.dtFields.NewRow();
                dr["BackColor"] = GlobalVars.ControlSetting.CancelColor;
                dr["LeaveColor"] = GlobalVars.ControlSetting.CancelColor;
                dr["ID"] = 8;
                dr["Description"] = "Intern";
                // Returns a raw integer. GetStatistics looks for a result column named Intern and
                // replaces the integers with SoldCategory names.
                dr["DataBaseField"] = "tBuffetMenueSold.ID_SoldCategory";
                dr["selected"] = 0;
                dr["Tag"] = "0";
                this.dtFields.Rows.Add(dr);

                dr = this.dtFields.NewRow();
                dr["BackColor"] = GlobalVars.ControlSetting.CancelColor;
                dr["LeaveColor"] = GlobalVars.ControlSetting.CancelColor;
                // ID 101 cannot be selected together with IDs 1, 2, 8 or 9; SelectField enforces
                // this.
                dr["ID"] = 101;
                dr["Description"] = "Zahlungsart";
                dr["DataBaseField"] = "tContactPaymentCategory.PaymentCategoryDesc";
                dr["selected"] = 0;
                dr["Tag"] = "0";
                this.dtFields.Rows.Add(dr);



                // One row with one column per field puts every button in a single strip; with
                // these ten rows the strip has ten columns.
                this.uctmFields.Columns = (short)this.dtFields.Rows.Count;
                this.uctmFields.Rows = (short)1;
                this.uctmFields.CreateButtons(this.dtFields);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmSale.InitFields", true);
            }
        }

        /// <summary>
        /// Setting dtStartDate.Value below raises ValueChanged, which calls this method again. The
        /// nested call sees a valid date and queries, then the outer call queries once more.
        /// </summary>
        private void GetStatistics()
        {
            try
            {
                if (this.dtStartDate.Value < this.minStartDate)
                {
                    this.dtStartDate.Value = this.minStartDate;
                }

                // The query text comes from both picker values and the selected rows of dtFields,
                // so the grid's columns change with the selection.
                this.dtStatResult = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.ProductStatistic(this.dtStartDate.Value, this.dtEndDate.Value, 0, this.dtFields), DataBase.DatabaseType.LocaleDatabase);
                // Swaps the integer Intern column for a string column in the same position. The
                // original is renamed to ID_Intern, a new Intern column is inserted at its
                // ordinal, filled with the SoldCategory enum name, and the original is dropped.
                if (dtStatResult.Columns.Contains("Intern"))
                {
                    dtStatResult.Columns["Intern"].ColumnName = "ID_Intern";
                    DataColumn dc = new DataColumn("Intern", System.Type.GetType("System.String"));
                    dtStatResult.Columns.Add(dc);
                    // SetOrdinal moves the new column to ID_Intern's index and shifts ID_Intern
                    // one place right.
                    dtStatResult.Columns["Intern"].SetOrdinal(dtStatResult.Columns["ID_Intern"].Ordinal);

                    foreach (DataRow dr in dtStatResult.Rows)
                    {
                        // An integer with no named enum member turns into its digits as text, for
                        // example "7". A DBNull value throws InvalidCastException; the catch logs
                        // it and the grid keeps its previous data.
                        dr["Intern"] = ((Billing.SoldCategory)(Convert.ToInt32(dr["ID_Intern"]))).ToString();
                    }
                    dtStatResult.Columns.Remove("ID_Intern");
                }
                // Binding a new table raises the grid's InitializeLayout, which formats the new
                // columns.
                this.ugtStatistic.DataSource = this.dtStatResult;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmSale.GetStatistics", true);
            }
        }

        /// <summary>
        /// Sets the row for Id to Selected and recolors it, then enforces exclusivity. Selecting
        /// 101 clears IDs 1, 2, 8 and 9, and selecting any of those clears 101. Example: with
        /// Kategorie on, tapping Zahlungsart turns 101 on and Kategorie off, so the query groups by
        /// payment type only. Deselecting never changes other rows, and an unknown Id changes
        /// nothing but still redraws and re-queries.
        /// </summary>
        private void SelectField(int Id, int Selected = 1)
        {
            try
            {
                DataRow[] drFind = this.dtFields.Select("ID=" + Id.ToString());
                if (drFind.Length > 0)
                {
                    drFind[0]["selected"] = Selected;
                    if (Selected == 1)
                    {
                        drFind[0]["BackColor"] = GlobalVars.ControlSetting.SaleColor;
                        drFind[0]["LeaveColor"] = GlobalVars.ControlSetting.SaleColor;
                        drFind[0]["Tag"] = "1";
                    }
                    else
                    {
                        drFind[0]["BackColor"] = GlobalVars.ControlSetting.CancelColor;
                        drFind[0]["LeaveColor"] = GlobalVars.ControlSetting.CancelColor;
                        drFind[0]["Tag"] = "0";
                    }
                }

                if (Id == 101 && Selected == 1)
                {
                    drFind = dtFields.Select("ID In (1,2,8,9)");
                    foreach (DataRow dr in drFind)
                    {
                        dr["BackColor"] = GlobalVars.ControlSetting.CancelColor;
                        dr["LeaveColor"] = GlobalVars.ControlSetting.CancelColor;
                        dr["Tag"] = "0";
                        dr["selected"] = 0;
                    }
                }

                if (Id == 1 || Id == 2 || Id == 8 || Id == 9)
                {
                    if (Selected == 1)
                    {
                        drFind = dtFields.Select("ID In (101)");
                        foreach (DataRow dr in drFind)
                        {
                            dr["BackColor"] = GlobalVars.ControlSetting.CancelColor;
                            dr["LeaveColor"] = GlobalVars.ControlSetting.CancelColor;
                            dr["Tag"] = "0";
                            dr["selected"] = 0;
                        }
                    }
                }
                this.dtFields.AcceptChanges();
                // The buttons are rebuilt from the table so the new colors and tags show, then the
                // statistic is refreshed for the new grouping.
                this.uctmFields.CreateButtons(this.dtFields);
                this.GetStatistics();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".SelectField", true);
            }
        }

        /// <summary>
        /// Places the form on the screen at GlobalVars.MonitorIndex and sizes it to the main form
        /// plus 25 pixels. An index outside Screen.AllScreens throws; the catch then skips all
        /// later styling.
        /// </summary>
        private void SetupLayout()
        {
            try
            {
                this.BackColor = GlobalVars.Setting.BackColor;
                this.dtStartDate.Format = DateTimePickerFormat.Custom;
                this.dtStartDate.CustomFormat = "dd.MM.yyyy HH:mm";
                this.dtEndDate.Format = DateTimePickerFormat.Custom;
                this.dtEndDate.CustomFormat = "dd.MM.yyyy HH:mm";
                Screen[] sc;
                sc = Screen.AllScreens;
                this.Location = sc[GlobalVars.MonitorIndex].Bounds.Location;
                this.Left = sc[GlobalVars.MonitorIndex].Bounds.Left;
                this.Top = sc[GlobalVars.MonitorIndex].Bounds.Top;
                this.Width = GlobalVars.MainFormWidth;
                this.Height = GlobalVars.MainFormHeight + 25; // title bar
                this.pnlAllControls.Left = 0;
                this.pnlAllControls.Width = this.Width;
                // Below MinFormWidth the grid and button strip keep the minimum width and the
                // panel scrolls; otherwise both fill the panel.
                if (this.pnlAllControls.Width < GlobalVars.MinFormWidth)
                {
                    this.ugtStatistic.Width = GlobalVars.MinFormWidth;
                    this.uctmFields.Width = GlobalVars.MinFormWidth;
                    this.pnlAllControls.AutoScroll = true;
                }
                else
                {
                    this.ugtStatistic.Width = this.pnlAllControls.Width;
                    this.uctmFields.Width = this.pnlAllControls.Width;
                    this.pnlAllControls.AutoScroll = false;
                }

                // Walks only the form's direct children. The grid and strip inside pnlAllControls
                // are skipped, and the footer buttons are styled by the next loop.
                foreach (Control ctl in this.Controls)
                {
                    if (ctl is Button)
                    {
                        var bt = (Button)ctl;
                        bt.ForeColor = GlobalVars.Setting.ButtonForeColor;
                        bt.BackColor = GlobalVars.Setting.ButtonBackColor;
                        bt.Font = GlobalVars.Setting.ButtonFont;
                        bt.FlatStyle = FlatStyle.Flat;
                        bt.BackgroundImageLayout = ImageLayout.Center;
                    }
                    else if (ctl is Label && ((Label)ctl).Name != "lblHeader" || ctl is TextBox || ctl is ComboBox || ctl is DateTimePicker)
                    {
                        ctl.ForeColor = GlobalVars.Setting.DefaultForeColor;
                        ctl.Font = new Font(GlobalVars.Setting.DefaultFormFont.FontFamily, GlobalVars.Setting.DefaultFormFont.Size * 2F);
                        ctl.BackColor = GlobalVars.Setting.BackColor;
                    }
                    else
                    {
                        ctl.BackColor = GlobalVars.Setting.BackColor;
                        ctl.ForeColor = GlobalVars.Setting.DefaultForeColor;
                    }
                }

                foreach (Control ctl in this.pnlFooter.Controls)
                {
                    if (ctl is Button)
                    {
                        var bt = (Button)ctl;
                        bt.ForeColor = GlobalVars.Setting.ButtonForeColor;
                        bt.BackColor = GlobalVars.Setting.ButtonBackColor;
                        bt.Font = GlobalVars.Setting.ButtonFont;
                        bt.FlatStyle = FlatStyle.Flat;
                        // Zoom scales the footer icons to the button. The texts are cleared below
                        // so that only the images show.
                        bt.BackgroundImageLayout = ImageLayout.Zoom;
                    }
                }

                this.btnClose.BackgroundImage = Privitix.Languages.Resources.imgClose;
                this.btnPrint.BackgroundImage = Privitix.Languages.Resources.imgPrint;
                this.btnClose.Text = string.Empty;
                this.btnPrint.Text = string.Empty;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".SetupLayout", true);
            }
        }
        #endregion

        #region Events

        #region Form
        private void btnClose_Click(object sender, EventArgs e)
        {
            // Disposing closes the form and releases its controls; this instance cannot be shown
            // again.
            this.Dispose();
        }

        /// <summary>
        /// Rebuilds a plain table with band 0's column keys and types and copies each row that is
        /// not filtered out. The printout therefore matches the filter in the grid, and the start
        /// and end dates are added as the StatStart and StatEnd strings.
        /// </summary>
        private void btnPrint_Click(object sender, EventArgs e)
        {
            try
            {
                privitix.classes.Log.LogInfo("btnPrint_Click", this.Name);

                Printing prt = new Printing();
                // check grid for row filters and convert filtered rows to table
                DataTable dt = new DataTable();
                foreach (UltraGridColumn col in this.ugtStatistic.DisplayLayout.Bands[0].Columns)
                {
                    dt.Columns.Add(col.Key, col.DataType);
                }
                foreach (UltraGridRow row in this.ugtStatistic.Rows)
                {
                    if (!row.IsFilteredOut)
                    {
                        var values = new List<object>(row.Cells.Count);
                        foreach (UltraGridCell cell in row.Cells)
                        {
                            // Cells are taken in band column order, which matches the columns
                            // added above.
                            values.Add(cell.Value);
                        }
                        dt.Rows.Add(values.ToArray());
                    }
                }

                prt.DetailData = dt;
                prt.AddStringToKnow("StatStart", dtStartDate.Value.ToString("dd.MM.yyyy HH:mm"));
                prt.AddStringToKnow("StatEnd", dtEndDate.Value.ToString("dd.MM.yyyy HH:mm"));
                prt.PrintSale(privitix.classes.GlobalVars.Setting.PrinterName);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".btnPrint_Click", true);
            }
        }

        /// <summary>
        /// When the calendar drop-down closes on a date before minStartDate, a warning shows the
        /// limit date and the picker is reset. The reset raises ValueChanged again.
        /// </summary>
        private void dtStartDate_CloseUp(object sender, EventArgs e)
        {
            if (this.dtStartDate.Value < this.minStartDate)
            {
                MessageBox.Show("Startdatum darf nicht\nvor dem <DATE/> sein!".Replace("<DATE/>", this.minStartDate.ToString("dd.MM.yyyy")), "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.dtStartDate.Value = this.minStartDate;
            }

        }
        #endregion

        #region dtStartDate
        private void dtStartDate_ValueChanged(object sender, EventArgs e)
        {
            this.GetStatistics();
        }
        #endregion

        #region dtEndDate
        private void dtEndDate_ValueChanged(object sender, EventArgs e)
        {
            this.GetStatistics();
        }
        #endregion

        #region uctmFields

        private void uctmFields_Clicked(object sender, ClickedEventArgs e)
        {
            // Tag "1" means the field is on, so the click turns it off, and any other Tag turns it
            // on. Example: tapping Kategorie while its Tag is "1" calls SelectField(1, 0).
            this.SelectField(e.IDClicked, Convert.ToInt32(e.CurrentTag) == 1 ? 0 : 1);
        }
        #endregion

        #region ugtStatistic

        /// <summary>
        /// Runs each time a table is bound. The result must contain the pcs and spprice columns;
        /// otherwise the indexer throws and the rest of the layout is skipped by the catch.
        /// </summary>
        private void ugtStatistic_InitializeLayout(object sender, InitializeLayoutEventArgs e)
        {
            try
            {
                e.Layout.Appearance = GlobalVars.Setting.GridAppereance;
                e.Layout.Override.HeaderAppearance = GlobalVars.Setting.GridHeaderAppereance;
                e.Layout.Override.RowAppearance = GlobalVars.Setting.GridRowAppereance;
                e.Layout.Override.RowAlternateAppearance = GlobalVars.Setting.GridAlternateRowAppereance;
                e.Layout.AutoFitStyle = AutoFitStyle.None;
                e.Layout.BorderStyle = UIElementBorderStyle.None;
                // Summary values are shown 5 points larger than the grid font.
                e.Layout.Override.SummaryValueAppearance.FontData.SizeInPoints = GlobalVars.Setting.DefaultGridFont.SizeInPoints + 5;
                e.Layout.Override.DefaultRowHeight = GlobalVars.Setting.GridRowHeight;
                e.Layout.Override.RowSelectors = DefaultableBoolean.False;
                e.Layout.ViewStyle = ViewStyle.SingleBand;

                // Grid begins

                e.Layout.BorderStyle = UIElementBorderStyle.None;
                e.Layout.Override.DefaultRowHeight = GlobalVars.Setting.GridRowHeight;
                e.Layout.Override.RowSelectors = DefaultableBoolean.False;
                e.Layout.ViewStyle = ViewStyle.SingleBand;
                e.Layout.Override.AllowUpdate = DefaultableBoolean.False;
                e.Layout.Override.CellAppearance.TextHAlign = HAlign.Left;

                var gridBand = e.Layout.Bands[0];
                gridBand.Columns["pcs"].Header.Caption = "Stk.";
                gridBand.Columns["spprice"].Header.Caption = "Umsatz";
                gridBand.Columns["pcs"].CellAppearance.TextHAlign = HAlign.Right;
                gridBand.Columns["spprice"].CellAppearance.TextHAlign = HAlign.Right;
                // Separators follow the current culture: 1234 shows as 1,234, and 1234.5 shows as
                // 1,234.50 in an English culture.
                gridBand.Columns["pcs"].Format = "#,##0";
                gridBand.Columns["spprice"].Format = "#,##0.00";
                gridBand.Columns["pcs"].MinWidth = 50;
                gridBand.Columns["pcs"].MaxWidth = 100;
                gridBand.Columns["spprice"].MinWidth = 100;
                gridBand.Columns["spprice"].MaxWidth = 150;

                foreach (UltraGridColumn col in gridBand.Columns)
                {
                    // Each column is first sized to its visible content within the min/max limits
                    // set above; ResizeAllColumns then stretches the columns to the grid width.
                    col.PerformAutoResize(PerformAutoSizeType.VisibleRows, AutoResizeColumnWidthOptions.All);
                }

                e.Layout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;
                // Summary begins
                if (this.ugtStatistic.Rows.Band.Summaries.Count == 0)
                {
                    UltraGridColumn column = this.ugtStatistic.Rows.Band.Columns["spprice"];
                    SummarySettings sum = this.ugtStatistic.Rows.Band.Summaries.Add("Gesamt", SummaryType.Sum, column);
                    sum.Appearance = GlobalVars.Setting.GridSummaryAppereance;
                    sum.SummaryDisplayArea = SummaryDisplayAreas.BottomFixed;
                    this.ugtStatistic.DisplayLayout.Override.SummaryFooterCaptionVisible = DefaultableBoolean.False;
                    sum.DisplayFormat = "{0:#,##0.00}";
                    sum.ToolTipText = "Summe";
                }
                // Summary ends
                // Grid ends


            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".ugtStatistic_InitializeLayout", true);
            }
        }

        /// <summary>
        /// Toggles an equality filter on the clicked column. If that column has any filter
        /// condition, all of them are cleared; otherwise the grid is limited to rows whose value
        /// equals the clicked cell's text. Example: double-clicking a category shows only that
        /// category, and a second double-click anywhere in that column shows every row again.
        /// </summary>
        private void ugtStatistic_DoubleClickCell(object sender, DoubleClickCellEventArgs e)
        {
            try
            {
                if (this.ugtStatistic.DisplayLayout.Bands[0].ColumnFilters[e.Cell.Column.Key].FilterConditions.Count > 0)
                {
                    this.ugtStatistic.DisplayLayout.Bands[0].ColumnFilters[e.Cell.Column.Key].ClearFilterConditions();
                }
                else
                {
                    this.ugtStatistic.DisplayLayout.Bands[0].ColumnFilters[e.Cell.Column.Key].FilterConditions.Add(FilterComparisionOperator.Equals, e.Cell.Value.ToString());
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".ugtStatistic_DoubleClickCell", true);
            }
        }

        #endregion
        #endregion

        #region Designer

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. It connects the picker, button strip, grid and footer button events to
        /// the handlers above. pnlAllControls holds the button strip and grid, and pnlFooter holds
        /// the print and close buttons.
        /// </summary>
        private void InitializeComponent()
        {
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            this.dtEndDate = new System.Windows.Forms.DateTimePicker();
            this.dtStartDate = new System.Windows.Forms.DateTimePicker();
            this.uctmFields = new touchme.uctouchme();
            this.ugtStatistic = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.lblTo = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.lblFrom = new System.Windows.Forms.Label();
            this.pnlAllControls = new System.Windows.Forms.Panel();
            this.btnPrint = new System.Windows.Forms.Button();
            this.pnlFooter = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.ugtStatistic)).BeginInit();
            this.pnlAllControls.SuspendLayout();
            this.pnlFooter.SuspendLayout();
            this.SuspendLayout();
            // 
            // dtEndDate
            // 
            this.dtEndDate.CalendarFont = new System.Drawing.Font("Verdana", 20.25F);
            this.dtEndDate.Font = new System.Drawing.Font("Verdana", 20.25F);
            this.dtEndDate.Location = new System.Drawing.Point(504, 15);
            this.dtEndDate.Name = "dtEndDate";
            this.dtEndDate.Size = new System.Drawing.Size(292, 49);
            this.dtEndDate.TabIndex = 18;
            this.dtEndDate.ValueChanged += new System.EventHandler(this.dtEndDate_ValueChanged);
            // 
            // dtStartDate
            // 
            this.dtStartDate.CalendarFont = new System.Drawing.Font("Verdana", 20.25F);
            this.dtStartDate.Font = new System.Drawing.Font("Verdana", 20.25F);
            this.dtStartDate.Location = new System.Drawing.Point(112, 15);
            this.dtStartDate.Name = "dtStartDate";
            this.dtStartDate.Size = new System.Drawing.Size(292, 49);
            this.dtStartDate.TabIndex = 17;
            this.dtStartDate.CloseUp += new System.EventHandler(this.dtStartDate_CloseUp);
            this.dtStartDate.ValueChanged += new System.EventHandler(this.dtStartDate_ValueChanged);
            // 
            // uctmFields
            // 
            this.uctmFields.BackColor = System.Drawing.Color.Snow;
            this.uctmFields.BorderAfterClicked = false;
            this.uctmFields.ButtonFont = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold);
            this.uctmFields.ButtonForeColor = System.Drawing.Color.White;
            this.uctmFields.CloseButton = false;
            this.uctmFields.Columns = ((short)(1));
            this.uctmFields.ForeColorSub = System.Drawing.Color.White;
            this.uctmFields.Gap = -1;
            this.uctmFields.HeaderCaption = "";
            this.uctmFields.ImageFolder = "";
            this.uctmFields.Location = new System.Drawing.Point(3, 3);
            this.uctmFields.MaxFields = 40;
            this.uctmFields.MaxPosition = ((short)(0));
            this.uctmFields.MouseDownColor = System.Drawing.Color.Aqua;
            this.uctmFields.MouseEvents = true;
            this.uctmFields.MouseLeaveColor = System.Drawing.Color.Red;
            this.uctmFields.MouseUpColor = System.Drawing.Color.Pink;
            this.uctmFields.Name = "uctmFields";
            this.uctmFields.Page = ((short)(0));
            this.uctmFields.RelativeImageHeigt = ((short)(80));
            this.uctmFields.Rows = ((short)(7));
            this.uctmFields.Size = new System.Drawing.Size(1097, 72);
            this.uctmFields.TabIndex = 19;
            this.uctmFields.TouchCounter = false;
            this.uctmFields.Triangle = 0;
            this.uctmFields.Clicked += new touchme.uctouchme.ClickedEventHandler(this.uctmFields_Clicked);
            // 
            // ugtStatistic
            // 
            this.ugtStatistic.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left))));
            appearance1.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.ugtStatistic.DisplayLayout.Appearance = appearance1;
            this.ugtStatistic.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.No;
            this.ugtStatistic.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            this.ugtStatistic.DisplayLayout.Override.AllowRowFiltering = Infragistics.Win.DefaultableBoolean.True;
            this.ugtStatistic.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.False;
            this.ugtStatistic.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
            this.ugtStatistic.Font = new System.Drawing.Font("Arial Narrow", 14.25F);
            this.ugtStatistic.Location = new System.Drawing.Point(0, 83);
            this.ugtStatistic.Name = "ugtStatistic";
            this.ugtStatistic.Size = new System.Drawing.Size(1102, 181);
            this.ugtStatistic.TabIndex = 5;
            this.ugtStatistic.UpdateMode = Infragistics.Win.UltraWinGrid.UpdateMode.OnUpdate;
            this.ugtStatistic.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ugtStatistic_InitializeLayout);
            this.ugtStatistic.DoubleClickCell += new Infragistics.Win.UltraWinGrid.DoubleClickCellEventHandler(this.ugtStatistic_DoubleClickCell);
            // 
            // lblTo
            // 
            this.lblTo.AutoSize = true;
            this.lblTo.Font = new System.Drawing.Font("Verdana", 20.25F);
            this.lblTo.Location = new System.Drawing.Point(428, 15);
            this.lblTo.Name = "lblTo";
            this.lblTo.Size = new System.Drawing.Size(66, 41);
            this.lblTo.TabIndex = 21;
            this.lblTo.Text = "bis";
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnClose.Location = new System.Drawing.Point(0, 0);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 75);
            this.btnClose.TabIndex = 20;
            this.btnClose.Text = "&abbrechen";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // lblFrom
            // 
            this.lblFrom.AutoSize = true;
            this.lblFrom.Font = new System.Drawing.Font("Verdana", 20.25F);
            this.lblFrom.Location = new System.Drawing.Point(12, 15);
            this.lblFrom.Name = "lblFrom";
            this.lblFrom.Size = new System.Drawing.Size(81, 41);
            this.lblFrom.TabIndex = 22;
            this.lblFrom.Text = "von";
            // 
            // pnlAllControls
            // 
            this.pnlAllControls.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlAllControls.AutoScroll = true;
            this.pnlAllControls.BackColor = System.Drawing.Color.Red;
            this.pnlAllControls.Controls.Add(this.ugtStatistic);
            this.pnlAllControls.Controls.Add(this.uctmFields);
            this.pnlAllControls.Location = new System.Drawing.Point(0, 80);
            this.pnlAllControls.Name = "pnlAllControls";
            this.pnlAllControls.Size = new System.Drawing.Size(800, 320);
            this.pnlAllControls.TabIndex = 23;
            // 
            // btnPrint
            // 
            this.btnPrint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPrint.Location = new System.Drawing.Point(550, 0);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(250, 75);
            this.btnPrint.TabIndex = 24;
            this.btnPrint.Text = "&drucken";
            this.btnPrint.UseVisualStyleBackColor = true;
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            // 
            // pnlFooter
            // 
            this.pnlFooter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlFooter.Controls.Add(this.btnPrint);
            this.pnlFooter.Controls.Add(this.btnClose);
            this.pnlFooter.Location = new System.Drawing.Point(0, 419);
            this.pnlFooter.Name = "pnlFooter";
            this.pnlFooter.Size = new System.Drawing.Size(800, 75);
            this.pnlFooter.TabIndex = 25;
            // 
            // frmSale
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(800, 500);
            this.Controls.Add(this.pnlFooter);
            this.Controls.Add(this.lblFrom);
            this.Controls.Add(this.pnlAllControls);
            this.Controls.Add(this.dtEndDate);
            this.Controls.Add(this.lblTo);
            this.Controls.Add(this.dtStartDate);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmSale";
            this.Text = "frmSale";
            this.Load += new System.EventHandler(this.frmSale_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ugtStatistic)).EndInit();
            this.pnlAllControls.ResumeLayout(false);
            this.pnlFooter.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.DateTimePicker dtEndDate;
        private System.Windows.Forms.DateTimePicker dtStartDate;
        private touchme.uctouchme uctmFields;
        private Infragistics.Win.UltraWinGrid.UltraGrid ugtStatistic;
        private System.Windows.Forms.Label lblTo;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Label lblFrom;
        private System.Windows.Forms.Panel pnlAllControls;
        private System.Windows.Forms.Button btnPrint;
        private System.Windows.Forms.Panel pnlFooter;
        #endregion
    }
}
