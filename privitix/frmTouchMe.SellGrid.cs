/*
 * Runs the sell side of the touch POS form: category clicks choose which per-category menu control
 * is shown, menu clicks add an item to the current bill through GlobalVars.Billing, and the sell
 * grid ugtSell and the mobile log grid are laid out and formatted row by row. Menu controls are
 * tracked by name in lstMenuControls and looked up in the form's Controls collection.
 * ShowMenuControl builds one lazily through CreateMenuControls and hides the rest, while
 * DisposeMenueControls tears them all down and empties the list. After an item is added or a grid
 * cell changes, menu counters are recomputed on a background task.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win;
using touchme;
using System.Configuration;

using privitix.classes.entity;
using System.Threading.Tasks;
using privitix.classes;
using Privitix.Languages;
using Microsoft.Web.WebView2.WinForms;
using System.Net.Http;
using System.Drawing;
using Newtonsoft.Json;
using Formatting = System.Xml.Formatting;
using System.Net.Http.Headers;
using Appearance = Infragistics.Win.Appearance;
using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;

namespace privitix
{
    public partial class frmTouchMe : Form
    {
        /// <summary>
        /// Handles a click on the third category level. In MultiplicationLevel buffet mode it only
        /// hides this control or hands the click to uctmCategories_Clicked. Otherwise it loads the
        /// clicked category's item list, shows that category's menu control and resets the quantity
        /// box.
        /// </summary>
        private void uctmCategoriesLevel3_Clicked(object sender, ClickedEventArgs e)
        {
            Log.LogInfo("uctmCategoriesLevel3_Clicked", Name);
            try
            {
                // The search is logged before the mode check, so clicks in both branches are
                // counted.
                GlobalVars.Billing.LogSearchItem(SearchItemLog.Type.Category);

                if (GlobalVars.Setting.BuffetCategoryDisplayType == (int)BuffetCategoryDisplayType.MultiplicationLevel)
                {
                    // The ID -4 is handled apart from real category IDs: it only hides the level-3
                    // control.
                    if (e.IDClicked == -4)
                    {
                        uctmCategoriesLevel3.Visible = false;
                        return;
                    }
                    else
                    {
                        uctmCategories_Clicked(sender, e);
                        return;
                    }
                }

                // The selected category is kept in the form field intidCategory and is also used
                // to pick the menu control below.
                intidCategory = e.IDClicked;

                _currentItemCategoryContainer = GlobalVars.DataBase.GetItemCategoryList(intidCategory);

                ShowMenuControl(intidCategory);
                SetCategoryVisibilty(3);

                GlobalVars.Locking.ResetLockTimer();

                // uctmMenue_Clicked reads txtPcs.Text as the quantity, so resetting it to "1"
                // makes the next menu click add one piece.
                txtPcs.Text = "1";
                pcsFocus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmTouchMe.uctmCategoriesLevel3_Clicked", true);
            }
        }
        /// <summary>
        /// Shows the menu control for one category and hides every other listed one. The control
        /// name is CATEGORY_RESULTCONTROL followed by the ID, so ID 12 maps to that prefix plus
        /// "12". If no such control exists yet, CreateMenuControls is called first, and the shown
        /// control becomes uctmMenue. Nothing happens when the mobile host is locked.
        /// </summary>
        private void ShowMenuControl(int idCategory)
        {
            if (GlobalVars.Setting.IsMobileHost && GlobalVars.Setting.MobileLockTill)
            {
                return;
            }

            // The early return above comes before TrackEventStart, so no unmatched start event is
            // recorded.
            Log.LogInfo("ShowMenuControl", Name);

            Log.TrackEventStart("ShowMenuControl");

            try
            {
                if (searchControlCreated)
                {
                    // searchControlCreated guards this lookup, because Controls[name] with a
                    // missing name yields no control to hide.
                    Controls[SEARCH_RESULTCONTROL].Visible = false;
                }
                string resultControl = CATEGORY_RESULTCONTROL + idCategory.ToString();
                foreach (string control in lstMenuControls)
                {
                    if (control != resultControl)
                    {
                        Controls[control].Visible = false;
                    }
                }
                // Passing int.MinValue works as "hide all": the loop above still hides every
                // listed control, but none is shown.
                if (idCategory > int.MinValue)
                {
                    if (Controls.Find(resultControl, true).Length == 0)
                    {
                        CreateMenuControls(idCategory);
                    }
                    // The cast requires the found control to be a uctouchme, and uctmMenue then
                    // refers to whichever menu control is currently visible.
                    uctmMenue = (uctouchme)Controls[resultControl];
                    Controls[resultControl].Visible = true;
                    Controls[resultControl].BringToFront();
                    Controls[resultControl].Refresh();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".ShowMenuControl", true);
            }
            // This sits after the catch, so the tracked event is closed even when showing the
            // control throws.
            Log.TrackEventEnd("ShowMenuControl");
        }
        /// <summary>
        /// Disposes every menu control named in lstMenuControls and starts a fresh list. After
        /// this, ShowMenuControl finds no control for any category and calls CreateMenuControls
        /// again. If disposing throws partway, the list and flag are left unchanged.
        /// </summary>
        private void DisposeMenueControls()
        {
            Log.LogInfo("DisposeMenueControls", Name);

            try
            {
                foreach (string item in lstMenuControls)
                {
                    // Names whose controls are no longer on the form are skipped instead of
                    // failing the lookup.
                    if (Controls.ContainsKey(item))
                    {
                        Controls[item].Dispose();
                    }
                }
                lstMenuControls = new List<string>();
                // Clearing the flag stops ShowMenuControl from looking up the search result
                // control by name.
                searchControlCreated = false;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Name + ".disposeMenueControls", true);
            }
        }

        /// <summary>
        /// Adds the clicked menu entry to the bill with the quantity typed in txtPcs, then resets
        /// tare to 0 and the button 1013 caption to "Tara". If txtPcs does not parse as a decimal
        /// under Utils.Culture, Convert throws before AddMenue, so nothing is added and the error
        /// is logged.
        /// </summary>
        private void uctmMenue_Clicked(object sender, ClickedEventArgs e)
        {
            Log.LogInfo("uctmMenue_Clicked", Name);

            try
            {
                GlobalVars.Billing.AddMenue(
                   e.IDClicked,
                   Convert.ToDecimal(txtPcs.Text, Utils.Culture),
                   "ID_BuffetMenue",
                   e.CurrentTag);
                SetupControlsAfterAddMenue();

                GlobalVars.Billing.TareWeight = 0;
                uctmBillingButtons.ButtonText(1013, "Tara");
                SetScalingInfo();

                // Counters are refreshed on a thread-pool task that is not awaited, so the handler
                // returns first and exceptions inside the task are not caught by this handler's
                // catch.
                Task.Run(() => SetCounterOnMenuControls(null));

                ucKeyBoard.Visible = false;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Privitix.Languages.Resources.Error_Message + " uctmMenue_Clicked", true);
            }

            Log.LogInfo("uctmMenue_Clicked finished", Name);
        }

        /// <summary>
        /// Sets up the sell grid. It applies appearance settings, adds six unbound button columns,
        /// and shows or hides columns depending on bSellIsExpanded. Column widths are taken as
        /// percentages of the grid width, and the kitchen printer layout then collapses its extra
        /// columns.
        /// </summary>
        private void ugtSell_InitializeLayout(Object sender, InitializeLayoutEventArgs e)
        {
            Log.LogInfo("ugtSell_InitializeLayout", Name);

            try
            {
                Appearance tmpAppereance = new Appearance();
                ugtSell.DisplayLayout.Appearance = GlobalVars.Setting.GridAppereance;
                ugtSell.DisplayLayout.Override.HeaderAppearance = GlobalVars.Setting.GridHeaderAppereance;
                ugtSell.DisplayLayout.Override.RowAppearance = GlobalVars.Setting.GridRowAppereance;
                ugtSell.DisplayLayout.Override.RowAlternateAppearance = GlobalVars.Setting.GridAlternateRowAppereance;
                ugtSell.DisplayLayout.BorderStyle = UIElementBorderStyle.None;
                ugtSell.DisplayLayout.Override.DefaultRowHeight = GlobalVars.Setting.GridRowHeight;
                ugtSell.DisplayLayout.Override.RowSelectors = DefaultableBoolean.False;
                ugtSell.DisplayLayout.ViewStyle = ViewStyle.MultiBand;

                // All six button columns are added together inside this block, so the presence of
                // btnDel is taken to mean the others exist as well. Adding or removing one of them
                // separately would break this check and the column lookups below.
                if (!ugtSell.DisplayLayout.Bands[0].Columns.Exists("btnDel"))
                {
                    ugtSell.DisplayLayout.Bands[0].Columns.Add("btnDel", "x");
                    ugtSell.DisplayLayout.Bands[0].Columns["btnDel"].Style = ColumnStyle.Button;
                    ugtSell.DisplayLayout.Bands[0].Columns["btnDel"].ButtonDisplayStyle = ButtonDisplayStyle.Always;

                    ugtSell.DisplayLayout.Bands[0].Columns.Add("btnCourseUp", ">");
                    ugtSell.DisplayLayout.Bands[0].Columns["btnCourseUp"].Style = ColumnStyle.Button;
                    ugtSell.DisplayLayout.Bands[0].Columns["btnCourseUp"].ButtonDisplayStyle = ButtonDisplayStyle.Always;

                    ugtSell.DisplayLayout.Bands[0].Columns.Add("btnCourseDown", "<");
                    ugtSell.DisplayLayout.Bands[0].Columns["btnCourseDown"].Style = ColumnStyle.Button;
                    ugtSell.DisplayLayout.Bands[0].Columns["btnCourseDown"].ButtonDisplayStyle = ButtonDisplayStyle.Always;

                    ugtSell.DisplayLayout.Bands[0].Columns.Add("btnSideDish", "B");
                    ugtSell.DisplayLayout.Bands[0].Columns["btnSideDish"].Style = ColumnStyle.Button;
                    ugtSell.DisplayLayout.Bands[0].Columns["btnSideDish"].ButtonDisplayStyle = ButtonDisplayStyle.Always;

                    ugtSell.DisplayLayout.Bands[0].Columns.Add("btnPiecesUp", "+");
                    ugtSell.DisplayLayout.Bands[0].Columns["btnPiecesUp"].Style = ColumnStyle.Button;
                    ugtSell.DisplayLayout.Bands[0].Columns["btnPiecesUp"].ButtonDisplayStyle = ButtonDisplayStyle.Always;

                    ugtSell.DisplayLayout.Bands[0].Columns.Add("btnPiecesDown", "-");
                    ugtSell.DisplayLayout.Bands[0].Columns["btnPiecesDown"].Style = ColumnStyle.Button;
                    ugtSell.DisplayLayout.Bands[0].Columns["btnPiecesDown"].ButtonDisplayStyle = ButtonDisplayStyle.Always;


                    // tmpAppereance is replaced before each assignment, so every button column
                    // holds its own Appearance instance.
                    tmpAppereance.Image = Privitix.Languages.Resources.imgDelete;
                    tmpAppereance.ImageHAlign = HAlign.Center;
                    tmpAppereance.ImageVAlign = VAlign.Middle;
                    tmpAppereance.ForeColor = GlobalVars.Setting.GridForeColor;

                    ugtSell.DisplayLayout.Bands[0].Columns["btnDel"].CellButtonAppearance = tmpAppereance;

                    tmpAppereance = new Appearance();
                    tmpAppereance.Image = Privitix.Languages.Resources.imgPlus;
                    tmpAppereance.ImageHAlign = HAlign.Center;
                    tmpAppereance.ImageVAlign = VAlign.Middle;
                    tmpAppereance.ForeColor = GlobalVars.Setting.DefaultForeColor;

                    ugtSell.DisplayLayout.Bands[0].Columns["btnCourseUp"].CellButtonAppearance = tmpAppereance;

                    tmpAppereance = new Appearance();
                    tmpAppereance.Image = Privitix.Languages.Resources.imgMinus;
                    tmpAppereance.ImageHAlign = HAlign.Center;
                    tmpAppereance.ImageVAlign = VAlign.Middle;
                    tmpAppereance.ForeColor = GlobalVars.Setting.DefaultForeColor;

                    ugtSell.DisplayLayout.Bands[0].Columns["btnCourseDown"].CellButtonAppearance = tmpAppereance;

                    tmpAppereance = new Appearance();
                    tmpAppereance.Image = Privitix.Languages.Resources.imgPlus;
                    tmpAppereance.ImageHAlign = HAlign.Center;
                    tmpAppereance.ImageVAlign = VAlign.Middle;
                    tmpAppereance.ForeColor = GlobalVars.Setting.GridForeColor;

                    ugtSell.DisplayLayout.Bands[0].Columns["btnSideDish"].CellButtonAppearance = tmpAppereance;

                    tmpAppereance = new Appearance();
                    tmpAppereance.Image = Privitix.Languages.Resources.imgPlus;
                    tmpAppereance.ImageHAlign = HAlign.Center;
                    tmpAppereance.ImageVAlign = VAlign.Middle;
                    tmpAppereance.ForeColor = GlobalVars.Setting.DefaultForeColor;

                    ugtSell.DisplayLayout.Bands[0].Columns["btnPiecesUp"].CellButtonAppearance = tmpAppereance;

                    tmpAppereance = new Appearance();
                    tmpAppereance.Image = Privitix.Languages.Resources.imgMinus;
                    tmpAppereance.ImageHAlign = HAlign.Center;
                    tmpAppereance.ImageVAlign = VAlign.Middle;
                    tmpAppereance.ForeColor = GlobalVars.Setting.DefaultForeColor;

                    ugtSell.DisplayLayout.Bands[0].Columns["btnPiecesDown"].CellButtonAppearance = tmpAppereance;
                }

                #region Headers
                e.Layout.Bands[0].HeaderVisible = false;
                e.Layout.Bands[0].ColHeadersVisible = false;
                #endregion

                // FormatGridLayout runs before the per-column settings below, so those assignments
                // override whatever it set for the same properties.
                Utils.FormatGridLayout(e.Layout, typeof(CartItem));
                e.Layout.Bands[0].Columns["ProductionInfo"].Hidden = !bSellIsExpanded;
                // The delete button stays visible in collapsed mode when CancelButtonAlwaysVisible
                // is set. The two pieces buttons stay visible in collapsed mode on the kiosk
                // layout.
                e.Layout.Bands[0].Columns["btnDel"].Hidden = !bSellIsExpanded && !GlobalVars.Setting.CancelButtonAlwaysVisible;
                e.Layout.Bands[0].Columns["btnSideDish"].Hidden = !bSellIsExpanded;
                e.Layout.Bands[0].Columns["btnCourseUp"].Hidden = !bSellIsExpanded;
                e.Layout.Bands[0].Columns["btnCourseDown"].Hidden = !bSellIsExpanded;
                e.Layout.Bands[0].Columns["btnPiecesUp"].Hidden = !bSellIsExpanded && !GlobalVars.Setting.IsKioskLayout;
                e.Layout.Bands[0].Columns["btnPiecesDown"].Hidden = !bSellIsExpanded && !GlobalVars.Setting.IsKioskLayout;
                e.Layout.Bands[0].Columns["CourseNr"].Hidden = !bSellIsExpanded;

                // Widths come from SellColumnWitdths percentages with integer division. For
                // example, a width of 500 and a scrollbar of 20 give 480, and 15% gives 72 per
                // button. Description at 60% is 288, minus 72 for an always-visible cancel button
                // and 144 for the two kiosk buttons, which leaves 72.
                int iTotalWidth = ugtSell.Width - Utils.VerticalScrollBarWidth;
                int iButtonWidth = iTotalWidth * GlobalVars.Setting.SellColumnWitdths[0] / 100;
                int subWidth = 0;
                if (GlobalVars.Setting.CancelButtonAlwaysVisible)
                {
                    subWidth += iButtonWidth;
                }
                if (GlobalVars.Setting.IsKioskLayout)
                {
                    subWidth += 2 * iButtonWidth;
                }
                e.Layout.Bands[0].Columns["Pieces"].Width = iButtonWidth;
                e.Layout.Bands[0].Columns["Description"].Width = iTotalWidth * GlobalVars.Setting.SellColumnWitdths[1] / 100 - subWidth;
                e.Layout.Bands[0].Columns["Total"].Width = iTotalWidth * GlobalVars.Setting.SellColumnWitdths[2] / 100;
                e.Layout.Bands[0].Columns["btnDel"].Width = iButtonWidth;
                e.Layout.Bands[0].Columns["btnCourseUp"].Width = iButtonWidth;
                e.Layout.Bands[0].Columns["btnCourseDown"].Width = iButtonWidth;
                e.Layout.Bands[0].Columns["btnPiecesUp"].Width = iButtonWidth;
                e.Layout.Bands[0].Columns["btnPiecesDown"].Width = iButtonWidth;
                e.Layout.Bands[0].Columns["btnSideDish"].Width = iButtonWidth;

                e.Layout.Bands[0].Columns["Pieces"].CellAppearance.TextHAlign = HAlign.Right;
                e.Layout.Bands[0].Columns["Description"].CellAppearance.TextHAlign = HAlign.Left;
                e.Layout.Bands[0].Columns["ProductionInfo"].CellAppearance.TextHAlign = HAlign.Left;
                e.Layout.Bands[0].Columns["Total"].CellAppearance.TextHAlign = HAlign.Right;

                // The two course buttons are placed at positions 0 and 2, on either side of
                // whatever column takes position 1.
                e.Layout.Bands[0].Columns["btnCourseDown"].Header.VisiblePosition = 0;
                e.Layout.Bands[0].Columns["btnCourseUp"].Header.VisiblePosition = 2;

                // The pieces buttons are placed at Pieces' current position and the one after it,
                // using Pieces' position as it stands after FormatGridLayout.
                e.Layout.Bands[0].Columns["btnPiecesDown"].Header.VisiblePosition = e.Layout.Bands[0].Columns["Pieces"].Header.VisiblePosition;
                e.Layout.Bands[0].Columns["btnPiecesUp"].Header.VisiblePosition = e.Layout.Bands[0].Columns["Pieces"].Header.VisiblePosition + 1;

                // The kitchen printer layout zeroes the widths of the course, production and
                // pieces columns. It forces Hidden only on CourseNr, ProductionInfo and the pieces
                // buttons, so the course buttons' Hidden flag still follows bSellIsExpanded.
                if (GlobalVars.Setting.LayoutID == (int)POSType.KITCHENPRINTER)
                {
                    e.Layout.Bands[0].Columns["CourseNr"].Width = 0;
                    e.Layout.Bands[0].Columns["ProductionInfo"].Width = 0;
                    e.Layout.Bands[0].Columns["btnCourseUp"].Width = 0;
                    e.Layout.Bands[0].Columns["btnCourseDown"].Width = 0;
                    e.Layout.Bands[0].Columns["btnPiecesUp"].Width = 0;
                    e.Layout.Bands[0].Columns["btnPiecesDown"].Width = 0;

                    e.Layout.Bands[0].Columns["CourseNr"].Hidden = true;
                    e.Layout.Bands[0].Columns["ProductionInfo"].Hidden = true;
                    e.Layout.Bands[0].Columns["btnPiecesUp"].Hidden = true;
                    e.Layout.Bands[0].Columns["btnPiecesDown"].Hidden = true;
                }

                e.Layout.Override.CellSpacing = 0;
                e.Layout.Scrollbars = Scrollbars.Both;
                ugtSell.DisplayLayout.Override.RowSpacingAfter = 0;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmTouchMe.ugtSell_InitializeLayout", true);
            }
        }

        /// <summary>
        /// Formats one sell row from its cart data: separator lines, side-dish lines, course
        /// buttons, weighed items and additions. If any cell read inside the try throws (for
        /// example ToString on a null value), the rest of the try is skipped and logged, but the
        /// IsAddition block after the catch still runs.
        /// </summary>
        private void ugtSell_InitializeRow(Object sender, InitializeRowEventArgs e)
        {
            try
            {
                // Separator rows get black/white colours for the disabled state only. Other rows
                // are reset, which clears formatting left from an earlier initialization of the
                // same row.
                if (e.Row.Cells["PrintSeparatorLine"].Value.ToString() == "1")
                {
                    e.Row.Appearance.BackColorDisabled = Color.Black;
                    e.Row.Appearance.ForeColorDisabled = Color.White;
                }
                else
                {
                    e.Row.Appearance.Reset();
                }

                int maxSideDish = 0;
                // TryParse leaves maxSideDish at 0 when the value is not numeric, which hides the
                // side-dish button.
                int.TryParse(e.Row.Cells["MaxSideDish"].Value.ToString(), out maxSideDish);

                long isSideDishFrom = 0;

                if (e.Row.Cells["IsSideDishFrom"].Value != null)
                {
                    long.TryParse(e.Row.Cells["IsSideDishFrom"].Value.ToString(), out isSideDishFrom);
                }

                // The side-dish button only appears on rows that allow side dishes (MaxSideDish
                // above 0) and are not themselves linked to a parent (IsSideDishFrom 0 or less).
                e.Row.Cells["btnSideDish"].Hidden = maxSideDish == 0 || isSideDishFrom > 0;

                // Any non-null IsSideDishFrom, even 0, styles the row as a side-dish line: italic
                // 10 pt with no course or pieces buttons.
                if (e.Row.Cells["IsSideDishFrom"].Value != null)
                {

                    e.Row.Cells["btnCourseDown"].Hidden = true;
                    e.Row.Cells["btnCourseUp"].Hidden = true;

                    e.Row.Cells["btnPiecesDown"].Hidden = true;
                    e.Row.Cells["btnPiecesUp"].Hidden = true;

                    e.Row.Appearance.FontData.Italic = DefaultableBoolean.True;
                    e.Row.Appearance.FontData.SizeInPoints = 10;
                }
                else
                {
                    // A row in course 1, or with no course, can only move up, so only btnCourseUp
                    // is shown. The pieces buttons are not touched on this path. The cast requires
                    // CourseNr to hold a boxed int.
                    if (e.Row.Cells["CourseNr"].Value == null || (int)e.Row.Cells["CourseNr"].Value == 1)
                    {
                        e.Row.Cells["btnCourseDown"].Hidden = true;
                        e.Row.Cells["btnCourseUp"].Hidden = false;
                    }
                    else
                    {
                        e.Row.Cells["btnCourseDown"].Hidden = false;
                        e.Row.Cells["btnCourseUp"].Hidden = false;
                        e.Row.Cells["btnPiecesDown"].Hidden = false;
                        e.Row.Cells["btnPiecesUp"].Hidden = false;
                    }
                }
                // For weight-entered items, the Pieces text is 2 pt smaller than the row font, or
                // the grid font when the row appearance sets no size. ProductionInfo is 2 pt
                // smaller again, so a 12 pt base gives 10 pt and 8 pt. The pieces buttons are
                // hidden on these rows.
                if (Convert.ToBoolean(e.Row.Cells["EnterWeight"].Value))
                {
                    float baseSize = ugtSell.DisplayLayout.Override.RowAppearance.FontData.SizeInPoints > 0 ? ugtSell.DisplayLayout.Override.RowAppearance.FontData.SizeInPoints : ugtSell.Font.SizeInPoints;
                    e.Row.Cells["Pieces"].Appearance.FontData.SizeInPoints = baseSize - 2;
                    e.Row.Cells["Pieces"].Appearance.FontData.Italic = DefaultableBoolean.True;
                    e.Row.Cells["ProductionInfo"].Appearance.FontData.SizeInPoints = e.Row.Cells["Pieces"].Appearance.FontData.SizeInPoints - 2;
                    e.Row.Cells["ProductionInfo"].Appearance.FontData.Italic = DefaultableBoolean.True;
                    e.Row.Cells["btnPiecesDown"].Hidden = true;
                    e.Row.Cells["btnPiecesUp"].Hidden = true;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmTouchMe.ugtSell_InitializeRow", true);
            }

            // This block runs outside the try, so an exception here is not logged by this handler.
            // Addition rows are disabled and lose their course, pieces and delete buttons.
            // btnSideDish is not changed here.
            if ((bool)e.Row.Cells["IsAddition"].Value == true)
            {
                e.Row.Activation = Activation.Disabled;
                e.Row.Cells["btnCourseDown"].Hidden = true;
                e.Row.Cells["btnCourseUp"].Hidden = true;
                e.Row.Cells["btnPiecesDown"].Hidden = true;
                e.Row.Cells["btnPiecesUp"].Hidden = true;
                e.Row.Cells["btnDel"].Hidden = true;
            }
        }

        /// <summary>
        /// After any cell edit, the sum label is recomputed from CalculateTotal and the customer
        /// display is updated. The format "#,##0.00" uses the current culture, so 1234.5 shows as
        /// "1,234.50" under en-US.
        /// </summary>
        private void ugtSell_AfterCellUpdate(object sender, CellEventArgs e)
        {
            Log.LogInfo("ugtSell_AfterCellUpdate", Name);

            try
            {
                lblSum.Text = CalculateTotal().ToString("#,##0.00");
                GlobalVars.Display.UpdateSaleInfo();
                Task.Run(() => SetCounterOnMenuControls(null));
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmTouchMe.ugtSell_AfterCellUpdate", true);
            }
        }







        /// <summary>
        /// Lays out the mobile log grid. Rows use 8 pt Courier New, centred, with alternating
        /// colours from settings. The disabled colours match the enabled ones, so disabled rows
        /// look the same as other rows.
        /// </summary>
        private void ugMobileLog_InitializeLayout(object sender, InitializeLayoutEventArgs e)
        {
            Appearance tmpAppereanceH = new Appearance();
            Appearance tmpAppereance = new Appearance();
            Appearance tmpAppereanceA = new Appearance();

            tmpAppereanceH.BackColor = GlobalVars.Setting.BackColor;

            tmpAppereance.BackColorDisabled = GlobalVars.Setting.GridRowColor;
            tmpAppereance.ForeColorDisabled = GlobalVars.Setting.GridForeColor;
            tmpAppereance.BackColor = GlobalVars.Setting.GridRowColor;
            tmpAppereance.ForeColor = GlobalVars.Setting.GridForeColor;
            tmpAppereance.FontData.Bold = DefaultableBoolean.False;
            tmpAppereance.FontData.Name = "Courier New";
            tmpAppereance.FontData.SizeInPoints = 8;
            tmpAppereance.TextHAlign = HAlign.Center;
            tmpAppereance.TextVAlign = VAlign.Middle;

            tmpAppereanceA.BackColorDisabled = GlobalVars.Setting.GridAlternateRowColor;
            tmpAppereanceA.ForeColorDisabled = GlobalVars.Setting.GridForeColor;
            tmpAppereanceA.BackColor = GlobalVars.Setting.GridAlternateRowColor;
            tmpAppereanceA.ForeColor = GlobalVars.Setting.GridForeColor;
            tmpAppereanceA.FontData.Bold = DefaultableBoolean.False;
            tmpAppereanceA.FontData.Name = "Courier New";
            tmpAppereanceA.FontData.SizeInPoints = 8;
            tmpAppereanceA.TextHAlign = HAlign.Center;
            tmpAppereanceA.TextVAlign = VAlign.Middle;

            ugMobileLog.DisplayLayout.Appearance = tmpAppereanceH;
            ugMobileLog.DisplayLayout.BorderStyle = UIElementBorderStyle.None;
            ugMobileLog.DisplayLayout.Override.RowAppearance = tmpAppereance;
            ugMobileLog.DisplayLayout.Override.RowAlternateAppearance = tmpAppereanceA;
            ugMobileLog.DisplayLayout.Override.DefaultRowHeight = GlobalVars.Setting.GridRowHeight;
            ugMobileLog.DisplayLayout.Override.RowSelectors = DefaultableBoolean.False;
            ugMobileLog.DisplayLayout.ViewStyle = ViewStyle.MultiBand;

            e.Layout.Scrollbars = Scrollbars.Both;
            // AutoFree row sizing together with the multi-line Description lets rows grow to fit
            // long step texts.
            e.Layout.Override.RowSizing = RowSizing.AutoFree;

            // Captions are set here even though column headers are hidden at the end of this
            // method.
            e.Layout.Bands[0].Columns["Date"].Header.Caption = "Zeit";
            e.Layout.Bands[0].Columns["Date"].Format = "HH:mm:ss";

            e.Layout.Bands[0].Columns["Description"].Header.Caption = "Step";
            e.Layout.Bands[0].Columns["Description"].CellMultiLine = DefaultableBoolean.True;

            e.Layout.Bands[0].Columns["State"].Hidden = true;
            e.Layout.Bands[0].Columns["ErrorCount"].Hidden = true;

            e.Layout.Bands[0].Columns["Date"].Width = 100;
            e.Layout.Bands[0].Columns["User"].Width = 100;
            e.Layout.Bands[0].Columns["Description"].CellAppearance.TextHAlign = HAlign.Left;
            // Description takes the width left after the two 100-pixel columns and the scrollbar:
            // a grid 600 wide with a 17-pixel scrollbar gives 283.
            e.Layout.Bands[0].Columns["Description"].Width = this.ugMobileLog.Width - 200 - Utils.VerticalScrollBarWidth;

            // The second argument true sorts Date descending, so the newest log entries appear at
            // the top.
            e.Layout.Bands[0].SortedColumns.Add("Date", true);

            e.Layout.Bands[0].ColHeadersVisible = false;
            e.Layout.Bands[0].HeaderVisible = false;
        }
    }
}
