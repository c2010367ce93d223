/*
 * Runs a cash count in a grid: loading reads the stored Euro denomination rows for the current
 * date and, if none come back, first inserts one row per coin and note. The user enters how many
 * of each denomination are on hand. The calc manager multiplies count by value per row, and footer
 * summaries show the counted total, the voucher amount, the total including vouchers, the cash
 * book target and the shortfall. The target (balance) and the voucher amount (varamo) are written
 * into the summary formulas as literal numbers, so those summaries must exist before getData or
 * txtVarAmount_TextChanged set the formulas. Closing shows a print preview, then saves the count
 * and disposes the form.
 */
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;
using Infragistics.Win.UltraWinCalcManager;
using Infragistics.Win.Printing;
using System;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using privitix.classes;

namespace privitix
{
	/// <summary>
	/// Summary description for frmCashCalculate.
	/// </summary>
	public class frmCashCalculate : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Cash book target read in getData; it is subtracted from the counted total, both in the
		/// shortfall summary and in the sum that gets saved.
		/// </summary>
		private decimal balance = 0;
		/// <summary>
		/// Voucher amount parsed from txtVarAmount; it starts at 0 to match the box's initial text
		/// "0,00".
		/// </summary>
		private decimal varamo = 0;

		private Infragistics.Win.UltraWinGrid.UltraGrid ugCashCalc;

		private Infragistics.Win.UltraWinCalcManager.UltraCalcManager ultraCalcManager1;
		private System.Windows.Forms.Label lblHeader;
		private Infragistics.Win.UltraWinGrid.UltraGridPrintDocument ultraGridPrintDocument1;
		private Infragistics.Win.Printing.UltraPrintPreviewDialog ultraPrintPreviewDialog1;
		private System.Windows.Forms.Button btnPrint;
		private System.Windows.Forms.TextBox txtVarAmount;
		private System.Windows.Forms.Label lblB;
		/// <summary>
		/// Set when the form is constructed, not when the count is closed; this is the time passed
		/// to SaveCashierClose.
		/// </summary>
		private System.DateTime startclosetime = DateTime.Now;
		/// <summary>
		/// Parallel to EUROBANKNOTES: entry i describes denomination i, so both arrays must keep
		/// the same length (15) and order.
		/// </summary>
		private string[] EUROBANKNOTEDESC = {"Cent Münzen","Cent Münzen","Cent Münzen","Cent Münzen","Cent Münzen","Cent Münzen","€-Münzen", "€-Münzen","€-Scheine","€-Scheine","€-Scheine","€-Scheine","€-Scheine","€-Scheine","€-Scheine"};
		private double[] EUROBANKNOTES = {0.01,0.02,0.05,0.10,0.20,0.50,1,2,5,10,20,50,100,200,500};
		/// <summary>
		/// Holds the single "EuroNotes" table bound to the grid; btnPrint_Click reads it back as
		/// Tables[0].
		/// </summary>
		private System.Data.DataSet dsCashCalc = new DataSet();


		public frmCashCalculate()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.ugCashCalc = new Infragistics.Win.UltraWinGrid.UltraGrid();
			this.ultraCalcManager1 = new Infragistics.Win.UltraWinCalcManager.UltraCalcManager(this.components);
			this.lblHeader = new System.Windows.Forms.Label();
			this.ultraGridPrintDocument1 = new Infragistics.Win.UltraWinGrid.UltraGridPrintDocument(this.components);
			this.ultraPrintPreviewDialog1 = new Infragistics.Win.Printing.UltraPrintPreviewDialog(this.components);
			this.btnPrint = new System.Windows.Forms.Button();
			this.lblB = new System.Windows.Forms.Label();
			this.txtVarAmount = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.ugCashCalc)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraCalcManager1)).BeginInit();
			this.SuspendLayout();
			// 
			// ugCashCalc
			// 
			this.ugCashCalc.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.ugCashCalc.CalcManager = this.ultraCalcManager1;
			this.ugCashCalc.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
			this.ugCashCalc.DisplayLayout.InterBandSpacing = 0;
			this.ugCashCalc.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.Yes;
			this.ugCashCalc.Font = new System.Drawing.Font("Verdana", 8.25F);

			this.ugCashCalc.Location = new System.Drawing.Point(8, 88);
			this.ugCashCalc.Name = "ugCashCalc";
			this.ugCashCalc.Size = new System.Drawing.Size(656, 472);
			this.ugCashCalc.TabIndex = 7;
			this.ugCashCalc.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ugCashCalc_InitializeLayout);
			this.ugCashCalc.InitializePrintPreview += new Infragistics.Win.UltraWinGrid.InitializePrintPreviewEventHandler(this.ugCashCalc_InitializePrintPreview);
			this.ugCashCalc.InitializePrint += new Infragistics.Win.UltraWinGrid.InitializePrintEventHandler(this.ugCashCalc_InitializePrint);
			this.ugCashCalc.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ugCashCalc_KeyUp);
			// 
			// ultraCalcManager1
			// 
			this.ultraCalcManager1.ContainingControl = this;
			// 
			// lblHeader
			// 
			this.lblHeader.Font = new System.Drawing.Font("Verdana", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblHeader.Location = new System.Drawing.Point(8, 8);
			this.lblHeader.Name = "lblHeader";
			this.lblHeader.Size = new System.Drawing.Size(648, 48);
			this.lblHeader.TabIndex = 8;
			// 
			// ultraGridPrintDocument1
			// 
			this.ultraGridPrintDocument1.Grid = this.ugCashCalc;
			// 
			// ultraPrintPreviewDialog1
			// 
			this.ultraPrintPreviewDialog1.Document = this.ultraGridPrintDocument1;
			this.ultraPrintPreviewDialog1.Name = "ultraPrintPreviewDialog1";
			// 
			// btnPrint
			// 
			this.btnPrint.Location = new System.Drawing.Point(488, 568);
			this.btnPrint.Name = "btnPrint";
			this.btnPrint.Size = new System.Drawing.Size(176, 24);
			this.btnPrint.TabIndex = 14;
			this.btnPrint.Text = "abschließen";
			this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
			// 
			// lblB
			// 
			this.lblB.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblB.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblB.Location = new System.Drawing.Point(328, 56);
			this.lblB.Name = "lblB";
			this.lblB.Size = new System.Drawing.Size(216, 24);

			this.lblB.TabIndex = 15;
			this.lblB.Text = "eingenommene Bons (€):";

			// 
			// txtVarAmount
			// 
			this.txtVarAmount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.txtVarAmount.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtVarAmount.Location = new System.Drawing.Point(560, 56);
			this.txtVarAmount.Name = "txtVarAmount";
			this.txtVarAmount.Size = new System.Drawing.Size(96, 26);
			this.txtVarAmount.TabIndex = 16;
			this.txtVarAmount.Text = "0,00";
			this.txtVarAmount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.txtVarAmount.TextChanged += new System.EventHandler(this.txtVarAmount_TextChanged);
		
			// 
			// frmCashCalculate
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.Snow;
			this.ClientSize = new System.Drawing.Size(680, 598);
			this.Controls.Add(this.txtVarAmount);
			this.Controls.Add(this.lblB);
			this.Controls.Add(this.btnPrint);
			this.Controls.Add(this.lblHeader);
			this.Controls.Add(this.ugCashCalc);

			this.Name = "frmCashCalculate";
			this.Text = "Kassasturz";
			this.Load += new System.EventHandler(this.frmCashCalculate_Load);
			((System.ComponentModel.ISupportInitialize)(this.ugCashCalc)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraCalcManager1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void frmCashCalculate_Load(object sender, System.EventArgs e)
		{
			lblHeader.Text = "Kassasturz: "+DateTime.Now.ToString("dd.MM.yyyy HH:mm");
			getData();
		}
		public void getData()
		{
			String sql = "";
			// On a repeated call the existing table is emptied, so Fill does not add today's rows
			// a second time; on the first call there is no table yet.
			if(dsCashCalc.Tables.Count > 0)
				dsCashCalc.Tables["EuroNotes"].Clear();
			sql = privitix.classes.GlobalVars.SQLCommand.SQLEuroNotes(DateTime.Now);
			OleDbDataAdapter dataAdapter3 = new OleDbDataAdapter(sql, privitix.classes.GlobalVars.DataBase.SendConnection);
			dataAdapter3.Fill(dsCashCalc, "EuroNotes");
			// With no rows for today, the empty table is dropped, initCashCalc inserts the
			// denomination rows, and the same SQL fills a fresh table.
			if(dsCashCalc.Tables["EuroNotes"].Rows.Count==0)
			{
				this.dsCashCalc.Tables.Remove("EuroNotes");
				this.initCashCalc();
				OleDbDataAdapter dataAdapter2 = new OleDbDataAdapter(sql, privitix.classes.GlobalVars.DataBase.SendConnection);
				dataAdapter2.Fill(dsCashCalc, "EuroNotes");
			}

			// Binding the data source raises InitializeLayout, which creates the summaries that
			// the following lines look up by key.
			ugCashCalc.DataSource = dsCashCalc;
			ugCashCalc.DataMember = "EuroNotes";
			// The start of the following day is passed as the cut-off date.
			balance = privitix.classes.GlobalVars.SQLCommand.CashBookBalance(DateTime.Today.AddDays(1), null);
			// The calc manager expects a period as the decimal separator, but decimal.ToString
			// follows the current culture and may write a comma. For example, 1234,5 becomes
			// "(1234.5)".
			ugCashCalc.DisplayLayout.Bands[0].Summaries["balance"].Formula = "(" + balance.ToString().Replace(",",".") + ")";
			// The shortfall here ignores vouchers. With 980 counted and a balance of 1000 it shows
			// -20; txtVarAmount_TextChanged rebuilds it with vouchers included.
			ugCashCalc.DisplayLayout.Bands[0].Summaries["deficiency"].Formula = "(sum( [sumval] )-" + balance.ToString().Replace(",", ".")+")";
			ugCashCalc.DisplayLayout.Bands[0].Summaries["sumvar"].Formula = "(" + varamo.ToString().Replace(",", ".") + ")";
			ugCashCalc.DisplayLayout.Bands[0].Summaries["sumvalvar"].Formula = "(sum( [sumval] )+" + varamo.ToString().Replace(",",".") + ")";
		}
		/// <summary>
		/// Runs whenever the grid's layout is initialised from a data source. The Exists check
		/// keeps the unbound column and the summaries from being added twice when that happens
		/// again.
		/// </summary>
		private void ugCashCalc_InitializeLayout(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
		{
			UltraGridBand oBand = e.Layout.Bands[0];
			Infragistics.Win.Appearance summaryAppearance2 = new Infragistics.Win.Appearance();
			summaryAppearance2.TextHAlign = Infragistics.Win.HAlign.Right;
			summaryAppearance2.BackColor = System.Drawing.Color.Snow;
			summaryAppearance2.FontData.Bold = Infragistics.Win.DefaultableBoolean.True;
			summaryAppearance2.FontData.Name = "Verdana";
			summaryAppearance2.ForeColor = System.Drawing.Color.Black;
			summaryAppearance2.TextVAlign = Infragistics.Win.VAlign.Middle;
			Infragistics.Win.Appearance summaryAppearance3 = new Infragistics.Win.Appearance();
			summaryAppearance3.TextHAlign = Infragistics.Win.HAlign.Right;
			summaryAppearance3.BackColor = System.Drawing.Color.Snow;
			summaryAppearance3.FontData.Name = "Verdana";
			summaryAppearance3.ForeColor = System.Drawing.Color.Black;
			summaryAppearance3.TextVAlign = Infragistics.Win.VAlign.Middle;
			summaryAppearance3.ForeColorDisabled = System.Drawing.Color.SteelBlue;
			Infragistics.Win.Appearance textVAppearance = new Infragistics.Win.Appearance();
			textVAppearance.BackColor = System.Drawing.Color.Snow;
			textVAppearance.FontData.Name = "Verdana";
			textVAppearance.ForeColor = System.Drawing.Color.Black;
			textVAppearance.TextVAlign = Infragistics.Win.VAlign.Middle;
			// The three widths add up to 7/8 of the grid width. ResizeAllColumns then scales the
			// columns to fit.
			oBand.Columns["CashValue"].Width=this.ugCashCalc.Width/8;
			oBand.Columns["CashDesc"].Width=this.ugCashCalc.Width/2;
			oBand.Columns["Amo"].Width=this.ugCashCalc.Width/4;
			oBand.Columns["Amo"].Header.Caption = "Anzahl";
			oBand.Columns["CashDesc"].Header.Caption = "";
			oBand.Columns["CashValue"].Header.Caption = "Wert";
			if(!this.ugCashCalc.DisplayLayout.Bands[0].Columns.Exists("sumval"))
			{
				// Unbound column computed per row, e.g. Amo 12 with CashValue 0.50 gives 6.00.
				oBand.Columns.Add("sumval","Gesamt");

				oBand.Columns["sumval"].Style = ColumnStyle.Default;
				oBand.Columns["sumval"].Formula = "([Amo]*[CashValue])";
				// The five label summaries are added first, so indexes 0 to 4 in the loop below
				// refer to them. Their order matches the value summaries: total, vouchers, total
				// with vouchers, target, shortfall.
				oBand.Summaries.Add("sumvalCL1", "'gesamt:'", SummaryPosition.UseSummaryPositionColumn, oBand.Columns["Amo"]);
				oBand.Summaries.Add("sumvalCL2", "'Bons:'", SummaryPosition.UseSummaryPositionColumn, oBand.Columns["Amo"]);
				oBand.Summaries.Add("sumvalCL3", "'gesamt inkl. Bons:'", SummaryPosition.UseSummaryPositionColumn, oBand.Columns["Amo"]);
				oBand.Summaries.Add("sumvalCL4", "'Soll:'", SummaryPosition.UseSummaryPositionColumn, oBand.Columns["Amo"]);
				oBand.Summaries.Add("sumvalCL5", "'Manko:'", SummaryPosition.UseSummaryPositionColumn, oBand.Columns["Amo"]);
				for(int i = 0; i < 5; i++)
				{
					oBand.Summaries[i].DisplayFormat = "{0}";
					oBand.Summaries[i].Appearance = summaryAppearance2;
				}
				// The value summaries start with a plain sum as a placeholder. getData and
				// txtVarAmount_TextChanged replace the formulas of every one except sumsumval.
				oBand.Summaries.Add("sumsumval", "sum( [sumval] )", SummaryPosition.UseSummaryPositionColumn, oBand.Columns["sumval"]);
				oBand.Summaries.Add("sumvar", "sum( [sumval] )", SummaryPosition.UseSummaryPositionColumn, oBand.Columns["sumval"]);
				oBand.Summaries.Add("sumvalvar", "sum( [sumval] )", SummaryPosition.UseSummaryPositionColumn, oBand.Columns["sumval"]);
				oBand.Summaries.Add("balance", "sum( [sumval] )", SummaryPosition.UseSummaryPositionColumn, oBand.Columns["sumval"]);
				oBand.Summaries.Add("deficiency", "sum( [sumval] )", SummaryPosition.UseSummaryPositionColumn, oBand.Columns["sumval"]);
			}
			oBand.Columns["CashValue"].Format = "#,##0.00";
			oBand.Columns["Amo"].Format = "#,##0.00";
			oBand.Columns["sumval"].Format = "#,##0.00";
			oBand.Summaries["sumsumval"].DisplayFormat = "{0:#,##0.00}";
			oBand.Summaries["balance"].DisplayFormat = "{0:#,##0.00}";
			oBand.Summaries["deficiency"].DisplayFormat = "{0:#,##0.00}";
			oBand.Summaries["sumvalvar"].DisplayFormat = "{0:#,##0.00}";
			oBand.Summaries["sumvar"].DisplayFormat = "{0:#,##0.00}";
			oBand.Summaries["sumsumval"].Appearance = summaryAppearance2;
			oBand.Summaries["balance"].Appearance = summaryAppearance2;
			oBand.Summaries["deficiency"].Appearance = summaryAppearance2;
			oBand.Summaries["sumvalvar"].Appearance = summaryAppearance2;
			oBand.Summaries["sumvar"].Appearance = summaryAppearance2;
			oBand.Columns["CashDesc"].CellAppearance = textVAppearance;
			oBand.Columns["CashValue"].CellAppearance = summaryAppearance3;
			oBand.Columns["Amo"].CellAppearance = summaryAppearance3;
			oBand.Columns["sumval"].CellAppearance = summaryAppearance3;
			// Only Amo stays editable; the other columns are fixed data or computed.
			oBand.Columns["CashValue"].CellActivation = Activation.NoEdit;
			oBand.Columns["CashDesc"].CellActivation = Activation.NoEdit;
			oBand.Columns["sumval"].CellActivation = Activation.NoEdit;
			oBand.SummaryFooterCaption = "Zusammenfassung";
		}

		private void ugCashCalc_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{

		}

		/// <summary>
		/// The preview is modal, and saving happens after it closes, whatever the user did in it.
		/// sumtot is counted plus vouchers minus target, e.g. 980 + 15 - 1000 = -5. Rows with an
		/// empty Amo add nothing.
		/// </summary>
		private void btnPrint_Click(object sender, System.EventArgs e)
		{
			this.ultraPrintPreviewDialog1.ShowDialog(this);
			decimal sumtot = -balance + varamo;
			for (int i = 0; i < dsCashCalc.Tables[0].Rows.Count; i++)
			{
				if (!Convert.IsDBNull(dsCashCalc.Tables[0].Rows[i]["Amo"]))
				{
					sumtot += Convert.ToDecimal(dsCashCalc.Tables[0].Rows[i]["CashValue"]) * Convert.ToDecimal(dsCashCalc.Tables[0].Rows[i]["Amo"]);
				}
			}
			// Disposing right after saving closes the form, so a count is saved once per open
			// form.
			privitix.classes.GlobalVars.SQLCommand.SaveCashierClose(startclosetime, dsCashCalc.Tables[0], this.varamo, sumtot);
			this.Dispose();
		}
		/// <summary>
		/// Shared by direct printing and preview; the preview arguments derive from
		/// CancelablePrintEventArgs, so one method serves both.
		/// </summary>
		private void SetupPrint(Infragistics.Win.UltraWinGrid.CancelablePrintEventArgs e)
		{
			// set some layout settings (it can also be already
			// alreay set from you grid settings in properties window)
			e.DefaultLogicalPageLayoutInfo.FitWidthToPages = 1;

			
			// set some margins
			e.PrintDocument.DefaultPageSettings.Margins.Bottom = 20;
			// Margins are in hundredths of an inch.
			e.PrintDocument.DefaultPageSettings.Margins.Top = 20;
			e.PrintDocument.DefaultPageSettings.Margins.Left = 40;
			e.PrintDocument.DefaultPageSettings.Margins.Right = 20;

			e.DefaultLogicalPageLayoutInfo.PageHeader = "Kassasturz " + DateTime.Now.ToString("dd.MM.yyyy HH:mm");
			e.DefaultLogicalPageLayoutInfo.PageHeaderHeight = 40;

			e.DefaultLogicalPageLayoutInfo.PageHeaderAppearance.FontData.Bold = 
				Infragistics.Win.DefaultableBoolean.True;
			e.DefaultLogicalPageLayoutInfo.PageHeaderAppearance.TextHAlign = 
				Infragistics.Win.HAlign.Center;
			e.DefaultLogicalPageLayoutInfo.PageHeaderAppearance.FontData.SizeInPoints = 14;


			// The footer height leaves room for the signature line, the two blank lines and the
			// date.
			e.DefaultLogicalPageLayoutInfo.PageFooterHeight = 80;
			e.DefaultLogicalPageLayoutInfo.PageFooter = "Unterschrift:_____________________________\n\n\n" + DateTime.Today.ToString("dd.MM.yyyy");
			e.DefaultLogicalPageLayoutInfo.PageFooterAppearance.FontData.SizeInPoints = 12;
		
		}

		private void ugCashCalc_InitializePrint(object sender, Infragistics.Win.UltraWinGrid.CancelablePrintEventArgs e)
		{
			SetupPrint(e);
		}

		private void ugCashCalc_InitializePrintPreview(object sender, Infragistics.Win.UltraWinGrid.CancelablePrintPreviewEventArgs e)
		{
			SetupPrint(e); 
		}

		/// <summary>
		/// Raised on every keystroke. Convert.ToDecimal parses with the current culture. Text that
		/// fails to parse, such as an empty box, throws. The message is then shown, and varamo and
		/// the formulas keep their previous values.
		/// </summary>
		private void txtVarAmount_TextChanged(object sender, System.EventArgs e)
		{
			try 
			{ 
				this.varamo = Convert.ToDecimal(txtVarAmount.Text);
				// Folding the vouchers into the target gives counted minus (balance minus
				// vouchers). With a balance of 1000 and vouchers of 15, the formula becomes "(sum(
				// [sumval] )-985)".
				decimal deficiency = balance - varamo;
				ugCashCalc.DisplayLayout.Bands[0].Summaries["deficiency"].Formula = "(sum( [sumval] )-" + deficiency.ToString().Replace(",", ".") + ")";
				ugCashCalc.DisplayLayout.Bands[0].Summaries["sumvar"].Formula = "(" + varamo.ToString().Replace(",", ".") + ")";
				ugCashCalc.DisplayLayout.Bands[0].Summaries["sumvalvar"].Formula = "(sum( [sumval] )+" + varamo.ToString().Replace(",", ".") + ")";
			}
			catch (Exception Ex) 
			{ 
				System.Windows.Forms.MessageBox.Show(Ex.Message);
			}

		}
		/// <summary>
		/// Inserts one row per entry of EUROBANKNOTES. When the Transfer setting is on, each row
		/// also gets the configured POSNR in OPOSNR. A failure stops the remaining inserts, but
		/// rows already inserted stay; the error is passed to Log.LogError.
		/// </summary>
		private void initCashCalc()
		{
			try 
			{ 
			 
				string sql;
				for (int i=0;i<this.EUROBANKNOTES.Length;i++)
				{
					sql = "INSERT INTO tEuroBankNotes (CashValue,CashDesc";
					if(GlobalVars.Setting.Transfer)
						sql += ",OPOSNR";
					sql += ") ";
					// Values are written into the SQL text through the Utils helpers; the value is
					// cast to decimal for SQLNumber.
					sql += " VALUES ("+Utils.SQLNumber((decimal)EUROBANKNOTES[i])+","+Utils.SQLText(EUROBANKNOTEDESC[i]);
					if(GlobalVars.Setting.Transfer)
						sql += ","+GlobalVars.Setting.POSNR;
					sql += ") ";
					OleDbCommand command = new OleDbCommand(sql, privitix.classes.GlobalVars.DataBase.SendConnection);
					command.ExecuteNonQuery();
				}
			}
			catch (Exception Ex) 
				{ 
				Log.LogError(Ex,"frmCashCalcualte.initCashCalc",true);
			}
		}
	}
}
