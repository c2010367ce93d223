/*
 * Implements the parts of billing that create zero-amount receipts, either the monthly one or one
 * required by the signing state, and reacts to the signature unit's state reported through FON. It
 * also restores a backed-up cart, sends sold items to a dispensing system over TCP, turns stock
 * corrections into an invoice and books the default table. Both zero-receipt methods and the
 * stock-correction method follow the same order: build invoice header, payment and contact SQL,
 * wrap the SQL with CreateTryCatchBlock, execute it on the local database, record
 * LastSavedInvoiceNr, sign, then set print infos and print. While a receipt is being built they
 * set RunningBill and the wait cursor. Their finally blocks reset the cursor and the running flag
 * and return CurrentBillingMode to Menu.
 */
using Privitix.Languages;
using Newtonsoft.Json;
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using privitix.classes.entity;
using System.Text;
using static privitix.classes.GlobalVars;
using System.Data;
using System.Net.Sockets;
using System.IO;
using System.Threading;
using System.Web;
using System.Net;
using System.Threading.Tasks;
using PdfSharp;

namespace privitix.classes
{
    public partial class Billing
    {
        /// <summary>
        /// Deletes the cart backup file on a pool thread, so the caller never blocks on disk
        /// access. A missing file is not an error because the delete only happens after
        /// File.Exists.
        /// </summary>
        public async Task ClearCartDataBackup()
        {
            await Task.Run(() =>
            {
                try
                {
                    if (File.Exists(BACKUP_TMP_SALE_FILE))
                        File.Delete(BACKUP_TMP_SALE_FILE);
                }
                catch (IOException)
                {
                    // An IOException usually means the file is still held open, so the method
                    // waits one second and calls itself again to retry. Each retry starts its own
                    // Task.Run.
                    Thread.Sleep(1000);
                    ClearCartDataBackup();
                }
                catch (Exception ex)
                {
                    // Any other exception is only logged, and the backup file is left where it is.
                    Log.LogError(ex, "Billing.ClearCartDataBackup");
                }
            });
        }

        /// <summary>
        /// Offers to put the items of an unbilled backup cart back into the current cart. It
        /// returns true only when the user accepts and the items were added. Every other path
        /// returns false, including one where an exception is logged.
        /// </summary>
        public bool RestoreCartData()
        {
            try
            {
                // A mobile host never restores, so the backup file is left untouched here.
                if (GlobalVars.Setting.IsMobileHost)
                    return false;

                if (File.Exists(BACKUP_TMP_SALE_FILE))
                {
                    // The backup holds a whole Cart serialized as JSON. The later calls use both
                    // its Items and its Uid.
                    Cart tmp_cart = JsonConvert.DeserializeObject<Cart>(File.ReadAllText(BACKUP_TMP_SALE_FILE));

                    int dbrecordfound = 0;
                    // Checks whether a billed invoice already exists for this cart Uid, relative
                    // to LastInvoiceNumber. If the text cannot be parsed, TryParse leaves the
                    // value at 0, so the cart is treated as unbilled. A null scalar throws at
                    // ToString and ends in the catch.
                    int.TryParse(GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.BackupCartIsBilled(LastInvoiceNumber, tmp_cart.Uid), DataBase.DatabaseType.LocaleDatabase).ToString(), out dbrecordfound);
                    // A nonzero count means the cart was already billed. Nothing is offered, and
                    // the file stays in place for ClearCartDataBackup.
                    if (dbrecordfound == 0)
                    {
                        if (Utils.ShowMessage(Privitix.Languages.Resources.Msg_RestoreTmpSoldData, "", MessageBoxButtons.OKCancel, true, 0) == DialogResult.OK)
                        {
                            // The items are appended to _cart, not swapped in, so anything already
                            // in the current cart is kept.
                            foreach (CartItem ci in tmp_cart.Items)
                            {
                                _cart.Items.Add(ci);
                            }
                            // Sale totals are refreshed in the background without waiting.
                            // ResetUid then gives the restored cart a new Uid, so the next billing
                            // is not tied to the old backup's Uid.
                            Task.Run(() => GlobalVars.UpdateSaleInfoAsync());
                            _cart.ResetUid();
                            return true;
                        }

                        // After a cancel the file is renamed with a timestamp in place of ".tmp",
                        // for example "x.tmp" becomes "x_yyyyMMdd_HHmmss.fff.tmp". The next start
                        // therefore no longer finds BACKUP_TMP_SALE_FILE and does not ask again.
                        File.Move(BACKUP_TMP_SALE_FILE, BACKUP_TMP_SALE_FILE.Replace(".tmp", "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss.fff") + ".tmp"));
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.RestoreTmpSaleData");
                return false;
            }
        }

        /// <summary>
        /// Creates the monthly zero receipt when it is due, or at once when ForceBill is set. It
        /// returns true when nothing was due. It returns false when the database connection is
        /// invalid, FiskalTrustConnected fails, or an exception is logged.
        /// </summary>
        public bool CreateMonthlyZeroBill(bool ForceBill = false)
        {
            if (!GlobalVars.DataBase.ConnectionIsValid())
                return false;

            // && binds tighter than ||, so ForceBill skips both the due-date check and the
            // DefaultPaymentCategory > 0 check.
            if (ForceBill || NextMonthlyZeroBill < DateTime.Now && Setting.DefaultPaymentCategory > 0)
            {
                if (!FiskalTrustConnected())
                {
                    return false;
                }

                bool ResultOk = false;
                // The invoice uses database time rather than local time. The same dbTime later
                // decides between the year and month receipt case.
                DateTime dbTime = Utils.DatabaseTime();
                Cursor.Current = Cursors.WaitCursor;
                GlobalVars.Action();
                // The invoice number is reserved before the try, so the catch and finally blocks
                // see the same number the SQL used.
                long InvoiceNr = NextInvoiceNumber;
                string sql = "";
                try
                {
                    TransactionNr = "";
                    RunningBill = true;

                    // Wird die als eigener Verkaufsart erzeugt
                    int SaleType = 12;
                    // The header carries zero for every amount and a fresh GUID, so this receipt
                    // changes no totals.
                    sql += SQLCommand.InvoiceHeader(InvoiceNr, SaleType, dbTime, null, 0, 0, 0, 0, Guid.NewGuid().ToString());
                    // A single payment row of 0 on the default payment category. This is why the
                    // outer condition requires that category to be set.
                    sql += SQLCommand.InvoicePayments(Setting.DefaultPaymentCategory, 0);
                    // The contact text and date come from m_nextmonthlyzerobill. It must hold a
                    // value here, otherwise .Value throws and the catch returns false before
                    // anything is signed.
                    sql += SQLCommand.InvoiceContactRequestNrs("Monatszähler " + m_nextmonthlyzerobill.Value.ToString("MM yyyy"), m_nextmonthlyzerobill.Value);

                    // The three statements are combined into one batch, so they are sent in a
                    // single ExecuteScalar call.
                    sql = SQLCommand.CreateTryCatchBlock(sql);
                    // The result is only converted, not kept. A non-numeric scalar throws
                    // FormatException and jumps to the catch, which skips signing and printing and
                    // leaves ResultOk false.
                    Convert.ToInt64(GlobalVars.DataBase.ExecuteScalar(sql, DataBase.DatabaseType.LocaleDatabase));

                    GlobalVars.Billing.LastSavedInvoiceNr = InvoiceNr;

                    // A receipt created in January is signed as the Year case and any other month
                    // as the Month case. For example, a dbTime in January passes ReceiptCase.Year
                    // to SignZero.
                    if (dbTime.Month == 1)
                    {
                        SignZero(InvoiceNr, dbTime, ReceiptCase.Year);
                    }
                    else
                    {
                        SignZero(InvoiceNr, dbTime, ReceiptCase.Month);
                    }

                    SetCurrentInvoicePrintInfos(null, 0);
                    // Printing is awaited synchronously here, so the method returns only after the
                    // print task has finished. CreateZeroBill, by contrast, prints in the
                    // background.
                    PrintCurrentInvoiceAsync(null, 0, false).GetAwaiter().GetResult();

                    // Clearing the cached due date lets the next check work it out again, so the
                    // same month is not billed twice.
                    m_nextmonthlyzerobill = null;
                    m_lastBill = DateTime.Now;
                    ResultOk = true;

                    return ResultOk;
                }
                catch (Exception ex)
                {
                    Log.LogError(ex, "Billing CreateMonthlyZeroBill");
                    return ResultOk;
                }
                finally
                {
                    // The finally block runs on the success return as well. Connections are closed
                    // and the billing state is reset to Menu whether the receipt was created or
                    // not.
                    GlobalVars.DataBase.CloseConnections();
                    Cursor.Current = Cursors.Default;
                    GlobalVars.Billing.RunningBill = false;
                    GlobalVars.Billing.CurrentBillingMode = Billing.BillingMode.Menu;
                }
            }

            // Returning true when nothing was due lets callers treat "not needed" like success.
            return true;
        }
        /// <summary>
        /// Asks FON to check the monthly zero receipt, but only when FONCheck is on, the transfer
        /// is not offline and IsConnected(true) succeeds. Exceptions from the awaited task reach
        /// the outer catch and are only logged.
        /// </summary>
        public async Task SendZeroBillAsync()
        {
            try
            {
                await Task.Run(() =>
                {
                    if (Setting.FONCheck && !GlobalVars.WebTransfer.RunOffline && GlobalVars.WebTransfer.IsConnected(true))
                    {
                        FON fon = new FON();
                        // The FON object is initialised before the check and logged out right
                        // after it, so each call uses its own session.
                        fon.Init();
                        fon.CheckMonthlyZeroBill();
                        fon.Logout();
                    }
                });
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.SendZeroBillAsync");
            }
        }

        /// <summary>
        /// Compares the signature unit's state on FON with what the till has done and switches it
        /// in or out of service automatically. Success and failure are both shown through
        /// OnErrorOccurred and sent as events by WebTransfer.SendEvent.
        /// </summary>
        public async Task CheckAndSetSignatureCardStateAsync()
        {
            await Task.Run(() =>
            {
                try
                {
                    // Nothing happens unless RunFiskaltrust and FONCheck are both on and the web
                    // transfer is online and connected. In every other case no FON session is
                    // opened.
                    if (Setting.RunFiskaltrust && Setting.FONCheck && !GlobalVars.WebTransfer.RunOffline && GlobalVars.WebTransfer.IsConnected(true))
                    {
                        FON fon = new FON();
                        fon.Init();
                        FONError err = fon.SignatureCardState(Setting.SerialNumberOfSignature);
                        // Only a reply code of "0" is acted on. Any other code skips straight to
                        // Logout without changing the unit.
                        if (err.Code == "0")
                        {
                            // Signatureeinheit wieder in Betrieb nehmen
                            if (fon.RkdbResponse.result[0].abfrage_ergebnis.status == privitix.FON.rksv.abfrage_ergebnisStatus.AUSFALL)
                            {
                                // A unit reported as AUSFALL is restarted only while
                                // ZeroBillRequired is 0. If any zero-receipt bit is still set, the
                                // unit stays out of service until that receipt has been created.
                                if (ZeroBillRequired == 0)
                                {
                                    // The serial number comes from
                                    // Setting.SerialNumberOfSignature, and the restart is stamped
                                    // with local time.
                                    err = fon.ReStartSignatureCard(Setting.SerialNumberOfSignature, "automatic Restart by Kassa selvezo", DateTime.Now);
                                    if (err.Code == "0")
                                    {
                                        OnErrorOccurred(this, new MessageEventArgs("Die Signatureinheit wurde auf FON wieder in Betrieb genommen!"));
                                        GlobalVars.WebTransfer.SendEvent("Wiederinbetriebnahme Signatureinheit: " + Setting.SerialNumberOfSignature, "", 100, DateTime.Now).ConfigureAwait(false);
                                    }
                                    else
                                    {
                                        OnErrorOccurred(this, new MessageEventArgs("Die Signatureinheit ist auf FON außer Betrieb!"));
                                        GlobalVars.WebTransfer.SendEvent("Fehler: " + err.Code + "/" + err.Message + " bei Wiederinbetreibnahme Signatureinheit: " + Setting.SerialNumberOfSignature, "", 101, DateTime.Now).ConfigureAwait(true);
                                    }
                                }
                            }
                            else if (fon.RkdbResponse.result[0].abfrage_ergebnis.status == privitix.FON.rksv.abfrage_ergebnisStatus.IN_BETRIEB)
                            {
                                // For a unit reported as IN_BETRIEB, the query counts signed
                                // invoices from the last two work days. An empty result or "0"
                                // means none were signed, and the unit is then reported to FON as
                                // failed.
                                string check_nrs = GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.SignedInvoicesInLast2WorkDays, DataBase.DatabaseType.LocaleDatabase);
                                if (string.IsNullOrEmpty(check_nrs) || check_nrs == "0")
                                {
                                    // The result of FailureSignatureCard replaces err, so the
                                    // following check looks at this call and not at the state
                                    // query.
                                    err = fon.FailureSignatureCard(Setting.SerialNumberOfSignature, "automatic failure by Kassa selvezo", 2, DateTime.Now);
                                    if (err.Code == "0")
                                    {
                                        OnErrorOccurred(this, new MessageEventArgs("Die Signatureinheit wurde auf FON außer Betrieb genommen!"));
                                        GlobalVars.WebTransfer.SendEvent("Außerbetriebnahme Signatureinheit: " + Setting.SerialNumberOfSignature, "", 100, DateTime.Now).ConfigureAwait(true);
                                    }
                                    else
                                    {
                                        OnErrorOccurred(this, new MessageEventArgs("Die Signatureinheit muss auf FON außer Betrieb genommen werden.\r\nEin Versuch dies autom. zu durchzuführen ist gescheitert."));
                                        GlobalVars.WebTransfer.SendEvent("Fehler: " + err.Code + "/" + err.Message + " bei Außerbetreibnahme Signatureinheit: " + Setting.SerialNumberOfSignature, "", 101, DateTime.Now).ConfigureAwait(true);
                                    }
                                }
                            }
                        }

                        // Logout runs on every path that opened the session without throwing,
                        // whatever the status branch did.
                        fon.Logout();
                        fon = null;
                    }
                }
                catch (Exception ex)
                {
                    Log.LogError(ex, "Billing.CheckAndSetSignatureCardStateAsync");
                }
            });
        }

        /// <summary>
        /// Creates a zero receipt when ZeroBillRequired has a bit set and a default payment
        /// category exists. It returns true when none is needed. It returns false when the
        /// connection is invalid, FiskalTrustConnected fails, or an exception is logged.
        /// </summary>
        public bool CreateZeroBill(ReceiptCase zeroType = ReceiptCase.Null)
        {
            if (!GlobalVars.DataBase.ConnectionIsValid())
            {
                return false;
            }

            if (ZeroBillRequired > 0 && Setting.DefaultPaymentCategory > 0)
            {
                if (!FiskalTrustConnected())
                {
                    return false;
                }

                // When no receipt case is passed in, it is taken from ZeroBillRequired, checked in
                // the order 16, 32, 8. For example, a value of 48 has both 16 and 32 set and
                // becomes Month. A value with none of these bits set leaves zeroType at Null.
                if (zeroType == ReceiptCase.Null)
                {
                    if ((ZeroBillRequired & 16) > 0L)
                    {
                        zeroType = ReceiptCase.Month;
                    }
                    else if ((ZeroBillRequired & 32) > 0L)
                    {
                        zeroType = ReceiptCase.Year;
                    }
                    else if ((ZeroBillRequired & 8) > 0L)
                    {
                        zeroType = ReceiptCase.SubsequentEntry;
                    }
                }

                bool ResultOk = false;
                DateTime dbTime = Utils.DatabaseTime();
                Cursor.Current = Cursors.WaitCursor;
                GlobalVars.Action();
                long InvoiceNr = NextInvoiceNumber;
                string sql = "";
                try
                {
                    TransactionNr = "";
                    RunningBill = true;

                    // Sie wird als eigene Verkaufsart angelegt
                    int SaleType = 12;
                    sql += SQLCommand.InvoiceHeader(InvoiceNr, SaleType, dbTime, null, 0, 0, 0, 0, Guid.NewGuid().ToString());
                    sql += SQLCommand.InvoicePayments(Setting.DefaultPaymentCategory, 0);
                    // Unlike the monthly receipt, the contact text and date come from the current
                    // local time, not from a due date.
                    sql += SQLCommand.InvoiceContactRequestNrs($"Nullbeleg { DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") }", DateTime.Now);

                    sql = SQLCommand.CreateTryCatchBlock(sql);
                    Convert.ToInt64(GlobalVars.DataBase.ExecuteScalar(sql, DataBase.DatabaseType.LocaleDatabase));

                    GlobalVars.Billing.LastSavedInvoiceNr = InvoiceNr;

                    // zeroType goes to SignZero as it stands, including Null when no known bit
                    // matched.
                    SignZero(InvoiceNr, dbTime, zeroType);

                    SetCurrentInvoicePrintInfos(null, 0);
                    // Printing is started without waiting, so the method returns before the
                    // receipt has been printed.
                    Task.Run(() => PrintCurrentInvoiceAsync(null, 0, false));

                    // The monthly due date is cleared here as well, so it is worked out again
                    // after any zero receipt.
                    m_nextmonthlyzerobill = null;

                    ResultOk = true;
                    m_lastBill = DateTime.Now;
                    return ResultOk;
                }
                catch (Exception ex)
                {
                    Log.LogError(ex, "Billing.CreateZeroBill");
                    return ResultOk;
                }
                finally
                {
                    GlobalVars.DataBase.CloseConnections();
                    Cursor.Current = Cursors.Default;
                    GlobalVars.Billing.RunningBill = false;
                    GlobalVars.Billing.CurrentBillingMode = BillingMode.Menu;
                }
            }

            return true;
        }

        /// <summary>
        /// The synchronous form of sending items to the dispensing system. It stops at the first
        /// failed command when CancelDispensingSystemOnErrror is set, otherwise it gathers the
        /// failures and reports them at the end.
        /// </summary>
        [Obsolete]
        public bool SendToDispensingSystem(List<CartItem> cartItemList)
        {
            try
            {
                string sCmd = "";
                string sMsg = "";

                // Only items with a dispensing code and a nonzero quantity are sent. An empty list
                // opens no connection and returns true.
                var ItemsToSend = cartItemList.Where(q => q.DispensingSystemCode != null && q.Pieces != 0).ToList();
                List<string> CommandSent = new List<string>();

                if (ItemsToSend.Count() > 0)
                {
                    Display?.Invoke(this, new cardsandkeys.DisplayEventArgs(Resources.Msg_CommunicationDispensingStarted));

                    TcpClient dispClient = new TcpClient();
                    // The server IP must be a literal address, because IPAddress.Parse accepts no
                    // host names.
                    IPEndPoint ep = new IPEndPoint(System.Net.IPAddress.Parse(Setting.DispensingSystemServerIP), Setting.DispensingSystemServerPort);
                    dispClient.Connect(ep);

                    NetworkStream netStream = dispClient.GetStream();
                    ASCIIEncoding asEncoding = new ASCIIEncoding();
                    byte[] sendBytes;

                    foreach (CartItem ci in ItemsToSend)
                    {
                        // One cart item can feed several devices whose codes are separated by ';'.
                        // Each device gets its own command with the same quantity.
                        string[] DeviceCodeList = ci.DispensingSystemCode.Split(';');
                        int iSaleCount = (int)ci.Pieces;

                        foreach (string DeviceCode in DeviceCodeList)
                        {
                            // The quantity goes into the template through
                            // DispensingSystemCommandCode, which uses its absolute value in the [S
                            // field.
                            sCmd = DispensingSystemCommandCode(Convert.ToInt32((int)ci.Pieces), DeviceCode);

                            // When the template has an [S field, the quantity is already inside
                            // the command, and the prefix only carries the sign as 1 or -1.
                            // Otherwise the prefix is the signed count. For example, 3 pieces
                            // without [S become "<cmd>3;…</cmd>".
                            if (Setting.DispensingSystemCMDSetup.Contains("[S"))
                            {
                                if (iSaleCount > 0)
                                    sCmd = "<cmd>1;" + sCmd + "</cmd>";
                                else
                                    sCmd = "<cmd>-1;" + sCmd + "</cmd>";
                            }
                            else
                            {
                                sCmd = "<cmd>" + iSaleCount.ToString() + ";" + sCmd + "</cmd>";
                            }

                            sendBytes = asEncoding.GetBytes(sCmd);

                            netStream.Write(sendBytes, 0, sendBytes.Length);
                            netStream.Flush();
                            // The reply is read into the same buffer, so at most as many bytes as
                            // the command had are read.
                            netStream.Read(sendBytes, 0, sendBytes.Length);

                            // A reply whose first character is "0" counts as accepted. Anything
                            // else is recorded in sMsg as "count description".
                            if (asEncoding.GetString(sendBytes).Substring(0, 1) != "0")
                            {
                                sMsg += iSaleCount.ToString() + " " + ci.Description + "\n";

                                // Without cancel-on-error the failed command is neither reversed
                                // nor added to CommandSent, and the loop moves on.
                                if (!Setting.CancelDispensingSystemOnErrror)
                                    continue;

                                foreach (string s in CommandSent)
                                {
                                    // Each sent command is reversed by negating its prefix. For
                                    // example, "<cmd>3;0012</cmd>" gives 3 from the text between
                                    // index 5 and the first ';', and sends "<cmd>-3;0012</cmd>".
                                    int count = -1 * Convert.ToInt32(s.Substring(5, s.IndexOf(";") - 5));
                                    string sReverse = "<cmd>" + count + s.Substring(s.IndexOf(";"));
                                    sendBytes = asEncoding.GetBytes(sReverse);

                                    netStream.Write(sendBytes, 0, sendBytes.Length);
                                    netStream.Flush();
                                    netStream.Read(sendBytes, 0, sendBytes.Length);
                                }

                                Utils.ShowMessage(Resources.Msg_ErrorOnSendToDispensingSystem + "\r\n" + sMsg, "", MessageBoxButtons.OK, true, 3);
                                return false;
                            }
                            CommandSent.Add(sCmd);
                        }
                    }

                    // Failures gathered without cancel-on-error are raised as a billing error and
                    // logged, but the method still returns true.
                    if (sMsg.Length > 0)
                    {
                        ThrowBillingError("Fehler beim Senden an Schankanlage\n" + sMsg);
                        Log.LogError(sMsg, "Billing.SendToDispensingSystem", false);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.SendToDispensingSystem");
                return true;
            }
        }

        /// <summary>
        /// The asynchronous form of sending items to the dispensing system. The socket work runs on
        /// a pool thread, while Display is raised before it and for each item. It returns false
        /// only when a command failed while CancelDispensingSystemOnErrror is set. The catch logs
        /// the exception and returns true.
        /// </summary>
        public async Task<bool> SendToDispensingSystemAsync(List<CartItem> cartItemList)
        {
            try
            {
                string sCmd = "";
                string sMsg = "";

                var _itemsToSend = cartItemList.Where(q => q.DispensingSystemCode != null && q.Pieces != 0).ToList();
                List<string> _commandSent = new List<string>();
                bool _dispensingSystemSucceed = true;

                if (_itemsToSend.Count() > 0)
                {
                    Display?.Invoke(this, new cardsandkeys.DisplayEventArgs(Resources.Msg_CommunicationDispensingStarted));

                    // Connecting, writing and reading all happen inside Task.Run, so the calling
                    // thread is not blocked on the network.
                    await Task.Run(() =>
                    {
                        TcpClient dispClient = new TcpClient();
                        IPEndPoint ep = new IPEndPoint(System.Net.IPAddress.Parse(Setting.DispensingSystemServerIP), Setting.DispensingSystemServerPort);
                        dispClient.Connect(ep);

                        NetworkStream netStream = dispClient.GetStream();
                        ASCIIEncoding asEncoding = new ASCIIEncoding();
                        byte[] sendBytes;
                        foreach (CartItem ci in _itemsToSend)
                        {
                            string[] DeviceCodeList = ci.DispensingSystemCode.Split(';');
                            int iSaleCount = (int)ci.Pieces;

                            // Shows each item's quantity and description, prefixed with
                            // CARD_READER_DISPLAY_KEY, before its commands are sent.
                            Display?.Invoke(this, new cardsandkeys.DisplayEventArgs(CARD_READER_DISPLAY_KEY + iSaleCount.ToString() + " " + ci.Description));

                            foreach (string DeviceCode in DeviceCodeList)
                            {
                                sCmd = DispensingSystemCommandCode(Convert.ToInt32((int)ci.Pieces), DeviceCode);

                                if (Setting.DispensingSystemCMDSetup.Contains("[S"))
                                {
                                    if (iSaleCount > 0)
                                        sCmd = "<cmd>1;" + sCmd + "</cmd>";
                                    else
                                        sCmd = "<cmd>-1;" + sCmd + "</cmd>";
                                }
                                else
                                {
                                    // Same prefix rule as the synchronous form: the signed count,
                                    // or only the sign when the template has an [S field.
                                    sCmd = "<cmd>" + iSaleCount.ToString() + ";" + sCmd + "</cmd>";
                                }

                                sendBytes = asEncoding.GetBytes(sCmd);

                                netStream.Write(sendBytes, 0, sendBytes.Length);
                                netStream.Flush();
                                netStream.Read(sendBytes, 0, sendBytes.Length);

                                if (asEncoding.GetString(sendBytes).Substring(0, 1) != "0")
                                {
                                    sMsg += iSaleCount.ToString() + " " + ci.Description + "\n";

                                    // On failure with cancel-on-error, every command accepted so
                                    // far is sent again with its prefix negated, a billing error
                                    // is raised and the result becomes false. The loop does not
                                    // stop, so the remaining items are still sent.
                                    if (Setting.CancelDispensingSystemOnErrror)
                                    {
                                        foreach (string s in _commandSent)
                                        {
                                            int count = -1 * Convert.ToInt32(s.Substring(5, s.IndexOf(";") - 5));
                                            string sReverse = "<cmd>" + count + s.Substring(s.IndexOf(";"));
                                            sendBytes = asEncoding.GetBytes(sReverse);

                                            netStream.Write(sendBytes, 0, sendBytes.Length);
                                            netStream.Flush();
                                            netStream.Read(sendBytes, 0, sendBytes.Length);
                                        }


                                        ThrowBillingError(Resources.Msg_ErrorOnSendToDispensingSystem + "\r\n" + sMsg);
                                        _dispensingSystemSucceed = false;
                                    }
                                }
                                else
                                {
                                    // Only accepted commands are remembered, so a reversal never
                                    // replays a command the server refused.
                                    _commandSent.Add(sCmd);
                                }
                            }
                        }
                    });

                    // Any failure, whether reversed or not, is raised again as
                    // Error_SendingToDispensing together with the collected lines, and then
                    // logged.
                    if (sMsg.Length > 0)
                    {
                        ThrowBillingError(Resources.Error_SendingToDispensing + "\n" + sMsg);
                        Log.LogError(sMsg, "Billing.SendToDispensingSystemAsync", false);
                    }
                }

                return _dispensingSystemSucceed;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.SendToDispensingSystemAsync");
                return true;
            }
        }

        /// <summary>
        /// Fills the template DispensingSystemCMDSetup by replacing the first [P…P], [S…S], [K…K]
        /// and [T…T] field with the device code, the absolute quantity, DatabaseUserNumber and
        /// m_tabledesc. Each value is left-padded with '0' to the field's inner width.
        /// </summary>
        public string DispensingSystemCommandCode(int Pieces, string DispensingSystemCode)
        {
            int pos = 0; int len = 0;
            string s = GlobalVars.Setting.DispensingSystemCMDSetup;
            string chr = "";

            chr = DispensingSystemCode;
            pos = s.IndexOf("[P");
            if (pos >= 0)
            {
                // The width runs from "[P" to the next "P]". For example, "[PPP]" is 5 characters,
                // gives a padding width of 3 and turns code "7" into "007". A longer value is not
                // cut and keeps its full length.
                len = s.IndexOf("P]", pos) + 2 - pos;
                s = s.Remove(pos, len).Insert(pos, chr.PadLeft(len - 2, '0'));
            }

            // Math.Abs drops the sign, so -2 and 2 both fill the [S field as "2" padded. The sign
            // travels in the "<cmd>" prefix instead.
            chr = Math.Abs(Pieces).ToString();
            pos = s.IndexOf("[S");
            if (pos >= 0)
            {
                len = s.IndexOf("S]", pos) + 2 - pos;
                s = s.Remove(pos, len).Insert(pos, chr.PadLeft(len - 2, '0'));
            }

            // [K takes DatabaseUserNumber from the settings, padded in the same way.
            chr = GlobalVars.Setting.DatabaseUserNumber.ToString();
            pos = s.IndexOf("[K");
            if (pos >= 0)
            {
                len = s.IndexOf("K]", pos) + 2 - pos;
                s = s.Remove(pos, len).Insert(pos, chr.PadLeft(len - 2, '0'));
            }

            // [T takes the current table description, m_tabledesc, which DefaultTableBook and
            // table booking set.
            chr = m_tabledesc;
            pos = s.IndexOf("[T");
            if (pos >= 0)
            {
                len = s.IndexOf("T]", pos) + 2 - pos;
                s = s.Remove(pos, len).Insert(pos, chr.PadLeft(len - 2, '0'));
            }

            return s;
        }

        /// <summary>
        /// Turns a list of stock-correction items into a signed, printed invoice paid in cash. An
        /// empty list creates no invoice but still returns true. An exception is logged, shown in a
        /// message box, and returns false.
        /// </summary>
        public bool CreateBillFromStockCorrection(List<CartItem> stockCartItemList)
        {
            bool ResultOk = false;
            DateTime dbTime = Utils.DatabaseTime();
            GlobalVars.Action();
            LastBillingAction = DateTime.Now;

            try
            {
                // The fiskaltrust connection is opened first when needed, because signing the
                // invoice below depends on it.
                if (GlobalVars.Setting.RunFiskaltrust && !_ftE131.Connected)
                {
                    _ftE131.Connect(0x10000);
                }

                // A monthly zero receipt that is due is created first, so it gets the earlier
                // invoice number. Its return value is not checked.
                CreateMonthlyZeroBill();

                GlobalVars.Billing.TransactionNr = "";
                Cursor.Current = Cursors.WaitCursor;
                m_runningbill = true;
                decimal CashReceivedAmount;
                CashReceivedAmount = 0;
                long InvoiceNr = NextInvoiceNumber;
                if (stockCartItemList.Count() > 0)
                {
                    StringBuilder sql = new StringBuilder();

                    // Training mode stores the invoice as sale type 9 instead of 0.
                    int TypeOfSale = GlobalVars.Setting.TrainingModeIsActive ? 9 : 0;
                    sql.Append(SQLCommand.InvoiceHeader(InvoiceNr, TypeOfSale, dbTime, null, 0, 0, CashReceivedAmount, 0, Guid.NewGuid().ToString()));

                    foreach (CartItem ci in stockCartItemList)
                    {
                        // Each item raises the sale counter, is added to _cart and gets its own
                        // product row. The payment below then uses the total of _cart.
                        m_salecounter += 1;
                        _cart.Items.Add(ci);
                        sql.Append(SQLCommand.InvoiceProductSold(ci));
                    }

                    // The single payment row uses the cash payment category for _cart.ItemTotal.
                    sql.Append(SQLCommand.InvoicePayments(Setting.CashPaymentCategory, _cart.ItemTotal));
                    sql.Append(SQLCommand.SetSaleNr());
                    sql.Append(SQLCommand.InvoiceContactRequestNrs(Resources.PrintInfo_DayClose, dbTime));
                    // The whole batch is wrapped by CreateTryCatchBlock before it runs as one
                    // ExecuteScalar. A non-numeric result throws in Convert.ToInt64 and lands in
                    // the catch before anything is signed.
                    sql = new StringBuilder(SQLCommand.CreateTryCatchBlock(sql.ToString()));

                    Convert.ToInt64(GlobalVars.DataBase.ExecuteScalar(sql.ToString(), DataBase.DatabaseType.LocaleDatabase));
                    LastSavedInvoiceNr = InvoiceNr;

                    // Unlike the zero receipts, this uses Sign and not SignZero, because the
                    // invoice has product rows and an amount.
                    Sign(InvoiceNr, dbTime);

                    SetCurrentInvoicePrintInfos(null, 0);
                    Task.Run(() => PrintCurrentInvoiceAsync(null, 0, false));

                    // Marks new data for the web transfer, but only when transfer is enabled and
                    // the flag is not already set.
                    if (GlobalVars.Setting.Transfer && !GlobalVars.WebTransfer.DataToTransfer)
                        GlobalVars.WebTransfer.DataToTransfer = true;

                    m_lastBill = DateTime.Now;
                    // DeleteBill(true) is called after signing and starting the print. It receives
                    // the true flag.
                    DeleteBill(true);
                }

                ResultOk = true;
                return ResultOk;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.CreateBillFromStockCorrection");
                MessageBox.Show(ex.Message, Resources.Error_Message + "Rechnung erstellen");
                return ResultOk;
            }
            finally
            {
                // The finally block resets the cursor and sets CurrentBillingMode to Menu on every
                // path. Unlike the zero receipts, it does not close database connections.
                Cursor.Current = Cursors.Default;
                GlobalVars.Billing.CurrentBillingMode = BillingMode.Menu;
                m_runningbill = false;
            }
        }

        /// <summary>
        /// Records how much was paid from a card for an invoice as a row in the in-memory table
        /// tmpCardAmount. Amounts of zero or less add no row, and errors are only logged.
        /// </summary>
        public void SaveAmountOnCard(long invoiceNr, decimal amountOnCard)
        {
            try
            {
                if (amountOnCard > 0)
                {
                    DataRow dr = GlobalVars.DataBase.Data.Tables["tmpCardAmount"].NewRow();
                    dr["cardamount"] = amountOnCard;
                    // payedamount is the balance before paying minus amountOnCard. For example, a
                    // balance of 50 with an amountOnCard of 30 stores cardamount 30, payedamount
                    // 20 and prevamount 50.
                    dr["payedamount"] = AvailableAmountOnCardBeforePaying - amountOnCard;
                    dr["prevamount"] = AvailableAmountOnCardBeforePaying;
                    dr["ID_Invoice"] = invoiceNr;
                    GlobalVars.DataBase.Data.Tables["tmpCardAmount"].Rows.Add(dr);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.SaveAmountOnCard");
            }
        }

        /// <summary>
        /// Sets table id and description from the default-table settings and chair to 0 before
        /// booking, so TableBook works on the default table. The [T field of dispensing commands
        /// then uses that description.
        /// </summary>
        public void DefaultTableBook()
        {
            m_tableid = GlobalVars.Setting.DefaultTable;
            m_chairnr = 0;
            m_tabledesc = GlobalVars.Setting.DefaultTableDescription;
            TableBook(false, BookingStatus.Classic, false);
        }
    }
}
