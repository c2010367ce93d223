/*
 * Runs the touch-screen sales form's category navigation, its sold-category styling, its lock
 * handling and a monthly support credit. CreateCategoryButtons fills uctmCategories with main
 * category buttons. Depending on BuffetCategoryDisplayType it then either fills
 * uctmCategoriesLevel3 with level-3 buttons and calls SetCategoryVisibilty, or hands off to
 * CreateCategorySubButtons, which lays every level from 2 upward into a positioned popup panel.
 * SetSoldCategoryColor and SetScalingInfo both write the ugtSell caption, so if
 * SetSoldCategoryColor runs after SetScalingInfo it overwrites the caption and the tare warning is
 * gone. Lock shows frmLock modally when locking is required and no valid user is set; timLock
 * calls it periodically, and LogOut clears the user before calling it.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Configuration;
using System.Management;
using System.Threading;
using System.Windows.Forms;
using Z.Expressions;
using Privitix.Languages;
using privitix.classes;
using privitix.classes.entity;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using touchme;

namespace privitix
{
    public partial class frmTouchMe : Form
    {
        /// <summary>
        /// Credits the employee's maxAmount to the card when MaxAmountToCardAmount is on, maxAmount
        /// is positive and GotSupportThisMonth reports no support yet for this person. The
        /// &amp;&amp; operators stop at the first false test, so the database lookup runs only when
        /// the setting is on and the amount is positive. Nothing in this method catches exceptions,
        /// so a failed conversion or a failed insert reaches the caller.
        /// </summary>
        private void GetMonthlySupportByMaxAmount()
        {
            if (GlobalVars.Setting.MaxAmountToCardAmount && Convert.ToInt32(GlobalVars.Customer.EmployeeData["maxAmount"]) > 0 && !GlobalVars.SQLCommand.GotSupportThisMonth(Convert.ToInt32(GlobalVars.Customer.EmployeeData["ID_Person"])))
            {

                // maxAmount is scaled by 100 into the integer unit used by increase and by the
                // inserted row, e.g. maxAmount 25 gives intAmount 2500.
                Int32 intAmount = Convert.ToInt32(GlobalVars.Customer.EmployeeData["maxAmount"]) * 100;
                // Fixed label written to the IncreaseType column of the inserted row.
                const string strIncreaseType = "Stützung";


                // With DBAmount the card balance is a decimal in the main unit, so the scaled
                // value is divided back: 2500 adds 25.00 to Amount. Without DBAmount, increase
                // receives the scaled integer 2500 itself.
                if (GlobalVars.Setting.DBAmount)
                {
                    ucCardsAndKeys1.Amount = ucCardsAndKeys1.Amount + (new decimal(intAmount) / 100);
                }
                else
                {
                    ucCardsAndKeys1.increase(intAmount);
                }

                // The credit display is refreshed after the balance change and before the insert,
                // so it already shows the new amount if the insert throws.
                this.DisplayCustomerCredit();

                // OleDb binds "?" placeholders by position, not by name, so the four AddWithValue
                // calls below must stay in the column order ID_Contact, amount, cUser,
                // IncreaseType.
                var oleDbCommand =
                    new System.Data.OleDb.OleDbCommand(
                        "INSERT INTO tContactAmount (ID_Contact,amount,cUser,IncreaseType) SELECT ?, ?, ?, ?", GlobalVars.DataBase.Connection);
                oleDbCommand.Parameters.AddWithValue("?", GlobalVars.Customer.EmployeeData["ID_Person"]);
                oleDbCommand.Parameters.AddWithValue("?", intAmount);
                // A null DatabaseUser is stored as an empty string.
                oleDbCommand.Parameters.AddWithValue("?", GlobalVars.Setting.DatabaseUser ?? "");
                oleDbCommand.Parameters.AddWithValue("?", strIncreaseType);

                // PreviousAmountOnCard is set to 0 before ExecuteNonQuery, so it is already zero
                // even if the insert fails.
                GlobalVars.Billing.PreviousAmountOnCard = 0;
                oleDbCommand.ExecuteNonQuery();

                // Marks data as pending for web transfer; the inner test only skips setting a flag
                // that is already true.
                if (GlobalVars.Setting.Transfer && !GlobalVars.WebTransfer.DataToTransfer)
                {
                    GlobalVars.WebTransfer.DataToTransfer = true;
                }

                // When both Transfer and DBAmount are on, SetInactive and then Action run after
                // the row has been written.
                if (GlobalVars.Setting.Transfer && GlobalVars.Setting.DBAmount)
                {
                    GlobalVars.SetInactive();
                    GlobalVars.Action();
                }

                // The dialog appears only for a non-empty BookingMessage, and it blocks until the
                // user closes it.
                if (GlobalVars.Setting.BookingMessage.Length > 0)
                {
                    MessageBox.Show(GlobalVars.Setting.BookingMessage);
                }


            }
        }


        /// <summary>
        /// Refreshes the web shop route and the open-table summary on button 1021 on each tick.
        /// </summary>
        private void timTourDownLoad_Tick(object sender, EventArgs e)
        {
            // Nothing happens while RunningBill is set, so neither the route call nor the button
            // text change runs during billing.
            if (GlobalVars.Billing.RunningBill) return;
            GlobalVars.WebTransfer.GetWebShopRoute(false);
            // The label has two lines: the open-table caption with the count in brackets, then
            // pieces and sale total. With the #,##0 and #,##0.00 formats, 1234 pieces and 5678.9
            // sale show as 1,234 Stk. and 5,678.90, using the current culture's separators.
            uctmBillingButtons.ButtonText(1021,
                GlobalVars.ControlSetting.OpenTables + " (" + GlobalVars.Billing.GetOpenTableCount(true).ToString() + ")" +
                "\n" + GlobalVars.Billing.OpenTablePieces.ToString("#,##0") + " Stk. " +
                GlobalVars.Billing.OpenTableSale.ToString("#,##0.00"));
        }

        private void wrkTourData_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            Log.LogInfo("wrkTourData_DoWork", this.Name);
            try
            {
                wrkTourData.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "wrkTourData_DoWork");
            }
        }

        /// <summary>
        /// Restyles the form background, the ugtSell rows and caption, and button 1002 for a sold
        /// category. Verkauf, Nachbuchen and Gegenbuchen use the configured grid colors. The three
        /// Storno categories use CancelColor, and every other category uses SoldCategoryColor. An
        /// exception, for example from an HTML color string FromHtml cannot parse, is logged, and
        /// the assignments made before it stay in effect.
        /// </summary>
        private void SetSoldCategoryColor(Billing.SoldCategory soldCategory)
        {
            try
            {
                // Each call creates two new Appearance objects, one for normal rows and one for
                // alternate rows, and assigns them to the grid instead of changing the earlier
                // ones.
                Infragistics.Win.Appearance appearance = new Infragistics.Win.Appearance();
                Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
                switch (soldCategory)
                {
                    case Billing.SoldCategory.Verkauf:
                    case Billing.SoldCategory.Nachbuchen:
                    case Billing.SoldCategory.Gegenbuchen:
                        this.BackColor = GlobalVars.Setting.BackColor;
                        // In normal selling the disabled colors equal the enabled ones, so
                        // disabled rows look the same as enabled rows.
                        appearance.BackColorDisabled = GlobalVars.Setting.GridRowColor;
                        appearance.ForeColorDisabled = GlobalVars.Setting.GridForeColor;
                        appearance.BackColor = GlobalVars.Setting.GridRowColor;
                        appearance.ForeColor = GlobalVars.Setting.GridForeColor;
                        appearance.FontData.Bold = DefaultableBoolean.False;
                        appearance.FontData.Name = GlobalVars.Setting.DefaultGridFont.FontFamily.Name;
                        appearance.FontData.SizeInPoints = GlobalVars.Setting.DefaultGridFont.SizeInPoints;
                        appearance.TextHAlign = HAlign.Center;
                        appearance.TextVAlign = VAlign.Middle;
                        appearance2.BackColorDisabled = GlobalVars.Setting.GridAlternateRowColor;
                        appearance2.ForeColorDisabled = GlobalVars.Setting.GridForeColor;
                        appearance2.BackColor = GlobalVars.Setting.GridAlternateRowColor;
                        appearance2.ForeColor = GlobalVars.Setting.GridForeColor;
                        appearance2.FontData.Bold = DefaultableBoolean.False;
                        appearance2.FontData.Name = GlobalVars.Setting.DefaultGridFont.FontFamily.Name;
                        appearance2.FontData.SizeInPoints = GlobalVars.Setting.DefaultGridFont.SizeInPoints;
                        appearance2.TextHAlign = HAlign.Center;
                        appearance2.TextVAlign = VAlign.Middle;
                        this.ugtSell.DisplayLayout.Override.RowAppearance = appearance;
                        this.ugtSell.DisplayLayout.Override.RowAlternateAppearance = appearance2;
                        // Only with lock_cashier does the caption get a bold 20pt style in button
                        // colors and the database user as text. Otherwise only the text is
                        // cleared, and caption style and UseOsThemes keep whatever an earlier call
                        // set.
                        if (GlobalVars.Setting.lock_cashier)
                        {
                            this.ugtSell.UseOsThemes = DefaultableBoolean.False;
                            this.ugtSell.DisplayLayout.CaptionAppearance.FontData.Bold = DefaultableBoolean.True;
                            this.ugtSell.DisplayLayout.CaptionAppearance.FontData.SizeInPoints = 20f;
                            this.ugtSell.DisplayLayout.CaptionAppearance.BackColor = GlobalVars.ButtonBackColor;
                            this.ugtSell.DisplayLayout.CaptionAppearance.BackColor2 = GlobalVars.ButtonBackColor;
                            this.ugtSell.DisplayLayout.CaptionAppearance.BackColorDisabled = GlobalVars.ButtonBackColor;
                            this.ugtSell.DisplayLayout.CaptionAppearance.BackColorDisabled2 = GlobalVars.ButtonBackColor;
                            this.ugtSell.DisplayLayout.CaptionAppearance.ForeColor = GlobalVars.ButtonForeColor;
                            this.ugtSell.Text = GlobalVars.Setting.DatabaseUser;
                        }
                        else
                        {
                            this.ugtSell.Text = "";
                        }
                        // Button 1002 shows the description configured for the Rechnung action.
                        uctmBillingButtons.ButtonText(1002, GlobalVars.ControlSetting.ButtonDescription(GlobalVars.ButtonActions.Rechnung));
                        break;
                    case Billing.SoldCategory.Storno:
                    case Billing.SoldCategory.StornoAufTisch:
                    case Billing.SoldCategory.StornoVonTisch:
                        {
                            // CancelColor is an HTML color string. It colors the form, the caption
                            // and the disabled rows with white text, while enabled rows keep the
                            // normal grid colors.
                            System.Drawing.Color color = System.Drawing.ColorTranslator.FromHtml(GlobalVars.ControlSetting.CancelColor);
                            uctmBillingButtons.ButtonText(1002, GlobalVars.ControlSetting.ButtonDescription(GlobalVars.ButtonActions.Storno));
                            this.BackColor = color;
                            appearance.BackColorDisabled = color;
                            appearance.ForeColorDisabled = System.Drawing.Color.White;
                            appearance.BackColor = GlobalVars.Setting.GridRowColor;
                            appearance.ForeColor = GlobalVars.Setting.GridForeColor;
                            appearance.FontData.Bold = DefaultableBoolean.False;
                            appearance.FontData.Name = GlobalVars.Setting.DefaultGridFont.FontFamily.Name;
                            appearance.FontData.SizeInPoints = GlobalVars.Setting.DefaultGridFont.SizeInPoints;
                            appearance.TextHAlign = HAlign.Center;
                            appearance.TextVAlign = VAlign.Middle;
                            appearance2.BackColorDisabled = color;
                            appearance2.ForeColorDisabled = System.Drawing.Color.White;
                            appearance2.BackColor = GlobalVars.Setting.GridAlternateRowColor;
                            appearance2.ForeColor = GlobalVars.Setting.GridForeColor;
                            appearance2.FontData.Bold = DefaultableBoolean.False;
                            appearance2.FontData.Name = GlobalVars.Setting.DefaultGridFont.FontFamily.Name;
                            appearance2.FontData.SizeInPoints = GlobalVars.Setting.DefaultGridFont.SizeInPoints;
                            appearance2.TextHAlign = HAlign.Center;
                            appearance2.TextVAlign = VAlign.Middle;
                            this.ugtSell.DisplayLayout.Override.RowAppearance = appearance;
                            this.ugtSell.DisplayLayout.Override.RowAlternateAppearance = appearance2;
                            this.ugtSell.UseOsThemes = DefaultableBoolean.False;
                            this.ugtSell.DisplayLayout.CaptionAppearance.FontData.Bold = DefaultableBoolean.True;
                            this.ugtSell.DisplayLayout.CaptionAppearance.FontData.SizeInPoints = 20f;
                            this.ugtSell.DisplayLayout.CaptionAppearance.BackColor = color;
                            this.ugtSell.DisplayLayout.CaptionAppearance.BackColor2 = color;
                            this.ugtSell.DisplayLayout.CaptionAppearance.BackColorDisabled = color;
                            this.ugtSell.DisplayLayout.CaptionAppearance.BackColorDisabled2 = color;
                            this.ugtSell.DisplayLayout.CaptionAppearance.ForeColor = System.Drawing.Color.White;
                            // Caption text comes from the global CurrentSoldCategory, not from the
                            // soldCategory argument. Under lock_cashier "-" and the user are
                            // appended, e.g. description X and user Y give "X-Y".
                            this.ugtSell.Text = ControlSettings.SoldCategoryDescription(GlobalVars.Billing.CurrentSoldCategory);
                            if (GlobalVars.Setting.lock_cashier)
                            {
                                this.ugtSell.Text = this.ugtSell.Text + "-" + GlobalVars.Setting.DatabaseUser;
                            }
                            break;
                        }
                    // Any category not listed above is styled the same way as Storno, but with
                    // SoldCategoryColor.
                    default:
                        {
                            System.Drawing.Color color = System.Drawing.ColorTranslator.FromHtml(GlobalVars.ControlSetting.SoldCategoryColor);
                            // Concatenating the enum value CurrentSoldCategory with a string
                            // inserts its member name, then a line break and a fixed word.
                            uctmBillingButtons.ButtonText(1002, GlobalVars.Billing.CurrentSoldCategory + "\nbuchen");
                            this.BackColor = color;
                            appearance.BackColorDisabled = color;
                            appearance.ForeColorDisabled = System.Drawing.Color.White;
                            appearance.BackColor = GlobalVars.Setting.GridRowColor;
                            appearance.ForeColor = GlobalVars.Setting.GridForeColor;
                            appearance.FontData.Bold = DefaultableBoolean.False;
                            appearance.FontData.Name = GlobalVars.Setting.DefaultGridFont.FontFamily.Name;
                            appearance.FontData.SizeInPoints = GlobalVars.Setting.DefaultGridFont.SizeInPoints;
                            appearance.TextHAlign = HAlign.Center;
                            appearance.TextVAlign = VAlign.Middle;
                            appearance2.BackColorDisabled = color;
                            appearance2.ForeColorDisabled = System.Drawing.Color.White;
                            appearance2.BackColor = GlobalVars.Setting.GridAlternateRowColor;
                            appearance2.ForeColor = GlobalVars.Setting.GridForeColor;
                            appearance2.FontData.Bold = DefaultableBoolean.False;
                            appearance2.FontData.Name = GlobalVars.Setting.DefaultGridFont.FontFamily.Name;
                            appearance2.FontData.SizeInPoints = GlobalVars.Setting.DefaultGridFont.SizeInPoints;
                            appearance2.TextHAlign = HAlign.Center;
                            appearance2.TextVAlign = VAlign.Middle;
                            this.ugtSell.DisplayLayout.Override.RowAppearance = appearance;
                            this.ugtSell.DisplayLayout.Override.RowAlternateAppearance = appearance2;
                            this.ugtSell.UseOsThemes = DefaultableBoolean.False;
                            this.ugtSell.DisplayLayout.CaptionAppearance.FontData.Bold = DefaultableBoolean.True;
                            this.ugtSell.DisplayLayout.CaptionAppearance.FontData.SizeInPoints = 20f;
                            this.ugtSell.DisplayLayout.CaptionAppearance.BackColor = color;
                            this.ugtSell.DisplayLayout.CaptionAppearance.BackColor2 = color;
                            this.ugtSell.DisplayLayout.CaptionAppearance.BackColorDisabled = color;
                            this.ugtSell.DisplayLayout.CaptionAppearance.BackColorDisabled2 = color;
                            this.ugtSell.DisplayLayout.CaptionAppearance.ForeColor = System.Drawing.Color.White;
                            this.ugtSell.Text = ControlSettings.SoldCategoryDescription(GlobalVars.Billing.CurrentSoldCategory);
                            if (GlobalVars.Setting.lock_cashier)
                            {
                                this.ugtSell.Text = this.ugtSell.Text + "-" + GlobalVars.Setting.DatabaseUser;
                            }
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".SetSoldCategoryColor");
            }
        }
        /// <summary>
        /// Keeps the tare warning in the ugtSell caption in step with the cart. When Scaling is on
        /// and at least one cart item needs a weight entry, the warning is appended once. In every
        /// other case any warning text is removed.
        /// </summary>
        private void SetScalingInfo()
        {
            if (GlobalVars.Setting.Scaling)
            {
                // Counts the cart items whose EnterWeight is true; one such item is enough.
                if (GlobalVars.Billing.CurrentCart.Items.Where((CartItem q) => q.EnterWeight == true).Count() > 0)
                {
                    // The Contains check keeps repeated calls from appending the warning again.
                    if (!this.ugtSell.Text.Contains(Resources.Notify_TareWarning))
                    {
                        this.ugtSell.DisplayLayout.CaptionAppearance.FontData.Bold = DefaultableBoolean.True;
                        this.ugtSell.DisplayLayout.CaptionAppearance.FontData.SizeInPoints = 12f;
                        this.ugtSell.DisplayLayout.CaptionAppearance.ForeColor = System.Drawing.Color.White;
                        this.ugtSell.DisplayLayout.CaptionAppearance.BackColor = System.Drawing.Color.DarkOrange;
                        this.ugtSell.DisplayLayout.CaptionAppearance.BackColor2 = System.Drawing.Color.DarkOrange;
                        this.ugtSell.UseOsThemes = DefaultableBoolean.False;
                        // A space is inserted only when the caption already has text: "X" becomes
                        // "X " plus the warning, and an empty caption becomes just the warning.
                        this.ugtSell.Text = this.ugtSell.Text + (this.ugtSell.Text.Length > 0 ? " " : "") + Resources.Notify_TareWarning;
                    }
                    // Returning here keeps the warning path from reaching the removal below.
                    return;
                }
            }
            // Also reached when Scaling is off, so turning scaling off clears the warning. The
            // orange caption colors set above are not reset here.
            if (this.ugtSell.Text.Contains(Resources.Notify_TareWarning))
            {
                // Trim removes the space that joined the warning to the earlier text.
                this.ugtSell.Text = this.ugtSell.Text.Replace(Resources.Notify_TareWarning, "").Trim();
            }
        }
        /// <summary>
        /// Refuses to log out while SaleDataCount is above zero: it shows an error and leaves
        /// CurrentUser in place. Otherwise it clears the user and the lock form and calls Lock.
        /// </summary>
        private void LogOut()
        {
            try
            {
                if (GlobalVars.DataBase.SaleDataCount > 0)
                {
                    MessageBox.Show("Es sind PRodukte gebucht!\nSie können nich abgemeldet werden!", "",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);

                    return;
                }

                // CurrentUser must be null before Lock runs, because Lock shows the dialog only
                // for a null or invalid user.
                GlobalVars.CurrentUser = null;
                if (lockForm != null)
                {
                    lockForm.Clear();
                }
                Lock();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".LogOut");
            }
        }
        /// <summary>
        /// Shows the modal lock dialog when locking is required and there is no valid user, then
        /// rebuilds the buttons and the sold-category styling for whoever signed in. It returns at
        /// once under UseWebTouch. The finally block runs on that early return and after errors
        /// too, and timLock stays enabled only when lock_cashier is set.
        /// </summary>
        private void Lock()
        {
            try
            {
                if (GlobalVars.Setting.UseWebTouch)
                {
                    return;
                }
                if (GlobalVars.Locking.LockRequired)
                {
                    // The timer is paused first, because ShowDialog keeps processing messages and
                    // a tick could otherwise call Lock again while the dialog is open.
                    timLock.Enabled = false;
                    // The lock form is created and initialised once and then reused on later
                    // calls.
                    if (lockForm == null)
                    {
                        lockForm = new frmLock();
                        lockForm.Init();
                    }
                    // An invalid user is cleared to null as well, so the rest of the code sees no
                    // user while the dialog is open.
                    if (GlobalVars.CurrentUser == null || GlobalVars.CurrentUser.IsValid == false)
                    {
                        GlobalVars.CurrentUser = null;
                        // The table selector is closed before the modal dialog opens.
                        CloseTableSelector();
                        lockForm.ShowDialog(this);
                        // These steps run only after ShowDialog returns, i.e. after the lock form
                        // closes.
                        this.CreateButtons(1);
                        this.SetSoldCategoryColor(GlobalVars.Billing.CurrentSoldCategory);
                    }
                }

            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".Lock()");
            }
            finally
            {
                timLock.Enabled = GlobalVars.Setting.lock_cashier;
            }
        }
        /// <summary>
        /// Calls Lock on each tick unless the app is closing, web-touch mode is on or a bill is
        /// running, so the lock dialog never opens during billing.
        /// </summary>
        private void timLock_Tick(object sender, EventArgs e)
        {
            if (!GlobalVars.IsClosing)
            {
                if (GlobalVars.Setting.UseWebTouch)
                {
                    return;
                }
                if (GlobalVars.IsClosing || GlobalVars.Billing.RunningBill)
                {
                    return;
                }
                this.Lock();
            }
        }
        /// <summary>
        /// Builds the main category buttons and then the lower level. With
        /// BuffetCategoryDisplayType 2 the main list holds only level 1 and below and is built only
        /// on the first call (mainCategoryCreated); later calls only rebuild the popup through
        /// CreateCategorySubButtons. With any other type, levels 1 and 2 are rebuilt on every call,
        /// and level 3 fills uctmCategoriesLevel3 when MaxLevel is above 2.
        /// </summary>
        private void CreateCategoryButtons(ItemCategoryContainer categoryItemList)
        {
            try
            {
                int position = 0;

                if (GlobalVars.Setting.BuffetCategoryDisplayType != 2 || mainCategoryCreated == false)
                {
                    // The level-3 list is cleared here, but it is refilled only when MaxLevel is
                    // above 2.
                    categoryButtonList.Clear();
                    categoryLevel3ButtonList.Clear();

                    // Type 2 keeps level 2 and deeper for the popup, so the main strip stops at
                    // level 1.
                    Int32 MaxMainLevel = (GlobalVars.Setting.BuffetCategoryDisplayType == 2 ? 1 : 2);


                    foreach (ItemCategory catData in categoryItemList.ItemCategoryList.Where(c => c.Level <= MaxMainLevel))
                    {
                        TouchButton button = new TouchButton();
                        button.ID = catData.Id;
                        // A non-empty Code is preferred over Description as the button label; the
                        // same rule applies to the sub buttons below.
                        if (string.IsNullOrEmpty(catData.Code))
                        {
                            button.Description = catData.Description;
                        }
                        else
                        {
                            button.Description = catData.Code;
                        }
                        button.BackColor = catData.HTMLBackColor;
                        button.LeaveColor = catData.HTMLBackColor;
                        button.Position = position;
                        button.Columns = 1;
                        if (string.IsNullOrEmpty(catData.ImageFileName))
                        {
                            button.ImageFileName = "";
                        }
                        else
                        {
                            button.ImageFileName = catData.ImageFileName;
                        }
                        button.Tag = "";

                        // Level 1 and below take two rows, except under LayoutID 5. Position
                        // advances by Rows, so levels 1, 2, 1 give positions 0, 2, 3 and a final
                        // total of 5.
                        if (catData.Level <= 1 && GlobalVars.Setting.LayoutID != 5)
                        {
                            button.Rows = 2;
                        }
                        else
                        {
                            button.Rows = 1;
                        }

                        categoryButtonList.Add(button);
                        position = position + button.Rows;
                    }
                    uctmCategories.DestroyButtons();
                    // LayoutID 5 lays the buttons out as a single row with one column per slot;
                    // other layouts use one column with one row per slot.
                    if (GlobalVars.Setting.LayoutID == 5)
                    {
                        uctmCategories.Columns = (short)position;
                        uctmCategories.Rows = (short)1;
                    }
                    else
                    {
                        uctmCategories.Rows = (short)position;
                    }
                    uctmCategories.CreateButtons(categoryButtonList);

                    // Set only after the buttons exist, so an exception before this line leaves
                    // the flag false and the next call retries.
                    mainCategoryCreated = true;
                }

                if (GlobalVars.Setting.BuffetCategoryDisplayType == 2)
                {
                    CreateCategorySubButtons(categoryItemList);
                }
                else
                {
                    if (categoryItemList.MaxLevel > 2)
                    {
                        position = 0;
                        // Each level-3 button takes exactly one slot, numbered from 0.
                        foreach (ItemCategory catData in categoryItemList.ItemCategoryList.Where(c => c.Level == 3))
                        {
                            TouchButton button = new TouchButton();
                            button.ID = catData.Id;
                            if (string.IsNullOrEmpty(catData.Code))
                            {
                                button.Description = catData.Description;
                            }
                            else
                            {
                                button.Description = catData.Code;
                            }
                            button.BackColor = catData.HTMLBackColor;
                            button.LeaveColor = catData.HTMLBackColor;
                            button.Position = position;
                            button.Columns = 1;
                            button.Rows = 1;
                            button.ImageFileName = "";
                            button.Tag = "";

                            categoryLevel3ButtonList.Add(button);
                            position++;
                        }
                        uctmCategoriesLevel3.DestroyButtons();
                        // Columns is one more than the button count, e.g. 4 buttons give 5
                        // columns.
                        uctmCategoriesLevel3.Columns = (short)(categoryLevel3ButtonList.Count() + 1);
                        uctmCategoriesLevel3.CreateButtons(categoryLevel3ButtonList);
                        ((Control)uctmCategoriesLevel3).BringToFront();
                    }

                    // When MaxLevel is above 2, SetCategoryVisibilty then overwrites Columns with
                    // uctmMenue.Columns after the buttons have already been created.
                    SetCategoryVisibilty(categoryItemList.MaxLevel);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".CreateCategoryButtons");
            }
        }
        /// <summary>
        /// Lays every category of level 2 and above into uctmCategoriesLevel3 as a grid. There is
        /// one row per level that has entries, and as many columns as the largest level has
        /// categories. The panel sits to the right of pnlCat, level with the current main
        /// category's image or label, and is moved back inside MainFormWidth and MainFormHeight.
        /// intidCategory picks the active button and the panel background.
        /// </summary>
        private void CreateCategorySubButtons(ItemCategoryContainer categoryItemList)
        {
            try
            {
                Int32 MaxRows = 0;
                Int32 MaxColumns = categoryItemList.MaxLevel;
                Int32 Position = 0;
                Int32 PanelWidth = 0;
                Int32 PreviousLevel = 0;

                // Example: MaxLevel 4 with 3 categories on level 2, none on level 3 and 5 on level
                // 4 gives PanelWidth 5 and MaxRows 2.
                for (Int32 _level = 2; _level <= MaxColumns; _level++)
                {
                    Int32 _cnt = categoryItemList.ItemCategoryList.Count(q => q.Level == _level);

                    if (_cnt > PanelWidth)
                    {
                        PanelWidth = _cnt;
                    }

                    if (_cnt > 0)
                    {
                        MaxRows = MaxRows + 1;
                    }
                }

                // When MaxLevel is 1 the panel is hidden and the method returns before the button
                // list is cleared.
                if (MaxColumns == 1)
                {
                    ((Control)uctmCategoriesLevel3).Visible = false;
                    return;
                }

                Position = 0;
                categoryLevel3ButtonList.Clear();

                // li is null when intidCategory is not in the list; the panel then keeps its
                // earlier background.
                ItemCategory li = categoryItemList.ItemCategoryList.FirstOrDefault(q => q.Id == intidCategory);

                Label lblCategoryTouchButton = uctmCategories.GetLabel(currentMainCategoryId);

                PictureBox picBoxCategory = uctmCategories.GetImage(currentMainCategoryId);

                if (li != null)
                {
                    if (!string.IsNullOrEmpty(li.HTMLBackColor))
                    {
                        ((Control)uctmCategoriesLevel3).BackColor = ColorTranslator.FromHtml(li.HTMLBackColor);
                    }
                }

                ((Control)uctmCategoriesLevel3).Left = pnlCat.Left + pnlCat.Width + GlobalVars.Setting.SubCategoryMargin;

                // Top follows the main category's image if it has one, otherwise its label; if
                // neither exists, Top is not changed.
                if (picBoxCategory != null)
                {
                    ((Control)uctmCategoriesLevel3).Top = picBoxCategory.Top + pnlCat.Top;
                }
                else
                {
                    if (lblCategoryTouchButton != null)
                    {
                        ((Control)uctmCategoriesLevel3).Top = lblCategoryTouchButton.Top + pnlCat.Top;
                    }
                }

                ((Control)uctmCategoriesLevel3).Height = (MaxRows * GlobalVars.Setting.SubCategoryButtonSize) + 50;
                ((Control)uctmCategoriesLevel3).Width = (PanelWidth * GlobalVars.Setting.SubCategoryButtonSize);

                // The panel is moved up so its bottom edge is on MainFormHeight. Example: 2 rows
                // with SubCategoryButtonSize 80 give Height 210, and Top 700 on a form 768 high
                // becomes 558.
                if ((((Control)uctmCategoriesLevel3).Top + ((Control)uctmCategoriesLevel3).Height) > GlobalVars.MainFormHeight)
                {
                    ((Control)uctmCategoriesLevel3).Top = GlobalVars.MainFormHeight - ((Control)uctmCategoriesLevel3).Height;
                }

                // The right edge is pulled in the same way; a panel wider than the form ends up
                // with a negative Left.
                if ((((Control)uctmCategoriesLevel3).Left + ((Control)uctmCategoriesLevel3).Width) > GlobalVars.MainFormWidth)
                {
                    ((Control)uctmCategoriesLevel3).Left = GlobalVars.MainFormWidth - ((Control)uctmCategoriesLevel3).Width;
                }

                // OrderBy is stable, so categories of the same level keep their list order.
                foreach (ItemCategory catData in categoryItemList.ItemCategoryList.Where(c => c.Level >= 2).OrderBy(c => c.Level))
                {
                    // Each new level starts at the next row. With PanelWidth 5 and Position 3
                    // after level 2, Position becomes 3 + (5 - 3) = 5, the first slot of row two.
                    // A row that is exactly full needs no skip, and a level with no entries adds
                    // no row.
                    if (Position % PanelWidth != 0)
                    {
                        if (PreviousLevel != catData.Level)
                        {
                            Position = Position + (PanelWidth - (Position % PanelWidth));
                        }
                    }

                    PreviousLevel = catData.Level;
                    TouchButton button = new TouchButton();
                    button.ID = catData.Id;
                    if (string.IsNullOrEmpty(catData.Code))
                    {
                        button.Description = catData.Description;
                    }
                    else
                    {
                        button.Description = catData.Code;
                    }
                    button.BackColor = catData.HTMLBackColor;
                    button.LeaveColor = catData.HTMLBackColor;
                    button.Position = Position;
                    button.Columns = 1;
                    button.Rows = 1;
                    button.ImageFileName = catData.ImageFileName;
                    button.Tag = "";
                    // Only the button whose Id matches intidCategory is shown as active.
                    button.IsActive = catData.Id == intidCategory;
                    categoryLevel3ButtonList.Add(button);
                    Position++;
                }

                // Pressed buttons take the panel background color set from li above.
                uctmCategoriesLevel3.MouseDownColor = ((Control)uctmCategoriesLevel3).BackColor;
                // The header takes the main category button's label text.
                uctmCategoriesLevel3.HeaderCaption = lblCategoryTouchButton.Text;
                uctmCategoriesLevel3.Gap = GlobalVars.Setting.ButtonGap;
                uctmCategoriesLevel3.Triangle = GlobalVars.Setting.ButtonTriangle;
                uctmCategoriesLevel3.Rows = (short)MaxRows;
                uctmCategoriesLevel3.Columns = (short)PanelWidth;
                // The list is sorted by Position before CreateButtons, which places buttons by
                // that value.
                categoryLevel3ButtonList = categoryLevel3ButtonList.OrderBy(c => c.Position).ToList();
                uctmCategoriesLevel3.CloseButton = true;
                uctmCategoriesLevel3.CreateButtons(categoryLevel3ButtonList);

                ((Control)uctmCategoriesLevel3).Visible = true;
                ((Control)uctmCategoriesLevel3).BringToFront();

            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".CreateCategoryButtons");
            }
        }

        /// <summary>
        /// When MaxLevel is above 2, the level-3 strip is shown and uctmMenue is shortened to end
        /// at the strip's top, e.g. strip Top 600 and menu Top 100 give a menu Height of 500.
        /// Otherwise the strip is hidden and uctmMenue gets the full form height.
        /// </summary>
        private void SetCategoryVisibilty(int MaxLevel)
        {
            try
            {
                if (MaxLevel > 2)
                {
                    if (uctmMenue != null)
                    {
                        ((Control)uctmMenue).Height = ((Control)uctmCategoriesLevel3).Top - ((Control)uctmMenue).Top;
                    }
                    ((Control)uctmCategoriesLevel3).Visible = true;
                    // Lines the level-3 strip's column count up with the menu above it.
                    uctmCategoriesLevel3.Columns = uctmMenue.Columns;
                }
                else
                {
                    if (uctmMenue != null)
                    {
                        ((Control)uctmMenue).Height = GlobalVars.MainFormHeight;
                    }
                    ((Control)uctmCategoriesLevel3).Visible = false;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, this.Name + ".SetCategoryVisibilty(" + MaxLevel.ToString() + ")");
            }
        }

        private void btnRequest_Click(object sender, EventArgs e)
        {
            GetRequestInformation();
        }

        /// <summary>
        /// sLastFocusedControl is set before DisplayNumberControl, which receives the same name as
        /// its target.
        /// </summary>
        private void txtPax_Click(object sender, EventArgs e)
        {
            Log.LogInfo("txtPax_Click", this.Name);
            sLastFocusedControl = "txtPax";
            DisplayNumberControl(sLastFocusedControl);
        }

        private void RunWarning()
        {
            // Shows the configured warning for at least MinWarningDuration seconds.
            Utils.ShowMessage(GlobalVars.Setting.WarningMessage, minDisplaySeconds: GlobalVars.Setting.MinWarningDuration);
        }

#pragma warning disable 1591
    }
}
