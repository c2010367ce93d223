/*
 * Shows, previews and prints per-item sales totals for a date range in an Infragistics grid.
 * getData runs when the form loads and on each button click: it queries sales rows between the two
 * picker dates, fills each row's description and number from the local item list, and binds the
 * table to the grid. Sales come from the central database when m_transferdata is set and from the
 * local connection otherwise. The grid's InitializeLayout handler sets captions, formats, hidden
 * id columns and two sum footers, and both print events share SetupPrint. Only the "anzeigen"
 * button clears m_transferdata, so printing reuses whichever source was chosen last.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.OleDb;
 

using privitix.classes;

namespace privitix
{
	public class frmMenueStat : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnPrint;
        private System.Windows.Forms.Button btnShow;
        private System.Windows.Forms.DateTimePicker dtEndDate;
        private System.Windows.Forms.DateTimePicker dtStartDate;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
        /// <summary>
        /// Holds the single "MenueStat" table, which is reused across refreshes and bound to the
        /// grid.
        /// </summary>
        private System.Data.DataSet dsMenueStat = new System.Data.DataSet();
        /// <summary>
        /// When true, getData reads sales from the central connection; bnt_ShowTransfer_Click sets
        /// it and btnShow_Click clears it.
        /// </summary>
        private bool m_transferdata;
        private Infragistics.Win.UltraWinGrid.UltraGrid ugMenueStat;
        private Infragistics.Win.Printing.UltraPrintPreviewDialog ultraPrintPreviewDialog1;
        private Infragistics.Win.UltraWinGrid.UltraGridPrintDocument ultraGridPrintDocument1;
        private Infragistics.Win.UltraWinCalcManager.UltraCalcManager ultraCalcManager1;
        private Button bnt_ShowTransfer;
	 
		private System.ComponentModel.IContainer components = null;


		public frmMenueStat()
		{
		 

			InitializeComponent();

		  


		}
        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

         #region Windows Form Designer generated code
        /// <summary>
        /// Chains the print document to the grid and the preview dialog to that document, so
        /// ShowDialog previews the grid as SetupPrint lays it out.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btnPrint = new System.Windows.Forms.Button();
            this.btnShow = new System.Windows.Forms.Button();
            this.dtEndDate = new System.Windows.Forms.DateTimePicker();
            this.dtStartDate = new System.Windows.Forms.DateTimePicker();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.ugMenueStat = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.ultraCalcManager1 = new Infragistics.Win.UltraWinCalcManager.UltraCalcManager(this.components);
            this.ultraPrintPreviewDialog1 = new Infragistics.Win.Printing.UltraPrintPreviewDialog(this.components);
            this.ultraGridPrintDocument1 = new Infragistics.Win.UltraWinGrid.UltraGridPrintDocument(this.components);
            this.bnt_ShowTransfer = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.ugMenueStat)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraCalcManager1)).BeginInit();
            this.SuspendLayout();
            // 
            // btnPrint
            // 
            this.btnPrint.Location = new System.Drawing.Point(578, 562);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(56, 24);
            this.btnPrint.TabIndex = 19;
            this.btnPrint.Text = "drucken";
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            // 
            // btnShow
            // 
            this.btnShow.Location = new System.Drawing.Point(5, 562);
            this.btnShow.Name = "btnShow";
            this.btnShow.Size = new System.Drawing.Size(120, 24);
            this.btnShow.TabIndex = 18;
            this.btnShow.Text = "anzeigen";
            this.btnShow.Click += new System.EventHandler(this.btnShow_Click);
            // 
            // dtEndDate
            // 
            this.dtEndDate.CalendarFont = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dtEndDate.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dtEndDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtEndDate.Location = new System.Drawing.Point(392, 8);
            this.dtEndDate.Name = "dtEndDate";
            this.dtEndDate.Size = new System.Drawing.Size(128, 27);
            this.dtEndDate.TabIndex = 17;
            this.dtEndDate.Value = new System.DateTime(2011, 12, 2, 16, 22, 34, 0);
            // 
            // dtStartDate
            // 
            this.dtStartDate.CustomFormat = "dd.MM.yyyy";
            this.dtStartDate.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dtStartDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtStartDate.Location = new System.Drawing.Point(224, 8);
            this.dtStartDate.Name = "dtStartDate";
            this.dtStartDate.Size = new System.Drawing.Size(128, 27);
            this.dtStartDate.TabIndex = 16;
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(352, 8);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(40, 32);
            this.label2.TabIndex = 15;
            this.label2.Text = "bis";
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(208, 32);
            this.label1.TabIndex = 14;
            this.label1.Text = "Artikelstatistik vom";
            // 
            // ugMenueStat
            // 
            this.ugMenueStat.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ugMenueStat.CalcManager = this.ultraCalcManager1;
            this.ugMenueStat.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
            this.ugMenueStat.DisplayLayout.InterBandSpacing = 0;
            this.ugMenueStat.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.No;
            this.ugMenueStat.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            this.ugMenueStat.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.False;
            this.ugMenueStat.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ugMenueStat.Location = new System.Drawing.Point(0, 50);
            this.ugMenueStat.Name = "ugMenueStat";
            this.ugMenueStat.Size = new System.Drawing.Size(640, 478);
            this.ugMenueStat.TabIndex = 20;
            this.ugMenueStat.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ugMenueStat_InitializeLayout);
            this.ugMenueStat.InitializePrintPreview += new Infragistics.Win.UltraWinGrid.InitializePrintPreviewEventHandler(this.ugMenueStat_InitializePrintPreview);
            this.ugMenueStat.InitializePrint += new Infragistics.Win.UltraWinGrid.InitializePrintEventHandler(this.ugMenueStat_InitializePrint);
            // 
            // ultraCalcManager1
            // 
            this.ultraCalcManager1.ContainingControl = this;
            // 
            // ultraPrintPreviewDialog1
            // 
            this.ultraPrintPreviewDialog1.Document = this.ultraGridPrintDocument1;
            this.ultraPrintPreviewDialog1.Name = "ultraPrintPreviewDialog1";
            // 
            // ultraGridPrintDocument1
            // 
            this.ultraGridPrintDocument1.FitWidthToPages = 1;
            this.ultraGridPrintDocument1.Footer.TextCenter = "";
            this.ultraGridPrintDocument1.Grid = this.ugMenueStat;
            // 
            // bnt_ShowTransfer
            // 
            this.bnt_ShowTransfer.Location = new System.Drawing.Point(131, 562);
            this.bnt_ShowTransfer.Name = "bnt_ShowTransfer";
            this.bnt_ShowTransfer.Size = new System.Drawing.Size(152, 24);
            this.bnt_ShowTransfer.TabIndex = 21;
            this.bnt_ShowTransfer.Text = "alle Kassen anzeigen";
            this.bnt_ShowTransfer.Click += new System.EventHandler(this.bnt_ShowTransfer_Click);
            // 
            // frmMenueStat
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.Snow;
            this.ClientSize = new System.Drawing.Size(648, 598);
            this.Controls.Add(this.bnt_ShowTransfer);
            this.Controls.Add(this.ugMenueStat);
            this.Controls.Add(this.btnPrint);
            this.Controls.Add(this.btnShow);
            this.Controls.Add(this.dtEndDate);
            this.Controls.Add(this.dtStartDate);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "frmMenueStat";
            this.Text = "Artikelstatistik";
            this.Load += new System.EventHandler(this.frmMenueStat_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ugMenueStat)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraCalcManager1)).EndInit();
            this.ResumeLayout(false);

		}
        #endregion

        #region createOwnUltraGrid
        private void frmMenueStat_Load(object sender, System.EventArgs e)
        {
            // Both pickers start at today, so the first query asks for a single day.
            dtStartDate.Value = System.DateTime.Today;
            dtEndDate.Value = System.DateTime.Today;
            getData();
        }

        private void getData()
        {
            // On the first call the set has no tables and Fill creates "MenueStat"; after that,
            // clearing first stops Fill from adding the new rows on top of the previous result.
            if (dsMenueStat.Tables.Count > 0) dsMenueStat.Tables["MenueStat"].Clear();
            // The adapter is given a connection rather than opening one, so the source depends
            // only on m_transferdata at the time of the call.
            OleDbDataAdapter dataAdapter = new OleDbDataAdapter(GlobalVars.SQLCommand.SQLMenueStat(dtStartDate.Value, dtEndDate.Value), (this.m_transferdata) ? GlobalVars.DataBase.CentralDBConnection : GlobalVars.DataBase.Connection);
            dataAdapter.Fill(dsMenueStat, "MenueStat");

            // The item list is always read from the local connection, even when the sales rows
            // come from the central database.
            OleDbDataAdapter dataAdapterMenue = new OleDbDataAdapter(GlobalVars.SQLCommand.AllItems(true, false, "0", false), GlobalVars.DataBase.Connection);
            System.Data.DataTable dt = new System.Data.DataTable();
            dataAdapterMenue.Fill(dt);

            for (int i = 0; i < dsMenueStat.Tables["MenueStat"].Rows.Count; ++i)
            {
                // Matches on both item id and sell type; for example, id 12 and SoldType "A" give
                // the filter ID_BuffetMenue=12 AND SellType='A'. Only the first match is used, and
                // a row with no match keeps the values its query returned.
                System.Data.DataRow[] row = dt.Select("ID_BuffetMenue=" + dsMenueStat.Tables["MenueStat"].Rows[i]["ID_BuffetMenue"].ToString() + " AND SellType='" + dsMenueStat.Tables["MenueStat"].Rows[i]["SoldType"].ToString() + "'");
                if (row.Length > 0)
                {
                    dsMenueStat.Tables["MenueStat"].Rows[i]["MenueDesc"] = row[0]["MenueDesc"].ToString();
                    dsMenueStat.Tables["MenueStat"].Rows[i]["Nr"] = row[0]["MenueNr"].ToString();
                    // Marks the filled-in description and number as accepted, so the table carries
                    // no pending edits when it is bound.
                    dsMenueStat.Tables["MenueStat"].AcceptChanges();
                }
            }

            // Binding the grid raises InitializeLayout, which expects the columns Amount, Nr,
            // MenueDesc, Price, ID_BuffetMenue and SoldType to exist.
            this.ugMenueStat.DataSource = dsMenueStat;
            this.ugMenueStat.DataMember = "MenueStat";
        }

		// Event ocurring in the InitializeLayout event for the UltraWinGrid
		private void ugMenueStat_InitializeLayout(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
		{
			// Appearance for grid
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();

			appearance1.BackColor = Color.Snow;

			// Define style for rows
			appearance2.BackColor = Color.Snow;
			appearance2.FontData.Bold = Infragistics.Win.DefaultableBoolean.False;
			appearance2.FontData.Name = "Verdana";
			appearance2.ForeColor = Color.Black;
			appearance2.TextHAlign = Infragistics.Win.HAlign.Center;
			appearance2.TextVAlign = Infragistics.Win.VAlign.Middle;

			// Define style for alternate rows
			appearance3.BackColor = Color.LightGray;
            appearance3.FontData.Bold = Infragistics.Win.DefaultableBoolean.False;
			appearance3.FontData.Name = "Verdana";
			appearance3.ForeColor = Color.Black;
			appearance3.TextHAlign = Infragistics.Win.HAlign.Center;
			appearance3.TextVAlign = Infragistics.Win.VAlign.Middle;

			// Apply grid-wide appearances
			this.ugMenueStat.DisplayLayout.Appearance = appearance1;
			this.ugMenueStat.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
			this.ugMenueStat.DisplayLayout.Override.RowAppearance = appearance2;
			this.ugMenueStat.DisplayLayout.Override.RowAlternateAppearance = appearance3;

            // Row height comes from the global settings rather than a fixed value.
            this.ugMenueStat.DisplayLayout.Override.DefaultRowHeight = GlobalVars.Setting.GridRowHeight;
			this.ugMenueStat.DisplayLayout.Override.RowSpacingAfter = 1;
			this.ugMenueStat.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.FixedAddRowOnTop;
			this.ugMenueStat.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
			this.ugMenueStat.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.MultiBand;

			// Format bands
			Infragistics.Win.UltraWinGrid.UltraGridBand gridBand = this.ugMenueStat.DisplayLayout.Bands[0];

			//define headers
			gridBand.Columns["Amount"].Header.Caption = "Stück";
            gridBand.Columns["Nr"].Header.Caption = "Artikelnr";
			gridBand.Columns["MenueDesc"].Header.Caption = "Artikel";
			gridBand.Columns["Price"].Header.Caption = "Umsatz";

			// Align number columns to right
			gridBand.Columns["Price"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
			gridBand.Columns["Amount"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
			gridBand.Columns["MenueDesc"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;

			//hide ID fields
			gridBand.Columns["ID_BuffetMenue"].Hidden = true;
            gridBand.Columns["SoldType"].Hidden = true;

			//format numbers
			gridBand.Columns["Amount"].Format = "#,##0.00";
			gridBand.Columns["Price"].Format = "#,##0.00";

			// Add footers/summaries if not already done - use 2 columns
			if(!gridBand.Summaries.Exists("sumAmount")) 
			{
        		// Both summaries are added together, so checking only "sumAmount" also covers
        		// "sumPrice" when the layout runs again after a rebind.
        		gridBand.Summaries.Add("sumAmount", @"sum( [Amount] )", Infragistics.Win.UltraWinGrid.SummaryPosition.UseSummaryPositionColumn, gridBand.Columns["Amount"]); 
        		gridBand.Summaries.Add("sumPrice", @"sum( [Price] )", Infragistics.Win.UltraWinGrid.SummaryPosition.UseSummaryPositionColumn, gridBand.Columns["Price"]); 
			} 

            Infragistics.Win.Appearance footerAppear = new Infragistics.Win.Appearance();
            footerAppear.TextHAlign = Infragistics.Win.HAlign.Right;

			// Define appearance for footers
			footerAppear.BackColor = Color.Snow;
			footerAppear.FontData.Bold = Infragistics.Win.DefaultableBoolean.True;
			footerAppear.FontData.Name = "Verdana";
			footerAppear.ForeColor = Color.Black;
			footerAppear.TextVAlign = Infragistics.Win.VAlign.Middle;

			// Set display format for footers and apply apperance
			for (int j = 0; j < 2; j++)
			{
				// Indexes 0 and 1 are the two sums added above; with an invariant culture a total
				// of 1234.5 displays as 1,234.50.
				gridBand.Summaries[j].DisplayFormat = "{0:#,##0.00}";
				gridBand.Summaries[j].Appearance = footerAppear;
			}

			// Set cell padding and spacing to 0
			e.Layout.Override.CellPadding = 0;
			e.Layout.Override.CellSpacing = 0;

			// Layout footers
			gridBand.SummaryFooterCaption = "Zusammenfassung";
		}
		#endregion

        private void btnShow_Click(object sender, EventArgs e)
        {
            this.m_transferdata = false;
            getData();
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            // Reloads before previewing, so the printout matches the current picker dates and the
            // last chosen data source.
            getData();
            this.ultraPrintPreviewDialog1.ShowDialog(this);
        }

        /// <summary>
        /// Called for both the printing and the preview event, so the preview shows the same
        /// margins, header and footer as the printed page.
        /// </summary>
        private void SetupPrint(Infragistics.Win.UltraWinGrid.CancelablePrintEventArgs e)
        {
            // modify print document settings
            e.PrintDocument.DefaultPageSettings.Margins.Bottom = 20;
            e.PrintDocument.DefaultPageSettings.Margins.Top = 20;
            e.PrintDocument.DefaultPageSettings.Margins.Left = 40;
            e.PrintDocument.DefaultPageSettings.Margins.Right = 20;
            // define static header
            e.DefaultLogicalPageLayoutInfo.PageHeader = "Artikelstatistik " + GlobalVars.Setting.RestaurantDesc + " " + dtStartDate.Value.ToString("dd.MM.yyyy") + " bis " + dtEndDate.Value.ToString("dd.MM.yyyy");
            e.DefaultLogicalPageLayoutInfo.PageHeaderHeight = 40;
            e.DefaultLogicalPageLayoutInfo.PageHeaderAppearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.True;
            e.DefaultLogicalPageLayoutInfo.PageHeaderAppearance.TextHAlign = Infragistics.Win.HAlign.Center;
            e.DefaultLogicalPageLayoutInfo.PageHeaderAppearance.FontData.SizeInPoints = 14;

            // define static footer
            e.DefaultLogicalPageLayoutInfo.PageFooterHeight = 120;
            // A signature line, three line breaks and the date the page is printed; this date is
            // today, not the end of the selected range.
            e.DefaultLogicalPageLayoutInfo.PageFooter = "Unterschrift:_____________________________\n\n\n" + System.DateTime.Today.ToString("dd.MM.yyyy");
            e.DefaultLogicalPageLayoutInfo.PageFooterAppearance.FontData.SizeInPoints = 12;
        }

        private void ugMenueStat_InitializePrint(object sender, Infragistics.Win.UltraWinGrid.CancelablePrintEventArgs e)
        {
            // Applies the shared page settings before the grid prints.
            SetupPrint(e);
        }

        private void ugMenueStat_InitializePrintPreview(object sender, Infragistics.Win.UltraWinGrid.CancelablePrintPreviewEventArgs e)
        {
            // Applies the same settings when the preview is built.
            SetupPrint(e);
        }

        private void bnt_ShowTransfer_Click(object sender, EventArgs e)
        {
            // When the transfer setting is off, the flag is left as it is and the refresh uses the
            // source chosen before, which is the local one unless the flag was set earlier.
            if (GlobalVars.Setting.Transfer)
            {
                this.m_transferdata = true;
            }
            getData();
        }
    }
}
