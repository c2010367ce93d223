/*
 * Drives the table and customer order screens of a web view: it reads tables, chairs and customer
 * orders from the local database, turns them into JSON and pushes JavaScript calls through the
 * RunJavaScriptOnWebView and InteropFinished events. State is shared through fields such as
 * _currentTableInfo, _currentAreaOnTableCustomerInfos, _directBillingByTableContext and
 * _bookingDisplay, and through GlobalVars.Billing and GlobalVars.Customer.
 * ShowTableCustomerContext fills the booking status before RenderTableContextButtons reads it.
 * GetItemsOnTableCustomer sets the billing table, chair and customer before CreateOnTableButtons
 * builds the action buttons. TableContextButtonClicked sends each context button to printing,
 * billing, listing or reservation views.
 */
using privitix.classes.entity;
using vallania.api;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using touchme;
using Privitix.Languages;
using static privitix.classes.DataBase;

namespace privitix.classes.interop
{
    public partial class WebTouchInterop
    {
        #region "methods"

        /// <summary>
        /// Opens an order for a table. It runs the SetTableOpener command on the local database,
        /// stamps the matching table info with the current time, opens the order through TableOrder
        /// and passes the result to a reused Printing instance for the open-table print. Any
        /// exception is logged and swallowed, so callers get no failure signal.
        /// </summary>
        public async Task OpenTableOrder(int TableId)
        {
            try
            {

                GlobalVars.DataBase.ExecuteNonQueryAsync(GlobalVars.SQLCommand.SetTableOpener(TableId), DatabaseType.LocaleDatabase);

                if (_currentAreaOnTableCustomerInfos != null)
                {
                    // Only entries not flagged as customers are matched, because customer entries
                    // share this list with tables.
                    _currentTableInfo = _currentAreaOnTableCustomerInfos.FirstOrDefault(q => q.Id == TableId && q.IsCustomer == false);
                }

                // When the area list is null, the lookup is skipped and whatever _currentTableInfo
                // already held gets the timestamp.
                _currentTableInfo.OpenedAt = DateTime.Now;

                var order = await TableOrder.OpenTable(TableId);

                // The Printing instance is created once and then reused; ClearStringsToKnow and
                // the new table id are applied to it before every print.
                if (this._openTablePrint == null)
                {
                    this._openTablePrint = new Printing();
                }

                this._openTablePrint.ClearStringsToKnow();
                this._openTablePrint.ID_Table = TableId;
                this._openTablePrint.PrintOpenTableAsync(order);

            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.OpenTableOrder");
            }
        }

        /// <summary>
        /// Locks the current customer and the current billing table, each on its own background
        /// task, so this method returns before any database work finishes. Both locks start when a
        /// customer exists and TableId is non-zero. Neither starts when there is no customer and
        /// TableId is 0.
        /// </summary>
        public void LockOpenend()
        {
            try
            {
                if (GlobalVars.Customer.Exists)
                {
                    Task.Run(() =>
                    {
                        // ID_Person.Value is read inside the task, so the id used is the one
                        // current when the task runs, not when it was queued.
                        LockOpenCustomer(GlobalVars.Customer.ID_Person.Value);
                    });
                }

                if (GlobalVars.Billing.TableId != 0)
                {
                    Task.Run(() =>
                    {
                        // TableId is likewise read when the task runs.
                        LockOpenTable(GlobalVars.Billing.TableId);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.LockOpenTable");
            }
        }

        /// <summary>
        /// Runs the lock command synchronously on the local database, then starts
        /// Billing.SendRefresh on a background task without waiting for it. If the command throws,
        /// no refresh is started and the error is only logged.
        /// </summary>
        public void LockOpenTable(int TableId)
        {
            try
            {
                GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.LockOpenTable(TableId), DatabaseType.LocaleDatabase, 30);
                Task.Run(() => GlobalVars.Billing.SendRefresh());
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.LockOpenTable");
            }
        }

        /// <summary>
        /// Customer counterpart of LockOpenTable: same synchronous command, background refresh and
        /// logging, keyed by the customer id instead of the table id.
        /// </summary>
        public void LockOpenCustomer(int CustomerId)
        {
            try
            {
                GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.LockOpenCustomer(CustomerId), DatabaseType.LocaleDatabase, 30);
                Task.Run(() => GlobalVars.Billing.SendRefresh());
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.LockOpenTable");
            }
        }

        /// <summary>
        /// Builds the table context popup from a summary table. Each row becomes a CartItem, and
        /// the first row's ID_BookingStatus is copied onto _currentTableInfo. The items and table
        /// info are then sent as JSON to renderTableContext and setTableInfo, and the context
        /// buttons are rendered last.
        /// </summary>
        private void ShowTableCustomerContext(DataTable TableSummary)
        {
            try
            {
                var itemList = new List<CartItem>();
                var rowCount = 0;
                foreach (DataRow row in TableSummary.Rows)
                {
                    // CartItem is built with a second argument of true here, unlike
                    // GetItemsOnTableCustomer, which uses the one-argument constructor.
                    itemList.Add(new CartItem(row, true));
                    // Only the first row sets the booking status. Example: rows with statuses 2
                    // and 3 leave BookingStatus at 2. With an empty summary the status keeps its
                    // earlier value and an empty JSON array is rendered.
                    if (rowCount == 0)
                    {
                        _currentTableInfo.BookingStatus = (Billing.BookingStatus)Convert.ToInt32(row["ID_BookingStatus"]);
                    }
                    rowCount++;
                }

                var serializedItems = JsonConvert.SerializeObject(itemList, _jsonSerializerSettings);
                var serializedTableInfo = JsonConvert.SerializeObject(_currentTableInfo, _jsonSerializerSettings);

                // The context is rendered before setTableInfo, and RenderTableContextButtons runs
                // last because it reads the BookingStatus set in the loop above.
                RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs($"renderTableContext({serializedTableInfo},{serializedItems});"));
                RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs($"setTableInfo({serializedTableInfo});"));
                RenderTableContextButtons();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.ShowTableCustomerContext");
            }
        }


        /// <summary>
        /// Shows the assign popup for one table. Users already assigned come from the
        /// comma-separated AssignedTo, and every other known user name is offered in a sorted
        /// pull-down. Nothing is sent when the table id is not in the current area list.
        /// </summary>
        private void ShowTableAssignContext(int tableId)
        {
            try
            {
                var selectedTableInfo = _currentAreaOnTableCustomerInfos.FirstOrDefault(q => q.Id == tableId);
                if (selectedTableInfo != null)
                {
                    var assignedUsers = new List<string>();
                    // A null AssignedTo leaves the list empty, so every user lands in the
                    // pull-down. Example: "a,b" gives ["a","b"], and users a and b are left out of
                    // the pull-down.
                    if (selectedTableInfo.AssignedTo != null)
                    {
                        assignedUsers = selectedTableInfo.AssignedTo.Split(',').ToList();
                    }
                    var serializedUsers = JsonConvert.SerializeObject(assignedUsers.ToList(), _jsonSerializerSettings);

                    // Names are compared by exact string match against the split entries, and the
                    // pull-down is ordered by the full user name using the default string
                    // comparison.
                    var unAssignedUsersAvailable = GlobalVars.UserDataList.UserDataList
                        .Where(q => !assignedUsers.Contains(q.UserName))
                        .Select(q => q.UserName).OrderBy(q => q.Substring(0)).ToList();
                    var userPullDown = JsonConvert.SerializeObject(unAssignedUsersAvailable, _jsonSerializerSettings);

                    RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs($"renderTableAssignContext({tableId},{serializedUsers},{userPullDown});"));
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.ShowTableAssignContext");
            }
        }

        #region table context

        /// <summary>
        /// Renders the one-row button bar of the table context. The button set comes from
        /// TableContextButtons, which receives the table id, the current opener, the direct-billing
        /// flag and the item count, booking count and booking status of _currentTableInfo, so those
        /// must be filled first.
        /// </summary>
        public void RenderTableContextButtons()
        {
            // Resetting the flag keeps ToggleReservations in step with a freshly rendered bar,
            // whose first press switches to the booking view.
            _bookingDisplay = false;
            var b = new TouchButtonContainer()
            {
                Id = "tableContextButtons",
                Rows = 1,
                Columns = 0,
                Triangle = GlobalVars.Setting.ButtonTriangle,
                Gap = GlobalVars.Setting.ButtonGap,
                OnClick = "tableContextButtonClicked({id});",
                BackColor = GlobalVars.Setting.HTMLBackColor,
                Buttons = GlobalVars.DataBase.TableContextButtons(_currentTableInfo.Id, false, _currentTableOpener, _directBillingByTableContext, _currentTableInfo.ItemCount, _currentTableInfo.BookingCount, _currentTableInfo.BookingStatus)
            };

            var serializedButtons = JsonConvert.SerializeObject(b, this._jsonSerializerSettings);
            // The flag is set only after the buttons were built, so this render used the previous
            // value. Abbrechen, AuswahlBuchen, OpenTableModifyScreen and CancelTableContext set it
            // back to false.
            _directBillingByTableContext = true;
            InteropFinished.Invoke(this, new InteropEventArgs($"renderTouchButtonContainer({serializedButtons});"));
        }

        /// <summary>
        /// Dispatches a table context button. GlobalVars.Action runs first for every button id. Ids
        /// without a case do nothing more.
        /// </summary>
        public async Task TableContextButtonClicked(GlobalVars.TableButtonActions buttonId)
        {
            GlobalVars.Action();

            switch (buttonId)
            {
                case GlobalVars.TableButtonActions.Drucken:
                    GlobalVars.Billing.PrintOnTable(GlobalVars.Billing.TableId, GlobalVars.Billing.ChairNr, GlobalVars.Customer.ID_Person);
                    break;
                // Abbrechen refreshes the stored table description from the area list when the
                // table is found there. It then switches to the login screen, closes the context
                // and labels the table billing button with "Tisch " plus that description.
                case GlobalVars.TableButtonActions.Abbrechen:
                    if (_currentAreaOnTableCustomerInfos != null)
                    {
                        var info = _currentAreaOnTableCustomerInfos.FirstOrDefault(q => q.Id == GlobalVars.Billing.TableId);
                        if (info != null)
                        {
                            GlobalVars.Billing.TableDescription = info.Description;
                        }
                    }

                    RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs($"changeScreen({(int)MainScreens.Login});closeTableContext();"));
                    RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs($"setButtonDescription('#billingButtons_{(int)GlobalVars.ScreenIDs.Table}','Tisch {GlobalVars.Billing.TableDescription}');"));

                    _directBillingByTableContext = false;
                    break;
                case GlobalVars.TableButtonActions.Liste:
                    OpenTableModifyScreen();
                    break;
                // WeiterMitTisch prints the next course only when the billing table is found in
                // the area list; otherwise it does nothing.
                case GlobalVars.TableButtonActions.WeiterMitTisch:
                    if (_currentAreaOnTableCustomerInfos != null)
                    {
                        var info = _currentAreaOnTableCustomerInfos.FirstOrDefault(q => q.Id == GlobalVars.Billing.TableId);
                        if (info != null)
                        {
                            GlobalVars.Billing.PrintNextCourse(GlobalVars.Billing.TableId, info.Description, GlobalVars.Customer.ID_Person);
                        }
                    }
                    break;
                // AuswahlBuchen first loads the table's items into the cart. An empty cart means
                // nothing is left to bill, so the context is closed, the table order is closed,
                // bookings are refreshed and the current area is shown again.
                case GlobalVars.TableButtonActions.AuswahlBuchen:
                    GlobalVars.Billing.GetTableItemsIntoCart();

                    if (GlobalVars.Billing.CurrentCart.ItemCount == 0)
                    {
                        RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs($"closeTableContext();"));
                        GlobalVars.Billing.CloseTableOrder();
                        RefreshTableBookings();
                        AreaClicked(_currentAreaId);
                    }
                    else
                    {
                        // Otherwise the table is locked synchronously, so the lock is written
                        // before the cart and customer are set up; only its refresh runs in the
                        // background.
                        LockOpenTable(GlobalVars.Billing.TableId);
                        SetCurrentCart();
                        // The argument is true only when no billing table is set.
                        GlobalVars.Billing.SetTableCustomer(GlobalVars.Billing.TableId == 0);

                        if (GlobalVars.Customer.Exists)
                        {
                            SetCustomer();
                        }

                        // A message screen is shown while the invoice sale is calculated.
                        ChangeScreen(MainScreens.Messages, true);
                        SetMessageLabelText("Die Zahlung wird vorbereitet");
                        // The calculation is awaited, so the billing screen and payment categories
                        // appear only after the sale is computed.
                        await GlobalVars.Billing.CalculateSale(Sale.SaleCategory.Invoice);
                        RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs($"closeTableContext();changeScreen({(int)MainScreens.Billing});"));
                        this.GetPaymentCategories();
                        _directBillingByTableContext = false;
                    }
                    break;
                // AufDenTisch starts the customer selection when a customer exists and the table
                // selection otherwise. Neither call is awaited here, so closeTableContext is sent
                // straight after it.
                case GlobalVars.TableButtonActions.AufDenTisch:
                    if (GlobalVars.Customer.Exists)
                    {
                        SelectCustomerAsync();
                    }
                    else
                    {
                        SelectTableAsync();
                    }
                    RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs($"closeTableContext();"));
                    break;
                case GlobalVars.TableButtonActions.Reservierungen:
                    // Switches the open context between products and reservations.
                    ToggleReservations();
                    break;
                case GlobalVars.TableButtonActions.GetTableIdentifier:
                    GetTableIdentifier(GlobalVars.Billing.TableId);
                    break;
            }
        }

        #endregion


        /// <summary>
        /// Switches to the open tables screen for the current billing table or, when there is none,
        /// the current customer, and lists its items and buttons through GetItemsOnTableCustomer. A
        /// table takes precedence when both are set. With neither set, only the screen change is
        /// sent.
        /// </summary>
        public void OpenTableModifyScreen()
        {
            try
            {
                RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs($"closeTableContext();changeScreen({(int)MainScreens.OpenTables});"));

                if (GlobalVars.Billing.TableId != 0)
                {
                    RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs($"setOnTableInfo({GlobalVars.Billing.TableId}, {GlobalVars.Billing.ChairNr}, null);"));
                    // With CustomerId 0, GetItemsOnTableCustomer queries by table and chair. It
                    // also writes 0 into GlobalVars.Customer.ID_Person.
                    GetItemsOnTableCustomer(GlobalVars.Billing.TableId, GlobalVars.Billing.ChairNr, 0);


                    if (GlobalVars.Setting.AllowTableCustomerSharing)
                    {
                        // A result of -1 is treated as no linked customer. A linked customer found
                        // in ContactList gets a link marker and a remove button appended to the
                        // table info, and its contact code is HTML-encoded before it goes into the
                        // markup.
                        var customerOnTable = Convert.ToInt32(GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.GetCustomerOnTable(GlobalVars.Billing.TableId), DatabaseType.LocaleDatabase));

                        if (customerOnTable != -1)
                        {
                            var customer = GlobalVars.DataBase.ContactList.FirstOrDefault(q => q.ID == customerOnTable);
                            if (customer != null)
                            {
                                RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs($"appendOnTableInfo('<small>&nbsp;<i class=\"fas fa-link\"></i>&nbsp;{HttpUtility.HtmlEncode(customer.ContactCode)}&nbsp;<button class=\"btn btn-sm btn-danger\" onclick=\"removeCustomerSharing({GlobalVars.Billing.TableId});\"><i class=\"danger fas fa-minus-circle\"></i></button></small>');"));
                            }
                        }
                    }

                }
                else if (GlobalVars.Customer.Exists)
                {
                    RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs($"setOnTableInfo(0, 0, {GlobalVars.Customer.ID_Person.Value});"));
                    // Table and chair 0 together with the customer id make the item query
                    // customer-based.
                    GetItemsOnTableCustomer(0, 0, GlobalVars.Customer.ID_Person.Value);
                }

                _directBillingByTableContext = false;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.OpenTableModifyScreen");
            }
        }

        /// <summary>
        /// Flips the context between products and reservations. When _bookingDisplay is false,
        /// button 41 of tableContextButtons is relabelled "Produkte" and the booking view is
        /// rendered. The next call relabels it "Reservierungen" and renders the table context
        /// again. RenderTableContextButtons resets the flag to false.
        /// </summary>
        public void ToggleReservations()
        {
            try
            {
                if (_bookingDisplay == false)
                {
                    SetButtonText("tableContextButtons", 41, "Produkte");
                    RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs($"renderTableBooking();"));
                }
                else
                {
                    SetButtonText("tableContextButtons", 41, "Reservierungen");
                    RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs($"renderTableContext();"));
                }
                // The flag flips only after both calls succeed; an exception leaves it unchanged.
                _bookingDisplay = !_bookingDisplay;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.ToggleReservations");
            }

        }

        /// <summary>
        /// Cancels the context: it clears the direct-billing flag, deletes the cart items one by
        /// one and then deletes the bill.
        /// </summary>
        public void CancelTableContext()
        {
            _directBillingByTableContext = false;
            // The first item is read again after every DeleteItem, so the loop never enumerates
            // Items while it changes and ends once the cart is empty.
            for (var item = GlobalVars.Billing.CurrentCart.Items.FirstOrDefault(); item != null; item = GlobalVars.Billing.CurrentCart.Items.FirstOrDefault())
            {
                GlobalVars.Billing.DeleteItem(item);
            }
            DeleteBill();
        }

        /// <summary>
        /// Shows the open tables overview. It clears the current area, billing table and chair,
        /// starts unlocking open tables in the background, loads the selectable tables for the
        /// user's areas and sends them to renderOpenTables before switching screens.
        /// </summary>
        public void GetOpenTables()
        {
            try
            {
                _currentAreaId = 0;
                GlobalVars.Billing.TableId = 0;
                GlobalVars.Billing.ChairNr = 0;

                // Unlocking runs on a background task, so the table list below can be read before
                // the unlock finishes.
                Task.Run(() => { GlobalVars.Billing.UnlockOpenTables(); });

                var tables = new List<OnTableCustomerInfo>();
                foreach (DataRow row in GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.SelectableTables(GlobalVars.Setting.UserSettingAreas, true), DatabaseType.LocaleDatabase).Rows)
                {
                    tables.Add(new OnTableCustomerInfo(row));
                }

                // OrderBy on a bool puts false before true, so tables come before customers, then
                // by AreaId. Example: (customer, area 1), (table, area 2), (table, area 1) becomes
                // table area 1, table area 2, customer area 1.
                var serializedItems = JsonConvert.SerializeObject(tables.OrderBy(q => q.IsCustomer).ThenBy(q => q.AreaId), _jsonSerializerSettings);

                RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs($"renderOpenTables({serializedItems});changeScreen({(int)MainScreens.OpenTables});"));
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.GetOpenTables");
            }
        }

        /// <summary>
        /// Starts the unlock on a background task and returns at once. An exception thrown inside
        /// the task stays in the task, so this catch only covers starting it.
        /// </summary>
        public void UnlockOpenTables()
        {
            try
            {
                Task.Run(() => { GlobalVars.Billing.UnlockOpenTables(); });
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.UnlockOpenTables");
            }
        }

        /// <summary>
        /// Loads and renders the items of one table chair or one customer, then builds the action
        /// buttons. TableId, ChairNr and the customer id are written into the global billing state
        /// first, so later button actions work on this selection.
        /// </summary>
        public void GetItemsOnTableCustomer(int TableId, int ChairNr, int CustomerId)
        {
            try
            {
                _currentAreaId = 0;
                GlobalVars.Billing.TableId = TableId;
                GlobalVars.Billing.ChairNr = ChairNr;
                GlobalVars.Customer.ID_Person = CustomerId;

                string sql = "";

                var itemList = new List<CartItem>();

                // A customer wins over a table. A non-zero CustomerId queries by customer, with
                // table and chair 0. Example: TableId 4 with CustomerId 7 lists customer 7's
                // items.
                if (CustomerId != 0)
                {
                    sql = GlobalVars.SQLCommand.OpenTableItems(0, 0, CustomerId, true);
                }
                else if (TableId != 0)
                {
                    sql = GlobalVars.SQLCommand.OpenTableItems(TableId, ChairNr, null, true);
                }

                foreach (DataRow row in GlobalVars.DataBase.ExecuteGetDataTable(sql, DatabaseType.LocaleDatabase).Rows)
                {
                    itemList.Add(new CartItem(row));
                }

                var serializedItems = JsonConvert.SerializeObject(itemList, _jsonSerializerSettings);

                InteropFinished.Invoke(this, new InteropEventArgs($"renderItemsOnTable({serializedItems});"));

                // The buttons use _currentTableOpener and _currentBook as they stand; this method
                // does not change either of them.
                this.CreateOnTableButtons(TableId, ChairNr, CustomerId);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmOpenTables.GetData()");
            }
        }

        /// <summary>
        /// The stored category is read by CreateOnTableButtons. Transfer adds "alles übernehmen"
        /// there and makes "Auswahl buchen" available regardless of the opener.
        /// </summary>
        public void SetCurrentBookCategory(Billing.BookCategory CurrentBookCategory)
        {
            _currentBook = CurrentBookCategory;
        }

        /// <summary>
        /// Builds two button containers for the open-table screen. mainActions holds view switches.
        /// actions holds operations gated by user authorization bits, TableActionPermitted and the
        /// current opener. Both are serialised and sent through InteropFinished: the action grid
        /// with 2 columns and the main bar with 6.
        /// </summary>
        public void CreateOnTableButtons(int TableId, int ChairNr, int CustomerId)
        {
            try
            {
                var isCustomer = CustomerId != 0;
                // Permission is checked against the customer id for customers and against the
                // table id otherwise.
                var isPermitted = GlobalVars.Billing.TableActionPermitted(isCustomer ? CustomerId : TableId, isCustomer);
                var mainActions = new List<TouchButton>();
                var actions = new List<TouchButton>();

                // counter supplies each button's Position and keeps growing across both lists, so
                // positions in actions continue after the main buttons.
                var counter = 0;

                #region Hauptbuttons

                string _tag = "Liste";
                mainActions.Add(new TouchButton()
                {
                    ID = (int)GlobalVars.ScreenIDs.SelectedTable,
                    Description = _tag,
                    Tag = _tag,
                    Position = counter,
                    ImageFileName = "OT_" + _tag,
                    BackColor = GlobalVars.ControlSetting.ViewColor,
                    LeaveColor = GlobalVars.ControlSetting.ViewColor,
                    Columns = 0,
                    Rows = 1
                });
                counter++;

                _tag = "Zeit";
                mainActions.Add(new TouchButton()
                {
                    ID = (int)GlobalVars.ScreenIDs.Time,
                    Description = _tag,
                    Tag = _tag,
                    Position = counter,
                    ImageFileName = "OT_" + _tag,
                    BackColor = GlobalVars.ControlSetting.ViewColor,
                    LeaveColor = GlobalVars.ControlSetting.ViewColor,
                    Columns = 0,
                    Rows = 1
                });
                counter++;


                _tag = "Artikel";
                mainActions.Add(new TouchButton()
                {
                    ID = (int)GlobalVars.ScreenIDs.Articles,
                    Description = _tag,
                    Tag = _tag,
                    Position = counter,
                    ImageFileName = "OT_" + _tag,
                    BackColor = GlobalVars.ControlSetting.ViewColor,
                    LeaveColor = GlobalVars.ControlSetting.ViewColor,
                    Columns = 0,
                    Rows = 1
                });
                counter++;

                _tag = "User";
                mainActions.Add(new TouchButton()
                {
                    ID = (int)GlobalVars.ScreenIDs.User,
                    Description = _tag,
                    Tag = _tag,
                    Position = counter,
                    ImageFileName = "OT_" + _tag,
                    BackColor = GlobalVars.ControlSetting.ViewColor,
                    LeaveColor = GlobalVars.ControlSetting.ViewColor,
                    Columns = 0,
                    Rows = 1
                });
                counter++;

                // The chair button appears only for tables, and only when chairs are enabled in
                // the settings.
                if (GlobalVars.Setting.ShowChairs && !isCustomer)
                {
                    _tag = "Sessel";
                    mainActions.Add(new TouchButton()
                    {
                        ID = (int)GlobalVars.ScreenIDs.Chairs,
                        Description = _tag,
                        Tag = _tag,
                        Position = counter,
                        ImageFileName = "OT_" + _tag,
                        BackColor = GlobalVars.ControlSetting.ViewColor,
                        LeaveColor = GlobalVars.ControlSetting.ViewColor,
                        Columns = 0,
                        Rows = 1,
                    });
                    counter++;
                }

                // UserAuthorization is a bit mask. Each check ANDs it with one flag and tests for
                // a non-zero result.
                if ((GlobalVars.Setting.UserAuthorization & (long)UserAuthorizations.TablePrint) > 0)
                {
                    _tag = Resources.tPrint;
                    // Line breaks in the resource text are removed for the image file name, so the
                    // name stays on one line.
                    actions.Add(new TouchButton()
                    {
                        ID = (int)GlobalVars.ScreenIDs.Print,
                        Icon = Resources.icon_print,
                        Description = _tag,
                        Tag = _tag,
                        Group = 0,
                        Position = counter,
                        ImageFileName = "OT_" + _tag.Replace("\n", ""),
                        BackColor = GlobalVars.ControlSetting.TableActionColor,
                        LeaveColor = GlobalVars.ControlSetting.PrintColor,
                        Columns = 0,
                        Rows = 1
                    });
                    counter++;
                }

                // The non-short-circuit & evaluates isPermitted either way, with the same result
                // as &&. Rebook needs RebookOrders and permission, plus one of: no opener, the
                // current database user as opener, or TableSplittingcancel.
                if ((GlobalVars.Setting.UserAuthorization & (long)UserAuthorizations.RebookOrders) > 0 & isPermitted)
                {
                    if (_currentTableOpener == string.Empty || _currentTableOpener == GlobalVars.Setting.DatabaseUser || (GlobalVars.Setting.UserAuthorization & (long)UserAuthorizations.TableSplittingcancel) > 0)
                    {
                        _tag = "umbuchen";
                        actions.Add(new TouchButton()
                        {
                            ID = (int)GlobalVars.ScreenIDs.Rebook,
                            Description = _tag,
                            Group = 0,
                            Tag = LOCK_TABLE,
                            Position = counter,
                            ImageFileName = "OT_" + _tag,
                            BackColor = GlobalVars.ControlSetting.TableActionColor,
                            LeaveColor = GlobalVars.ControlSetting.TableActionColor,
                            Columns = 0,
                            Rows = 1
                        });
                    }
                }

                // Position advances whether or not the rebook button was added, so splitten gets
                // the same Position in both cases.
                counter++;

                if (isPermitted)
                {
                    // Split uses TableSplitting as its override flag, while rebook and cancel use
                    // TableSplittingcancel.
                    if (_currentTableOpener == string.Empty || _currentTableOpener == GlobalVars.Setting.DatabaseUser || (GlobalVars.Setting.UserAuthorization & (long)UserAuthorizations.TableSplitting) > 0)
                    {
                        _tag = "splitten";
                        actions.Add(new TouchButton()
                        {
                            ID = (int)GlobalVars.ScreenIDs.Split,
                            Description = _tag,
                            Group = 0,
                            Tag = LOCK_TABLE,
                            Position = counter,
                            ImageFileName = "OT_" + _tag,
                            BackColor = GlobalVars.ControlSetting.TableActionColor,
                            LeaveColor = GlobalVars.ControlSetting.TableActionColor,
                            Columns = 0,
                            Rows = 1
                        });
                    }
                }

                // As above, the next button's Position does not depend on whether splitten was
                // added.
                counter++;

                if (isPermitted)
                {
                    if (_currentTableOpener == string.Empty || _currentTableOpener == GlobalVars.Setting.DatabaseUser || (GlobalVars.Setting.UserAuthorization & (long)UserAuthorizations.TableSplittingcancel) > 0)
                    {
                        // Stornieren, Rabatt, the optional "Rabatt- Code" and the invitation
                        // button all need TableCancel on top of permission and the opener rule.
                        if ((GlobalVars.Setting.UserAuthorization & (long)UserAuthorizations.TableCancel) > 0)
                        {
                            _tag = "stornieren";
                            actions.Add(new TouchButton()
                            {
                                ID = (int)GlobalVars.ScreenIDs.ClearTable,
                                Description = _tag,
                                Tag = LOCK_TABLE,
                                Group = 0,
                                Icon = Resources.icon_cancel,
                                Position = counter,
                                ImageFileName = "OT_" + _tag,
                                BackColor = GlobalVars.ControlSetting.CancelColor,
                                LeaveColor = GlobalVars.ControlSetting.TableActionColor,
                                Columns = 0,
                                Rows = 1
                            });
                            counter++;

                            _tag = "Rabatt";
                            actions.Add(new TouchButton()
                            {
                                Group = 0,
                                ID = (int)GlobalVars.ScreenIDs.Rebate,
                                Description = _tag,
                                Tag = _tag,
                                Position = counter,
                                ImageFileName = "OT_" + _tag,
                                BackColor = GlobalVars.ControlSetting.TableActionColor,
                                LeaveColor = GlobalVars.ControlSetting.TableActionColor,
                                Columns = 0,
                                Rows = 1
                            });
                            counter++;

                            // The code-based rebate button is added only when RebateByCode is set.
                            if (GlobalVars.Setting.RebateByCode)
                            {
                                _tag = "Rabatt- Code";
                                actions.Add(new TouchButton()
                                {
                                    ID = (int)GlobalVars.ScreenIDs.RebateOnTable,
                                    Description = _tag,
                                    Tag = LOCK_TABLE,
                                    Position = counter,
                                    Group = 0,
                                    ImageFileName = "OT_" + _tag,
                                    BackColor = GlobalVars.ControlSetting.TableActionColor,
                                    LeaveColor = GlobalVars.ControlSetting.TableActionColor,
                                    Columns = 0,
                                    Rows = 1
                                });
                                counter++;
                            }

                            _tag = Resources.tInvitation;
                            actions.Add(new TouchButton()
                            {
                                ID = (int)GlobalVars.ScreenIDs.Eat,
                                Description = _tag,
                                Tag = LOCK_TABLE,
                                Group = 0,
                                Position = counter,
                                ImageFileName = "OT_" + _tag,
                                BackColor = GlobalVars.ControlSetting.TableActionColor,
                                LeaveColor = GlobalVars.ControlSetting.TableActionColor,
                                Columns = 0,
                                Rows = 1
                            });
                            counter++;
                        }
                    }
                }
                // Linking a customer is offered only for tables, and only when table-customer
                // sharing is allowed.
                if (GlobalVars.Setting.AllowTableCustomerSharing && isPermitted && isCustomer == false)
                {
                    _tag = "Kunde verknüpfen";
                    actions.Add(new TouchButton()
                    {
                        ID = (int)GlobalVars.ScreenIDs.AddCustomerToTable,
                        Description = _tag,
                        Tag = LOCK_TABLE,
                        Position = counter,
                        Group = 0,
                        ImageFileName = "OT_" + _tag,
                        BackColor = GlobalVars.ControlSetting.TableActionColor,
                        LeaveColor = GlobalVars.ControlSetting.TableActionColor,
                        Columns = 0,
                        Rows = 1
                    });
                    counter++;
                }

                if (isPermitted)
                {
                    // A Transfer booking skips the opener rule. "alles übernehmen" is added only
                    // in that case, just before "Auswahl buchen".
                    if (_currentBook == Billing.BookCategory.Transfer || _currentTableOpener == string.Empty || _currentTableOpener == GlobalVars.Setting.DatabaseUser || (GlobalVars.Setting.UserAuthorization & (long)UserAuthorizations.TableSplitting) > 0)
                    {
                        if (_currentBook == Billing.BookCategory.Transfer)
                        {
                            _tag = "alles übernehmen";

                            actions.Add(new TouchButton()
                            {
                                ID = (int)GlobalVars.ScreenIDs.BillAll,
                                Group = (int)GlobalVars.ContainerGroups.BillingButtons,
                                Description = _tag,
                                Tag = _tag,
                                Position = counter,
                                ImageFileName = "OT_" + _tag,
                                BackColor = GlobalVars.Setting.HTMLButtonImportantBackColor,
                                LeaveColor = GlobalVars.Setting.HTMLButtonBackColor,
                                Columns = (int)GlobalVars.TouchColumn.C6,
                                Rows = (int)GlobalVars.TouchRow.R1
                            });
                            counter++;
                        }

                        _tag = "Auswahl buchen";
                        actions.Add(new TouchButton()
                        {
                            ID = (int)GlobalVars.ScreenIDs.BillSelection,
                            Description = _tag,
                            Tag = _tag,
                            Icon = Resources.icon_coins,
                            Position = counter,
                            ImageFileName = "OT_" + _tag,
                            BackColor = GlobalVars.Setting.HTMLButtonImportantBackColor,
                            LeaveColor = GlobalVars.Setting.HTMLButtonBackColor,
                            Columns = (int)GlobalVars.TouchColumn.C6,
                            Rows = (int)GlobalVars.TouchRow.R1,
                            Group = (int)GlobalVars.ContainerGroups.BillingButtons
                        });

                        counter++;
                        counter++;
                    }
                }

                // Actions go into openTableActionButtons and the view buttons into
                // openTableButtons. Both call openTableButtonClicked with the button ID.
                var serializedButtons = JsonConvert.SerializeObject(new TouchButtonContainer()
                {
                    Id = "openTableActionButtons",
                    Rows = 0,
                    Columns = 2,
                    Triangle = 0,
                    Gap = 0,
                    OnClick = "openTableButtonClicked({id});",
                    BackColor = GlobalVars.Setting.HTMLBackColor,
                    Buttons = actions
                }, _jsonSerializerSettings);

                InteropFinished.Invoke(this, new InteropEventArgs($"renderTouchButtonContainer({serializedButtons});"));

                serializedButtons = JsonConvert.SerializeObject(new TouchButtonContainer()
                {
                    Id = "openTableButtons",
                    Rows = 0,
                    Columns = 6,
                    Triangle = 0,
                    Gap = 0,
                    OnClick = "openTableButtonClicked({id});",
                    BackColor = GlobalVars.Setting.HTMLBackColor,
                    Buttons = mainActions
                }, _jsonSerializerSettings);

                InteropFinished.Invoke(this, new InteropEventArgs($"renderTouchButtonContainer({serializedButtons});"));

                #endregion
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmOpenTables.CreateButtons");
            }
        }
        #endregion
    }
}
