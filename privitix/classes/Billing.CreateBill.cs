/*
 * Turns the current cart into a stored, signed and printed invoice, and holds the signing helpers
 * and two cart utilities that go with it. CreateBill checks the user, the database, the payment
 * balance and voucher connectivity. It then builds one batch of SQL from the cart (header, items,
 * employee support, payments, request data) and runs it against the local database in a single
 * call. Signing, printing, table booking and cleanup happen only after that call returns. Each
 * signing method drives the shared _ftE131 object in a fixed order: Init when not connected,
 * Reset, add charge and pay items, SignReceipt, then SaveSignatureData, which reads the signature
 * that SignReceipt left on _ftE131. The receipt state from signing feeds FiskalTrustStateWarning,
 * which can set _fiskalTrustTryZeroBill for FiskalTrustRetryZeroBill to act on at the end of the
 * same bill.
 */
using cardsandkeys;
using privitix.classes.entity;
using Privitix.Languages;
using Microsoft.VisualBasic;
using Newtonsoft.Json;
using PdfSharp;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace privitix.classes
{
    public partial class Billing
    {
        /// <summary>
        /// Returns true once the invoice batch has executed. Failures in signing, printing or
        /// booking after that point are logged and do not turn the result back to false. Returns
        /// false on any refusal before the save. AmountOnCard is passed on to SaveAmountOnCard.
        /// CreateCollection skips the dispensing system and forces synchronous printing.
        /// PrinterName may be replaced by the payment-specific printer. The body reads the
        /// m_forceBilling field to decide whether to force billing.
        /// </summary>
        public bool CreateBill(decimal AmountOnCard = 0, bool ToInfoForm = true, bool CreateCollection = false, string PrinterName = null
            , bool ForceBill = false)
        {
            Log.TrackEventStart("Billing.CreateBill");
            // This refusal and its return sit before the try block, so the finally cleanup does
            // not run here. Nothing has been changed yet at this point: RunningBill, the cursor
            // and the cart are still untouched.
            if (GlobalVars.Setting.CheckUserBeforeBilling && GlobalVars.Setting.lock_cashier && string.IsNullOrEmpty(GlobalVars.Setting.DatabaseUser))
            {
                MessageBox.Show("Aktuell ist kein Benutzer angemeldet.\nDie Rechnung kann nicht erstellt werden."
                    , "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            // The monthly zero bill is created before the invoice number is read below, and only
            // when billing is not forced.
            if (!m_forceBilling)
            {
                CreateMonthlyZeroBill(false);
            }
            // Clears the retry request so that FiskalTrustRetryZeroBill near the end acts only if
            // FiskalTrustStateWarning sets it again during this bill.
            _fiskalTrustTryZeroBill = false;
            bool result = false;
            // One database timestamp is taken per call. The header and signing of every repeated
            // pass reuse it, and so does the code receipt.
            DateTime soldDate = Utils.DatabaseTime();
            Cursor.Current = Cursors.WaitCursor;
            GlobalVars.Action();
            LastBillingAction = DateTime.Now;
            int? employeeId = null;
            // A cart redirected to another POS number (any value above 0) takes its invoice number
            // from that number's sequence. Otherwise the next regular number is used.
            int redirectPosNr = _cart.PosNrRedirect;
            long invoiceNr = NextInvoiceNumber;
            if (redirectPosNr > 0){
                invoiceNr = NextInvoiceNumberByPosNr(redirectPosNr);
            }
            Display?.Invoke(this, new cardsandkeys.DisplayEventArgs("Rechnung:" + invoiceNr.ToString()));
            System.Text.StringBuilder stbSQL = new System.Text.StringBuilder();
            // Starts as true so that the check before saving passes when no dispensing system is
            // involved.
            bool bSendToDispensingSystemSucceed = true;
            try
            {
                // This check is inside the try block, so the finally block still closes
                // connections, resets the cursor and clears RunningBill after this return.
                if (!GlobalVars.DataBase.ConnectionIsValid())
                {
                    MessageBox.Show(Resources.Error_NoDatabaseConnection, "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }
                if (GlobalVars.Customer.Exists)
                {
                    // A non-null employeeId later triggers preorder deletion for each sold item.
                    // It is also written into the invoice header.
                    employeeId = Convert.ToInt32(GlobalVars.Customer.EmployeeData["ID_Person"]);
                }
                TransactionNr = "";
                // RunningBill stays true for the whole run. The finally block clears
                // GlobalVars.Billing.RunningBill on every exit from the try block.
                RunningBill = true;
                // The cart is aggregated before CalculateTotal, so the totals checked next are
                // computed from the merged items.
                _cart.RemoveWeightProductionInfo();
                _cart.AggregateCartItems();
                CalculateTotal();
                // FinalTotal must be exactly zero. Any remainder, positive or negative, means
                // payments and sale do not match, and the bill is refused before anything is
                // written.
                if (FinalTotal != 0)
                {
                    Utils.ShowMessage("Die Rechnung kann nicht verbucht werden,\n da die Zahlung nicht mit mit dem Verkauf übereinstimmt!");
                    return false;
                }

                if (GlobalVars.Setting.CreateVoucher)
                {
                    // A web connection is required when vouchers are handed out, redeemed or used
                    // as payment. Mobile hosts refuse without showing a message.
                    if (_voucherHandOutList.Count() > 0 || _voucherRedeemedList.Count() > 0 || _cart.Payments.Where(q => q.IsVoucher).Count() > 0)
                    {
                        if (!GlobalVars.WebTransfer.IsConnected())
                        {
                            if (!GlobalVars.Setting.IsMobileHost)
                            {
                                Utils.ShowMessage(Resources.Error_InternetConnectionRequiredForVoucher);
                            }
                            return false;
                        }
                    }
                }

                // && binds tighter than ||. The bill proceeds when Total is nonzero, or when the
                // billing total is zero and there is sale data or at least one payment. Example:
                // Total 0 with one sale row proceeds; Total 0 with no sale rows and no payments
                // goes to the else branch, which logs the cart and returns false.
                if (Total != 0 || GlobalVars.Billing.Total==0 && (GlobalVars.DataBase.SaleDataCount > 0 || _cart.Payments.Count>0))
                {
                    // Each pass writes one complete invoice. The last pass does the table cleanup;
                    // earlier passes take a new invoice number and a fresh SQL buffer at their
                    // end. With m_billrepeater at 0 or below the body never runs and result stays
                    // false.
                    for (int i = 1; i <= m_billrepeater; i++)
                    {
                        Display?.Invoke(this, new cardsandkeys.DisplayEventArgs("Rechnung Schank:" + invoiceNr.ToString()));
                        if (!CreateCollection && GlobalVars.Setting.UseDispensingSystem)
                        {
                            // The dispensing system receives a copy of the item list. Waiting
                            // happens on the UI thread by pumping window messages every 10 ms
                            // until the task finishes.
                            Task<bool> taskSend = SendToDispensingSystemAsync(_cart.Items.ToList());
                            taskSend.ContinueWith(task =>
                            {
                                bSendToDispensingSystemSucceed = task.Result;
                            });
                            while (!taskSend.IsCompleted)
                            {
                                System.Windows.Forms.Application.DoEvents();
                                Thread.Sleep(10);
                            }
                            // The outcome is taken from the task status, so a faulted or cancelled
                            // task counts as failure. Result is only read after a run to
                            // completion.
                            bSendToDispensingSystemSucceed = taskSend.Status == TaskStatus.RanToCompletion && taskSend.Result;

                            // Without forced billing, a failed dispensing send ends the call with
                            // false. Invoices saved by earlier passes stay saved.
                            if (!bSendToDispensingSystemSucceed && !m_forceBilling)
                            {
                                return false;
                            }
                        }



                        Display?.Invoke(this, new cardsandkeys.DisplayEventArgs("Rechnung start:" + invoiceNr.ToString()));
                        if (!GlobalVars.Setting.UseDispensingSystem || bSendToDispensingSystemSucceed || m_forceBilling)
                        {
                            SaveAmountOnCard(invoiceNr, AmountOnCard);

                            // In training mode the header is written with pay type 9 instead of 0.
                            int payType = GlobalVars.Setting.TrainingModeIsActive ? 9 : 0;
                            SetTableCustomer(true);
                            // The header goes first in the batch, followed by the open-table SQL.
                            // The statements below are appended after it in this order.
                            stbSQL.Append(
                                GlobalVars.SQLCommand.InvoiceHeader(invoiceNr, payType, soldDate, employeeId, m_tableid, m_tip, m_total, m_pax, _cart.Uid)
                                );
                            stbSQL.Append(_openTableSQL);
                            SetVoucherRedeemInfo(invoiceNr);

                            if (m_customerReceipt != string.Empty || m_merchantReceipt != string.Empty)
                            {
                                stbSQL.Append(
                                    GlobalVars.SQLCommand.InvoiceTerminalReciept(invoiceNr, m_customerReceipt, m_merchantReceipt, m_transactionId)
                                    );
                            }
                            // Voucher products must get their codes before the item loop below,
                            // because the code is written into ProductionInfo and the description
                            // that InvoiceProductSold stores. The amount is parsed from the typed
                            // text with de-AT formatting, so "25,50" gives 25.50. Text that fails
                            // to parse leaves 0 and creates no voucher.
                            foreach (var item in _cart.Items.Where(q => q.ID_Sell == GlobalVars.Setting.VoucherProductId && q.SellType == DEFAULT_SELL_TYPE).ToList())
                            {
                                decimal voucherValue = 0;
                                decimal.TryParse(item.TextEntered, NumberStyles.Any, new CultureInfo("de-AT"), out voucherValue);
                                if (voucherValue != 0)
                                {
                                    string code = GlobalVars.WebTransfer.CreateVoucher(invoiceNr, voucherValue);
                                    _voucherHandOutList.Add(new Voucher(code, voucherValue, voucherValue));
                                    item.ProductionInfo = code;
                                    item.Description += " (" + code + ")";
                                }
                            }

                            // One sold-product statement is added per cart item. For employees
                            // with preorders enabled, DeletePreorder is called for each item's
                            // ID_Sell while the batch is being built, before the batch runs.
                            foreach (var item in _cart.Items)
                            {
                                stbSQL.Append(
                                    GlobalVars.SQLCommand.InvoiceProductSold(item)

                                    );
                                if (employeeId != null && GlobalVars.Setting.HasPreorder)
                                {
                                    DeletePreorder(GlobalVars.Customer.IdentityNr, Convert.ToInt32(item.ID_Sell));
                                }
                            }
                            // Employee support is written only for a known customer, and only when
                            // support and tax support do not sum to zero.
                            if (GlobalVars.Customer.Exists && GlobalVars.Billing.SupportTotal + GlobalVars.Billing.TaxSupportTotal != 0)
                            {
                                stbSQL.Append(
                                    GlobalVars.SQLCommand.InvoiceEmployeeSupport(SupportTotal, TaxSupportTotal)
                                    );
                            }
                            foreach (var item in _cart.Payments)
                            {
                                stbSQL.Append(
                                    GlobalVars.SQLCommand.InvoicePayments(item.Id, item.Amount)
                                    );
                            }
                            // SetSaleNr is appended after every invoice row has been appended, and
                            // before the optional request and table statements.
                            stbSQL.Append(GlobalVars.SQLCommand.SetSaleNr());
                            if (RequestNumber.Length > 0 || RequestNote.Length > 0)
                            {
                                stbSQL.Append(
                                    GlobalVars.SQLCommand.InvoiceContactRequestNrs(
                                        RequestNumber, RequestDate, RequestNote)
                                    );
                            }
                            // DateTime.Today.AddDays(-1) is midnight at the start of yesterday. At
                            // 10:00 today, a table booking from yesterday at 23:00 still gets its
                            // last action confirmed.
                            if (LastTableDoBooking > System.DateTime.Today.AddDays(-1))
                            {
                                stbSQL.Append("\n" + GlobalVars.SQLCommand.ConfirmLastTableAction);
                            }

                            Display?.Invoke(this, new cardsandkeys.DisplayEventArgs("Rechnung wird gespeichert:" + invoiceNr.ToString()));
                            // The whole batch is wrapped into one try/catch SQL block and sent in
                            // a single call. If that call throws, control jumps to the outer catch
                            // and nothing after it runs for this pass.
                            string invoiceSQLCode = GlobalVars.SQLCommand.CreateTryCatchBlock(stbSQL.ToString(), 5);
                            Log.TrackEventStart("Billing.CreateBill.SaveToDB");
                            var dbStart = DateTime.Now;
                            GlobalVars.DataBase.ExecuteNonQuery(invoiceSQLCode, DataBase.DatabaseType.LocaleDatabase, 300);
                            // The backup and the cart Uid are cleared only after the save. A
                            // repeated pass therefore writes its header with a new Uid.
                            ClearCartDataBackup();
                            _cart.ResetUid();
                            Display?.Invoke(this, new cardsandkeys.DisplayEventArgs("Rechnung:" + invoiceNr.ToString() + " gespeichert"));
                            var dbDuration = DateTime.Now - dbStart;
                            Log.TrackEventEnd("Billing.CreateBill.SaveToDB",
                                new Dictionary<string, string> { { "InvoiceNr", invoiceNr.ToString() } });
                            // From here on result stays true. Sign catches its own errors, and the
                            // later block catches everything else after the save.
                            result = true;
                            // Signing uses the cart items and payments that were just saved. The
                            // code receipt below reads the signature that Sign left on _ftE131.
                            Sign(invoiceNr, soldDate);
                            if (GlobalVars.Setting.HasBlueCodePayment)
                            {
                                _blueCodeReceipt = _cart.GetBlueCodeReceipt(invoiceNr, soldDate, TransactionId, _ftE131.RKSVSignature);
                            }
                            Display?.Invoke(this, new cardsandkeys.DisplayEventArgs("Rechnung:" + invoiceNr.ToString() + " signiert"));
                            LastSavedInvoiceNr = invoiceNr;
                            if (!GlobalVars.Setting.IsMobileHost)
                            {
                                ResetLastTableBooking();
                            }
                            try
                            {
                                // Redeemed vouchers are decreased online only after the invoice is
                                // stored under invoiceNr.
                                foreach (var voucherData in _voucherRedeemedList)
                                {
                                    GlobalVars.WebTransfer.DecreaseVoucher(invoiceNr, voucherData.Code, voucherData.Value);
                                }
                                Task.Run(() => SendRefresh());
                                // The broker text is joined with the HTML entity &#10132;. It
                                // holds the user, then the customer contact code or the table
                                // description when present, then the total formatted like
                                // 1,234.50.
                                _messageBrokerText = GlobalVars.Setting.DatabaseUser + "&#10132;";
                                if (GlobalVars.Customer.Exists)
                                {
                                    _messageBrokerText += GlobalVars.Customer.EmployeeData["ContactCode"].ToString()
                                    + "&#10132;" + GlobalVars.Billing.Total.ToString("#,##0.00");
                                }
                                else if (GlobalVars.Billing.TableId != 0)
                                {
                                    _messageBrokerText += "Tisch: " + m_tabledesc + "&#10132;" + GlobalVars.Billing.Total.ToString("#,##0.00");
                                }
                                else
                                {
                                    _messageBrokerText += GlobalVars.Billing.Total.ToString("#,##0.00");
                                }
                                _messageBrokerText += " abgerechnet";
                                // When the caller gives no printer, a printer chosen by payment
                                // type takes its place.
                                if (string.IsNullOrEmpty(PrinterName) && !string.IsNullOrEmpty(m_changePrinterByPayment))
                                {
                                    PrinterName = m_changePrinterByPayment;
                                }
                                // The receipt is printed twice when any payment's Id is in the
                                // configured print-twice list.
                                m_printTwice= _cart.Payments.Count > 0 && _cart.Payments.Where(q => GlobalVars.Setting.PaymentCategoriesToPrintTwiceList.Contains(q.Id)).Count()>0;

                                // Collections, repeated bills and redirected bills print
                                // synchronously, so each print finishes before the next pass
                                // changes the invoice number. A single plain bill prints on a
                                // background task.
                                if (CreateCollection || m_billrepeater > 1 || redirectPosNr > 0)
                                {
                                    SetCurrentInvoicePrintInfos(PrinterName, redirectPosNr);
                                    PrintCurrentInvoice(PrinterName,redirectPosNr, CreateCollection);
                                }
                                else
                                {
                                    SetCurrentInvoicePrintInfos(PrinterName, redirectPosNr);
                                    Task.Run(() => PrintCurrentInvoiceAsync(PrinterName,redirectPosNr, CreateCollection));
                                }
                                // Production slips print once, on the last pass only.
                                if (i == m_billrepeater)
                                {
                                    PrintProductionAsync(SetProductionPrintData());
                                }
                                if (m_loss)
                                {
                                    PrintLoss(false);
                                }
                                Display?.Invoke(this, new cardsandkeys.DisplayEventArgs("Rechnung:" + invoiceNr.ToString() + " gedruckt"));

                                SetBookedSalesRedeemed();
                                m_sale.GetSaleChildCode();
                                // Only the last pass books the table, closes the order, clears the
                                // bill and sends the broker message and totals. The earlier passes
                                // continue with a new invoice number.
                                if (i == m_billrepeater)
                                {
                                    if (GlobalVars.Setting.PaymentBookOnTable && m_soldcategory == SoldCategory.Verkauf)
                                    {
                                        if (m_tableid != 0 || GlobalVars.Customer.Exists)
                                        {
                                            // The booking task is awaited with the same
                                            // message-pumping loop used for the dispensing system.
                                            Task<bool> taskBook = TableBookAsync(GlobalVars.Customer.Exists, BookingStatus.TodoBoardOnly);
                                            bool _taskResult = false;
                                            taskBook.ContinueWith(task =>
                                            {
                                                _taskResult = task.Result;
                                            });
                                            while (!taskBook.IsCompleted)
                                            {
                                                System.Windows.Forms.Application.DoEvents();
                                                Thread.Sleep(10);
                                            }


                                        }
                                    }

                                    CloseTableOrder();
                                    DeleteBill(false);
                                    // FiskalTrustStateWarning may set _fiskalTrustTryZeroBill.
                                    // FiskalTrustRetryZeroBill, called a few steps later, reads
                                    // it, so this order must stay.
                                    FiskalTrustStateWarning();
                                    MessageBroker.SendMessage(_messageBrokerText, GlobalVars.Setting.MessageBrokerTimeToLiveSendInvoice);
                                    GlobalVars.WebTransfer.SendTotalsAsync();
                                }
                                else
                                {
                                    // Without a fresh buffer the next pass would re-run the
                                    // statements of the invoice just saved.
                                    stbSQL = new System.Text.StringBuilder();
                                    invoiceNr = redirectPosNr > 0 ? NextInvoiceNumberByPosNr(redirectPosNr) : NextInvoiceNumber;
                                }
                                GlobalVars.Billing.Total = CalculateTotal();
                                GlobalVars.SetLastTableAction();
                                FiskalTrustRetryZeroBill();
                                m_lastBill = DateTime.Now;
                            }
                            catch (Exception ex)
                            {
                                // Failures after the save are only logged. The invoice stays
                                // stored and the method still returns true.
                                Log.LogError(ex, "Billing.CreateBill.AfterCommit", true);
                            }
                        }
                    }
                }
                else
                {
                    result = false;
                    // The full cart JSON is logged so the rejected bill can be inspected.
                    Log.LogError($"Rechnung konnte nicht verbucht werden:JSON:{_cart.ToJson()}", "Billing.CreateBill.AfterCommit", true);
                }
                Log.TrackEventEnd("Billing.CreateBill",
                    new Dictionary<string, string> { { "InvoiceNr", invoiceNr.ToString() } });
                return result;
            }
            catch (Exception ex)
            {
                // On NFC setups the error text is also shown on the customer display, without its
                // first four characters. Any display failure is ignored.
                if (GlobalVars.Setting.CardType.ToLower() == "nfc")
                {
                    try
                    {
                        GlobalVars.Display.EpsonDisplay.ClearDisplay();
                        GlobalVars.Display.DisplayLine(ex.Message.Substring(4));
                    }
                    catch
                    {
                    }
                }

                MessageBox.Show(ex.Message, Resources.Error_Message + "Rechnung erstellen");
                // The quickinformacr card type logs with a false flag; every other type logs with
                // true.
                if (GlobalVars.Setting.CardType == "quickinformacr")
                {
                    Log.LogError(ex, "Billing CreateBill", false);
                }
                else
                {
                    Log.LogError(ex, "Billing CreateBill", true);
                }
                // result can already be true here when the failure happened after the batch
                // executed but outside the inner try, for example while building the code receipt.
                return result;
            }
            finally
            {
                // Runs on every exit from the try block, including early returns. It closes
                // connections, restores the cursor and the Menu billing mode, clears RunningBill
                // and resets the cart Uid again.
                GlobalVars.DataBase.CloseConnections();
                Cursor.Current = Cursors.Default;
                GlobalVars.Billing.RunningBill = false;
                GlobalVars.Billing.CurrentBillingMode = BillingMode.Menu;
                _cart.ResetUid();
            }
        }
        #region Fiskaltrust
        /// <summary>
        /// A missing signing object counts as not connected.
        /// </summary>
        public bool FiskalTrustConnected()
        {
            if (_ftE131 == null)
            {
                return false;
            }
            return _ftE131.Connected;
        }
        /// <summary>
        /// Sends a fixed echo text and returns the service's answer. Returns false when no signing
        /// object exists.
        /// </summary>
        public bool FiskalTrustEcho()
        {
            if (_ftE131 == null)
            {
                return false;
            }
            return _ftE131.Echo("HALLO FISKALTRUST");
        }
        /// <summary>
        /// Both a missing object and a lost connection report ServiceNotRunning without querying
        /// the card.
        /// </summary>
        public FiskalTrust.CardState FiskaltrustCardState()
        {
            if (!FiskalTrustConnected())
            {
                return FiskalTrust.CardState.ServiceNotRunning;
            }
            return _ftE131.GetCardState();
        }
        /// <summary>
        /// Does nothing unless RunFiskaltrust is set. Init receives 128 * 512 = 65536 when not
        /// connected. Reset clears items left from an earlier receipt before this cart's items and
        /// payments are added. Employee support is added as a payment item next to the real
        /// payments.
        /// </summary>
        public void Sign(long InvoiceNr, System.DateTime SoldDate)
        {
            try
            {
                if (GlobalVars.Setting.RunFiskaltrust)
                {
                    var stsart = DateTime.Now;
                    Log.LogInfo("FiskaltrustSign", "Billing");
                    Log.TrackEventStart("Billing.Sign");
                    if (!_ftE131.Connected)
                    {
                        _ftE131.Init(128 * 512);
                    }
                    if (_ftE131.Connected)
                    {
                        _ftE131.Reset();
                        foreach (CartItem item in _cart.Items)
                        {
                            _ftE131.AddChargeItemValues(item.Pieces, item.Total, item.Description, item.Tax);
                        }
                        if (SupportTotal != 0)
                        {
                            _ftE131.AddPayItemValues(SupportTotal, "Stützung", 0x4154000000000000);
                        }
                        foreach (var item in _cart.Payments)
                        {
                            _ftE131.AddPayItemValues(item.Amount, item.Description, 0x4154000000000000);
                        }
                        // Training mode overrides every category. Otherwise, a category value from
                        // 90 to 99 signs with one case in its own test. Verkauf, Gegenbuchen and
                        // Nachbuchen sign with another case, and categories that match neither of
                        // those three fall to the else case.
                        if (GlobalVars.Setting.TrainingModeIsActive)
                        {
                            _ftE131.SignReceipt(InvoiceNr, 0x4154000000020000);
                        }
                        else
                        {
                            if ((int)m_soldcategory >= 90 && (int)m_soldcategory < 100)
                            {
                                _ftE131.SignReceipt(InvoiceNr, 0x4154000000040000);
                            }
                            if (m_soldcategory == SoldCategory.Verkauf || m_soldcategory == SoldCategory.Gegenbuchen || m_soldcategory == SoldCategory.Nachbuchen)
                            {
                                _ftE131.SignReceipt(InvoiceNr, 0x4154000000000000);
                            }
                            else
                            {
                                _ftE131.SignReceipt(InvoiceNr, 0x415400000000000E);
                            }
                        }
                        // % 256 keeps the low byte of the receipt state, so a state of 0x0102
                        // stores 2.
                        m_zeroBillRequired = _ftE131.ReceiptState % 256;
                        Log.LogInfo("FiskaltrustSign.Finished", "Billing");
                        // Only a non-empty signature is saved. A receipt that fails to sign leaves
                        // no signature row.
                        SaveSignatureData(InvoiceNr);
                    }
                    var signDuration = DateTime.Now - stsart;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.Sign", true);
            }
            finally
            {
                Log.TrackEventEnd("Billing.Sign",
                    new Dictionary<string, string> { { "Sign", "-" } });
            }
        }
        /// <summary>
        /// Re-signs stored invoices from a three-table result: headers, items and payments, matched
        /// by ID_Invoice. Invoices with a zero total are skipped. The reference is the invoice
        /// number divided by MaxInvoiceNumber with no decimals, so with 1000000 the invoice 3000125
        /// gives "3". Each invoice is signed with its stored date.
        /// </summary>
        public void SignAllInvoicesNotSigned()
        {
            try
            {
                if (GlobalVars.Setting.RunFiskaltrust)
                {
                    Log.TrackEventStart("Billing.SignAllInvoicesNotSigned");
                    bool zeroBillRequired = false;
                    if (!_ftE131.Connected)
                    {
                        _ftE131.Init(128 * 512);
                    }
                    _ftE131.Reset();
                    long invoiceNr = 0;
                    if (_ftE131.Connected)
                    {
                        DataSet ds = GlobalVars.DataBase.ExecuteGetDataSet(GlobalVars.SQLCommand.InvoicesNotSigned);
                        if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow row in ds.Tables[0].Rows)
                            {
                                if (Convert.ToDecimal(row["InvoiceTotal"]) != 0)
                                {
                                    invoiceNr = Convert.ToInt64(row["ID_Invoice"]);
                                    System.DateTime soldDate = Convert.ToDateTime(row["InvoiceDate"]);
                                    string reference;
                                    reference = (invoiceNr / GlobalVars.Setting.MaxInvoiceNumber).ToString("0");
                                    // Reset before each invoice stops items of the previous
                                    // invoice from leaking into this receipt.
                                    _ftE131.Reset();
                                    foreach (DataRow artikel in ds.Tables[1].Select("ID_Invoice=" + invoiceNr.ToString()))
                                    {
                                        _ftE131.AddChargeItemValues(Convert.ToDecimal(artikel["Pieces"]), Convert.ToDecimal(artikel["spprice"]), artikel["MenueDesc"].ToString(), Convert.ToDecimal(artikel["Tax"]));
                                    }
                                    foreach (DataRow artikel in ds.Tables[2].Select("ID_Invoice=" + invoiceNr.ToString()))
                                    {
                                        _ftE131.AddPayItemValues(Convert.ToDecimal(artikel["amount"]), artikel["PaymentCategoryDesc"].ToString(), 0x4154000000000000);
                                    }
                                    _ftE131.SignReceipt(invoiceNr, 0x0000800000000000, reference, soldDate);
                                    // An empty signature after the first attempt triggers a second
                                    // signing with a different case. It also marks that one zero
                                    // bill must follow the loop.
                                    if (string.IsNullOrEmpty(_ftE131.RKSVSignature))
                                    {
                                        _ftE131.SignReceipt(invoiceNr, 0x0000000000010000, reference, soldDate);
                                        zeroBillRequired = true;
                                    }
                                    SaveSignatureData(invoiceNr);
                                }
                            }
                            // At most one zero bill is created, however many invoices needed the
                            // fallback.
                            if (zeroBillRequired)
                            {
                                ZeroBillRequired = (long)ReceiptStates.Null;
                                CreateZeroBill(ReceiptCase.Null);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.SignAllInvoicesNotSigned", true);
            }
            finally
            {
                Log.TrackEventEnd("Billing.SignAllInvoicesNotSigned",
                    new Dictionary<string, string> { { "SignAllInvoicesNotSigned", "-" } });
            }
        }
        /// <summary>
        /// Builds the receipt for one invoice from its database rows, the same way as
        /// SignAllInvoicesNotSigned. It signs with a single case, with no second attempt and no
        /// zero bill. Errors are only logged.
        /// </summary>
        public void SignInvoiceAfterCreation(long InvoiceNumber)
        {
            try
            {
                if (GlobalVars.Setting.RunFiskaltrust)
                {
                    if (!_ftE131.Connected)
                    {
                        _ftE131.Init(128 * 512);
                    }
                    _ftE131.Reset();
                    if (_ftE131.Connected)
                    {
                        DataSet ds = GlobalVars.DataBase.ExecuteGetDataSet(GlobalVars.SQLCommand.InvoicesNotSignedByInvoiceNumber(InvoiceNumber));
                        if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow row in ds.Tables[0].Rows)
                            {
                                if (Convert.ToDecimal(row["InvoiceTotal"]) != 0)
                                {
                                    System.DateTime soldDate = Convert.ToDateTime(row["InvoiceDate"]);
                                    string reference;
                                    reference = (InvoiceNumber / GlobalVars.Setting.MaxInvoiceNumber).ToString("0");
                                    _ftE131.Reset();
                                    foreach (DataRow artikel in ds.Tables[1].Select("ID_Invoice=" + InvoiceNumber.ToString()))
                                    {
                                        _ftE131.AddChargeItemValues(Convert.ToDecimal(artikel["Pieces"]), Convert.ToDecimal(artikel["spprice"]), artikel["MenueDesc"].ToString(), Convert.ToDecimal(artikel["Tax"]));
                                    }
                                    foreach (DataRow artikel in ds.Tables[2].Select("ID_Invoice=" + InvoiceNumber.ToString()))
                                    {
                                        _ftE131.AddPayItemValues(Convert.ToDecimal(artikel["amount"]), artikel["PaymentCategoryDesc"].ToString(), 0x4154000000000000);
                                    }
                                    _ftE131.SignReceipt(InvoiceNumber, 0x4154000000000000, reference, soldDate);
                                    SaveSignatureData(InvoiceNumber);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.SignInvoiceAfterCreation", true);
            }
        }
        /// <summary>
        /// Signs a receipt with no charge or pay items, using the given zero-receipt case. It
        /// stores the low byte of the resulting state exactly as Sign does.
        /// </summary>
        public void SignZero(long InvoiceNr, System.DateTime SoldDate, ReceiptCase zeroType)
        {
            try
            {
                if (GlobalVars.Setting.RunFiskaltrust)
                {
                    if (!_ftE131.Connected)
                    {
                        _ftE131.Init(128 * 512);
                    }
                    _ftE131.Reset();
                    _ftE131.SignReceipt(InvoiceNr, (long)zeroType);
                    m_zeroBillRequired = _ftE131.ReceiptState % 256;
                    SaveSignatureData(InvoiceNr);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.Sign", true);
            }
        }
        /// <summary>
        /// Writes the signature data currently held by _ftE131, so it must be called right after
        /// SignReceipt for the same invoice. Database errors are logged with the invoice number and
        /// are not rethrown.
        /// </summary>
        private void SaveSignatureData(long InvoiceNr)
        {
            try
            {
                if (!string.IsNullOrEmpty(_ftE131.RKSVSignature))
                {
                    string sql = GlobalVars.SQLCommand.SaveSignatureData(InvoiceNr, _ftE131);
                    GlobalVars.DataBase.ExecuteNonQuery(sql);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, $"Billing.SaveSignatureData: {InvoiceNr.ToString()}", true);
            }
        }
        /// <summary>
        /// Shows at most one signing-state warning per bill, checked in this order: not connected,
        /// out of order, temporary error, permanent failure, subsequent signing. After a warning
        /// has been shown, later ones appear only when LastInvoiceNumber is a multiple of
        /// FISKALTRUST_ERROR_REMINDER. With the value 10, invoice 1230 shows a warning and 1231
        /// does not.
        /// </summary>
        private void FiskalTrustStateWarning()
        {
            try
            {
                if (GlobalVars.Setting.IsMobileHost || !GlobalVars.Setting.RunFiskaltrust)
                {
                    return;
                }

                if (!_fiskalTrustErrorWarningShown || LastInvoiceNumber % FISKALTRUST_ERROR_REMINDER == 0)
                {
                    if (!FiskalTrustConnected())
                    {
                        _fiskalTrustErrorWarningShown = true;
                        OnErrorOccurred(this, new MessageEventArgs(Resources.tFISKALTRUST_SERVICE_NOT_CONNECTED));
                        return;
                    }
                }

                // A healthy state resets the reminder to 10, stores the time, and allows the next
                // problem to be reported at once.
                if (FiskalTrustConnected() && ZeroBillRequired == 0)
                {
                    FISKALTRUST_ERROR_REMINDER = 10;
                    _fiskaltrustLastGood = System.DateTime.Now;
                    _fiskalTrustErrorWarningShown = false;
                    return;
                }

                // If no healthy state has been seen for more than a day, the reminder drops to 1.
                // Every invoice then repeats the warning.
                if (_fiskaltrustLastGood.AddDays(1) < DateTime.Now)
                {
                    FISKALTRUST_ERROR_REMINDER = 1;
                }
                else
                {
                    FISKALTRUST_ERROR_REMINDER = 10;
                }

                if (!_fiskalTrustErrorWarningShown || LastInvoiceNumber % FISKALTRUST_ERROR_REMINDER == 0)
                {
                    if ((ZeroBillRequired & (long)ReceiptStates.OutOfOrder) > 0)
                    {
                        _fiskalTrustErrorWarningShown = true;
                        OnErrorOccurred(this, new MessageEventArgs(Resources.toutOfOrderWarning));
                        return;
                    }
                }

                if (!_fiskalTrustErrorWarningShown || LastInvoiceNumber % FISKALTRUST_ERROR_REMINDER == 0)
                {
                    if ((ZeroBillRequired & (long)ReceiptStates.TemporaryError) > 0)
                    {
                        // Instead of warning, this can request a zero-bill retry when a retry
                        // interval is set and has passed. With 15 minutes, a last retry at 10:00
                        // and the time now 10:20, 10:15 is earlier than now, so the flag is set.
                        if (GlobalVars.Setting.FiskalTrustRetrySignIntervall > 0 && _fiskalTrustRetriedToSignAt.AddMinutes(GlobalVars.Setting.FiskalTrustRetrySignIntervall) < DateTime.Now)
                        {
                            _fiskalTrustTryZeroBill = true;
                            return;
                        }
                        else if (m_zeroBillRequired == 0)
                        {
                            return;
                        }
                        else
                        {
                            _fiskalTrustErrorWarningShown = true;
                            OnErrorOccurred(this, new MessageEventArgs(Resources.ttemporaryErrorWarning));
                            return;
                        }
                    }
                }
                if (!_fiskalTrustErrorWarningShown || LastInvoiceNumber % FISKALTRUST_ERROR_REMINDER == 0)
                {
                    if ((ZeroBillRequired & (long)ReceiptStates.PermanentFailure) > 0)
                    {
                        _fiskalTrustErrorWarningShown = true;
                        OnErrorOccurred(this, new MessageEventArgs(Resources.tpermanentErrorWarning));
                        return;
                    }
                }
                if (!_fiskalTrustErrorWarningShown || LastInvoiceNumber % FISKALTRUST_ERROR_REMINDER == 0)
                {
                    if ((ZeroBillRequired & (long)ReceiptStates.SubsequentSigning) > 0)
                    {
                        _fiskalTrustErrorWarningShown = true;
                        OnErrorOccurred(this, new MessageEventArgs(Resources.tsubsqequentErrorWarning));
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "frmTouchme.FiskalTrustStateWarning", true);
            }
        }
        /// <summary>
        /// Acts only when FiskalTrustStateWarning requested a retry. The retry time is recorded on
        /// both answers, so the next offer waits for the retry interval. On yes the UI thread is
        /// blocked for 30000 ms before the zero bill is created. On no the flag stays set until the
        /// next CreateBill clears it.
        /// </summary>
        private void FiskalTrustRetryZeroBill()
        {
            if (_fiskalTrustTryZeroBill)
            {
                if (MessageBox.Show("Der Fiskaltrustdienst meldet\n\"temporär ausgefallen\"\nSoll versucht werden,\nmittels Nullbeleg die Signaturkette zu aktivieren?\nDieser Vorgang dauert ca. 30 Sekunden.", "Fiskaltrust", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == System.Windows.Forms.DialogResult.Yes)
                {
                    _fiskalTrustRetriedToSignAt = DateTime.Now;
                    System.Threading.Thread.Sleep(30000);
                    CreateZeroBill(ReceiptCase.Null);
                    _fiskalTrustTryZeroBill = false;
                }
                else
                {
                    _fiskalTrustRetriedToSignAt = DateTime.Now;
                }
            }
        }
        #endregion 
        /// <summary>
        /// Pays the whole open amount with the configured express payment. It refuses when there is
        /// no sale data or when payments were already chosen. The payment is added before
        /// CalculateTotal. The tip is zeroed and the cash given is set to the total before
        /// CreateBill runs with the available card amount.
        /// </summary>
        public bool DoExpressPayment()
        {
            try
            {
                if (GlobalVars.DataBase.SaleDataCount == 0)
                {
                    Utils.ShowMessage("Keine Daten zum Erstellen einer Rechnung");
                    return false;
                }
                if (_cart.Payments.Count > 0)
                {
                    Utils.ShowMessage("Es wurden bereits Zahlungen zu der Rechnung ausgewählt");
                    return false;
                }
                AddPayment(GlobalVars.Setting.ExpressPaymentId, m_finaltotal);
                CalculateTotal();
                m_tip = 0;
                _cart.CashGiven = m_total;
                return CreateBill(m_availableamountoncard);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.DoExpressPayment", true);
                return false;
            }
        }
        /// <summary>
        /// Runs on a pool thread and only acts when a user action happened after the last backup
        /// request. A non-empty cart is written as JSON to the backup file; an empty cart deletes
        /// any existing file. On an IOException it waits 1 second and starts the backup again;
        /// other errors are only logged.
        /// </summary>
        public async Task BackupCartData()
        {
            await Task.Run(() =>
            {
                try
                {
                    if (_cartBackupRequestStart < GlobalVars.LastAction)
                    {
                        _cartBackupRequestStart = DateTime.Now;
                        if (_cart.ItemCount != 0)
                        {
                            string json = _cart.ToJson();
                            File.WriteAllText(BACKUP_TMP_SALE_FILE, json);
                        }
                        else
                        {
                            if (File.Exists(BACKUP_TMP_SALE_FILE))
                            {
                                File.Delete(BACKUP_TMP_SALE_FILE);
                            }
                        }
                    }
                }
                catch (IOException)
                {
                    Thread.Sleep(1000);
                    BackupCartData();
                }
                catch (Exception ex)
                {
                    Log.LogError(ex, "Billing.BackupTmpSaleData", true);
                }
            });
        }
    }
}
