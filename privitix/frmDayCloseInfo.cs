/*
 * Shows day-close rows in a grid, either for the current day close (with a tip line) or for the
 * database user's own day closes, depending on ShowUserSales. Load fills dayCloseData and binds it
 * to the grid. It may print it, then either disposes the form or calls SetupLayout, which sizes
 * and styles the form and finishes in SetGridLayout. While the grid binds, InitializeRow carries
 * _currentSummaryType from row to row to space out and highlight summary blocks. PrintDayClose and
 * the print button reuse the DataSet held from Load. ShowUserSales and DayCloseDate are read
 * during Load, so they must be set before the form is shown.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Privitix.Languages;
using privitix.classes;
using System.Drawing;
using Infragistics.Win.UltraWinGrid;

namespace privitix
{
  public partial class frmDayCloseInfo : Form
  {
    /// <summary>
    /// Used only for the header text; the data itself is chosen by GlobalVars.CurrentDayClose, not
    /// by this date.
    /// </summary>
    public DateTime DayCloseDate { get; set; }
    /// <summary>
    /// Highest "Type" value seen so far in ugDayClose_InitializeRow; it starts at 0 and is only
    /// ever raised there.
    /// </summary>
    private int _currentSummaryType;
    /// <summary>
    /// Switches between the current-day-close view (false) and the user's own day closes (true);
    /// Load, SetupLayout, btnClose_Click and PrintDayClose all branch on it.
    /// </summary>
    public bool ShowUserSales { get; set; }
    /// <summary>
    /// Kept after Load so PrintDayClose can print the same rows the grid shows; PrintDayClose reads
    /// table 0 and, if present, table 1.
    /// </summary>
    private DataSet dayCloseData;

    public frmDayCloseInfo()
    {
      InitializeComponent();
    }

    private void frmDayCloseInfo_Load(object sender, EventArgs e)
    {
      try
      {
        if(! ShowUserSales)
        {
          lblHeader.Text = "Tagesabschluss: " + this.DayCloseDate.ToString("dd.MM.yyyy HH:mm");
          // The query is keyed on GlobalVars.CurrentDayClose, so the rows come from that global
          // even though the header shows DayCloseDate.
          dayCloseData = GlobalVars.DataBase.ExecuteGetDataSet(GlobalVars.SQLCommand.GetDayClose(GlobalVars.CurrentDayClose), DataBase.DatabaseType.TransferDatabase);
          ugDayClose.DataSource = dayCloseData;
          try
          {
            // The tip is fetched in its own try block, so a failing tip query is only logged and
            // the rest of Load still runs.
            var tip = GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.GetDayCloseTip(GlobalVars.CurrentDayClose), DataBase.DatabaseType.TransferDatabase);

            lblTip.Font = new System.Drawing.Font(GlobalVars.Setting.FontName, GlobalVars.Setting.FontSize + 4);
            // The label stays hidden for null, DBNull or zero; for example 1234.5 shows "Tip:
            // 1,234.50" under a culture with comma grouping and dot decimals.
            if (tip != null && !Convert.IsDBNull(tip))
            {
              if (Convert.ToDecimal(tip) != 0)
              {
                var amount = Convert.ToDecimal(tip);
                lblTip.Text = "Tip: " + amount.ToString("#,##0.00");
                lblTip.Visible = true;
              }
              else
              {
                lblTip.Visible = false;
              }

            }
            else
            {
              lblTip.Visible = false;
            }
          }
          catch(Exception ex)
          {
            Log.LogError(ex, "frmDayCloseInfo_Load.Tip");
          }

          
        }
        else
        {
          lblHeader.Text = "Tagesabschlüsse von " + GlobalVars.Setting.DatabaseUser;
          dayCloseData = GlobalVars.DataBase.ExecuteGetDataSet(GlobalVars.SQLCommand.GetUserDayClose(), DataBase.DatabaseType.TransferDatabase);
          ugDayClose.DataSource = dayCloseData;
          lblTip.Visible = false;
        }
        // Printing on load happens only in the current-day-close view; in the user view printing
        // is left to btnPrint.
        if(GlobalVars.Setting.PrintDayClose && ! ShowUserSales)
        {
          PrintDayClose();
        }
        // With HideDayClose the form disposes itself from inside Load, after any printing, so it
        // never appears and SetupLayout is skipped.
        if (GlobalVars.Setting.HideDayClose)
        {
          this.Dispose();
        }
        else
        {
          SetupLayout();
        }
      }
      catch (Exception ex)
      {
        Log.LogError(ex, "frmDayCloseInfo_Load");
      }
    }

    private void btnClose_Click(object sender, EventArgs e)
    {
      // In the user view the form closes at once; otherwise the user must confirm with OK, and
      // Cancel keeps the form open.
      if(ShowUserSales || Utils.ShowMessage(Resources.Msg_DayCloseReaded, "", MessageBoxButtons.OKCancel) == DialogResult.OK)
      {
        this.Dispose();
      }
    }

    private void SetupLayout()
    {
      try
      {
        Screen[] s = Screen.AllScreens;
        // Size is capped at 1200 by 1000 and otherwise matches the main form; e.g. a main width of
        // 1400 gives a width of 1200.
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
        }
        else
        {
          this.Height = GlobalVars.MainFormHeight;
        }

        // Centres the form over the main form's area on the monitor at MonitorIndex; with the
        // example above, Left is the screen's X plus 0.5 × (1400 − 1200) = 100. MonitorIndex must
        // be a valid index into Screen.AllScreens.
        this.Left = s[GlobalVars.MonitorIndex].Bounds.Location.X + (int)(0.5 * (GlobalVars.MainFormWidth - this.Width));
        this.Top = s[GlobalVars.MonitorIndex].Bounds.Location.Y + (int)(0.5 * (GlobalVars.MainFormHeight - this.Height));
        // The grid is set narrower than the form by two button gaps.
        ugDayClose.Width = this.Width - (2 * (int)GlobalVars.MinButtonGap);

        // The print button appears only in the user view and only when the PrintDayClose setting
        // is on.
        btnPrint.Visible = ShowUserSales && GlobalVars.Setting.PrintDayClose;
        // This overrides the header text set in Load whenever the user view is shown or the
        // cashbook is not permitted.
        if(ShowUserSales || ! GlobalVars.Setting.PermitCashbook)
        {
          btnCoinsNotes.Visible = false;
          this.Text = Resources.tmySale;
          lblHeader.Text = Resources.tmySale + "  " + GlobalVars.Setting.DatabaseUser;
        }

        this.BackColor = GlobalVars.Setting.BackColor;
        // Only the form's direct children are styled here. The three buttons sit inside pnlFooter,
        // so the panel falls to the final branch and its buttons are styled in the next loop.
        foreach (Control c in this.Controls)
        {
          if (c.Name == "lblHeader")
          {
            c.ForeColor = GlobalVars.Setting.DefaultForeColor;
            if (Utils.FontExists(GlobalVars.Setting.FontName))
            {
              c.Font = new System.Drawing.Font(GlobalVars.Setting.FontName, GlobalVars.Setting.FontSize + 4);
            }
            c.BackColor = GlobalVars.Setting.BackColor;
          }
          else if (c is System.Windows.Forms.Button)
          {
            System.Windows.Forms.Button btn = (System.Windows.Forms.Button)c;
            btn.ForeColor = GlobalVars.Setting.ButtonForeColor;
            btn.BackColor = GlobalVars.Setting.ButtonBackColor;
            btn.Font = GlobalVars.Setting.ButtonFont;
            btn.FlatStyle = FlatStyle.Flat;
          }
          else if ((c is Label && c.Name != "lblHeader") || c is TextBox || c is ComboBox || c is DateTimePicker)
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

        // Zoom layout lets the check and print images, set just below, scale into the large footer
        // buttons.
        foreach (Control c in this.pnlFooter.Controls)
        {
          if (c is System.Windows.Forms.Button)
          {
            System.Windows.Forms.Button btn = (System.Windows.Forms.Button)c;
            btn.ForeColor = GlobalVars.Setting.ButtonForeColor;
            btn.BackColor = GlobalVars.Setting.ButtonBackColor;
            btn.Font = GlobalVars.Setting.ButtonFont;
            btn.FlatStyle = FlatStyle.Flat;
            btn.BackgroundImageLayout = ImageLayout.Zoom;

          }
        }

        // Close and print show only an image; the coins/notes button keeps its text.
        btnClose.Text = "";
        btnClose.BackgroundImage = Resources.imgCheck;
        btnPrint.Text = "";
        btnPrint.BackgroundImage = Resources.imgPrint;

        SetGridLayout(ugDayClose);
      }
      catch (Exception ex)
      {
        Log.LogError(ex, "frmDayCloseInfo.SetupLayout");
      }
    }

    /// <summary>
    /// Columns are looked up by key. If FirstNr, LastNr, PaymentAmount, Pieces, Start or End is
    /// missing, an exception ends the method and is logged, and the remaining layout steps are not
    /// applied. User, POS and PaymentCategoryDesc must exist when their settings are on.
    /// </summary>
    private void SetGridLayout(UltraGrid uG)
    {
      try
      {
        int totalWidth = 0;

        uG.DisplayLayout.Override.FilterUIType = FilterUIType.HeaderIcons;
        uG.DisplayLayout.Override.DefaultRowHeight = GlobalVars.Setting.GridRowHeight + 20;

        // Schrift etwas größer
        uG.Font = new System.Drawing.Font(GlobalVars.Setting.FontName, GlobalVars.Setting.FontSize + 4);

        uG.DisplayLayout.Override.HeaderClickAction = HeaderClickAction.Select;
        uG.DisplayLayout.Override.SelectTypeCol = Infragistics.Win.UltraWinGrid.SelectType.None;

        // These appearances come from the global settings, so the grid matches the program's other
        // grids.
        uG.DisplayLayout.Appearance = GlobalVars.Setting.GridAppereance;
        uG.DisplayLayout.Override.RowAppearance = GlobalVars.Setting.GridRowAppereance;
        uG.DisplayLayout.Override.RowAlternateAppearance = GlobalVars.Setting.GridAlternateRowAppereance;

        uG.DisplayLayout.Override.DefaultRowHeight = GlobalVars.Setting.GridRowHeight;
        uG.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
        uG.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
        uG.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
        uG.DisplayLayout.Override.RowSizing = RowSizing.AutoFree;

        UltraGridBand uGBand = uG.DisplayLayout.Bands[0];

        //Cell Appearance
        uG.DisplayLayout.Override.CellAppearance.FontData.SizeInPoints = GlobalVars.Setting.FontSize + 4;
        uG.DisplayLayout.Override.CellAppearance.TextHAlign = Infragistics.Win.HAlign.Center;
        uG.DisplayLayout.Override.CellAppearance.TextVAlign = Infragistics.Win.VAlign.Middle;

        uG.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
        uG.DisplayLayout.Override.DefaultRowHeight = GlobalVars.Setting.GridRowHeight;
        uG.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
        uG.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
        uG.DisplayLayout.Override.RowSizing = RowSizing.AutoFree;

        if (GlobalVars.Setting.ShowUserOnDayClose)
        {
          uGBand.Columns["User"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
          uGBand.Columns["User"].MinWidth = 80;
          uGBand.Columns["User"].MaxWidth = 200;
          uGBand.Columns["User"].Header.Caption = "Benutzer";
        }
        if (GlobalVars.Setting.ShowPosOnDayClose)
        {
          uGBand.Columns["POS"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
          uGBand.Columns["POS"].MinWidth = 50;
          uGBand.Columns["POS"].MaxWidth = 100;
          uGBand.Columns["POS"].Header.Caption = "Kassa";
        }
        if(GlobalVars.Setting.ShowPaymentCategoryOnDayClose)
        {
          uGBand.Columns["PaymentCategoryDesc"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
          uGBand.Columns["PaymentCategoryDesc"].MinWidth = 80;
          uGBand.Columns["PaymentCategoryDesc"].MaxWidth = 150;
          uGBand.Columns["PaymentCategoryDesc"].Header.Caption = "Zahlungsart";
        }

        // Type only drives row spacing and highlighting in ugDayClose_InitializeRow, so it is
        // hidden.
        if(uGBand.Columns.Exists("Type"))
        {
          uGBand.Columns["Type"].Hidden = true;
        }

        uGBand.Columns["FirstNr"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
        uGBand.Columns["LastNr"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
        uGBand.Columns["FirstNr"].CellAppearance.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
        uGBand.Columns["LastNr"].CellAppearance.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;

        uGBand.Columns["PaymentAmount"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
        uGBand.Columns["Pieces"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;
        uGBand.Columns["Start"].Format = "dd.MM HH:mm";
        uGBand.Columns["End"].Format = "dd.MM HH:mm";
        uGBand.Columns["PaymentAmount"].Format = "#,##0.00";
        uGBand.Columns["Pieces"].Format = "#,##0";

        uGBand.Columns["Start"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
        uGBand.Columns["End"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
        uGBand.Columns["PaymentAmount"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
        uGBand.Columns["FirstNr"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
        uGBand.Columns["LastNr"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
        uGBand.Columns["Pieces"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;

        uGBand.Columns["FirstNr"].Header.Caption = "ErsteNr";
        uGBand.Columns["LastNr"].Header.Caption = "LetzteNr";
        uGBand.Columns["PaymentAmount"].Header.Caption = "Betrag";
        uGBand.Columns["Pieces"].Header.Caption = "Anzahl";
        if(uGBand.Columns.Exists("DayCloseDate"))
        {
          uGBand.Columns["DayCloseDate"].Header.Caption = "Tag";
        }

        

        uGBand.Columns["FirstNr"].MinWidth = 50;
        uGBand.Columns["LastNr"].MinWidth = 50;
        uGBand.Columns["FirstNr"].MaxWidth = 100;
        uGBand.Columns["LastNr"].MaxWidth = 100;
        uGBand.Columns["Pieces"].MinWidth = 50;
        uGBand.Columns["Pieces"].MaxWidth = 100;

        uGBand.Columns["PaymentAmount"].MinWidth = 100;
        uGBand.Columns["PaymentAmount"].MaxWidth = 200;

        // Columns are auto-sized first, so the width sum below reflects the sized columns.
        ugDayClose.DisplayLayout.PerformAutoResizeColumns(false, Infragistics.Win.UltraWinGrid.PerformAutoSizeType.None);

        // Sums the width of every column except PaymentAmount, which takes whatever space is left.
        foreach(UltraGridColumn col in uGBand.Columns)
        {
          if(col.Key != "PaymentAmount")
          {
            totalWidth += col.Width;
          }
        }  

        // If the other columns fill the grid, PaymentAmount moves to position 1 so it stays in
        // view and a vertical scrollbar is used. Otherwise it gets the rest: e.g. grid 1100,
        // others 800, scrollbar 20 gives 280.
        if (totalWidth > uG.Width - Utils.VerticalScrollBarWidth)
        {
          uGBand.Columns["PaymentAmount"].Header.VisiblePosition = 1;
          uG.DisplayLayout.Scrollbars = Scrollbars.Vertical;
        }
        else
        {
          uGBand.Columns["PaymentAmount"].Width = uG.Width - totalWidth - Utils.VerticalScrollBarWidth;
        }
      }
      catch (Exception ex)
      {
        Log.LogError(ex, Resources.Error_Message + " frmStock uG_InitializeLayout");
      }
    }
 

    private void frmDayCloseInfo_FormClosing(object sender, FormClosingEventArgs e)
    {
    }

    /// <summary>
    /// Failures are logged, not shown to the user, so a failed print leaves the form working.
    /// </summary>
    private void PrintDayClose()
    {
      try
      {
        var printing = new Printing();
        // DataTable.Copy hands the printer its own table with the same rows, separate from the one
        // bound to the grid.
        printing.DetailData = dayCloseData.Tables[0].Copy();
        printing.AddStringToKnow("DayCloseId", GlobalVars.CurrentDayClose.ToString());
        // The rebate total is optional and is set only when a second table exists, has a row, and
        // its GivenRebateTotal value is not DBNull.
        if (dayCloseData.Tables.Count > 1 && dayCloseData.Tables[1].Rows.Count > 0 && ! Convert.IsDBNull(dayCloseData.Tables[1].Rows[0]["GivenRebateTotal"]))
        {
          printing.GivenRebateTotal = Convert.ToDecimal(dayCloseData.Tables[1].Rows[0]["GivenRebateTotal"]);
        }
        printing.PrintDayClose(GlobalVars.Setting.PrinterName, ShowUserSales);
      }
      catch(Exception ex)
      {
        Log.LogError(ex, "frmDayCloseInfo.PrintDayClose");
      }
    }

    private void btnCoinsNotes_Click(object sender, EventArgs e)
    {
      // Opened modally, so this form waits until the coins/notes dialog closes.
      var form = new frmCoinsNotes();
      form.ShowDialog();
    }

    private void btnPrint_Click(object sender, EventArgs e)
    {
      PrintDayClose();
    }

    /// <summary>
    /// Assumes rows arrive in ascending Type order. For Types 0,0,1,1,2 the spacing is 2,2,50,2,50,
    /// so each rise in Type opens a new block with a gap.
    /// </summary>
    private void ugDayClose_InitializeRow(object sender, InitializeRowEventArgs e)
    {
      try
      {
        if (e.Row.Cells.Exists("Type"))
        {
          if (Convert.ToInt32(e.Row.Cells["Type"].Value) > _currentSummaryType)
          {
            e.Row.RowSpacingBefore = 50;
            _currentSummaryType = Convert.ToInt32(e.Row.Cells["Type"].Value);
          }
          else
          {
            e.Row.RowSpacingBefore = 2;
          }

          // From the first row with Type 1 or higher, that row and every later row are highlighted
          // as summary rows.
          if (_currentSummaryType >= 1)
          {
            e.Row.Appearance = GlobalVars.Setting.GridSummaryAppereance;
            // Every background slot, including gradient and disabled, is set to the same colour,
            // so the highlight looks the same in every state.
            e.Row.Appearance.BackColor = GlobalVars.Setting.ButtonImportantBackColor;
            e.Row.Appearance.BackColor2 = GlobalVars.Setting.ButtonImportantBackColor;
            e.Row.Appearance.BackColorDisabled = GlobalVars.Setting.ButtonImportantBackColor;
            e.Row.Appearance.BackColorDisabled2 = GlobalVars.Setting.ButtonImportantBackColor;
          }
        }         
      }
      catch (Exception ex)
      {
        Log.LogError(ex, this.Name + ".ugDayClose_InitializeRow");
      }
    }

    
  }

  
}
