/*
 * Gives the web touch front end a snapshot of its settings and runs the totals (sales statistics)
 * screen, plus journal export and a lookup of collected invoices. WebTouchSettings copies
 * configuration values from GlobalVars when it is built and creates the quick-amount button lists
 * used for payment. The totals flow begins with LoadTotals, which clamps the start date, opens the
 * screen through openTotals and renders the cached grouping buttons. GetTotals then queries
 * ProductStatistic with the active buttons and the current filter and pushes the table to
 * renderTotals. TotalsButtonClicked and FilterTotals change the shared tmpTotalButtons and
 * tmpFilter state and rerun GetTotals over the stored _start/_end, and PrintTotals prints the last
 * result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using privitix.classes.entity;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;

namespace privitix.classes.interop
{
    public partial class WebTouchInterop
    {
        private DateTime _dataLoadTime = DateTime.Now;
        /// <summary>
        /// Formats numbers with "." as the decimal mark and no group separator, so the text works
        /// as a JavaScript numeric literal under any culture; 1234.5 becomes "1234.5" rather than
        /// "1.234,5".
        /// </summary>
        private NumberFormatInfo javaScriptNumberFormat = new NumberFormatInfo {NumberDecimalSeparator = ".", NumberGroupSeparator = ""};
        // UC
        private cardsandkeys.ucCardsAndKeys ucCustomerCard = new cardsandkeys.ucCardsAndKeys();
        private string _identityNr = string.Empty;
        private string _prevFilter = "";
        private cardsandkeys.ucCardsAndKeys _ucLogin = new cardsandkeys.ucCardsAndKeys();
        private System.Timers.Timer _timLoginRead = new System.Timers.Timer();
        private bool _isFirstLogin = true;
        private DateTime _manualLoginTime = DateTime.MinValue;
        private string _currentidnr = string.Empty;
        private string _userName = string.Empty;
        private string _lastidnr = "";
        private string _endOfDayText = string.Empty;
        private TerminalPayment _lastSuccessFullTerminalPayment = new TerminalPayment();
        mapi _apiFunctions = new mapi();

        //Daten
        private Billing.BookCategory _currentBook = Billing.BookCategory.GetAll;

        private TableView _currentTableView = TableView.View;
        private string _currentTableOpener = string.Empty;
        private DateTime _lastTableRefresh = DateTime.MinValue;
        private DateTime _lastDisplay = DateTime.Now;
        private DateTime _lastFullTransfer = DateTime.MinValue;
        List<int> _positionsUsed = new List<int>();
        private int _containerColumns = 1;
        private int _containerRows = 1;
        private DateTime _dayCloseDate = DateTime.Today;
        /// <summary>
        /// Stays at DateTime.MaxValue until LoadTotals sets it to today minus MaxInvoiceDay;
        /// GetTotals raises any earlier start up to this value.
        /// </summary>
        private DateTime minTotalsDate = DateTime.MaxValue;
        /// <summary>
        /// DateTime.MaxValue works as an "unset" marker: GetTotals loads a start date when _start
        /// still holds it, even if no StartDate is passed.
        /// </summary>
        DateTime _start = DateTime.MaxValue;
        /// <summary>
        /// Updated only when GetTotals gets a non-empty EndDate; otherwise the previous end is
        /// reused, starting from DateTime.MaxValue.
        /// </summary>
        DateTime _end = DateTime.MaxValue;
        private List<string> _posPrinters = new List<string>();
        List<PointOfSale> _pointOfSales = new List<PointOfSale>();
        List<Area> _areas = new List<Area>();
        /// <summary>
        /// Camel-case contract resolver, so TouchButtonContainer properties reach JavaScript with
        /// lower-case first letters. The statistic table and the filter are serialized without
        /// these settings and keep their names exactly.
        /// </summary>
        Newtonsoft.Json.JsonSerializerSettings _jsonSerializerSettings = new Newtonsoft.Json.JsonSerializerSettings {ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()};

        /// <summary>
        /// Every property initializer reads GlobalVars when an instance is built, so each instance
        /// is a fixed snapshot of the configuration at that moment. Later changes to the settings
        /// need a new instance. DefaultScreen has no initializer and no setter, so it always keeps
        /// the default value of MainScreens.
        /// </summary>
        public class WebTouchSettings
        {
            public MainScreens DefaultScreen { get; }
            public int DecimalPlaces { get; } = GlobalVars.Setting.DecimalPlaces;
            public string Locale { get; } = "de-AT";
            public int DefaultColumns { get; } = GlobalVars.Setting.MenueColumns;
            public string DefaultPrinter { get; } = GlobalVars.Setting.PrinterName;
            public List<string> PrinterList { get; } = new List<string>();
            public bool CustomerCredit { get; } = GlobalVars.Setting.DBAmount;
            public bool ShowAddressInButton { get; } = GlobalVars.Setting.ShowAddressInButton;
            public bool ShowTelefonInButton { get; } = GlobalVars.Setting.ShowTelefonInButton;
            public bool Lock { get; } = GlobalVars.Setting.lock_cashier;
            public bool EasyUnlock { get; } = GlobalVars.Setting.EasyUnlock;
            public bool EasyUnlockPassword { get; } = GlobalVars.Setting.EasyUnlockPassword;
            /// <summary>
            /// The decimal cast stops integer division before rounding up; a configured gap of 12
            /// gives 12/5 = 2.4, which becomes 3, and 0 stays 0.
            /// </summary>
            public int ButtonGap { get; } = (int)Math.Ceiling((decimal)GlobalVars.Setting.ButtonGap / 5);
            public float MinButtonHeight { get; } = GlobalVars.MinButtonHeight;
            public float MinButtonWidth { get; } = GlobalVars.MinButtonWidth;
            public string ButtonBackColor { get; } = GlobalVars.Setting.HTMLButtonBackColor;
            public string TableButtonDesc { get; } = GlobalVars.Setting.TableButtonDesc;
            public string EanPrefix { get; } = GlobalVars.Setting.EANPrefix.ToString();
            public string EanSuffix { get; } = GlobalVars.Setting.EANSuffix;
            public string CustomerPrefix { get; } = GlobalVars.Setting.CustomerPrefix;
            public string CustomerSuffix { get; } = GlobalVars.Setting.CustomerSuffix;
            public bool CustomerViewAdminOnly { get; } = GlobalVars.Setting.CustomerViewAdminOnly;
            /// <summary>
            /// String.Split on an empty setting returns one empty string, so this list and the
            /// other split lists below are never empty, only [""].
            /// </summary>
            public List<string> TextBoxList { get; } = GlobalVars.Setting.TextBox.Split(',').ToList();
            public List<string> VoucherTypeList { get; } = GlobalVars.Setting.VoucherTypes.Split(';').ToList();
            public bool RebateExists { get; } = GlobalVars.Billing.RebateExists;
            public bool ResetRebateOnItemBook { get; } = GlobalVars.Setting.ResetRebateOnItemBook;
            public List<touchme.TouchButton> DefaultPaymentAmounts { get; set; } = new List<touchme.TouchButton>();
            public List<touchme.TouchButton> DefaultCashGivenAmounts { get; set; } = new List<touchme.TouchButton>();
            public int CashPaymentId { get; } = GlobalVars.Setting.CashPaymentCategory;
            public bool IsDarkMode { get; } = GlobalVars.Setting.IsDarkMode;
            public decimal FontSizeIncrease { get; } = (decimal)GlobalVars.Setting.WebTouchFontSizeIncrease;
            public decimal ButtonFontSizeIncrease { get; } = (decimal)GlobalVars.Setting.WebTouchButtonFontSizeIncrease;
            public string FontFamily { get; } = GlobalVars.Setting.WebTouchFontFamily;
            public int LayoutCalculatorCols { get; } = GlobalVars.Setting.CalculatorCols;
            public int LayoutCategoryCols { get; } = GlobalVars.Setting.CategoryCols;
            public int LayoutProductCols { get; } = GlobalVars.Setting.ProductCols;
            public string CalculatorPosition { get; } = GlobalVars.Setting.LayoutCalculatorPosition;
            public string CategoryPosition { get; } = GlobalVars.Setting.LayoutCategoryPosition;
            public bool IsKioskLayout { get; } = GlobalVars.Setting.LayoutID == 5;
            public bool KioskCustomerOnly { get; } = GlobalVars.Setting.KioskCustomerOnly;
            public bool RecordPax { get; } = GlobalVars.Setting.RecordPax;
            public bool FonCheck = GlobalVars.Setting.FONCheck;
            public string ConfirmCaption { get; } = GlobalVars.Setting.ConfirmCaption;
            public string PosIdentificationNr = GlobalVars.Setting.PosIdentificationNr;
            public bool ShowPosOnDayClose { get; } = GlobalVars.Setting.ShowPosOnDayClose;
            public bool ShowUserOnDayClose { get; } = GlobalVars.Setting.ShowUserOnDayClose;
            public bool ShowPaymentCategoryOnDayClose { get; } = GlobalVars.Setting.ShowPaymentCategoryOnDayClose;
            public bool TableBooking { get; } = GlobalVars.Setting.TableBooking;
            public int DefaultArea { get; } = GlobalVars.Setting.DefaultArea;
            public bool ShowFilterButtons { get; } = GlobalVars.Setting.ShowFilterButtons;
            public List<string> FilterButtons { get; } = GlobalVars.Setting.FilterButtons.Split(';').ToList();
            public List<string> CashBookEntries = GlobalVars.Setting.CashBookEntries.Split(';').ToList();
            public bool Scaling { get; } = GlobalVars.Setting.Scaling;
            public bool ShowCustomerTipScreen { get; } = GlobalVars.Setting.ShowCustomerTipScreen;
            public string CloudBedPaymentDesc { get; } = GlobalVars.Setting.CloudBedPaymentDesc;
            public bool TableOrder { get; } = GlobalVars.Setting.TableOrder;
            public bool AllowTableCustomerSharing { get; } = GlobalVars.Setting.AllowTableCustomerSharing;

            /// <summary>
            /// Property initializers have already run when this body starts. Printer enumeration is
            /// wrapped on its own, so a failure leaves PrinterList empty or partly filled while
            /// both amount lists are still built.
            /// </summary>
            public WebTouchSettings()
            {
                try
                {
                    // Installed printers are read through the System.Drawing print API, and each
                    // entry's ToString is stored as the printer name.
                    for (int i = 0; i < System.Drawing.Printing.PrinterSettings.InstalledPrinters.Count; i++)
                    {
                        PrinterList.Add(System.Drawing.Printing.PrinterSettings.InstalledPrinters[i].ToString());
                    }
                }
                catch (Exception ex)
                {
                    Log.LogError(ex, "WebTouchInterop.WebTouchSettings", true);
                    Log.LogError("PrintQueueService not running", "WebTouchInterop.WebTouchSettings", true);

                }
                GetDefaultPaymentAmounts();
                GetCashGivenAmounts();
            }

            /// <summary>
            /// Builds the combined payment list in three blocks: configured amounts, then notes,
            /// then coins. Position counts up across all three blocks, so the buttons keep one
            /// continuous order. Nothing is added when none of the three options is enabled.
            /// </summary>
            private void GetDefaultPaymentAmounts()
            {
                if (GlobalVars.Setting.DefaultPaymentAmountExists || GlobalVars.Setting.CashGivenNotes || GlobalVars.Setting.CashGivenCoins)
                { 
                    touchme.TouchButton tmp;
                    int i = 0;
                    if (GlobalVars.Setting.DefaultPaymentAmountExists)
                    {
                        foreach (decimal amount in GlobalVars.Setting.DefaultPaymentAmounts)
                        {
                            // Amounts are converted to whole hundredths for ID and Tag; 12.50
                            // gives ID 1250, Tag "1250" and a Description of "12.50" with the
                            // current culture's separators. Group 0 marks configured amounts.
                            tmp = new touchme.TouchButton {ID = Convert.ToInt32(amount * 100), Description = amount.ToString("#,##0.00"), Tag = Convert.ToInt32(amount * 100).ToString(), Position = i, BackColor = GlobalVars.Setting.HTMLButtonBackColor, LeaveColor = GlobalVars.Setting.HTMLButtonBackColor, Group = 0, Icon = Privitix.Languages.Resources.icon_tag};
                            i++;
                            DefaultPaymentAmounts.Add(tmp);
                        }
                    }

                    if (GlobalVars.Setting.CashGivenNotes)
                    {
                        foreach (int amount in new[] { 500, 1000, 2000, 5000, 10000, 20000 })
                        {
                            // Note values are given in hundredths; 500 gives ID 500, Tag "R-500"
                            // and Description "5". The "R-" prefix in Tag keeps these apart from
                            // the plain numeric tags of configured amounts.
                            tmp = new touchme.TouchButton { ID = amount, Description = ((decimal)amount / 100).ToString("#0"), Tag = "R-" + amount, Position = i, BackColor = "#335755", LeaveColor = "#335755", Group = 1, Icon = Privitix.Languages.Resources.icon_money};
                            DefaultPaymentAmounts.Add(tmp);
                            i++;
                        }
                    }
                    if (GlobalVars.Setting.CashGivenCoins)
                    {
                        // Pushes the first coin position up to the next multiple of five. With
                        // three configured amounts and six notes, i is 9, 9 % 5 = 4, so i grows by
                        // 1 to 10; if i is already a multiple of five, nothing changes.
                        if (i % 5 > 0) i += 5 - i % 5;
                        foreach (int amount in new[] { 10, 20, 50, 100, 200, 1, 2, 5 })
                        {
                            // Description divides by 100 with two decimals, so 5 shows as "0.05"
                            // and 200 as "2.00".
                            tmp = new touchme.TouchButton { ID = amount, Description = ((decimal)amount / 100).ToString("#0.00"), Tag = "R-" + amount, Position = i, Icon = Privitix.Languages.Resources.icon_coins};
                            // Values below 10 (1, 2 and 5) go into group 3 with their own color.
                            // The values from 10 to 200 go into group 2, so the two coin groups
                            // can be told apart by Group.
                            if (amount < 10)
                            {
                                tmp.BackColor = "#763C28";
                                tmp.LeaveColor = "#763C28";
                                tmp.Group = 3;
                            }
                            else
                            {
                                tmp.BackColor = "#D4AF37";
                                tmp.LeaveColor = "#D4AF37";
                                tmp.Group = 2;
                            }
                            DefaultPaymentAmounts.Add(tmp);
                            i++;
                        }
                    }
                } 

            }
            /// <summary>
            /// Builds the same note and coin buttons as GetDefaultPaymentAmounts but without
            /// configured amounts. Positions therefore start at 0 here, independent of the combined
            /// list.
            /// </summary>
            private void GetCashGivenAmounts()
            {
                if (GlobalVars.Setting.DefaultPaymentAmountExists || GlobalVars.Setting.CashGivenNotes || GlobalVars.Setting.CashGivenCoins)
                {
                    touchme.TouchButton tmp;
                    int i = 0;
                   

                    if (GlobalVars.Setting.CashGivenNotes)
                    {
                        foreach (int amount in new[] { 500, 1000, 2000, 5000, 10000, 20000 })
                        {
                            tmp = new touchme.TouchButton { ID = amount, Description = ((decimal)amount / 100).ToString("#0"), Tag = "R-" + amount, Position = i, BackColor = "#335755", LeaveColor = "#335755", Group = 1, Icon = Privitix.Languages.Resources.icon_money};
                            DefaultCashGivenAmounts.Add(tmp);
                            i++;
                        }
                    }
                    if (GlobalVars.Setting.CashGivenCoins)
                    {
                        // After the six notes i is 6, 6 % 5 = 1, so i grows by 4 and the coins
                        // start at position 10, the same as in the combined list when it has no
                        // configured amounts.
                        if (i % 5 > 0) i += 5 - i % 5;
                        foreach (int amount in new[] { 10, 20, 50, 100, 200, 1, 2, 5 })
                        {
                            tmp = new touchme.TouchButton { ID = amount, Description = ((decimal)amount / 100).ToString("#0.00"), Tag = "R-" + amount, Position = i, Icon = Privitix.Languages.Resources.icon_coins};
                            if (amount < 10)
                            {
                                tmp.BackColor = "#763C28";
                                tmp.LeaveColor = "#763C28";
                                tmp.Group = 3;
                            }
                            else
                            {
                                tmp.BackColor = "#D4AF37";
                                tmp.LeaveColor = "#D4AF37";
                                tmp.Group = 2;
                            }
                            DefaultCashGivenAmounts.Add(tmp);
                            i++;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Accepts dates with or without seconds, for example "…T14:30:15" or "…T14:30". A start
        /// that does not parse falls back to the fixed early default below, and an end that does
        /// not parse falls back to the current time.
        /// </summary>
        public void ExportJournal(string StartDate, string EndDate)
        {
            try
            {
                string format = "yyyy-MM-ddTHH:mm:ss";
                string format2 = "yyyy-MM-ddTHH:mm";
                string[] sFormats = new[] { format, format2 };
                DateTime startdt = new DateTime(2000, 1, 1);
                DateTime enddt = DateTime.Now;
                DateTime parsed;

                // InvariantCulture and exact formats make parsing independent of the machine's
                // culture; the "T" in the format is matched as a literal character.
                if (DateTime.TryParseExact(StartDate, sFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed)) startdt = parsed;
                if (DateTime.TryParseExact(EndDate, sFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed)) enddt = parsed;
                // Reads the open day-close text and hands it to Journal together with the resolved
                // range.
                string cDayCloseText = GlobalVars.WebTransfer.OpenDayClose;
                GlobalVars.WebTransfer.Journal(startdt, enddt, cDayCloseText);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.ExportJournal", true);
            }
        }

        /// <summary>
        /// Resets the result and the filter, but builds the grouping buttons only once. Toggled
        /// groupings therefore survive a reopen of the totals screen, while any filter is cleared.
        /// It must run before GetTotals, TotalsButtonClicked or PrintTotals, because those read
        /// tmpTotalButtons and minTotalsDate, which are set here.
        /// </summary>
        private void LoadTotals()
        {
            try
            {
                tmpStatResult = null;
                tmpFilter = null;

                // Sets the earliest date the totals may show; with MaxInvoiceDay 30 this is
                // midnight 30 days before today, and older statistic data is cut off.
                minTotalsDate = DateTime.Today.AddDays(-GlobalVars.Setting.MaxInvoiceDay);
                DateTime statStart = Convert.ToDateTime( GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.StatMinStartDate, DataBase.DatabaseType.LocaleDatabase));

                // A first statistic date older than the allowed window is raised to minTotalsDate
                // before it is sent as the screen's start.
                if (statStart < minTotalsDate) statStart = minTotalsDate;

                // Both dates are sent in the same ISO-like form that GetTotals and ExportJournal
                // parse back.
                RunJavaScriptOnWebView(this, new InteropEventArgs(string.Format("openTotals('{0}','{1}');", statStart.ToString("yyyy-MM-ddTHH:mm:ss"), DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"))));

                // tmpTotalButtons is cached on the instance, so the button list, including each
                // button's IsActive state, is built only on the first call.
                if (tmpTotalButtons == null)
                {
                    List<touchme.TouchButton> buttons = new List<touchme.TouchButton>();

                    var tmpBtn = new touchme.TouchButton();
                    tmpBtn.BackColor = GlobalVars.ControlSetting.CancelColor;
                    tmpBtn.LeaveColor = GlobalVars.ControlSetting.CancelColor;
                    // Each button's Key is a SQL expression and is handed to ProductStatistic
                    // together with its IsActive flag. Only button 1 ("Kategorie") starts active,
                    // and it is also the only one that starts with SaleColor.
                    tmpBtn.ID = 9;
                    tmpBtn.Description = "Materialgruppe";
                    tmpBtn.Key = "tBuffetCategory.AggregationDesc";
                    tmpBtn.IsActive = false;
                    buttons.Add(tmpBtn);


                    tmpBtn = new touchme.TouchButton();
                    tmpBtn.BackColor = GlobalVars.ControlSetting.SaleColor;
                    tmpBtn.LeaveColor = GlobalVars.ControlSetting.SaleColor;
                    tmpBtn.ID = 1;
                    tmpBtn.Description = "Kategorie";
                    tmpBtn.Key = "tBuffetCategory.BuffetCategoryDesc";
                    tmpBtn.IsActive = true;
                    buttons.Add(tmpBtn);

                    tmpBtn = new touchme.TouchButton();
                    tmpBtn.BackColor = GlobalVars.ControlSetting.CancelColor;
                    tmpBtn.LeaveColor = GlobalVars.ControlSetting.CancelColor;
                    tmpBtn.ID = 2;
                    tmpBtn.Description = "Artikel";
                    // Item text has any entered free text appended after a space; ISNULL keeps the
                    // bare item name when no text was entered.
                    tmpBtn.Key = "tBuffetMenue.MenueDesc + ISNULL(' '+tBuffetMenueSold.TextEntered,'')";
                    tmpBtn.IsActive = false;
                    buttons.Add(tmpBtn);

                    tmpBtn = new touchme.TouchButton();
                    tmpBtn.BackColor = GlobalVars.ControlSetting.CancelColor;
                    tmpBtn.LeaveColor = GlobalVars.ControlSetting.CancelColor;
                    tmpBtn.ID = 3;
                    tmpBtn.Description = "Bediener";
                    tmpBtn.Key = "tInvoiceContact.cUser";
                    tmpBtn.IsActive = false;
                    buttons.Add(tmpBtn);

                    tmpBtn = new touchme.TouchButton();
                    tmpBtn.BackColor = GlobalVars.ControlSetting.CancelColor;
                    tmpBtn.LeaveColor = GlobalVars.ControlSetting.CancelColor;
                    tmpBtn.ID = 4;
                    tmpBtn.Description = "Raum";
                    tmpBtn.Key = "tAreas.AreaDesc";
                    tmpBtn.IsActive = false;
                    buttons.Add(tmpBtn);

                    tmpBtn = new touchme.TouchButton();
                    tmpBtn.BackColor = GlobalVars.ControlSetting.CancelColor;
                    tmpBtn.LeaveColor = GlobalVars.ControlSetting.CancelColor;
                    tmpBtn.ID = 5;
                    tmpBtn.Description = "Kunde-Tisch";
                    // Falls back from contact code to table name to raw table ID, so each row gets
                    // a label when at least one of them is present.
                    tmpBtn.Key = "ISNULL(tContactEmployeeGroup.ContactCode,ISNULL(tTables.TableDesc,tInvoiceContact.ID_Table))";
                    tmpBtn.IsActive = false;
                    buttons.Add(tmpBtn);

                    tmpBtn = new touchme.TouchButton();
                    tmpBtn.BackColor = GlobalVars.ControlSetting.CancelColor;
                    tmpBtn.LeaveColor = GlobalVars.ControlSetting.CancelColor;
                    tmpBtn.ID = 6;
                    tmpBtn.Description = "Tag";
                    tmpBtn.Key = "FORMAT(tInvoiceContact.InvoiceDate,'dd.MM.yyyy')";
                    tmpBtn.IsActive = false;
                    buttons.Add(tmpBtn);

                    tmpBtn = new touchme.TouchButton();
                    tmpBtn.BackColor = GlobalVars.ControlSetting.CancelColor;
                    tmpBtn.LeaveColor = GlobalVars.ControlSetting.CancelColor;
                    tmpBtn.ID = 7;
                    tmpBtn.Description = "Stunde";
                    tmpBtn.Key = "DATEPART(hour, tInvoiceContact.InvoiceDate)";
                    tmpBtn.IsActive = false;
                    buttons.Add(tmpBtn);

                    tmpBtn = new touchme.TouchButton();
                    tmpBtn.BackColor = GlobalVars.ControlSetting.CancelColor;
                    tmpBtn.LeaveColor = GlobalVars.ControlSetting.CancelColor;
                    tmpBtn.ID = 8;
                    tmpBtn.Description = "Intern";
                    // Yields the numeric sold category; GetTotals turns the resulting "Intern"
                    // column into enum names.
                    tmpBtn.Key = "tBuffetMenueSold.ID_SoldCategory";
                    tmpBtn.IsActive = false;
                    buttons.Add(tmpBtn);

                    tmpBtn = new touchme.TouchButton();
                    tmpBtn.BackColor = GlobalVars.ControlSetting.CancelColor;
                    tmpBtn.LeaveColor = GlobalVars.ControlSetting.CancelColor;
                    // ID 101 stands outside the 1–9 range, and TotalsButtonClicked never lets it
                    // be active together with buttons 1, 2, 8 or 9.
                    tmpBtn.ID = 101;
                    tmpBtn.Description = "Zahlungsart";
                    tmpBtn.Key = "tContactPaymentCategory.PaymentCategoryDesc";
                    tmpBtn.IsActive = false;
                    buttons.Add(tmpBtn);

                    tmpTotalButtons = new touchme.TouchButtonContainer
                    {
                        Id = "totalFieldButtons",
                        Rows = 0,
                        Columns = 12,
                        Triangle = GlobalVars.Setting.ButtonTriangle,
                        Gap = GlobalVars.Setting.ButtonGap,
                        OnClick = "totalFieldButtonClicked({id});",
                        BackColor = GlobalVars.Setting.HTMLBackColor,
                        Buttons = buttons
                    };
                }
                // Rendered on every call, including when the cache was reused, so the screen
                // always shows the current active states.
                string jsButtons = Newtonsoft.Json.JsonConvert.SerializeObject(tmpTotalButtons, _jsonSerializerSettings);
                RunJavaScriptOnWebView(this, new InteropEventArgs(string.Format("renderTouchButtonContainer({0});", jsButtons)));
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.LoadTotals", true);
            }
        }

        /// <summary>
        /// A null or empty StartDate or EndDate keeps the range from the previous call. That is how
        /// FilterTotals and TotalsButtonClicked recompute over the same period. OrderBy goes
        /// straight to ProductStatistic.
        /// </summary>
        public void GetTotals(string StartDate, string EndDate, string OrderBy)
        {
            try
            {
                string format = "yyyy-MM-ddTHH:mm:ss";
                string format2 = "yyyy-MM-ddTHH:mm";
                string[] sFormats = new[] { format, format2 };

                
                // Runs when a start is passed or no start has been set yet. Because TryParseExact
                // writes default(DateTime) into _start on failure, the fallback below must always
                // assign a real value.
                if (!string.IsNullOrEmpty(StartDate) || _start == DateTime.MaxValue)
                {
                    if (!DateTime.TryParseExact(StartDate, sFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out _start))
                    {
                        // An unparseable or missing start falls back to the earliest date in the
                        // statistic data, read from the local database.
                        _start = Convert.ToDateTime(GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.StatMinStartDate, DataBase.DatabaseType.LocaleDatabase));
                    }
                }
                if (!string.IsNullOrEmpty(EndDate))
                {
                    if (!DateTime.TryParseExact(EndDate, sFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out _end))
                    {
                        _end = DateTime.Now;
                    }
                }

                // Keeps the query inside the window set by LoadTotals, even when the front end
                // asks for an earlier start.
                if (_start < minTotalsDate) _start = minTotalsDate;

                // Grouping and filtering both come from shared state: the buttons' active flags
                // and tmpFilter. tmpTotalButtons must already exist, or the call throws and the
                // exception is logged.
                tmpStatResult = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.ProductStatistic(_start, _end, 0, tmpTotalButtons.Buttons, tmpFilter, OrderBy), DataBase.DatabaseType.LocaleDatabase);
                // Replaces the numeric "Intern" values with Billing.SoldCategory names while
                // keeping the column in the same position. The numeric column is renamed, and a
                // string column takes its old name. SetOrdinal moves the new column to the old
                // column's index, pushing the numeric one one place right. The rows are filled,
                // and then the numeric column is dropped.
                if (tmpStatResult.Columns.Contains("Intern"))
                {
                    tmpStatResult.Columns["Intern"].ColumnName = "ID_Intern";
                    DataColumn dc = new DataColumn("Intern", Type.GetType("System.String"));
                    tmpStatResult.Columns.Add(dc);
                    tmpStatResult.Columns["Intern"].SetOrdinal(tmpStatResult.Columns["ID_Intern"].Ordinal);
                    foreach (DataRow row in tmpStatResult.Rows)
                    {
                        // An integer that is not defined in SoldCategory turns into its number as
                        // text, because that is what enum ToString returns for such values.
                        row["Intern"] = ((Billing.SoldCategory)Convert.ToInt32(row["ID_Intern"])).ToString();
                    }
                    tmpStatResult.Columns.Remove("ID_Intern");
                }
                string jsStat = string.Empty;
                jsStat = Newtonsoft.Json.JsonConvert.SerializeObject(tmpStatResult);
                // The literal text "null" is passed when there is no filter, so renderTotals
                // always gets two valid JavaScript arguments.
                string jsFilter = "null";
                if (tmpFilter != null && tmpFilter.Count>0)
                {
                    jsFilter = Newtonsoft.Json.JsonConvert.SerializeObject(tmpFilter);
                }
                RunJavaScriptOnWebView(this, new InteropEventArgs(string.Format("renderTotals({0},{1});", jsStat, jsFilter)));

            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.GetTotals", true);
            }
        }

        /// <summary>
        /// The JSON must be a flat object of string keys to string values. The filter replaces the
        /// previous one completely and then recomputes over the stored range and sort. If the JSON
        /// does not deserialize, the old filter stays in place and the error is logged.
        /// </summary>
        public void FilterTotals(string FilterJson)
        {
            try
            {
                tmpFilter = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(FilterJson);
                GetTotals(null, null, null);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.FilterTotals", true);
            }
        }

        /// <summary>
        /// An ID not in the button list returns without re-rendering or recomputing. Every other
        /// click toggles that button, applies the exclusion rules, re-renders the buttons and
        /// reloads the totals.
        /// </summary>
        public void TotalsButtonClicked(int Id)
        {
            try
            {
                var btn = tmpTotalButtons.Buttons.FirstOrDefault(q => q.ID == Id);
                if (btn == null) return;

                btn.IsActive = !btn.IsActive;
                if (btn.IsActive)
                {
                    btn.BackColor = GlobalVars.ControlSetting.SaleColor;
                    btn.LeaveColor = GlobalVars.ControlSetting.SaleColor;
                }
                else
                {
                     btn.BackColor = GlobalVars.ControlSetting.CancelColor;
                    btn.LeaveColor = GlobalVars.ControlSetting.CancelColor;
                }
                // Activating the payment-category grouping (101) turns off buttons 1, 2, 8 and 9,
                // so payment category is never combined with category, item, sold category or
                // material group.
                if (Id == 101 && btn.IsActive)
                {
                    List<int> _nopayButtons = new List<int> { 1, 2, 8, 9 };

                    foreach (var v in tmpTotalButtons.Buttons.Where(q => _nopayButtons.Contains(q.ID)))
                    {
                            v.BackColor = GlobalVars.ControlSetting.CancelColor;
                            v.LeaveColor = GlobalVars.ControlSetting.CancelColor;
                        v.IsActive = false;
                    }
                }
                // The reverse of the rule above: activating any of 1, 2, 8 or 9 switches off 101.
                // Turning one of them off leaves 101 unchanged.
                if (Id == 1 || Id == 2 || Id == 8 || Id == 9)
                {
                    if (btn.IsActive)
                    {
                        List<int> _payButtons = new List<int> { 101 };

                        foreach (var v in tmpTotalButtons.Buttons.Where(q => _payButtons.Contains(q.ID)))
                        {
                            v.BackColor = GlobalVars.ControlSetting.CancelColor;
                            v.LeaveColor = GlobalVars.ControlSetting.CancelColor;
                            v.IsActive = false;
                        }
                    }
                }
                // Buttons are re-rendered before the totals are reloaded, so the screen shows the
                // new selection even when the query fails.
                string jsButtons = Newtonsoft.Json.JsonConvert.SerializeObject(tmpTotalButtons, _jsonSerializerSettings);
                RunJavaScriptOnWebView(this, new InteropEventArgs(string.Format("renderTouchButtonContainer({0});", jsButtons)));
                // Passing nulls reuses the stored _start, _end and the current filter, but not the
                // previous OrderBy.
                GetTotals(null, null, null);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.TotalsButtonClicked", true);
            }
        }

        /// <summary>
        /// Prints the table from the last GetTotals call together with the stored range. It
        /// therefore shows what was last loaded, not a new query.
        /// </summary>
        public void PrintTotals()
        {
            try
            {
                Log.LogInfo("PrintTotals", "WebTouchInterop");
                Printing print = new Printing();
                print.DetailData = tmpStatResult;
                print.AddStringToKnow("StatStart", _start.ToString("dd.MM.yyyy HH:mm"));
                print.AddStringToKnow("StatEnd", _end.ToString("dd.MM.yyyy HH:mm"));
                print.PrintSale(GlobalVars.Setting.PrinterName);
                 
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.PrintTotals", true);
            }
        }

        /// <summary>
        /// Collects the invoice IDs of every collected row in the range, plus the IDs listed in its
        /// RequestNote, without duplicates and in first-seen order. A row with ID_Invoice 12 and
        /// RequestNote "15,abc,12" adds 12 and then 15. When an error occurs, the IDs gathered so
        /// far are returned.
        /// </summary>
        private List<long> InvoicesCollected(DateTime StartDate, DateTime EndDate)
        {
            List<long> tmpIdInvoice = new List<long>();
            try
            {
                foreach (DataRow row in GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.InvoicesInCollected(StartDate, EndDate), DataBase.DatabaseType.LocaleDatabase).Rows)
                {
                    long id = Convert.ToInt64(row["ID_Invoice"]);
                    if (tmpIdInvoice.IndexOf(id) < 0) tmpIdInvoice.Add(id);
                    foreach (string tmpStr in row["RequestNote"].ToString().Split(','))
                    {
                        // long.TryParse sets id to 0 on failure, and together with the id > 0
                        // check this skips empty, non-numeric, zero and negative entries.
                        id = -1;
                        long.TryParse(tmpStr, out id);
                        if (id > 0 && tmpIdInvoice.IndexOf(id) < 0) tmpIdInvoice.Add(id);
                    }
                }
                return tmpIdInvoice;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.InvoicesCollected", true);
                return tmpIdInvoice;
            }
        }

        /// <summary>
        /// Returns the input with a fixed prefix; "ping" gives "Echo:ping", and null gives just
        /// "Echo:".
        /// </summary>
        public string Echo(string echo)
        {
            return "Echo:" + echo;
        }
    }
}
