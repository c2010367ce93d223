/*
 * Runs the touch till's sale screen: it lays out and totals the payments grid, prints a cash-close
 * report, and handles a periodic timer. It also loads the data, builds the category and menu
 * button controls, and keeps their touch counters and the menu support amounts current. LoadData
 * drives start-up. It loads the dataset, builds category buttons, binds the sell and payments
 * grids to the current cart, creates the menu controls, and subscribes to cart changes.
 * CreateMenuControls adds one touch control per search or category and records its name in
 * lstMenuControls. SetCounterOnMenuControls and ClearCounterOnMenuControls iterate over that list.
 * All of these read and write the shared GlobalVars settings, database and billing state.
 */
using privitix.classes;
using privitix.classes.entity;
using static privitix.classes.entity.Cart;
using Privitix.Languages;


using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Diagnostics;
using System.Windows.Forms;
using static privitix.classes.UtilSaleCalculation;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Data.Common;

namespace privitix
{
  public partial class frmTouchMe : Form
  {

    /// <summary>
    /// Styles the payments grid from the shared settings and hides the bookkeeping columns. It adds
    /// an unbound, always-visible image button column "btnDel" and splits the grid width 30/50/20
    /// among amount, description and delete button. With a width of 400 that gives Amount 110,
    /// Description 200 and btnDel 80, using integer division and subtracting 10 from Amount. Errors
    /// are logged and shown, not rethrown.
    /// </summary>
    private void ugPayments_InitializeLayout(object sender, InitializeLayoutEventArgs e)
    {
      Log.LogInfo("ugPayments_InitializeLayout", Name);

      try
      {

        ugPayments.DisplayLayout.Appearance = GlobalVars.Setting.GridAppereance;
        ugPayments.DisplayLayout.BorderStyle = UIElementBorderStyle.None;
        ugPayments.DisplayLayout.Override.RowAppearance = GlobalVars.Setting.GridRowAppereance;
        ugPayments.DisplayLayout.Override.RowAlternateAppearance = GlobalVars.Setting.GridAlternateRowAppereance;
        ugPayments.DisplayLayout.Override.RowSizing = RowSizing.Fixed;
        ugPayments.DisplayLayout.Override.DefaultRowHeight = GlobalVars.Setting.GridRowHeight;
        ugPayments.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
        ugPayments.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;

        // These column names must exist in the bound payment data; a missing one throws into the
        // catch, and the rest of the layout is then not applied.
        e.Layout.Bands[0].Columns["Id"].Hidden = true;
        e.Layout.Bands[0].Columns["IsVoucher"].Hidden = true;
        e.Layout.Bands[0].Columns["PaymentSucceed"].Hidden = true;
        e.Layout.Bands[0].Columns["PosRedirect"].Hidden = true;
        e.Layout.Bands[0].Columns["PaymentResult"].Hidden = true;

        // The button column exists only in the grid layout, not in the payment objects bound as
        // data.
        ugPayments.DisplayLayout.Bands[0].Columns.Add("btnDel", "x");

        ugPayments.DisplayLayout.Bands[0].Columns["btnDel"].Style = ColumnStyle.Button;

        ugPayments.DisplayLayout.Bands[0].Columns["btnDel"].ButtonDisplayStyle = Infragistics.Win.UltraWinGrid.ButtonDisplayStyle.Always;

        Infragistics.Win.Appearance apDel = new Infragistics.Win.Appearance();

        apDel.Image = Privitix.Languages.Resources.imgDelete;
        apDel.ImageHAlign = Infragistics.Win.HAlign.Center;
        apDel.ImageVAlign = Infragistics.Win.VAlign.Middle;

        ugPayments.DisplayLayout.Bands[0].Columns["btnDel"].CellButtonAppearance = apDel;

        e.Layout.Bands[0].Columns["Amount"].Header.Caption = "Betrag";
        e.Layout.Bands[0].Columns["Description"].Header.Caption = "Zahlungsart";

        e.Layout.Bands[0].Columns["Amount"].Width = ((ugPayments.Width * 3) / 10) - 10;

        e.Layout.Bands[0].Columns["Description"].Width = (ugPayments.Width * 5) / 10;
        e.Layout.Bands[0].Columns["btnDel"].Width = (ugPayments.Width * 2) / 10;

        e.Layout.Bands[0].Columns["Amount"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;

        e.Layout.Bands[0].Columns["Description"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;

        e.Layout.Override.CellSpacing = 0;
        e.Layout.Bands[0].ColHeadersVisible = false;
      }
      catch (Exception er)
      {
        Log.LogError(er, "frmTouchMe.ugPayments_InitializeLayout", true);
        MessageBox.Show(er.Message, Privitix.Languages.Resources.Error_Message + "ugPayments_InitializeLayout");
      }
    }

    /// <summary>
    /// After any payment cell edit, recomputes the total through CalculateTotal and shows it with
    /// group separators and two decimals. For example, 1234.5 becomes 1,234.50, with the separators
    /// following the current culture. The secondary info display is refreshed from the current cart
    /// only when that setting is on.
    /// </summary>
    private void ugPayments_AfterCellUpdate(object sender, CellEventArgs e)
    {
      Log.LogInfo("ugPayments_AfterCellUpdate", Name);

      try
      {
        lblSum.Text = CalculateTotal().ToString("#,##0.00");       

        if (GlobalVars.Setting.UseInfoForm)
        {              
          GlobalVars.InfoForm.UpdateSaleInfo(GlobalVars.Billing.CurrentCart);
        }
      }
      catch (Exception er)
      {
        Log.LogError(er, "frmTouchMe.ugPayments_AfterCellUpdate", true);
        MessageBox.Show(er.Message, Privitix.Languages.Resources.Error_Message + "ugPayments_AfterCellUpdate");
      }
    }

    /// <summary>
    /// For a voucher row, the amount cell is disabled while the billing's voucher redeem total is
    /// zero, so that amount cannot be edited. Non-voucher rows, and voucher rows with a nonzero
    /// redeem total, keep their default activation.
    /// </summary>
    private void UgPayments_InitializeRow(object sender, InitializeRowEventArgs e)
    {
      if (Convert.ToBoolean(e.Row.Cells["IsVoucher"].Value))
      {
        if (GlobalVars.Billing.VoucherRedeemTotal == 0)
          e.Row.Cells["Amount"].Activation = Activation.Disabled;
      }
    }

    /// <summary>
    /// Closing this form ends the whole application, except during a shutdown already in progress
    /// or in web touch mode, where only the form closes.
    /// </summary>
    private void frmTouchMe_Closed(object sender, EventArgs e)
    {
      if (GlobalVars.IsClosing || GlobalVars.Setting.UseWebTouch)
        return;

      try
      {
        Application.Exit();
      }
      catch (Exception er)
      {
        MessageBox.Show(er.Message, Privitix.Languages.Resources.Error_Message + "frmTouchMe_Closed");
        lblDescr.Visible = false;
        lblDescr.Text = "Die Rechnung wird verbucht. Bitte warten Sie einen Augenblick";
      }
    }

    /// <summary>
    /// Draws the cash-close report for the dtClose date on a single page. It prints an optional
    /// logo and the header lines, then payment category sums per user from the CloseCashByDate
    /// query, then menu piece counts under the "angegebener Schwund" heading. myPos is the running
    /// y coordinate, advanced after each line by the font height plus the configured line spacing.
    /// </summary>
    private void prntCash_PrintPage(object sender, PrintPageEventArgs e)
    {
      Log.LogInfo("prntCash_PrintPage", Name);
      OleDbCommand myCmd = null;
      OleDbDataReader myReader = null;

      try
      { 
        #region
        
        
        // Column widths are counted in characters. The padded heading line, measured in printFont,
        // gives myPageWidth, which is both the logo's size limit and the length of every separator
        // line.
        int sp = GlobalVars.Setting.colspieces;
        int md = GlobalVars.Setting.colsmenuedesc;
        int pr = GlobalVars.Setting.colsprice;
        String PrintLine = (GlobalVars.Setting.descrpieces.PadLeft(sp, ' ') + "  " + GlobalVars.Setting.descrmenuedesc.PadRight(md, ' ') + GlobalVars.Setting.descrprice.PadLeft(pr, ' '));

        float header_font_size = GlobalVars.Setting.HeaderFontSize;
        Font printFontHeader = new Font(GlobalVars.Setting.PrintFontName, header_font_size, FontStyle.Bold);
        Font printFont = new Font(GlobalVars.Setting.FontName, GlobalVars.Setting.FontSize);
        Font printBoldFont = new Font(GlobalVars.Setting.FontName, GlobalVars.Setting.FontSize, FontStyle.Bold);
        SizeF sz = e.Graphics.MeasureString(PrintLine, printFont);

        int myLeftMargin = e.MarginBounds.Left; /* x-Coordinate */
        int myTopMargin = e.MarginBounds.Top; /* y-Coordinate */
        int myPageWidth = (int)sz.Width;
        int myPos = myTopMargin;
        int myLineSpace = GlobalVars.Setting.LineSpace;
        string myPrintLine;
        string mySql;

        // A logo name longer than four characters is loaded from the Image folder under the
        // startup path. A logo wider than the page is scaled to fit: a width of 600 on a 300-wide
        // page gives scale 2 and is drawn at half size. A narrower logo keeps its size and is
        // centred, so a width of 200 on 300 is shifted right by 50.
        if (GlobalVars.Setting.LogoFileName.Length > 4)
        {
          Image img = Image.FromFile(Application.StartupPath + "\\Image\\" + GlobalVars.Setting.LogoFileName);
          float scale = 1;
          int posLeft = myLeftMargin;
          if (img.Width > myPageWidth)
          {
            scale = img.Width / (float)myPageWidth;
          }
          else
          {
            posLeft = posLeft + (myPageWidth - img.Width) / 2;
          }
          e.Graphics.DrawImage(img, posLeft, myTopMargin, img.Width / scale, img.Height / scale);
          // Text starts below the drawn logo height plus one header-font line of space.
          myPos = (int)(myTopMargin + (img.Height / scale) + printFontHeader.GetHeight());
        } 

        myPrintLine = GlobalVars.Setting.InvPrintOutHeader;
        e.Graphics.DrawString(myPrintLine, printFontHeader, Brushes.Black, myLeftMargin, myPos);
        myPos = (int)(myPos + printFontHeader.GetHeight() + myLineSpace);
        myPrintLine = GlobalVars.Setting.InvPrintOutLine1;
        e.Graphics.DrawString(myPrintLine, printFont, Brushes.Black, myLeftMargin, myPos);
        myPos = (int)(myPos + printFont.GetHeight() + myLineSpace);
        myPrintLine = GlobalVars.Setting.RestaurantDesc;
        e.Graphics.DrawString(myPrintLine, printBoldFont, Brushes.Black, myLeftMargin, myPos);
        myPos = (int)(myPos + printFont.GetHeight() + myLineSpace);
        myPrintLine = dtClose.ToShortDateString();
        e.Graphics.DrawString(myPrintLine, printBoldFont, Brushes.Black, myLeftMargin, myPos);

        // A user heading block is drawn each time cUser differs from the previous row. A user's
        // rows therefore sit under one heading only if the query returns them consecutively.
        SQLCommands sqlc= new SQLCommands();   
        mySql = sqlc.CloseCashByDate(dtClose);        
        myCmd = new OleDbCommand(mySql, GlobalVars.DataBase.Connection);
        myReader = myCmd.ExecuteReader();
        // Accumulates sAMO for the current user and is reset to zero whenever a new user block
        // starts.
        decimal totalAmo = 0;
        string lastUser = "";
        while (myReader.Read())
        {
          #region

          if (lastUser != myReader["cUser"].ToString())
          {
            lastUser = myReader["cUser"].ToString();
            myPos = myPos + (int)printFont.GetHeight() + myLineSpace * 2;
            myPrintLine = "Benutzer: " + lastUser;
            e.Graphics.DrawString(myPrintLine, printFontHeader, Brushes.Black, myLeftMargin, myPos);

            myPos = myPos + (int)printFont.GetHeight() + myLineSpace;
            e.Graphics.DrawLine(Pens.Black, myLeftMargin, myPos, myLeftMargin + myPageWidth, myPos);

            Convert.ToInt32(myReader["k"]);
            myPos = myPos + (int)printFont.GetHeight() + myLineSpace;
            // Labels are right-aligned to the pieces plus description width plus the two spaces of
            // the heading, and amounts to the price width, so they line up under the heading. With
            // sp 4 and md 20, a label is padded to 26 characters.
            myPrintLine = "Buchungen".PadLeft(sp + md + 2, ' ') + "Betrag".PadLeft(pr, ' ');
            e.Graphics.DrawString(myPrintLine, printFont, Brushes.Black, myLeftMargin, myPos);

            myPos = myPos + (int)printFont.GetHeight() + myLineSpace;
            e.Graphics.DrawLine(Pens.Black, myLeftMargin, myPos, myLeftMargin + myPageWidth, myPos);
            Convert.ToInt32(myReader["k"]);
            totalAmo = 0;
          }
          myPos = myPos + myLineSpace;
          myPrintLine = myReader["PaymentCategoryDesc"].ToString().PadLeft(sp + md + 2, ' ') + Convert.ToDecimal(myReader["sAMO"]).ToString("#,##0.00").PadLeft(pr, ' ');
          e.Graphics.DrawString(myPrintLine, printFont, Brushes.Black, myLeftMargin, myPos);
          totalAmo = totalAmo + Convert.ToDecimal(myReader["sAMO"]);

          myPos = myPos + (int)printFont.GetHeight() + myLineSpace;

          #endregion

        }
        myReader.Close();

        e.Graphics.DrawLine(Pens.Black, myLeftMargin, myPos, myLeftMargin + myPageWidth, myPos);

        // Leaves three line heights of space before the second section.
        myPos = myPos + ((int)printFont.GetHeight()+ myLineSpace) * 3;

        myPrintLine = "angegebener Schwund".PadLeft(sp + md + 2, ' ') + "Stück".PadLeft(pr, ' ');
        e.Graphics.DrawString(myPrintLine, printFont, Brushes.Black, myLeftMargin, myPos);

        // This query reuses the same command and connection, so the first reader must already be
        // closed. Its day filter uses the database's Date() function rather than dtClose.
        mySql =
@"SELECT Sum(tBuffetMenueSold.pieces) AS sp, tMeals.MealDesc FROM tBuffetMenueSold INNER JOIN tMeals ON tBuffetMenueSold.ID_BuffetMenue = tMeals.ID_Meal WHERE (((tBuffetMenueSold.SoldType)='M') AND ((tBuffetMenueSold.ID_SoldCategory)=10 Or (tBuffetMenueSold.ID_SoldCategory)=20) AND ((tBuffetMenueSold.solddate)>=Date()) AND ((tBuffetMenueSold.ID_Invoice)=-1))GROUP BY tMeals.MealDesc;";
        myCmd.CommandText = mySql;
        myReader = myCmd.ExecuteReader();
        while (myReader.Read())
        {
          myPos = myPos + (int)printFont.GetHeight() + myLineSpace;

          e.Graphics.DrawLine(Pens.Black, myLeftMargin, myPos, myLeftMargin + myPageWidth, myPos);

          myPos = myPos + myLineSpace;

          // Piece sums are printed without decimals, for example 12 becomes 12 and 1234 becomes
          // 1,234 in an English culture.
          myPrintLine = myReader["MealDesc"].ToString().PadLeft(sp + md + 2, ' ') + Convert.ToDecimal(myReader["sp"]).ToString("#,##0").PadLeft(pr, ' ');
          e.Graphics.DrawString(myPrintLine, printFont, Brushes.Black, myLeftMargin, myPos);

          myPos = myPos + (int)printFont.GetHeight() + myLineSpace;

        }
        myCmd.Dispose();
        // If anything before here throws, the message box is shown and the reader and command are
        // closed below; the page is still printed with whatever was drawn.
        myReader.Close();
        #endregion
      }
      catch (Exception er)
      {
        MessageBox.Show(er.Message, Privitix.Languages.Resources.Error_Message + "prntCash_PrintPage");
      }
      finally
      {
        // Runs on both the success and error paths so the reader and command are released. On the
        // normal path they were already closed above, and a repeated Close or Dispose has no
        // further effect.
        if (myReader != null)
          myReader.Close();
        if (myCmd != null)
          myCmd.Dispose();
      }
    }

    /// <summary>
    /// Timer tick that does nothing during shutdown or while a bill is running. It exits via
    /// ExitPriviTix(true) once the current time minus DayCloseDelay minutes is past the start of
    /// the day after DataLoadTime and the bill total is zero. With data loaded on day D and a delay
    /// of 60, that happens after 01:00 on D+1. Otherwise it restarts any missing helper processes
    /// and, except for the "buffet" database user, fetches preorders.
    /// </summary>
    private void timCED_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
      if (GlobalVars.IsClosing || GlobalVars.Billing.RunningBill)
        return;

      Log.LogInfo("timCED_Elapsed", Name);

      try
      {
        if (DataLoadTime.Date.AddDays(1) < DateTime.Now.AddMinutes(-GlobalVars.Setting.DayCloseDelay) && GlobalVars.Billing.Total == 0)
        {
          ExitPriviTix(true);
          return;
        }
        procStarted();

        #region Preorders

        if (GlobalVars.Setting.DatabaseUser != "buffet")
          getPreorder(true);

        #endregion
      }

      catch (Exception er)
      {
        MessageBox.Show(er.Message, Privitix.Languages.Resources.Error_Message + "timCED_Elapsed");
      }

    }

    /// <summary>
    /// Opens the number pad and takes the entered value as the final bill total and the field text.
    /// If the dialog has disposed itself by the time it closes, no value is taken over.
    /// </summary>
    private void txtFinalSum_DoubleClick(object sender, EventArgs e)
    {
      Log.LogInfo("txtFinalSum_DoubleClick", Name);

      try
      {
        GlobalVars.Action();
        frmNumber frmnm = new frmNumber();
        frmnm.ShowDialog();
        if (!frmnm.IsDisposed)
        {
          GlobalVars.Billing.FinalTotal = frmnm.Number;
          txtFinalSum.Text = frmnm.Number.ToString();
          frmnm.Dispose();
        }
      }
      catch (Exception er)
      {
        MessageBox.Show(er.Message, Privitix.Languages.Resources.Error_Message + "txtFinalSum_DoubleClick");
      }
    }

    /// <summary>
    /// Builds the whole sale screen from fresh data. Old menu controls are disposed first, and
    /// DataLoadTime is stamped before loading because the timer compares against it for the
    /// automatic exit. If anything fails, the start form is disposed and the error is shown.
    /// </summary>
    private void LoadData()
    {
      Log.LogInfo("LoadData", Name);

      try
      {
        GlobalVars.StartForm.Refresh();

        DisposeMenueControls();

        lblHeader.Text = GlobalVars.Setting.Header + " " + DateTime.Today.ToShortDateString();

        ucCardsAndKeys1.type = ucCardsAndKeys1.TypeFromString(GlobalVars.Setting.CardType);

        DataLoadTime = DateTime.Now;

        // CategoryPos is read only after this load. Layouts 0 and 1 use one button row per
        // category position, and layout 2 uses half of them rounded up, so 7 gives 4. Any other
        // layout leaves Rows unchanged.
        GlobalVars.DataBase.LoadDataSet();

        //Set count of rows for categories
        if (GlobalVars.Setting.LayoutID == 0 || GlobalVars.Setting.LayoutID == 1)
          uctmCategories.Rows = (short)GlobalVars.DataBase.CategoryPos;
        else if (GlobalVars.Setting.LayoutID == 2)
          uctmCategories.Rows = (short)Math.Ceiling(GlobalVars.DataBase.CategoryPos / 2m) ;

        uctmCategories.MouseLeaveColor = Color.DarkGray;
        uctmCategories.MouseUpColor = Color.DarkGray;
        uctmCategories.MouseDownColor = Color.DarkGray;

        ShowMenuControl(-2); // Anzeige der einzelnen Items.

        // Category buttons come from category list 0 and are handed to the category control, which
        // creates the actual buttons.
        CreateCategoryButtons(GlobalVars.DataBase.GetItemCategoryList(0));
        uctmCategories.CreateButtons(categoryButtonList);

        // Binds both grids straight to the current cart's lists, so edits in the grids act on the
        // cart's Items and Payments.
        ugtSell.DataSource = GlobalVars.Billing.CurrentCart.Items;
        ugPayments.DataSource = GlobalVars.Billing.CurrentCart.Payments;

        if (!GlobalVars.Setting.UseDispensingSystemIn)
        {

          // In dispensing mode there are no rebate buttons or menu controls; only the billing
          // panel is shown and the piece and search fields are hidden.
          GlobalVars.DataBase.LoadCustomerRebateList();
          CreateRebateButtons();

          // Called without a category, this creates the hidden search-result control.
          CreateMenuControls();

          if (!GlobalVars.Setting.HasFavorites)
          {
            // An empty category list makes the indexer throw; the empty catch then keeps
            // DefaultMenuControl as it was.
            try
            {
              //set the first categoryID to the default menu id, if there is no favorite list
              DefaultMenuControl = GlobalVars.DataBase.GetItemCategoryList(0).ItemCategoryList[0].Id;
            }
            catch { }
          }
          // A mobile host with a locked till shows no default menu.
          if (!GlobalVars.Setting.IsMobileHost || !GlobalVars.Setting.MobileLockTill)
            ShowMenuControl(DefaultMenuControl);
        }
        else
        {
          txtPcs.Visible = false;
          txtSFilter.Visible = false;
          pnlBilling.Visible = true;
        }

        #region Preorders

        if (GlobalVars.Setting.DatabaseUser != "buffet")
          getPreorder(true);

        #endregion

        

        DoAutoDayClose();
       

        // A mobile host hides and disables the category buttons while the till is locked; every
        // other host always shows them.
        if (GlobalVars.Setting.IsMobileHost)
        {
          uctmCategories.Enabled = !GlobalVars.Setting.MobileLockTill;
          uctmCategories.Visible = !GlobalVars.Setting.MobileLockTill;          
        }
        else
        {
          uctmCategories.Enabled = true;
          uctmCategories.Visible = true;
        }

        GlobalVars.Billing.CurrentSale.CartChanged += CurrentSale_CartChanged;
      }
      catch (Exception er)
      {
        if (!GlobalVars.StartForm.IsDisposed)
          GlobalVars.StartForm.Dispose();
        MessageBox.Show(er.Message, Privitix.Languages.Resources.Error_Message + " loaddata");
      }

    }

    /// <summary>
    /// Forwards every cart change from the current sale to AfterCartChanged.
    /// </summary>
    private void CurrentSale_CartChanged(object sender, EventArgs e)
    {
       AfterCartChanged();     
    }

    #region CreateControls

    /// <summary>
    /// Creates one menu touch control and adds it to the form. Without a category it becomes the
    /// hidden, empty search-result control and sets searchControlCreated. With a category it is
    /// named after that id and filled with ItemButtonsByCategory. An existing control with the same
    /// name is disposed first. The name is appended to lstMenuControls on every call. Errors are
    /// only logged.
    /// </summary>
    private void CreateMenuControls(int? ID_BuffetCategory = null)
    {
      Log.LogInfo("CreateMenuControls", Name);

      try
      {
        if (!GlobalVars.Setting.UseDispensingSystemIn)
        {
          int iNumber = 0;
          int buttonHeight = 0;

          uctmMenue = new touchme.uctouchme();

          #region Controls
          if (ID_BuffetCategory == null)
          {
            uctmMenue.Name = SEARCH_RESULTCONTROL;
            searchControlCreated = true;
          }
          else
          {
            uctmMenue.Name = CATEGORY_RESULTCONTROL + ID_BuffetCategory.ToString();
          }
          if (this.Controls[uctmMenue.Name] != null)
          {
            this.Controls[uctmMenue.Name].Dispose();
          }
          uctmMenue.AutoScroll = true;
          uctmMenue.TouchCounter = GlobalVars.Setting.TouchCounter;
          uctmMenue.ButtonFont = GlobalVars.Setting.ButtonFont;
          uctmMenue.ButtonForeColor = GlobalVars.Setting.ButtonForeColor;
          uctmMenue.CausesValidation = false;
          uctmMenue.Columns = 0;
          uctmMenue.Gap = GlobalVars.Setting.ButtonGap;
          uctmMenue.ImageFolder = GlobalVars.Setting.MenuImageFolder;
          uctmMenue.MouseDownColor = Color.DarkGray;
          uctmMenue.MouseLeaveColor = Color.DarkGray;
          uctmMenue.MouseUpColor = Color.DarkGray;
          uctmMenue.Page = 0;
          uctmMenue.RelativeImageHeigt = GlobalVars.Setting.MenueImageHeight;
          uctmMenue.Rows = 0;
          uctmMenue.TabIndex = 1;
          uctmMenue.Triangle = GlobalVars.Setting.ButtonTriangle;
          // Search controls, or any control created while no category container is current, use
          // the global row and column settings; otherwise the current container's view grid is
          // used.
          if (ID_BuffetCategory == null || _currentItemCategoryContainer == null)
          {
            uctmMenue.Rows = (short)GlobalVars.Setting.MenueRows;
            uctmMenue.Columns = (short)GlobalVars.Setting.MenueColumns;
          }
          else
          {
            uctmMenue.Columns = (short)_currentItemCategoryContainer.ViewColumns;
            uctmMenue.Rows = (short)_currentItemCategoryContainer.ViewRows;
          }
          // Height available below the control's top edge, less one button gap; only layouts other
          // than 4 and 5 use it.
          buttonHeight = GlobalVars.MainFormHeight - uctmMenue.Top - GlobalVars.Setting.ButtonGap;

          // Layouts 0 to 3 and any unknown layout place the control at the menu column from
          // TopStarting. Layout 4 spans the full form width below pnlCat. Layout 5 starts at
          // pnlCat's left edge and fills the rest of the form.
          if (GlobalVars.Setting.LayoutID == 0)
          {
            uctmMenue.Location = new Point(iControlMenueLeft, GlobalVars.ControlSetting.TopStarting);
            uctmMenue.Size = new Size(iControlMenueWidth, buttonHeight);
          }
          else
          {
            if (GlobalVars.Setting.LayoutID == 2 || GlobalVars.Setting.LayoutID == 1  || GlobalVars.Setting.LayoutID == 3)
            {
              uctmMenue.Location = new Point(iControlMenueLeft, GlobalVars.ControlSetting.TopStarting);
              if (GlobalVars.Setting.LayoutID == 3)
              {
                uctmMenue.Size = new Size(iControlMenueWidth, buttonHeight);
              }
              else
              {
                uctmMenue.Size = new Size(iControlMenueWidth, buttonHeight);
              }
            }
            else if (GlobalVars.Setting.LayoutID == 4)
            {
              uctmMenue.Location = new Point(iControlMenueLeft, pnlCat.Height);
              uctmMenue.Size = new Size(GlobalVars.MainFormWidth, GlobalVars.MainFormHeight - uctmMenue.Top);
            }
            else if (GlobalVars.Setting.LayoutID == 5)
            {
              uctmMenue.Location = new Point(pnlCat.Left, pnlCat.Height);
              uctmMenue.Size = new Size(GlobalVars.MainFormWidth - pnlCat.Left, GlobalVars.MainFormHeight - uctmMenue.Top);
            }
            else
            {
              uctmMenue.Location = new Point(iControlMenueLeft, GlobalVars.ControlSetting.TopStarting);
              uctmMenue.Size = new Size(iControlMenueWidth, buttonHeight);
            }
          }
          uctmMenue.BackColor = GlobalVars.Setting.BackColor;

          if (ID_BuffetCategory != null)
          {
            // Only the control for id -2 is visible at creation; every other category control
            // starts hidden.
            uctmMenue.Visible = Convert.ToInt32(ID_BuffetCategory) == -2;
            List<touchme.TouchButton> buttonList = GlobalVars.DataBase.ItemButtonsByCategory(Convert.ToInt32(ID_BuffetCategory));

            iNumber += 1;

            if (_currentItemCategoryContainer != null)
            {
              // update row- and columnsize
              uctmMenue.Rows = (short)_currentItemCategoryContainer.ViewRows;
              uctmMenue.Columns = (short)_currentItemCategoryContainer.ViewColumns;
            }

            uctmMenue.MouseEvents = false;


            uctmMenue.CreateButtons(buttonList);
          }
          else
          {
            uctmMenue.Visible = false;
          }

          uctmMenue.RelativeImageHeigt = GlobalVars.Setting.MenueImageHeight;
          if (GlobalVars.Setting.MenuImageFolder.Length > 0)
          {
            uctmMenue.ImageFolder = GlobalVars.Setting.MenuImageFolder;
          }
          #endregion Controls
          // Clicks on any menu button, in every created control, go to the same uctmMenue_Clicked
          // handler.
          uctmMenue.Clicked += uctmMenue_Clicked;

          if (GlobalVars.Setting.IsMobileHost)
          {
            uctmMenue.Enabled = !GlobalVars.Setting.MobileLockTill;
          }
          else
          {
            uctmMenue.Enabled = true;
          }

          this.Controls.Add(uctmMenue);
          lstMenuControls.Add(uctmMenue.Name);


          // Counters are filled in the background only when there is sale data. The task is not
          // awaited, so its errors are handled inside SetCounterOnMenuControls.
          if (GlobalVars.DataBase.SaleDataCount > 0)
            Task.Run(() => { return SetCounterOnMenuControls(uctmMenue.Name); });

        }
      }
      catch (Exception er)
      {
        Log.LogError(er, "frmTouchMe.CreateMenueControls [" + ID_BuffetCategory + "]", true);
      }
    }

    /// <summary>
    /// When touch counters are on, clears the counter on every listed control that still exists;
    /// names whose control is gone return null and are skipped.
    /// </summary>
    private async Task ClearCounterOnMenuControls()
    {

      if (GlobalVars.Setting.TouchCounter)
      {
        await Task.Run(async () => {
          foreach (var item in lstMenuControls)
          {
            touchme.uctouchme c = (touchme.uctouchme)Controls[item];

            if (c != null)
              await c.ClearCounter();
          }

          return;
        });
      }
    }

    /// <summary>
    /// Refreshes touch counters from the cart's item totals, either for all listed controls when
    /// the name is null or only for the named one. Each control's labels are first reset to zero,
    /// then set per item id with pieces rounded up, so 1.5 gives 2 and 0.2 gives 1. Exceptions are
    /// logged.
    /// </summary>
    private async Task SetCounterOnMenuControls(string menuControlName = null)
    {
      try
      { 
        if (GlobalVars.Setting.TouchCounter)
        {
          await Task.Run(() => {
            List<ItemTotalById> lstIdCount = GlobalVars.Billing.CurrentCart.GetItemTotalsById();

            foreach (var item in lstMenuControls)
            {
              if (menuControlName == null || item == menuControlName)
              {
                touchme.uctouchme c = (touchme.uctouchme)Controls[item];

                if (c != null)
                {
                  c.SetCounterLabelToZero();

                  foreach (var idCount in lstIdCount)
                  {

                    c.SetTouchCount(idCount.Id, (int)Math.Ceiling(idCount.Pieces));
                  }
                }
              }
            }

            return;
          });
        }
      }
      catch (Exception er)
      {
        Log.LogError(er, this.Name + ".SetCounterOnMenuControls", true);
      }
    }

    #endregion CreateControls

    /// <summary>
    /// Checks the configured process names in slots 1 to 5. Any slot with a name set and no running
    /// process of that name is started. If the name or process lookup throws, that slot is started
    /// anyway.
    /// </summary>
    private void procStarted()
    {
      Log.LogInfo("procStarted", Name);

      for (short i = 1; i <= 5; i++)
      {
        try
        {
          if (GlobalVars.Setting.ProcessName(i).Length > 0 && Process.GetProcessesByName(GlobalVars.Setting.ProcessName(i)).Length == 0)
            procstart(i);
        }
        catch
        {
          procstart(i);
        }
      }
    }

    /// <summary>
    /// Recomputes support and tax support for every tmpSell row. When a customer exists and the
    /// row's supporting value is nonzero, SQLCommand.Support is called with the employee group,
    /// menu, rotation, tax-support flag, price, tax and sell type. The first two results are
    /// stored, rounded to two decimals. All other rows get zero.
    /// </summary>
    private void ReCalculateMenueSupport()
    {
      Log.LogInfo("ReCalculateMenueSupport", Name);

      DataTable dtms = GlobalVars.DataBase.Data.Tables["tmpSell"];
      {
        int xx;
        var withBlock = dtms;
        for (xx = 0; xx <= withBlock.Rows.Count - 1; xx++)
        {
          if (Math.Abs(Convert.ToDecimal(withBlock.Rows[xx]["supporting"])) > 0m && GlobalVars.Customer.Exists)
          {
            int ID_Sell = Convert.ToInt32(withBlock.Rows[xx]["ID_Sell"]);
            // Assumes a matching BuffetMenue row for the sell id and sell type. With none, dtr[0]
            // throws, and since there is no catch here, the exception reaches the caller.
            DataRow[] dtr = GlobalVars.DataBase.Data.Tables["BuffetMenue"].Select("ID_BuffetMenue=" + ID_Sell + " AND SellType='" + withBlock.Rows[xx]["SellType"] + "'");
            decimal[] taxsup = GlobalVars.SQLCommand.Support(Convert.ToInt32(GlobalVars.Customer.EmployeeData["ID_EmployeeGroup"]), Convert.ToInt32(dtr[0]["ID_Menue"]), CurrentRotationId, Convert.ToByte(GlobalVars.Customer.EmployeeData["taxsupport"]), Convert.ToDecimal(dtr[0]["price"]), Convert.ToDecimal(dtr[0]["tax"]), withBlock.Rows[xx]["SellType"].ToString());
            // Math.Round on a decimal rounds halves to even by default, so 2.345 becomes 2.34 and
            // 2.355 becomes 2.36.
            withBlock.Rows[xx]["support"] = Math.Round(taxsup[0], 2);
            withBlock.Rows[xx]["taxsupport"] = Math.Round(taxsup[1], 2);
          }
          else
          {
            withBlock.Rows[xx]["support"] = 0;
            withBlock.Rows[xx]["taxsupport"] = 0;
          }
        }
      }
    }

    

  }
}
