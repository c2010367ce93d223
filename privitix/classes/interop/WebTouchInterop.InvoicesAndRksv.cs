/*
 * Links the touch web view to invoice lists, invoice collection and payment-category rebooking,
 * the cash book, the journal, automatic day close, helper-process start-up and the fiscal signing
 * checks. Each method reads or changes shared state on GlobalVars (Billing, Customer, Setting,
 * WebTransfer, DataBase) and reports back by sending a JavaScript call string through
 * RunJavaScriptOnWebView. GetInvoiceList fills the shared tmpInvoiceList data set.
 * GetInvoiceDetails and CreateInvoiceCollection read only from that set, so the list must be
 * loaded first; without it they return at once. Most methods catch and log their own exceptions
 * instead of passing them on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;
using System.Threading.Tasks;
using System.Security.Cryptography;
using System.Diagnostics;
using privitix.classes;
using privitix.classes.interop;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Privitix.Languages;
using System.Drawing.Printing;

namespace privitix.classes.interop
{
    public partial class WebTouchInterop
    {
        /// <summary>
        /// Sets the caption of billing button 1002 to match the sold category, then asks the page
        /// to restyle itself. Sale-like categories (Verkauf, Nachbuchen, Gegenbuchen) share the
        /// configured invoice caption, and all three cancel categories share the cancel caption.
        /// </summary>
        private void SetSoldCategoryColor(Billing.SoldCategory soldCategory) {
            try {
                switch (soldCategory) {
                    case Billing.SoldCategory.Verkauf:
                    case Billing.SoldCategory.Nachbuchen:
                    case Billing.SoldCategory.Gegenbuchen:
                        SetBillingButtonText(1002, GlobalVars.ControlSetting.ButtonDescription(GlobalVars.ButtonActions.Rechnung));
                        break;
                    case Billing.SoldCategory.Storno:
                    case Billing.SoldCategory.StornoAufTisch:
                    case Billing.SoldCategory.StornoVonTisch:
                        SetBillingButtonText(1002, GlobalVars.ControlSetting.ButtonDescription(GlobalVars.ButtonActions.Storno));
                        break;
                    default:
                        // Any other category gets a caption built from
                        // GlobalVars.Billing.CurrentSoldCategory, not from the argument, followed
                        // by a line break and "buchen".
                        SetBillingButtonText(1002, GlobalVars.Billing.CurrentSoldCategory.ToString() + "\nbuchen");
                        break;
                }
                // Runs after the caption is set, so the page's setSoldCategory() sees the new
                // text.
                RunJavaScriptOnWebView(this, new InteropEventArgs("setSoldCategory();"));
            } catch (Exception Ex) {
                Log.LogError(Ex, "WebTouchInterop.SetSoldCategoryColor");
            }
        }

        /// <summary>
        /// Loads invoices for one payment category, and optionally one customer, within a date
        /// range into tmpInvoiceList, then sends table 0 to the page as a JSON list. Dates must be
        /// "yyyy-MM-dd". A missing or unparsable date falls back to a default instead of failing.
        /// </summary>
        public void GetInvoiceList(GlobalVars.ButtonActions buttonAction, int CustomerId, int PaymentCategoryId, string StartDate, string EndDate) {
            try {
                // Accepts a PaymentCategory request, or a SammelRechnung request that names a
                // customer. Every other combination, and a zero payment category, falls through to
                // the billing error below.
                if (buttonAction == GlobalVars.ButtonActions.PaymentCategory || (buttonAction == GlobalVars.ButtonActions.SammelRechnung && CustomerId != 0)) {
                    if (PaymentCategoryId != 0) {
                        // The default start is the first day of the current month. On the 17th,
                        // AddDays(-17 + 1) steps back 16 days to the 1st. The default end is
                        // today.
                        DateTime tmpStartDate = new DateTime(DateTime.Today.AddDays(-DateTime.Today.Day + 1).Year, DateTime.Today.AddDays(-DateTime.Today.Day + 1).Month, DateTime.Today.AddDays(-DateTime.Today.Day + 1).Day);
                        DateTime tmpEndDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day);
                        DateTime parsedDate;
                        if (DateTime.TryParseExact(StartDate, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedDate)) {
                            tmpStartDate = parsedDate;
                        }
                        if (DateTime.TryParseExact(EndDate, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedDate)) {
                            tmpEndDate = parsedDate;
                        }
                        // One day is added to the end date so the whole end day is included. For
                        // example, an end of 2024-03-31 queries up to 2024-04-01 00:00.
                        tmpInvoiceList = GlobalVars.WebTransfer.InvoiceList(CustomerId, PaymentCategoryId, tmpStartDate, tmpEndDate.AddDays(1));
                        List<long> collectedInvoices = new List<long>();
                        if (buttonAction == GlobalVars.ButtonActions.SammelRechnung) {
                            // For a collection run, invoices already gathered into an earlier
                            // collection in the same range are looked up so they can be left out
                            // of the list.
                            collectedInvoices = InvoicesCollected(tmpStartDate, tmpEndDate);
                        }
                        if (tmpInvoiceList != null && tmpInvoiceList.Tables.Count > 0) {
                            List<entity.Invoice> invoiceList = new List<entity.Invoice>();
                            foreach (DataRow dr in tmpInvoiceList.Tables[0].Rows) {
                                long invoiceID = Convert.ToInt64(dr["ID_Invoice"]);
                                // Skips any invoice whose ID is among the collected ones. For a
                                // PaymentCategory request that list is empty, so every row is
                                // kept.
                                if (collectedInvoices.IndexOf(invoiceID) < 0) {
                                    invoiceList.Add(new entity.Invoice(dr));
                                }
                            }
                            string json = JsonConvert.SerializeObject(invoiceList, _jsonSerializerSettings);
                            RunJavaScriptOnWebView(this, new InteropEventArgs("renderInvoicePaymentList(" + json + ");"));
                        }
                        // Returns whenever a payment category was given, even if the query came
                        // back empty. In that case the page is simply not updated and no error is
                        // raised.
                        return;
                    }
                }
                // Reached only when the customer/payment-category condition above fails.
                GlobalVars.Billing.ThrowBillingError(Privitix.Languages.Resources.Msg_CustomerAndPaymentMustBeSelected);
            } catch (Exception Ex) {
                Log.LogError(Ex, "WebTouchInterop.GetInvoiceList");
            }
        }

        /// <summary>
        /// Sends the item lines (table 1) and payment lines (table 2) of one invoice from the
        /// cached tmpInvoiceList to the page. Items are sent first, then payments together with the
        /// two render calls, so both arrays are set before rendering.
        /// </summary>
        public void GetInvoiceDetails(long InvoiceId) {
            try {
                if (tmpInvoiceList == null) {
                    return;
                }
                // InvoiceId is a long formatted as digits, so the filter expression is always a
                // plain numeric comparison.
                DataRow[] rows = tmpInvoiceList.Tables[1].Select("ID_Invoice=" + InvoiceId.ToString());
                List<entity.InvoiceItem> invoiceItemList = new List<entity.InvoiceItem>();
                foreach (DataRow dr in rows) {
                    invoiceItemList.Add(new entity.InvoiceItem(dr));
                }
                string items = JsonConvert.SerializeObject(invoiceItemList, _jsonSerializerSettings);

                RunJavaScriptOnWebView(this, new InteropEventArgs("setInvoiceItems(" + items + ");"));
                rows = tmpInvoiceList.Tables[2].Select("ID_Invoice=" + InvoiceId.ToString());
                List<entity.PaymentItem> invoicePayments = new List<entity.PaymentItem>();
                foreach (DataRow dr in rows) {
                    invoicePayments.Add(new entity.PaymentItem(dr));
                }
                string payments = JsonConvert.SerializeObject(invoicePayments, _jsonSerializerSettings);
                // The render calls are chained in the same script so they run only after
                // setInvoicePayments has stored the payments.
                RunJavaScriptOnWebView(this, new InteropEventArgs("setInvoicePayments(" + payments + "); renderInvoicePrintItems();renderInvoicePaymentItems();"));
            } catch (Exception Ex) {
                Log.LogError(Ex, "WebTouchInterop.GetInvoiceDetails");
            }
        }

        /// <summary>
        /// Normalises a comma-separated ID string for use inside a DataTable "IN (...)" filter.
        /// Each entry is trimmed and parsed as a long, and empty entries are dropped. For example,
        /// " 12, ,7" becomes "12,7". A non-numeric entry makes long.Parse throw.
        /// </summary>
        private static string InvoiceIdList(string invoiceIds) {
            return string.Join(",", (invoiceIds ?? string.Empty)
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(id => long.Parse(id.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Rebooks the selected cached invoices in two bills. The first bill (the "Abbuchung") adds
        /// every sold line and payment with its sign flipped, cancelling the originals. The second
        /// bill (the "Gegenbuchung") adds them again with the original signs, but payments in
        /// OldPaymentId are moved to NewPaymentId, and any remaining total is paid in NewPaymentId.
        /// Any exception shows the configured failure message with the booking text filled in.
        /// </summary>
        public void CreateInvoiceCollection(GlobalVars.ButtonActions buttonAction, string InvoiceIds, int? PersonId, int OldPaymentId, int NewPaymentId) {
            string bookingText = string.Empty;
            try {
                if (tmpInvoiceList == null) {
                    return;
                }
                if (buttonAction == GlobalVars.ButtonActions.SammelRechnung) {
                    bookingText = Privitix.Languages.Resources.tCreateInvoiceCollectionCode;
                } else if (buttonAction == GlobalVars.ButtonActions.PaymentCategory) {
                    bookingText = Privitix.Languages.Resources.tChangePaymentCategoryCode;
                } else {
                    return;
                }
                // A parse failure in InvoiceIdList throws here and ends in the failure message of
                // the catch block.
                string invoiceIdList = InvoiceIdList(InvoiceIds);
                // Uses the named table "tInvoiceContact". If none of the IDs match a cached row,
                // the user is told and nothing is booked.
                DataRow[] collectedInvoices = tmpInvoiceList.Tables["tInvoiceContact"].Select("ID_Invoice In (" + invoiceIdList + ")");
                if (collectedInvoices.Length == 0) {
                    Utils.ShowMessage(Privitix.Languages.Resources.Error_NoInvoiceSelected, "", MessageBoxButtons.OK, true, 0);
                    return;
                }
                // A null PersonId is also unequal to 0, so it is assigned as-is rather than
                // clearing the customer.
                if (PersonId != 0) {
                    GlobalVars.Customer.ID_Person = PersonId;
                } else {
                    GlobalVars.Customer.Clear();
                }
                // If no customer exists yet, one is resolved from the contact code of the first
                // selected invoice. Its ID becomes the PersonId used for both bills.
                if (!GlobalVars.Customer.Exists) {
                    GlobalVars.Customer.ContactCode = collectedInvoices[0]["ContactCode"].ToString();
                    PersonId = GlobalVars.Customer.ID_Person;
                }

                // Sold lines are sorted by invoice so the generated lines come out grouped per
                // invoice.
                DataRow[] collectedItems = tmpInvoiceList.Tables["tBuffetMenueSold"].Select("ID_Invoice IN (" + invoiceIdList + ")", "ID_Invoice");
                foreach (DataRow sold in collectedItems) {
                    DataRow[] drInvoice = tmpInvoiceList.Tables["tInvoiceContact"].Select("ID_Invoice=" + sold["ID_Invoice"].ToString());
                    int? tmpPersonId = PersonId;
                    // Weight, when present, is used as the quantity in place of Pieces. The unit
                    // price passed on is spprice / pieces; for example, spprice 12 with 3 pieces
                    // gives 4. A zero quantity throws on that division.
                    decimal pieces = Convert.ToDecimal(Convert.IsDBNull(sold["weight"]) ? sold["Pieces"] : sold["weight"]);
                    if (!Convert.IsDBNull(drInvoice[0]["ID_Person"])) {
                        tmpPersonId = Convert.ToInt32(drInvoice[0]["ID_Person"]);
                    }
                    string textEntered = null;
                    // With SeparateCollectorByInvoice set, each line gets a text with the invoice
                    // number and date. The contact code is appended only when the invoice belongs
                    // to a person other than the collection's PersonId.
                    if (GlobalVars.Setting.SeparateCollectorByInvoice) {
                        textEntered = "RechnungNr: " + sold["ID_Invoice"].ToString();
                        if (drInvoice.Length > 0) {
                            textEntered += " Datum: " + Convert.ToDateTime(drInvoice[0]["InvoiceDate"]).ToString("dd.MM.yyyy");
                            if (PersonId != tmpPersonId) {
                                textEntered += " " + drInvoice[0]["ContactCode"].ToString();
                            }
                        }
                    }
                    // Tries the buffet menu ID first and falls back to the plain menu ID. The
                    // negative quantity cancels the original sale.
                    if (!GlobalVars.Billing.AddMenue(Convert.ToInt32(sold["ID_BuffetMenue"]), -pieces, "ID_BuffetMenue", sold["SoldType"].ToString(), false, Convert.ToDecimal(sold["spprice"]) / pieces, true, sold["TextEntered"].ToString(), false, null, 0, textEntered, tmpPersonId, false, false)) {
                        if (!GlobalVars.Billing.AddMenue(Convert.ToInt32(sold["ID_Menue"]), -pieces, "ID_Menue", sold["SoldType"].ToString(), false, Convert.ToDecimal(sold["spprice"]) / pieces, true, sold["TextEntered"].ToString(), false, null, 0, textEntered, tmpPersonId, false, false)) {
                            Utils.ShowMessage(Privitix.Languages.Resources.Error_ProductNotFonud, Privitix.Languages.Resources.Error_CreatingInvoiceCollection, MessageBoxButtons.OK, true, 5);
                            // If neither ID resolves, the partly built cancellation bill is
                            // discarded and nothing is booked.
                            GlobalVars.Billing.DeleteBill(true);
                            Log.LogError("product not found for invoice collection", "WebTouchInterop.CreateInvoiceCollection");
                            return;
                        }
                    }
                }
                // The total is recalculated after the items so the reversed payments below are
                // applied to a current total.
                GlobalVars.Billing.CalculateTotal();
                DataRow[] collectedPayments = tmpInvoiceList.Tables["tInvoiceContactPayments"].Select("ID_Invoice IN (" + invoiceIdList + ")");
                foreach (DataRow payment in collectedPayments) {
                    // Payments are added with negated amounts to cancel the originals.
                    GlobalVars.Billing.AddPayment(Convert.ToInt32(payment["ID_ContactPaymentCategory"]), -Convert.ToDecimal(payment["Amount"]), true, null, null);
                }
                GlobalVars.Billing.CalculateTotal();

                // With net totals and a rounding category configured, any remainder left after
                // reversal is booked to the rounding category so the cancellation bill balances.
                if (GlobalVars.Setting.CalculateNetTotal && GlobalVars.Setting.RoundingPaymentCategory != 0 && GlobalVars.Billing.FinalTotal != 0) {
                    GlobalVars.Billing.AddPayment(GlobalVars.Setting.RoundingPaymentCategory, GlobalVars.Billing.FinalTotal, true, null, null);
                    GlobalVars.Billing.CalculateTotal();
                }

                // RequestNumber, RequestNote and RequestDate must be set before CreateBill. The
                // note keeps the raw ID string the caller passed in.
                GlobalVars.Billing.RequestNumber = bookingText + " Abbuchung";
                GlobalVars.Billing.RequestNote = InvoiceIds;
                GlobalVars.Billing.RequestDate = DateTime.Today;
                GlobalVars.Billing.CreateBill();
                // Clears the working bill after it is saved so the second bill starts empty.
                GlobalVars.Billing.DeleteBill(true);

                // Restores the customer, because the bill was cleared after the first CreateBill.
                GlobalVars.Customer.ID_Person = PersonId;
                // Repeats the item loop of the first bill with positive quantities. Here a failed
                // fallback lookup is ignored, since the matching cancellation already succeeded.
                foreach (DataRow sold in collectedItems) {
                    DataRow[] drInvoice = tmpInvoiceList.Tables["tInvoiceContact"].Select("ID_Invoice=" + sold["ID_Invoice"].ToString());
                    int? tmpPersonId = PersonId;
                    decimal pieces = Convert.ToDecimal(Convert.IsDBNull(sold["weight"]) ? sold["Pieces"] : sold["weight"]);
                    if (!Convert.IsDBNull(drInvoice[0]["ID_Person"])) {
                        tmpPersonId = Convert.ToInt32(drInvoice[0]["ID_Person"]);
                    }
                    string textEntered = null;
                    if (GlobalVars.Setting.SeparateCollectorByInvoice) {

                        textEntered = "RechnungNr: " + sold["ID_Invoice"].ToString();
                        if (drInvoice.Length > 0) {
                            textEntered += " Datum: " + Convert.ToDateTime(drInvoice[0]["InvoiceDate"]).ToString("dd.MM.yyyy");
                            if (PersonId != tmpPersonId) {
                                textEntered += " " + drInvoice[0]["ContactCode"].ToString();
                            }
                        }
                    }
                    if (!GlobalVars.Billing.AddMenue(Convert.ToInt32(sold["ID_BuffetMenue"]), pieces, "ID_BuffetMenue", sold["SoldType"].ToString(), false, Convert.ToDecimal(sold["spprice"]) / pieces, true, sold["TextEntered"].ToString(), false, null, 0, textEntered, tmpPersonId, false, false)) {
                        GlobalVars.Billing.AddMenue(Convert.ToInt32(sold["ID_Menue"]), pieces, "ID_Menue", sold["SoldType"].ToString(), false, Convert.ToDecimal(sold["spprice"]) / pieces, true, sold["TextEntered"].ToString(), false, null, 0, textEntered, tmpPersonId, false, false);
                    }
                }
                GlobalVars.Billing.CalculateTotal();
                foreach (DataRow payment in collectedPayments) {
                    // Moves payments from the old category to the new one. For example, with
                    // OldPaymentId 3 and NewPaymentId 5, a 20.00 payment in category 3 is rebooked
                    // as 20.00 in category 5, while payments in other categories keep their
                    // category.
                    if (Convert.ToInt32(payment["ID_ContactPaymentCategory"]) == Convert.ToInt32(OldPaymentId)) {
                        GlobalVars.Billing.AddPayment(Convert.ToInt32(NewPaymentId), Convert.ToDecimal(payment["Amount"]), true, null, null);
                    } else {
                        GlobalVars.Billing.AddPayment(Convert.ToInt32(payment["ID_ContactPaymentCategory"]), Convert.ToDecimal(payment["Amount"]), true, null, null);
                    }
                }
                GlobalVars.Billing.CalculateTotal();

                // Any remaining open total is paid in the new category so the second bill
                // balances.
                if (GlobalVars.Billing.FinalTotal != 0) {
                    GlobalVars.Billing.AddPayment(Convert.ToInt32(NewPaymentId), GlobalVars.Billing.FinalTotal, true, null, null);
                    GlobalVars.Billing.CalculateTotal();
                }
                GlobalVars.Billing.RequestNumber = bookingText + " Gegenbuchung";
                GlobalVars.Billing.RequestNote = InvoiceIds;
                GlobalVars.Billing.RequestDate = DateTime.Today;
                GlobalVars.Billing.CreateBill();
                GlobalVars.Billing.DeleteBill(true);
                // Closes the dialog before the success message, which has "<BookingText/>"
                // replaced by the booking label.
                RunJavaScriptOnWebView(this, new InteropEventArgs("CloseModalDialog();"));
                Utils.ShowMessage(GlobalVars.ControlSetting.MessageInvoiceCollectorSucceed.Replace("<BookingText/>", bookingText), "", MessageBoxButtons.OK, false, 0);
            } catch (Exception e) {
                Log.LogError(e, "WebTouchInterop.CreateInvoiceCollection");
                GlobalVars.Billing.ThrowBillingError(GlobalVars.ControlSetting.MessageInvoiceCollectorFailed.Replace("<BookingText/>", bookingText));
            }
        }

        /// <summary>
        /// Called periodically. It always runs the open-table cleanup first. It then either starts
        /// a full day close or a payment-control day close, never both in one call.
        /// </summary>
        public void DoAutoDayClose() {
            // Today at midnight plus DayCloseDelay minutes; for example, a delay of 240 gives
            // 04:00 today.
            DateTime dayCloseDate = DateTime.Today.AddMinutes(GlobalVars.Setting.DayCloseDelay);
            GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.OpenTableCleanup, DataBase.DatabaseType.LocaleDatabase, 30);
            // A full day close needs auto close enabled, the due time reached, no close since that
            // time, stock checking off, and at least one invoice counted for the date. It then
            // returns at once.
            if (GlobalVars.Setting.AutoDayClose && DateTime.Now >= dayCloseDate &&
                GlobalVars.Setting.LastDayClose < dayCloseDate &&
                !GlobalVars.Setting.CheckStockOnDayClose &&
                GlobalVars.SQLCommand.DayCloseInvoiceCount(dayCloseDate) > 0) {
                DayCloseAsync(dayCloseDate, true);
                return;
            }
            // Otherwise a payment-control close can run if it has not run since the due time and
            // the current cart has no items and no payments.
            if (GlobalVars.Setting.AutoDayClose && DateTime.Now >= dayCloseDate &&
                GlobalVars.Setting.LastPaymentControllDayClose < dayCloseDate &&
                GlobalVars.Billing.CurrentCart.ItemCount == 0 &&
                GlobalVars.Billing.CurrentCart.PaymentTotal == 0) {
                // Runs only while the table, start or login screen is shown, on a background task
                // so the caller is not blocked.
                if (_currentScreen == MainScreens.Table || _currentScreen == MainScreens.Start || _currentScreen == MainScreens.Login) {
                    Task.Run(() => PaymentControllDayClose(true));
                }
            }
        }


        /// <summary>
        /// Checks the five configured process slots and starts each named process that is not
        /// already running. An empty name skips the slot.
        /// </summary>
        private void StartAllProcess() {
            Log.LogInfo("StartAllProcess", "WebTouchInterop");
            for (short i = 1; i <= 5; i++) {
                try {
                    if (GlobalVars.Setting.ProcessName(i).Length > 0 && Process.GetProcessesByName(GlobalVars.Setting.ProcessName(i)).Length == 0) {
                        StartProcess(i);
                    }
                } catch {
                    // If the process lookup itself throws, the slot is started anyway.
                    StartProcess(i);
                }
            }
        }

        /// <summary>
        /// Starts the program configured for slot i with a minimized window. Failures are logged
        /// and not rethrown.
        /// </summary>
        private void StartProcess(short i) {
            try {
                Process p = new Process();
                Log.LogInfo("StartProcess", "WebTouchInterop");
                p.EnableRaisingEvents = false;
                p.StartInfo.WindowStyle = ProcessWindowStyle.Minimized;
                p.StartInfo.FileName = GlobalVars.Setting.ProcessFileName(i);
                p.Start();
            } catch (Exception e) {
                Log.LogError(e, "WebTouchInterop.StartProcess");
            }
        }

        /// <summary>
        /// Sets the required zero-bill state to 64, creates a zero receipt of case Null, then
        /// refreshes the signing labels. 64 matches none of the bits tested in
        /// RKSVGetFiskaltrustState and is not 0, so the last-result label stays in the info style
        /// until the state changes.
        /// </summary>
        public void RKSVZeroBill() {
            try {
                GlobalVars.Billing.ZeroBillRequired = 64;
                GlobalVars.Billing.CreateZeroBill(Billing.ReceiptCase.Null);
                RKSVGetFiskaltrustState();
            } catch (Exception Ex) {
                Log.LogError(Ex, "WebTouchInterop.RKSVZeroBill");
            }
        }
        /// <summary>
        /// Builds two labels: connection state, and last signature result from the ZeroBillRequired
        /// bit flags. Each set bit adds one line of text.
        /// </summary>
        public void RKSVGetFiskaltrustState() {
            try {
                string alertText;
                string alertLastResult = "Letzter Signatur Status:";
                string alertClass = ALERT_INFO_CLASS;
                string classLabelFisktrustRunning = ALERT_INFO_CLASS;
                if (GlobalVars.Billing.FiskalTrustConnected()) {
                    alertText = Privitix.Languages.Resources.tFISKALTRUST_SERVICE_CONNECTED;
                    classLabelFisktrustRunning = ALERT_SUCCESS_CLASS;
                } else {
                    alertText = Privitix.Languages.Resources.tFISKALTRUST_SERVICE_NOT_CONNECTED;
                    classLabelFisktrustRunning = ALERT_DANGER_CLASS;
                }
                // Only an exact 0 gives the success style. For example, 0x12 adds the "SSCD
                // temporär ausgefallen" and "Monatsbericht fällig" lines in the danger style.
                if (GlobalVars.Billing.ZeroBillRequired == 0) {
                    alertClass = ALERT_SUCCESS_CLASS;
                    alertLastResult += "<br/>OK";
                }
                // Any set bit switches the style to danger; no later check switches it back.
                if ((GlobalVars.Billing.ZeroBillRequired & 0x2) > 0) {
                    alertClass = ALERT_DANGER_CLASS;
                    alertLastResult += "<br/>SSCD temporär ausgefallen";
                }
                if ((GlobalVars.Billing.ZeroBillRequired & 0x1) > 0) {
                    alertClass = ALERT_DANGER_CLASS;
                    alertLastResult += "<br/>Außer Betrieb";
                }
                if ((GlobalVars.Billing.ZeroBillRequired & 0x8) > 0) {
                    alertClass = ALERT_DANGER_CLASS;
                    alertLastResult += "<br/>Nacherfassung aktiv";
                }
                if ((GlobalVars.Billing.ZeroBillRequired & 0x10) > 0) {
                    alertClass = ALERT_DANGER_CLASS;
                    alertLastResult += "<br/>Monatsbericht fällig";
                }
                if ((GlobalVars.Billing.ZeroBillRequired & 0x20) > 0) {
                    alertClass = ALERT_DANGER_CLASS;
                    alertLastResult += "<br/>Jahresbericht fällig";
                }
                // The alert text is placed inside a single-quoted JavaScript string literal.
                RunJavaScriptOnWebView(this, new InteropEventArgs("setLabelAlerts('lblFiskalTrustState','" + alertText + "','" + classLabelFisktrustRunning + "');"));
                RunJavaScriptOnWebView(this, new InteropEventArgs("setLabelAlerts('lblFiskalTrustLastResult','" + alertLastResult + "','" + alertClass + "');"));
            } catch (Exception Ex) {
                Log.LogError(Ex, "WebTouchInterop.RKSVGetFiskaltrustState");
            }
        }
        /// <summary>
        /// Asks billing to sign every unsigned invoice, then refreshes the labels so the new state
        /// shows.
        /// </summary>
        private void RKSVSignUnsigned() {
            try {
                GlobalVars.Billing.SignAllInvoicesNotSigned();
                RKSVGetFiskaltrustState();
            } catch (Exception Ex) {
                Log.LogError(Ex, "WebTouchInterop.RKSVSignUnsigned");
            }
        }
        /// <summary>
        /// Runs the POS check, the certificate check and the last-zero-bill check in that order.
        /// Each catches its own errors, so one failure does not stop the rest.
        /// </summary>
        public void RKSVFONCheck() {
            RKSVGetPosState();
            RKSVGetCertState();
            RKSVCheckLastZero();
        }
        /// <summary>
        /// Initialises a FON object, runs the last-zero-bill check, then shows the stored result
        /// through RKSVGetFONLastZeroBillCheck.
        /// </summary>
        private void RKSVCheckLastZero() {
            try {
                FON fon = new FON();
                fon.Init();
                if (fon != null) {
                    fon.CheckLastZeroBill();
                    RKSVGetFONLastZeroBillCheck();
                } else {
                    Utils.ShowMessage("Autom. Belegübermittlung nicht möglich!");
                }
            } catch (Exception Ex) {
                Log.LogError(Ex, "WebTouchInterop.RKSVCheckLastZero");
            }
        }

        /// <summary>
        /// Shows the most recent stored zero-bill check result from the local database. A result
        /// code of "0" gives the success style, any other code the danger style, and no row gives
        /// an info message.
        /// </summary>
        public void RKSVGetFONLastZeroBillCheck() {
            try {
                string alertText = string.Empty;
                string alertClass = WebTouchInterop.ALERT_INFO_CLASS;
                DataTable dtCheck = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.LastZeroBillCheckResult, DataBase.DatabaseType.LocaleDatabase);
                if (dtCheck.Rows.Count > 0) {
                    DataRow dr = dtCheck.Rows[0];
                    alertText = "Nullbeleg RechnungNr.: " + dr["ID_Invoice"].ToString();
                    alertText += "<br/>Datum: " + Convert.ToDateTime(dr["FONCheckDate"]).ToString("dd.MM.yyyy HH:mm");
                    alertText += "<br/>Ergebnis: " + dr["FONCheckResult"].ToString();
                    if (dr["FONCheckResultCode"].ToString() == "0") {
                        alertClass = WebTouchInterop.ALERT_SUCCESS_CLASS;
                    } else {
                        alertClass = WebTouchInterop.ALERT_DANGER_CLASS;
                    }

                } else {
                    alertText = "Es wurde keine autom. Belegprüfung durchgeführt";
                    alertClass = WebTouchInterop.ALERT_INFO_CLASS;
                }
                RunJavaScriptOnWebView(this, new InteropEventArgs("setLabelAlerts('lblFONLastCheckResult','" + alertText + "','" + alertClass + "');"));
            } catch (Exception Ex) {
                Log.LogError(Ex, "WebTouchInterop.RKSVGetFONLastZeroBillCheck");
            }
        }

        /// <summary>
        /// Queries the signature card state by serial number, with any "0x" removed. Nothing
        /// happens when no FONUserId is configured, so the label keeps its previous content.
        /// </summary>
        public void RKSVGetCertState() {
            try {
                if (GlobalVars.Setting.FONUserId.Length > 0) {
                    string ausgabe;
                    string alertClass;
                    FON fon = new FON();
                    fon.Init();
                    FONError posError;
                    posError = fon.SignatureCardState(GlobalVars.Setting.SerialNumberOfSignature.Replace("0x", ""));
                    // A fatal error shows its message as danger. Code "0" shows the result status
                    // as success. Any other code shows its message as info.
                    if (posError.IsFatal) {
                        alertClass = WebTouchInterop.ALERT_DANGER_CLASS;
                        ausgabe = posError.Message;
                    } else if (posError.Code == "0") {
                        alertClass = WebTouchInterop.ALERT_SUCCESS_CLASS;
                        ausgabe = fon.ErgebnisStatus.ToString();
                    } else {
                        alertClass = WebTouchInterop.ALERT_INFO_CLASS;
                        ausgabe = posError.Message;
                    }
                    RunJavaScriptOnWebView(this, new InteropEventArgs("setLabelAlerts('lblFONStateSEResult','" + ausgabe + "','" + alertClass + "');"));
                }
            } catch (Exception Ex) {
                Log.LogError(Ex, "WebTouchInterop.RKSVGetCertState");
            }
        }
        /// <summary>
        /// Queries the state of the configured POS identification number and shows it like the
        /// certificate state, with the same three-way styling. It is skipped when no FONUserId is
        /// configured.
        /// </summary>
        private void RKSVGetPosState() {
            try {
                string ausgabe;
                string alertClass = WebTouchInterop.ALERT_DANGER_CLASS;
                if (GlobalVars.Setting.FONUserId.Length > 0) {
                    FON fon = new FON();
                    fon.Init();
                    FONError posError;
                    posError = fon.PosState(GlobalVars.Setting.PosIdentificationNr);
                    if (posError.IsFatal) {
                        alertClass = WebTouchInterop.ALERT_DANGER_CLASS;
                        ausgabe = posError.Message;
                    } else if (posError.Code == "0") {
                        alertClass = WebTouchInterop.ALERT_SUCCESS_CLASS;
                        ausgabe = fon.ErgebnisStatus.ToString();
                    } else {
                        alertClass = WebTouchInterop.ALERT_INFO_CLASS;
                        ausgabe = posError.Message;
                    }
                    RunJavaScriptOnWebView(this, new InteropEventArgs("setLabelAlerts('lblFONStatePOSResult','" + ausgabe + "','" + alertClass + "');"));
                }
            } catch (Exception Ex) {
                Log.LogError(Ex, "WebTouchInterop.RKSVGetPosState");
            }
        }
        /// <summary>
        /// Asks for confirmation before creating the start receipt. The labels are refreshed even
        /// if the user cancels.
        /// </summary>
        public void RKSVStart() {
            try {
                if (Utils.ShowMessage(Messages.RKSV.START_QUERY, "", MessageBoxButtons.OKCancel, false, 0) == DialogResult.OK) {
                    GlobalVars.Billing.ZeroBillRequired = 4707387510509010947;
                    GlobalVars.Billing.CreateZeroBill(Billing.ReceiptCase.Start);
                }
                RKSVGetFiskaltrustState();
            } catch (Exception Ex) {
                Log.LogError(Ex, "WebTouchInterop.RKSVStart");
            }
        }
        /// <summary>
        /// Creates the closing receipt only after confirmation. Here the labels are refreshed only
        /// on OK.
        /// </summary>
        public void RKSVClose() {
            try {
                if (Utils.ShowMessage(Messages.RKSV.CLOSE_QUERY, "", MessageBoxButtons.OKCancel, false, 0) == DialogResult.OK) {
                    GlobalVars.Billing.ZeroBillRequired = 4707387510509010948;
                    GlobalVars.Billing.CreateZeroBill(Billing.ReceiptCase.Close);
                    RKSVGetFiskaltrustState();
                }
            } catch (Exception Ex) {
                Log.LogError(Ex, "WebTouchInterop.RKSVClose");
            }
        }
        /// <summary>
        /// Creates a monthly zero receipt immediately. In January a different ZeroBillRequired
        /// value is set before the same call. Both branches set NextMonthlyZeroBill to the 1st of
        /// the current month; for example, on the 17th, AddDays(1 - 17) gives the 1st.
        /// </summary>
        public void RKSVMonthlyReport() {
            try {
                if (DateTime.Today.Month == 1) {
                    // jahresbericht
                    GlobalVars.Billing.ZeroBillRequired = 4707387510509010950;
                    GlobalVars.Billing.NextMonthlyZeroBill = DateTime.Today.AddDays(1 - DateTime.Today.Day);
                    GlobalVars.Billing.CreateMonthlyZeroBill(true);
                } else {
                    // monatsbericht
                    GlobalVars.Billing.ZeroBillRequired = 4707387510509010949;
                    GlobalVars.Billing.NextMonthlyZeroBill = DateTime.Today.AddDays(1 - DateTime.Today.Day);
                    GlobalVars.Billing.CreateMonthlyZeroBill(true);
                }
                RKSVGetFiskaltrustState();
            } catch (Exception Ex) {
                Log.LogError(Ex, "WebTouchInterop.RKSVMonthlyReport");
            }
        }
        /// <summary>
        /// Exports signing data for a "yyyy-MM-dd" range only while the signing service is
        /// connected. A badly formatted date throws and is logged.
        /// </summary>
        public void RKSVExport(string StartDate, string EndDate) {
            try {
                if (GlobalVars.Billing.FiskalTrustConnected()) {
                    DateTime tmpStartDate = DateTime.ParseExact(StartDate, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    DateTime tmpEndDate = DateTime.ParseExact(EndDate, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    string backupJson = GlobalVars.WebTransfer.BackupRKSVJson(tmpStartDate, tmpEndDate);
                    if (!string.IsNullOrEmpty(backupJson)) {
                        // The returned string is passed to Process.Start, which opens it as a file
                        // or document with its associated program.
                        Process.Start(backupJson);
                    }
                }
            } catch (Exception Ex) {
                Log.LogError(Ex, "WebTouchInterop.RKSVExport");
            }
        }
        /// <summary>
        /// After confirmation, reports the card reader state in the connection label. A state other
        /// than the four handled leaves "-" in danger style. This method has no exception handling
        /// of its own.
        /// </summary>
        public void RKSVCheckCard() {
            if (Utils.ShowMessage("Beim Testen der Karte wird der Fiskaltrustdienst vom Leser getrennt.\nBitte warten Sie nach dem Testen mindestens eine Minute\nbevor Sie die nächste Rechnung erstellen.\nOder Starten Sie den Fiskaltrust Dienst neu.\nWollen Sie den Test durchführen?", "RKSV", MessageBoxButtons.OKCancel, false, 0) == DialogResult.OK) {
                string alertText = "-";
                string alertClass = ALERT_DANGER_CLASS;
                FiskalTrust.CardState cardState = GlobalVars.Billing.FiskaltrustCardState();
                if (cardState == FiskalTrust.CardState.ServiceNotRunning) {
                    alertText = "Fiskaltrustdienst nicht erreichbar";
                    alertClass = ALERT_DANGER_CLASS;
                } else if (cardState == FiskalTrust.CardState.NoReaderFound) {
                    alertText = "Es ist kein Leser angeschlossen";
                    alertClass = ALERT_DANGER_CLASS;
                } else if (cardState == FiskalTrust.CardState.NoCardFound) {
                    alertText = "Es wurde keine Karte im Leser gefunden";
                    alertClass = ALERT_DANGER_CLASS;
                } else if (cardState == FiskalTrust.CardState.OK) {
                    alertText = "Im Leser wurde eine Karte mit SerienNr.:" + GlobalVars.Setting.SerialNumberOfSignature + " gefunden";
                    alertClass = ALERT_SUCCESS_CLASS;
                }
                RunJavaScriptOnWebView(this, new InteropEventArgs("setLabelAlerts('lblFiskalTrustState','" + alertText + "','" + alertClass + "');"));
            }

        }
        /// <summary>
        /// Loads cash book entries for a "yyyy-MM-dd" range and sends them to the page as JSON
        /// before rendering.
        /// </summary>
        public void GetCashbook(string StartDate, string EndDate) {
            try {
                DateTime tmpStartDate;
                DateTime tmpEndDate;
                if (string.IsNullOrEmpty(StartDate)) {
                    // The default start is the 1st of the previous month; on 17 March, for
                    // example, it is 1 February. The default end is today.
                    StartDate = DateTime.Today.AddDays(1 - DateTime.Today.Day).AddMonths(-1).ToString("yyyy-MM-dd");
                }
                if (string.IsNullOrEmpty(EndDate)) {
                    EndDate = DateTime.Today.ToString("yyyy-MM-dd");
                }
                tmpStartDate = DateTime.ParseExact(StartDate, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                tmpEndDate = DateTime.ParseExact(EndDate, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                entity.Cashbook cashbook = new entity.Cashbook {
                    StartDate = tmpStartDate,
                    EndDate = tmpEndDate
                };
                cashbook.GetData();
                string json = JsonConvert.SerializeObject(cashbook, _jsonSerializerSettings);
                RunJavaScriptOnWebView(this, new InteropEventArgs("setCashbook(" + json + ");renderCashbook();"));
            } catch (Exception Ex) {
                Log.LogError(Ex, "WebTouchInterop.GetCashbook");
            }
        }
        /// <summary>
        /// Saves one cash book record under the current user. The double amounts are cast to
        /// decimal and the fifth argument is fixed at 0. Parse or save errors are not caught here.
        /// </summary>
        public void SaveCashbook(int CashbookId, string RecordDate, string RecordDesc, double Amount, double Tax) {
            DateTime tmpRecordDate = DateTime.ParseExact(RecordDate, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            GlobalVars.WebTransfer.UpdateCashBook(CashbookId, tmpRecordDate, RecordDesc, (decimal)Amount, 0, (decimal)Tax, GlobalVars.CurrentUser.UserName);
        }

        /// <summary>
        /// Opens the journal view from the start date of the open day close up to now.
        /// </summary>
        private void LoadJournal() {
            try {
                string startDate = GlobalVars.WebTransfer.OpenDayClose;
                object oTest = GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.JournalStartDate(startDate));
                DateTime tmpStartDate;
                // With no stored start date, 1900-01-01 is used so the journal covers all records.
                if (oTest == null || Convert.IsDBNull(oTest) || oTest.ToString() == "") {
                    tmpStartDate = new DateTime(1900, 1, 1);
                } else {
                    tmpStartDate = Convert.ToDateTime(oTest);
                }
                // Both bounds are sent in a sortable "yyyy-MM-ddTHH:mm:ss" form.
                RunJavaScriptOnWebView(this, new InteropEventArgs("openJournal('" + tmpStartDate.ToString("yyyy-MM-ddTHH:mm:ss") + "','" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + "');"));
            } catch (Exception Ex) {
                Log.LogError(Ex, "WebTouchInterop.LoadJournal");
            }

        }
    }
}
