/*
 * Shows and edits a cash book for a date range and an optional user. Entries are read through
 * GlobalVars.WebTransfer when the online setting is on, and otherwise by an OLE DB query on the
 * local connection. Load styles the form, sets default dates and calls GetData. GetData loads the
 * opening balance and the rows into dsCashBook and binds the grid. Binding runs InitializeLayout
 * once, which adds the unbound balance column and the summaries that GetData then gives formulas
 * seeded with that balance. Edited rows are validated and saved one by one, and the day close
 * button books day totals up to a picked date before reloading.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Configuration;
using privitix.classes;
using System.Data.OleDb;

using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;

namespace privitix
{
	/// <summary>
	/// Zusammendfassende Beschreibung für frmCashBook.
	/// </summary>
	public class frmCashBook : System.Windows.Forms.Form
	{
        private Label label1;
        private Label label2;
        private DateTimePicker dtStartDate;
        private DateTimePicker dtEndDate;
        private Button btnShow;
		private System.ComponentModel.IContainer components;

        private Label lblBalance;
        /// <summary>
        /// Set once the first InitializeLayout has configured the grid, so later rebinds in GetData
        /// keep that layout instead of adding columns, value lists and summaries again. It stays
        /// false when that setup throws, so the next binding retries it.
        /// </summary>
        private bool b_ugInit = false;
        private Infragistics.Win.UltraWinGrid.UltraGrid ugCashBook;
        /// <summary>
        /// Opening balance at the start date as returned by CashBookBalance; GetData writes it into
        /// the balance column formula and the footer summaries.
        /// </summary>
        private decimal balance = 0;
        private const string CSTR_IMAGEPATH = "\\Images\\";
        private DateTimePicker dtDayClose;
        private Label lblDayClose;
        private Button btnDayClose;
        private Infragistics.Win.UltraWinCalcManager.UltraCalcManager ultraCalcManager1;

        /// <summary>
        /// Holds the single table named CashBook that the grid is bound to. The online path
        /// replaces the whole DataSet, while the local path clears and refills the existing table.
        /// </summary>
        private DataSet dsCashBook = new DataSet();
        private Infragistics.Win.UltraWinGrid.UltraGridPrintDocument ultraGridPrintDocument1;
        private Infragistics.Win.Printing.UltraPrintPreviewDialog ultraPrintPreviewDialog1;
        private Button btnPrint;
        private Label lblUser;
        private ComboBox cbUser;
        private Button btnCancel;
        private FlowLayoutPanel flowLayoutPanel1;
        private Panel pnlFooter;
        private Button cmdCalculate;

		public frmCashBook()
		{
			//
			// Erforderlich für die Windows Form-Designerunterstützung
			//
			InitializeComponent();
		}

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The designer's component container, which owns the calc manager and the print
			// components, is released only on explicit disposal.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.dtStartDate = new System.Windows.Forms.DateTimePicker();
            this.ugCashBook = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.ultraCalcManager1 = new Infragistics.Win.UltraWinCalcManager.UltraCalcManager(this.components);
            this.dtEndDate = new System.Windows.Forms.DateTimePicker();
            this.btnShow = new System.Windows.Forms.Button();
            this.lblBalance = new System.Windows.Forms.Label();
            this.dtDayClose = new System.Windows.Forms.DateTimePicker();
            this.lblDayClose = new System.Windows.Forms.Label();
            this.btnDayClose = new System.Windows.Forms.Button();
            this.ultraGridPrintDocument1 = new Infragistics.Win.UltraWinGrid.UltraGridPrintDocument(this.components);
            this.ultraPrintPreviewDialog1 = new Infragistics.Win.Printing.UltraPrintPreviewDialog(this.components);
            this.btnPrint = new System.Windows.Forms.Button();
            this.cmdCalculate = new System.Windows.Forms.Button();
            this.cbUser = new System.Windows.Forms.ComboBox();
            this.lblUser = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.pnlFooter = new System.Windows.Forms.Panel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.ugCashBook)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraCalcManager1)).BeginInit();
            this.pnlFooter.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(155, 40);
            this.label1.TabIndex = 1;
            this.label1.Text = "Kassabuch";
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(342, 8);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(17, 33);
            this.label2.TabIndex = 4;
            this.label2.Text = "-";
            // 
            // dtStartDate
            // 
            this.dtStartDate.CustomFormat = "dd.MM.yyyy";
            this.dtStartDate.Font = new System.Drawing.Font("Verdana", 10F);
            this.dtStartDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtStartDate.Location = new System.Drawing.Point(183, 8);
            this.dtStartDate.Name = "dtStartDate";
            this.dtStartDate.Size = new System.Drawing.Size(167, 28);
            this.dtStartDate.TabIndex = 5;
            // 
            // ugCashBook
            // 
            this.ugCashBook.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ugCashBook.CalcManager = this.ultraCalcManager1;
            this.ugCashBook.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
            this.ugCashBook.DisplayLayout.InterBandSpacing = 0;
            this.ugCashBook.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.Yes;
            this.ugCashBook.Location = new System.Drawing.Point(10, 86);
            this.ugCashBook.Name = "ugCashBook";
            this.ugCashBook.Size = new System.Drawing.Size(795, 460);
            this.ugCashBook.TabIndex = 6;
            this.ugCashBook.UseAppStyling = false;
            this.ugCashBook.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ugCashBook_InitializeLayout);
            this.ugCashBook.AfterRowActivate += new System.EventHandler(this.ugCashBook_AfterRowActivate);
            this.ugCashBook.AfterRowUpdate += new Infragistics.Win.UltraWinGrid.RowEventHandler(this.ugCashBook_AfterRowUpdate);
            this.ugCashBook.InitializePrintPreview += new Infragistics.Win.UltraWinGrid.InitializePrintPreviewEventHandler(this.ugCashBook_InitializePrintPreview);
            this.ugCashBook.InitializePrint += new Infragistics.Win.UltraWinGrid.InitializePrintEventHandler(this.ugCashBook_InitializePrint);
            // 
            // ultraCalcManager1
            // 
            this.ultraCalcManager1.ContainingControl = this;
            // 
            // dtEndDate
            // 
            this.dtEndDate.CalendarFont = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dtEndDate.Font = new System.Drawing.Font("Verdana", 10F);
            this.dtEndDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtEndDate.Location = new System.Drawing.Point(358, 8);
            this.dtEndDate.Name = "dtEndDate";
            this.dtEndDate.Size = new System.Drawing.Size(167, 28);
            this.dtEndDate.TabIndex = 7;
            // 
            // btnShow
            // 
            this.btnShow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnShow.Location = new System.Drawing.Point(352, 3);
            this.btnShow.Name = "btnShow";
            this.btnShow.Size = new System.Drawing.Size(167, 75);
            this.btnShow.TabIndex = 8;
            this.btnShow.Text = "anzeigen";
            this.btnShow.Click += new System.EventHandler(this.btnShow_Click);
            // 
            // lblBalance
            // 
            this.lblBalance.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblBalance.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblBalance.Location = new System.Drawing.Point(532, 45);
            this.lblBalance.Name = "lblBalance";
            this.lblBalance.Size = new System.Drawing.Size(272, 34);
            this.lblBalance.TabIndex = 9;
            this.lblBalance.Text = "Übertrag: 0,00 €";
            this.lblBalance.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // dtDayClose
            // 
            this.dtDayClose.CustomFormat = "dd.MM.yyyy";
            this.dtDayClose.Font = new System.Drawing.Font("Verdana", 10F);
            this.dtDayClose.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtDayClose.Location = new System.Drawing.Point(183, 42);
            this.dtDayClose.Name = "dtDayClose";
            this.dtDayClose.Size = new System.Drawing.Size(167, 28);
            this.dtDayClose.TabIndex = 10;
            // 
            // lblDayClose
            // 
            this.lblDayClose.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDayClose.Location = new System.Drawing.Point(10, 50);
            this.lblDayClose.Name = "lblDayClose";
            this.lblDayClose.Size = new System.Drawing.Size(160, 31);
            this.lblDayClose.TabIndex = 11;
            this.lblDayClose.Text = "Tageslosung";
            // 
            // btnDayClose
            // 
            this.btnDayClose.Location = new System.Drawing.Point(358, 42);
            this.btnDayClose.Name = "btnDayClose";
            this.btnDayClose.Size = new System.Drawing.Size(167, 37);
            this.btnDayClose.TabIndex = 12;
            this.btnDayClose.Text = "einfügen";
            this.btnDayClose.Click += new System.EventHandler(this.btDayClose_Click);
            // 
            // ultraGridPrintDocument1
            // 
            this.ultraGridPrintDocument1.FitWidthToPages = 1;
            this.ultraGridPrintDocument1.Footer.TextCenter = "";
            this.ultraGridPrintDocument1.Grid = this.ugCashBook;
            this.ultraGridPrintDocument1.PagePrinting += new Infragistics.Win.Printing.PagePrintingEventHandler(this.ultraGridPrintDocument1_PagePrinting);
            // 
            // ultraPrintPreviewDialog1
            // 
            this.ultraPrintPreviewDialog1.Document = this.ultraGridPrintDocument1;
            this.ultraPrintPreviewDialog1.Name = "ultraPrintPreviewDialog1";
            this.ultraPrintPreviewDialog1.PageSetupDialogDisplaying += new Infragistics.Win.Printing.PageSetupDialogDisplayingEventHandler(this.ultraPrintPreviewDialog1_PageSetupDialogDisplaying);
            // 
            // btnPrint
            // 
            this.btnPrint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPrint.Location = new System.Drawing.Point(7, 3);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(167, 75);
            this.btnPrint.TabIndex = 13;
            this.btnPrint.Text = "drucken";
            this.btnPrint.Visible = false;
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            // 
            // cmdCalculate
            // 
            this.cmdCalculate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCalculate.Location = new System.Drawing.Point(179, 3);
            this.cmdCalculate.Name = "cmdCalculate";
            this.cmdCalculate.Size = new System.Drawing.Size(167, 75);
            this.cmdCalculate.TabIndex = 14;
            this.cmdCalculate.Text = "Kassasturz";
            this.cmdCalculate.Click += new System.EventHandler(this.cmdCalculate_Click);
            // 
            // cbUser
            // 
            this.cbUser.Font = new System.Drawing.Font("Verdana", 10F);
            this.cbUser.FormattingEnabled = true;
            this.cbUser.Location = new System.Drawing.Point(593, 11);
            this.cbUser.Name = "cbUser";
            this.cbUser.Size = new System.Drawing.Size(211, 28);
            this.cbUser.TabIndex = 15;
            // 
            // lblUser
            // 
            this.lblUser.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblUser.Location = new System.Drawing.Point(532, 8);
            this.lblUser.Name = "lblUser";
            this.lblUser.Size = new System.Drawing.Size(55, 40);
            this.lblUser.TabIndex = 16;
            this.lblUser.Text = "für";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(525, 2);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(270, 75);
            this.btnCancel.TabIndex = 17;
            this.btnCancel.Text = "speichern + schließen";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // pnlFooter
            // 
            this.pnlFooter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlFooter.Controls.Add(this.btnShow);
            this.pnlFooter.Controls.Add(this.btnPrint);
            this.pnlFooter.Controls.Add(this.btnCancel);
            this.pnlFooter.Controls.Add(this.cmdCalculate);
            this.pnlFooter.Location = new System.Drawing.Point(8, 549);
            this.pnlFooter.Name = "pnlFooter";
            this.pnlFooter.Size = new System.Drawing.Size(795, 75);
            this.pnlFooter.TabIndex = 18;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Location = new System.Drawing.Point(127, 405);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(10, 12);
            this.flowLayoutPanel1.TabIndex = 19;
            // 
            // frmCashBook
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.Snow;
            this.ClientSize = new System.Drawing.Size(815, 627);
            this.ControlBox = false;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.pnlFooter);
            this.Controls.Add(this.lblUser);
            this.Controls.Add(this.cbUser);
            this.Controls.Add(this.btnDayClose);
            this.Controls.Add(this.lblDayClose);
            this.Controls.Add(this.dtDayClose);
            this.Controls.Add(this.lblBalance);
            this.Controls.Add(this.dtEndDate);
            this.Controls.Add(this.ugCashBook);
            this.Controls.Add(this.dtStartDate);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "frmCashBook";
            this.Text = "Kassabuch";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmCashBook_FormClosing);
            this.Load += new System.EventHandler(this.frmCashBook_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ugCashBook)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraCalcManager1)).EndInit();
            this.pnlFooter.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		#region BevorLoad
        private void frmCashBook_Load(object sender, System.EventArgs e)
        {
			try
			{
				// Styling and monitor placement come first. GetData runs last because it reads the
				// three pickers and the user box that are filled in between.
				SetupLayout();
                DateTime dtToday = DateTime.Today;
                dtStartDate.Value = new DateTime(dtToday.Year, dtToday.Month, 1);
                // Gives the last day of the current month: on the 31st of a month followed by a
                // 30-day month, AddMonths(1) clamps to the 30th, and subtracting 30 days lands on
                // the 31st again.
                dtEndDate.Value = dtToday.AddMonths(1).AddDays(-dtToday.AddMonths(1).Day);
				dtDayClose.Value = dtToday;

				// A blank first entry makes the empty string the starting user text, which GetData
				// passes unchanged to the balance and row queries.
				cbUser.Items.Add("");
				// Adds one entry per user in GlobalVars.UserDataList, in list order. Only the name
				// is stored, so the selection reaches the queries as cbUser.Text.
				foreach(privitix.classes.entity.User oUser in privitix.classes.GlobalVars.UserDataList.UserDataList)
					cbUser.Items.Add(oUser.UserName);

				GetData();

			}
			catch(Exception ex)
			{
				// Setup errors are logged under the frmCashBook.Load context, and the form stays
				// open.
				privitix.classes.Log.LogError(ex, "frmCashBook.Load", true);
			}
        }

        /// <summary>
        /// Reloads the opening balance and entries for the current pickers and user, rebinds the
        /// grid and rewrites the formulas that depend on the balance. It is called from Load, the
        /// show button, day close and after the cash count dialog.
        /// </summary>
        public void GetData()
		{
			try
			{
                if (GlobalVars.Setting.CashBookOnline)
                {
                    balance = GlobalVars.WebTransfer.CashBookBalance(dtStartDate.Value, cbUser.Text, 0);
                    lblBalance.Text = "Übertrag: " + balance.ToString("#,##0.00 €");
                    // The online call returns a fresh DataSet, so its first table is renamed to
                    // CashBook, the name used by DataMember, UpdateCashBook and AfterRowActivate.
                    dsCashBook = GlobalVars.WebTransfer.CashBook(dtStartDate.Value, dtEndDate.Value, cbUser.Text, 0);
                    dsCashBook.Tables[0].TableName = "CashBook";
                }
                else
                {
                    balance = GlobalVars.SQLCommand.CashBookBalance(dtStartDate.Value, cbUser.Text, null);
                    lblBalance.Text = "Übertrag: " + balance.ToString("#,##0.00 €");

                    // Clearing first stops Fill from appending the new range to rows already
                    // loaded. On the first call there is no table yet, and Fill creates CashBook.
                    if (dsCashBook.Tables.Count > 0)
                        dsCashBook.Tables["CashBook"].Clear();

                    // The SQL text comes from SQLCommand.SQLCashBook for the same range and user.
                    // If SendConnection is closed, Fill opens it and closes it again.
                    OleDbDataAdapter adCashBook = new OleDbDataAdapter(GlobalVars.SQLCommand.SQLCashBook(dtStartDate.Value, dtEndDate.Value, cbUser.Text, null), GlobalVars.DataBase.SendConnection);
                    adCashBook.Fill(dsCashBook, "CashBook");
                }
				// Binding triggers InitializeLayout, which must create the balance column and the
				// sumAmountInE and sumAmountOutE summaries before the next lines look them up by
				// key.
				ugCashBook.DataSource = dsCashBook;

                ugCashBook.DataMember = "CashBook";
                // Running balance per row: the first row has no previous row, so iserror picks the
                // opening balance. With opening 100, a row with 50 in gives 150 and a next row
                // with 30 out gives 120. decimal.ToString follows the current culture, so a comma
                // separator is replaced by a dot for the formula parser.
                ugCashBook.DisplayLayout.Bands[0].Columns["balance"].Formula = "if( iserror( [balance(-1)] ), " + balance.ToString().Replace(",", ".") + ", [balance(-1)] )+[amountIn]-[amountOut]";
                // The opening balance is shown as a constant in the amountIn footer.
                ugCashBook.DisplayLayout.Bands[0].Summaries["sumAmountInE"].Formula = "(" + balance.ToString().Replace(",", ".") + ")";
                // Closing balance is the opening balance plus all incoming minus all outgoing
                // amounts of the loaded rows, for example 100 + 80 - 30 = 150.
                ugCashBook.DisplayLayout.Bands[0].Summaries["sumAmountOutE"].Formula = "(" + balance.ToString().Replace(",", ".") + "+sum([amountIn])-sum([amountOut]))";
			}
			catch(Exception ex)
			{
				privitix.classes.Log.LogError(ex, "CashBook.GetData", true);
                // After logging, the user is told the cash book will end and the form closes, so a
                // failed load never leaves the form open.
                MessageBox.Show("Daten konnten nicht geladen werden. Das Kassabuch wird beendet!");
                this.Close();
			}
		}

        /// <summary>
        /// Builds the recDescs drop-down for RecordDesc from the semicolon-separated
        /// CashBookEntries setting, or from four built-in entries when the setting is null. An
        /// empty setting still yields one blank item, and a trailing semicolon adds a blank item at
        /// the end.
        /// </summary>
        private void InitializeValueLists()
        {
            Infragistics.Win.ValueListsCollection valueLists = ugCashBook.DisplayLayout.ValueLists;
            string[] entries;
            if (GlobalVars.Setting.CashBookEntries != null)
                entries = GlobalVars.Setting.CashBookEntries.Split(';');
            else
                entries = ("Porto/EMS;Tabak;Bankumlage;Kassenmanko").Split(';');

            // Registered under the key recDescs, which InitializeLayout looks up for the
            // RecordDesc column. It is created only during the first layout pass.
            Infragistics.Win.ValueList vlRestaurants = valueLists.Add("recDescs");
            for (int i = 0; i < entries.Length; i++)
            {
                vlRestaurants.ValueListItems.Add(entries[i]);
            }
        }

        /// <summary>
        /// Configures the grid once. It applies appearance from the global settings, hides key
        /// columns and sets German captions. It also adds the unbound balance column, the payment
        /// category drop-down and nine summaries.
        /// </summary>
        private void ugCashBook_InitializeLayout(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
		{
			if(!b_ugInit)
			{
				try
				{
                    InitializeValueLists();

                    ugCashBook.UseOsThemes = DefaultableBoolean.False;
                    //-------------------------------------------
                    // Layout aufsetzen
                    // -----------------------------------------
                    ugCashBook.DisplayLayout.Appearance = GlobalVars.Setting.GridAppereance;
                    ugCashBook.DisplayLayout.BorderStyle = UIElementBorderStyle.Solid;
                    ugCashBook.DisplayLayout.Override.RowAppearance = GlobalVars.Setting.GridRowAppereance;
                    ugCashBook.DisplayLayout.Override.RowAlternateAppearance = GlobalVars.Setting.GridAlternateRowAppereance;
                    ugCashBook.DisplayLayout.Override.SelectedRowAppearance = GlobalVars.Setting.GridSelectedRowAppereance;
                    ugCashBook.DisplayLayout.Override.HeaderAppearance = GlobalVars.Setting.GridHeaderAppereance;
                    ugCashBook.DisplayLayout.Override.DefaultRowHeight = GlobalVars.Setting.GridRowHeight;
                    ugCashBook.DisplayLayout.Override.RowSpacingAfter = 1;
                    // The add row stays fixed at the top. AfterRowActivate treats any row whose
                    // index lies past the table's last row as editable.
                    ugCashBook.DisplayLayout.Override.AllowAddNew = AllowAddNew.FixedAddRowOnTop;
                    ugCashBook.DisplayLayout.Override.RowSelectors = DefaultableBoolean.False;
                    ugCashBook.DisplayLayout.ViewStyle = ViewStyle.SingleBand;

                    ugCashBook.DisplayLayout.Override.SummaryFooterCaptionVisible = DefaultableBoolean.False;
                    ugCashBook.DisplayLayout.Override.BorderStyleSummaryFooter = UIElementBorderStyle.None;
                    ugCashBook.DisplayLayout.Override.BorderStyleSummaryValue = UIElementBorderStyle.None;

                    
                    // The balance column is unbound and added only if the data does not already
                    // carry it. It is filled by the formula from GetData and is made read-only
                    // below.
                    if (!ugCashBook.DisplayLayout.Bands[0].Columns.Exists("balance"))
                    {
                        ugCashBook.DisplayLayout.Bands[0].Columns.Add("balance", "Tagessaldo");
                        ugCashBook.DisplayLayout.Bands[0].Columns["balance"].Style = ColumnStyle.Default;
                    }

                    // Spelten verstecken
                    e.Layout.Bands[0].Columns["ID_CashBook"].Hidden = true;
                    e.Layout.Bands[0].Columns["ID_Contact"].Hidden = true;
                    e.Layout.Bands[0].Columns["ID_Online"].Hidden = true;
                    e.Layout.Bands[0].Columns["AllowUpdate"].Hidden = true;
                    e.Layout.Bands[0].Columns["IsDirty"].Hidden = true;

                    e.Layout.Bands[0].Columns["RecordNr"].Header.Caption = "BelegNr";
                    e.Layout.Bands[0].Columns["RecordDate"].Header.Caption = "Tag";
                    e.Layout.Bands[0].Columns["RecordDesc"].Header.Caption = "Vorgang";
                    // RecordDesc must be picked from recDescs; the DropDownList style allows no
                    // free text.
                    e.Layout.Bands[0].Columns["RecordDesc"].Style = ColumnStyle.DropDownList;
                    e.Layout.Bands[0].Columns["RecordDesc"].ValueList = e.Layout.ValueLists["recDescs"];
                    // New rows default to today, which also passes the not-in-the-future check in
                    // UpdateCashBook.
                    e.Layout.Bands[0].Columns["RecordDate"].DefaultCellValue = DateTime.Today;

                    e.Layout.Bands[0].Columns["amountIn"].Header.Caption = "Eingang";
                    e.Layout.Bands[0].Columns["amountOut"].Header.Caption = "Ausgang";
                    e.Layout.Bands[0].Columns["tax"].Header.Caption = "Mwst.";
                    e.Layout.Bands[0].Columns["cUser"].Header.Caption = "Benutzer";
                    e.Layout.Bands[0].Columns["ID_ContactPaymentCategory"].Header.Caption = "Art";


                    // Widths are fractions of the grid width at layout time, using integer
                    // division: a 795 pixel grid gives 99 for RecordNr and each amount, and 198
                    // for RecordDesc.
                    e.Layout.Bands[0].Columns["RecordNr"].Width = ugCashBook.Width / 8;
                    e.Layout.Bands[0].Columns["RecordDesc"].Width = ugCashBook.Width / 4;
                    e.Layout.Bands[0].Columns["amountIn"].Width = ugCashBook.Width / 8;
                    e.Layout.Bands[0].Columns["amountOut"].Width = ugCashBook.Width / 8;
                    e.Layout.Bands[0].Columns["amountIn"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
                    e.Layout.Bands[0].Columns["amountOut"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
                    e.Layout.Bands[0].Columns["RecordDesc"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
                    // Tabelleneinstellungen
                    e.Layout.Override.CellPadding = 0;
                    e.Layout.Override.CellSpacing = 0;

                    // cUser is moved to the first position. Like RecordNr and balance, it cannot
                    // be edited; RecordNr is set from SQLCommand.RecordNr after a save.
                    e.Layout.Bands[0].Columns["cUser"].Header.VisiblePosition = 0;
                    e.Layout.Bands[0].Columns["cUser"].CellActivation = Activation.NoEdit;
                    e.Layout.Bands[0].Columns["RecordNr"].CellActivation = Activation.NoEdit;
                    e.Layout.Bands[0].Columns["balance"].CellActivation = Activation.NoEdit;

                    e.Layout.Bands[0].Columns["ID_ContactPaymentCategory"].Header.VisiblePosition = 1;
                    // Without DayCloseToCashBookPayments the payment category column is hidden;
                    // otherwise it gets a drop-down of the allowed categories.
                    if(string.IsNullOrEmpty(GlobalVars.Setting.DayCloseToCashBookPayments))
                        e.Layout.Bands[0].Columns["ID_ContactPaymentCategory"].Hidden = true;
                    else
                    {
                        if (!e.Layout.ValueLists.Exists("PaymentList"))
                        {
                            Infragistics.Win.ValueList vl = e.Layout.ValueLists.Add("PaymentList");
                            // The setting is read as semicolon-separated integer ids, so 1;4 lists
                            // only categories with Id 1 and 4, stored by Id and shown by
                            // description. int.Parse throws on any non-numeric or empty part,
                            // which reaches the catch below and leaves b_ugInit false.
                            List<int> allowedPayments = GlobalVars.Setting.DayCloseToCashBookPayments.Split(';').Select(int.Parse).ToList();

                            foreach (privitix.classes.entity.PaymentCategory oPayment in classes.GlobalVars.DataBase.PaymentCategoryList.Where(p => allowedPayments.Contains(p.Id)))
                                vl.ValueListItems.Add(oPayment.Id, oPayment.Description);
                        }

                        e.Layout.Bands[0].Columns["ID_ContactPaymentCategory"].ValueList = e.Layout.ValueLists["PaymentList"];
                    }


                    // Two decimals with culture-specific group separators; under a German culture
                    // 1234.5 shows as 1.234,50.
                    ugCashBook.DisplayLayout.Bands[0].Columns["balance"].Format = "#,##0.00";
                    ugCashBook.DisplayLayout.Bands[0].Columns["amountIn"].Format = "#,##0.00";
                    ugCashBook.DisplayLayout.Bands[0].Columns["amountOut"].Format = "#,##0.00";

                    Infragistics.Win.UltraWinGrid.UltraGridBand band = ugCashBook.DisplayLayout.Bands[0];
                    // Three text summaries under RecordDesc label the footer lines: totals,
                    // opening balance and closing balance.
                    band.Summaries.Add("sumAmountCL1", "'SUMMEN'", Infragistics.Win.UltraWinGrid.SummaryPosition.UseSummaryPositionColumn, band.Columns["RecordDesc"]);
                    band.Summaries.Add("sumAmountCL2", "'Anfangsbestand'", Infragistics.Win.UltraWinGrid.SummaryPosition.UseSummaryPositionColumn, band.Columns["RecordDesc"]);
                    band.Summaries.Add("sumAmountCL3", "'Tagessaldo'", Infragistics.Win.UltraWinGrid.SummaryPosition.UseSummaryPositionColumn, band.Columns["RecordDesc"]);
                    ugCashBook.DisplayLayout.Override.SummaryValueAppearance.FontData.SizeInPoints = GlobalVars.Setting.DefaultGridFont.SizeInPoints + 5;

                    // Indexes 0 to 2 are the three caption summaries just added, so this loop
                    // depends on that order of adding.
                    for (int i = 0; i < 3; i++)
                    {
                        band.Summaries[i].DisplayFormat = "{0}";
                        band.Summaries[i].Appearance = GlobalVars.Setting.GridSummaryAppereance;
                    }


                    // The amountIn column gets the total, the opening balance and a blank line,
                    // while amountOut gets the total, a blank line and the closing balance. This
                    // lines both columns up with the three captions.
                    band.Summaries.Add("sumAmountIn", "sum( [amountIn] )", Infragistics.Win.UltraWinGrid.SummaryPosition.UseSummaryPositionColumn, band.Columns["amountIn"]);
                    // (0) is a placeholder that GetData replaces after every load.
                    band.Summaries.Add("sumAmountInE", "(0)", Infragistics.Win.UltraWinGrid.SummaryPosition.UseSummaryPositionColumn, band.Columns["amountIn"]);
                    band.Summaries.Add("sumAmountInLL", "''", Infragistics.Win.UltraWinGrid.SummaryPosition.UseSummaryPositionColumn, band.Columns["amountIn"]);


                    band.Summaries.Add("sumAmountOut", "sum( [amountOut] )", Infragistics.Win.UltraWinGrid.SummaryPosition.UseSummaryPositionColumn, band.Columns["amountOut"]);
                    band.Summaries.Add("sumAmountOutLL", "''", Infragistics.Win.UltraWinGrid.SummaryPosition.UseSummaryPositionColumn, band.Columns["amountOut"]);
                    band.Summaries.Add("sumAmountOutE", "(0)", Infragistics.Win.UltraWinGrid.SummaryPosition.UseSummaryPositionColumn, band.Columns["amountOut"]);


                    // Indexes 3 to 8 are the six numeric summaries added above, formatted with two
                    // decimals.
                    for (int i = 3; i < 9; i++)
                    {
                        band.Summaries[i].DisplayFormat = "{0:#,##0.00}";
                        band.Summaries[i].Appearance = GlobalVars.Setting.GridSummaryAppereance;
                    }


                    band.SummaryFooterCaption = "Zusammenfassung";

					//Layout läuft nur 1x
					b_ugInit = true;
                }
				catch(Exception ex)
				{
					// The message names this handler. b_ugInit stays false, so the next binding
					// runs the whole setup again.
					MessageBox.Show(ex.Message, Privitix.Languages.Resources.Error_Message + " ugCashBook_InitializeLayout");
				}
			}
		}

        /// <summary>
        /// After confirmation, books the day totals for each day from the last booked date through
        /// the picked day close date, then reloads the grid.
        /// </summary>
        private void btDayClose_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Die Tageslosungen aller Kassen werden eingefügt,\nWurden bereits alle Kassen abgeschlossen?", "Kassabuch: Tageslosung erstellen", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                DateTime dtLastCashBookRecordDate;
                if (GlobalVars.Setting.CashBookOnline)
                    dtLastCashBookRecordDate = GlobalVars.WebTransfer.CashBookLastRecordDate();
                else
                    dtLastCashBookRecordDate = GlobalVars.SQLCommand.MaxRecordDate();

                // The loop starts at the last booked date itself and includes the picked date.
                // With the last entry on the 10th and the 12th picked, it books the 10th, 11th and
                // 12th; if the last booked date is later than the picked date, nothing is booked.
                while (dtLastCashBookRecordDate <= dtDayClose.Value)
                {
                    if (GlobalVars.Setting.CashBookOnline)
                    {
                        // Online, the day's totals per payment category come from the local
                        // database through AddOnlineDayclose. Each row is sent with id 0 as an
                        // incoming amount, described as "TL " plus the category, with zero
                        // outgoing and tax and the current database user.
                        foreach (DataRow row in GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.AddOnlineDayclose(dtLastCashBookRecordDate), DataBase.DatabaseType.LocaleDatabase).Rows)
                            GlobalVars.WebTransfer.UpdateCashBook(0, dtLastCashBookRecordDate, "TL " + row["PaymentCategoryDesc"]
                                                                                    , Convert.ToDecimal(row["Amount"])
                                                                                    , decimal.Zero
                                                                                    , decimal.Zero
                                                                                    , GlobalVars.Setting.DatabaseUser
                                                                                    , Convert.ToInt32(row["ID_ContactPaymentCategory"])
                                                                                    , true);
                    }
                    else
                        GlobalVars.SQLCommand.addDayClose(dtLastCashBookRecordDate);

                    dtLastCashBookRecordDate = dtLastCashBookRecordDate.AddDays(1);
                }
                // Reloads so the inserted day totals and the new balances appear.
                GetData();
            }
		}

		private void btnShow_Click(object sender, System.EventArgs e)
		{
			GetData();
		}

		/// <summary>
		/// Runs after a row edit is committed. The grid row's index selects the DataTable row to
		/// save, and exceptions only show a message box.
		/// </summary>
		private void ugCashBook_AfterRowUpdate(object sender, Infragistics.Win.UltraWinGrid.RowEventArgs e)
		{
			try
			{
				UpdateCashBook(e.Row.Index);
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, Privitix.Languages.Resources.Error_Message + " ugtSell_ClickCellButton");
			}
		}

		/// <summary>
		/// Validates one DataTable row and writes it through the online or local UpdateCashBook,
		/// storing the returned id and record number back into the row. It returns true only when
		/// the row is saved. Each rejection shows a message, refreshes the grid and leaves IsDirty
		/// at 1.
		/// </summary>
		private bool UpdateCashBook(int RowNumber)
		{
            DataRow myRow = dsCashBook.Tables["CashBook"].Rows[RowNumber];
            int ID_CashBook = 0;
            Decimal dAmountIn = 0;
            Decimal dAmountOut = 0;
            Decimal dTax = 0;
            String strDesc = "";
            String strUser = "";
            int iRecordNr = 0;
            int? iID_ContactPaymentCategory = null;

            // Rows without a date are saved with today's date.
            DateTime dtRecordDate = DateTime.Today;
            // The lower date bound is read from the online book in online mode, else from the local command object.
            DateTime dtMaxRecordDate = GlobalVars.Setting.CashBookOnline ? GlobalVars.WebTransfer.CashBookLastRecordDate() : GlobalVars.SQLCommand.MaxRecordDate();

            // The row is flagged dirty before any check, and only a successful save clears the
            // flag again.
            myRow["IsDirty"] = 1;

            // -----------------------------------------
            // Zuweisung der Werte bzw. Standartwerte
            // -----------------------------------------
            if (!(Convert.IsDBNull(myRow["ID_CashBook"])))
                ID_CashBook = Convert.ToInt32(myRow["ID_CashBook"]);

            if (!(Convert.IsDBNull(myRow["amountIn"])))
                dAmountIn = Convert.ToDecimal(myRow["amountIn"]);

            if (!(Convert.IsDBNull(myRow["amountOut"])))
                dAmountOut = Convert.ToDecimal(myRow["amountOut"]);

            // ---------------------------------------
            // eingang XOR ausgang
            // ---------------------------------------
            if (dAmountIn != 0 && dAmountOut != 0)
            {
                // Entering both amounts is rejected: amountIn is zeroed, so with 50 in and 20 out
                // only 20 out remains, and nothing is saved in this pass.
                MessageBox.Show("Es wurden zwei Beträge angegeben. Der Eingang wird auf 0 gesetzt.", "Eingabefehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                myRow["amountIn"] = 0;
                ugCashBook.Refresh();
                return false;
            }
            if (dAmountIn == 0 && dAmountOut == 0)
            {
                // A row with neither amount, including two nulls, is not saved.
                MessageBox.Show("Es muss der Ausgang oder der Eingang > 0 sein.", "Eingabefehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                myRow["amountIn"] = 0;
                ugCashBook.Refresh();
                return false;
            }


            if (!(Convert.IsDBNull(myRow["RecordDate"])))
            {
                dtRecordDate = Convert.ToDateTime(myRow["RecordDate"]);
                // Dates after today are reset to today, and the row is not saved in this pass.
                if (dtRecordDate > DateTime.Today)
                {
                    MessageBox.Show("Das Datum kann nicht in der Zukunft liegen", "Eingabefehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    myRow["RecordDate"] = DateTime.Today;
                    ugCashBook.Refresh();
                    return false;
                }
            }

            if (!(Convert.IsDBNull(myRow["RecordDesc"])))
                strDesc = Convert.ToString(myRow["RecordDesc"]);

            // A null or empty user falls back to GlobalVars.Setting.DatabaseUser.
            if (!(Convert.IsDBNull(myRow["cUser"])) && Convert.ToString(myRow["cUser"]).Length > 0)
                strUser = Convert.ToString(myRow["cUser"]);
            else
                strUser = GlobalVars.Setting.DatabaseUser;

            if (!Convert.IsDBNull(myRow["RecordNr"]))
                iRecordNr = Convert.ToInt32(myRow["RecordNr"]);

            if (!(Convert.IsDBNull(myRow["tax"])))
                dTax = Convert.ToDecimal(myRow["tax"]);

            // The payment category stays null when the cell is DBNull, so both save calls receive
            // a nullable int.
            if(!(Convert.IsDBNull(myRow["ID_ContactPaymentCategory"])))
                iID_ContactPaymentCategory = Convert.ToInt32(myRow["ID_ContactPaymentCategory"]);

            // -----------------------------------------
            // Datum des Eintrages darf nicht kleiner als der größte Eintrag sein
            // -----------------------------------------
            if (dtMaxRecordDate <= dtRecordDate)
            {
                // Dates equal to the last booked date are accepted: with the last entry on the
                // 10th, an entry on the 10th is saved and one on the 9th is rejected below.
                int NewID_CashBook;
                // Only the local call takes iRecordNr. Either call returns the id that is written
                // back into the row.
                if (GlobalVars.Setting.CashBookOnline)
                {
                    // Bei Onlinekasse alle Einträge, auch bereits gesendete, aktualisieren
                    NewID_CashBook = GlobalVars.WebTransfer.UpdateCashBook(ID_CashBook, dtRecordDate, strDesc
                                                                            , dAmountIn, dAmountOut, dTax, strUser, iID_ContactPaymentCategory, false);
                }
                else
                    NewID_CashBook = GlobalVars.SQLCommand.UpdateCashBook(ID_CashBook, dtRecordDate, strDesc, iRecordNr, dAmountIn, dAmountOut, dTax, strUser, iID_ContactPaymentCategory);

                myRow["ID_CashBook"] = NewID_CashBook;
                // In both modes the new record number is read from GlobalVars.SQLCommand.RecordNr
                // after the save call.
                myRow["RecordNr"] = GlobalVars.SQLCommand.RecordNr;
                myRow["IsDirty"] = 0;

                return true;
            }
            else
            {
                // The message names the earliest date still allowed, in dd.MM.yyyy.
                MessageBox.Show("Änderung bzw. Anfügen eines Eintrages ist nur mit einem Datum ab " + dtMaxRecordDate.ToString("dd.MM.yyyy") + " möglich!", "Eingabefehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                ugCashBook.Refresh();
                return false;
            }
		}

        private void btnPrint_Click(object sender, EventArgs e)
        {
            // Previews ultraGridPrintDocument1, which prints ugCashBook one page wide. The grid's
            // InitializePrintPreview handler sets the header and footer.
            this.ultraPrintPreviewDialog1.ShowDialog(this);
        }

        /// <summary>
        /// setze Layout für die aktuelle Seite (Positionen, Farben u.s.w.)
        /// </summary>
        private void SetupLayout()
        {
            // Applies global colors and fonts, places the form on the configured monitor, and
            // hides the day close controls when DayCloseToCashBook is set. A failure is logged and
            // skips the rest of the styling.
            try
            {
                //Standartschriftart und Farbe
                this.BackColor = privitix.classes.GlobalVars.Setting.BackColor;

                dtStartDate.Format = DateTimePickerFormat.Custom;
                dtStartDate.CustomFormat = "dd.MM.yyyy";
                dtEndDate.Format = DateTimePickerFormat.Custom;
                dtEndDate.CustomFormat = "dd.MM.yyyy";

                Screen[] screens = Screen.AllScreens;
                // GlobalVars.MonitorIndex selects the screen. An index past Screen.AllScreens
                // throws, and the catch below logs it.
                Rectangle bounds = screens[classes.GlobalVars.MonitorIndex].Bounds;
                this.Location = bounds.Location;
                this.Left = bounds.Left;
                this.Top = bounds.Top;
                this.Width = classes.GlobalVars.MainFormWidth;
                // The size comes from the stored main form size, made 25 pixels taller.
                this.Height = classes.GlobalVars.MainFormHeight + 25;


                //Schriftart/-farbe Buttons
                foreach (System.Windows.Forms.Control oControl in this.Controls)
                {
                    if (oControl is Button)
                    {
                        Button oButton = (Button)oControl;
                        oButton.ForeColor = privitix.classes.GlobalVars.Setting.ButtonForeColor;
                        oButton.BackColor = privitix.classes.GlobalVars.Setting.ButtonBackColor;
                        oButton.Font = privitix.classes.GlobalVars.Setting.ButtonFont;
                        oButton.FlatStyle = FlatStyle.Flat;
                    }
                    else if (oControl is Label && oControl.Name != "lblHeader" || oControl is TextBox || oControl is ComboBox || oControl is DateTimePicker)
                    {
                        oControl.ForeColor = privitix.classes.GlobalVars.Setting.DefaultForeColor;
                        // Each control gets a new Font built from the default form font's family
                        // and size only, so that font's style is not carried over.
                        oControl.Font = new Font(privitix.classes.GlobalVars.Setting.DefaultFormFont.FontFamily,
                                                        privitix.classes.GlobalVars.Setting.DefaultFormFont.Size);
                        oControl.BackColor = privitix.classes.GlobalVars.Setting.BackColor;
                    }
                    else
                    {
                        oControl.BackColor = privitix.classes.GlobalVars.Setting.BackColor;
                        oControl.ForeColor = privitix.classes.GlobalVars.Setting.DefaultForeColor;

                    }
                }
                //Schriftart/-farbe Footerbuttons
                foreach (System.Windows.Forms.Control oControl in pnlFooter.Controls)
                {
                    if (oControl is Button)
                    {
                        Button oButton = (Button)oControl;
                        oButton.ForeColor = privitix.classes.GlobalVars.Setting.ButtonForeColor;
                        oButton.BackColor = privitix.classes.GlobalVars.Setting.ButtonBackColor;
                        oButton.Font = privitix.classes.GlobalVars.Setting.ButtonFont;
                        oButton.FlatStyle = FlatStyle.Flat;
                        oButton.BackgroundImageLayout = ImageLayout.Zoom;
                    }
                    else
                    {
                        oControl.BackColor = privitix.classes.GlobalVars.Setting.BackColor;
                        oControl.ForeColor = privitix.classes.GlobalVars.Setting.DefaultForeColor;
                    }
                }

                // When the DayCloseToCashBook setting is on, the manual day close picker, label
                // and button are hidden.
                if (GlobalVars.Setting.DayCloseToCashBook)
                {
                    btnDayClose.Visible = false;
                    lblDayClose.Visible = false;
                    dtDayClose.Visible = false;
                }

                // The close and print buttons show images instead of text, zoomed by the
                // BackgroundImageLayout set above.
                btnCancel.Text = string.Empty;
                btnCancel.BackgroundImage = Privitix.Languages.Resources.imgCheck;

                btnPrint.Text = string.Empty;
                btnPrint.BackgroundImage = Privitix.Languages.Resources.imgPrint;

            }
            catch (Exception err)
            {
                privitix.classes.Log.LogError(err, this.Name + ".SetupLayout", true);
            }
        }

        private void SetupPrint(CancelablePrintEventArgs e)
        {
            // Shared by print and preview so both get the same margins, header and footer.
            // PrintDocument margins are in hundredths of an inch, so 20 is 0.2 inch and the left
            // margin 0.4 inch.
            e.PrintDocument.DefaultPageSettings.Margins.Bottom = 20;
            e.PrintDocument.DefaultPageSettings.Margins.Top = 20;
            e.PrintDocument.DefaultPageSettings.Margins.Left = 40;
            e.PrintDocument.DefaultPageSettings.Margins.Right = 20;

            // die Zeile, die am Anfang, bzw. am Ende einer Seite gedruckt werden soll, also hier die Header und Footer Zeile
            e.DefaultLogicalPageLayoutInfo.PageHeader = "Kassabuch " + GlobalVars.Setting.RestaurantDesc + " " + dtStartDate.Value.ToString("dd.MM.yyyy") + " bis " + dtEndDate.Value.ToString("dd.MM.yyyy");
            // The header text above names the restaurant and the shown date range in dd.MM.yyyy.
            e.DefaultLogicalPageLayoutInfo.PageHeaderHeight = 40;
            e.DefaultLogicalPageLayoutInfo.PageHeaderAppearance.FontData.Bold = DefaultableBoolean.True;
            e.DefaultLogicalPageLayoutInfo.PageHeaderAppearance.TextHAlign = Infragistics.Win.HAlign.Center;
            e.DefaultLogicalPageLayoutInfo.PageHeaderAppearance.FontData.SizeInPoints = 14;

            e.DefaultLogicalPageLayoutInfo.PageFooterHeight = 120;
            // The footer leaves room for a signature, then prints the day of printing rather than
            // the end of the range.
            e.DefaultLogicalPageLayoutInfo.PageFooter = "Unterschrift:_____________________________\n\n\n" + DateTime.Today.ToString("dd.MM.yyyy");
            e.DefaultLogicalPageLayoutInfo.PageFooterAppearance.FontData.SizeInPoints = 12;
        }

        private void ugCashBook_InitializePrint(object sender, CancelablePrintEventArgs e)
        {
            SetupPrint(e);
        }

        private void ugCashBook_InitializePrintPreview(object sender, CancelablePrintPreviewEventArgs e)
        {
            SetupPrint(e);                
        }

        private void ugCashBook_AfterRowActivate(object sender, EventArgs e)
        {
            // A grid row whose index lies past the table's last row has no DataTable row yet, so
            // editing is allowed and the lookup below is skipped.
            if (ugCashBook.ActiveRow.Index > dsCashBook.Tables["CashBook"].Rows.Count - 1)
            {
                ugCashBook.DisplayLayout.Override.AllowUpdate = DefaultableBoolean.True;
                return;
            }

            DataRow oRow = dsCashBook.Tables["CashBook"].Rows[ugCashBook.ActiveRow.Index];
            // Existing rows are editable only when both ID_Online and AllowUpdate are DBNull; a
            // value in either locks them. AllowUpdate is a grid-wide setting, so it is switched
            // again on every row activation.
            if (Convert.IsDBNull(oRow["ID_Online"]) && Convert.IsDBNull(oRow["AllowUpdate"]))
                ugCashBook.DisplayLayout.Override.AllowUpdate = DefaultableBoolean.True;
            else
                ugCashBook.DisplayLayout.Override.AllowUpdate = DefaultableBoolean.False;

        }

        private void cmdCalculate_Click(object sender, EventArgs e)
        {
            frmCashCalculate oCalculateDialog = new frmCashCalculate();
            // The dialog is modal, and GetData runs after it closes so its changes show up.
            oCalculateDialog.ShowDialog();
            GetData();
        }

        private void ultraGridPrintDocument1_PagePrinting(object sender, Infragistics.Win.Printing.PagePrintingEventArgs e)
        {

        }

        private void ultraPrintPreviewDialog1_PageSetupDialogDisplaying(object sender, Infragistics.Win.Printing.PageSetupDialogDisplayingEventArgs e)
        {

        }

        private void frmCashBook_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closes database connections through GlobalVars.DataBase whenever the form closes.
            GlobalVars.DataBase.CloseConnections(2);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Rows are already saved one by one in AfterRowUpdate, so this button only disposes
            // the form.
            Dispose();
        }

		#endregion
    }
}
