/*
 * Connects the web touch front end to the cashless payment controllers, the Cloudbed reservation
 * service and the table and area screens. Each method reads settings or database rows, updates the
 * shared GlobalVars.Billing state and sends results back as JavaScript calls, through
 * RunJavaScriptOnWebView or InteropFinished, usually with a JSON payload. The day close runs one
 * or two payment controllers and stores each report in _endOfDayText, so the print handler can
 * draw it. It then prints the report and writes it to a log file. Cloudbed methods create a
 * CloudbedApi on first use and reload reservations once NextRefresh has passed, then either post
 * the cart to a reservation or pull a reservation's transactions into the cart. AreaClicked fills
 * _currentAreaOnTableCustomerInfos, which TableChairClicked later searches, and most methods log
 * exceptions instead of passing them on.
 */
using cardsandkeys;
using privitix.classes.entity;
using Privitix.Languages;
using vallania.classes.cloudbed;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace privitix.classes.interop
{
    public partial class WebTouchInterop
    {
        /// <summary>
        /// Runs the terminal day close for the first payment controller and then for the second
        /// one. IsAutoDayClose only matters together with the kiosk layout: if both are set, the
        /// first controller's report is logged but not printed.
        /// </summary>
        private void PaymentControllDayClose(bool IsAutoDayClose)
        {
            try
            {


                // One PrintDocument serves every report in this run. The PrintPage handler reads
                // _endOfDayText when printing, so the field must hold the current report before
                // each Print() call.
                var DayCloseDocument = new PrintDocument();
                DayCloseDocument.PrintPage += new PrintPageEventHandler(prntDayClose_PrintPage);
                // Der Ordner der Berichte (PaymentDayClose_*.log) wird angelegt, wie der der Münz- und Scheinbelege.
                Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\WBV\KASSA\logs\");

                // An empty PaymentCardType skips the whole first-controller block, including its
                // message screen.
                if (GlobalVars.Setting.PaymentCardType.Length > 0)
                {
                    _endOfDayText = string.Empty;
                    ShowMessageScreen();
                    SetMessageLabelText("Tagesabschluss gestartet...");

                    // With no terminal list configured, the controller is day-closed once with its
                    // current terminal address.
                    if (string.IsNullOrEmpty(GlobalVars.Setting.PaymentTerminalDayCloseList))
                    {
                        ucCashlessPayment.DayClose();
                        _endOfDayText = ucCashlessPayment.EndOfDayText;

                        // An empty report text means no print, no log file and no update of
                        // LastPaymentControllDayClose.
                        if (!string.IsNullOrEmpty(_endOfDayText))
                        {
                            // Skips printing only when the kiosk layout is active and the close
                            // was triggered automatically. The log file below is still written.
                            if (!(GlobalVars.Setting.IsKioskLayout && IsAutoDayClose))
                            {
                                DayCloseDocument.DocumentName = "EndOfDay_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");
                                DayCloseDocument.PrinterSettings.PrinterName = GlobalVars.Setting.PrinterName;
                                // IsValid is false when PrinterName does not name an installed
                                // printer; then printing is silently skipped.
                                if (DayCloseDocument.PrinterSettings.IsValid)
                                {
                                    DayCloseDocument.Print();
                                }
                            }

                            // The file name carries the local time to the second, for example
                            // PaymentDayClose_20240131_235900.log, in the folder created above.
                            File.WriteAllText(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\WBV\KASSA\logs\PaymentDayClose_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".log", _endOfDayText);
                            // Records when a day close last produced a report, as text in
                            // dd.MM.yyyy HH:mm format.
                            GlobalVars.Setting.UpdateSettingInDatabase("LastPaymentControllDayClose", DateTime.Now.ToString("dd.MM.yyyy HH:mm"));
                        }
                    }
                    else
                    {
                        // Commas and semicolons both separate terminals. "A,B;C" gives three
                        // entries, and their logs are tagged T1, T2 and T3. A trailing separator
                        // gives an empty entry, which is still day-closed with an empty
                        // TerminalIP.
                        var terminals = GlobalVars.Setting.PaymentTerminalDayCloseList.Replace(",", ";").Split(';');
                        var terminalNr = 0;
                        foreach (var term in terminals)
                        {
                            terminalNr++;
                            // The controller is closed before TerminalIP is changed and Running is
                            // set again, so each DayClose talks to the terminal of this loop pass.
                            ucCashlessPayment.Close(false);
                            ucCashlessPayment.TerminalIP = term;
                            ucCashlessPayment.Running = true;
                            ucCashlessPayment.DayClose();
                            // Each terminal's report overwrites _endOfDayText. It is printed and
                            // logged inside the loop, before the next terminal replaces it.
                            _endOfDayText = ucCashlessPayment.EndOfDayText;

                            if (!string.IsNullOrEmpty(_endOfDayText))
                            {
                                if (!(GlobalVars.Setting.IsKioskLayout && IsAutoDayClose))
                                {
                                    DayCloseDocument.DocumentName = "EndOfDay_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");
                                    DayCloseDocument.PrinterSettings.PrinterName = GlobalVars.Setting.PrinterName;
                                    if (DayCloseDocument.PrinterSettings.IsValid)
                                    {
                                        DayCloseDocument.Print();
                                    }
                                }

                                // terminalNr starts at 1 and counts every entry, including ones
                                // that returned no report, so the T numbers match positions in the
                                // configured list.
                                File.WriteAllText(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\WBV\KASSA\logs\PaymentDayClose_T" + terminalNr.ToString("0") + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".log", _endOfDayText);
                                GlobalVars.Setting.UpdateSettingInDatabase("LastPaymentControllDayClose", DateTime.Now.ToString("dd.MM.yyyy HH:mm"));
                            }

                        }
                    }

                    // Hidden only after every terminal is processed. If an exception is thrown,
                    // the catch block hides the screen instead.
                    HideMessageScreen();
                }

                // The second controller is used only if a second card type is configured and its
                // control exists. It gets a single DayClose, with no terminal list.
                if (GlobalVars.Setting.PaymentCardType2.Length > 0 && ucCashlessPayment2 != null)
                {
                    _endOfDayText = string.Empty;
                    SetMessageLabelText("Tagesabschluss gestartet...");
                    ShowMessageScreen();

                    ucCashlessPayment2.DayClose();
                    _endOfDayText = ucCashlessPayment2.EndOfDayText;

                    if (!string.IsNullOrEmpty(_endOfDayText))
                    {
                        DayCloseDocument.DocumentName = "EndOfDay_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");
                        DayCloseDocument.PrinterSettings.PrinterName = GlobalVars.Setting.PrinterName;
                        if (DayCloseDocument.PrinterSettings.IsValid)
                        {
                            DayCloseDocument.Print();
                        }

                        File.WriteAllText(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\WBV\KASSA\logs\PaymentDayClose_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".log", _endOfDayText);
                        GlobalVars.Setting.UpdateSettingInDatabase("LastPaymentControllDayClose", DateTime.Now.ToString("dd.MM.yyyy HH:mm"));
                    }

                    HideMessageScreen();
                }
            }
            catch (Exception ex)
            {
                // Keeps the message screen from staying open when any step above throws.
                HideMessageScreen();
                Log.LogError(ex, "WebTouchInterop.PaymentControllDayClose", true);
            }
        }

        /// <summary>
        /// Draws the day-close slip on one page. It shows the header, the first print line, the
        /// restaurant description, the date from _dayCloseDate and finally the whole _endOfDayText
        /// block.
        /// </summary>
        private void prntDayClose_PrintPage(object sender, PrintPageEventArgs e)
        {
            try
            {

                // All three fonts are monospaced Courier New, so column-aligned terminal report
                // text keeps its layout. Only the header size differs from PrintFontSize.
                Font DocHeaderFnt = new Font("Courier New", GlobalVars.Setting.HeaderFontSize, FontStyle.Bold);
                Font DocTextFnt = new Font("Courier New", GlobalVars.Setting.PrintFontSize);
                Font DocBoldTextFnt = new Font("Courier New", GlobalVars.Setting.PrintFontSize, FontStyle.Bold);


                int DocLeft = GlobalVars.Setting.PrintLeft;
                int DocTop = GlobalVars.Setting.PrintTop;
                int DocSpace = GlobalVars.Setting.LineSpace;

                string txt;

                txt = GlobalVars.Setting.InvPrintOutHeader;
                e.Graphics.DrawString(txt, DocHeaderFnt, Brushes.Black, DocLeft, DocTop);
                // Each line moves DocTop down by the font height plus LineSpace. For example, a
                // header height of 20 and a LineSpace of 4, starting at PrintTop 10, put the next
                // line at 30.
                DocTop += (int)DocHeaderFnt.GetHeight() + DocSpace;

                txt = GlobalVars.Setting.InvPrintOutLine1;
                e.Graphics.DrawString(txt, DocTextFnt, Brushes.Black, DocLeft, DocTop);
                DocTop += (int)DocTextFnt.GetHeight() + DocSpace;

                txt = GlobalVars.Setting.RestaurantDesc;
                e.Graphics.DrawString(txt, DocBoldTextFnt, Brushes.Black, DocLeft, DocTop);
                // The line advance uses the regular font's height even though the line is drawn in
                // bold; both fonts have the same size.
                DocTop += (int)DocTextFnt.GetHeight() + DocSpace;

                txt = "Tag: " + _dayCloseDate.ToShortDateString();
                e.Graphics.DrawString(txt, DocBoldTextFnt, Brushes.Black, DocLeft, DocTop);
                DocTop += (int)DocTextFnt.GetHeight() + DocSpace;

                txt = _endOfDayText;
                // The report is drawn as one multi-line string at the final DocTop. Nothing sets
                // HasMorePages, so text past the page end is cut off.
                e.Graphics.DrawString(txt, DocBoldTextFnt, Brushes.Black, DocLeft, DocTop);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmTouchMe.prntDayClose_PrintPage", true);
            }

        }

        /// <summary>
        /// Asks each existing controller that reports RepeatSupported to reprint its last terminal
        /// receipt. An exception from the first controller skips the second.
        /// </summary>
        private void RepeatTerminalReceipt()
        {
            try
            {
                if (ucCashlessPayment != null && ucCashlessPayment.RepeatSupported)
                {
                    ucCashlessPayment.RepeatReceipt();
                }

                if (ucCashlessPayment2 != null && ucCashlessPayment2.RepeatSupported)
                {
                    ucCashlessPayment2.RepeatReceipt();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.RepeatTerminalReceipt", true);
            }
        }
        /// <summary>
        /// Closes with true and then disposes each configured controller. The second controller is
        /// skipped if the first one throws, because both share one try block.
        /// </summary>
        private void ClosePaymentControll()
        {
            try
            {
                if (GlobalVars.Setting.PaymentCardType.Length > 0 && ucCashlessPayment != null)
                {
                    ucCashlessPayment.Close(true);
                    ucCashlessPayment.Dispose();
                }

                if (GlobalVars.Setting.PaymentCardType2.Length > 0 && ucCashlessPayment2 != null)
                {
                    ucCashlessPayment2.Close(true);
                    ucCashlessPayment2.Dispose();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmTouchMe.ClosePaymentControll", true);
            }
        }

        /// <summary>
        /// Forwards the terminal's display text to the card-reader message area.
        /// </summary>
        private void UcCashlessPayment_Display(object sender, DisplayEventArgs e)
        {
            try
            {
                SetMessageCardReaderDisplayText(e.Text);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.UcCashlessPayment_Display", true);
            }
        }

        /// <summary>
        /// Passes the numeric or enum state straight into an addMessageText call. Any exception
        /// here is swallowed without logging.
        /// </summary>
        private void UcCashlessPayment_StateChange(object sender, cardsandkeys.StateChangeEventArgs e)
        {
            try
            {
                RunJavaScriptOnWebView.Invoke(this, new privitix.classes.interop.InteropEventArgs("addMessageText(" + e.State + ");"));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reports every transaction state to the page. For the responsive payment provider, it
        /// also shows or hides the QR code and the cancel button.
        /// </summary>
        private void UcCashlessPayment_TransactionStateChanged(object sender, TransactionStateChangeEventArgs e)
        {
            try
            {
                RunJavaScriptOnWebView.Invoke(this, new privitix.classes.interop.InteropEventArgs(string.Format("addMessageText({0});", e.TransactionState)));

                // Only the SYNOVIAResponsivePaymentProvider type gets the QR code handling. Other
                // controllers stop after the addMessageText call.
                if (sender is ucCardsAndKeys && ((ucCardsAndKeys)sender).type == CardType.SYNOVIAResponsivePaymentProvider)
                {
                    if (e.TransactionState == TransactionState.TransactionStarted)
                    {
                        if (e.TransactionDetails != null)
                        {
                            // TransactionDetails is cast to ECreditPaymentResponse. If it is of
                            // another type, the cast throws and the catch block logs the error.
                            GlobalVars.ShowPaymentProviderAsync("ECredit", ((ECreditPaymentResponse)e.TransactionDetails).QrCodeBase64);
                            RunJavaScriptOnWebView.Invoke(this, new privitix.classes.interop.InteropEventArgs("showCancelRunningPaymentButton();"));
                        }
                    }
                    else if (e.TransactionState == TransactionState.StartTransactionCanceledByUser)
                    {
                        // When the user cancels a started transaction, the info screen returns and
                        // the cancel button is removed again.
                        GlobalVars.DisplayInfoScreenAsync();
                        RunJavaScriptOnWebView.Invoke(this, new privitix.classes.interop.InteropEventArgs("hideCancelRunningPaymentButton();"));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.UcCashlessPayment_TransactionStateChanged", true);
            }
        }


        /// <summary>
        /// Books the whole current cart onto a Cloudbed reservation and then closes the local bill
        /// with a CloudBed payment. It is async void, so the caller cannot await it, and errors are
        /// only logged.
        /// </summary>
        public async void RoomReservationClicked(string ReservationId)
        {
            try
            {
                // Looks up the reservation in the reservations already loaded into _cloudbedApi.
                // An unknown id falls through to the error message at the end.
                var _cloudbedReservation = _cloudbedApi.Reservations.FirstOrDefault(q => q.reservationID == ReservationId);

                if (_cloudbedReservation != null)
                {
                    // Posts the final total and a snapshot of the cart items. A null result, or
                    // one without success, leaves the local bill untouched.
                    var rslt = await _cloudbedApi.PostItems(ReservationId, GlobalVars.Billing.FinalTotal, GlobalVars.Billing.CurrentCart.Items.ToList());
                    if (rslt != null && rslt.success)
                    {
                        // guestList is keyed by the guest id as a string. The main guest's room
                        // name becomes the bill's request number, and a missing key throws and is
                        // logged.
                        GlobalVars.Billing.RequestNumber = _cloudbedReservation.guestList[_cloudbedReservation.guestID.ToString()].roomName;
                        GlobalVars.Billing.RequestDate = DateTime.Now;
                        // The note keeps the reservation, transaction and sold-product ids on
                        // three lines, for example "rid:R1", "tid:T9" and "pid:P4".
                        GlobalVars.Billing.RequestNote = $"rid:{ReservationId}\r\ntid:{rslt.data.transactionID}\r\npid:{rslt.data.soldProductID}";
                        GlobalVars.Billing.TransactionId = ReservationId;
                        GlobalVars.Billing.CustomerReceipt = $"reservationid:{ReservationId}";

                        // Settles the full FinalTotal with the configured CloudBed payment type.
                        // The total is then recalculated before the bill is created.
                        AddPaymentToCart(GlobalVars.Setting.CloudBedPaymentId, (double)GlobalVars.Billing.FinalTotal);
                        GlobalVars.Billing.CalculateTotal();
                        // Only a successfully created bill clears the cart and customer card and
                        // returns early. If creation fails, the code reaches the generic error
                        // message.
                        if (GlobalVars.Billing.CreateBill(0, true, false, null, true))
                        {
                            DeleteBill();
                            ucCustomerCard.ClearAll();
                            CreateBillFinished();
                            return;
                        }
                    }
                    else if (rslt != null)
                    {
                        // Shows the service's note when Cloudbed answered without success.
                        Utils.ShowMessage(Resources.Error_RoomReservationItemBookingFailed + ":\r\n" + rslt.data.note);
                    }
                }
                Utils.ShowMessage(Resources.Error_RoomReservationItemBookingFailed);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.RoomReservationClicked", true);
            }
        }


        /// <summary>
        /// Loads a reservation's billable Cloudbed transactions, plus the custom items stored
        /// locally for it, into the current cart, then switches to the cart screen. It is async
        /// void, and errors are only logged.
        /// </summary>
        public async void CheckOutClicked(string ReservationId)
        {
            try
            {
                // Stored in a field so the receipt fields below and later billing code use the
                // same reservation id.
                _cloudBedReservationId = ReservationId;
                var transactions = await _cloudbedApi.GetTransactions(ReservationId);
                if (transactions != null)
                {
                    foreach (var _cloudbedTransaction in transactions)
                    {
                        // Skips deleted entries, payments, zero-quantity lines and custom_item
                        // lines. Custom items are loaded from the local database further down
                        // instead.
                        if (!_cloudbedTransaction.isDeleted && _cloudbedTransaction.transactionCategory != "custom_item" && _cloudbedTransaction.transactionCategory != "payment" && _cloudbedTransaction.quantity != 0)
                        {
                            var _synoviaItem = _cloudbedApi.GetCartItem(_cloudbedTransaction);

                            // One unmapped transaction aborts the whole checkout: a billing error
                            // is raised and the exception is thrown. Items already merged into the
                            // cart stay there.
                            if (_synoviaItem == null)
                            {
                                GlobalVars.Billing.ThrowBillingError("Artikel: " + _cloudbedTransaction.description + " nicht gefunden");
                                throw new Exception($"cloudbed transaction item {_cloudbedTransaction.description} not found in synovia");
                            }
                            else
                            {
                                // A cart line is reused only if its id, description and gross
                                // price all match the mapped item. Otherwise the mapped item is
                                // added as a new line.
                                var _currentItem = GlobalVars.Billing.CurrentCart.Items.FirstOrDefault(q => q.Id == _synoviaItem.Id && q.Description.Equals(_synoviaItem.Description) && q.GrossPrice == _synoviaItem.GrossPrice);
                                if (_currentItem != null)
                                {
                                    var origTotal = _currentItem.Total;
                                    // Quantities add up, and a negative quantity reduces the line.
                                    // A line that reaches exactly 0 pieces is removed.
                                    _currentItem.Pieces += (decimal)_cloudbedTransaction.quantity;
                                    if (_currentItem.Pieces == 0)
                                    {
                                        GlobalVars.Billing.CurrentCart.Items.Remove(_currentItem);
                                    }
                                    else
                                    {
                                        // The new unit price spreads the old total plus the
                                        // transaction amount over the new count. For example, an
                                        // old total of 10.00 plus 6.00 over 3 pieces gives 5.33,
                                        // rounded to two places.
                                        _currentItem.GrossPrice = Math.Round((origTotal + (decimal)_cloudbedTransaction.amount) / _currentItem.Pieces, 2);
                                    }
                                }
                                else
                                {
                                    GlobalVars.Billing.AddItemToCart(_synoviaItem, false);
                                }
                            }
                        }
                    }
                    // Custom items booked earlier under this reservation id are read from the
                    // local database. Each is added to the cart and also kept in
                    // _cloudbedCustomCartitems.
                    var dt = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.GetItemsByTransactionId(ReservationId));
                    if (dt.Rows.Count > 0)
                    {
                        // The list is replaced only when rows exist. With no rows,
                        // _cloudbedCustomCartitems keeps whatever it held before.
                        _cloudbedCustomCartitems = new List<CartItem>();
                        foreach (DataRow r in dt.Rows)
                        {
                            var _customCartItem = new CartItem(r);
                            GlobalVars.Billing.AddItemToCart(_customCartItem, false);
                            _cloudbedCustomCartitems.Add(_customCartItem);
                        }
                    }
                    // Transaction id, receipts and request number all carry the reservation id, so
                    // the resulting bill can be traced back to the checkout.
                    GlobalVars.Billing.TransactionId = _cloudBedReservationId;
                    GlobalVars.Billing.CustomerReceipt = _cloudBedReservationId;
                    GlobalVars.Billing.MerchantReceipt = $"CheckedOut: {_cloudBedReservationId}";
                    GlobalVars.Billing.RequestNumber = $"CheckedOut: {_cloudBedReservationId}";
                    GlobalVars.Billing.CalculateTotal();
                    ChangeScreen(MainScreens.Cart);
                    SetCurrentCart();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.CheckOutClicked", true);
            }
        }

        /// <summary>
        /// Shows the reservation picker. It creates the API on first use, reloads reservations once
        /// NextRefresh has passed and loads the item list if it is missing.
        /// </summary>
        private async void OpenCloudBedReservations()
        {
            try
            {
                if (_cloudbedApi == null)
                {
                    _cloudbedApi = new CloudbedApi();
                }
                if (_cloudbedApi.NextRefresh < DateTime.Now)
                {
                    await _cloudbedApi.GetCloudbedReservations();
                }
                // Items are loaded only once per CloudbedApi instance and are not reloaded with
                // the reservations.
                if (_cloudbedApi.Items == null)
                {
                    _cloudbedApi.GetCloudbedItems();
                }
                // No dialog is opened when there are no reservations. The page then gets no reply
                // at all.
                if (_cloudbedApi.Reservations.Count() > 0)
                {
                    var roomReservations = new List<RoomReservation>();
                    foreach (var _cloudbedReservation in _cloudbedApi.Reservations)
                    {
                        roomReservations.Add(new RoomReservation(_cloudbedReservation));
                    }

                    // Reservations are sorted by room name before they are sent to
                    // openRoomReservationDialog.
                    var resultJson = JsonConvert.SerializeObject(
                    roomReservations.OrderBy(q => q.RoomName).ToList(), _jsonSerializerSettings);
                    InteropFinished.Invoke(this, new privitix.classes.interop.InteropEventArgs("openRoomReservationDialog(" + resultJson + ");"));
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.OpenCloudBedReservations", true);
            }
        }

        /// <summary>
        /// Shows the checkout picker with every checkout that is not in CloudbedBilledCheckouts
        /// yet. Unlike the reservation picker, it opens even when the list is empty.
        /// </summary>
        private async void OpenCloudBedCheckOuts()
        {
            try
            {
                if (_cloudbedApi == null)
                {
                    _cloudbedApi = new CloudbedApi();
                }

                if (_cloudbedApi.NextRefresh < DateTime.Now)
                {
                    await _cloudbedApi.GetCloudbedReservations();
                }
                var _roomReservations = new List<RoomReservation>();
                // Checkouts are fetched fresh on every call. The NextRefresh check above only
                // governs the reservation list.
                var checkouts = await _cloudbedApi.GetCheckOuts();
                foreach (var _cloudbedReservation in checkouts)
                {
                    if (!_cloudbedApi.CloudbedBilledCheckouts.Contains(_cloudbedReservation.reservationID))
                    {
                        _roomReservations.Add(new RoomReservation(_cloudbedReservation));
                    }
                }

                var resultJson = JsonConvert.SerializeObject(
                _roomReservations.OrderBy(q => q.RoomName).ToList(), _jsonSerializerSettings);
                InteropFinished.Invoke(this, new privitix.classes.interop.InteropEventArgs("openRoomCheckOutDialog(" + resultJson + ");"));
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.OpenCloudBedReservations", true);
            }
        }

        /// <summary>
        /// Reloads the table areas and sends them to the page. AreaInfoOnly selects both the
        /// database variant and the JavaScript function: setTableAreaList when false,
        /// renderTableAreaButtons when true.
        /// </summary>
        public void GetAreas(bool AreaInfoOnly)
        {
            try
            {

                _tableAreas = GlobalVars.DataBase.TableAreas(AreaInfoOnly);
                // The filter must run before images are set and before serialization, so hidden
                // areas never reach the page.
                RemoveAreasNotAssignedToMe();
                setAreaImages();
                var resultJson = JsonConvert.SerializeObject(
                _tableAreas, _jsonSerializerSettings);

                if (!AreaInfoOnly)
                {
                    InteropFinished.Invoke(this, new privitix.classes.interop.InteropEventArgs("setTableAreaList(" + resultJson + ");"));
                }
                else
                {
                    InteropFinished.Invoke(this, new privitix.classes.interop.InteropEventArgs("renderTableAreaButtons(" + resultJson + ");"));
                }

                // Marks when the area list was last refreshed.
                _lastTableRefresh = DateTime.Now;
                if (_currentTableView == TableView.Assign)
                {
                    // In assignment view, elements flagged data-hideontransfer are hidden again
                    // after the area list is rendered.
                    RunJavaScriptOnWebView.Invoke(this, new privitix.classes.interop.InteropEventArgs("$tableScreen.find('[data-hideontransfer=\"1\"]').hide();"));
                }

            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.GetAreas", true);
            }
        }

        /// <summary>
        /// Adds the assigned users to each table of the clicked area, but only in assignment view
        /// with a loaded table list. This method has no own try block, so errors surface in
        /// AreaClicked's catch.
        /// </summary>
        private void GetAssignementsOnTable(int AreaId)
        {
            if (_currentTableView == TableView.Assign && _currentAreaOnTableCustomerInfos.Count() > 0)
            {
                var tableAssignDt = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.TableAssignements(AreaId));
                foreach (DataRow r in tableAssignDt.Rows)
                {
                    int _tableId = Convert.ToInt32(r["ID_Table"]);
                    var onTableCustomer = _currentAreaOnTableCustomerInfos.FirstOrDefault(q => q.Id == _tableId);
                    if (onTableCustomer != null)
                    {
                        // Rows for tables that are not in the current area list are ignored.
                        onTableCustomer.AssignedTo = r["Users"].ToString();
                    }
                }
                var resultJson = JsonConvert.SerializeObject(_currentAreaOnTableCustomerInfos, _jsonSerializerSettings);
                InteropFinished.Invoke(this, new privitix.classes.interop.InteropEventArgs("setTableAssignmentInfo(" + resultJson + ");"));
            }
        }
        /// <summary>
        /// For non-admin users when table assignment is on, keeps only the areas the query returns
        /// for the logged-in user. An empty result removes every area.
        /// </summary>
        public void RemoveAreasNotAssignedToMe()
        {

            if (GlobalVars.Setting.TableAssign && !GlobalVars.GetIsAdmin() && GlobalVars.CurrentUser != null)
            {
                var _areaIds = new List<int>();
                var assigneddt = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.AssignedToMeOrNot(GlobalVars.CurrentUser.UserName));

                foreach (DataRow r in assigneddt.Rows)
                {
                    _areaIds.Add(Convert.ToInt32(r["ID_Area"]));
                }
                _tableAreas = _tableAreas.Where(q => _areaIds.Contains(q.Id)).ToList();
            }
        }
        /// <summary>
        /// Loads the tables of an area into _currentAreaOnTableCustomerInfos and sends table,
        /// assignment, chair and booking data to the page, in that order.
        /// </summary>
        public void AreaClicked(int AreaId)
        {
            try
            {
                GlobalVars.Action();
                // "0" allows every area. Otherwise the comma list, for example "1,3", lets area 3
                // through but not area 2. A disallowed area does nothing, and a non-numeric entry
                // makes int.Parse throw, which is logged.
                if (GlobalVars.Setting.UserSettingAreas == "0" || GlobalVars.Setting.UserSettingAreas.Split(',').Select(int.Parse).ToList().Contains(AreaId))
                {
                    _currentAreaId = AreaId;
                    // Clicking an area clears any table and chair chosen before in the billing
                    // state.
                    GlobalVars.Billing.TableId = 0;
                    GlobalVars.Billing.ChairNr = 0;
                    _currentAreaOnTableCustomerInfos = new List<OnTableCustomerInfo>();

                    var dt = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.SelectableTables(AreaId.ToString(), false));
                    foreach (DataRow r in dt.Rows)
                    {
                        var _onTableCustomerInfo = new OnTableCustomerInfo(r);
                        _currentAreaOnTableCustomerInfos.Add(_onTableCustomerInfo);
                    }


                    var resultJson = JsonConvert.SerializeObject(
                    _currentAreaOnTableCustomerInfos, _jsonSerializerSettings);

                    // The table infos must reach the page before GetAssignementsOnTable sends
                    // setTableAssignmentInfo, because that call fills in the same list.
                    InteropFinished.Invoke(this, new privitix.classes.interop.InteropEventArgs($"setAreaTableInfos({AreaId},{resultJson});"));

                    GetAssignementsOnTable(AreaId);

                    if (GlobalVars.Setting.ShowChairs)
                    {
                        _currentChairInfos = new List<OnChairInfo>();
                        var dtChairs = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.ChairsWithOrder(AreaId));
                        foreach (DataRow rChair in dtChairs.Rows)
                        {
                            _currentChairInfos.Add(new OnChairInfo(rChair));
                        }
                        var resultJsonChairs = JsonConvert.SerializeObject(_currentChairInfos, _jsonSerializerSettings);
                        InteropFinished.Invoke(this, new privitix.classes.interop.InteropEventArgs("setChairInfos(" + resultJsonChairs + ",false);"));
                    }
                    // BookingsToday is called once for the null check and once again for the
                    // payload.
                    if (GlobalVars.Setting.TableBooking && GlobalVars.DataBase.TableBookings != null && GlobalVars.DataBase.TableBookings.BookingsToday() != null)
                    {
                        var resultJsonBooking = JsonConvert.SerializeObject(
                                GlobalVars.DataBase.TableBookings.BookingsToday(), _jsonSerializerSettings);
                        InteropFinished.Invoke(this, new privitix.classes.interop.InteropEventArgs("setTableBooking(" + resultJsonBooking + ");"));
                    }

                }

            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.AreaClicked", true);
            }
        }



        /// <summary>
        /// Leaves transfer and assignment mode and clears the selected table, chair and customer.
        /// </summary>
        public void ClearTableCustomer()
        {
            _currentTransferTableId = 0;
            _currentTransferChairNr = 0;
            _currentTransferCustomerId = 0;
            _currentTableView = TableView.View;
            GlobalVars.Billing.TableId = 0;
            GlobalVars.Billing.ChairNr = 0;
            GlobalVars.Customer.Clear();
        }
        /// <summary>
        /// Handles a click on a table or chair. It runs through assignment, transfer, open-cart,
        /// opener, ordering and empty-table cases in order; the first case that applies ends the
        /// click. ChairId 0 means the whole table.
        /// </summary>
        public async Task TableChairClicked(int TableId, int ChairId = 0, bool byPassTableOpener = false)
        {
            try
            {
                _directBillingByTableContext = false;
                // An admin in assignment view only gets the assignment context for the table; no
                // sale is loaded.
                if (GlobalVars.Setting.TableAssign && GlobalVars.GetIsAdmin() && _currentTableView == TableView.Assign)
                {
                    ShowTableAssignContext(TableId);
                    return;
                }

                // In transfer mode the click just records the target table and chair and closes
                // the dialog. The transfer itself happens elsewhere.
                if (_currentBook == Billing.BookCategory.Transfer)
                {
                    _currentTransferTableId = TableId;
                    _currentTransferChairNr = ChairId;
                    _currentTransferCustomerId = 0;
                    RunJavaScriptOnWebView.Invoke(this, new classes.interop.InteropEventArgs("CloseModalDialog();setOnTableColumnVisibility();"));
                    return;
                }



                GlobalVars.Billing.TableId = TableId;
                GlobalVars.Billing.ChairNr = ChairId;
                // Loads the sale already open on this table and chair into the billing state
                // before the checks below.
                GlobalVars.Billing.GetSaleOnTableCustomer();
                GlobalVars.Customer.Clear();

                try
                {
                    // A failing opener lookup does not stop the click; the opener is then an empty
                    // string.
                    _currentTableOpener = GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.GetTableOpener(GlobalVars.Billing.TableId));
                }
                catch (Exception ex)
                {
                    _currentTableOpener = "";
                    Log.LogError(ex, "frmOpenTables.GetData.NoTableOpener", true);
                }

                GlobalVars.Action();
                // If the cart holds items at this point, they are booked to the table, the bill is
                // deleted and table selection is shown again, instead of opening the table.
                if (GlobalVars.Billing.CurrentCart.ItemCount > 0)
                {
                    GlobalVars.Customer.Clear();
                    GlobalVars.Billing.TableId = TableId;
                    GlobalVars.Billing.ChairNr = ChairId;
                    await GlobalVars.Billing.TableBookAsync(false, Billing.BookingStatus.Classic);
                    DeleteBill();
                    await SelectTableAsync();
                    return;
                }
                // Tables are searched only in the list filled by AreaClicked. If no area was
                // clicked, the list is null and the lookup yields null.
                _currentTableInfo = _currentAreaOnTableCustomerInfos?.FirstOrDefault(q => q.Id == TableId && !q.IsCustomer);
                if (_currentTableInfo == null)
                {
                    return;
                }

                DataTable dt = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.OpenTableMenuesSummary(TableId, ChairId));

                // The click ends above when the table is not in the current area list or is a
                // customer row.
                _currentTableInfo.BookingCount = GlobalVars.Setting.LoadWebTableBooking ? GlobalVars.DataBase.TableBookings.CurrentTableBookingsToday(TableId) : 0;
                // With table assignment on, a whole-table click on an unassigned table asks the
                // page to assign it first. byPassTableOpener skips both this check and the
                // table-order check.
                if (GlobalVars.Setting.TableAssign && ChairId == 0 && !byPassTableOpener && !_currentTableInfo.GetIsAssigned())
                {
                    RunJavaScriptOnWebView.Invoke(this, new privitix.classes.interop.InteropEventArgs(string.Format("assignTable({0},null);", GlobalVars.Billing.TableId)));
                    return;
                }
                if (GlobalVars.Setting.TableOrder && ChairId == 0 && !byPassTableOpener)
                {
                    // A table that has never been opened starts the table-order dialog instead of
                    // the cart.
                    if (!_currentTableInfo.OpenedAt.HasValue)
                    {
                        RunJavaScriptOnWebView.Invoke(this, new privitix.classes.interop.InteropEventArgs(string.Format("openTableOrder({0});", GlobalVars.Billing.TableId)));
                        return;
                    }
                }

                // A table with no items and no bookings today goes straight to an empty cart
                // screen, with its table info set.
                if (_currentTableInfo.ItemCount == 0 && _currentTableInfo.BookingCount == 0)
                {
                    var resultJson = JsonConvert.SerializeObject(
                _currentTableInfo, _jsonSerializerSettings);
                    GlobalVars.Customer.Clear();
                    GlobalVars.Billing.AvailableAmountOnCard = 0;
                    GlobalVars.Billing.TableId = TableId;
                    GlobalVars.Billing.ChairNr = ChairId;
                    var cart = JsonConvert.SerializeObject(GlobalVars.Billing.CurrentCart, _jsonSerializerSettings);
                    RunJavaScriptOnWebView.Invoke(this, new privitix.classes.interop.InteropEventArgs(string.Format("changeScreen({0});", (int)MainScreens.Cart)));
                    RunJavaScriptOnWebView.Invoke(this, new privitix.classes.interop.InteropEventArgs("renderCart(" + cart + ");"));

                    RunJavaScriptOnWebView.Invoke(this, new privitix.classes.interop.InteropEventArgs("setTableInfo(" + resultJson + ");"));
                    return;
                }


                // Tables with items or bookings get a context built from the open menu summary
                // loaded above.
                ShowTableCustomerContext(dt);

            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.TableChairClicked", true);
            }
        }

    }
}
