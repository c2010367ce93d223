/*
 * Connects the web-based touch page to the billing state in GlobalVars for cart edits, button
 * panels, tare, vouchers, request data and customer credit. Each handler reads or changes
 * GlobalVars.Billing, serializes the current cart or a TouchButtonContainer to JSON with
 * _jsonSerializerSettings, and passes a JavaScript call such as renderCart(...) or
 * renderTouchButtonContainer(...) back through InteropFinished or RunJavaScriptOnWebView. Cart
 * items are looked up by their Uid string, and the cart is redrawn even when no item matches. Most
 * handlers catch their own exceptions and log them or show them in a message box. Credit changes
 * are booked either as a payment line or on the card plus a tContactAmount row, depending on
 * Setting.DBAmount.
 */
using Privitix.Languages;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using touchme;
using privitix.classes.entity;

namespace privitix.classes.interop
{
    public partial class WebTouchInterop
    {
        #region CartFunctions
        /// <summary>
        /// Applies a new weight to the item with the given Uid, shows the item on the customer
        /// display as a scaling line, then redraws the cart. Weight arrives as a double and is cast
        /// to decimal for both the billing update and NetWeight. PricePerKilo is the item's
        /// GrossPrice rounded to Setting.DecimalPlaces, so 12.3456 with two places becomes 12.35.
        /// Tare is always sent as 0 here.
        /// </summary>
        public void UpdateItemWeightFromCart(string uid, double Weight)
        {
            try
            {
                GlobalVars.Action();
                CartItem cartItem = GlobalVars.Billing.CurrentCart.Items.FirstOrDefault(q => q.Uid == uid);
                if (cartItem != null)
                {
                    GlobalVars.Billing.UpdateItemWeight(cartItem, (decimal)Weight);
                    ScalingItem ScalingItem = new ScalingItem
                    {
                        PosNr = GlobalVars.Setting.POSNR,
                        Tare = 0,
                        Id = cartItem.PLU,
                        Description = cartItem.Description,
                        PricePerKilo = Math.Round(cartItem.GrossPrice, GlobalVars.Setting.DecimalPlaces),
                        NetWeight = (decimal)Weight
                    };
                    GlobalVars.Display.InfoScaling(ScalingItem);
                }

                // Serialization and rendering sit outside the null check, so an unknown uid still
                // redraws the cart unchanged.
                string jsonString = JsonConvert.SerializeObject(GlobalVars.Billing.CurrentCart, _jsonSerializerSettings);
                InteropFinished(this, new InteropEventArgs("renderCart(" + jsonString + ");"));
                this.SetButtonsVisibleState();
            }
            catch (Exception e)
            {
                Log.LogError(e, "WebTouchInterop.UpdateItemWeightFromCart");
            }
        }

        /// <summary>
        /// Sets the course number of one cart item and of every item whose ParentItem has that Uid.
        /// It then redraws the cart and starts a cart backup on a thread-pool task without waiting
        /// for it.
        /// </summary>
        public void UpdateItemCourseNrFromCart(string uid, int CourseNr)
        {
            try
            {
                GlobalVars.Action();
                CartItem cartItem = GlobalVars.Billing.CurrentCart.Items.FirstOrDefault(q => q.Uid == uid);
                if (cartItem != null)
                {
                    // A value of 0 means no course, so the item's CourseNr becomes null; any other
                    // value is stored as it is.
                    if (CourseNr == 0)
                    {
                        cartItem.CourseNr = null;
                    }
                    else
                    {
                        cartItem.CourseNr = CourseNr;
                    }

                    //Wenn SideDish-Instructions gleichgezogen wurden, dann auch die Sidedishes updaten
                    List<CartItem> sideDishItems =
                        GlobalVars.Billing.CurrentCart.Items
                            .Where(q => q.ParentItem != null && q.ParentItem.Uid == uid).ToList();
                    foreach (CartItem si in sideDishItems)
                    {
                        si.CourseNr = CourseNr;
                    }
                }

                string jsonString = JsonConvert.SerializeObject(GlobalVars.Billing.CurrentCart, _jsonSerializerSettings);
                InteropFinished(this, new InteropEventArgs("renderCart(" + jsonString + ");"));
                this.SetButtonsVisibleState();
                // Task.Run lets the handler return before BackupCartData finishes, so any
                // exception from the backup surfaces in that task and not in the catch block
                // below.
                Task.Run(async () => await GlobalVars.Billing.BackupCartData());
            }
            catch (Exception e)
            {
                Log.LogError(e, "WebTouchInterop.UpdateItemCourseNrFromCart");
            }
        }

        /// <summary>
        /// Stores free-text production info on the item with the given Uid and pushes the cart to
        /// the page with setCurrentCart instead of renderCart. It then starts a cart backup without
        /// waiting. When Setting.UseInfoForm is on, the sale info update is also started on its own
        /// task.
        /// </summary>
        public void UpdateItemProductionFromCart(string uid, String ProductionInfo)
        {
            try
            {
                GlobalVars.Action();
                CartItem cartItem = GlobalVars.Billing.CurrentCart.Items.FirstOrDefault(q => q.Uid == uid);
                if (cartItem != null)
                {
                    cartItem.ProductionInfo = ProductionInfo;
                }

                string jsonString = JsonConvert.SerializeObject(GlobalVars.Billing.CurrentCart, _jsonSerializerSettings);
                InteropFinished(this, new InteropEventArgs("setCurrentCart(" + jsonString + ");"));
                Task.Run(async () => await GlobalVars.Billing.BackupCartData());
                if (GlobalVars.Setting.UseInfoForm)
                {
                    Task.Run(async () => await GlobalVars.UpdateSaleInfoAsync());
                }
            }
            catch (Exception e)
            {
                Log.LogError(e, "WebTouchInterop.UpdateItemProductionFromCart");
            }
        }

        /// <summary>
        /// Removes the item with the given Uid through Billing.DeleteItem, redraws the cart and
        /// refreshes the button state.
        /// </summary>
        public void DeleteItemFromCart(string uid)
        {
            try
            {
                GlobalVars.Action();
                CartItem cartItem = GlobalVars.Billing.CurrentCart.Items.FirstOrDefault(q => q.Uid == uid);
                if (cartItem != null)
                {
                    GlobalVars.Billing.DeleteItem(cartItem);
                }

                string jsonString = JsonConvert.SerializeObject(GlobalVars.Billing.CurrentCart, _jsonSerializerSettings);
                InteropFinished(this, new InteropEventArgs("renderCart(" + jsonString + ");"));
                SetButtonsVisibleState();

                // When the CloudBedApi setting is on and a reservation id is stored, emptying the
                // cart (ItemCount 0) drops that id and its custom cart items, so the next cart
                // starts without them.
                if ((GlobalVars.Setting.CloudBedApi) && (!String.IsNullOrEmpty(_cloudBedReservationId)) && (GlobalVars.Billing.CurrentCart.ItemCount == 0))
                {
                    _cloudBedReservationId = null;
                    _cloudbedCustomCartitems = null;
                }
            }
            catch (Exception e)
            {
                Log.LogError(e, "WebTouchInterop.DeleteItemFromCart");
            }
        }
        #endregion

        #region CartFunctionCalls
        /// <summary>
        /// Asks the page to redraw its current view; no billing state is read or changed.
        /// </summary>
        public void Refresh()
        {
            RunJavaScriptOnWebView(this, new InteropEventArgs("refreshCurrentView();"));
        }
        #endregion

        #region TouchButtonsCreation
        /// <summary>
        /// Builds the side-dish button panel for an item from the local-database query
        /// SQLCommand.SideDishes, one button per returned row, and sends it to the page as the
        /// container "sideDishButtons".
        /// </summary>
        public void GetSideDishItems(int ItemId)
        {
            GlobalVars.Action();
            try
            {
                DataTable dt =
                    GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.SideDishes(ItemId, GlobalVars.Setting.POS),
                        DataBase.DatabaseType.LocaleDatabase);
                int columns = 0; //Sidedishcolumns
                int rows = 0; //SideDishrows

                decimal price = 0.0m;
                int buttonId = 0;
                List<TouchButton> buttons = new List<TouchButton>();

                TouchButton button;
                foreach (DataRow dr in dt.Rows)
                {
                    button = new TouchButton();
                    // The gross price is the net price plus the tax percent, rounded to two
                    // places. For example, price 10.00 with tax 19 gives 10.00 × 1.19 = 11.90, and
                    // the caption reads the name followed by " € 11.90". A zero price adds no
                    // amount to the caption.
                    price = Math.Round(Convert.ToDecimal(dr["price"]) *
                                       (1 + Convert.ToDecimal(dr["tax"]) / 100), 2);
                    button.ID = Convert.ToInt32(dr["ID_BuffetMenue"]);
                    // Column 1 of the row, taken by position rather than by name, supplies both
                    // the caption text and the Tag.
                    button.Description = dr[1] + (price != 0 ? " € " + price.ToString("0.00") : "");
                    button.Tag = dr[1].ToString();
                    // Positions are assigned in row order, starting at 0.
                    buttonId++;
                    button.Position = buttonId - 1;
                    button.BackColor = dr["BackColor"].ToString();
                    button.ImageFileName = dr["MenueNr"].ToString();
                    // Rows whose Columns or Rows value cannot be converted, for example a DBNull,
                    // fall back to a 1×1 button.
                    try
                    {
                        button.Columns = Convert.ToInt32(dr["Columns"]);
                        button.Rows = Convert.ToInt32(dr["Rows"]);
                    }
                    catch
                    {
                        button.Columns = 1;
                        button.Rows = 1;
                    }
                    buttons.Add(button);

                    // The panel width is the largest SideColumns among rows flagged IsDescendant =
                    // 1, skipping DBNull values; two such rows with 2 and 4 give 4. SideRows is
                    // collected into rows in the same way.
                    if ((Convert.ToInt32(dr["IsDescendant"]) == 1) && (!Convert.IsDBNull(dr["SideColumns"])) &&
                        ((Convert.ToInt32(dr["SideColumns"]) > columns)))
                    {
                        columns = Convert.ToInt32(dr["SideColumns"]);
                    }

                    if ((Convert.ToInt32(dr["IsDescendant"]) == 1) && (!Convert.IsDBNull(dr["SideRows"])) &&
                        (Convert.ToInt32(dr["SideRows"]) > rows))
                    {
                        rows = Convert.ToInt32(dr["SideRows"]);
                    }
                }

                // When no row qualifies, the panel falls back to Setting.MenueColumns.
                if (columns == 0)
                {
                    columns = (short)GlobalVars.Setting.MenueColumns;
                }

                // Rows is sent as 0 while Columns carries the computed width, and OnClick is
                // serialized as a template that contains {id}.
                string jsonString = JsonConvert.SerializeObject(new TouchButtonContainer
                {
                    Id = "sideDishButtons",
                    Rows = 0,
                    Columns = columns,
                    Triangle = GlobalVars.Setting.ButtonTriangle,
                    Gap = GlobalVars.Setting.ButtonGap,
                    OnClick = "sideDishButtonButtonClicked({id});",
                    BackColor = GlobalVars.Setting.HTMLBackColor,
                    Buttons = buttons
                }, _jsonSerializerSettings);
                InteropFinished(this, new InteropEventArgs(string.Format("renderTouchButtonContainer({0});", jsonString)));
            }
            catch (Exception e)
            {
                Log.LogError(e, "WebTouchInterop.GetSideDishItems");
            }
        }

        /// <summary>
        /// Renders the main billing panel from DataBase.GetBillingButtons with
        /// Setting.BillingButtonCols columns, and calls setOpenTableButtons in the same script
        /// straight after the render.
        /// </summary>
        public void CreateBillingButtons()
        {
            string jsonString = JsonConvert.SerializeObject(new TouchButtonContainer
            {
                Id = "billingButtons",
                Rows = 0,
                Columns = GlobalVars.Setting.BillingButtonCols,
                Triangle = GlobalVars.Setting.ButtonTriangle,
                Gap = GlobalVars.Setting.ButtonGap,
                OnClick = "billingButtonClicked({id});",
                BackColor = GlobalVars.Setting.HTMLBackColor,
                Buttons = GlobalVars.DataBase.GetBillingButtons()
            }, _jsonSerializerSettings);
            RunJavaScriptOnWebView(this, new InteropEventArgs(string.Format("renderTouchButtonContainer({0});setOpenTableButtons();", jsonString)));
        }

        /// <summary>
        /// Renders the "moreButtons" panel with a fixed width of 10, the same number that is passed
        /// to GetMoreButtons.
        /// </summary>
        public void CreateMoreButtons()
        {
            string jsonString = JsonConvert.SerializeObject(new TouchButtonContainer
            {
                Id = "moreButtons",
                Rows = 0,
                Columns = 10,
                Triangle = GlobalVars.Setting.ButtonTriangle,
                Gap = GlobalVars.Setting.ButtonGap,
                OnClick = "moreButtonClicked({id});",
                BackColor = GlobalVars.Setting.HTMLBackColor,
                Buttons = GlobalVars.DataBase.GetMoreButtons(10, false)
            }, _jsonSerializerSettings);
            InteropFinished(this, new InteropEventArgs(string.Format("renderTouchButtonContainer({0});", jsonString)));
        }

        /// <summary>
        /// Renders the rebate panel as a single row (Rows 1, Columns 0) from
        /// DataBase.RebateButtons.
        /// </summary>
        public void CreateRebateButtons()
        {
            string jsonString = JsonConvert.SerializeObject(new TouchButtonContainer
            {
                Id = "rebateButtons",
                Rows = 1,
                Columns = 0,
                Triangle = GlobalVars.Setting.ButtonTriangle,
                Gap = GlobalVars.Setting.ButtonGap,
                OnClick = "rebateButtonClicked({id});",
                BackColor = GlobalVars.Setting.HTMLBackColor,
                Buttons = GlobalVars.DataBase.RebateButtons()
            }, _jsonSerializerSettings);
            InteropFinished(this, new InteropEventArgs(string.Format("renderTouchButtonContainer({0});", jsonString)));
        }

        /// <summary>
        /// The clicked button's id encodes the rebate as a fraction scaled by 10000. For example,
        /// id 1500 sets Billing.Rebate to 0.15 and id 50 sets it to 0.005. The cart is then redrawn
        /// with the new rebate.
        /// </summary>
        public void RebateButtonClicked(int buttonId)
        {
            GlobalVars.Action();
            GlobalVars.Billing.Rebate = Convert.ToDecimal(buttonId) / 10000.0m;

            string jsonString = JsonConvert.SerializeObject(GlobalVars.Billing.CurrentCart, _jsonSerializerSettings);
            InteropFinished(this, new InteropEventArgs("renderCart(" + jsonString + ");"));
        }

        #endregion

        #region BillingButtons

        /// <summary>
        /// Dispatches one billing button action, and any action not listed does nothing. Only the
        /// Rechnung branch contains an await.
        /// </summary>
        public async Task BillingButtonClicked(GlobalVars.ButtonActions buttonId)
        {
            GlobalVars.Action();
            switch (buttonId)
            {
                case GlobalVars.ButtonActions.ExpressPayment:
                    ExpressPayment();
                    break;
                case GlobalVars.ButtonActions.Tisch:
                    // The customer is cleared before table selection opens.
                    ClearCustomer();
                    SelectTableAsync();
                    break;
                case GlobalVars.ButtonActions.Kunden:
                    // With CustomerViewAdminOnly set, a non-admin can open customer selection only
                    // while a customer is already selected.
                    if (GlobalVars.Setting.CustomerViewAdminOnly && !GlobalVars.GetIsAdmin() && !GlobalVars.Customer.Exists)
                    {
                        break;
                    }
                    SelectCustomerAsync();
                    break;
                case GlobalVars.ButtonActions.Weiteres:
                    InteropFinished(this, new InteropEventArgs("openMoreButtons();"));
                    break;
                case GlobalVars.ButtonActions.OffeneTische:
                    GetOpenTables();
                    break;
                case GlobalVars.ButtonActions.Rechnung:
                    // While Billing.Loss is set, the running-bill message is shown, the page
                    // switches to screen 51 and the bill is created directly. Otherwise
                    // PaymentBilling(true) may offer parked items and calculates the sale, and
                    // then the cart, payment screen 1 and the payment categories are shown.
                    if (GlobalVars.Billing.Loss)
                    {
                        SetMessageLabelText(Resources.Msg_RunningBill);
                        RunJavaScriptOnWebView(this, new InteropEventArgs(string.Format("changeScreen({0});", 51)));
                        CreateBill();
                    }
                    else
                    {
                        await PaymentBilling(true);
                        SetCurrentCart();
                        RunJavaScriptOnWebView(this, new InteropEventArgs(string.Format("closeTableContext();renderInvoicePaymentItems();changeScreen({0});", 1)));
                        GetPaymentCategories();
                    }
                    break;
                case GlobalVars.ButtonActions.RebateByCode:
                    RunJavaScriptOnWebView(this, new InteropEventArgs("getRebateCode();"));
                    break;
                case GlobalVars.ButtonActions.CreateVoucher:
                    RunJavaScriptOnWebView(this, new InteropEventArgs("openVoucherCreate();"));
                    break;
                case GlobalVars.ButtonActions.GetVoucherInfo:
                    RunJavaScriptOnWebView(this, new InteropEventArgs("openVoucherInfo();"));
                    break;
                case GlobalVars.ButtonActions.Request:
                    RunJavaScriptOnWebView(this, new InteropEventArgs("openRequestInfo();"));
                    break;
                case GlobalVars.ButtonActions.Nachricht:
                    RunJavaScriptOnWebView(this, new InteropEventArgs("openPrintMessage();"));
                    break;
                case GlobalVars.ButtonActions.GuthabenLaden:
                    RunJavaScriptOnWebView(this, new InteropEventArgs("openCreditCreate();"));
                    break;
                case GlobalVars.ButtonActions.GuthabenLeeren:
                    DeleteCredit();
                    break;
                case GlobalVars.ButtonActions.StandardTisch:
                    // Books to the default table only when SaleDataCount is above 0 and a
                    // DefaultTable is configured, and then clears the bill.
                    if ((GlobalVars.DataBase.SaleDataCount > 0) && (GlobalVars.Setting.DefaultTable != 0))
                    {
                        GlobalVars.Billing.DefaultTableBook();
                        DeleteBill();
                    }
                    break;
                case GlobalVars.ButtonActions.StandardTischAbrechnen:
                    // Settles the default table with the cash payment category. It refuses while
                    // items remain in the cart or while loss or cancellation mode is active,
                    // showing a message box in each case.
                    if (GlobalVars.Setting.DefaultTable != 0)
                    {
                        if (GlobalVars.Billing.CurrentCart.ItemCount > 0)
                        {
                            MessageBox.Show("Bitte zuerst die Buchung abschließen!", null, MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                            break;
                        }
                        if (GlobalVars.Billing.Loss || GlobalVars.Billing.Cancellation)
                        {
                            MessageBox.Show(GlobalVars.ControlSetting.MessageGetTableOnLoss, null,
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        }
                        GlobalVars.Billing.BillTable(GlobalVars.Setting.DefaultTable, 0, GlobalVars.Setting.CashPaymentCategory);
                        SetButtonsVisibleState();
                    }
                    break;
                case GlobalVars.ButtonActions.PrintSeparatorLine:
                    GlobalVars.Billing.SetPrintSeparatorLine();
                    // Button 1051 is relabelled with its configured description followed by the
                    // current course number in brackets, for example "… (3)".
                    SetBillingButtonText(1051, GlobalVars.ControlSetting.ButtonDescription(GlobalVars.ButtonActions.PrintSeparatorLine) + " (" + GlobalVars.Billing.CurrentCourseNumber + ")");
                    break;
                case GlobalVars.ButtonActions.Tara:
                    GetTare();
                    break;
                case GlobalVars.ButtonActions.Abbruch:
                    DeleteBill();
                    break;
            }

        }

        /// <summary>
        /// Renders the text-block buttons for the item's production info as one row of 12 columns
        /// from DataBase.GetProductionInfoTextBlocks.
        /// </summary>
        public void GetProductionInfoTextBlocks(int ItemId)
        {
            string jsonString = JsonConvert.SerializeObject(new TouchButtonContainer
            {
                Id = "textBlockButtons",
                Rows = 1,
                Columns = 12,
                Triangle = GlobalVars.Setting.ButtonTriangle,
                Gap = GlobalVars.Setting.ButtonGap,
                OnClick = "textBlockButtonClicked({id});",
                BackColor = GlobalVars.Setting.HTMLBackColor,
                Buttons = GlobalVars.DataBase.GetProductionInfoTextBlocks(ItemId)
            }, _jsonSerializerSettings);
            InteropFinished(this, new InteropEventArgs(string.Format("renderTouchButtonContainer({0});", jsonString)));

        }

        /// <summary>
        /// Reads the tare from the scale and shows it on button 1013 as, for example, "PT: 0.250kg"
        /// with three decimals. A zero reading, a manual-weight fallback while scaling is enabled,
        /// or any exception leaves TareWeight at 0 and opens the page's tare dialog instead.
        /// </summary>
        private void GetTare()
        {
            try
            {
                // The label is reset first, so a tare from an earlier reading is not shown while
                // the scale is read.
                SetBillingButtonText(1013, Resources.tTare);
                ScalingItem item = new ScalingItem();
                item.Id = 0;
                item.Description = "Tare";
                item.PosNr = GlobalVars.Setting.POSNR;
                GlobalVars.Billing.TareWeight =
                    Scaling.GetWeight(item).Weight;
                // Scaling.ManualWeight together with Setting.Scaling counts as a failed read: the
                // user is told, and TareWeight is forced to 0 so that the dialog below opens.
                if (Scaling.ManualWeight && GlobalVars.Setting.Scaling)
                {
                    Utils.ShowMessage(
                        "Die Waage konnte nicht abgefragt werden.\nBitte tragen Sie das Gewicht manuell ein\noder versuchen Sie es noch einmal!", "");
                    GlobalVars.Billing.TareWeight = 0.0m;
                }
                if (GlobalVars.Billing.TareWeight == 0.0m)
                {
                    RunJavaScriptOnWebView(this, new InteropEventArgs("openTareDialog();"));
                    return;
                }
                SetBillingButtonText(1013, "PT: " + GlobalVars.Billing.TareWeight.ToString("0.000") + "kg");
            }
            catch (Exception e)
            {
                GlobalVars.Billing.TareWeight = 0.0m;
                Log.LogError(e, "WebTouchInterop.GetTare");
                RunJavaScriptOnWebView(this, new InteropEventArgs("openTareDialog();"));
            }
        }

        /// <summary>
        /// Sets the tare from a supplied value and labels button 1013 the same way GetTare does. If
        /// an exception occurs, the tare is reset to 0.
        /// </summary>
        public void SetTareWeight(decimal Tare)
        {
            try
            {
                GlobalVars.Billing.TareWeight = Tare;
                SetBillingButtonText(1013, "PT: " + GlobalVars.Billing.TareWeight.ToString("0.000") + "kg");

            }
            catch (Exception e)
            {
                GlobalVars.Billing.TareWeight = 0.0m;
                Log.LogError(e, "WebTouchInterop.SetTareWeight");
            }
        }

        /// <summary>
        /// RunWarning fires on every invoice number divisible by Setting.WarningBeforeBillInterval:
        /// with an interval of 50, invoice 100 warns and 101 does not. An interval of 0 skips the
        /// check. The warning runs before the payment and whether or not it succeeds. Only a
        /// successful DoExpressPayment opens the drawer for the express category and calls
        /// DeleteBill and the page's deleteBill. With TableFirst set, it also moves to screen 2.
        /// </summary>
        private void ExpressPayment()
        {
            if (GlobalVars.Setting.WarningBeforeBillInterval > 0 && GlobalVars.Billing.CurrentInvoiceNumber % GlobalVars.Setting.WarningBeforeBillInterval == 0)
            {
                RunWarning();
            }

            if (GlobalVars.Billing.DoExpressPayment())
            {
                OpenDrawer(GlobalVars.Setting.ExpressPaymentCategory);
                DeleteBill();
                InteropFinished(this, new InteropEventArgs("deleteBill();"));
                SetButtonsVisibleState();
                if (GlobalVars.Setting.TableFirst)
                {
                    RunJavaScriptOnWebView(this, new InteropEventArgs(string.Format("changeScreen({0});", 2)));
                }
            }
        }

        /// <summary>
        /// Prepares the sale for payment. It can pull items parked on the same table, chair or
        /// customer into the cart, then calculates the order and then the invoice. Errors are
        /// logged and end the method without being rethrown.
        /// </summary>
        private async Task PaymentBilling(bool CheckForOtherProducts)
        {
            Log.LogInfo("PaymentBilling", "WebTouchInterop");
            try
            {
                if (CheckForOtherProducts)
                {
                    // The single | evaluates both sides. A table id above 0 or a selected customer
                    // leads to a count of parked products for TableId, ChairNr and the customer's
                    // ID_Person, and only a Yes answer moves those items into the cart. Without a
                    // table or customer, or when CheckForOtherProducts is false, GetTableInfo is
                    // called instead.
                    if (GlobalVars.Billing.TableId > 0 | GlobalVars.Customer.Exists)
                    {
                        int productCount = Convert.ToInt32(GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.OpenTableProductCount(GlobalVars.Billing.TableId, GlobalVars.Billing.ChairNr, GlobalVars.Customer.ID_Person), DataBase.DatabaseType.LocaleDatabase));
                        if (productCount > 0)
                        {
                            if (MessageBox.Show("Auf dem Tisch/Kunden sind noch weitere Produkte geparkt.\nWollen Sie diese übernehmen?", "", MessageBoxButtons.YesNo) == DialogResult.Yes)
                            {
                                GlobalVars.Billing.GetTableItemsIntoCart();
                            }
                        }
                    }
                    else
                    {
                        GlobalVars.Billing.GetTableInfo();
                    }
                }
                else
                {
                    GlobalVars.Billing.GetTableInfo();
                }

                // The Order calculation is awaited before the Invoice calculation starts.
                await GlobalVars.Billing.CalculateSale(Sale.SaleCategory.Order);
                await GlobalVars.Billing.CalculateSale(Sale.SaleCategory.Invoice);
            }
            catch (Exception e)
            {
                Log.LogError(e, "WebTouchInterop.PaymentBilling");
            }
        }

        #endregion

        #region RebateFunctionCalls

        /// <summary>
        /// Creates a rebate from a typed code; an empty or null code is ignored.
        /// </summary>
        public void AddRebateCode(string RebateCode)
        {
            if (!string.IsNullOrEmpty(RebateCode))
            {
                GlobalVars.Billing.CreatRebateByCode(RebateCode, false);
            }
        }
        #endregion

        #region VoucherFunctionCalls
        /// <summary>
        /// Passes the count and value to Billing.CreateVoucher, casting the double value to
        /// decimal, then refreshes the button state.
        /// </summary>
        public void CreateVoucher(int Pieces, double VoucherValue)
        {
            try
            {
                GlobalVars.Action();
                GlobalVars.Billing.CreateVoucher(Pieces, (decimal)VoucherValue);
                this.SetButtonsVisibleState();
            }
            catch (Exception e)
            {
                Log.LogError(e, "WebTouchInterop.CreateVoucher");
            }
        }

        /// <summary>
        /// Normalizes a scanned code and asks WebTransfer for its value. The page receives
        /// setVoucherInfo formatted with javaScriptNumberFormat, or 0 when the code is shorter than
        /// Setting.VoucherCodeLength.
        /// </summary>
        public void GetVoucherInfo(string VoucherCode)
        {
            try
            {
                decimal value = 0.0m;
                // The code is lowercased, then loses one leading character if it starts with
                // EANPrefix, then loses a trailing EANSuffix if one is present. For example, with
                // EANPrefix 9, "9ABC123" becomes "abc123".
                VoucherCode = VoucherCode.ToLower();
                if (VoucherCode.StartsWith(GlobalVars.Setting.EANPrefix.ToString()))
                {
                    VoucherCode = VoucherCode.Substring(1);
                }
                if (VoucherCode.EndsWith(GlobalVars.Setting.EANSuffix))
                {
                    VoucherCode = VoucherCode.Substring(0, VoucherCode.Length - GlobalVars.Setting.EANSuffix.Length);
                }
                if (VoucherCode.Length >= GlobalVars.Setting.VoucherCodeLength)
                {
                    value = GlobalVars.WebTransfer.GetVoucherValue(VoucherCode);
                }

                // A null code throws at ToLower; the exception is logged and the page gets no
                // reply.
                RunJavaScriptOnWebView(this, new InteropEventArgs("setVoucherInfo(" + value.ToString(javaScriptNumberFormat) + ");"));
            }
            catch (Exception e)
            {
                Log.LogError(e, "WebTouchInterop.GetVoucherInfo");
            }
        }

        /// <summary>
        /// Normalizes the code the same way as GetVoucherInfo. A voucher with a positive Value is
        /// booked as a payment in the voucher category, the total is recalculated and payment
        /// screen 1 opens with the voucher-payout caption. A code that is too short, or a voucher
        /// worth 0 or less, shows the no-valid-voucher message. Exceptions end the method silently.
        /// </summary>
        public void PayoutVoucher(string VoucherCode)
        {
            try
            {
                VoucherCode = VoucherCode.ToLower();
                if (VoucherCode.StartsWith(GlobalVars.Setting.EANPrefix.ToString()))
                {
                    VoucherCode = VoucherCode.Substring(1);
                }
                if (VoucherCode.EndsWith(GlobalVars.Setting.EANSuffix))
                {
                    VoucherCode = VoucherCode.Substring(0, VoucherCode.Length - GlobalVars.Setting.EANSuffix.Length);
                }
                Voucher voucher = null;
                if (VoucherCode.Length >= GlobalVars.Setting.VoucherCodeLength)
                {
                    voucher = new Voucher(VoucherCode);
                }
                if ((voucher != null) && (voucher.Value > 0m))
                {
                    GlobalVars.Billing.AddPayment(GlobalVars.Setting.VoucherPaymentCategory, voucher.Value, true, null, voucher);
                    GlobalVars.Billing.CalculateTotal();
                    SetCurrentCart();
                    SetButtonsVisibleState();
                    RunJavaScriptOnWebView(this,
                        new InteropEventArgs(string.Format("changeScreen({0});$paymentScreen.find(PAYMENT_BUTTON_CAPTION_ID).html(globalMessages.tVoucherPayout);", 1)));

                    GetPaymentCategories();
                }
                else
                {
                    Utils.ShowMessage(Resources.Error_NoValidVoucherFound, Resources.tVoucherPayout);
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region RequestFunctionCalls
        /// <summary>
        /// Stores the request number and note first, then parses the date strictly as yyyy-MM-dd in
        /// the invariant culture. A date in any other form throws, so the number and note stay set,
        /// RequestDate keeps its earlier value and the error is logged.
        /// </summary>
        public void SetRequestInfo(string RequestNr, string RequestDate, string RequestNote)
        {
            try
            {
                GlobalVars.Billing.RequestNumber = RequestNr;
                GlobalVars.Billing.RequestNote = RequestNote;
                GlobalVars.Billing.RequestDate = DateTime.ParseExact(RequestDate, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                Log.LogError(e, "WebTouchInterop.SetRequestInfo");
            }
        }
        #endregion

        #region CrediFunctionCalls

        /// <summary>
        /// Tops up credit for the selected customer, or anonymously when Setting.anonymous_payment
        /// allows it. Errors are shown in a message box rather than logged.
        /// </summary>
        public void IncreaseCredit(double Amount, string IncreaseType)
        {
            Log.LogInfo("IncreaseAmountOnCard", "WebTouchInterop");
            try
            {
                GlobalVars.Action();
                if ((GlobalVars.Customer.Exists) | (GlobalVars.Setting.anonymous_payment))
                {
                    // With checkOnIncrease set, the current card amount must lie between
                    // ucCustomerCard.minAmount and maxAmount, both ends included. Outside that
                    // range a billing error is raised and nothing is booked.
                    if (GlobalVars.Setting.checkOnIncrease)
                    {
                        if ((GlobalVars.Billing.AvailableAmountOnCard < Convert.ToDecimal(ucCustomerCard.minAmount)) |
                            (GlobalVars.Billing.AvailableAmountOnCard > Convert.ToDecimal(ucCustomerCard.maxAmount)))
                        {
                            GlobalVars.Billing.ThrowBillingError(Resources.Error_invalidAmountOnCard);
                            return;
                        }
                    }
                    // PreviousAmountOnCard holds the balance from before the change and is reset
                    // to 0 once the top-up is done.
                    GlobalVars.Billing.PreviousAmountOnCard = GlobalVars.Billing.AvailableAmountOnCard;
                    // The amount is converted to whole cents, so 12.50 gives 1250. Convert.ToInt32
                    // rounds the double to the nearest integer with ties to even. So 0.004 gives 0
                    // and takes the error branch below, and so does any negative amount.
                    int iIncrease = System.Convert.ToInt32(Amount * 100);
                    if (iIncrease > 0)
                    {
                        // With Setting.DBAmount, the top-up becomes a negative payment line in the
                        // DBPaymentAmountDecrease category, so 1250 cents gives -12.50. This is
                        // followed by a recalculated total, PaymentBilling without the
                        // parked-items check, and payment screen 1.
                        if (GlobalVars.Setting.DBAmount) //Mit Datenbankmethode
                        {
                            GlobalVars.Billing.AddPayment(GlobalVars.Setting.DBPaymentAmountDecrease,
                                -(Convert.ToDecimal(iIncrease) / 100), true);
                            GlobalVars.Billing.CalculateTotal();
                            PaymentBilling(false);
                            SetCurrentCart();
                            SetButtonsVisibleState();
                            RunJavaScriptOnWebView(this, new InteropEventArgs(string.Format("changeScreen({0});", 1)));
                            GetPaymentCategories();
                        }
                        else //Mit Kartenmethode
                        {
                            // On the card path, increase is called with the cent amount, and a
                            // tContactAmount row records the contact, the amount in cents, the
                            // database user and the increase type.
                            ucCustomerCard.increase(iIncrease);
                            string DBCommand =
                                "INSERT INTO tContactAmount (ID_Contact,amount,cUser,IncreaseType) SELECT ";
                            // The contact id is the customer's ID_Person, or Setting.RestaurantId
                            // for an anonymous top-up.
                            if (GlobalVars.Customer.Exists)
                            {
                                DBCommand += GlobalVars.Customer.EmployeeData["ID_Person"] + ", ";
                            }
                            else
                            {
                                DBCommand += GlobalVars.Setting.RestaurantId + ", ";
                            }

                            // Apostrophes in the user name and the increase type are doubled for
                            // the SQL string literal, and an empty IncreaseType is written as
                            // NULL.
                            DBCommand += iIncrease.ToString().Replace(",", ".") + ",'";
                            DBCommand += (GlobalVars.Setting.DatabaseUser ?? "").Replace("'", "''") + "',";
                            if (IncreaseType.Length == 0)
                            {
                                DBCommand += "NULL";
                            }
                            else
                            {
                                DBCommand += "'" + IncreaseType.Replace("'", "''") + "'";
                            }
                            GlobalVars.DataBase.ExecuteNonQuery(DBCommand, DataBase.DatabaseType.LocaleDatabase, 30);
                        }
                        DisplayCustomerCredit();
                        GlobalVars.Billing.PreviousAmountOnCard = 0.0m;
                        // Line2 shows the card balance with group separators and two decimals, for
                        // example "Saldo: 1,234.50" for 1234.5 under a culture that uses those
                        // separators.
                        ucCustomerCard.Line2 = "Saldo: " + ucCustomerCard.Amount.ToString("#,##0.00");
                    }
                    else
                    {
                        GlobalVars.Billing.ThrowBillingError(Resources.Error_getCardData);
                    }
                }
                else
                {
                    MessageBox.Show("Es ist keine Person ausgewählt!");
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, Resources.Error_Message + " ucButtons_Clicked");
            }
        }

        /// <summary>
        /// Empties the credit on a card or an account. Only the card types kaufmann, mifare, diva,
        /// mprotocol and gatwriter, or DBAmount mode, may proceed; any other card type raises a
        /// billing error.
        /// </summary>
        public void DeleteCredit()
        {
            Log.LogInfo("DeleteCredit", "WebTouchInterop");
            try
            {
                GlobalVars.Action();
                if (GlobalVars.Setting.CardType != "kaufmann" && GlobalVars.Setting.CardType != "mifare" &&
                    GlobalVars.Setting.CardType != "diva" && GlobalVars.Setting.CardType != "mprotocol" &&
                    GlobalVars.Setting.CardType != "gatwriter" && !GlobalVars.Setting.DBAmount)
                {
                    GlobalVars.Billing.ThrowBillingError(Resources.Error_NoBookingOnCard);
                    return;
                }
                // A non-zero balance with a selected customer or anonymous payment asks for
                // confirmation. Whether the answer is OK or Cancel, the payment categories and the
                // Line2 balance are refreshed and the method returns.
                if (!(ucCustomerCard.Amount == 0.0m))
                {
                    if (GlobalVars.Customer.Exists | GlobalVars.Setting.anonymous_payment)
                    {
                        if (
                            MessageBox.Show(Resources.Msg_AmountOnCardWillBeDeleted,
                                "",
                                MessageBoxButtons.OKCancel,
                                MessageBoxIcon.Exclamation) == DialogResult.OK)
                        {
                            GlobalVars.Billing.PreviousAmountOnCard = GlobalVars.Billing.AvailableAmountOnCard;
                            // The balance is negated and scaled to cents, so 25.00 becomes -2500.
                            // The DB path books -iIncrease/100, that is +25.00, as a
                            // DBPaymentAmountDecrease payment. The card path records -2500 in
                            // tContactAmount.
                            decimal iIncrease = ucCustomerCard.Amount * -100;
                            if (GlobalVars.Setting.DBAmount) // Mit Datenbankmethode
                            {
                                GlobalVars.Billing.AddPayment(GlobalVars.Setting.DBPaymentAmountDecrease, -iIncrease / 100,
                                    true);
                                GlobalVars.Billing.CalculateTotal();
                                PaymentBilling(false);
                                SetCurrentCart();
                                SetButtonsVisibleState();
                                RunJavaScriptOnWebView(this,
                                    new InteropEventArgs(string.Format("changeScreen({0});", 1)));
                                GetPaymentCategories();
                            }
                            else // Mit Kartenmethode
                            {
                                // The card is re-read and set to 0 only when its IDNR equals the
                                // selected customer's IdentityNr, or when anonymous payment is on.
                                // Otherwise the card is left untouched and a billing error is
                                // raised before any row is inserted.
                                ucCustomerCard.ReadCard();
                                if (GlobalVars.Customer.Exists && ucCustomerCard.IDNR ==
                                    GlobalVars.Customer.EmployeeData["IdentityNr"].ToString())
                                {
                                    ucCustomerCard.writevalue(0);
                                }
                                else if (GlobalVars.Setting.anonymous_payment)
                                {
                                    ucCustomerCard.writevalue(0);
                                }
                                else
                                {
                                    GlobalVars.Billing.ThrowBillingError(Resources.Error_CardChangedOrRemoved);
                                    return;
                                }
                                string DBCommand =
                                    "INSERT INTO tContactAmount (ID_Contact,amount,cUser,IncreaseType) SELECT ";
                                if (GlobalVars.Customer.Exists)
                                {
                                    DBCommand += GlobalVars.Customer.EmployeeData["ID_Person"] + ", ";
                                }
                                else
                                {
                                    DBCommand += GlobalVars.Setting.RestaurantId + ", ";
                                }
                                // Decimal ToString follows the current culture, so a comma decimal
                                // separator is replaced with a dot for the SQL literal; "-2500,00"
                                // becomes "-2500.00".
                                DBCommand += iIncrease.ToString().Replace(",", ".") + ",'";
                                DBCommand += (GlobalVars.Setting.DatabaseUser ?? "").Replace("'", "''") + "','Karte leeren'";
                                GlobalVars.DataBase.ExecuteNonQuery(DBCommand, DataBase.DatabaseType.LocaleDatabase, 30);
                            }
                            DisplayCustomerCredit();
                        }
                        GetPaymentCategories();
                        ucCustomerCard.Line2 = "Saldo: " + ucCustomerCard.Amount.ToString("#,##0.00");
                        return;
                    }
                }
                // Reached only when the confirmation branch did not run. A zero balance reports
                // that the value is already zero. Otherwise no customer is selected and anonymous
                // payment is off, which reports an invalid card.
                if (ucCustomerCard.Amount == 0.0m)
                {
                    GlobalVars.Billing.ThrowBillingError(Resources.Error_ValueAlreadyZero);
                    return;
                }
                if (!GlobalVars.Customer.Exists)
                {
                    GlobalVars.Billing.ThrowBillingError(Resources.Error_NoValidCard);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Fehler in ucButtons_Clicked6");
            }
        }
        #endregion
    }
}
