/*
 * Builds and runs the SQL behind a point-of-sale cash system: cash book entries, cashier closes,
 * an imported support-amount file, cancelled orders, table transfers, user lookups and the sale
 * schedule for the current business day. Some methods run their statements at once on the shared
 * connections in GlobalVars; others only return SQL text for the caller to run, sometimes inside
 * the transaction wrapper built by CreateTryCatchBlock. Values go into the SQL text through Utils
 * formatting helpers or the private SQLId and SQLQuoted helpers. The field m_recordnr is shared
 * state, set by UpdateCashBook and read back through RecordNr. The rows SQLEuroNotes returns have
 * the CashValue and Amo columns that SaveCashierClose reads.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using privitix.classes;
using System.Windows.Forms;
using System.IO;
using System.Globalization;

namespace privitix
{
    public partial class SQLCommands
    {
        /// <summary>
        /// Inserts a new cash book row when ID_Cashbook is 0, otherwise updates the given row;
        /// returns the row id, or -1 when RecordDate is earlier than MaxRecordDate(). The stored
        /// amount is AmountIn minus AmountOut, so 10 in and 3 out stores 7, and 0 in and 4 out
        /// stores -4.
        /// </summary>
        public int UpdateCashBook(int ID_Cashbook, DateTime RecordDate, string RecordDesc,int RecordNr, decimal AmountIn, decimal AmountOut, decimal Tax,string User, int? ID_ContactPaymentCategory = null)
        {
            string strSQL = "";
            // Reset first so that the -1 path and an empty table both leave RecordNr at 1.
            m_recordnr = 1;
            if (RecordDate >= MaxRecordDate()) //nur die Kassenbucheinträge aus tagen nach dem Max(RecordDate) aus tCashbook bearbeiten
            {
                // Created with empty text; CommandText is replaced before each execution.
                SqlCommand cmdSQL = new SqlCommand(strSQL, GlobalVars.DataBase.WBVSQLSendConnection);
                if (ID_Cashbook == 0)
                {
                    //create an cashbook entry
                    cmdSQL.CommandText = "SELECT MAX(RecordNr) AS MAXRec FROM tCashBook;";
                    object scalar = cmdSQL.ExecuteScalar();
                    // MAX over an empty table yields DBNull, so the first entry keeps number 1;
                    // with a current maximum of 41 the new entry gets 42.
                    if (!Convert.IsDBNull(scalar))
                    {
                        m_recordnr = Convert.ToInt32(scalar) + 1;
                    }

                    // In transfer mode the extra OPOSNR column is filled with this station's
                    // POSNR; the column list and the SELECT values must stay in the same order.
                    if (!GlobalVars.Setting.Transfer)
                    {
                        strSQL = "INSERT INTO tCashBook (RecordNr,ID_Contact,RecordDesc,RecordDate,amount,cUser,cDate,tax,ID_ContactPaymentCategory) ";
                        strSQL += "SELECT " + m_recordnr.ToString() + "," + GlobalVars.Setting.RestaurantId.ToString() + ",";
                    }
                    else
                    {
                        strSQL = "INSERT INTO tCashBook (OPOSNR,RecordNr,ID_Contact,RecordDesc,RecordDate,amount,cUser,cDate,tax,ID_ContactPaymentCategory) ";
                        strSQL += "SELECT " + GlobalVars.Setting.POSNR.ToString() + "," + m_recordnr.ToString() + "," + GlobalVars.Setting.RestaurantId.ToString() + ",";
                    }
                    strSQL += Utils.SQLText(RecordDesc) + ",";
                    strSQL += Utils.SQLDate(RecordDate) + ",";
                    strSQL += Utils.SQLNumber(AmountIn - AmountOut) + ",";
                    strSQL += Utils.SQLText(User) + ",";
                    strSQL += Utils.SQLDate(DateTime.Now) + ",";
                    strSQL += Utils.SQLNumber(Tax) + ",";
                    if (ID_ContactPaymentCategory.HasValue) strSQL += Utils.SQLNumber(ID_ContactPaymentCategory.Value);
                    else strSQL += "null";
                    cmdSQL.CommandText = strSQL;
                    cmdSQL.ExecuteNonQuery();
                    // The new id is read back as the highest ID_CashBook in the table; if that is
                    // DBNull the caller gets the 0 it passed in.
                    cmdSQL.CommandText = "SELECT MAX(ID_CashBook) AS MAXID FROM tCashBook;";
                    scalar = cmdSQL.ExecuteScalar();
                    if (!Convert.IsDBNull(scalar))
                    {
                        ID_Cashbook = Convert.ToInt32(scalar);
                    }
                    return ID_Cashbook;
                }
                else
                {
                    // On update the caller's record number becomes the current one, and the row is
                    // renumbered to it.
                    m_recordnr = RecordNr;
                    //edit existing cashbook entry
                    strSQL = "UPDATE tCashBook SET RecordNr=" + Utils.SQLNumber(RecordNr) + ",";
                    strSQL += "RecordDesc=" + Utils.SQLText(RecordDesc) + ",";
                    strSQL += "RecordDate=" + Utils.SQLDate(RecordDate) + ",";
                    strSQL += "amount=" + Utils.SQLNumber(AmountIn - AmountOut) + ",";
                    strSQL += "tax=" + Utils.SQLNumber(Tax);
                    strSQL += ",cUser=" + Utils.SQLText(User);
                    strSQL += " WHERE ID_CashBook=" + ID_Cashbook.ToString();
                    // Rows with AllowUpdate or ID_Online set are left untouched, yet the method
                    // still returns ID_Cashbook as if the update happened.
                    strSQL += " AND AllowUpdate IS NULL AND ID_Online IS NULL";
                    cmdSQL.CommandText = strSQL;
                    cmdSQL.ExecuteNonQuery();
                    return ID_Cashbook;
                }
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Last record number handled by UpdateCashBook: the new number after an insert, the passed
        /// number after an update, and 1 after a rejected date.
        /// </summary>
        public int RecordNr
        {
            get { return m_recordnr; }
            set { m_recordnr = value; }
        }

        /// <summary>
        /// Lists every banknote value with the summed counted amounts from all closes at or after
        /// dtClose; the LEFT JOIN keeps values with no counts, whose Amo is then null. Highest
        /// value first.
        /// </summary>
        public string SQLEuroNotes(DateTime dtClose)
        {
            return @"SELECT tEuroBankNotes.CashValue, tEuroBankNotes.CashDesc, tCashierClose.Amo " +
                    "FROM tEuroBankNotes LEFT JOIN " +
                    "(SELECT CashValue,sum(Amount) AS Amo FROM tCashierClose INNER JOIN tCashierCloseHeader On tCashierClose.ID_CashierCloseHeader=tCashierCloseHeader.ID_CashierCloseHeader WHERE (tCashierCloseHeader.CloseDateTime)>=" + Utils.SQLDate(dtClose) + " GROUP BY CashValue) tCashierClose " +
                    "ON tEuroBankNotes.CashValue = tCashierClose.CashValue " +
                    "ORDER BY tEuroBankNotes.CashValue DESC;";
        }

        /// <summary>
        /// Writes one close header, then one line per counted value, then a cash book shortfall
        /// entry; returns 0 on success and -1 if any step throws. Statements already run before a
        /// failure stay in the database.
        /// </summary>
        public int SaveCashierClose(DateTime closeTime, DataTable dtEN, decimal variousAmount, decimal deficiency)
        {
            string strSQL;
            string strSQLSub;
            int ret;
            try
            {
                strSQL = string.Empty;
                strSQLSub = String.Empty;

                // OPOSNR is added to both the column list and every value list only in transfer
                // mode, so both must change together.
                strSQL = "INSERT INTO tCashierCloseHeader(CloseDateTime,VariousAmount,deficiency,cUser,cDate";
                if (GlobalVars.Setting.Transfer)
                {
                    strSQL += ",OPOSNR";
                }
                strSQL += ") ";

                SqlCommand cmdSQL = new SqlCommand();
                cmdSQL.Connection = GlobalVars.DataBase.WBVSQLSendConnection;

                strSQLSub = strSQL + " SELECT " + Utils.SQLDate(closeTime) + ", ";
                strSQLSub += Utils.SQLNumber(variousAmount) + ", ";
                strSQLSub += Utils.SQLNumber(deficiency) + ", ";
                strSQLSub += "'" + GlobalVars.Setting.DatabaseUser + "', ";
                strSQLSub += Utils.SQLDate(DateTime.Now);

                if (GlobalVars.Setting.Transfer)
                {
                    strSQLSub += "," + GlobalVars.Setting.POSNR.ToString();
                }

                cmdSQL.CommandText = strSQLSub;

                //Header
                cmdSQL.ExecuteNonQuery();
                // The header id is taken as the highest id written by this database user; if none
                // is found the lines are written with header id 0.
                strSQLSub = "SELECT MAX(ID_CashierCloseHeader) AS NAXID FROM tCashierCloseHeader WHERE cUser='" + GlobalVars.Setting.DatabaseUser + "'";
                cmdSQL.CommandText = strSQLSub;
                object scalar = cmdSQL.ExecuteScalar();
                int closeHeaderID = 0;
                if (!Convert.IsDBNull(scalar))
                {
                    closeHeaderID = Convert.ToInt32(scalar);
                }
                strSQL = "INSERT INTO tCashierClose(ID_CashierCloseHeader,Amount,CashValue,cUser,cDate";
                if (GlobalVars.Setting.Transfer)
                {
                    strSQL += ",OPOSNR";
                }
                strSQL += ") ";

                //Line
                for (int i = 0; i < dtEN.Rows.Count; i++)
                {
                    // Null and zero amounts are skipped, so denominations that were not counted
                    // produce no line.
                    if (!Convert.IsDBNull(dtEN.Rows[i]["Amo"]) && Convert.ToDecimal(dtEN.Rows[i]["Amo"]) != 0m)
                    {
                        strSQLSub = strSQL + " SELECT " + closeHeaderID.ToString() + ",";
                        strSQLSub += Utils.SQLNumber(Convert.ToDecimal(dtEN.Rows[i]["Amo"])) + ", ";
                        strSQLSub += Utils.SQLNumber(Convert.ToDecimal(dtEN.Rows[i]["CashValue"])) + ", ";
                        strSQLSub += "'" + GlobalVars.Setting.DatabaseUser + "', ";
                        strSQLSub += Utils.SQLDate(DateTime.Now);
                        if (GlobalVars.Setting.Transfer)
                        {
                            strSQLSub += "," + GlobalVars.Setting.POSNR.ToString();
                        }

                        cmdSQL.CommandText = strSQLSub;
                        cmdSQL.ExecuteNonQuery();
                    }
                }
                // A non-zero deficiency becomes a cash book entry dated today with the deficiency
                // as the incoming amount; a deficiency of -5 therefore records an amount of -5.
                if (deficiency != 0.0m)
                {
                    UpdateCashBook(0,DateTime.Today, "Kassenmanko",0, deficiency, 0.0m, 0.0m, GlobalVars.Setting.DatabaseUser);
                }
                ret = 0;
            }
            catch
            {
                ret = -1;
            }
            return ret;
        }

        /// <summary>
        /// Returns a query summing pieces and price per menu and sold type within the range. One
        /// day is added to end so the upper bound is exclusive and the end day is fully included:
        /// begin of the 1st and end of the 3rd select solddate from the 1st up to, but not
        /// including, the 4th.
        /// </summary>
        public string SQLMenueStat(DateTime begin,DateTime end)
        {
            end = end.AddDays(1);
            string strSQL = "SELECT tBuffetMenueSold.ID_BuffetMenue,'' AS MenueDesc,0 AS Nr,tBuffetMenueSold.SoldType,";
            strSQL += "Sum(tBuffetMenueSold.pieces) AS Amount,Sum(tBuffetMenueSold.spprice) AS Price ";
            strSQL += " FROM tBuffetMenueSold ";
            strSQL += "WHERE tBuffetMenueSold.solddate>=" + Utils.SQLDate(begin) + " AND tBuffetMenueSold.solddate<" + Utils.SQLDate(end);
            strSQL += "GROUP BY tBuffetMenueSold.ID_BuffetMenue,tBuffetMenueSold.SoldType ";
            return strSQL;
        }

        /// <summary>
        /// Imports a semicolon-separated file of personnel number and amount into tSupportByFile,
        /// then returns each contact's total of amounts not yet paid out. Without the file only the
        /// totals are read.
        /// </summary>
        public DataTable dtSupportFile(string AmountFilePath)
        {
            string strSQL;
            int personalNrLength = 4;
            personalNrLength = GlobalVars.Setting.PersonalNrLength;

            if (GlobalVars.DataBase.WBVSQLConnection.State != System.Data.ConnectionState.Open)
            {
                GlobalVars.DataBase.WBVSQLConnection.Open();
            }

            if (File.Exists(AmountFilePath))
            {
                // The file is renamed before reading by inserting a timestamp before its last four
                // characters, so "support.txt" becomes "support_yyyyMMdd_HHmmss.txt" and a later
                // call does not import it again.
                string newFile = AmountFilePath.Insert(AmountFilePath.Length - 4, "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss"));
                File.Move(AmountFilePath, newFile);
                StreamReader reader = new StreamReader(newFile);
                while (reader.Peek() >= 0)
                {
                    string[] textLineFields = reader.ReadLine().Split(';');
                    decimal amount = 0.0m;
                    try
                    {
                        // Normalises the decimal separator to the current culture: "12.50" is read
                        // as 12,50 under a comma culture, and "12,50" as 12.50 under a point
                        // culture.
                        if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
                        {
                            amount = Convert.ToDecimal(textLineFields[1].Replace(".", ","));
                        }
                        else
                        {
                            amount = Convert.ToDecimal(textLineFields[1].Replace(",", "."));
                        }
                        strSQL = "INSERT INTO tSupportByFile (ID_Contact,Amount,PeriodDate,PayOutDate,cDate,cUser) ";
                        strSQL += "SELECT TOP 1 ID_Contact,";
                        strSQL += Utils.SQLNumber(amount) + ",";
                        strSQL += Utils.SQLDate(DateTime.Today) + ",";
                        strSQL += "NULL,";
                        strSQL += Utils.SQLDate(DateTime.Now) + ",";
                        strSQL += "'" + GlobalVars.Setting.DatabaseUser + "'";
                        strSQL += " FROM tContactEmployeeGroup WHERE PersonalNr=@PersonalNr;";
                        SqlCommand cmdSQL = new SqlCommand(strSQL, GlobalVars.DataBase.WBVSQLConnection);
                        // The personnel number is left-padded with zeros to PersonalNrLength, so
                        // "42" with length 4 matches "0042"; when no contact matches, TOP 1
                        // selects nothing and no row is inserted.
                        cmdSQL.Parameters.AddWithValue("@PersonalNr", textLineFields[0].PadLeft(personalNrLength, '0'));
                        cmdSQL.ExecuteNonQuery();
                    }
                    catch {  }
                    
                }
            }

            // Sums every unpaid row, including rows from earlier imports, one row per contact in
            // column sAMO.
            strSQL = "SELECT ID_Contact,SUM(Amount) AS sAMO FROM tSupportByFile WHERE PayOutDate Is NULL GROUP BY ID_Contact;";
            SqlDataAdapter adapterSupport = new SqlDataAdapter(strSQL, GlobalVars.DataBase.WBVSQLConnection);
            DataTable dtSupportAmounts = new DataTable("SupportAmounts");
            adapterSupport.Fill(dtSupportAmounts);
            
            return dtSupportAmounts;
        }

        /// <summary>
        /// Records a cancelled cart item for the given table and returns false if building or
        /// running the insert throws, for example when idTable is not a whole number.
        /// </summary>
        public bool SaveCancelledOrder(classes.entity.CartItem cartItem, string idPerson, string idTable, bool blnLoss, decimal? pieces = null)
        {
            try
            {
                string strSQL = "INSERT INTO tBuffetMenueOrderCancelled (ID_BuffetMenue,OrderDate,ID_Person,ID_Table,pieces,spprice,ID_SoldCategory,SoldType,cUser,POSNR) ";
                strSQL += "SELECT " + cartItem.ID_Sell.ToString();
                strSQL += "," + Utils.SQLDate(DateTime.Now);
                if (idPerson == null)
                { strSQL += ",NULL"; }
                else
                { strSQL += "," + SQLId(idPerson); }
                strSQL += "," + SQLId(idTable);
                // When pieces is given it overrides the item's quantity and the price is
                // recomputed from GrossPrice: 2 pieces at 3.50 store 7.00; otherwise the item's
                // Pieces and Total are stored.
                strSQL += "," + Utils.SQLNumber(pieces == null? cartItem.Pieces: (decimal)pieces);
                strSQL += "," + Utils.SQLNumber(pieces == null ? cartItem.Total : (decimal)pieces * cartItem.GrossPrice);
                // The loss flag picks the sold category: 0 for a loss, 1 otherwise.
                if (blnLoss)
                {
                    strSQL += ",0";
                }
                else
                {
                    strSQL += ",1";
                }
                strSQL += "," + SQLQuoted(cartItem.SellType);
                strSQL += ",'" + GlobalVars.Setting.DatabaseUser + "'";
                strSQL += "," + GlobalVars.Setting.POSNR.ToString() + ";";
                if (GlobalVars.DataBase.WBVSQLConnection.State != System.Data.ConnectionState.Open)
                {
                    GlobalVars.DataBase.WBVSQLConnection.Open();
                }
                SqlCommand cmdSQL = new SqlCommand(strSQL, GlobalVars.DataBase.WBVSQLConnection);
                cmdSQL.ExecuteNonQuery();
                return true;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Same insert as SaveCancelledOrder, but person, table and sold category come from the
        /// current global customer and billing state; no person is written when no customer exists.
        /// </summary>
        public bool SaveCancelledOrderFromMobile(classes.entity.CartItem CartItem)
        {
            try
            {
                string strSQL = "INSERT INTO tBuffetMenueOrderCancelled (ID_BuffetMenue,OrderDate,ID_Person,ID_Table,pieces,spprice,ID_SoldCategory,SoldType,cUser,POSNR) ";
                strSQL += "SELECT " + CartItem.Id.ToString();
                strSQL += "," + Utils.SQLDate(DateTime.Now);
                if (!GlobalVars.Customer.Exists)
                { strSQL += ",NULL"; }
                else
                { strSQL += "," + GlobalVars.Customer.ID_Person.Value.ToString(); }
                strSQL += "," + GlobalVars.Billing.TableId.ToString();
                strSQL += "," + Utils.SQLNumber(CartItem.Pieces);
                strSQL += "," + Utils.SQLNumber(CartItem.Total);
                strSQL += "," + ((int)GlobalVars.Billing.CurrentSoldCategory).ToString();
                strSQL += "," + SQLQuoted(CartItem.SellType);
                strSQL += ",'" + GlobalVars.Setting.DatabaseUser + "'";
                strSQL += "," + GlobalVars.Setting.POSNR.ToString() + ";";
                if (GlobalVars.DataBase.WBVSQLConnection.State != System.Data.ConnectionState.Open)
                {
                    GlobalVars.DataBase.WBVSQLConnection.Open();
                }
                SqlCommand cmdSQL = new SqlCommand(strSQL, GlobalVars.DataBase.WBVSQLConnection);
                cmdSQL.ExecuteNonQuery();
                return true;
            }
            catch
            {
                return false;
            }

        }

        public string TableTransferToDoBoard(int OpenTableId,long SaleCounter)
        {
            string strSQL = "";

            strSQL += "\nSELECT @tmpId=MAX(tOpenTables.ID_OpenTable) FROM dbo.tOpenTables WHERE SaleCounter=" + SaleCounter.ToString() + ";\n";
            strSQL += "\nINSERT INTO dbo.tToDoStatus (ID_OpenTable,ID_Status,mDate,mClient) SELECT @tmpId,ID_Status,mDate,mClient FROM  dbo.tToDoStatus WHERE ID_OpenTable=" + OpenTableId.ToString() + ";\n";

            return strSQL;
        }

        /// <summary>
        /// Returns, but does not run, one INSERT whose UNION adds two rows in category 92: the
        /// sale's count and total against the current person and table, and their negatives against
        /// the target. A sale of 3 pieces for 12.00 gives rows 3/12.00 and -3/-12.00. Returns an
        /// empty string if building the text throws.
        /// </summary>
        public string SaveTableTransfer(DataRow drSale, string CurrentPersonId, string CurrentTableId, string TransferPersonId, string TransferTableId)
        {
            try
            {
                string strSQL = "INSERT INTO tBuffetMenueOrderCancelled (ID_BuffetMenue,OrderDate,ID_Person,ID_Table,pieces,spprice,ID_SoldCategory,SoldType,cUser,POSNR) ";
                strSQL += "SELECT " + drSale["ID_BuffetMenue"].ToString();
                strSQL += "," + Utils.SQLDate(DateTime.Now);
                // A person id of "0" means no person and is written as NULL; any other id must
                // parse as a whole number.
                if (CurrentPersonId == "0")
                { strSQL += ",NULL"; }
                else
                { strSQL += "," + SQLId(CurrentPersonId); }
                strSQL += "," + SQLId(CurrentTableId);
                strSQL += "," + drSale["cnt"].ToString();
                strSQL += "," + Utils.SQLNumber(Convert.ToDecimal(drSale["total"]));
                strSQL += ",92";
                strSQL += "," + SQLQuoted(drSale["SellType"]);
                strSQL += ",'" + GlobalVars.Setting.DatabaseUser + "'";
                strSQL += "," + GlobalVars.Setting.POSNR.ToString();

                // Neuerungen für TableTransfer---------------------------------------------------------------------
                strSQL += "\nUNION\n";
                strSQL += "SELECT " + drSale["ID_BuffetMenue"].ToString();
                strSQL += "," + Utils.SQLDate(DateTime.Now);
                if (TransferPersonId == "0")
                { strSQL += ",NULL"; }
                else
                { strSQL += "," + SQLId(TransferPersonId); }
                strSQL += "," + SQLId(TransferTableId);
                strSQL += "," + (-Convert.ToInt32(drSale["cnt"])).ToString();
                strSQL += "," + Utils.SQLNumber(-Convert.ToDecimal(drSale["total"]));
                strSQL += ",92";
                strSQL += "," + SQLQuoted(drSale["SellType"]);
                strSQL += ",'" + GlobalVars.Setting.DatabaseUser + "'";
                strSQL += "," + GlobalVars.Setting.POSNR.ToString() + ";";

                return strSQL;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Same two-row transfer as the DataRow overload, using the order item's product, pieces,
        /// total, sold type and its own order date instead of the current time.
        /// </summary>
        public string SaveTableTransfer(classes.mobile.OrderItem orderItem, string CurrentPersonId, string CurrentTableId, string TransferPersonId, string TransferTableId)
        {
            try
            {
                string strSQL = "INSERT INTO tBuffetMenueOrderCancelled (ID_BuffetMenue,OrderDate,ID_Person,ID_Table,pieces,spprice,ID_SoldCategory,SoldType,cUser,POSNR) ";
                strSQL += "SELECT " + orderItem.product.productId.ToString();
                strSQL += "," + Utils.SQLDate(orderItem.orderDate);
                if (CurrentPersonId == "0")
                { strSQL += ",NULL"; }
                else
                { strSQL += "," + SQLId(CurrentPersonId); }
                strSQL += "," + SQLId(CurrentTableId);
                strSQL += "," + Utils.SQLNumber(orderItem.pieces);
                strSQL += "," + Utils.SQLNumber(Convert.ToDecimal(orderItem.Total));
                strSQL += ",92";
                strSQL += "," + SQLQuoted(orderItem.soldType);
                strSQL += ",'" + GlobalVars.Setting.DatabaseUser + "'";
                strSQL += "," + GlobalVars.Setting.POSNR.ToString();

                // Neuerungen für TableTransfer---------------------------------------------------------------------
                strSQL += "\nUNION\n";
                strSQL += "SELECT " + orderItem.product.productId.ToString();
                strSQL += "," + Utils.SQLDate(orderItem.orderDate);
                if (TransferPersonId == "0")
                { strSQL += ",NULL"; }
                else
                { strSQL += "," + SQLId(TransferPersonId); }
                strSQL += "," + SQLId(TransferTableId);
                strSQL += "," + Utils.SQLNumber(-orderItem.pieces);
                strSQL += "," + Utils.SQLNumber(-orderItem.Total);
                strSQL += ",92";
                strSQL += "," + SQLQuoted(orderItem.soldType);
                strSQL += ",'" + GlobalVars.Setting.DatabaseUser + "'";
                strSQL += "," + GlobalVars.Setting.POSNR.ToString() + ";";

                return strSQL;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Same two-row transfer for a cart item, dated with the item's order date; the sold type
        /// is always 'BM' rather than taken from the item.
        /// </summary>
        public string SaveTableTransfer(classes.entity.CartItem cartItem, string CurrentPersonId, string CurrentTableId, string TransferPersonId, string TransferTableId)
        {
            try
            {
                string strSQL = "INSERT INTO tBuffetMenueOrderCancelled (ID_BuffetMenue,OrderDate,ID_Person,ID_Table,pieces,spprice,ID_SoldCategory,SoldType,cUser,POSNR) ";
                strSQL += "SELECT " + cartItem.ID_Sell.ToString();
                strSQL += "," + Utils.SQLDate(cartItem.OrderDate);
                if (CurrentPersonId == "0")
                { strSQL += ",NULL"; }
                else
                { strSQL += "," + SQLId(CurrentPersonId); }
                strSQL += "," + SQLId(CurrentTableId);
                strSQL += "," + Utils.SQLNumber(cartItem.Pieces);
                strSQL += "," + Utils.SQLNumber(Convert.ToDecimal(cartItem.Total));
                strSQL += ",92";
                strSQL += ",'BM'";
                strSQL += ",'" + GlobalVars.Setting.DatabaseUser + "'";
                strSQL += "," + GlobalVars.Setting.POSNR.ToString();

                // Neuerungen für TableTransfer---------------------------------------------------------------------
                strSQL += "\nUNION\n";
                strSQL += "SELECT " + cartItem.ID_Sell.ToString();
                strSQL += "," + Utils.SQLDate(cartItem.OrderDate);
                if (TransferPersonId == "0")
                { strSQL += ",NULL"; }
                else
                { strSQL += "," + SQLId(TransferPersonId); }
                strSQL += "," + SQLId(TransferTableId);
                strSQL += "," + Utils.SQLNumber(-cartItem.Pieces);
                strSQL += "," + Utils.SQLNumber(-cartItem.Total);
                strSQL += ",92";
                strSQL += ",'BM'";
                strSQL += ",'" + GlobalVars.Setting.DatabaseUser + "'";
                strSQL += "," + GlobalVars.Setting.POSNR.ToString() + ";";

                return strSQL;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Writes a cancellation for every item in the cart against the current billing table and
        /// returns true once every item has been attempted; each item's own result is not passed
        /// on.
        /// </summary>
        public bool SaveCancelledOrder(classes.entity.Cart cart, string idPerson, bool blnLoss)
        {
            try
            {
                foreach (classes.entity.CartItem cartItem in cart.Items)
                {
                    SaveCancelledOrder(cartItem, idPerson, GlobalVars.Billing.TableId.ToString(), blnLoss);
                }
                return true;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Reformats an id as an invariant whole number so only digits and a sign reach the SQL
        /// text: " 007" becomes "7", and non-numeric or out-of-range text throws.
        /// </summary>
        private static string SQLId(string id)
        {
            return long.Parse(id, NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Quotes a value as a SQL string literal, doubling apostrophes: O'Brien becomes
        /// 'O''Brien', and null becomes ''.
        /// </summary>
        private static string SQLQuoted(object value)
        {
            return "'" + Convert.ToString(value, CultureInfo.InvariantCulture).Replace("'", "''") + "'";
        }

        /// <summary>
        /// Wraps SQL text in a transaction with TRY/CATCH that rolls back and re-raises the error's
        /// message, severity and state. With a retry count above 0, the text runs inside a loop
        /// where a deadlock (error 1205) while the counter is below the count waits one second and
        /// tries again; any other error is re-raised and ends the loop.
        /// </summary>
        public string CreateTryCatchBlock(string sQLCommandText, int numberOfRetriesOnDeadLock = 0)
        {
            StringBuilder sb = new StringBuilder();

            if (numberOfRetriesOnDeadLock > 0)
            {
                sb.Append("DECLARE @ErrorCount int=0;\n");
                sb.Append(@"DECLARE @ErrorNumber int,@ErrorMessage NVARCHAR(4000);
DECLARE @ErrorSeverity INT;
DECLARE @ErrorState INT;
WHILE @ErrorCount<=" + numberOfRetriesOnDeadLock.ToString() + @"
BEGIN
");
                sb.Append("BEGIN TRY\n");
                sb.Append("\nBEGIN TRANSACTION;");
                sb.Append("\n--*************SQL COMMAND**************\n" + sQLCommandText + "\n--*************END SQL COMMAND**************");
                sb.Append(@"
	IF @@TRANCOUNT>0
		COMMIT TRANSACTION;

BREAK --No Error Occured
END TRY
BEGIN CATCH

SELECT @ErrorNumber=ERROR_NUMBER(),@ErrorMessage = ERROR_MESSAGE(),@ErrorSeverity = ERROR_SEVERITY(),@ErrorState = ERROR_STATE(),@ErrorCount=@ErrorCount+1;

	IF @@TRANCOUNT>0
		ROLLBACK TRANSACTION;

IF @ErrorNumber=1205 AND @ErrorCount<" + numberOfRetriesOnDeadLock.ToString() + @"  --DEADLOCK
BEGIN
SET @ErrorCount=@ErrorCount+1;
WAITFOR DELAY '00:00:01'
	CONTINUE
END
ELSE
BEGIN
	IF @@TRANCOUNT>0
		ROLLBACK TRANSACTION;

	SET @ErrorCount = @ErrorCount + 1; 
	RAISERROR (@ErrorMessage, @ErrorSeverity, @ErrorState);

BREAK --WHILE
END --IF 1205
END CATCH
END --WHILE");
                return sb.ToString();
            }
            else
                return @"DECLARE @ErrorMessage NVARCHAR(4000);
DECLARE @ErrorSeverity INT;
DECLARE @ErrorState INT;
BEGIN TRY
BEGIN TRANSACTION;
" + sQLCommandText + @"
COMMIT TRANSACTION;
END TRY
BEGIN CATCH
SELECT @ErrorMessage = ERROR_MESSAGE(),@ErrorSeverity = ERROR_SEVERITY(),@ErrorState = ERROR_STATE();
ROLLBACK TRANSACTION;
 RAISERROR (@ErrorMessage, @ErrorSeverity, @ErrorState);
END CATCH";

        }

        /// <summary>
        /// Returns a user lookup query. A non-null IdentityNumber is matched on its own; otherwise
        /// the user name must match and the password plus the configured salt must match the stored
        /// SHA1 hash, in hexadecimal without a 0x prefix. A null exitdate counts as tomorrow, so
        /// only users whose exit date is still in the future, or who have none, are found.
        /// </summary>
        public string CheckUser(string IdentityNumber, string UserName, string PassWord)
        {
            if (IdentityNumber != null)
                return "SELECT UserName,ID_Contact,UserNr,IdentityNr FROM dbo.tUsers WHERE IdentityNr='" + IdentityNumber.Replace("'", "''") + @"' AND ISNULL(exitdate,GETDATE()+1)>GETDATE()";
            else
                return "SELECT UserName,ID_Contact,UserNr,IdentityNr FROM dbo.tUsers WHERE UserName='" + (UserName ?? string.Empty).Replace("'", "''") + @"' AND Password=CONVERT(VARCHAR(MAX),HASHBYTES('SHA1','" + (PassWord ?? string.Empty).Replace("'", "''") + GlobalVars.Setting.PassWordSalt + "'),2) AND ISNULL(exitdate,GETDATE()+1)>GETDATE()";
        }
        /// <summary>
        /// Lists active users with the same exit-date rule; ID_Contact is returned as ID_User.
        /// </summary>
        public string UserList => "SELECT UserName,ID_Contact AS ID_User,UserNr,UserName,PassWord,IdentityNr,ID_OfflinePOSAuthorizationType FROM dbo.tUsers WHERE  ISNULL(exitdate,GETDATE()+1)>GETDATE();";

        public string UserPaymentCategories => "SELECT ID_Contact AS ID_User,ID_ContactPaymentCategory FROM dbo.tUserPaymentCategory;";

        /// <summary>
        /// Returns the enabled sales scheduled for the current business day. DATEFIRST 1 makes
        /// Monday weekday 1, and the day is taken from now minus DayCloseDelay minutes, so with a
        /// delay of 180 a call at 02:00 still counts as the previous day. Type 4 runs every
        /// FrequencyInterval days from StartDate; type 8 needs the week difference to be a multiple
        /// of the interval and the weekday's bit set in FrequencyRelativeInterval, where Monday is
        /// 1 and Wednesday is 4, so mask 5 means Monday and Wednesday; type 16 needs the month
        /// difference to be a multiple and the day of month to match.
        /// </summary>
        public string SaleScheduleToday
        {
            get
            {
                return @"SET DATEFIRST 1;
 DECLARE  @DayCloseDelay int=" + GlobalVars.Setting.DayCloseDelay.ToString() + @";

DECLARE @TODAY AS DATETIME=CONVERT(DATETIME,CONVERT(DATE,DATEADD(minute,-@DayCloseDelay, GETDATE())));  
 
SELECT        dbo.tSales.ID_Sale, dbo.tSales.SaleDesc, tSaleSchedule.ID_FrequencyType, tSaleSchedule.FrequencyInterval, tSaleSchedule.FrequencyRelativeInterval, tSaleSchedule.StartDate, tSaleSchedule.EndDate,  
tSaleSchedule.StartTime,tSaleSchedule.EndTime,  
dbo.tSales.NumberOfMenues, dbo.tSales.FixPrice, dbo.tSales.RebatePercentage, dbo.tSales.RebateAbsoluteAmount,NULL AS Code,0 AS KeepUntilCleared,tSales.Priority,tSales.ID_ChildSale,tSales.CustomerDesc,tSales.ID_SaleTotalCategory   
FROM dbo.tSales INNER JOIN 
(" + SaleScheduleTodaySub + @") AS [tSaleSchedule]
 ON dbo.tSales.ID_Sale = tSaleSchedule.ID_Sale  
WHERE        (dbo.tSales.enabled = 1)   
AND ( 
--täglich überprüfen  
(tSaleSchedule.ID_FrequencyType = 4 AND DATEDIFF(day,tSaleSchedule.StartDate,@TODAY) % tSaleSchedule.FrequencyInterval=0)  
--wöchentlich  
OR (tSaleSchedule.ID_FrequencyType = 8 AND ABS(DATEDIFF(week,tSaleSchedule.StartDate,@TODAY)) % tSaleSchedule.FrequencyInterval=0 AND tSaleSchedule.FrequencyRelativeInterval & POWER(2,DATEPART(w,@TODAY)-1)<>0)  
--monatlich  
OR (tSaleSchedule.ID_FrequencyType = 16 AND ABS(DATEDIFF(month,tSaleSchedule.StartDate,@TODAY)) % tSaleSchedule.FrequencyInterval=0 AND DAY(tSaleSchedule.FrequencyRelativeInterval)=DAY(@TODAY)) 
)  
ORDER BY tSales.ID_Sale;";
            }
        }
        /// <summary>
        /// Returns every sale named as ID_ChildSale by another sale, with fixed frequency type 0
        /// and a start of yesterday and an end in seven days, so the rows have the same columns as
        /// SaleScheduleToday.
        /// </summary>
        public string ChildSales
        {
            get
            {
                return @"SET DATEFIRST 1;
 DECLARE  @DayCloseDelay int=" + GlobalVars.Setting.DayCloseDelay.ToString() + @";

DECLARE @TODAY AS DATETIME=CONVERT(DATETIME,CONVERT(DATE,DATEADD(minute,-@DayCloseDelay, GETDATE())));  
 
SELECT tSales.ID_Sale, tSales.SaleDesc,0 AS ID_FrequencyType, 1 AS FrequencyInterval, 1 AS FrequencyRelativeInterval, GETDATE()-1 AS StartDate, GETDATE()+7  AS EndDate,  GETDATE()-1 AS  StartTime,GETDATE()+7 AS  EndTime,  
tSales.NumberOfMenues, tSales.FixPrice, tSales.RebatePercentage, tSales.RebateAbsoluteAmount,NULL AS Code,0 AS KeepUntilCleared,
tSales.Priority,tSales.ID_ChildSale,tSales.CustomerDesc,tSales.ID_SaleTotalCategory
FROM dbo.tSales
INNER JOIN dbo.tSales AS ParentSales
ON ParentSales.ID_ChildSale = tSales.ID_Sale; ";
            }
        }
    }
}
