/*
 * Lets the user pick a stored invoice from a filterable list, see its sale lines, and send it to
 * an installed printer or to the "PDF+Email" entry. On load, the form sizes itself, lists the
 * printers and fills ugInvoiceList through GetData. Activating a row loads that invoice's lines
 * into dtBM and ugSold through GetSaleData. Typing in the filter box restarts a 500 ms timer whose
 * tick calls GetData again. Printing, from the button or a double-click, goes through CheckTotals,
 * then starts an asynchronous print on m_invoiceprint and disposes the form.
 */
using System;

using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Windows.Forms;

using privitix.classes;

using PdfSharp.Pdf;
using PdfSharp.Drawing; 

using Infragistics.Win.UltraWinGrid;
using Infragistics.Win;
using System.Drawing.Printing;

namespace privitix
{
  public class frmPrintSelect : System.Windows.Forms.Form
  {
    /// <summary>
    /// Placeholder put into txtSendTo on load and cleared on first focus; if the user never edits
    /// it, PrintInvoice passes this text unchanged as the email address.
    /// </summary>
    const string DEFAULT_EMAIL = "email@mail.example";

    public System.Data.DataTable dtCardAmount;
    private System.Windows.Forms.Button btnPrint;
    private System.Windows.Forms.ComboBox cbPrinters;

    /// <summary>
    /// One Printing instance for the form's lifetime; PrintInvoice sets its properties right before
    /// each PrintInvoiceAsync call.
    /// </summary>
    Printing m_invoiceprint = new Printing();

    private System.ComponentModel.Container components = null;
    /// <summary>
    /// Sale lines of the active invoice, replaced by a new table on every GetSaleData call;
    /// CheckTotals sums its rows and ugSold_InitializeLayout reads its column names.
    /// </summary>
    private System.Data.DataTable dtBM;
    private System.Windows.Forms.TextBox txtSFilter;
    private Infragistics.Win.UltraWinGrid.UltraGrid ugSold;
    private const string cstrErrMsg = "Fehler in Anwendung Proc: ";
    private System.Windows.Forms.TextBox txtSendTo;
    /// <summary>
    /// Debounce timer for the search box; it is null whenever no search is pending.
    /// </summary>
    private System.Windows.Forms.Timer queryTimer;
    private Infragistics.Win.UltraWinGrid.UltraGrid ugInvoiceList;
    private DataTable invoiceList;
    private bool invoiceGridLayoutInit = false;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.Panel pnlFooter;

    bool soldGridLayoutInit = false;

    int sortColumn = -1;

    public frmPrintSelect()
    {
      InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        if (components != null)
          components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Reloads the invoice list, filtered by txtSFilter only when the text is longer than one
    /// character and is not GlobalVars.DEFAULT_SEARCH_TEXT; otherwise a null mask goes to
    /// InvoiceList. Rebinding the grid raises its InitializeLayout again. Errors are logged, not
    /// rethrown, so invoiceList keeps its previous value (null on the very first call).
    /// </summary>
    private void GetData()
    {
      try
      {
        string invMask = null;

        if (txtSFilter.Text.Length > 1 && txtSFilter.Text != GlobalVars.DEFAULT_SEARCH_TEXT)
        {
          invMask = txtSFilter.Text;
        }

        string cmd = GlobalVars.SQLCommand.InvoiceList(invMask, false);
        invoiceList = GlobalVars.DataBase.ExecuteGetDataTable(cmd, DataBase.DatabaseType.LocaleDatabase);

        ugInvoiceList.DataSource = invoiceList;
      }
      catch(Exception ex)
      {
          Log.LogError(ex, "Rechnungsliste erstellen", true);
      }
    }

    /// <summary>
    /// dtBM is replaced before the active-row check, so with no active row CheckTotals later sees
    /// an empty table (sum 0).
    /// </summary>
    private void GetSaleData()
    {
      try
      {
         dtBM = new DataTable();
        
          if (ugInvoiceList.ActiveRow != null)
         {
            Int64 InvoiceID = Convert.ToInt64(ugInvoiceList.ActiveRow.Cells["ID_Invoice"].Value);

            // The adapter uses the shared GlobalVars connection; DataAdapter.Fill opens a closed
            // connection and closes it again afterwards.
            OleDbDataAdapter da = new OleDbDataAdapter(new OleDbCommand(GlobalVars.SQLCommand.InvoicePrint(InvoiceID), GlobalVars.DataBase.Connection));
            da.Fill(dtBM);
            ugSold.DataSource = dtBM;
         }
       }
       catch (Exception e)
       {
           Log.LogError(e, this.Name + ".GetSaleData", true);
       }
    }

    private bool CheckTotals()
    {
      decimal grossTotalFromList = 0;
      decimal grossTotalFromDetails = 0;

      if (ugInvoiceList.ActiveRow != null)
      {
        grossTotalFromList = Convert.ToDecimal(ugInvoiceList.ActiveRow.Cells["GrossTotal"].Value);
      }

      foreach(DataRow dr in dtBM.Rows)
      {
        grossTotalFromDetails = grossTotalFromDetails + Convert.ToDecimal(dr["spprice"]);
      }

      // Exact decimal comparison with no tolerance; with no active row the list total stays 0, so
      // the check passes only if the lines also sum to 0.
      if (grossTotalFromDetails != grossTotalFromList)
      {
        Utils.ShowMessage(Privitix.Languages.Resources.Error_PrintPriceListOutOfDate, "", MessageBoxButtons.OK, true, 2);
        return false;
      }

      return true;
    }

    #region Vom Designer generierter Code
    /// <summary>
    /// Erforderliche Methode für die Designerunterstützung. 
    /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
    /// </summary>
    private void InitializeComponent()
    {
      Infragistics.Win.Appearance appearance27 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance28 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance29 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance30 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance31 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance32 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance33 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance34 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance35 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance36 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance37 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance38 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance39 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance40 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance41 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance42 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance43 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance44 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance45 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
      Infragistics.Win.Appearance appearance46 = new Infragistics.Win.Appearance();
      this.btnPrint = new System.Windows.Forms.Button();
      this.cbPrinters = new System.Windows.Forms.ComboBox();
      this.txtSFilter = new System.Windows.Forms.TextBox();
      this.ugSold = new Infragistics.Win.UltraWinGrid.UltraGrid();
      this.txtSendTo = new System.Windows.Forms.TextBox();
      this.ugInvoiceList = new Infragistics.Win.UltraWinGrid.UltraGrid();
      this.btnCancel = new System.Windows.Forms.Button();
      this.pnlFooter = new System.Windows.Forms.Panel();
      ((System.ComponentModel.ISupportInitialize)(this.ugSold)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.ugInvoiceList)).BeginInit();
      this.pnlFooter.SuspendLayout();
      this.SuspendLayout();
      // 
      // btnPrint
      // 
      this.btnPrint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnPrint.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
      this.btnPrint.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.btnPrint.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.btnPrint.Location = new System.Drawing.Point(922, 0);
      this.btnPrint.Margin = new System.Windows.Forms.Padding(2);
      this.btnPrint.Name = "btnPrint";
      this.btnPrint.Size = new System.Drawing.Size(75, 75);
      this.btnPrint.TabIndex = 1;
      this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
      // 
      // cbPrinters
      // 
      this.cbPrinters.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.cbPrinters.Font = new System.Drawing.Font("Verdana", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.cbPrinters.Location = new System.Drawing.Point(7, 395);
      this.cbPrinters.Margin = new System.Windows.Forms.Padding(2);
      this.cbPrinters.Name = "cbPrinters";
      this.cbPrinters.Size = new System.Drawing.Size(497, 31);
      this.cbPrinters.TabIndex = 3;
      this.cbPrinters.SelectedIndexChanged += new System.EventHandler(this.cbPrinters_SelectedIndexChanged);
      // 
      // txtSFilter
      // 
      this.txtSFilter.Font = new System.Drawing.Font("Verdana", 18F);
      this.txtSFilter.Location = new System.Drawing.Point(9, 9);
      this.txtSFilter.Margin = new System.Windows.Forms.Padding(2);
      this.txtSFilter.MaxLength = 10;
      this.txtSFilter.Name = "txtSFilter";
      this.txtSFilter.Size = new System.Drawing.Size(586, 37);
      this.txtSFilter.TabIndex = 33;
      this.txtSFilter.Text = "suche...";
      this.txtSFilter.TextChanged += new System.EventHandler(this.txtSFilter_TextChanged);
      this.txtSFilter.Enter += new System.EventHandler(this.txtSFilter_Enter);
      // 
      // ugSold
      // 
      this.ugSold.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
      appearance27.BackColor = System.Drawing.SystemColors.ActiveBorder;
      appearance27.BackColor2 = System.Drawing.SystemColors.ControlDark;
      appearance27.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
      appearance27.BorderColor = System.Drawing.SystemColors.Window;
      this.ugSold.DisplayLayout.GroupByBox.Appearance = appearance27;
      appearance28.ForeColor = System.Drawing.SystemColors.GrayText;
      this.ugSold.DisplayLayout.GroupByBox.BandLabelAppearance = appearance28;
      this.ugSold.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
      this.ugSold.DisplayLayout.GroupByBox.Hidden = true;
      appearance29.BackColor = System.Drawing.SystemColors.ControlLightLight;
      appearance29.BackColor2 = System.Drawing.SystemColors.Control;
      appearance29.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
      appearance29.ForeColor = System.Drawing.SystemColors.GrayText;
      this.ugSold.DisplayLayout.GroupByBox.PromptAppearance = appearance29;
      this.ugSold.DisplayLayout.MaxColScrollRegions = 1;
      this.ugSold.DisplayLayout.MaxRowScrollRegions = 1;
      appearance30.BackColor = System.Drawing.SystemColors.Window;
      appearance30.ForeColor = System.Drawing.SystemColors.ControlText;
      this.ugSold.DisplayLayout.Override.ActiveCellAppearance = appearance30;
      appearance31.BackColor = System.Drawing.SystemColors.Highlight;
      appearance31.ForeColor = System.Drawing.SystemColors.HighlightText;
      this.ugSold.DisplayLayout.Override.ActiveRowAppearance = appearance31;
      this.ugSold.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
      this.ugSold.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
      appearance32.BackColor = System.Drawing.SystemColors.Window;
      this.ugSold.DisplayLayout.Override.CardAreaAppearance = appearance32;
      appearance33.BorderColor = System.Drawing.Color.Silver;
      appearance33.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
      this.ugSold.DisplayLayout.Override.CellAppearance = appearance33;
      this.ugSold.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
      this.ugSold.DisplayLayout.Override.CellPadding = 0;
      appearance34.BackColor = System.Drawing.SystemColors.Control;
      appearance34.BackColor2 = System.Drawing.SystemColors.ControlDark;
      appearance34.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
      appearance34.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
      appearance34.BorderColor = System.Drawing.SystemColors.Window;
      this.ugSold.DisplayLayout.Override.GroupByRowAppearance = appearance34;
      appearance35.TextHAlignAsString = "Left";
      this.ugSold.DisplayLayout.Override.HeaderAppearance = appearance35;
      this.ugSold.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
      this.ugSold.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
      appearance36.BackColor = System.Drawing.SystemColors.Window;
      appearance36.BorderColor = System.Drawing.Color.Silver;
      this.ugSold.DisplayLayout.Override.RowAppearance = appearance36;
      this.ugSold.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
      appearance37.BackColor = System.Drawing.SystemColors.ControlLight;
      this.ugSold.DisplayLayout.Override.TemplateAddRowAppearance = appearance37;
      this.ugSold.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
      this.ugSold.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
      this.ugSold.Location = new System.Drawing.Point(610, 51);
      this.ugSold.Margin = new System.Windows.Forms.Padding(2);
      this.ugSold.Name = "ugSold";
      this.ugSold.Size = new System.Drawing.Size(389, 340);
      this.ugSold.TabIndex = 34;
      this.ugSold.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ugSold_InitializeLayout);
      // 
      // txtSendTo
      // 
      this.txtSendTo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.txtSendTo.Font = new System.Drawing.Font("Verdana", 14.25F);
      this.txtSendTo.Location = new System.Drawing.Point(508, 395);
      this.txtSendTo.Margin = new System.Windows.Forms.Padding(2);
      this.txtSendTo.Name = "txtSendTo";
      this.txtSendTo.Size = new System.Drawing.Size(491, 31);
      this.txtSendTo.TabIndex = 35;
      this.txtSendTo.Text = DEFAULT_EMAIL;
      this.txtSendTo.Visible = false;
      this.txtSendTo.Enter += new System.EventHandler(this.txtSendTo_Enter);
      // 
      // ugInvoiceList
      // 
      this.ugInvoiceList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      appearance38.BackColor = System.Drawing.SystemColors.ActiveBorder;
      appearance38.BackColor2 = System.Drawing.SystemColors.ControlDark;
      appearance38.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
      appearance38.BorderColor = System.Drawing.SystemColors.Window;
      this.ugInvoiceList.DisplayLayout.GroupByBox.Appearance = appearance38;
      appearance39.ForeColor = System.Drawing.SystemColors.GrayText;
      this.ugInvoiceList.DisplayLayout.GroupByBox.BandLabelAppearance = appearance39;
      this.ugInvoiceList.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
      this.ugInvoiceList.DisplayLayout.GroupByBox.Hidden = true;
      appearance40.BackColor = System.Drawing.SystemColors.ControlLightLight;
      appearance40.BackColor2 = System.Drawing.SystemColors.Control;
      appearance40.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
      appearance40.ForeColor = System.Drawing.SystemColors.GrayText;
      this.ugInvoiceList.DisplayLayout.GroupByBox.PromptAppearance = appearance40;
      this.ugInvoiceList.DisplayLayout.MaxColScrollRegions = 1;
      this.ugInvoiceList.DisplayLayout.MaxRowScrollRegions = 1;
      appearance41.BackColor = System.Drawing.SystemColors.Window;
      appearance41.ForeColor = System.Drawing.SystemColors.ControlText;
      this.ugInvoiceList.DisplayLayout.Override.ActiveCellAppearance = appearance41;
      appearance42.BackColor = System.Drawing.SystemColors.Highlight;
      appearance42.ForeColor = System.Drawing.SystemColors.HighlightText;
      this.ugInvoiceList.DisplayLayout.Override.ActiveRowAppearance = appearance42;
      this.ugInvoiceList.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
      this.ugInvoiceList.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
      appearance43.BackColor = System.Drawing.SystemColors.Window;
      this.ugInvoiceList.DisplayLayout.Override.CardAreaAppearance = appearance43;
      appearance44.BorderColor = System.Drawing.Color.Silver;
      appearance44.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
      this.ugInvoiceList.DisplayLayout.Override.CellAppearance = appearance44;
      this.ugInvoiceList.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
      this.ugInvoiceList.DisplayLayout.Override.CellPadding = 0;
      appearance45.BackColor = System.Drawing.SystemColors.Control;
      appearance45.BackColor2 = System.Drawing.SystemColors.ControlDark;
      appearance45.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
      appearance45.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
      appearance45.BorderColor = System.Drawing.SystemColors.Window;
      this.ugInvoiceList.DisplayLayout.Override.GroupByRowAppearance = appearance45;
      appearance5.TextHAlignAsString = "Left";
      this.ugInvoiceList.DisplayLayout.Override.HeaderAppearance = appearance5;
      this.ugInvoiceList.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
      this.ugInvoiceList.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
      appearance3.BackColor = System.Drawing.SystemColors.Window;
      appearance3.BorderColor = System.Drawing.Color.Silver;
      this.ugInvoiceList.DisplayLayout.Override.RowAppearance = appearance3;
      this.ugInvoiceList.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
      appearance46.BackColor = System.Drawing.SystemColors.ControlLight;
      this.ugInvoiceList.DisplayLayout.Override.TemplateAddRowAppearance = appearance46;
      this.ugInvoiceList.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
      this.ugInvoiceList.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
      this.ugInvoiceList.Location = new System.Drawing.Point(6, 51);
      this.ugInvoiceList.Margin = new System.Windows.Forms.Padding(2);
      this.ugInvoiceList.Name = "ugInvoiceList";
      this.ugInvoiceList.Size = new System.Drawing.Size(600, 340);
      this.ugInvoiceList.TabIndex = 36;
      this.ugInvoiceList.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ugInvoiceList_InitializeLayout);
      this.ugInvoiceList.AfterRowActivate += new System.EventHandler(this.ugInvoiceList_AfterRowActivate);
      this.ugInvoiceList.DoubleClick += new System.EventHandler(this.ugInvoiceList_DoubleClick);
      // 
      // btnCancel
      // 
      this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.btnCancel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
      this.btnCancel.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.btnCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.btnCancel.Location = new System.Drawing.Point(0, 0);
      this.btnCancel.Margin = new System.Windows.Forms.Padding(2);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(75, 75);
      this.btnCancel.TabIndex = 37;
      this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
      // 
      // pnlFooter
      // 
      this.pnlFooter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.pnlFooter.Controls.Add(this.btnCancel);
      this.pnlFooter.Controls.Add(this.btnPrint);
      this.pnlFooter.Location = new System.Drawing.Point(0, 428);
      this.pnlFooter.Name = "pnlFooter";
      this.pnlFooter.Size = new System.Drawing.Size(999, 75);
      this.pnlFooter.TabIndex = 38;
      // 
      // frmPrintSelect
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.AutoScroll = true;
      this.ClientSize = new System.Drawing.Size(1008, 503);
      this.Controls.Add(this.pnlFooter);
      this.Controls.Add(this.ugInvoiceList);
      this.Controls.Add(this.txtSendTo);
      this.Controls.Add(this.ugSold);
      this.Controls.Add(this.txtSFilter);
      this.Controls.Add(this.cbPrinters);
      this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
      this.Margin = new System.Windows.Forms.Padding(2);
      this.MaximizeBox = false;
      this.Name = "frmPrintSelect";
      this.Text = "die zu druckende Rechnung wählen";
      this.Load += new System.EventHandler(this.frmPrintSelect_Load);
      ((System.ComponentModel.ISupportInitialize)(this.ugSold)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.ugInvoiceList)).EndInit();
      this.pnlFooter.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    /// <summary>
    /// TransactionNr is cleared before anything else. SetupLayout then runs before the combo is
    /// filled and the data is loaded. Any exception here, including one from a failed GetData that
    /// leaves invoiceList null, ends in a message box instead of the log.
    /// </summary>
    private void frmPrintSelect_Load(object sender, System.EventArgs e)
    {
      GlobalVars.Billing.TransactionNr = "";

      txtSendTo.Text = DEFAULT_EMAIL;

      try
      {
        SetupLayout();

        for (int i = 0; i < PrinterSettings.InstalledPrinters.Count; i++)
        {
          cbPrinters.Items.Add(PrinterSettings.InstalledPrinters[i].ToString());
        }

        // Pseudo-printer appended after the real printers; choosing it makes txtSendTo visible
        // through cbPrinters_SelectedIndexChanged.
        cbPrinters.Items.Add("PDF+Email");

        if (GlobalVars.Setting.PrinterName.Length > 0)
        {
          // Assigned through Text, so the saved name shows in the combo's edit text even if no
          // listed printer has that name.
          cbPrinters.Text = GlobalVars.Setting.PrinterName;
        }

        GetData();

        if (invoiceList.Rows.Count > 0)
        {
          // Only marks the first row as selected; loading the sale lines is driven by row
          // activation (AfterRowActivate).
          ugInvoiceList.Rows[0].Selected = true;
        }
      }
      catch (Exception excep)
      {
          System.Windows.Forms.MessageBox.Show(excep.Message, cstrErrMsg + " frmPrintSelect_Load");
      }
    }

    private void btnPrint_Click(object sender, System.EventArgs e)
    {
       PrintInvoice();
    }

    /// <summary>
    /// Needs an active row and matching totals; thanks to &amp;&amp; short-circuiting, CheckTotals
    /// runs only when a row is active. After a mismatch the form stays open so the user can pick
    /// again.
    /// </summary>
    private void PrintInvoice()
    {
      try
      {
        if (ugInvoiceList.ActiveRow != null && CheckTotals())
        {
            Int64 InvoiceID = Convert.ToInt64(ugInvoiceList.ActiveRow.Cells["ID_Invoice"].Value);
            m_invoiceprint.TerminalSignature = true;
            // Taken from txtSendTo even when it is hidden, so for a normal printer this is still
            // whatever the box holds.
            m_invoiceprint.EmailAddress = txtSendTo.Text;

            // An empty combo text sends null as the printer name to PrintInvoiceAsync; the other
            // arguments (1, false) are the same in both branches.
            if (cbPrinters.Text.Length > 0)
            {
                m_invoiceprint.PrintInvoiceAsync(InvoiceID, cbPrinters.Text, 1, false);
            }
            else
            {
                m_invoiceprint.PrintInvoiceAsync(InvoiceID, null, 1, false);
            }

            // The form is disposed as soon as the asynchronous print has been started, not when it
            // finishes.
            this.Dispose();
        }
      }
      catch(Exception ex)
      {
          Log.LogError(ex, "Rechnung drucken", true);
      }
    }

    private void cbPrinters_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        try
        {
            // Exact string match against the entry added in frmPrintSelect_Load; both literals
            // must stay identical.
            if (cbPrinters.Text == "PDF+Email")
            {
                this.txtSendTo.Visible = true;
            }
            else
            {
                this.txtSendTo.Visible = false;
            }
        }
        catch (Exception ex)
        {
            Log.LogError(ex, "frmPrintSelect.cbPrinters_SelectedIndexChanged", true);
        }
    }

    /// <summary>
    /// Fewer than three characters cancels any pending search and leaves the list as last loaded;
    /// three or more restart the debounce. Example: typing "123" quickly runs a single query 500 ms
    /// after the last keystroke.
    /// </summary>
    private void txtSFilter_TextChanged(object sender, EventArgs e)
    {
      try
      {
        if (txtSFilter.Text.Length < 3)
        {
          RevokeQueryTimer();
        }
        else
        {
          RestartQueryTimer();
        }
      }
      catch (Exception ex)
      {
          Log.LogError(ex, "frmPrintSelect.txtSFilter_TextChanged", true);
      }
    }

    /// <summary>
    /// Stops the timer, unhooks the handler and clears the field; calling it when no timer exists
    /// does nothing.
    /// </summary>
    private void RevokeQueryTimer()
    {
        try
        {
            if (queryTimer != null)
            {
                queryTimer.Stop();
                queryTimer.Tick -= new EventHandler(queryTimer_Tick);
                queryTimer = null;
            }
        }
        catch (Exception ex)
        {
            Log.LogError(ex, "frmPrintSelect.RevokeQueryTimer", true);
        }
    }

    private void RestartQueryTimer()
    {
        try
        {

            if (queryTimer == null)
            {
                // Created with Enabled = true, so the countdown starts at once; the handler is
                // attached right after.
                queryTimer = new Timer { Enabled = true, Interval = 500 };
                queryTimer.Tick += new EventHandler(queryTimer_Tick);

            }
            else
            {
                // Stop followed by Start restarts the full 500 ms interval from zero.
                queryTimer.Stop();
                queryTimer.Start();
            }
        }
        catch (Exception ex)
        {
            Log.LogError(ex, "frmPrintSelect.RestartQueryTimer", true);
        }
    }

    void queryTimer_Tick(object sender, EventArgs e)
    {
        try
        {
            // The timer is revoked first, so each pause in typing triggers exactly one GetData
            // call.
            RevokeQueryTimer();
            GetData();
        }
        catch (Exception ex)
        {
            Log.LogError(ex, "frmPrintSelect.cbPrinters_SelectedIndexChanged", true);
        }
    }

    private void txtSFilter_Enter(object sender, EventArgs e)
    {
      try
      {
        // Must match the designer's initial txtSFilter text for the placeholder to be cleared on
        // focus.
        if (this.txtSFilter.Text == "suche...")
        {
          this.txtSFilter.Text = "";
        }
      }
      catch (Exception ex)
      {
          Log.LogError(ex, "frmPrintSelect.cbPrinters_SelectedIndexChanged", true);
      }
    }

    /// <summary>
    /// Runs when ugSold gets a data source. It applies the global grid styles, makes every column
    /// read-only, and leaves visible only the item description, quantity and price columns. It adds
    /// a sum summary on spprice and captions the summary footer with the active invoice ID.
    /// </summary>
    private void ugSold_InitializeLayout(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
    {
       try
       {
          if (!soldGridLayoutInit)
          {
             e.Layout.Appearance = GlobalVars.Setting.GridAppereance;
             e.Layout.BorderStyle = UIElementBorderStyle.Solid;

             e.Layout.Override.RowAppearance = GlobalVars.Setting.GridRowAppereance;
             e.Layout.Override.RowAlternateAppearance = GlobalVars.Setting.GridAlternateRowAppereance;
             e.Layout.Override.HeaderAppearance = GlobalVars.Setting.GridHeaderAppereance;
             e.Layout.Override.RowSelectors = DefaultableBoolean.False;
             e.Layout.ViewStyle = ViewStyle.SingleBand;
             e.Layout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;
             e.Layout.Override.SummaryValueAppearance.FontData.SizeInPoints = GlobalVars.Setting.DefaultGridFont.SizeInPoints + 5;
             e.Layout.Override.SummaryValueAppearance.ForeColor = GlobalVars.Setting.DefaultForeColor;

             // Assumes the band's columns follow the same order as dtBM's columns, since both are
             // indexed by the same i.
             for (int i = 0; i < dtBM.Columns.Count; i++)
             {
                e.Layout.Bands[0].Columns[i].CellActivation = Activation.NoEdit;
                if (dtBM.Columns[i].ColumnName != "MenueDesc" && dtBM.Columns[i].ColumnName != "spprice" && dtBM.Columns[i].ColumnName != "Pieces")
                {
                   e.Layout.Bands[0].Columns[i].Hidden = true;
                }
             }

             e.Layout.Bands[0].Columns["pieces"].MinWidth = 50;
             e.Layout.Bands[0].Columns["pieces"].MaxWidth = 100;
             
             e.Layout.Bands[0].Columns["spprice"].MinWidth = 75;
             e.Layout.Bands[0].Columns["spprice"].MaxWidth = 150;

             e.Layout.Bands[0].Columns["MenueDesc"].Header.Caption = "Artikel";
             e.Layout.Bands[0].Columns["pieces"].Header.Caption = "Stk.";
             e.Layout.Bands[0].Columns["spprice"].Header.Caption = "Preis";

             e.Layout.Bands[0].Columns["MenueDesc"].CellAppearance.TextHAlign = HAlign.Left;
             e.Layout.Bands[0].Columns["pieces"].CellAppearance.TextHAlign = HAlign.Right;
             e.Layout.Bands[0].Columns["spprice"].CellAppearance.TextHAlign = HAlign.Right;

             e.Layout.Bands[0].Columns["pieces"].Header.VisiblePosition = 0;
             e.Layout.Bands[0].Columns["MenueDesc"].Header.VisiblePosition = 1;
             e.Layout.Bands[0].Columns["spprice"].Header.VisiblePosition = 2;

             // Applied through ugSold.DisplayLayout rather than e.Layout; it targets the same band
             // 0 of this grid.
             this.ugSold.DisplayLayout.Bands[0].Columns["spprice"].Format = "#,##0.00";
             
             UltraGridBand dib = this.ugSold.DisplayLayout.Bands[0];

             // Summary keys must be unique in a band, so the summary is added only when a band
             // does not already have it.
             if (!dib.Summaries.Exists("sumspprice"))
             {
                dib.Summaries.Add("sumspprice", Infragistics.Win.UltraWinGrid.SummaryType.Sum,
                                       e.Layout.Bands[0].Columns["spprice"]);
                dib.Summaries["sumspprice"].DisplayFormat = "{0:#,##0.00}";
                dib.Summaries["sumspprice"].Appearance = GlobalVars.Setting.GridSummaryAppereance;
             }

             if (ugInvoiceList.ActiveRow != null)
             {
                dib.SummaryFooterCaption = "Summe RNR " + this.ugInvoiceList.ActiveRow.Cells["ID_Invoice"].Value.ToString();
             }
             else
             {
                dib.SummaryFooterCaption = "";
             }

          }
       }
       catch (Exception ex)
       {
           Log.LogError(ex, "frmPrintSelect.ugSold_InitializeLayout", true);
       }
    }

    private void txtSendTo_Enter(object sender, EventArgs e)
    {
      try
      {
        if (this.txtSendTo.Text == DEFAULT_EMAIL)
        {
          this.txtSendTo.Text = "";
        }
      }
      catch (Exception ex)
      {
          Log.LogError(ex, "frmPrintSelect.cbPrinters_SelectedIndexChanged", true);
      }
    }

    private void ugInvoiceList_AfterRowActivate(object sender, EventArgs e)
    {
      try
      {
        GetSaleData();
      }
      catch (Exception ex)
      {
          Log.LogError(ex, "frmPrintSelect.ugInvoiceList_AfterRowActivate", true);
      }
    }

    /// <summary>
    /// Styles the invoice list on each rebind. The three known columns get fixed widths from the
    /// grid width minus the scrollbar. Example: width 600 with a 17 px scrollbar gives 583, so ID
    /// and date get 116 each and GrossTotal gets 174, while ResizeAllColumns fits the rest. These
    /// cells are disabled so they cannot be edited.
    /// </summary>
    private void ugInvoiceList_InitializeLayout(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
    {
       
       e.Layout.Appearance = GlobalVars.Setting.GridAppereance;
       e.Layout.BorderStyle = UIElementBorderStyle.Solid;

       e.Layout.Override.RowAppearance = GlobalVars.Setting.GridRowAppereance;
       e.Layout.Override.RowAlternateAppearance = GlobalVars.Setting.GridAlternateRowAppereance;
       e.Layout.Override.HeaderAppearance = GlobalVars.Setting.GridHeaderAppereance;
       e.Layout.Override.ActiveRowAppearance = GlobalVars.Setting.GridSelectedRowAppereance;
       e.Layout.Override.SelectedRowAppearance = GlobalVars.Setting.GridSelectedRowAppereance;
       e.Layout.Override.RowSelectors = DefaultableBoolean.False;
       e.Layout.ViewStyle = ViewStyle.SingleBand;
       e.Layout.Override.DefaultRowHeight = GlobalVars.Setting.GridRowHeight;
       e.Layout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;

       int tmpWidth = this.ugInvoiceList.Width - Utils.VerticalScrollBarWidth;

       e.Layout.Bands[0].Columns["ID_Invoice"].Width = (2 * tmpWidth) / 10;
       e.Layout.Bands[0].Columns["InvoiceDate"].Width = (2 * tmpWidth) / 10;
       e.Layout.Bands[0].Columns["GrossTotal"].Width = (3 * tmpWidth) / 10;

       e.Layout.Bands[0].Columns["ID_Invoice"].Header.VisiblePosition = 0;
       e.Layout.Bands[0].Columns["InvoiceDate"].Header.VisiblePosition = 1;
       e.Layout.Bands[0].Columns["GrossTotal"].Header.VisiblePosition = 3;

       e.Layout.Bands[0].Columns["ID_Invoice"].Header.Caption = Privitix.Languages.Resources.tID_Invoice;
       e.Layout.Bands[0].Columns["InvoiceDate"].Header.Caption = Privitix.Languages.Resources.tDate;
       e.Layout.Bands[0].Columns["GrossTotal"].Header.Caption = Privitix.Languages.Resources.tGrossTotal;

       e.Layout.Bands[0].Columns["ID_Invoice"].CellAppearance.TextHAlign = HAlign.Left;
       e.Layout.Bands[0].Columns["InvoiceDate"].CellAppearance.TextHAlign = HAlign.Center;
       e.Layout.Bands[0].Columns["GrossTotal"].CellAppearance.TextHAlign = HAlign.Right;

       e.Layout.Bands[0].Columns["GrossTotal"].Format = "#,##0.00";
       e.Layout.Bands[0].Columns["InvoiceDate"].Format = "dd.MM.yyyy HH:mm";

       e.Layout.Bands[0].Columns["ID_Invoice"].CellActivation = Activation.Disabled;
       e.Layout.Bands[0].Columns["InvoiceDate"].CellActivation = Activation.Disabled;
       e.Layout.Bands[0].Columns["GrossTotal"].CellActivation = Activation.Disabled;
    }

    /// <summary>
    /// Closes without printing by disposing the form directly.
    /// </summary>
    private void btnCancel_Click(object sender, System.EventArgs e)
    {
       this.Dispose();  
    }
    /// <summary>
    /// Shortcut for the print button; it goes through the same CheckTotals guard.
    /// </summary>
    private void ugInvoiceList_DoubleClick(object sender, EventArgs e)
    {
       this.PrintInvoice();
    }

    /// <summary>
    /// Caps the form at 1600 × 1000 and centres it over the main form's area on monitor
    /// GlobalVars.MonitorIndex. Example: a main width of 1920 gives Width 1600 and Left = monitor X
    /// + 160. It then restyles the direct child controls and the footer buttons.
    /// </summary>
    private void SetupLayout()
    {
        try
        {
            System.Windows.Forms.Screen[] s = Screen.AllScreens;

            this.BackColor = GlobalVars.Setting.BackColor;

            if (GlobalVars.MainFormWidth > 1600)
            {
                this.Width = 1600;
            }
            else
            {
                this.Width = GlobalVars.MainFormWidth;
            }

            if (GlobalVars.MainFormHeight > 1000)
            {
                this.Height = 1000;
            }
            else
            {
                this.Height = GlobalVars.MainFormHeight;
            }

            // An out-of-range MonitorIndex throws IndexOutOfRangeException here; the catch logs it
            // and the remaining styling steps are skipped.
            this.Left = s[GlobalVars.MonitorIndex].Bounds.Location.X + (int)(0.5 * (GlobalVars.MainFormWidth - this.Width));
            this.Top = s[GlobalVars.MonitorIndex].Bounds.Location.Y + (int)(0.5 * (GlobalVars.MainFormHeight - this.Height));


            // this.Controls holds only direct children, so the footer buttons are not reached
            // here; the second loop handles them.
            foreach (System.Windows.Forms.Control C in this.Controls)
            {
                if (C is Button)
                {
                    Button B = (Button)C;
                    B.ForeColor = GlobalVars.Setting.ButtonForeColor;
                    B.BackColor = GlobalVars.Setting.ButtonBackColor;
                    B.Font = GlobalVars.Setting.ButtonFont;
                    B.FlatStyle = FlatStyle.Flat;
                }
                else
                {
                    // A label named "lblHeader" falls to the else branch and keeps its own font.
                    if ((C is Label && C.Name != "lblHeader") || C is TextBox)
                    {
                        C.ForeColor = GlobalVars.Setting.DefaultForeColor;
                        // The check tests whether DefaultFormFont's family is installed, but the
                        // font assigned is DefaultBigFormFont.
                        if (Utils.FontExists(GlobalVars.Setting.DefaultFormFont.Name))
                        {
                            C.Font = GlobalVars.Setting.DefaultBigFormFont;
                        }
                        C.BackColor = GlobalVars.Setting.BackColor;
                    }
                    else
                    {
                        C.BackColor = GlobalVars.Setting.BackColor;
                        C.ForeColor = GlobalVars.Setting.DefaultForeColor;
                    }
                }
            }

            foreach (System.Windows.Forms.Control C in this.pnlFooter.Controls)
            {
                if (C is Button)
                {
                    Button B = (Button)C;
                    B.ForeColor = GlobalVars.Setting.ButtonForeColor;
                    B.BackColor = GlobalVars.Setting.ButtonBackColor;
                    B.Font = GlobalVars.Setting.ButtonFont;
                    B.FlatStyle = FlatStyle.Flat;
                }
                else
                {
                    if (C is Label || C is TextBox || C is ComboBox || C is DateTimePicker)
                    {
                        C.ForeColor = GlobalVars.Setting.DefaultForeColor;
                        if (Utils.FontExists(GlobalVars.Setting.DefaultFormFont.Name))
                        {
                            C.Font = GlobalVars.Setting.DefaultBigFormFont;
                        }
                        C.BackColor = GlobalVars.Setting.BackColor;
                    }
                    else
                    {
                        C.BackColor = GlobalVars.Setting.BackColor;
                        C.ForeColor = GlobalVars.Setting.DefaultForeColor;
                    }
                }
            }

            this.btnPrint.BackgroundImage = Privitix.Languages.Resources.imgPrint;
            this.btnCancel.BackgroundImage = Privitix.Languages.Resources.imgClose;

            // Places the e-mail box right after the printer combo, pulled back by MinButtonGap, on
            // the same row; its width then runs to the form's right edge.
            txtSendTo.Left = cbPrinters.Left + cbPrinters.Width - (int)GlobalVars.MinButtonGap;
            txtSendTo.Top = cbPrinters.Top;
            this.txtSendTo.Width = this.Width - txtSendTo.Left;
        }
        catch (Exception ex)
        {
           Log.LogError(ex, this.Name + ".SetupLayout", true);
        }
    }

  }
}
