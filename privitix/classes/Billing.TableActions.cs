/*
 * Table actions for the billing session: splitting, transferring and cancelling a table's open
 * items, plus the bill reset and receipt printing around them. The split, transfer and cancel
 * methods follow the same path: they load the open items of a table or customer into a
 * MobileBasket, apply the caller's table actions, and run the SQL the basket builds inside a
 * try-catch block on the local database. A split also books payments and goes through
 * CreateMobileBill, which waits for card payments and either saves and prints the bill or clears
 * it with DeleteBill. All methods share the partial class's cart, total and table fields, so a
 * call to DeleteBill or ClearTable resets state that the others read.
 */
using privitix.classes.entity;
using privitix.classes.mobile;
using Privitix.Languages;
using vallania.api;
using log4net;
using Newtonsoft.Json.Linq;
using PdfSharp.Pdf;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Policy;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using System.Numerics;

namespace privitix.classes
{
    public partial class Billing
    {
        /// <summary>
        /// Returns the code from CreateMobileBill: -1 when the bill is saved, -11 when a terminal
        /// signature is pending, and -9 when a payment failed. Any exception, including the voucher
        /// connection check and a total mismatch thrown by CreateMobileBill, is logged and turns
        /// into -2. When isCustomer is true, tableId is used as a person id and not as a table id.
        /// </summary>
        public int SplitBillFromTable(int tableId, int chairNr, bool isCustomer, string printerName, List<TableActionList> tableActionList, List<PaymentItem> paymentList)
        {
            try
            {
                // Keeps the table id from before this call, so the log entry names the previous
                // table and not the one being split.
                int cTableId = TableId;
                Log.LogInfo(cTableId.ToString(), "Billing.SplitBillFromTable");

                CurrentBillingMode = BillingMode.FromTableBooking;


                string SQL = "";
                // Vouchers need the web connection, so a split with vouchers handed out, vouchers
                // redeemed or voucher payments stops here while offline.
                if (GlobalVars.Setting.CreateVoucher)
                {
                    if (_voucherHandOutList.Count() > 0 || _voucherRedeemedList.Count() > 0 || _cart.Payments.Where(q => q.IsVoucher).Count() > 0)
                    {
                        if (GlobalVars.WebTransfer.IsConnected() == false)
                        {
                            throw new Exception(Resources.Error_InternetConnectionRequiredForVoucher);
                        }
                    }
                }
                // A customer's open items are loaded by person id with table and chair 0, and a
                // missing description is taken from the global billing object.
                if (isCustomer == true)
                {
                    GlobalVars.Customer.ID_Person = tableId;
                    SQL = GlobalVars.SQLCommand.OpenTableItems(0, 0, tableId, false);
                    if (this.TableDescription == null || TableDescription.Length == 0)
                    {
                        this.TableDescription = GlobalVars.Billing.TableDescription;
                    }

                }
                else if (tableId != 0)
                {
                    // A failed table-opener lookup is only logged, and the split goes on with
                    // loading the table's items.
                    try
                    {
                        GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.GetTableOpener(tableId), DataBase.DatabaseType.LocaleDatabase);
                    }
                    catch (Exception x)
                    {
                        Log.LogError(x, "frmOpenTables.GetData.NoTableOpener");
                    }
                    SQL = GlobalVars.SQLCommand.OpenTableItems(tableId, chairNr);
                }
                // The table and chair are stored before SetTableCustomer and the basket load, so
                // that both work on the table being split.
                TableId = tableId;
                ChairNr = chairNr;
                SetTableCustomer(true);
                MobileBasket mBasket = new MobileBasket(GlobalVars.DataBase.ExecuteGetDataTable(SQL, DataBase.DatabaseType.LocaleDatabase));
                // The caller's table actions are applied to the loaded rows before any payment is
                // added or the cart is built.
                mBasket.SubtractTableAction(tableActionList);

                foreach (var payment in paymentList)
                {
                    // Payments with amount zero are skipped, and the others are rounded to two
                    // decimals, so an amount of 12.346 is booked as 12.35.
                    if (payment.Amount != 0)
                    {
                        AddPayment(payment.Id, Math.Round(payment.Amount, 2), true, payment.PaymentResult, null);
                    }
                }

                CalculateTotal();
                mBasket.CreateCart();
                // speichern
                LastTableDoBooking = DateTime.Now;
                LastTableDoBookingInvoiceNumber = NextInvoiceNumber;
                LastTableDoBookingCategory = BookCategory.Split;
                string TrySQL = mBasket.SQLForSplitTable();
                // The total is calculated again after the basket has built the cart and the split
                // SQL, so that CreateMobileBill checks the current cart and payments.
                CalculateTotal();

                return CreateMobileBill(TrySQL, printerName);
            }
            catch (Exception x)
            {
                Log.LogError(x, "Billing.SplitBillFRomTable: " + TableId.ToString());
                return -2;
            }
        }

        /// <summary>
        /// Saves a mobile bill only when CalculateTotal leaves m_finaltotal at exactly zero. Any
        /// other value clears the bill and throws, with the product and payment totals in the
        /// message. Inside the zero branch, the codes are -1 on success, -11 when
        /// m_terminalSignature is set, -9 when any payment is still marked unsuccessful (after
        /// DeleteBill), and -2 on an exception (also after DeleteBill). The SQL argument is run
        /// only after all payments have succeeded.
        /// </summary>
        private int CreateMobileBill(string SQL, string PrinterName)
        {
            CalculateTotal();

            if (m_finaltotal == 0)
            {
                try
                {
                    RunMobilePaymentRequest();

                    // Keeps the UI responsive in 100 ms steps until every bookable card payment,
                    // other than the card-amount-decrease category, has a finished PaymentResult.
                    while ((from q in _cart.Payments where q.RequiresBook && !string.IsNullOrEmpty(q.CardType) && q.Id != GlobalVars.Setting.DBPaymentAmountDecrease && (q.PaymentResult == null || q.PaymentResult.Finished == false) select q).Count() > 0)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        System.Threading.Thread.Sleep(100);
                    }
                    // Stored-card payments (no card type, decrease category) succeed only if they
                    // leave at least MinCardAmount on the card. With 50.00 on the card and a
                    // minimum of 5.00, a payment of 45.00 succeeds and 46.00 fails.
                    if (GlobalVars.Setting.DBAmount)
                    {
                        foreach (var item in from q in _cart.Payments where q.RequiresBook && string.IsNullOrEmpty(q.CardType) && q.Id == GlobalVars.Setting.DBPaymentAmountDecrease select q)
                        {
                            if (item.RequiresBook && item.Amount > (AvailableAmountOnCard - (decimal)GlobalVars.Setting.MinCardAmount))
                            {
                                item.PaymentSucceed = false;
                            }
                            else
                            {
                                item.PaymentSucceed = true;
                            }
                        }
                    }
                    // Other bookable payments that are still marked unsuccessful and have a result
                    // take IsOk from that result, so a terminal that approved the payment makes it
                    // succeed.
                    foreach (var item in (from q in _cart.Payments where q.RequiresBook && (!string.IsNullOrEmpty(q.CardType) || q.Id != GlobalVars.Setting.DBPaymentAmountDecrease) && q.PaymentSucceed == false && q.PaymentResult != null select q))
                    {
                        item.PaymentSucceed = item.PaymentResult.IsOk;
                    }

                    if ((from q in _cart.Payments where q.PaymentSucceed == false select q).Count() == 0)
                    {
                        // The terminal signature flag is read before the SQL and CreateBill run,
                        // and it is this value that chooses between -11 and -1.
                        bool workingOffline = m_terminalSignature;
                        string TrySQL = GlobalVars.SQLCommand.CreateTryCatchBlock(SQL);
                        GlobalVars.DataBase.ExecuteNonQuery(TrySQL, DataBase.DatabaseType.LocaleDatabase);
                        if (CreateBill(0, true, false, PrinterName, false))
                        {
                            // The last table action is confirmed only when CreateBill reports
                            // success. The SQL has already been run by then.
                            GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.ConfirmLastTableAction, DataBase.DatabaseType.LocaleDatabase);
                        }
                        Task.Run(async () => await GlobalVars.ClearInfoFormAsync());
                        return workingOffline == true ? -11 : -1;
                    }
                    else
                    {
                        DeleteBill();
                        Task.Run(async () => await GlobalVars.ClearInfoFormAsync());
                        return -9;
                    }
                }
                catch (Exception x)
                {
                    Log.LogError(x, "Billing.CreateInvoiceFromTable.GetAll: " + TableId.ToString());
                    DeleteBill();
                    return -2;
                }
            }
            else
            {
                DeleteBill();
                // Reached for any nonzero final total. The bill is already cleared when this is
                // thrown, and SplitBillFromTable turns the exception into -2.
                throw new Exception("Mobile Zahlsumme stimmt nicht überein: Produkte " + this.m_total.ToString("#,##0.00") + " Zahlung " + this.m_paymenttotal.ToString("#,##0.00"));
            }
        }

        /// <summary>
        /// Moves the remaining open items of a table or customer to another table, chair or
        /// customer by running the transfer SQL that the basket builds. Nothing is returned: all
        /// errors are only logged, and no bill is created or printed.
        /// </summary>
        public void TransferTable(int fromId, int chairNr, int tableTransferId, int customerTransferId, int chairTransferNr, bool isCustomer, string printerName, List<TableActionList> tableActionList)
        {
            try
            {
                Log.LogInfo(TableId.ToString(), "Billing.TransferTable");
                string SQL = "";
                if (isCustomer == true)
                {
                    GlobalVars.Customer.ID_Person = fromId;
                    SQL = GlobalVars.SQLCommand.OpenTableItems(0, 0, fromId, false);
                    if (this.TableDescription == null || TableDescription.Length == 0)
                    {
                        this.TableDescription = GlobalVars.Billing.TableDescription;
                    }

                }
                else if (fromId != 0)
                {
                    try
                    {
                        GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.GetTableOpener(fromId), DataBase.DatabaseType.LocaleDatabase);
                    }
                    catch (Exception x)
                    {
                        Log.LogError(x, "frmOpenTables.GetData.NoTableOpener");
                    }
                    // When customers may share a table and the target table already has a customer
                    // (id above 0), that customer replaces customerTransferId, so the moved items
                    // join the existing customer.
                    if (GlobalVars.Setting.AllowTableCustomerSharing)
                    {
                        int customerOnTable = Convert.ToInt32(GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.GetCustomerOnTable(tableTransferId), DataBase.DatabaseType.LocaleDatabase));
                        if (customerOnTable > 0)
                        {
                            customerTransferId = customerOnTable;
                        }
                    }
                    SQL = GlobalVars.SQLCommand.OpenTableItems(fromId, chairNr);
                }
                TableId = fromId;
                ChairNr = chairNr;
                MobileBasket mBasket = new MobileBasket(GlobalVars.DataBase.ExecuteGetDataTable(SQL, DataBase.DatabaseType.LocaleDatabase));
                mBasket.SubtractTableAction(tableActionList);
                // The transfer SQL is built from the basket after the table actions have been
                // applied, so it covers only what the actions left.
                string TrySQL = mBasket.SQLForTransferTable(fromId, chairNr, tableTransferId, chairTransferNr, customerTransferId);

                try
                {
                    string sql = GlobalVars.SQLCommand.CreateTryCatchBlock(TrySQL);
                    GlobalVars.DataBase.ExecuteNonQuery(sql, DataBase.DatabaseType.LocaleDatabase);
                    // Recorded only when the transfer SQL ran without an exception.
                    GlobalVars.SetLastTableAction();
                }
                catch (Exception x)
                {
                    Log.LogError(x, "Billing.CreateInvoiceFromTable.Transfer");
                }
            }
            catch (Exception x)
            {
                Log.LogError(x, "Billing.CreateInvoiceFromTable: " + TableId.ToString());
            }

        }

        /// <summary>
        /// Cancels the open items of a table, or of a customer when isCustomer is true, and creates
        /// a bill for the cancellation. The order matters: the cart is built and cancelled before
        /// the cancel SQL is created, and the SQL runs before CreateBill. Errors are logged, not
        /// rethrown.
        /// </summary>
        public void CancelBillFromTable(int TableCustomerId, int chairNr, bool isCustomer, string printerName, List<TableActionList> tableActionList)
        {
            try
            {
                Log.LogInfo(TableId.ToString(), "Billing.CancelBillFromTable");
                string SQL = "";
                if (isCustomer == true)
                {
                    GlobalVars.Customer.ID_Person = TableCustomerId;
                    SQL = GlobalVars.SQLCommand.OpenTableItems(0, 0, TableCustomerId, false);
                    if (this.TableDescription == null || TableDescription.Length == 0)
                    {
                        this.TableDescription = GlobalVars.Billing.TableDescription;
                    }

                }
                else if (TableCustomerId != 0)
                {
                    try
                    {
                        GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.GetTableOpener(TableCustomerId), DataBase.DatabaseType.LocaleDatabase);
                    }
                    catch (Exception x)
                    {
                        Log.LogError(x, "frmOpenTables.GetData.NoTableOpener");
                    }
                    SQL = GlobalVars.SQLCommand.OpenTableItems(TableCustomerId, chairNr);
                }
                TableId = TableCustomerId;
                ChairNr = chairNr;
                MobileBasket mBasket = new MobileBasket(GlobalVars.DataBase.ExecuteGetDataTable(SQL, DataBase.DatabaseType.LocaleDatabase));
                mBasket.SubtractTableAction(tableActionList);
                mBasket.CreateCart();
                mBasket.CancelCart();

                // speichern
                LastTableDoBooking = DateTime.Now;
                LastTableDoBookingInvoiceNumber = NextInvoiceNumber;
                LastTableDoBookingCategory = BookCategory.Cancel;

                string TrySQL = mBasket.SQLForCancelFromTable();

                try
                {
                    string sql = GlobalVars.SQLCommand.CreateTryCatchBlock(TrySQL);
                    GlobalVars.DataBase.ExecuteNonQuery(sql, DataBase.DatabaseType.LocaleDatabase);
                    // As in a split, the last table action is confirmed only when CreateBill
                    // succeeds. SetLastTableAction then runs in either case.
                    if (CreateBill(0, true, false, printerName, false))
                    {
                        GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.ConfirmLastTableAction, DataBase.DatabaseType.LocaleDatabase);
                    }
                    GlobalVars.SetLastTableAction();
                }
                catch (Exception x)
                {
                    Log.LogError(x, "Billing.CreateInvoiceFromTable.Cancel");
                }
            }
            catch (Exception x)
            {
                Log.LogError(x, "Billing.CreateInvoiceFromTable: " + TableId.ToString());
            }

        }

        /// <summary>
        /// Marks the current table (or the current customer, when one exists) as opened. With
        /// addToTemporaryQuery the statement is queued with AddTmpQuery and not run at once. Table
        /// ids of 0 or below without a customer do nothing.
        /// </summary>
        public void SetTableOpener(bool addToTemporaryQuery = false)
        {
            try
            {
                if (m_tableid > 0 || GlobalVars.Customer.Exists)
                {
                    string sql = GlobalVars.SQLCommand.SetTableOpener(m_tableid);
                    if (!addToTemporaryQuery)
                    {
                        GlobalVars.DataBase.ExecuteNonQuery(sql, DataBase.DatabaseType.LocaleDatabase);
                    }
                    else
                    {
                        GlobalVars.DataBase.AddTmpQuery(sql);
                    }
                }
            }
            catch (Exception x)
            {
                Log.LogError(x, "Billing.SetTableOpener");
            }
        }
        /// <summary>
        /// The general table close runs only while TableAssign is off. The to-do board cleanup runs
        /// every time, and errors are logged.
        /// </summary>
        public void SetTableClosed(int result = -1)
        {
            try
            {
                if (GlobalVars.Setting.TableAssign == false)
                {
                    GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.SetTablesClosed, DataBase.DatabaseType.LocaleDatabase);
                }
                GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.TodoBoardCleanUp, DataBase.DatabaseType.LocaleDatabase);
            }
            catch (Exception x)
            {
                Log.LogError(x, "Billing.SetTableOpener");
            }
        }

        /// <summary>
        /// Table was selected
        /// </summary>
        public void SelectTable()
        {
            _ = GlobalVars.Setting.UseWebTouch;
        }
        /// <summary>
        /// Loads the sale for the current table and customer, and uses customer id 0 when no person
        /// id is set.
        /// </summary>
        public void GetSaleOnTableCustomer()
        {
            try
            {
                m_sale.GetSaleOnTable(m_tableid, GlobalVars.Customer.ID_Person.HasValue == false ? 0 : GlobalVars.Customer.ID_Person.Value);
            }
            catch (Exception e)
            {
                Log.LogError(e, "Billing.GetSaleOnTableCustomer");
            }

        }

        public int MaxOpenTableId
        {
            get
            {
                return m_maxopentableid;
            }
        }

        /// <summary>
        /// Doubles single quotes in IDNR so that the DataTable filter expression stays valid. A
        /// null IDNR becomes an empty string in the filter.
        /// </summary>
        public void DeletePreorder(string IDNR, int IDM)
        {
            if (GlobalVars.DataBase.Preorder != null)
            {
                DataRow[] dataRowArray = GlobalVars.DataBase.Preorder.Select("IdentityNr='" + IDNR?.Replace("'", "''") + "' AND IDM=" + IDM.ToString());
                // Only the first matching row is deleted. DataRow.Delete changes only the
                // in-memory Preorder table.
                if (dataRowArray.Length != 0)
                    dataRowArray[0].Delete();
            }
        }

        /// <summary>
        /// Resets only the table, the chair and the description. The cart and totals are reset by
        /// DeleteBill, which calls this.
        /// </summary>
        public void ClearTable()
        {
            m_tableid = 0;
            m_chairnr = 0;
            this.m_tabledesc = "";
        }

        /// <summary>
        /// Runs only with table ordering on and a current table. The table is closed at the
        /// ordering API only when its open menu summary has no rows, but SetTableClosed runs either
        /// way.
        /// </summary>
        public void CloseTableOrder()
        {
            try
            {
                if (GlobalVars.Setting.TableOrder && m_tableid != 0)
                {
                    System.Data.DataTable dt = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.OpenTableMenuesSummary(m_tableid, 0), DataBase.DatabaseType.LocaleDatabase);
                    if (dt.Rows.Count == 0)
                    {
                        vallania.api.TableOrder.CloseTable(m_tableid);
                    }
                    SetTableClosed();
                }

            }
            catch (Exception x)
            {
                Log.LogError(x, "Billing.CloseTableOrder");
            }
        }

        /// <summary>
        /// Drops every payment, voucher list, the cash given and the tip. With voucher creation on,
        /// voucher products in the cart are then offset again: a product voucher total of 25.00
        /// adds a payment of -25.00 in the voucher payment category.
        /// </summary>
        public void DeleteAllPayments()
        {
            _voucherRedeemedList = new List<Voucher>();
            _voucherHandOutList = new List<Voucher>();

            _cart.Payments.Clear();
            _cart.CashGiven = 0;
            m_tip = 0;
            if (GlobalVars.Setting.CreateVoucher)
            {
                decimal voucherTotal = CurrentCart.ProductVoucherTotal;
                if (voucherTotal != 0)
                {
                    AddPayment(GlobalVars.Setting.VoucherPaymentCategory, -voucherTotal, false, null, null);
                }
            }
            // The cart backup is started in the background, and this method does not wait for it.
            Task.Run(async () => await GlobalVars.Billing.BackupCartData());
        }
        /// <summary>
        /// Unlocks the open tables only when table booking is on. Being async void, it cannot be
        /// awaited, so errors are caught and logged here.
        /// </summary>
        public async void UnlockOpenTables()
        {
            try
            {
                if (GlobalVars.Setting.TableBooking)
                {
                    await GlobalVars.DataBase.ExecuteNonQueryAsync(GlobalVars.SQLCommand.UnLockOpenTables(), DataBase.DatabaseType.LocaleDatabase);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.UnlockOpenTables");
            }
        }

        /// <summary>
        /// Resets the session to an empty bill: the table, customer, totals, request data, receipt
        /// texts, flags, cart, support, vouchers and, unless ClearSale is false, the sale. Sale is
        /// also the sold category it sets again. Callers such as CreateMobileBill call this after a
        /// failed payment, so that no half-booked state stays behind.
        /// </summary>
        public void DeleteBill(bool ClearSale = true)
        {
            try
            {
                GlobalVars.Action();
                // Started on a background task and not awaited, so the tables may still be locked
                // when this method returns.
                Task.Run(() => { GlobalVars.Billing.UnlockOpenTables(); });
                ClearTable();
                GlobalVars.Customer.Clear();
                m_total = 0;
                m_supporttotal = 0;
                m_taxsupport = 0;
                m_supportedtoday = 0;
                m_paymenttotal = 0;
                m_lastpaymentamount = 0;

                m_requestnumber = ""; //ID_Anforderung;
                m_requestnote = "";  //Anforderung_Bemerkung
                m_requestdate = DateTime.Today; //Anforderung_fuer_Datum
                m_loss = false;
                m_cancellation = false;
                m_printTwice = false;
                m_currentcourse = 1;
                m_billrepeater = 1;
                m_merchantReceipt = String.Empty;
                m_customerReceipt = String.Empty;
                m_transactionId = string.Empty;
                m_terminalSignature = false;
                m_productionPrinterList = string.Empty;
                m_pax = 0;
                m_changePrinterByPayment = String.Empty;
                m_message = String.Empty;
                m_lastCleared = DateTime.Now;
                _cart.Clear();
                m_soldcategory = SoldCategory.Verkauf;
                m_rebate = 0;
                // The billing mode goes back to Menu so that later material calculation starts
                // from the default mode.
                m_billingmode = BillingMode.Menu; // wird gebraucht für Materialberechnung Hotel
                m_availableamountoncard = 0;
                m_tip = 0;
                SetTableClosed();
                if (m_support != null)
                {
                    m_support.Clear();
                }
                _openTableSQL = String.Empty;
                _voucherRedeemedList = new List<Voucher>();
                _voucherHandOutList = new List<Voucher>();
                m_scalingItem = null;
                if (ClearSale)
                {
                    m_sale.Clear();
                }
                // The backup runs after every field is cleared, so it stores the empty cart.
                BackupCartData();

                LastBillingAction = DateTime.Now;

                GlobalVars.ClearInfoFormAsync();
            }
            catch (Exception x)
            {
                Log.LogError(x, "Billng.DeleteBill");
            }
        }

        /// <summary>
        /// Toggles the separator flag on the last cart item and moves the course counter with it:
        /// setting the flag goes to the next course, and clearing it goes back by one. The guard
        /// checks SaleDataCount, not the cart item count, before Last is called.
        /// </summary>
        public void SetPrintSeparatorLine()
        {
            if (GlobalVars.DataBase.SaleDataCount > 0)
            {
                CartItem lastItem = _cart.Items.Last();
                if (lastItem.PrintSeparatorLine == 1)
                {
                    lastItem.PrintSeparatorLine = 0;
                    m_currentcourse--;
                }
                else
                {
                    lastItem.PrintSeparatorLine = 1;
                    m_currentcourse++;
                }
            }
        }

        /// <summary>
        /// Collects the distinct production printer names for cart items that are not yet printed,
        /// and rewrites each item's PrintTo to only the names that pass the filter. With PrintTo
        /// "bar;Kitchen" and a filter of "KITCHEN", the item keeps "KITCHEN" and the result is
        /// ["KITCHEN"].
        /// </summary>
        private List<string> ProductionPrinters()
        {
            // Area printers are applied first, so the filter below also sees the table's
            // production printer.
            SetProductionPrinterFromArea();
            List<string> printerList = new List<string>();
            List<string> filterList = null;
            // On a station that is not the mobile host, the user's own production printers replace
            // the list kept for the bill.
            if (GlobalVars.Setting.IsMobileHost == false && UserSettings.ProductionPrinters.Count > 0)
            {
                m_productionPrinterList = string.Join(";", UserSettings.ProductionPrinters.ToArray());
            }
            
            // An empty list means no filter, so every printer name on an item is kept.
            if (!string.IsNullOrEmpty(m_productionPrinterList))
            {
                filterList = m_productionPrinterList.Split(';').ToList();
            }
            foreach (CartItem item in _cart.Items.Where(q => !string.IsNullOrEmpty(q.PrintTo) && q.IsPrinted == 0).ToList())
            {
                // Item names are uppercased before the comparison, so a filter entry matches only
                // when it equals the uppercased name exactly.
                string[] arr = item.PrintTo.ToUpper().Split(';');
                var list = new List<string>();
                for (int i = 0; i < arr.Length; i++)
                {
                    if (filterList == null || filterList.Contains(arr[i]))
                    {
                        list.Add(arr[i]);
                        if (!printerList.Contains(arr[i]))
                        {
                            printerList.Add(arr[i]);
                        }
                    }
                }
                item.PrintTo = String.Join(";", list.ToArray());
            }
            return printerList;
        }
        /// <summary>
        /// Only for a table above 0 whose table record has a production printer: items that use the
        /// area printer and are not yet printed get that printer as PrintTo, and then every cart
        /// item is passed to SetPrinter with it.
        /// </summary>
        private void SetProductionPrinterFromArea()
        {
            if (m_tableid > 0)
            {
                Table oTable = GlobalVars.DataBase.TableList.FirstOrDefault(q => q.ID_Table == m_tableid);
                if (oTable != null && !string.IsNullOrEmpty(oTable.ProductionPrinter))
                {
                    foreach (CartItem item in _cart.Items.Where(q => q.UseAreaPrinter == true && q.IsPrinted == 0).ToList())
                    {
                        item.PrintTo = oTable.ProductionPrinter;
                    }

                    foreach (CartItem item in _cart.Items)
                    {
                        item.SetPrinter(oTable.ProductionPrinter);
                    }
                }
            }
        }
        /// <summary>
        /// Encrypts the invoice number and the cash amount joined by a semicolon, with the amount
        /// in group-separated two-decimal form under the current culture, for example
        /// "12345;1,234.50".
        /// </summary>
        public string E131CheckSum(long InvoiceNr, decimal CashAmount)
        {
            return UtilCrypt.EncryptText(InvoiceNr.ToString() + ";" + CashAmount.ToString("#,##0.00"));
        }

        /// <summary>
        /// Fills the named values that the invoice print template reads, after clearing the ones
        /// from the last receipt. A PosNr above 0 first loads print settings for that position, and
        /// the print methods clear them again afterwards.
        /// </summary>
        private void SetCurrentInvoicePrintInfos(string PrinterName = null, int PosNr = 0)
        {
            if (PosNr > 0)
            {
                m_invoiceprint.SetInvoicePrintSettingsByPosNr(PosNr);
            }
            m_invoiceprint.ClearStringsToKnow();
            m_invoiceprint.AddStringToKnow("SoldCategory", m_soldcategory.ToString());
            m_invoiceprint.AddStringToKnow("Action", m_soldcategory.ToString());
            m_invoiceprint.AddStringToKnow("VoucherTotal", this.VoucherTotal.ToString("#,##0.00"));
            m_invoiceprint.AddStringToKnow("VoucherRedeemTotal", this.VoucherRedeemTotal.ToString("#,##0.00"));
            int copiesOfTheRecipt = 1;
            decimal cashAmount = CashPayment;
            // CashGiven shows the cash the customer handed over when it is more than the cash
            // payment, or the cash payment itself, or is blank when there was no cash.
            if (_cart.CashGiven > cashAmount)
            {
                m_invoiceprint.AddStringToKnow("CashGiven", _cart.CashGiven.ToString("#,##0.00"));
            }
            else if (cashAmount != decimal.Zero)
            {
                m_invoiceprint.AddStringToKnow("CashGiven", cashAmount.ToString("#,##0.00"));
            }
            else
            {
                m_invoiceprint.AddStringToKnow("CashGiven", "");
            }
            if (m_tip != decimal.Zero)
            {
                m_invoiceprint.AddStringToKnow("Tip", m_tip.ToString("#,##0.00"));
            }
            else
            {
                m_invoiceprint.AddStringToKnow("Tip", "");
            }
            // ReturnCash is the change, CashGiven minus the cash payment and the tip. With 18.50
            // cash, a 1.50 tip and 50.00 given, Tip + cash - given is -30.00, and 30.00 is
            // printed. When nothing is due back it stays blank.
            if ((Tip + cashAmount - _cart.CashGiven) != decimal.Zero)
            {
                m_invoiceprint.AddStringToKnow("ReturnCash", ((Tip + cashAmount - _cart.CashGiven) * -1).ToString("#,##0.00"));
            }
            else
            {
                m_invoiceprint.AddStringToKnow("ReturnCash", "");
            }
            if (AvailableAmountOnCard != 0)
            {
                m_invoiceprint.AddStringToKnow("AmountOnCard", AvailableAmountOnCard.ToString("#,##0.00"));
            }

            if (AvailableAmountOnCardBeforePaying != 0)
            {
                m_invoiceprint.AddStringToKnow("PreviousAmountOnCard", this.AvailableAmountOnCardBeforePaying.ToString("#,##0.00"));
            }

            m_invoiceprint.AddStringToKnow("BonNr", m_lastbonnr.ToString());

            if (copiesOfTheRecipt == 1 && !string.IsNullOrEmpty(GlobalVars.Setting.PaymentCategoriesToPrintTwice))
            {
                if ((from p in _cart.Payments where GlobalVars.Setting.PaymentCategoriesToPrintTwiceList.Contains(p.Id) select p).Count() > 0)
                {
                    copiesOfTheRecipt++;
                }
            }
            // The terminal signature flag and a copy of the redeemed vouchers go to the printer,
            // so that later changes to the list do not affect the receipt.
            m_invoiceprint.TerminalSignature = this.m_terminalSignature;
            m_invoiceprint.VoucherRedeemList = new List<Voucher>(_voucherRedeemedList);
            if (m_sale.CurrentLoyaltyCard != null)
            {
                m_invoiceprint.AddStringToKnow("Loyalty.Minvisits", m_sale.CurrentLoyaltyCard.MinVisits.ToString());
                m_invoiceprint.AddStringToKnow("Loyalty.Visits", m_sale.CurrentLoyaltyCard.Visits.ToString());
            }
        }

        /// <summary>
        /// Sends the invoice by email when email invoices are on and the customer has an address.
        /// In JustMail mode a sent mail ends here with true, and nothing is printed. A mail
        /// exception returns false without printing, and any other exception also returns false.
        /// </summary>
        public async Task<bool> PrintCurrentInvoiceAsync(string PrinterName = null, int PosNr = 0, bool RunSych = false)
        {
            try
            {
                Log.TrackEventStart("Billing.PrintCurrentInvoice");
                if (GlobalVars.Setting.EmailInvoices != Settings.EmailInvoiceType.NotUsed && !string.IsNullOrEmpty(GlobalVars.Customer.Email))
                {
                    try
                    {
                        await this.m_invoiceprint.EmailInvoiceAsyc(this.m_lastsavedinvoicenr);
                        if (this.m_invoiceprint.EmailInvoicePDF(GlobalVars.Customer.Email, this.m_lastsavedinvoicenr))
                        {
                            if (GlobalVars.Setting.EmailInvoices == Settings.EmailInvoiceType.JustMail)
                            {
                                return true;
                            }
                        }
                    }
                    catch (Exception x)
                    {
                        Log.LogError(x, "Billing.PrintCurrentInvoice.SendMail");
                        return false;
                    }
                }
                // The number of copies is the configured count plus one when m_printTwice is set.
                // A setting of 1 with print-twice gives 2.
                int copies = GlobalVars.Setting.InvoicePrint + (m_printTwice ? 1 : 0);
                // The last argument is true only for a print without a position and with no
                // voucher sold or redeemed.
                await this.m_invoiceprint.PrintInvoiceAsync(this.m_lastsavedinvoicenr, PrinterName, copies, (PosNr == 0 && VoucherTotal == 0 && VoucherRedeemTotal == 0));

                if (PosNr > 0)
                {
                    this.m_invoiceprint.ClearInvoicePrintSettings();
                }
                Log.TrackEventEnd("Billing.PrintCurrentInvoice", new Dictionary<string, string>() { { "InvoiceNr", this.m_lastsavedinvoicenr.ToString() } });
                return true;
            }
            catch (Exception x)
            {
                Log.LogError(x, "Billing.PrintCurrentInvoiceAsync");
                return false;
            }
        }

        /// <summary>
        /// Does the same as PrintCurrentInvoiceAsync, but synchronously and without the
        /// asynchronous email step before the PDF mail. It returns nothing, and errors are only
        /// logged.
        /// </summary>
        public void PrintCurrentInvoice(string PrinterName = null, int PosNr = 0, bool RunSych = false)
        {
            try
            {
                Log.TrackEventStart("Billing.PrintCurrentInvoice");
                if (GlobalVars.Setting.EmailInvoices != Settings.EmailInvoiceType.NotUsed && !string.IsNullOrEmpty(GlobalVars.Customer.Email))
                {
                    try
                    {
                        if (this.m_invoiceprint.EmailInvoicePDF(GlobalVars.Customer.Email, this.m_lastsavedinvoicenr))
                        {
                            if (GlobalVars.Setting.EmailInvoices == Settings.EmailInvoiceType.JustMail)
                            {
                                return;
                            }
                        }
                    }
                    catch (Exception x)
                    {
                        Log.LogError(x, "Billing.PrintCurrentInvoice.SendMail");
                        return;
                    }
                }
                int copies = GlobalVars.Setting.InvoicePrint + (m_printTwice ? 1 : 0);
                this.m_invoiceprint.PrintInvoice(this.m_lastsavedinvoicenr, PrinterName, copies, (PosNr == 0 && VoucherTotal == 0 && VoucherRedeemTotal == 0));

                if (PosNr > 0)
                {
                    this.m_invoiceprint.ClearInvoicePrintSettings();
                }
                Log.TrackEventEnd("Billing.PrintCurrentInvoice", new Dictionary<string, string>() { { "InvoiceNr", this.m_lastsavedinvoicenr.ToString() } });
            }
            catch (Exception x)
            {
                Log.LogError(x, "Billing.PrintCurrentInvoice");
            }
        }


        /// <summary>
        /// Prints a loss slip only when loss printing is turned on. A true argument prints
        /// asynchronously only if the PrintAsynch setting also allows it, and a false argument
        /// always prints synchronously.
        /// </summary>
        public void PrintLoss(bool printAsync)
        {
            try
            {
                if (GlobalVars.Setting.PrintLoss == true)
                {
                    if (printAsync)
                    {
                        printAsync = GlobalVars.Setting.PrintAsynch;
                    }

                    this.m_lossprint.ClearStringsToKnow();
                    // The slip's detail rows are taken from the current cart items, so this must
                    // run before the cart is cleared.
                    this.m_lossprint.DetailData = this._cart.GetItemsTable();
                    this.m_lossprint.AddStringToKnow("SoldCategory", m_soldcategory.ToString());
                    this.m_lossprint.AddStringToKnow("Action", m_soldcategory.ToString());
                    if (printAsync)
                    {
                        this.m_lossprint.PrintLossAsynchronous(GlobalVars.Setting.PrinterName);
                    }
                    else
                    {
                        this.m_lossprint.PrintLoss(GlobalVars.Setting.PrinterName);
                    }
                }

            }
            catch (Exception x)
            {
                Log.LogError(x, "Billing.PrintLoss");
            }
        }
    }
}
