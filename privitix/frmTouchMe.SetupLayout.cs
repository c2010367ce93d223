/*
 * Lays out the touch form's controls from the settings held in GlobalVars. It first stores the
 * usable width and height in GlobalVars.MainFormWidth and MainFormHeight, then styles the child
 * controls and turns the percentage settings in LayoutWorkSpace and LayoutWorkSpaceSale into pixel
 * columns and rows. When payment mode is not quick, it builds a separate billing screen. It then
 * adjusts positions for the chosen LayoutID and fills a table of quick cash-amount buttons. Many
 * steps read positions written by earlier steps, so changing their order changes the result. Any
 * exception is logged, and the rest of the layout is skipped.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using cardsandkeys;
using privitix.classes;
using drawer;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Image = System.Drawing.Image;

namespace privitix
{
    public partial class frmTouchMe : System.Windows.Forms.Form
    {
        /// <summary>
        /// Runs the whole layout in one pass and writes the form fields iControl*Left/Width, wmove,
        /// hmove, defaultSellGridHeight and defaultSellGridTop for other members of the partial
        /// class. It ends by calling SetupInfoScreen, SetupFilterButtons and SetupKioskLayout, in
        /// that order.
        /// </summary>
        private void SetupLayout()
        {
            Log.LogInfo("SetupLayout", Name);
            // Position counter for the quick-amount buttons built near the end. It is reset to
            // zero before use.
            var i = 0;

            try
            {
                // The usable area takes the button gap off both sides and the gap plus title-bar
                // height off the vertical size. For example, Width 1024 with ButtonGap 5 gives
                // MainFormWidth 1014.
                GlobalVars.MainFormWidth = Width - GlobalVars.Setting.ButtonGap * 2;
                GlobalVars.MainFormHeight = Height - GlobalVars.Setting.ButtonGap - GlobalVars.FORM_TITLE_HEIGHT;

                lblDescr.BackColor = GlobalVars.Setting.BackColor;

                // Runs before the colour and size assignments below, so any value SetupMainScreen
                // sets on these same controls can be replaced here.
                SetupMainScreen();

                BackColor = GlobalVars.Setting.BackColor;
                ucCardsAndKeys1.BackColor = GlobalVars.Setting.BackColor;

                ucButtons.MouseDownColor = GlobalVars.Setting.ButtonBackColor;
                ucButtons.MouseLeaveColor = GlobalVars.Setting.ButtonBackColor;
                ucButtons.MouseUpColor = GlobalVars.Setting.ButtonBackColor;
                ucButtons.Gap = GlobalVars.Setting.ButtonGap;
                ucButtons.Triangle = GlobalVars.Setting.ButtonTriangle;
                // The general button grid is always ten columns wide, whatever the settings say.
                ucButtons.Columns = 10;
                ucButtons.ButtonForeColor = GlobalVars.Setting.ButtonForeColor;

                uctmPayment.ButtonFont = GlobalVars.Setting.ButtonFont;
                uctmPayment.ButtonForeColor = GlobalVars.Setting.ButtonForeColor;
                uctmBillingButtons.ButtonFont = GlobalVars.Setting.ButtonFont;
                uctmBillingButtons.ButtonForeColor = GlobalVars.Setting.ButtonForeColor;

                uctmPayment.Triangle = 0;
                uctmCategories.ImageFolder = GlobalVars.Setting.MenuImageFolder;

                uctmCategories.Gap = GlobalVars.Setting.ButtonGap;
                uctmCategories.Triangle = GlobalVars.Setting.ButtonTriangle;
                uctmCategories.ButtonForeColor = GlobalVars.Setting.ButtonForeColor;

                ucButtons.Gap = GlobalVars.Setting.ButtonGap;
                ucButtons.Triangle = GlobalVars.Setting.ButtonTriangle;

                uctmPayment.Gap = GlobalVars.Setting.ButtonGap;
                uctmPayment.Triangle = GlobalVars.Setting.ButtonTriangle;

                ucNumbers.ButtonForeColor = GlobalVars.Setting.ButtonForeColor;
                ucNumbers.ButtonFont = GlobalVars.Setting.ButtonFont;

                // The boolean flags are passed to the shared ControlSetting helper as they stand.
                // The helper also receives ucNumbers after its font and colour have been set.
                GlobalVars.ControlSetting.SetupNumberControl(ucNumbers, false, true, false, true, true);

                ucTMTextBlock.Left = 0;
                ucTMTextBlock.Top = 0;
                // The text block spans the main width less two minimum button widths. Its height
                // is taken from pnlCustomer and ucEGRebate as they are now, before those heights
                // are zeroed or reset further down.
                ucTMTextBlock.Width = GlobalVars.MainFormWidth - (int)GlobalVars.MinButtonWidth * 2;
                ucTMTextBlock.Height = pnlCustomer.Height + ucEGRebate.Height;

                ucTMTextBlock.ButtonForeColor = GlobalVars.Setting.ButtonForeColor;
                ucEGRebate.ButtonForeColor = GlobalVars.Setting.ButtonForeColor;

                // This loop goes only one level deep. Each direct child of a top-level Panel is
                // passed to SetupControls, but the Panel itself is not. Any other top-level
                // control is passed directly.
                foreach (Control cPanelHelp in Controls)
                {
                    if (cPanelHelp is Panel)
                    {
                        foreach (Control cControlHelp in cPanelHelp.Controls)
                        {
                            SetupControls(cControlHelp);
                        }
                    }
                    else
                    {
                        SetupControls(cPanelHelp);
                    }
                }

                txtPcs.Font = GlobalVars.Setting.ActionTextFont;
                txtSFilter.Font = GlobalVars.Setting.ActionTextFont;

                lblCustomer.Font = GlobalVars.Setting.ButtonFont;
                lblCustomer.BackColor = GlobalVars.Setting.ButtonImportantBackColor;
                lblCustomer.ForeColor = GlobalVars.Setting.ButtonForeColor;
                lblCustomer.Top = 0;
                lblCustomer.Left = 0;
                // lblCustomer fills pnlCustomer at its current size, so the panel shows as a
                // single coloured label.
                lblCustomer.Width = pnlCustomer.Width;
                lblCustomer.Height = pnlCustomer.Height;

                pnlCustomer.BorderStyle = BorderStyle.None;
                pnlCustomer.BackColor = GlobalVars.Setting.ButtonImportantBackColor;

                // Replaces the menu image folder given to uctmCategories earlier, so that control
                // ends up using the category folder.
                uctmCategories.ImageFolder = GlobalVars.Setting.CategoryImageFolder;
                uctmCategoriesLevel3.ImageFolder = GlobalVars.Setting.CategoryImageFolder;

                // wmove and hmove are the distances from the current right edge of pnlCustomer and
                // the current bottom edge of ucButtons to the edges of the main area. Both are
                // measured before any of those controls are moved.
                wmove = GlobalVars.MainFormWidth - pnlCustomer.Width - pnlCustomer.Left;
                hmove = GlobalVars.MainFormHeight - ucButtons.Height - ucButtons.Top;

                // Shifts pnlCustomer right by wmove so that its right edge meets MainFormWidth.
                pnlCustomer.Left = pnlCustomer.Left + wmove;

                lblCustomer.Top = 0;

                ucButtons.ButtonFont = GlobalVars.Setting.ButtonFont;
                ucButtons.ForeColor = GlobalVars.Setting.ButtonForeColor;

                uctmCategories.ButtonFont = GlobalVars.Setting.ButtonFont;
                uctmCategories.ForeColor = GlobalVars.Setting.ButtonForeColor;

                lblHeader.Visible = false;

                // Without employee control, the customer panel gets zero height. The sum
                // pnlCustomer.Top + pnlCustomer.Height used below then puts ucEGRebate directly at
                // the starting top.
                if (!GlobalVars.Setting.EmployeeControl)
                {
                    pnlCustomer.Height = 0;
                    pnlCustomer.Visible = false;
                }

                // With no rebate, a zero height lets the sell grid and the other controls stacked
                // under ucEGRebate move up by the full rebate row.
                if (!GlobalVars.Billing.RebateExists)
                {
                    ucEGRebate.Height = 0;
                    ucEGRebate.Visible = false;
                }
                else
                {
                    ucEGRebate.Height = (int)GlobalVars.MinButtonHeight;
                }

                iControlMenueLeft = 0;
                // Column positions are percentages of MainFormWidth, calculated in double and
                // truncated. With width 1000 and LayoutWorkSpace 20/50/30, categories start at
                // 200, payments start at 700 and are 300 wide, and categories are 500 wide.
                if (GlobalVars.Setting.LayoutID != (int)LayoutStyle.withoutTMMenu)
                    iControlCategoryLeft = (int)(GlobalVars.MainFormWidth * GlobalVars.Setting.LayoutWorkSpace[0] / 100.0);

                else // no menue
                    iControlCategoryLeft = 0;

                // The payment column always starts after the first two percentages. This holds
                // even in the no-menu layout, where the category column itself starts at 0.
                iControlPaymentLeft = (int)(GlobalVars.MainFormWidth *
                                            (GlobalVars.Setting.LayoutWorkSpace[1] +
                                             GlobalVars.Setting.LayoutWorkSpace[0]) / 100.0);

                iControlMenueWidth = (int)(GlobalVars.MainFormWidth * GlobalVars.Setting.LayoutWorkSpace[0] / 100.0);

                iControlPaymentWidth = (int)(GlobalVars.MainFormWidth * GlobalVars.Setting.LayoutWorkSpace[2] / 100.0);
                // In the top-sell/bottom-payment layout, categories take the payment column's
                // width instead of the middle percentage.
                if (GlobalVars.Setting.LayoutID != (int)LayoutStyle.withTMMenuAndCategoriesTopSellBottomPayment)
                {
                    iControlCategoryWidth = (int)(GlobalVars.MainFormWidth * GlobalVars.Setting.LayoutWorkSpace[1] / 100.0);
                }
                else
                    iControlCategoryWidth = iControlPaymentWidth;

                pnlCat.Left = iControlCategoryLeft;
                pnlCat.Top = GlobalVars.ControlSetting.TopStarting;

                pnlCustomer.Top = GlobalVars.ControlSetting.TopStarting;
                pnlCustomer.Left = iControlPaymentLeft;

                pnlPayments.Left = iControlPaymentLeft;

                
                pnlCat.Width = iControlCategoryWidth;
                pnlCustomer.Width = iControlPaymentWidth;
                pnlPayments.Left = iControlPaymentLeft;
                pnlPayments.Width = iControlPaymentWidth;

                ucEGRebate.Left = iControlPaymentLeft;
                ucEGRebate.Width = iControlPaymentWidth;

                ugtSell.Width = iControlPaymentWidth;
                ugtSell.Left = iControlPaymentLeft;

                // LayoutWorkSpaceSale percentages use integer arithmetic, so the results truncate.
                // For example, a height of 700 at 15 percent gives 105.
                pnlCustomer.Height = GlobalVars.MainFormHeight * GlobalVars.Setting.LayoutWorkSpaceSale[0] / 100;

                // The sell grid gives up the rebate row's height so that the rebate row and the
                // grid together fill the configured share.
                ugtSell.Height = GlobalVars.MainFormHeight * GlobalVars.Setting.LayoutWorkSpaceSale[2] / 100 -
                                 ucEGRebate.Height;
                // Holds the grid share without the rebate deduction. This value is replaced near
                // the end by the grid's final height.
                defaultSellGridHeight = GlobalVars.MainFormHeight * GlobalVars.Setting.LayoutWorkSpaceSale[2] / 100 ;

                ucEGRebate.Top = pnlCustomer.Top + pnlCustomer.Height;
                // Categories start one gap below the search text box and run to the bottom of the
                // main area.
                uctmCategories.Top = txtSFilter.Top + txtSFilter.Height + GlobalVars.Setting.ButtonGap;
                uctmCategories.Height = GlobalVars.MainFormHeight - uctmCategories.Top + GlobalVars.Setting.ButtonGap;
                uctmCategories.Width = iControlCategoryWidth;

                // Outside the top-sell layout, categories form one column and the sell grid sits
                // under the rebate row. In the top-sell layout, categories form a scrolling
                // two-by-two grid inside a panel of LayoutWorkSpaceSale[1] percent, and the sell
                // grid starts one gap below that panel.
                if (GlobalVars.Setting.LayoutID != (int)LayoutStyle.withTMMenuAndCategoriesTopSellBottomPayment)
                {
                    uctmCategories.Columns = 1;
                    ugtSell.Top = ucEGRebate.Top + ucEGRebate.Height;
                }
                else
                {
                    pnlCat.Height = GlobalVars.MainFormHeight * GlobalVars.Setting.LayoutWorkSpaceSale[1] / 100;
                    uctmCategories.Height = pnlCat.Height - txtPcs.Top - txtPcs.Height;
                    uctmCategories.Rows = 2;
                    uctmCategories.Columns = 2;
                    uctmCategories.AutoScroll = true;

                    ugtSell.Top = pnlCat.Top + pnlCat.Height +
                                  GlobalVars.Setting.ButtonGap;
                }

                // The payments panel always starts where the sell grid ends. Later layout branches
                // may move it again.
                pnlPayments.Top = ugtSell.Top + ugtSell.Height;
                pnlPayments.Height = GlobalVars.MainFormHeight * GlobalVars.Setting.LayoutWorkSpaceSale[3] / 100;

                // In quick mode, one row of ugPayments stays inside pnlPayments. Otherwise both
                // payment controls collapse here, because they are moved to pnlBilling further
                // down.
                if (GlobalVars.Setting.PaymentMode != classes.Settings.PaymentModes.Quick)
                {
                    uctmPayment.Height = 0;
                    ugPayments.Height = 0;
                }
                else
                {
                    ugPayments.Height = (int)GlobalVars.MinButtonHeight;
                }

                // Without support calculation, the two extra labels are hidden. lblToPay is
                // stretched across the panel down to the current ugPayments.Top, and its font size
                // is doubled.
                if (!GlobalVars.Setting.CalculateSupport)
                {
                    lblSupporting.Visible = false;
                    lblSum.Visible = false;
                    lblToPay.Top = 0;
                    lblToPay.Height = ugPayments.Top;
                    lblToPay.Left = 0;
                    lblToPay.Width = pnlPayments.Width;
                    lblToPay.Font = new Font(lblToPay.Font.FontFamily, lblToPay.Font.Size * 2);
                }

                // Stacks the payment grid directly under lblToPay, then the payment buttons under
                // the grid. This has to come after the block above, because that block reads
                // ugPayments.Top before it changes.
                ugPayments.Top = lblToPay.Top + lblToPay.Height;

                uctmPayment.Top = ugPayments.Top + ugPayments.Height;

                CreateBillingButtons();

                // Builds the full-screen billing panel used outside quick mode. A picture fills
                // the left part, and a right-hand column two PaymentControlWidths wide holds the
                // controls.
                if (GlobalVars.Setting.PaymentMode != classes.Settings.PaymentModes.Quick)
                {
                    pnlBilling.Left = 0;
                    pnlBilling.Top = 0;
                    pnlBilling.Width = GlobalVars.MainFormWidth;
                    pnlBilling.Height = GlobalVars.MainFormHeight - pnlBilling.Top;

                    // Adding the controls to pnlBilling makes it their parent in WinForms, which
                    // takes them out of their previous container.
                    pnlBilling.Controls.Add(uctmPayment);
                    pnlBilling.Controls.Add(ugPayments);

                    uctmPayment.Height = (int)GlobalVars.MinButtonHeight * 3;

                    var oFont = new Font(GlobalVars.Setting.DefaultFormFont.FontFamily,
                        GlobalVars.Setting.DefaultFormFont.Size * 1.5f,
                        GlobalVars.Setting.DefaultFormFont.Style);

                    // Only the height of the measured text is used. It sets the row height shared
                    // by the billing labels and text boxes.
                    var sSize = CreateGraphics().MeasureString("12345678,90", oFont);

                    var tHeight = (int)sSize.Height + GlobalVars.Setting.ButtonGap;

                    // Vertical space left after six button rows, three grid rows and five text
                    // rows. Dividing it by 8 matches the eight tSpace gaps used in the column
                    // below. For example, 768 - 360 - 90 - 200 = 118 gives tSpace 14. A negative
                    // result is clamped to 0.
                    int tCalcSpace = (GlobalVars.MainFormHeight
                                     - (int)GlobalVars.MinButtonHeight * 6
                                     - GlobalVars.Setting.GridRowHeight * 3
                                     - tHeight * 5);

                    int tSpace = tCalcSpace / 8;
                    if (tSpace < 0)
                        tSpace = 0;

                    // tWidth is the left edge of the right-hand column and also the width of the
                    // picture.
                    int tWidth = pnlBilling.Width - 2 * GlobalVars.ControlSetting.PaymentControlWidth;

                    pnlBilling.BackColor = GlobalVars.Setting.BackColor;

                    try
                    {
                        pbPMCash.Left = 0;
                        pbPMCash.Top = 0;

                        // Uses the logo file next to the executable if it exists, and otherwise a
                        // built-in resource image. If loading fails, the error is logged inside
                        // this try, and the layout continues.
                        if (!File.Exists(Application.StartupPath + "\\Image\\logo_partner.png"))
                        {
                            pbPMCash.Image = Privitix.Languages.Resources.imgStartup;
                        }
                        else
                        {
                            pbPMCash.Image = Image.FromFile(
                            Application.StartupPath + "\\Image\\logo_partner.png");
                        }
                        

                        pbPMCash.Width = tWidth;
                        pbPMCash.Height = pnlBilling.Height;
                    }
                    catch (Exception ex)
                    {
                        
                        Log.LogError(ex, "frmTouchMe.SetupLayout.LoadCashImage", true);
                    }

                    // Applies one font, height and width to each text box and label on the billing
                    // panel. In dispensing mode, those controls and all buttons are hidden. Later
                    // lines reposition and resize specific controls, and those assignments take
                    // precedence.
                    foreach (Control ctl in pnlBilling.Controls)
                    {
                        // Text boxes have AutoSize turned off first, so the fixed height set below
                        // takes effect.
                        if (ctl is TextBox)
                        {
                            ctl.AutoSize = false;
                        }

                        if (ctl is TextBox || ctl is Label)
                        {
                            ctl.Font = oFont;
                            ctl.Height = tHeight;
                            ctl.Width = GlobalVars.ControlSetting.PaymentControlWidth;
                            ctl.Visible = !GlobalVars.Setting.UseDispensingSystemIn;
                        }

                        if (ctl is Button)
                        {
                            ctl.Visible = !GlobalVars.Setting.UseDispensingSystemIn;
                        }
                    }

                    // The cancel button opens the right-hand column at the top, and the customer
                    // info label sits directly below it.
                    btnPMCancelPayment.Top = 0;
                    btnPMCancelPayment.Left = tWidth;
                    btnPMCancelPayment.Width = 2 * GlobalVars.ControlSetting.PaymentControlWidth;
                    btnPMCancelPayment.BackColor = BackColor;
                    btnPMCancelPayment.ForeColor = Color.DarkRed;
                    btnPMCancelPayment.Font = new Font(GlobalVars.Setting.FontName, 30, FontStyle.Bold);
                    btnPMCancelPayment.Height = (int)GlobalVars.MinButtonHeight;
                    btnPMCancelPayment.TextAlign = ContentAlignment.MiddleRight;


                    lblCustomerInfo.Left = tWidth;
                    lblCustomerInfo.Top = btnPMCancelPayment.Top + btnPMCancelPayment.Height;
                    lblCustomerInfo.Width = 2 * GlobalVars.ControlSetting.PaymentControlWidth;
                    lblCustomerInfo.BackColor = lblCustomer.BackColor;
                    lblCustomerInfo.Font = lblCustomer.Font;
                    lblCustomerInfo.Height = (int)GlobalVars.MinButtonHeight;

                    

                    lblPMToPayCaption.Left = tWidth;
                    // The first tSpace gap separates the customer info from the amount-to-pay
                    // caption. The value label sits to the right of the caption.
                    lblPMToPayCaption.Top = lblCustomerInfo.Top + lblCustomerInfo.Height + tSpace;
                    lblPMToPay.Left = tWidth + (lblPMToPayCaption.Width);
                    lblPMToPay.Top = lblPMToPayCaption.Top;

                    // When pax is recorded, its caption and text box form a row under the amount
                    // to pay, and the text box stretches to the panel's right edge less a gap.
                    // Otherwise lblPax height is 0, so it adds nothing to the payment-button top
                    // below.
                    if (GlobalVars.Setting.RecordPax)
                    {
                        lblPax.Top = lblPMToPay.Top + lblPMToPay.Height;
                        lblPax.Left = lblPMToPayCaption.Left;
                        lblPax.Width = lblPMToPayCaption.Width;
                        txtPax.Top = lblPax.Top;
                        txtPax.Left = lblPMToPay.Left;
                        txtPax.Width = pnlBilling.Width - txtPax.Left - (int)GlobalVars.MinButtonGap;
                    }
                    else
                    {
                        lblPax.Height = 0;
                        lblPax.Visible = false;
                        txtPax.Visible = false;
                    }

                    uctmPayment.Width = 2 * GlobalVars.ControlSetting.PaymentControlWidth;
                    uctmPayment.Left = tWidth;
                    uctmPayment.Top = lblPMToPayCaption.Top + lblPMToPayCaption.Height + lblPax.Height + tSpace;
                    // Sets the payment button height to its row count times the minimum button
                    // height, which replaces the three-row height set earlier.
                    uctmPayment.Height = (uctmPayment.Rows * (int)GlobalVars.MinButtonHeight);

                    ugPayments.Visible = true;
                    // The payment grid shows PayRows rows of GridRowHeight, and the grid's default
                    // row height is set to match.
                    ugPayments.Height = GlobalVars.Setting.GridRowHeight * GlobalVars.Setting.PayRows;
                    ugPayments.Left = tWidth;
                    ugPayments.Width = 2 * GlobalVars.ControlSetting.PaymentControlWidth;
                    ugPayments.Top = uctmPayment.Top + uctmPayment.Height + tSpace;

                    ugPayments.DisplayLayout.Override.DefaultRowHeight = GlobalVars.Setting.GridRowHeight;

                    // The tip rows are kept in place but get zero height. The tSpace gaps around
                    // them still apply, so they stay in the vertical budget.
                    lblPMTipCaption.Height = 0;
                    txtPMTip.Height = 0;
                    lblPMTipCaption.Left = tWidth;
                    lblPMTipCaption.Top = ugPayments.Top + ugPayments.Height + tSpace;
                    txtPMTip.Left = tWidth + lblPMTipCaption.Width;
                    txtPMTip.Top = lblPMTipCaption.Top;

                    lblPMTipValueCaption.Height = 0;

                    lblPMTipValue.Height = 0;

                    lblPMTipValueCaption.Left = tWidth;
                    lblPMTipValueCaption.Top = lblPMTipCaption.Top + lblPMTipCaption.Height + tSpace;
                    lblPMTipValue.Left = tWidth + lblPMTipValueCaption.Width;
                    lblPMTipValue.Top = lblPMTipValueCaption.Top;

                    lblPMGiven.Left = tWidth;
                    lblPMGiven.Top = lblPMTipValueCaption.Top + lblPMTipValueCaption.Height + tSpace;

                    txtPMGiven.Left = lblPMGiven.Left + lblPMGiven.Width;
                    txtPMGiven.Top = lblPMGiven.Top;

                    lblPMReturnCaption.Left = tWidth;
                    lblPMReturnCaption.Top = lblPMGiven.Top + lblPMGiven.Height + tSpace;
                    lblPMReturn.Left = lblPMReturnCaption.Left + lblPMReturnCaption.Width;
                    lblPMReturn.Top = lblPMReturnCaption.Top;

                    btnPrintBill.Left = tWidth;
                    btnPrintBill.Top = lblPMReturn.Top + lblPMReturn.Height + tSpace;
                    btnPrintBill.Height = (int)GlobalVars.MinButtonHeight;
                    // Zero width leaves btnBill as the visible button at this position, because
                    // both share the same left and top.
                    btnPrintBill.Width = 0;
                    
                    btnBill.Left = tWidth;
                    btnBill.Top = btnPrintBill.Top;
                    btnBill.Height = (int)GlobalVars.MinButtonHeight;
                    btnBill.Width = ugPayments.Width;

                    btnRequest.Width = ugPayments.Width;
                    // btnRequest sits just left of the customer info label, at the same top,
                    // outside the right-hand column.
                    btnRequest.Left = lblCustomerInfo.Left - btnRequest.Width;
                    btnRequest.Top = lblCustomerInfo.Top;
                    btnRequest.Height = (int)GlobalVars.MinButtonHeight;

                    // In dispensing mode, the customer info label is made visible again after the
                    // loop hid it. It covers the column to the right of the picture over the
                    // form's full Height, with a fixed text, and BringToFront places it above the
                    // other billing controls.
                    if (GlobalVars.Setting.UseDispensingSystemIn)
                    {
                        lblCustomerInfo.Visible = true;
                        lblCustomerInfo.Top = 0;
                        lblCustomerInfo.Left = pbPMCash.Width;
                        lblCustomerInfo.Height = Height;
                        lblCustomerInfo.Text = "Schankanlagenbetrieb\n";
                        lblCustomerInfo.BackColor = Color.Gray;
                        lblCustomerInfo.BringToFront();
                    }
                }

                // Fits the category panel's height to the bottom of the category buttons. This
                // applies in every layout, including after the percentage-based height of the
                // top-sell layout.
                pnlCat.Height = uctmCategories.Top + uctmCategories.Height;

                txtSFilter.Left = txtPcs.Left + txtPcs.Width + GlobalVars.Setting.ButtonGap;
                txtSFilter.Top = txtPcs.Top;

                // The search box sits one gap right of the pieces box and stretches to the
                // category panel's right edge less one gap. For example, panel 500, box Left 120
                // and gap 5 give Width 375.
                txtSFilter.Width = pnlCat.Width - txtSFilter.Left - GlobalVars.Setting.ButtonGap;

                // In the no-menu layout, the sell grid sits under the customer and rebate rows.
                // The payments panel is anchored one gap above the bottom, and the grid fills the
                // space between. For example, height 700, grid Top 120, payments 150 and gap 5
                // give a grid height of 425.
                if (GlobalVars.Setting.LayoutID == (int)LayoutStyle.withoutTMMenu) // no menue and no category
                {
                    iControlMenueLeft = iControlCategoryLeft + iControlCategoryWidth;
                    iControlCategoryLeft = 0;

                    pnlCat.Top = pnlCustomer.Top;
                    uctmCategories.Columns = 1;
                    pnlCat.Height = uctmCategories.Top + uctmCategories.Height;

                    ugtSell.Top = pnlCustomer.Top + pnlCustomer.Height + ucEGRebate.Height;

                    pnlPayments.Top = GlobalVars.MainFormHeight - pnlPayments.Height - GlobalVars.Setting.ButtonGap;

                    ugtSell.Height = GlobalVars.MainFormHeight - ugtSell.Top - pnlPayments.Height -
                                     GlobalVars.Setting.ButtonGap;
                }
                else if (GlobalVars.Setting.LayoutID != (int)LayoutStyle.simple)
                {
                    if (GlobalVars.Setting.LayoutID == (int)LayoutStyle.withTMMenuAndCategoriesTopSellBottomPayment)
                    {
                        // In the top-sell layout, the rebate row moves under the pieces box, and
                        // the categories fill from it down to the sell grid's top.
                        ucEGRebate.Top = txtPcs.Top + txtPcs.Height + (int)GlobalVars.MinButtonGap;
                        uctmCategories.Top = ucEGRebate.Top + ucEGRebate.Height;
                        uctmCategories.Height = ugtSell.Top - uctmCategories.Top;
                    }
                    else if (GlobalVars.Setting.LayoutID == (int)LayoutStyle.withTMMenuAndCategoriesBottomSellPayment)
                    {
                        uctmCategories.Columns = 2;

                        // In this layout, the category panel leaves two rows of button height plus
                        // gap free at the bottom.
                        pnlCat.Height = GlobalVars.MainFormHeight - 2 * (int)(GlobalVars.MinButtonHeight + GlobalVars.Setting.ButtonGap);
                        
                        ugtSell.Top = pnlCustomer.Top + pnlCustomer.Height + ucEGRebate.Height;

                        pnlPayments.Top = GlobalVars.MainFormHeight - pnlPayments.Height - GlobalVars.Setting.ButtonGap;

                        ugtSell.Height = GlobalVars.MainFormHeight - ugtSell.Top - pnlPayments.Height -
                                         GlobalVars.Setting.ButtonGap;

                        // After the grid has been sized, the payments panel is tied to the grid's
                        // bottom and stretched to one gap above the bottom of the main area.
                        pnlPayments.Top = ugtSell.Top + ugtSell.Height;
                        pnlPayments.Height = GlobalVars.MainFormHeight - pnlPayments.Top - GlobalVars.Setting.ButtonGap;

                    }
                    else if (GlobalVars.Setting.LayoutID == (int)LayoutStyle.categoriesOnly)
                    {
                        // Setting Buttonanzeige
                        uctmCategories.Rows = 1;
                        // The categories-only layout shows one row of five category buttons across
                        // the top. A toggle button fills the remaining strip, two minimum button
                        // widths wide, and the payment panel and billing buttons are hidden.
                        uctmCategories.Columns = 5;
                        pnlCat.Top = 0;
                        pnlCat.Left = 0;
                        pnlCat.Width = GlobalVars.MainFormWidth;
                        pnlCat.Height = (int)GlobalVars.MinButtonHeight;
                        
                        pnlCustomer.Left = 0;
                        pnlCustomer.Width = GlobalVars.MainFormWidth;

                        txtPcs.Visible = false;
                        txtSFilter.Visible = false;

                        // uctmCategories
                        uctmCategories.Left = 0;
                        uctmCategories.Top = 0;
                        uctmCategories.Height = pnlCat.Height;
                        uctmCategories.Width = (int)(GlobalVars.MainFormWidth - 2 * GlobalVars.MinButtonWidth);

                        // btntogglemenu
                        btnToggleMenuPayments.Left = uctmCategories.Width;
                        btnToggleMenuPayments.Width = pnlCat.Width - uctmCategories.Width;
                        btnToggleMenuPayments.Height = pnlCat.Height;
                        btnToggleMenuPayments.Visible = true;

                        pnlPayments.Visible = false;
                        uctmBillingButtons.Visible = false;

                        // ucEGRebate
                        ucEGRebate.Top = uctmCategories.Height;
                        ucEGRebate.Left = 0;
                        ucEGRebate.Width = GlobalVars.MainFormWidth;
                        ucEGRebate.Visible = false;

                        // ugtsell
                        ugtSell.Top = ucEGRebate.Top + ucEGRebate.Height;
                        ugtSell.Left = 0;
                        ugtSell.Width = GlobalVars.MainFormWidth;

                        // pnlpayments
                        pnlPayments.Left = 0;
                        pnlPayments.Top = ugtSell.Top + ugtSell.Height;
                        pnlPayments.Width = GlobalVars.MainFormWidth;

                        // uctmbillingbuttons
                        uctmBillingButtons.Left = 0;
                        uctmBillingButtons.Width = GlobalVars.MainFormWidth;

                        // uctmtextblock
                        ucTMTextBlock.Width = btnToggleMenuPayments.Left;
                        btnToggelugtSell.Left = ucTMTextBlock.Width;
                    }
                }

                lblDescr.Top = 0;
                lblDescr.Left = 0;
                lblDescr.Height = GlobalVars.MainFormHeight;
                // The description label covers the full main height left of the customer column,
                // and ugMobileLog takes the same bounds.
                lblDescr.Width = GlobalVars.MainFormWidth - pnlCustomer.Width;

                lblDescr.Font = new Font(GlobalVars.DefaultFontFamily, 20F, FontStyle.Bold);

                ugMobileLog.Left = lblDescr.Left;
                ugMobileLog.Top = lblDescr.Top;
                ugMobileLog.Width = lblDescr.Width;
                ugMobileLog.Height = lblDescr.Height;

                if (GlobalVars.Setting.LayoutID == (int)LayoutStyle.withoutTMMenu)
                {
                    // Location has to be set before Size, because the height reads ucButtons.Top.
                    // With Top at MainFormHeight - 250 and a gap of 5, the height is 245.
                    ucButtons.Location = new Point(pnlCat.Left + pnlCat.Width, GlobalVars.MainFormHeight - 250);
                    ucButtons.Size = new Size(
                        GlobalVars.MainFormWidth - 20 - (GlobalVars.Setting.LayoutID 
                        == (int)LayoutStyle.withTMMenuAndCategoriesTopSellBottomPayment ? 0 :
                        pnlCat.Width) - pnlCustomer.Width,
                        GlobalVars.MainFormHeight - ucButtons.Top - GlobalVars.Setting.ButtonGap);
                }
                else if (GlobalVars.Setting.LayoutID == (int)LayoutStyle.categoriesOnly)
                {
                    // In the categories-only layout, the button grid takes exactly the sell grid's
                    // bounds.
                    ucButtons.Location = new Point(0, ugtSell.Top);
                    ucButtons.Size = new Size(
                        ugtSell.Width, ugtSell.Height);
                }
                else
                {
                    ucButtons.Location = new Point(0, GlobalVars.MainFormHeight - 250);
                    // The width leaves out 20 pixels, the customer column and, in every layout
                    // except top-sell, the category panel width.
                    ucButtons.Size = new Size(
                        GlobalVars.MainFormWidth - 20 - (GlobalVars.Setting.LayoutID
                        == (int)LayoutStyle.withTMMenuAndCategoriesTopSellBottomPayment ? 0 :
                        pnlCat.Width) - pnlCustomer.Width,
                        GlobalVars.MainFormHeight - ucButtons.Top - GlobalVars.Setting.ButtonGap);
                }

                if (GlobalVars.Setting.CardType == "quickinformacr")
                {
                    // Centres a 400-pixel-wide cancel button under the description label. For
                    // example, a label width of 800 gives Left 200. The button is 75 high and
                    // starts 100 above the label's bottom, which leaves a 25-pixel margin.
                    btnCancelPayment.Left = (lblDescr.Left + (lblDescr.Width / 2) - (400 / 2));
                    btnCancelPayment.Width = 400;
                    btnCancelPayment.Top = lblDescr.Top + lblDescr.Height - 100;
                    btnCancelPayment.Height = 75;
                    btnCancelPayment.BackColor = ColorTranslator.FromHtml("#AA0000");
                }

                // Self-service hides the payment buttons and grid, but the amount to pay stays
                // visible.
                if (GlobalVars.Setting.SelfService)
                {
                    uctmPayment.Visible = false;
                    ugPayments.Visible = false;

                    lblToPay.Visible = true;
                }

                /* Info-Screen matching the schankanlagenbetrieb-running-length*/
                SetupInfoScreen();

                // Records the sell grid's final top and height after all the layout branches,
                // replacing the default height set earlier.
                defaultSellGridHeight = ugtSell.Height;
                defaultSellGridTop = ugtSell.Top;
                // The quick-amount table is built only if at least one of the three sources is
                // enabled. Rows are added in a fixed order: configured amounts, then notes, then
                // coins.
                if (GlobalVars.Setting.DefaultPaymentAmountExists ||
                    GlobalVars.Setting.CashGivenNotes ||
                    GlobalVars.Setting.CashGivenCoins)
                {
                    var tDT = GlobalVars.DataBase.EmptyButtons();

                    DataRow tRow;

                    i = 0;
                    if (GlobalVars.Setting.DefaultPaymentAmountExists)
                    {
                        foreach (var d in GlobalVars.Setting.DefaultPaymentAmounts)
                        {
                            tRow = tDT.NewRow();

                            // Configured amounts are converted to hundredths for the ID and Tag.
                            // For example, 12.5 gives 1250, shown as 12.50 with group separators.
                            tRow["ID"] = Convert.ToInt32(d * 100);
                            tRow["Description"] = d.ToString("#,##0.00");
                            tRow["Tag"] = Convert.ToInt32(d * 100).ToString();
                            tRow["Position"] = i;
                            tRow["ImagePath"] = "00000";
                            tRow["BackColor"] = GlobalVars.Setting.HTMLButtonBackColor;
                            tRow["LeaveColor"] = GlobalVars.Setting.HTMLButtonBackColor;


                            tDT.Rows.Add(tRow);
                            i++;
                        }
                    }

                    if (GlobalVars.Setting.CashGivenNotes)
                    {
                        var paymentAmounts = new[] {5, 10, 20, 50, 100};

                        // Rounds the position up to the next multiple of five so that notes start
                        // on a new row of the five-column grid. For example, 3 becomes 5, 7
                        // becomes 10, and 5 stays 5.
                        if (i % 5 > 0)
                        {
                            i = i + (5 - (i % 5));
                        }


                        foreach (var p in paymentAmounts)
                        {
                            tRow = tDT.NewRow();

                            // Note values are stored in hundredths and their Tag is prefixed with
                            // R-. For example, 20 gives ID 2000, Tag R-2000 and image path
                            // 00002000N.
                            tRow["ID"] = p * 100;
                            tRow["Description"] = p.ToString("#0");
                            tRow["Tag"] = "R-" + (p * 100);
                            tRow["Position"] = i;
                            tRow["ImagePath"] = "0000" + (p * 100) + "N";
                            tRow["BackColor"] = "#335755";
                            tRow["LeaveColor"] = "#335755";

                            tDT.Rows.Add(tRow);
                            i++;
                        }
                    }

                    if (GlobalVars.Setting.CashGivenCoins)
                    {
                        // The same round-up to a multiple of five starts the coins on a new row.
                        // The five notes on their own fill exactly one row.
                        if (i % 5 > 0)
                        {
                            i = i + (5 - (i % 5));
                        }

                        int[] paymentAmountsNew = new[] {10, 20, 50, 100, 200, 1, 2, 5};


                        foreach (var p in paymentAmountsNew)
                        {
                            tRow = tDT.NewRow();

                            // Coin values are already in hundredths, so 50 gives ID 50, the
                            // description 0.50 and the image path 000050C. Values below 10 get a
                            // different colour from the rest.
                            tRow["ID"] = p;
                            tRow["Description"] = (p / 100m).ToString("#0.00");
                            tRow["Tag"] = "R-" + p;
                            tRow["Position"] = i;
                            tRow["ImagePath"] = "0000" + p + "C";
                            if (p < 10)
                            {
                                tRow["BackColor"] = "#763C28";
                                tRow["LeaveColor"] = "#763C28";
                            }
                            else
                            {
                                tRow["BackColor"] = "#D4AF37";
                                tRow["LeaveColor"] = "#D4AF37";
                            }

                            tDT.Rows.Add(tRow);
                            i++;
                        }
                    }

                    // The amount grid has five columns and five rows and is sized to match
                    // ucNumbers. Gap and Triangle are assigned again just before the buttons are
                    // created from the table.
                    ucDefaultPaymentAmounts.Columns = 5;
                    ucDefaultPaymentAmounts.Rows = 5;
                    ucDefaultPaymentAmounts.Gap = GlobalVars.Setting.ButtonGap;
                    ucDefaultPaymentAmounts.Triangle = GlobalVars.Setting.ButtonTriangle;
                    ucDefaultPaymentAmounts.ButtonFont = GlobalVars.Setting.ButtonFont;
                    ucDefaultPaymentAmounts.BackColor = GlobalVars.Setting.BackColor;
                    ucDefaultPaymentAmounts.MouseDownColor = GlobalVars.Setting.ButtonBackColor;
                    ucDefaultPaymentAmounts.MouseUpColor = GlobalVars.Setting.ButtonBackColor;
                    ucDefaultPaymentAmounts.MouseLeaveColor = GlobalVars.Setting.ButtonBackColor;
                    ucDefaultPaymentAmounts.BorderStyle = BorderStyle.FixedSingle;
                    
                    ucDefaultPaymentAmounts.Width = ucNumbers.Width;
                    ucDefaultPaymentAmounts.Height = ucNumbers.Height;

                    ucDefaultPaymentAmounts.Gap = GlobalVars.Setting.ButtonGap;
                    ucDefaultPaymentAmounts.Triangle = GlobalVars.Setting.ButtonTriangle;

                    ucDefaultPaymentAmounts.CreateButtons(tDT);
                }

                // The third-level category strip is one button high and sits on the bottom edge.
                // Its top is MainFormHeight - MinButtonHeight - gap and its height is
                // MinButtonHeight + gap. The categories-only layout gets no placement here.
                if (GlobalVars.Setting.LayoutID == (int)LayoutStyle.withoutTMMenu)
                {
                    // In the no-menu layout, the strip starts right of the category panel and
                    // leaves out that panel and the customer column.
                    uctmCategoriesLevel3.Location = new System.Drawing.Point(
                        pnlCat.Left + pnlCat.Width,
                        GlobalVars.MainFormHeight - (int)GlobalVars.MinButtonHeight -
                        GlobalVars.Setting.ButtonGap);
                    uctmCategoriesLevel3.Size = new System.Drawing.Size(
                        GlobalVars.MainFormWidth - GlobalVars.Setting.ButtonGap - pnlCat.Width - pnlCustomer.Width,
                        (int)GlobalVars.MinButtonHeight + GlobalVars.Setting.ButtonGap);
                }
                else if (GlobalVars.Setting.LayoutID == (int)LayoutStyle.withTMMenuAndCategoriesBottomSellPayment ||
                         GlobalVars.Setting.LayoutID == (int)LayoutStyle.simple || GlobalVars.Setting.LayoutID == (int)LayoutStyle.withTMMenuAndCategoriesTopSellBottomPayment)
                {

                    // In the other listed layouts, the strip starts 10 pixels from the left and
                    // runs to one gap before the main width, less pnlCat.Left.
                    uctmCategoriesLevel3.Location = new System.Drawing.Point(
                        10,
                        GlobalVars.MainFormHeight - (int)GlobalVars.MinButtonHeight -
                        GlobalVars.Setting.ButtonGap);
                    uctmCategoriesLevel3.Size = new System.Drawing.Size(
                        GlobalVars.MainFormWidth - GlobalVars.Setting.ButtonGap - pnlCat.Left,
                        (int)GlobalVars.MinButtonHeight + GlobalVars.Setting.ButtonGap);
                }

                if (GlobalVars.Setting.UseDispensingSystemIn)
                {
                    // Dispensing mode gets its own layout pass after the general one, so its
                    // settings take precedence over those above.
                    SetupLayoutForDispensingSystemCreditor();
                }


                SetupFilterButtons();

                // The kiosk layout runs last, so it can change anything set earlier in this
                // method.
                SetupKioskLayout();
            }
            catch (Exception ex)
            {
                // An exception ends the layout at the failing step. Positions already assigned
                // stay in place, the remaining steps do not run, and the error is logged.
                Log.LogError(ex, "frmTouchMe.SetupLayout", true);
            }
        }
    }
}
