/*
 * Builds and runs the SQL behind invoice display and the cash book: the invoice header, totals and
 * payment sums, support checks, cash book balances and listings, and the daily close that books
 * each day's cash takings into tCashBook. Every query is assembled as text, with any values
 * concatenated in, and runs on one of two shared connections from GlobalVars.DataBase,
 * WBVSQLConnection or WBVSQLSendConnection. InvoiceHeader, SQLCashBook and AddOnlineDayclose only
 * return SQL text, which InvoiceHeaderRow or other callers then execute. addDayClose reads
 * MAX(RecordNr) from tCashBook and numbers its new rows through the m_recordnr field, so its
 * inserts follow on from the highest existing record number.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using privitix;
using privitix.classes;

namespace privitix
{
    public partial class SQLCommands
    {

        /// <summary>
        /// Runs the query text from InvoiceHeader for one invoice and returns its first row. It
        /// returns null when the invoice has no tInvoiceContact row and also when anything fails;
        /// failures are logged through Log.LogError and not rethrown, so callers must handle null
        /// for both cases.
        /// </summary>
        public DataRow InvoiceHeaderRow(long InvoiceId)
        {
            
            try
            {
                // SqlDataAdapter.Fill opens WBVSQLConnection itself when it is closed and closes
                // it again afterwards, so this method does not need the connection to be open
                // beforehand.
                SqlCommand cmd = new SqlCommand(InvoiceHeader(InvoiceId), GlobalVars.DataBase.WBVSQLConnection);
                SqlDataAdapter da = new SqlDataAdapter(cmd); //fill
                DataTable dt = new DataTable();
                da.Fill(dt);
                // Only the first row is used. The LEFT JOINs can return several rows for one
                // invoice when a joined table such as tInvoiceContactRequestNrs or
                // tInvoiceContactSigned holds more than one match.
                if (dt.Rows.Count > 0)
                {
                    return dt.Rows[0];
                }
                return null;
            }
            catch (Exception Ex)
            {
                Log.LogError(Ex, "SQLCommands.InvoiceHeader", true);
                return null;
            }
        }

        public string InvoiceHeader(long InvoiceId)
        {

            try
            {
                // Address and name fields use ISNULL to prefer the values saved with the invoice
                // in tInvoiceContactDataSaved over the current ones in tContactEmployeeGroup, so
                // the saved copy wins whenever it has a value. TableDesc falls back to the raw
                // ID_Table when no tTables row matches. Every join is a LEFT JOIN, so an invoice
                // with no contact, signature, request number or terminal receipt still yields a
                // row, with NULLs in those columns.
                return
"DECLARE @FirstOrder datetime;\n"+
"SELECT @FirstOrder=MIN(OrderDate) FROM dbo.tBuffetMenueSold WHERE ID_Invoice=" + InvoiceId.ToString()+";\n"+
"SELECT IdentityNr,PersonalNr,tInvoiceContact.ID_Person,ISNULL(tInvoiceContactDataSaved.ContactCode,tContactEmployeeGroup.ContactCode) AS ContactCode,tInvoiceContact.ID_Invoice,tAreas.AreaDesc,ISNULL(tTables.TableDesc,tInvoiceContact.ID_Table) AS TableDesc,tInvoiceContact.InvoiceDate,tInvoiceContact.ID_Table,tInvoiceContact.ChairNUmber,tInvoiceContact.RunningTotal,tInvoiceContact.ID_InvoiceContact,ISNULL(tInvoiceContactDataSaved.Street,tContactEmployeeGroup.Street) AS Street,ISNULL(tInvoiceContactDataSaved.PostalCode,tContactEmployeeGroup.PostalCode) AS PostalCode,ISNULL(tInvoiceContactDataSaved.City,tContactEmployeeGroup.City) AS City,tContactEmployeeGroup.Country,ISNULL(tInvoiceContactDataSaved.CompanyName,tContactEmployeeGroup.CompanyName) AS CompanyName,ISNULL(tInvoiceContactDataSaved.VATId,tContactEmployeeGroup.VATId) AS VATId,ISNULL(tInvoiceContactDataSaved.FirstName,tContactEmployeeGroup.FirstName) AS FirstName,ISNULL(tInvoiceContactDataSaved.LastName,tContactEmployeeGroup.LastName) AS LastName,tContactEmployeeGroup.Telefon,tContactEmployeeGroup.Mobile,tContactEmployeeGroup.Email  \n" +
",tInvoiceContactRequestNrs.RequestNr,  tInvoiceContactRequestNrs.RequestDate, tInvoiceContactRequestNrs.RequestNote,ISNULL(@FirstOrder,tInvoiceContact.InvoiceDate) AS FirstOrder\n" +
",tInvoiceContactSigned.RKSVSignature,tInvoiceContactSigned.ftInvoiceHeader,tInvoiceContactSigned.ftInvoiceFooter,tInvoiceContactSigned.ftState,tInvoiceContactSigned.ftStateData,tInvoiceContactSigned.ftReceiptIdentification,tInvoiceContactSigned.[ftZeroBillData] \n,tInvoiceContactTerminalReciepts.CustomerReciept,tInvoiceContactTerminalReciepts.MerchantReciept,tInvoiceContact.cUser as [User],tContactEmployeeGroup.ContactNote,tInvoiceContact.InvoiceUID,tInvoiceContact.PrintCount \n" +
"FROM tInvoiceContact WITH (NOLOCK)  \n" +
"LEFT JOIN tContactEmployeeGroup WITH (NOLOCK)  ON tInvoiceContact.ID_Person=tContactEmployeeGroup.ID_Contact\n" +
"LEFT JOIN tInvoiceContactRequestNrs WITH (NOLOCK)  ON tInvoiceContact.ID_InvoiceContact=tInvoiceContactRequestNrs.ID_InvoiceContact\n" +
"LEFT JOIN tInvoiceContactSigned WITH (NOLOCK)  ON tInvoiceContact.ID_Invoice=tInvoiceContactSigned.ID_Invoice\n" +
"LEFT JOIN tInvoiceContactDataSaved WITH (NOLOCK)  ON tInvoiceContact.ID_InvoiceContact=tInvoiceContactDataSaved.ID_InvoiceContact\n" +
"LEFT JOIN tTables WITH (NOLOCK)  ON tInvoiceContact.ID_Table=tTables.ID_Table\n" +
"LEFT JOIN  tAreas WITH (NOLOCK) ON tTables.ID_Area=tAreas.ID_Area\n" +
"LEFT JOIN tInvoiceContactTerminalReciepts WITH (NOLOCK)  ON tInvoiceContact.ID_Invoice=tInvoiceContactTerminalReciepts.ID_Invoice\n" +
"WHERE (tInvoiceContact.ID_Invoice=" + InvoiceId.ToString() + ")";
              }
            catch (Exception Ex)
            {
                Log.LogError(Ex, "SQLCommands.InvoiceHeader", true);
                return null;
            }
        }

        /// <summary>
        /// Returns one row with the totals of Pieces and spprice over all tBuffetMenueSold lines of
        /// the invoice. An aggregate without GROUP BY always yields exactly one row, so an invoice
        /// with no lines still returns a row, with both columns DBNull. Callers must check for
        /// DBNull, not just for null, which is returned only after a logged failure.
        /// </summary>
        public DataRow InvoiceSum(long InvoiceId)
        {

            try
            {
                SqlDataAdapter da = new SqlDataAdapter(new SqlCommand("SELECT sum(pieces) AS Pieces,sum(spprice) AS spprice FROM tBuffetMenueSold WITH (NOLOCK) WHERE (ID_Invoice=" + InvoiceId.ToString() + ")", GlobalVars.DataBase.WBVSQLConnection)); //fill
                DataTable dt = new DataTable();
                da.Fill(dt);
                if (dt.Rows.Count > 0)
                {
                    return dt.Rows[0];
                }
                return null;
            }
            catch (Exception Ex)
            {
                Log.LogError(Ex, "SQLCommands.InvoiceHeader", true);
                return null;
            }
        }

        /// <summary>
        /// Sums tInvoiceContactPayments.amount over the rows whose ID_InvoiceContact equals the
        /// argument. SUM over no rows gives NULL, which becomes 0. Any exception is logged and also
        /// gives 0, so a zero result does not distinguish an invoice without payments from a failed
        /// query.
        /// </summary>
        public decimal InvoicePaymentTotal( int InvoiceId)
        {
            string sql;
            
            try
            {

                sql = "SELECT sum(amount)  FROM dbo.tInvoiceContactPayments  WHERE (ID_InvoiceContact=" + InvoiceId.ToString() + ")";
                // ExecuteScalar needs WBVSQLConnection to be open already. This method does not
                // open it, and a closed connection ends in the catch block with a result of 0.
                object ob = new SqlCommand(sql, GlobalVars.DataBase.WBVSQLConnection).ExecuteScalar();
                if (ob == null || ob == DBNull.Value ) return 0;
                return Convert.ToDecimal(ob);

            }
            catch (Exception Ex)
            {
                Log.LogError(Ex, "SQLCommands.InvoicePaymentTotal", true);
                return 0;
            }
        }

        /// <summary>
        /// Returns true when tContactAmount holds at least one row for the contact with
        /// IncreaseType 'Stützung' and a cDate on or after the first day of the current month.
        /// Example: on the 17th of a month the cut-off is the 1st of that month, so a row from the
        /// last day of the previous month does not count. There is no try/catch, so database errors
        /// reach the caller.
        /// </summary>
        public bool GotSupportThisMonth( int ID_Contact)
        {
            string sql;
            SqlCommand cmd;

            sql = "SELECT COUNT(*) FROM tContactAmount WHERE ID_Contact=";
            sql = sql + ID_Contact.ToString() ;
            sql = sql + " AND IncreaseType='Stützung'";
            sql = sql + " AND cDate>=" + Utils.SQLDate(new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1));
            // The connection is opened here when it is not already open and is left open
            // afterwards. ExecuteScalar, unlike a data adapter, does not open a closed connection
            // itself.
            if (GlobalVars.DataBase.WBVSQLConnection.State != ConnectionState.Open) { GlobalVars.DataBase.WBVSQLConnection.Open(); }
            cmd = new SqlCommand(sql, GlobalVars.DataBase.WBVSQLConnection);
            object val = cmd.ExecuteScalar();
            // COUNT(*) always returns a number, so the DBNull test only guards the conversion.
            if (Convert.IsDBNull(val) || Convert.ToInt32(val) == 0) return false;
            return true;
        }

        /// <summary>
        /// Returns the sum of the contact's tSupportByFile amounts whose PayOutDate is NULL. With
        /// no such rows SUM yields NULL and the method returns 0. Errors are not caught here.
        /// </summary>
        public decimal SupportToPayOut(int ID_Contact)
        {
            string sql;
            SqlCommand cmd;
            

            sql="SELECT sum(amount) as Amo FROM tSupportByFile WHERE ID_Contact=" + ID_Contact.ToString();
            sql = sql + " AND PayOutDate IS NULL";

            if (GlobalVars.DataBase.WBVSQLConnection.State != ConnectionState.Open) { GlobalVars.DataBase.WBVSQLConnection.Open(); }
            cmd = new SqlCommand(sql, GlobalVars.DataBase.WBVSQLConnection);
            object val = cmd.ExecuteScalar();
            if (Convert.IsDBNull(val)) return 0;
            return Convert.ToDecimal(val);
        }


        /// <summary>
        /// Returns the sum of all tCashBook amounts with a RecordDate strictly before Until, so
        /// entries dated Until itself are excluded. User and PaymentCategory narrow the sum when
        /// given; an empty User string is treated like null and applies no filter. With no matching
        /// rows the sum is NULL and the result is 0.
        /// </summary>
        public decimal CashBookBalance(DateTime Until, string User = null, int? PaymentCategory = null)
        {
            string sql = "SELECT sum(Amount)AS balance FROM tCashBook WHERE Recorddate < " + Utils.SQLDate(Until);
            if (!string.IsNullOrEmpty(User)) sql += "\n AND cUser=" + Utils.SQLText(User);
            if (PaymentCategory != null) sql += "\n AND ID_ContactPaymentCategory=" + Utils.SQLNumber(PaymentCategory);
            sql += ";";

            // Runs on WBVSQLSendConnection, which must already be open because ExecuteReader does
            // not open it. Exceptions are not caught here.
            SqlCommand cmd = new SqlCommand(sql, GlobalVars.DataBase.WBVSQLSendConnection);
            SqlDataReader dr = cmd.ExecuteReader();
            decimal amount=0;
            // The aggregate has no GROUP BY, so the loop reads exactly one row, and adding it to
            // amount is the same as taking that single value.
            while (dr.Read())
            {
                if (!Convert.IsDBNull(dr["balance"])) amount = amount + Convert.ToDecimal(dr["balance"]);
            }
            dr.Close();
            return amount;
        }

        

        /// <summary>
        /// Returns, without running it, the query text for the cash book listing from StartDate to
        /// EndDate. Each row's signed amount is split into two columns: amountIn holds the amount
        /// when it is zero or positive, and amountOut holds its negation when it is negative, with
        /// the other column NULL. IsDirty is a constant 0 column.
        /// </summary>
        public string SQLCashBook(DateTime StartDate, DateTime EndDate, string User = null, int? PaymentCategory = null)
        {
            string sql;
            sql = "SELECT tCashBook.ID_CashBook, tCashBook.ID_Contact, tCashBook.RecordNr, tCashBook.RecordDate, tCashBook.RecordDesc, CASE WHEN [amount]>=0 THEN [amount]  END AS amountIn, CASE WHEN [amount]<0 THEN -[amount] END AS amountOut, tCashBook.tax, tCashBook.ID_Online,AllowUpdate,cUser,tCashBook.ID_ContactPaymentCategory,0 AS IsDirty ";
            sql += "FROM tCashBook ";
            // The upper bound is the day after EndDate, exclusive, so records at any time on
            // EndDate are included. Example: StartDate on the 1st and EndDate on the 31st select
            // RecordDate values from midnight on the 1st up to, but not including, midnight after
            // the 31st. If EndDate carries a time of day, the bound moves with it.
            sql += "WHERE (((tCashBook.RecordDate)>=" + Utils.SQLDate(StartDate) + " And (tCashBook.RecordDate)<" + Utils.SQLDate(EndDate.AddDays(1)) + ")) ";
            if (!string.IsNullOrEmpty(User)) sql += "\n AND cUser=" + Utils.SQLText(User);
            if (PaymentCategory != null) sql += "\n AND ID_ContactPaymentCategory=" + Utils.SQLNumber(PaymentCategory);
            // Rows come back sorted by RecordNr, the running number that addDayClose assigns.
            sql += "ORDER BY RecordNr;";

            return sql;
        }

        /// <summary>
        /// Books one day's cash takings into tCashBook in two passes and returns true even when a
        /// pass fails. Each pass compares what should be booked with what is already booked under
        /// the same description and date, and it inserts only the difference. Running it again for
        /// the same day therefore adds nothing when nothing has changed, and adds a correcting row
        /// when amounts have moved. An exception inside the first pass is logged, and the second
        /// pass still runs.
        /// </summary>
        public bool addDayClose(DateTime day)
        {
            DataTable amounts=null;
            System.Data.SqlClient.SqlDataAdapter da;
            string sql;
            DataTable Payments;
            object val;


            // Drops the time of day so that day is exactly midnight. It is used in the RecordDate
            // equality lookups of existing rows and as the start of the one-day InvoiceDate and
            // cDate ranges, and a time left in would stop the lookups matching rows booked for
            // midnight.
            day = new DateTime(day.Year, day.Month, day.Day);
            // The first pass books only payment categories with isCash not zero and reqBook zero.
            // This query runs outside the try blocks, so its errors reach the caller.
            sql = "SELECT  tContactPaymentCategory.ID_ContactPaymentCategory, tContactPaymentCategory.PaymentCategoryDesc FROM tContactPaymentCategory WHERE  tContactPaymentCategory.isCash<>0 AND tContactPaymentCategory.reqBook=0";
            
            // This adapter opens and closes WBVSQLConnection itself. Every later command in this
            // method uses WBVSQLSendConnection, where ExecuteScalar and ExecuteNonQuery need the
            // connection to be open already.
            da = new SqlDataAdapter(sql, GlobalVars.DataBase.WBVSQLConnection);
            Payments = new DataTable("Payments");
            da.Fill(Payments);
            da.Dispose();

            try
            {
                for (int i = 0; i < Payments.Rows.Count; i++)
                {
                    // Without Transfer, the aggregate has no GROUP BY and returns one row labelled
                    // with this register's POSNR; its amo is NULL when the day has no payments in
                    // the category. With Transfer, payments are grouped per tInvoiceContact.OPOSNR
                    // and joined only where the payment's OPOSNR matches the invoice's, and a
                    // category without payments yields no rows.
                    if (GlobalVars.Setting.Transfer == false)
                    {
                        sql = "SELECT " + GlobalVars.Setting.POSNR.ToString() + " AS OPOSNR,Sum(tInvoiceContactPayments.amount) AS amo ";//nur nicht transfer 
                    }
                    else
                    {
                        sql = "SELECT tInvoiceContact.OPOSNR,Sum(tInvoiceContactPayments.amount) AS amo ";
                    }
                    sql += "FROM  tInvoiceContactPayments INNER JOIN tInvoiceContact ON tInvoiceContactPayments.ID_InvoiceContact = tInvoiceContact.ID_InvoiceContact ";
                    if (GlobalVars.Setting.Transfer)
                    {
                        sql += " AND  tInvoiceContactPayments.OPOSNR = tInvoiceContact.OPOSNR ";
                    }
                    sql += "WHERE tInvoiceContactPayments.ID_ContactPaymentCategory=" + Payments.Rows[i]["ID_ContactPaymentCategory"].ToString() + "  AND tInvoiceContact.InvoiceDate>=" + Utils.SQLDate(day) + " And tInvoiceContact.InvoiceDate<" + Utils.SQLDate(day.AddDays(1));
                    if (GlobalVars.Setting.Transfer)
                    {
                        sql += " GROUP BY tInvoiceContact.OPOSNR";
                    }

                    da = new SqlDataAdapter(sql, GlobalVars.DataBase.WBVSQLSendConnection);
                    amounts = new DataTable("Amount");
                    da.Fill(amounts);
                    da.Dispose();
                    // The next record number is recomputed for each category as MAX(RecordNr) + 1,
                    // or 1 for an empty table. m_recordnr is then incremented after each insert,
                    // so the rows of one run get consecutive numbers.
                    val = new SqlCommand("SELECT MAX(RecordNr) AS MAXRec FROM tCashBook;", GlobalVars.DataBase.WBVSQLSendConnection).ExecuteScalar();
                    m_recordnr = 1;
                    if (!Convert.IsDBNull(val))
                    {
                        m_recordnr = Convert.ToInt32(val) + 1;
                    }
                    for (int j = 0; j < amounts.Rows.Count; j++)
                    {

                        decimal ExAmount=0;
                        // ExAmount is what is already booked for this category and register on
                        // this day. It is matched exactly by RecordDate and by the description 'TL
                        // <category> (KASSA <OPOSNR>)'. Rows with the ' Ausgang' suffix have a
                        // different description and are not counted.
                        sql = "SELECT sum(Amount) AS ExistingAmount ";
                        sql += "FROM tCashBook WHERE RecordDate=" + Utils.SQLDate(day);
                        sql += " AND RecordDesc='TL " + Payments.Rows[i]["PaymentCategoryDesc"].ToString().Replace("'", "''") + " (KASSA " + amounts.Rows[j]["OPOSNR"].ToString().Replace("'", "''") + ")'";
                        val = new SqlCommand(sql, GlobalVars.DataBase.WBVSQLSendConnection).ExecuteScalar();
                        if (!Convert.IsDBNull(val))
                        {
                            ExAmount = Convert.ToDecimal(val);
                        }
                        // Only the difference is booked, and a NULL amo books nothing. Example:
                        // the day's payments in a category total 500 and an earlier run booked 350
                        // under the same description, so ExAmount is 350 and a row of 150 is
                        // inserted. A later run with the same 500 gives 500 - 500 = 0 and inserts
                        // nothing.
                        if (!Convert.IsDBNull(amounts.Rows[j]["amo"]) && Convert.ToDecimal(amounts.Rows[j]["amo"]) - ExAmount != 0)
                        {
                            // With Transfer, the OPOSNR column receives this register's own POSNR,
                            // and the OPOSNR the payments came from appears only in the
                            // description. ID_Contact is the RestaurantId setting in both
                            // branches.
                            if (GlobalVars.Setting.Transfer == false)
                            {
                                sql = "INSERT INTO tCashBook (ID_Contact,RecordNr,RecordDesc,RecordDate,amount,cUser,cDate,tax,AllowUpdate) ";
                                sql += "SELECT " + GlobalVars.Setting.RestaurantId.ToString() + "," + m_recordnr.ToString() + ",";
                            }
                            else
                            {
                                sql = "INSERT INTO tCashBook (OPOSNR,ID_Contact,RecordNr,RecordDesc,RecordDate,amount,cUser,cDate,tax,AllowUpdate) ";
                                sql += "SELECT " + GlobalVars.Setting.POSNR.ToString() + "," + GlobalVars.Setting.RestaurantId.ToString() + "," + m_recordnr.ToString() + ",";
                            }
                            sql += "'TL " + Payments.Rows[i]["PaymentCategoryDesc"].ToString().Replace("'", "''") + " (KASSA " + amounts.Rows[j]["OPOSNR"].ToString().Replace("'", "''") + ")',";
                            sql += Utils.SQLDate(day) + ",";
                            if (!Convert.IsDBNull(amounts.Rows[j]["amo"]))
                            {
                                sql += (Utils.SQLNumber(Convert.ToDecimal(amounts.Rows[j]["amo"]) - ExAmount)) + ",";
                            }
                            else
                            {
                                sql += "0,";
                            }
                            // cUser is the DatabaseUser setting, with null turned into an empty
                            // string by the concatenation and with quotes doubled. cDate is the
                            // current time while RecordDate is the closed day, and tax and
                            // AllowUpdate are both 0.
                            sql += "'" + (GlobalVars.Setting.DatabaseUser + "").Replace("'", "''") + "',";
                            sql += Utils.SQLDate(DateTime.Now) + ",0,0";
                            new SqlCommand(sql, GlobalVars.DataBase.WBVSQLSendConnection).ExecuteNonQuery();
                            m_recordnr++;

                            // When the category description contains "Bon" (case-sensitive here),
                            // a second row holding the negated difference is booked under the same
                            // description plus ' Ausgang', so the two rows cancel in the balance.
                            // Example: with 500 paid and 350 already booked, the second row holds
                            // -500 + 350 = -150.
                            if (Payments.Rows[i]["PaymentCategoryDesc"].ToString().IndexOf("Bon") >= 0)// Spesenbon
                            {
                                if (GlobalVars.Setting.Transfer == false)
                                {
                                    sql = "INSERT INTO tCashBook (ID_Contact,RecordNr,RecordDesc,RecordDate,amount,cUser,cDate,tax,AllowUpdate) ";
                                    sql += "SELECT " + GlobalVars.Setting.RestaurantId.ToString() + "," + m_recordnr.ToString() + ",";
                                }
                                else
                                {
                                    sql = "INSERT INTO tCashBook (OPOSNR,ID_Contact,RecordNr,RecordDesc,RecordDate,amount,cUser,cDate,tax,AllowUpdate) ";
                                    sql += "SELECT " + GlobalVars.Setting.POSNR.ToString() + "," + GlobalVars.Setting.RestaurantId.ToString() + "," + m_recordnr.ToString() + ",";
                                }
                                sql += "'TL " + Payments.Rows[i]["PaymentCategoryDesc"].ToString().Replace("'", "''") + " (KASSA " + amounts.Rows[j]["OPOSNR"].ToString().Replace("'", "''") + ") Ausgang',";
                                sql += Utils.SQLDate(day) + ",";
                                if (!Convert.IsDBNull(amounts.Rows[j]["amo"]))
                                {
                                    sql += (Utils.SQLNumber(-Convert.ToDecimal(amounts.Rows[j]["amo"]) + ExAmount)) + ",";
                                }
                                else
                                {
                                    sql += "0,";
                                }
                                sql += "'" + (GlobalVars.Setting.DatabaseUser + "").Replace("'", "''") + "',";
                                sql += Utils.SQLDate(DateTime.Now) + ",0,0";
                                new SqlCommand(sql, GlobalVars.DataBase.WBVSQLSendConnection).ExecuteNonQuery();
                                m_recordnr++;
                            }
                        }
                    }
                  }

            }
            catch (Exception Ex)
            {
                privitix.classes.Log.LogError(Ex, "Kassabuch.AddDayClose.Tageslosung", true);
            }

            
            //Kassabucheinträge
            try
            {
                // The second pass books the day's tContactAmount movements summed per
                // IncreaseType, with each sum divided by 100. Without Transfer, each IncreaseType
                // gets one row labelled with this register's POSNR; with Transfer, the rows are
                // also split per OPOSNR.
                if (GlobalVars.Setting.Transfer == false)
                {
                    sql = "SELECT " + GlobalVars.Setting.POSNR.ToString() + " AS OPOSNR,IncreaseType, Sum(amount)/100 AS amo ";
                }
                else
                {
                    sql = "SELECT tContactAmount.OPOSNR,tContactAmount.IncreaseType, Sum(tContactAmount.amount)/100 AS amo ";
                }
                sql += "FROM tContactAmount ";
                sql += "WHERE (cDate>=" + Utils.SQLDate(day) + " And cDate<" + Utils.SQLDate(day.AddDays(1)) + ") ";
                sql += "GROUP BY tContactAmount.IncreaseType";
                if (GlobalVars.Setting.Transfer)
                {
                    sql += ",tContactAmount.OPOSNR";
                }
                SqlCommand comm = new SqlCommand(sql , GlobalVars.DataBase.WBVSQLSendConnection);
                da = new SqlDataAdapter(sql, GlobalVars.DataBase.WBVSQLSendConnection);
                amounts = new DataTable("Amounts");
                da.Fill(amounts);
                // The record number is read again here because the first pass may have added rows.
                // It starts at MAX(RecordNr) + 1, or at 1 when the table is empty.
                comm.CommandText = "SELECT MAX(RecordNr) AS MAXRec FROM tCashBook;";
                val = comm.ExecuteScalar();
                m_recordnr = 1;
                if (!Convert.IsDBNull(val))
                {
                    m_recordnr = Convert.ToInt32(val) + 1;
                }
                for (int j = 0; j < amounts.Rows.Count; j++)
                {

                    decimal ExAmount=0;
                    // The existing amount is found by RecordDate and by the description 'KB
                    // <IncreaseType> (KASSA <OPOSNR>)'. The pattern has no wildcard of its own, so
                    // LIKE matches it as an equality unless the IncreaseType or OPOSNR text
                    // contains % or _.
                    sql = "SELECT sum(Amount) AS ExistingAmount ";
                    sql += "FROM tCashBook WHERE RecordDate=" + Utils.SQLDate(day);
                    sql += " AND RecordDesc LIKE 'KB " + amounts.Rows[j]["IncreaseType"].ToString().Replace("'", "''") + " (KASSA " + amounts.Rows[j]["OPOSNR"].ToString().Replace("'", "''") + ")';";
                    val = new SqlCommand(sql, GlobalVars.DataBase.WBVSQLSendConnection).ExecuteScalar();
                    if (!Convert.IsDBNull(val))
                    {
                        ExAmount = Convert.ToDecimal(val);
                    }

                    // As in the first pass, only the difference from what is already booked is
                    // inserted. Example: movements summing 2000 give amo 20; with 15 already
                    // booked, a row of 5 is inserted.
                    if (Convert.ToDecimal(amounts.Rows[j]["amo"]) - ExAmount != 0)
                    {
                        if (GlobalVars.Setting.Transfer == false)
                        {
                            sql = "INSERT INTO tCashBook (ID_Contact,RecordNr,RecordDesc,RecordDate,amount,cUser,cDate,tax,AllowUpdate) ";
                            sql += "SELECT " + GlobalVars.Setting.RestaurantId.ToString() + "," + m_recordnr.ToString() + ",";
                        }
                        else
                        {
                            sql = "INSERT INTO tCashBook (OPOSNR,ID_Contact,RecordNr,RecordDesc,RecordDate,amount,cUser,cDate,tax,AllowUpdate) ";
                            sql += "SELECT " + GlobalVars.Setting.POSNR.ToString() + "," + GlobalVars.Setting.RestaurantId.ToString() + "," + m_recordnr.ToString() + ",";
                        }



                        sql += "'KB " + amounts.Rows[j]["IncreaseType"].ToString().Replace("'", "''") + " (KASSA " + amounts.Rows[j]["OPOSNR"].ToString().Replace("'", "''") + ")',";
                        sql += Utils.SQLDate(day) + ",";
                        if (!Convert.IsDBNull(amounts.Rows[j]["amo"]))
                        {
                            sql += (Utils.SQLNumber(Convert.ToDecimal(amounts.Rows[j]["amo"]) - ExAmount)) + ",";
                        }
                        else
                        {
                            sql += "0,";
                        }
                        
                        sql += "'" + (GlobalVars.Setting.DatabaseUser + "").Replace("'", "''") + "',";
                        sql += Utils.SQLDate(DateTime.Now) + ",0,0";

                        // m_recordnr is incremented before the insert, but sql already holds the
                        // earlier value, so the inserted row still gets the current number.
                        m_recordnr++;
                        new SqlCommand(sql, GlobalVars.DataBase.WBVSQLSendConnection).ExecuteNonQuery();


                        // Here the test for "bon" ignores case, unlike the first pass. The
                        // offsetting row carries the negated difference under the description 'KB
                        // <IncreaseType> Ausgang', which has no register part.
                        if (amounts.Rows[j]["IncreaseType"].ToString().ToLower().IndexOf("bon") >= 0)// Spesenbon
                        {
                            if (GlobalVars.Setting.Transfer == false)
                            {
                                sql = "INSERT INTO tCashBook (ID_Contact,RecordNr,RecordDesc,RecordDate,amount,cUser,cDate,tax,AllowUpdate) ";
                                sql += "SELECT " + GlobalVars.Setting.RestaurantId.ToString() + "," + m_recordnr.ToString() + ",";
                            }
                            else
                            {
                                sql = "INSERT INTO tCashBook (OPOSNR,ID_Contact,RecordNr,RecordDesc,RecordDate,amount,cUser,cDate,tax,AllowUpdate) ";
                                sql += "SELECT " + GlobalVars.Setting.POSNR.ToString() + "," + GlobalVars.Setting.RestaurantId.ToString() + "," + m_recordnr.ToString() + ",";
                            }

                            sql += "'KB " + amounts.Rows[j]["IncreaseType"].ToString().Replace("'", "''") + " Ausgang',";
                            sql += Utils.SQLDate(day) + ",";
                            if (!Convert.IsDBNull(amounts.Rows[j]["amo"]))
                            {
                                sql += (Utils.SQLNumber(-Convert.ToDecimal(amounts.Rows[j]["amo"]) + ExAmount) + ",");
                            }
                            else
                            {
                                sql += "0,";
                            }
                            sql += "'" + (GlobalVars.Setting.DatabaseUser + "").Replace("'", "''") + "',";
                            sql += Utils.SQLDate(DateTime.Now) + ",0,0";
                            m_recordnr++;
                            new SqlCommand(sql, GlobalVars.DataBase.WBVSQLSendConnection).ExecuteNonQuery();
                        }
                    }
                }

            }
            catch (Exception Ex)
            {
                privitix.classes.Log.LogError(Ex, "Kassabuch.AddDayClose.Kartenbuchung", true);
            }
            amounts.Dispose();
            return true;
        }
        /// <summary>
        /// Returns, without running it, a query that sums one day's payments per payment category,
        /// using the same isCash and reqBook filter as the first pass of addDayClose. The
        /// &lt;StartDate/&gt; and &lt;EndDate/&gt; placeholders are replaced with day and the
        /// following day, and the end is exclusive. A day given with a time of day shifts the whole
        /// window by that time.
        /// </summary>
        public string AddOnlineDayclose(DateTime day )
        {
            return ("SELECT tContactPaymentCategory.ID_ContactPaymentCategory, tContactPaymentCategory.PaymentCategoryDesc ,SUM(tInvoiceContactPayments.Amount) AS Amount\r\n" +
            "            FROM dbo.tInvoiceContact\r\n" +
            "            INNER JOIN dbo.tInvoiceContactPayments\r\n" +
            "            ON tInvoiceContact.ID_InvoiceContact = tInvoiceContactPayments.ID_InvoiceContact\r\n" +
            "            INNER JOIN\r\n" +
            "            dbo.tContactPaymentCategory\r\n" +
            "            ON tInvoiceContactPayments.ID_ContactPaymentCategory = tContactPaymentCategory.ID_ContactPaymentCategory\r\n" +
            "            WHERE tContactPaymentCategory.isCash <> 0 AND tContactPaymentCategory.reqBook = 0\r\n" +
            "            AND tInvoiceContact.InvoiceDate >=<StartDate/>\r\n" +
            "            AND tInvoiceContact.InvoiceDate < <EndDate/>\r\n" +
            "            GROUP BY tContactPaymentCategory.ID_ContactPaymentCategory, tContactPaymentCategory.PaymentCategoryDesc;")
            .Replace("<StartDate/>", Utils.SQLDate(day)).Replace("<EndDate/>", Utils.SQLDate(day.AddDays(1)));
        }


        /// <summary>
        /// Returns the latest RecordDate in tCashBook. When the table is empty, MAX returns NULL
        /// and the result is today minus 31 days. WBVSQLSendConnection must be open, and errors are
        /// not caught.
        /// </summary>
        public DateTime MaxRecordDate()
        {

            object val = new SqlCommand("SELECT MAX(RecordDate) AS MAXDate FROM tCashBook;", GlobalVars.DataBase.WBVSQLSendConnection).ExecuteScalar();
            if (!Convert.IsDBNull(val))
            {
                return Convert.ToDateTime(val);
            }

            return DateTime.Today.AddDays(-31);
        }
    }
}
