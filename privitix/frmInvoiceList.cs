/*
 * Lets the user pick a contact, a payment category and a date range, loads the matching invoices
 * through GlobalVars.WebTransfer.InvoiceList into dsInvoiceList, and shows them with a selectable
 * checkbox column. Activating an invoice row filters that invoice's sold items and payments into
 * the two side grids. CreateInvoiceCollection turns the selected invoices into two bookings on
 * GlobalVars.Billing: first a reversal with negated pieces and payments, then a counter booking
 * with positive pieces whose payments in the filtered category move to the footer category.
 * dsInvoiceList is shared by every handler and is only set by CreateInvoiceList, so a list must be
 * loaded before the other buttons and grid events can work. Action must be set before the form
 * loads, because Load reads it to choose the mode and booking text.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using System.Runtime.InteropServices;
using privitix.classes;

using Infragistics.Win.UltraWinGrid;
using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;
using Infragistics.Win;

namespace privitix
{
    public partial class frmInvoiceList : Form
    {
        /// <summary>
        /// Layout, styling and data binding wait for the Load handler, so a caller can still set
        /// Action between construction and showing the form.
        /// </summary>
        public frmInvoiceList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Places the form on the monitor chosen by GlobalVars.MonitorIndex and sizes it from the
        /// main form's dimensions. It then applies the shared grid styling and calls SetupControls,
        /// which styles the controls and binds the combo boxes.
        /// </summary>
        private void SetupLayout()
        {
            Screen[] sc = Screen.AllScreens;

            Location = sc[GlobalVars.MonitorIndex].Bounds.Location;
            BackColor = GlobalVars.Setting.BackColor;

            Left = sc[GlobalVars.MonitorIndex].Bounds.Left;
            Top = sc[GlobalVars.MonitorIndex].Bounds.Top;
            Width = GlobalVars.MainFormWidth + 10;
            Height = GlobalVars.MainFormHeight + 20;

            // Styling is applied before any grid has a data source; the per-column settings come
            // later from SetGridLayout and the InitializeLayout handlers once data is bound.
            InitGridLayout(ugSold.DisplayLayout);
            InitGridLayout(ugPayments.DisplayLayout);
            InitGridLayout(ugInvoiceList.DisplayLayout);

            SetupControls();
        }




        /// <summary>
        /// Uses two passes because Controls lists only direct children: the first pass covers the
        /// form's own controls, the second the buttons, label and combo box inside pnlFooter, which
        /// the first pass would not reach. The method then loads the contact and payment category
        /// lists and sets the default date range.
        /// </summary>
        private void SetupControls()
        {
            try
            {
                foreach (Control ctl in this.Controls)
                {
                    if (ctl is Button)
                    {
                        Button btn = (Button)ctl;
                        btn.ForeColor = GlobalVars.Setting.ButtonForeColor;
                        btn.BackColor = GlobalVars.Setting.ButtonBackColor;
                        btn.Font = GlobalVars.Setting.ButtonFont;
                        btn.FlatStyle = FlatStyle.Flat;
                    }
                    else if ((ctl is Label && ctl.Name != "lblHeader") || ctl is TextBox)
                    {
                        ctl.ForeColor = GlobalVars.Setting.DefaultForeColor;
                        // The configured form font is applied only when Utils.FontExists accepts
                        // its name; otherwise the control keeps its designer font.
                        if (Utils.FontExists(GlobalVars.Setting.DefaultFormFont.Name))
                            ctl.Font = GlobalVars.Setting.DefaultFormFont;

                        ctl.BackColor = GlobalVars.Setting.BackColor;
                    }
                    else
                    {
                        // Controls that are neither buttons, labels nor text boxes (combo boxes,
                        // date pickers, grids, the footer panel) get only the colors, not the
                        // font.
                        ctl.BackColor = GlobalVars.Setting.BackColor;
                        ctl.ForeColor = GlobalVars.Setting.DefaultForeColor;
                    }
                }
                foreach (Control ctl in pnlFooter.Controls)
                {
                    if (ctl is Button)
                    {
                        Button btn = (Button)ctl;
                        btn.ForeColor = GlobalVars.Setting.ButtonForeColor;
                        btn.BackColor = GlobalVars.Setting.ButtonBackColor;
                        btn.Font = GlobalVars.Setting.ButtonFont;
                        btn.FlatStyle = FlatStyle.Flat;

                        // Centering the background image matters for btnCancel, which receives an
                        // image and loses its text further down.
                        btn.BackgroundImageLayout = ImageLayout.Center;
                    }
                    else if (ctl is Label || ctl is TextBox || ctl is DateTimePicker)
                    {
                        ctl.ForeColor = GlobalVars.Setting.DefaultForeColor;
                        if (Utils.FontExists(GlobalVars.Setting.DefaultFormFont.Name))
                            ctl.Font = GlobalVars.Setting.DefaultFormFont;

                        ctl.BackColor = GlobalVars.Setting.BackColor;
                    }
                    else
                    {
                        ctl.BackColor = GlobalVars.Setting.BackColor;
                        ctl.ForeColor = GlobalVars.Setting.DefaultForeColor;
                    }
                }

                // Both lists come from the local database. dtPaymentsIS is a copy so the two
                // payment combo boxes have separate data sources; two combo boxes bound to the
                // same DataTable on one form share a binding position and would change selection
                // together.
                dtCustomers = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.CustomerList, DataBase.DatabaseType.LocaleDatabase);
                dtPayments = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.PaymentCategoryList, DataBase.DatabaseType.LocaleDatabase);
                dtPaymentsIS = dtPayments.Copy();


                // DisplayMember and ValueMember are set before DataSource, so the binding uses
                // these columns as soon as the list is attached. SelectedValue then yields
                // ID_Contact, which is later used as the contact filter and as the customer's
                // ID_Person.
                cbContact.DisplayMember = "ContactCode";
                cbContact.ValueMember = "ID_Contact";
                cbContact.DataSource = dtCustomers;

                cbPaymentCategory.DisplayMember = "PaymentCategoryDesc";
                cbPaymentCategory.ValueMember = "ID_ContactPaymentCategory";
                cbPaymentCategory.DataSource = dtPayments;

                cbPaymentCategoryIS.DisplayMember = "PaymentCategoryDesc";
                cbPaymentCategoryIS.ValueMember = "ID_ContactPaymentCategory";
                cbPaymentCategoryIS.DataSource = dtPaymentsIS;

                // Start date is the first day of the previous month: on the 15th of a month,
                // AddDays(-14) gives the 1st of that month, and AddMonths(-1) gives the 1st of the
                // month before.
                dtStartDate.Value = DateTime.Today.AddDays(-(DateTime.Today.Day - 1)).AddMonths(-1);
                dtEndDate.Value = DateTime.Today;
                // The cancel button shows only the close image, with its text cleared.
                btnCancel.BackgroundImage = global::Privitix.Languages.Resources.imgClose; ;
                btnCancel.Text = String.Empty;
            }
            catch (Exception ex)
            {
                // Any failure while styling or loading the lists is logged, and the form opens
                // with whatever was set up before the exception.
                Log.LogError(ex, "frmInvoiceList.SetupControls", true);
            }
        }

        private void btnListInvoices_Click(object sender, EventArgs e)
        {
            CreateInvoiceList();
        }


        /// <summary>
        /// Loads the invoice list. In PaymentCategory mode the contact is optional; in
        /// SammelRechnung mode a contact must be selected. A payment category is required in both
        /// modes, and both failure branches show the same message.
        /// </summary>
        private void CreateInvoiceList()
        {
            try
            {
                if (Action == GlobalVars.ButtonActions.PaymentCategory || (Action == GlobalVars.ButtonActions.SammelRechnung && cbContact.SelectedIndex > -1))
                {
                    if (cbPaymentCategory.SelectedIndex > -1)
                    {
                        // 0 is sent when no contact is selected, which is the normal case in
                        // PaymentCategory mode because Load clears the contact selection.
                        int p_ContactFilter = 0;
                        if (cbContact.SelectedIndex > -1)
                            p_ContactFilter = Convert.ToInt32(cbContact.SelectedValue);

                        // The end date is sent one day later than chosen, so an end date of the
                        // 10th is passed as the 11th. The returned DataSet replaces dsInvoiceList,
                        // and the other grids and handlers work on it.
                        dsInvoiceList = GlobalVars.WebTransfer.InvoiceList(p_ContactFilter, Convert.ToInt32(cbPaymentCategory.SelectedValue), dtStartDate.Value, dtEndDate.Value.AddDays(1));

                        // The selection flag exists only on the client and defaults to 0, meaning
                        // unselected. Columns.Add throws if the returned first table already has a
                        // column with this name.
                        DataColumn dtCNew = new DataColumn("IsSelected", Type.GetType("System.Int32"));
                        dtCNew.DefaultValue = 0;
                        dsInvoiceList.Tables[0].Columns.Add(dtCNew);
                        ugInvoiceList.DataSource = dsInvoiceList.Tables[0];

                        // Called after the DataSource assignment, because the columns it
                        // configures exist on the grid band only once the table is bound.
                        SetGridLayout(ugInvoiceList);
                    }
                    else
                    {
                        Utils.ShowMessage("Sie müssen einen Kunden\nund eine Zahlungsart auswählen!", "", MessageBoxButtons.OK, true);
                    }
                }
                else
                {
                    Utils.ShowMessage("Sie müssen einen Kunden\nund eine Zahlungsart auswählen!", "", MessageBoxButtons.OK, true);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmInvoiceList.CreateInvoiceList", true);
            }
        }





        /// <summary>
        /// SetupLayout runs first so the contact combo is already bound when PaymentCategory mode
        /// clears its selection. m_bookingtext feeds the confirmation, success and failure messages
        /// and the booking request numbers, and starts as "Sammelrechnung".
        /// </summary>
        private void frmInvoiceList_Load(object sender, EventArgs e)
        {
            SetupLayout();
            if (Action == GlobalVars.ButtonActions.PaymentCategory)
            {
                cbContact.SelectedIndex = -1;
                m_bookingtext = "ZA korr.";
                btnCreateInvoiceCol.Text = "Zahlungsart\nändern";
            }
        }

        private void ugInvoiceList_InitializeLayout(object sender, InitializeLayoutEventArgs e)
        {
        }

        /// <summary>
        /// Configures the invoice grid by column key. It expects IsSelected, ID_InvoiceContact,
        /// ID_Person, ID_Invoice, InvoiceDate, ContactCode, Amount and In; a missing key throws, is
        /// logged, and leaves the remaining settings unapplied.
        /// </summary>
        private void SetGridLayout(UltraGrid uG)
        {
            try
            {
                UltraGridColumn c = uG.DisplayLayout.Bands[0].Columns["IsSelected"];
                c.Style = ColumnStyle.CheckBox;
                c.CellActivation = Activation.AllowEdit;

                uG.DisplayLayout.ViewStyle = ViewStyle.SingleBand;

                uG.DisplayLayout.Bands[0].Columns["ID_InvoiceContact"].Hidden = true;
                uG.DisplayLayout.Bands[0].Columns["ID_Person"].Hidden = true;

                // The checkbox column is moved to the first position with an empty caption. Its
                // MinWidth and MaxWidth are both 40, so auto-fit cannot resize it.
                uG.DisplayLayout.Bands[0].Columns["IsSelected"].Header.VisiblePosition = 0;
                uG.DisplayLayout.Bands[0].Columns["ID_Invoice"].Header.Caption = "Nr";
                uG.DisplayLayout.Bands[0].Columns["InvoiceDate"].Header.Caption = "Datum";
                uG.DisplayLayout.Bands[0].Columns["ContactCode"].Header.Caption = "Kunde";
                uG.DisplayLayout.Bands[0].Columns["Amount"].Header.Caption = "Betrag";
                uG.DisplayLayout.Bands[0].Columns["IsSelected"].Header.Caption = "";


                uG.DisplayLayout.Bands[0].Columns["ID_Invoice"].MinWidth = 75;
                uG.DisplayLayout.Bands[0].Columns["ID_Invoice"].MaxWidth = 200;
                uG.DisplayLayout.Bands[0].Columns["InvoiceDate"].MinWidth = 75;
                uG.DisplayLayout.Bands[0].Columns["InvoiceDate"].MaxWidth = 150;
                uG.DisplayLayout.Bands[0].Columns["Amount"].MinWidth = 100;
                uG.DisplayLayout.Bands[0].Columns["Amount"].MaxWidth = 200;
                uG.DisplayLayout.Bands[0].Columns["IsSelected"].MinWidth = 40;
                uG.DisplayLayout.Bands[0].Columns["IsSelected"].MaxWidth = 40;
                uG.DisplayLayout.Bands[0].Columns["In"].MinWidth = 0;
                uG.DisplayLayout.Bands[0].Columns["In"].MaxWidth = 200;
                
                uG.DisplayLayout.Bands[0].Columns["Amount"].CellAppearance.TextHAlign = HAlign.Right;
                uG.DisplayLayout.Bands[0].Columns["ContactCode"].CellAppearance.TextHAlign = HAlign.Left;
                uG.DisplayLayout.Bands[0].Columns["In"].CellAppearance.TextHAlign = HAlign.Left;

                uG.DisplayLayout.Bands[0].Columns["Amount"].Format = "#,##0.00";
                uG.DisplayLayout.Bands[0].Columns["InvoiceDate"].Format = "dd.MM.yy HH:mm";
                
                // Every visible data column is read-only, leaving the IsSelected checkbox
                // (AllowEdit above) as the only editable cell.
                uG.DisplayLayout.Bands[0].Columns["ID_Invoice"].CellActivation = Activation.NoEdit;
                uG.DisplayLayout.Bands[0].Columns["InvoiceDate"].CellActivation = Activation.NoEdit;
                uG.DisplayLayout.Bands[0].Columns["ContactCode"].CellActivation = Activation.NoEdit;
                uG.DisplayLayout.Bands[0].Columns["Amount"].CellActivation = Activation.NoEdit;
                uG.DisplayLayout.Bands[0].Columns["In"].CellActivation = Activation.NoEdit;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, global::Privitix.Languages.Resources.Error_Message + " uG_InitializeLayout", true);
            }
        }

        /// <summary>
        /// Marks every loaded invoice, including those with more or fewer than one payment, which
        /// ugInvoiceList_ClickCell will not select. AcceptChanges commits the flags so the rows
        /// carry no pending edits. This needs a list loaded by CreateInvoiceList first.
        /// </summary>
        private void btnAll_Click(object sender, EventArgs e)
        {
            foreach (DataRow row in this.dsInvoiceList.Tables[0].Rows)
            {
                row["IsSelected"] = 1;
            }
            dsInvoiceList.Tables[0].AcceptChanges();
        }

        /// <summary>
        /// Runs when ugSold receives a new data source from ugInvoiceList_AfterRowActivate. Grid
        /// columns are addressed by position using the column list of dsInvoiceList.Tables[1]; this
        /// works because the bound table is a Clone of that table and has the same column order.
        /// </summary>
        private void ugSold_InitializeLayout(object sender, InitializeLayoutEventArgs e)
        {
            try
            {
                DataTable dt = dsInvoiceList.Tables[1];

                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    e.Layout.Bands[0].Columns[i].CellActivation = Activation.NoEdit;

                    // Only MenueDesc, spprice and pieces stay visible. The name check is
                    // case-sensitive, unlike the one in ugPayments_InitializeLayout.
                    if (dt.Columns[i].ColumnName != "MenueDesc" &&
                        dt.Columns[i].ColumnName != "spprice" &&
                        dt.Columns[i].ColumnName != "pieces")
                    {
                        e.Layout.Bands[0].Columns[i].Hidden = true;
                    }
                }

                // Each of the two numeric columns gets a quarter of the grid width; with the
                // designer width of 426 that is 106 pixels each, through integer division.
                e.Layout.Bands[0].Columns["pieces"].Width = ugSold.Width / 4;
                e.Layout.Bands[0].Columns["spprice"].Width = ugSold.Width / 4;

                e.Layout.Bands[0].Columns["MenueDesc"].Header.Caption = "Artikel";
                e.Layout.Bands[0].Columns["pieces"].Header.Caption = "Stk.";
                e.Layout.Bands[0].Columns["spprice"].Header.Caption = "Preis";

                e.Layout.Bands[0].Columns["MenueDesc"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
                e.Layout.Bands[0].Columns["pieces"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
                e.Layout.Bands[0].Columns["spprice"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;

                e.Layout.Bands[0].Columns["pieces"].Header.VisiblePosition = 0;
                e.Layout.Bands[0].Columns["MenueDesc"].Header.VisiblePosition = 1;
                e.Layout.Bands[0].Columns["spprice"].Header.VisiblePosition = 2;
                


                ugSold.DisplayLayout.Bands[0].Columns["spprice"].Format = "#,##0.00";
                UltraGridBand band = ugSold.DisplayLayout.Bands[0];

                // The Exists check keeps the sum summary from being added a second time when the
                // layout is initialized again for another invoice.
                if (!band.Summaries.Exists("sumspprice"))
                {
                    band.Summaries.Add("sumspprice", SummaryType.Sum, e.Layout.Bands[0].Columns["spprice"]);
                    band.Summaries["sumspprice"].DisplayFormat = "{0:#,##0.00}";
                    band.Summaries["sumspprice"].Appearance = GlobalVars.Setting.GridSummaryAppereance;
                }

                // The footer caption shows the active invoice number when it is greater than 0,
                // and is blank otherwise.
                if (Convert.ToInt64(ugInvoiceList.ActiveRow.Cells["ID_Invoice"].Value) > 0)
                    band.SummaryFooterCaption = "Summe RNR " + ugInvoiceList.ActiveRow.Cells["ID_Invoice"].Value.ToString();
                else
                    band.SummaryFooterCaption = "";

                ugSold.Rows.ExpandAll(true);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmInvoiceList.ugSold_InitializeLayout", true);
            }
        }

        /// <summary>
        /// Runs when ugPayments receives a new data source and mirrors ugSold_InitializeLayout on
        /// dsInvoiceList.Tables[2]. The visibility check lowercases the names, but the later
        /// lookups use the exact keys PaymentCategoryDesc and Amount.
        /// </summary>
        private void ugPayments_InitializeLayout(object sender, InitializeLayoutEventArgs e)
        {
            try
            {
                DataTable dt = dsInvoiceList.Tables[2];

                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    e.Layout.Bands[0].Columns[i].CellActivation = Activation.NoEdit;

                    if (dt.Columns[i].ColumnName.ToLower() != "paymentcategorydesc" &&
                        dt.Columns[i].ColumnName.ToLower() != "amount")
                    {
                        e.Layout.Bands[0].Columns[i].Hidden = true;
                    }
                }
                e.Layout.Bands[0].Columns["PaymentCategoryDesc"].Header.VisiblePosition = 0;
                e.Layout.Bands[0].Columns["Amount"].Header.VisiblePosition = 1;
                e.Layout.Bands[0].Columns["PaymentCategoryDesc"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
                e.Layout.Bands[0].Columns["Amount"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
                e.Layout.Bands[0].Columns["Amount"].Format = "#,##0.00";

                e.Layout.Bands[0].Columns["PaymentCategoryDesc"].Header.Caption = "Zahlungsart";
                e.Layout.Bands[0].Columns["Amount"].Header.Caption = "Betrag";

                // Splits the grid width one third to two thirds; with the designer width of 426
                // that gives Amount 142 pixels and PaymentCategoryDesc 284.
                e.Layout.Bands[0].Columns["Amount"].Width = ugPayments.Width / 3;
                e.Layout.Bands[0].Columns["PaymentCategoryDesc"].Width = ugPayments.Width * 2 / 3;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmInvoiceList.ugPayments_InitializeLayout", true);
            }
        }


        /// <summary>
        /// Applies the shared appearance objects from GlobalVars.Setting to one grid layout.
        /// Summary values are drawn 5 points larger than the default grid font, so a 10-point grid
        /// font gives 15-point sums.
        /// </summary>
        private void InitGridLayout(UltraGridLayout ugLayout)
        {
            ugLayout.Appearance = GlobalVars.Setting.GridAppereance;
            ugLayout.Override.HeaderAppearance = GlobalVars.Setting.GridHeaderAppereance;
            ugLayout.Override.RowAppearance = GlobalVars.Setting.GridRowAppereance;
            ugLayout.BorderStyle = UIElementBorderStyle.Solid;
            ugLayout.Override.RowAlternateAppearance = GlobalVars.Setting.GridAlternateRowAppereance;
            ugLayout.Override.RowSelectors = DefaultableBoolean.False;
            ugLayout.ViewStyle = ViewStyle.SingleBand;
            ugLayout.Override.DefaultRowHeight = GlobalVars.Setting.GridRowHeight;
            ugLayout.Override.ActiveRowAppearance = GlobalVars.Setting.GridSelectedRowAppereance;
            ugLayout.Override.SummaryValueAppearance.FontData.SizeInPoints = GlobalVars.Setting.DefaultGridFont.SizeInPoints + 5;

            // Columns are stretched to fill the grid width; SetGridLayout's MinWidth and MaxWidth
            // values limit this for the invoice grid.
            ugLayout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;
            ugLayout.Override.RowSizing = RowSizing.AutoFree;
        }

        /// <summary>
        /// Builds per-invoice tables for the side grids. Clone copies only the schema, and
        /// ImportRow adds each row whose ID_Invoice matches the active invoice, so the full tables
        /// in dsInvoiceList stay unchanged. Binding the copies triggers the side grids'
        /// InitializeLayout handlers.
        /// </summary>
        private void ugInvoiceList_AfterRowActivate(object sender, EventArgs e)
        {
            try
            {
                DataTable dtSold = dsInvoiceList.Tables[1].Clone();
                foreach (DataRow row in dsInvoiceList.Tables[1].Select("ID_Invoice=" + ugInvoiceList.ActiveRow.Cells["ID_Invoice"].Value.ToString()))
                    dtSold.ImportRow(row);

                DataTable dtPayments = dsInvoiceList.Tables[2].Clone();
                foreach (DataRow row in dsInvoiceList.Tables[2].Select("ID_Invoice=" + ugInvoiceList.ActiveRow.Cells["ID_Invoice"].Value.ToString()))
                    dtPayments.ImportRow(row);

                ugSold.DataSource = dtSold;
                ugPayments.DataSource = dtPayments;

                // When the active invoice has more than one payment row, its checkbox cell is
                // hidden; ugInvoiceList_ClickCell also refuses to select such invoices.
                if (dtPayments.Rows.Count > 1)
                {
                    ugInvoiceList.ActiveRow.Cells["IsSelected"].Hidden = true;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmInvoiceList.ugInvoiceList_AfterRowActivate", true);
            }
        }

        private void btnCreateInvoiceCol_Click(object sender, EventArgs e)
        {
            CreateInvoiceCollection();
        }

        /// <summary>
        /// Books the selected invoices in two passes on GlobalVars.Billing. Each pass adds the
        /// items, totals, adds the payments and any remainder, then calls CreateBill followed by
        /// DeleteBill. The first pass negates everything; the second re-adds the items and routes
        /// payments of the filtered category to the footer category. The selection is read from the
        /// table named tInvoiceContact, which must carry the IsSelected column added in
        /// CreateInvoiceList.
        /// </summary>
        private void CreateInvoiceCollection()
        {
            try
            {
                string p_invoiceNo = "";
                DataRow[] dtInvoiceCol = dsInvoiceList.Tables["tInvoiceContact"].Select("IsSelected=1");

                if (dtInvoiceCol.Length > 0)
                {
                    if (Utils.ShowMessage(m_bookingtext + " erstellen?", "", MessageBoxButtons.OKCancel, false) == DialogResult.OK)
                    {
                        // The contact combo's value (ID_Contact) becomes the customer's ID_Person.
                        // With no contact selected, SelectedValue is null and Convert.ToInt32
                        // returns 0. When that customer does not exist, the customer is set from
                        // the first selected invoice's ContactCode, and its ID_Person is read
                        // back.
                        int? p_idPerson = Convert.ToInt32(cbContact.SelectedValue);
                        GlobalVars.Customer.ID_Person = p_idPerson;
                        if (!GlobalVars.Customer.Exists)
                        {
                            GlobalVars.Customer.ContactCode = dtInvoiceCol[0]["ContactCode"].ToString();
                            p_idPerson = GlobalVars.Customer.ID_Person;
                        }

                        // Joins the selected ids with commas, for example invoices 12, 15 and 20
                        // give "12,15,20". The result is used in the IN filters below and as
                        // RequestNote on both bookings.
                        foreach (DataRow invoice in dtInvoiceCol)
                        {
                            if (p_invoiceNo.Length > 0)
                                p_invoiceNo += ",";
                            p_invoiceNo += invoice["ID_Invoice"].ToString();
                        }

                        // Sold item rows of all selected invoices, ordered by invoice number.
                        DataRow[] dtInvoices = dsInvoiceList.Tables["tBuffetMenueSold"].Select("ID_Invoice IN (" + p_invoiceNo + ")", "ID_Invoice");

                        foreach (DataRow row in dtInvoices)
                        {
                            // The item is booked for the invoice's own ID_Person when that field
                            // is set, and for the collecting customer otherwise.
                            DataRow[] uRow = dsInvoiceList.Tables["tInvoiceContact"].Select("ID_Invoice=" + row["ID_Invoice"].ToString());
                            int? p_idUser = p_idPerson;
                            if (!Convert.IsDBNull(uRow[0]["ID_Person"]))
                                p_idUser = Convert.ToInt32(uRow[0]["ID_Person"]);

                            string p_buttonText = null;
                            // With SeparateCollectorByInvoice, each item carries a text such as
                            // "RechnungNr: 15 Datum: 03.02.2024", plus the invoice's ContactCode
                            // when the invoice person differs from the collecting customer.
                            if (GlobalVars.Setting.SeparateCollectorByInvoice)
                            {
                                p_buttonText = "RechnungNr: " + row["ID_Invoice"].ToString();

                                if (uRow.Length > 0)
                                {
                                    p_buttonText += " Datum: " + Convert.ToDateTime(uRow[0]["InvoiceDate"]).ToString("dd.MM.yyyy");
                                    if (p_idPerson != p_idUser)
                                        p_buttonText += " " + uRow[0]["ContactCode"].ToString();
                                }
                            }

                            // Reversal entry: pieces are negated (3 becomes -3), and the unit
                            // price is spprice divided by pieces (7.50 for 3 pieces gives 2.50).
                            // Row lookups ignore case when only one column matches, so "Pieces"
                            // and "pieces" reach the same column. A zero piece count makes the
                            // decimal division throw, which ends in the failure message. The item
                            // is tried by ID_BuffetMenue first and by ID_Menue when that returns
                            // false.
                            if (!GlobalVars.Billing.AddMenue(Convert.ToInt32(row["ID_BuffetMenue"]),
                                                        -Convert.ToInt32(row["Pieces"]),
                                                         "ID_BuffetMenue",
                                                         row["SoldType"].ToString(),
                                                         false,
                                                         (Convert.ToDecimal(row["spprice"])) / Convert.ToDecimal(row["pieces"]),
                                                         true, row["TextEntered"].ToString(),
                                                         false,
                                                         null,
                                                         0,
                                                         p_buttonText,
                                                         p_idUser))
                            {
                                // If neither id is accepted, the bill being built is dropped with
                                // DeleteBill, an error is shown and logged, and the method returns
                                // before anything is booked.
                                if (!GlobalVars.Billing.AddMenue(Convert.ToInt32(row["ID_Menue"]),
                                            -Convert.ToInt32(row["Pieces"]),
                                             "ID_Menue",
                                             row["SoldType"].ToString(),
                                             false,
                                             (Convert.ToDecimal(row["spprice"])) / Convert.ToDecimal(row["pieces"]),
                                             true, row["TextEntered"].ToString(),
                                             false,
                                             null,
                                             0,
                                             p_buttonText,
                                             p_idUser))
                                {
                                    Utils.ShowMessage(global::Privitix.Languages.Resources.Error_ProductNotFonud, global::Privitix.Languages.Resources.Error_CreatingInvoiceCollection, MessageBoxButtons.OK, true, 5);
                                    GlobalVars.Billing.DeleteBill(true);
                                    Log.LogError("product not found for invoice collection", Name + ".CreateInvoiceCollection", true);
                                    return;
                                }
                            }
                        }

                        // The total is recalculated after the items, before the original payments
                        // are added.
                        GlobalVars.Billing.CalculateTotal();

                        // The original payments of the selected invoices are added with negated
                        // amounts, so they offset the negated items.
                        DataRow[] dtPaymentsClear = dsInvoiceList.Tables["tInvoiceContactPayments"].Select("ID_Invoice IN (" + p_invoiceNo + ")");
                        foreach (DataRow row in dtPaymentsClear)
                        {
                            GlobalVars.Billing.AddPayment(Convert.ToInt32(row["ID_ContactPaymentCategory"]), -Convert.ToDecimal(row["Amount"]));
                        }

                        GlobalVars.Billing.CalculateTotal();


                        //Rundung
                        if (GlobalVars.Setting.CalculateNetTotal && GlobalVars.Setting.RoundingPaymentCategory != 0 && GlobalVars.Billing.FinalTotal != 0)
                        {
                            GlobalVars.Billing.AddPayment(GlobalVars.Setting.RoundingPaymentCategory, GlobalVars.Billing.FinalTotal);
                            GlobalVars.Billing.CalculateTotal();
                        }

                        // The reversal booking is labeled with the booking text plus "Abbuchung"
                        // and dated today. DeleteBill(true) follows CreateBill, and the counter
                        // booking is built only after it.
                        GlobalVars.Billing.RequestNumber = m_bookingtext + " Abbuchung";
                        GlobalVars.Billing.RequestNote = p_invoiceNo;
                        GlobalVars.Billing.RequestDate = DateTime.Today;
                        GlobalVars.Billing.CreateBill(0, false, true, null, false);
                        GlobalVars.Billing.DeleteBill(true);

                        // The customer is set to p_idPerson again before the counter booking is
                        // built.
                        GlobalVars.Customer.ID_Person = p_idPerson;

                        foreach (DataRow row in dtInvoices)
                        {
                            DataRow[] uRow = dsInvoiceList.Tables["tInvoiceContact"].Select("ID_Invoice=" + row["ID_Invoice"].ToString());
                            int? p_idUser = p_idPerson;
                            if (!Convert.IsDBNull(uRow[0]["ID_Person"]))
                                p_idUser = Convert.ToInt32(uRow[0]["ID_Person"]);

                            string p_buttonText = null;
                            if (GlobalVars.Setting.SeparateCollectorByInvoice)
                            {
                                p_buttonText = "RechnungNr: " + row["ID_Invoice"].ToString();

                                if (uRow.Length > 0)
                                {
                                    p_buttonText += " Datum: " + Convert.ToDateTime(uRow[0]["InvoiceDate"]).ToString("dd.MM.yyyy");
                                    if (p_idPerson != p_idUser)
                                        p_buttonText += " " + uRow[0]["ContactCode"].ToString();
                                }
                            }

                            // Counter entry with the same lookups and texts as the reversal, but
                            // with positive pieces, so the items are booked again as sold.
                            if (!GlobalVars.Billing.AddMenue(Convert.ToInt32(row["ID_BuffetMenue"]),
                                                        Convert.ToInt32(row["Pieces"]),
                                                        "ID_BuffetMenue",
                                                        row["SoldType"].ToString(),
                                                        false,
                                                        (Convert.ToDecimal(row["spprice"])) / Convert.ToDecimal(row["pieces"]),
                                                        true,
                                                        row["TextEntered"].ToString(),
                                                        false,
                                                        null,
                                                        0,
                                                        p_buttonText,
                                                        p_idUser))
                            {
                                GlobalVars.Billing.AddMenue(Convert.ToInt32(row["ID_Menue"]),
                                                        Convert.ToInt32(row["Pieces"]),
                                                        "ID_Menue",
                                                        row["SoldType"].ToString(),
                                                        false,
                                                        (Convert.ToDecimal(row["spprice"])) / Convert.ToDecimal(row["pieces"]),
                                                        true,
                                                        row["TextEntered"].ToString(),
                                                        false,
                                                        null,
                                                        0,
                                                        p_buttonText,
                                                        p_idUser);
                            }
                        }

                        GlobalVars.Billing.CalculateTotal();

                        // Each original payment is booked again with a positive amount. Payments
                        // in the category selected in the filter combo move to the footer combo's
                        // category; all others keep their own category. For example, 50 in the
                        // filtered category and 10 in another give 50 on the footer category and
                        // 10 on the other.
                        foreach (DataRow row in dtPaymentsClear)
                        {
                            if (Convert.ToInt32(row["ID_ContactPaymentCategory"]) == Convert.ToInt32(cbPaymentCategory.SelectedValue))
                            {
                                GlobalVars.Billing.AddPayment(Convert.ToInt32(cbPaymentCategoryIS.SelectedValue), Convert.ToDecimal(row["Amount"]));
                            }
                            else
                            {
                                GlobalVars.Billing.AddPayment(Convert.ToInt32(row["ID_ContactPaymentCategory"]), Convert.ToDecimal(row["Amount"]));
                            }
                        }
                        GlobalVars.Billing.CalculateTotal();

                        // Any remaining non-zero FinalTotal is booked on the footer category,
                        // unlike the reversal pass, which uses the rounding category only in net
                        // total mode.
                        if (GlobalVars.Billing.FinalTotal != 0)
                        {
                            GlobalVars.Billing.AddPayment(Convert.ToInt32(cbPaymentCategoryIS.SelectedValue), GlobalVars.Billing.FinalTotal);
                            GlobalVars.Billing.CalculateTotal();
                        }

                        GlobalVars.Billing.RequestNumber = m_bookingtext + " Gegenbuchung";
                        GlobalVars.Billing.RequestNote = p_invoiceNo;
                        GlobalVars.Billing.RequestDate = DateTime.Today;
                        GlobalVars.Billing.CreateBill(0, false, true, null, false);
                        GlobalVars.Billing.DeleteBill(true);

                        // The <BookingText/> placeholder in the configured message is replaced
                        // with the current booking text. Dispose then closes the form, whereas
                        // Cancel only hides it.
                        Utils.ShowMessage(GlobalVars.ControlSetting.MessageInvoiceCollectorSucceed.Replace("<BookingText/>", m_bookingtext), "", MessageBoxButtons.OK, false);
                        this.Dispose();
                    }
                }
                else
                {
                    Utils.ShowMessage("Keine Rechnungen ausgewählt!", "", MessageBoxButtons.OK, true);
                }
            }
            catch (Exception ex)
            {

                // Bookings already created before the exception are not touched here; the error is
                // logged and the configured failure message is shown.
                Log.LogError(ex, Name + ".CreateInvoiceCollection", true);
                Utils.ShowMessage(GlobalVars.ControlSetting.MessageInvoiceCollectorFailed.Replace("<BookingText/>", m_bookingtext), "", MessageBoxButtons.OK, true);
            }
        }

        /// <summary>
        /// Hiding keeps the form, its loaded list and selections in memory; only a successful
        /// collection disposes the form.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Hide();
        }

        /// <summary>
        /// Clicking any cell other than the checkbox toggles that invoice's IsSelected flag in
        /// tInvoiceContact. Clicks on the checkbox cell itself are left to the grid's checkbox
        /// editing.
        /// </summary>
        private void ugInvoiceList_ClickCell(object sender, ClickCellEventArgs e)
        {
            try
            {
                if (e.Cell.Column.Key != "IsSelected")
                {
                    DataRow[] dtRow = dsInvoiceList.Tables["tInvoiceContact"].Select("ID_Invoice=" + e.Cell.Row.Cells["ID_Invoice"].Value.ToString());
                    // Only invoices with exactly one payment row can be selected. With none or
                    // several, the flag is cleared, the row is activated so the side grids show
                    // it, and the clicked cell is hidden.
                    if (dsInvoiceList.Tables["tInvoiceContactPayments"].Select("ID_Invoice=" + e.Cell.Row.Cells["ID_Invoice"].Value.ToString()).Length != 1)
                    {
                        dtRow[0]["IsSelected"] = 0;
                        e.Cell.Row.Activate();
                        e.Cell.Hidden = true;
                        return;
                    }

                    if (dtRow.Length > 0)
                    {
                        // The flag is compared as text, so 0 becomes 1 and any other value becomes
                        // 0.
                        if (dtRow[0]["IsSelected"].ToString() == "0")
                            dtRow[0]["IsSelected"] = 1;
                        else
                            dtRow[0]["IsSelected"] = 0;

                        // AcceptChanges commits the toggle across the whole DataSet, so no row
                        // keeps a pending edit.
                        dsInvoiceList.AcceptChanges();
                    }
                    e.Cell.Row.Activate();
                }
                
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".ugInvoiceList_ClickCell", true);
            }
        }
    }
}
