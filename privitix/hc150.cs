/*
 * Imports vending-machine audit text files from a configured folder into the OleDb database,
 * turning each machine block into invoice, sold-item, payment and sale rows. ImportFiles walks the
 * folder and calls Import per file, which feeds every line to setValues; setValues dispatches on
 * the record prefix and fills instance fields shared by all private helpers. An ID1 record resets
 * that state and resolves the machine, later records fill sale, cash, date and product values, and
 * a DA2 record (or a later AM1 line) triggers the duplicate check, product mapping and SaveToDB.
 * The mapi class wraps two Win32 sound calls.
 */
#region

using System;
using System.Data;
using System.IO;
using System.Data.OleDb;
using privitix.classes;

#endregion

namespace privitix
{
    public class hc150
    {
        
        /// <summary>
        /// Field separator for every record; getNextValue and removeToSeperator take it as a
        /// string, PA2 parsing converts it to a char.
        /// </summary>
        private const string C_SEP = "*";

        private string m_filename;
        private bool m_importerror;
        private int m_id_restaurant;
        private int m_id_pos;
        /// <summary>
        /// Product rows from PA1/PA2 records, allocated as 100 rows by 6 columns in resetValues:
        /// column 0 is the product number matched against ASCONR, columns 1 and 2 are the next PA1
        /// fields, 3 is pieces, 4 the price in cents, and 5 the menu id filled by CheckProducts.
        /// </summary>
        private int[,] m_products;


        /// <summary>
        /// Next free row in m_products; only a PA2 record advances it, so a PA1 record must come
        /// first to fill columns 0–2 of the same row.
        /// </summary>
        private int m_productcount;


        /// <summary>
        /// Monetary fields hold currency units: every value read from the file is divided by 100,
        /// so "1500" becomes 15.0.
        /// </summary>
        private double m_sale;
        private double m_cumsale;

        private int m_pieces;
        private int m_cumpieces;

        private DateTime m_date;
        private DateTime m_prevdate;

        private int m_mdenr;
        private int m_prevmdnr;

        /// <summary>
        /// Cash taken, from CA3; crBill subtracts m_returned from it to get the cash payment
        /// amount.
        /// </summary>
        private double m_cash;

        /// <summary>
        /// Per-file outcome counters; they are never reset, so they accumulate across ImportFiles
        /// calls on the same instance.
        /// </summary>
        private int m_notimported;
        private int m_imported;

        private double m_notes;
        private double m_coins;

        private double m_returned;
        private double m_overpayed;
        private double m_cashless;
        private double m_cumcashless;

        /// <summary>
        /// Sum of product prices in currency units, built by CheckProducts and compared against the
        /// payments in crBill.
        /// </summary>
        private double m_producttotal;

        private string m_dbuser = "";
        private string m_machinename = "";
        private string m_machineformat = "";

        public hc150()
        {

        }

        public int ID_Restaurant
        {
            get { return m_id_restaurant; }
            set { m_id_restaurant = value; }
        }

        public string DBUser
        {
            get { return m_dbuser; }
            set { m_dbuser = value; }
        }
        public string FileName
        {
            get { return m_filename; }
        }
        public int CountImported
        {
            get { return m_imported; }
        }
        public int CountNotImported
        {
            get { return m_notimported; }
        }

        /// <summary>
        /// Returns -1 when the import is switched off or the folder is missing, otherwise the
        /// number of files found, whether or not each one imported.
        /// </summary>
        public int ImportFiles()
        {
            if (!GlobalVars.Setting.HC150)
                return -1;

            DirectoryInfo srcDir = new DirectoryInfo(GlobalVars.Setting.HC150Folder);
            if (srcDir.Exists)
            {
                FileInfo[] files = srcDir.GetFiles();
                for (int i = 0; i < files.Length; i++)
                {
                    // Set before Import because SaveToDB writes this name into the sale row.
                    m_filename = files[i].Name;
                    Import(files[i]);
                }
                return files.Length;
            }
            else
                return -1;
        }

        /// <summary>
        /// Reads the file line by line through setValues; any exception, including from parsing or
        /// the move, lands in the catch, counts the file as not imported and leaves it in the
        /// source folder.
        /// </summary>
        private bool Import(FileInfo file)
        {
            string strLine = "";
            m_importerror = false;
            StreamReader sr = file.OpenText();
            try
            {
                while ((strLine = sr.ReadLine()) != null)
                {
                    setValues(strLine);
                }
                sr.Close();

                // m_importerror is only set when a DA2 record's products could not be mapped; such
                // files stay in place and are retried next run, where isImported keeps already
                // saved blocks from being inserted again.
                if (!m_importerror)
                {
                    // The timestamp prefix keeps repeated imports of the same file name apart in
                    // the backup folder.
                    file.MoveTo(GlobalVars.Setting.HC150BackupFolder + "\\" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + file.Name);
                    m_imported++;
                }
                else
                    m_notimported++;

                return true;
            }
            catch
            {
                m_notimported++;
                return false;
            }
        }

        /// <summary>
        /// Handles one record and returns true only when a save happened or the block was already
        /// imported. Every branch except ID1 is skipped while m_id_pos is 0, so records belonging
        /// to an unknown machine are ignored until the next ID1 line.
        /// </summary>
        private bool setValues(string strLine)
        {
            
            if (strLine.StartsWith("ID1" + C_SEP))
            {
                resetValues();
                // The first field after "ID1" is the machine number looked up in tContactPOS; the
                // second becomes the format stored with the sale.
                m_machinename = getNextValue(strLine, C_SEP).Trim();
                if (checkMachine())
                {

                    strLine = removeToSeperator(strLine, C_SEP);
                    m_machineformat = getNextValue(strLine, C_SEP);
                }
            }
            else if (strLine.StartsWith("VA1" + C_SEP))
            {
                if (m_id_pos > 0)
                {

                    // VA1 fields in order: cumulative amount, cumulative pieces, sale amount,
                    // pieces. Each getNextValue reads the field after the current head and
                    // removeToSeperator then advances the head by one field.
                    m_cumsale = Convert.ToDouble((getNextValue(strLine, C_SEP))) / 100;
                    strLine = removeToSeperator(strLine, C_SEP);

                    m_cumpieces = Convert.ToInt32(getNextValue(strLine, C_SEP));
                    strLine = removeToSeperator(strLine, C_SEP);

                    m_sale = Convert.ToDouble((getNextValue(strLine, C_SEP))) / 100;
                    strLine = removeToSeperator(strLine, C_SEP);

                   
                    m_pieces = Convert.ToInt32(getNextValue(strLine, C_SEP));
                }

            }
            else if (strLine.StartsWith("PA1" + C_SEP) )
            {
                // PA1 fills columns 0–2 of the current row without advancing it; parse errors are
                // swallowed, leaving the row partly filled.
                if (m_id_pos > 0)
                {
                    try
                    {
                        m_products[m_productcount, 0] = Convert.ToInt32(getNextValue(strLine, C_SEP));
                        strLine = removeToSeperator(strLine, C_SEP);

                        m_products[m_productcount, 1] = Convert.ToInt32(getNextValue(strLine, C_SEP));
                        strLine = removeToSeperator(strLine, C_SEP);

                        m_products[m_productcount, 2] = Convert.ToInt32(getNextValue(strLine, C_SEP));


                    }
                    catch
                    {

                    }

                }
            }

             else if (strLine.StartsWith("PA2" + C_SEP))
            {
                if (m_id_pos > 0)
                {
                    // Split is used here instead of getNextValue so that empty fields keep their
                    // positions: "PA2*a*b*5*250" gives pieces 5 and price 250 cents, and fewer
                    // than five parts skips the record.
                    string[] stra = strLine.Split(Convert.ToChar(C_SEP));
                    if (stra.Length > 4)
                    {
                        m_products[m_productcount, 3] = Convert.ToInt32(stra[3]);
                        m_products[m_productcount, 4] = Convert.ToInt32(stra[4]);
                        // Moving past row 99 makes the next PA2 write throw, which ends the file
                        // in Import's catch.
                        m_productcount++;
                    }
                }
            }
            else if (strLine.StartsWith("EA3" + C_SEP))
            {
                if (m_id_pos > 0)
                {

                    // The date is normally the first field; if it is not six characters long, the
                    // second field is taken as the date instead.
                    string dt = getNextValue(strLine, C_SEP);

                    if (dt.Length != 6)
                    {
                        strLine = removeToSeperator(strLine, C_SEP);
                        dt = getNextValue(strLine, C_SEP);
                    }

                    strLine = removeToSeperator(strLine, C_SEP);

                    string t = getNextValue(strLine, C_SEP);
                    strLine = removeToSeperator(strLine, C_SEP);

                    m_date = HC150DateTime(dt, t);

                    // After the time has been consumed, the head starts with the four-digit time,
                    // so positions 4–5 being "**" mean the MDE number field is empty:
                    // "1430**230714*..." yields m_mdenr 0, and the next getNextValue skips the
                    // empty field because removeToSeperator strips repeated separators.
                    if (!(strLine.Substring(4, 2) == C_SEP + C_SEP))
                    {

                        m_mdenr = Convert.ToInt32(getNextValue(strLine, C_SEP));
                        strLine = removeToSeperator(strLine, C_SEP);
                    }
                    else
                        m_mdenr = 0;

                    // The remaining EA3 fields are the previous reading's date, time and MDE
                    // number; an empty last field gives 0.
                    dt = getNextValue(strLine, C_SEP);
                    strLine = removeToSeperator(strLine, C_SEP);

                    t = getNextValue(strLine, C_SEP);
                    strLine = removeToSeperator(strLine, C_SEP);

                    m_prevdate = HC150DateTime(dt, t);

                    string strmdenr = getNextValue(strLine, C_SEP);
                    if (strmdenr.Length > 0)
                        m_prevmdnr = Convert.ToInt32(strmdenr);
                    else
                        m_prevmdnr = 0;
                }
            }
            else if (strLine.StartsWith("CA3" + C_SEP))
            {
                if (m_id_pos > 0)
                {
                    // CA3 fields are cash, two coin amounts that are added together, and notes.
                    m_cash = Convert.ToDouble((getNextValue(strLine, C_SEP))) / 100;
                    strLine = removeToSeperator(strLine, C_SEP);

                    m_coins = Convert.ToDouble((getNextValue(strLine, C_SEP))) / 100;
                    strLine = removeToSeperator(strLine, C_SEP);

                    m_coins += Convert.ToDouble((getNextValue(strLine, C_SEP))) / 100;
                    strLine = removeToSeperator(strLine, C_SEP);

                    m_notes = Convert.ToDouble((getNextValue(strLine, C_SEP))) / 100;
                }
            }
            else if (strLine.StartsWith("CA4" + C_SEP))
            {
                if (m_id_pos > 0)
                {
                    m_returned = Convert.ToDouble((getNextValue(strLine, C_SEP))) / 100;
                }
            }
            else if (strLine.StartsWith("CA8" + C_SEP))
            {
                if (m_id_pos > 0)
                {
                    m_overpayed = Convert.ToDouble((getNextValue(strLine, C_SEP))) / 100;
                }
            }
            else if (strLine.StartsWith("DA2" + C_SEP))
            {
                if (m_id_pos > 0)
                {

                    // DA2 takes the cumulative cashless amount from field 1, skips field 2 with
                    // the second removeToSeperator and reads the current cashless amount from
                    // field 3.
                    m_cumcashless = Convert.ToDouble((getNextValue(strLine, C_SEP))) / 100;
                    strLine = removeToSeperator(strLine, C_SEP);

                    strLine = removeToSeperator(strLine, C_SEP);

                    m_cashless = Convert.ToDouble((getNextValue(strLine, C_SEP))) / 100;
                    // DA2 closes a machine block: an existing sale with the same POS, date and
                    // cumulative values is skipped, otherwise products must all map to menus
                    // before anything is written.
                    if (!isImported())
                    {
                        if (CheckProducts())
                        {
                            SaveToDB();
                            return true;
                        }
                        else
                            m_importerror = true;
                    }
                    else return true;


                }
            }
            else if ((m_productcount > 0) && (strLine.StartsWith("AM1")) && !isImported() && CheckProducts() && (m_cash > 0))
            {
                // An AM1 line saves a block that ended without DA2, provided products were read
                // and cash is positive; once SaveToDB has inserted the row, isImported finds it,
                // so a block saved at DA2 is not saved again here.
                SaveToDB();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Drops everything up to and including the first separator, then any further leading
        /// separators: "VA1*1500*3" becomes "1500*3", and "A**B" becomes "B". Without a separator
        /// IndexOf gives -1, so the whole string is returned.
        /// </summary>
        private string removeToSeperator(string strV, string strSep)
        {
            strV = strV.Substring(strV.IndexOf(strSep) + 1);
            while (strV.StartsWith(strSep)) strV = strV.Remove(0, 1);

            return strV;
        }

        /// <summary>
        /// Returns the field after the head: "VA1*1500*3" gives "1500". When no further separator
        /// follows, the rest of the string is returned; k cannot be 0 because leading separators
        /// were already stripped.
        /// </summary>
        private string getNextValue(string strV, string strSep)
        {
            strV = removeToSeperator(strV, strSep);

            int k = strV.IndexOf(strSep);

            if (k > 0)
                strV = strV.Substring(0, k);

            return strV;
        }

        /// <summary>
        /// Called for each ID1 record; the fresh product array and m_id_pos of 0 mean nothing from
        /// a previous block or unknown machine carries over.
        /// </summary>
        private void resetValues()
        {
            m_products = new int[100, 6];
            m_id_pos = 0;
            m_productcount = 0;
            m_machinename = "";

            m_machineformat = "";

            m_sale = 0;
            m_cumsale = 0;

            m_pieces = 0;
            m_cumpieces = 0;

            m_date = new DateTime(1900, 1, 1);
            m_prevdate = new DateTime(1900, 1, 1);

            m_mdenr = 0;
            m_prevmdnr = 0;

            m_cash = 0;

            m_notes = 0;
            m_coins = 0;

            m_returned = 0;
            m_overpayed = 0;

            m_cashless = 0;
            m_cumcashless = 0;

            m_producttotal = 0;
        }

        /// <summary>
        /// Looks up the POS id for the trimmed machine number. ExecuteScalar returns null when no
        /// row matches and Convert.ToInt32(null) gives 0, so an unknown machine still returns true
        /// but leaves m_id_pos at 0, which blocks all later records.
        /// </summary>
        private bool checkMachine()
        {
            OleDbCommand dbCom = new OleDbCommand("SELECT ID_ContactPOS FROM tContactPOS WHERE TRIM(ASCONR)=?", GlobalVars.DataBase.Connection);
            dbCom.Parameters.AddWithValue("@asconr", m_machinename ?? "");
            try
            {
                object o = dbCom.ExecuteScalar();
                m_id_pos = Convert.ToInt32(o);
                return true;
            }
            catch
            {
                m_id_pos = 0;
                return false;
            }
        }

        /// <summary>
        /// Counts existing sales matching POS, sales date and cumulative amount and pieces; a
        /// database error is treated as not imported.
        /// </summary>
        private bool isImported()
        {
            OleDbCommand dbCom = new OleDbCommand("SELECT COUNT(*) FROM tVendingMachineSale " +
                "WHERE ID_ContactPos=" + m_id_pos.ToString() + " AND SalesDate=" + SQLDate(m_date) +
                " AND cumAmount=" + SQLNumber(m_cumsale) + " AND cumPieces=" + SQLNumber(m_cumpieces) + ";", GlobalVars.DataBase.Connection);
            try
            {
                int i = Convert.ToInt32(dbCom.ExecuteScalar());
                if (i < 1)
                    return false;
                else
                    return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Maps each product with pieces to a menu id for this POS and adds its price to
        /// m_producttotal; returns false as soon as one product has no menu or the query fails.
        /// </summary>
        private bool CheckProducts()
        {
            int k = 0;
            for (int i = 0; i < m_productcount; i++)
            {
                k = 0;
                if (m_products[i, 3] > 0)
                {
                    try
                    {
                        // Matches the product number or the catch-all ASCONR 0 and orders
                        // descending, so an exact match such as 12 wins over the 0 entry; a null
                        // result converts to 0.
                        k = Convert.ToInt32(new OleDbCommand("SELECT TOP 1 tBuffetMenueASCONR.ID_BuffetMenue FROM tBuffetMenue INNER JOIN tBuffetMenueASCONR ON tBuffetMenue.ID_BuffetMenue = tBuffetMenueASCONR.ID_BuffetMenue WHERE (((tBuffetMenueASCONR.ASCONR) IN (" + m_products[i, 0].ToString() + ",0) ) AND ((tBuffetMenue.ID_ContactPOS)=" + m_id_pos.ToString() + ")) ORDER BY tBuffetMenueASCONR.ASCONR DESC;", GlobalVars.DataBase.Connection).ExecuteScalar());
                        if (k == 0)
                            return false;

                        m_products[i, 5] = k;
                        m_producttotal += (Convert.ToDouble(m_products[i, 4])) / 100;
                    }
                    catch
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the invoice data via crBill first, then one tVendingMachineSale row. OleDb binds
        /// "?" placeholders by position, so the parameters must be added in the order format, file
        /// name, user.
        /// </summary>
        private void SaveToDB()
        {
            if (crBill())
            {
                OleDbCommand dbCom = new OleDbCommand("INSERT INTO tVendingMachineSale " +
                    "( ID_Contact, ID_ContactPOS, Format, Amount, Pieces, SalesDate, MDE_NR, PrevDate, PrevMDE_NR, cumAmount, cumPieces, Cash, Notes, Coins, Returned, Overpayed, Cashless, cumCashless, FileName, cUser, cDate ) " +
                    "SELECT " + m_id_restaurant.ToString() + "," +
                    m_id_pos.ToString() + "," +
                    "?," +
                    SQLNumber(m_sale) + "," +
                    m_pieces.ToString() + "," +
                    SQLDate(m_date) + "," +
                    m_mdenr.ToString() + "," +
                    SQLDate(m_prevdate) + "," +
                    m_prevmdnr.ToString() + "," +
                    SQLNumber(m_cumsale) + "," +
                    SQLNumber(m_cumpieces) + "," +
                    SQLNumber(m_cash) + "," +
                    SQLNumber(m_notes) + "," +
                    SQLNumber(m_coins) + "," +
                    SQLNumber(m_returned) + "," +
                    SQLNumber(m_overpayed) + "," +
                    SQLNumber(m_cashless) + "," +
                    SQLNumber(m_cumcashless) + "," +
                    "?," +
                    "?," +
                SQLDate(System.DateTime.Now), GlobalVars.DataBase.Connection);
                dbCom.Parameters.AddWithValue("@format", m_machineformat ?? "");
                dbCom.Parameters.AddWithValue("@filename", m_filename ?? "");
                dbCom.Parameters.AddWithValue("@user", m_dbuser ?? "");



                dbCom.ExecuteNonQuery();
            }
        }


        /// <summary>
        /// Creates the invoice for the current block; with no products it returns at once, writing
        /// no invoice and leaving LastSavedInvoiceNr unchanged.
        /// </summary>
        private bool crBill()
        {


            if (m_productcount == 0)
                return true;

            // The new invoice number is the highest existing one plus 1, or 1 when the query
            // yields DBNull.
            string strSQL = "SELECT MAX(MaxInvoiceNr) AS MAXNR FROM qMaxInvoiceNr";

            int invoice_ident = 1; // eindeutige ident nach der speichern wird
            int contactcash_ident = 1;
            double bill_amount = m_cash - m_returned;



            object o = null;
            object o2 = null;

            DateTime dtNow = DateTime.Now;

            OleDbCommand dbCom = new OleDbCommand(strSQL, GlobalVars.DataBase.Connection);

            o2 = dbCom.ExecuteScalar();

            if (!Convert.IsDBNull(o2))
            {
                invoice_ident = Convert.ToInt32(o2) + 1;
            }


            strSQL = "INSERT INTO tInvoiceContact (ID_Invoice,ID_Contact,InvoiceDate,cUser) ";
            // The invoice user combines the DB user, "_HC_" and the machine number, so the
            // following MAX query can find the row just inserted.
            string strUser = m_dbuser + "_HC_" + m_machinename;
            strSQL = strSQL + "SELECT " + invoice_ident.ToString() + "," +
                m_id_restaurant.ToString() + "," +
                SQLDate(dtNow) + "," +
                "?";
            dbCom.CommandText = strSQL;
            dbCom.Parameters.AddWithValue("@user", strUser);

            dbCom.ExecuteNonQuery();

            // Reuses the @user parameter still on the command for this "?"; the parameters are
            // cleared only afterwards because the later inserts have no placeholders.
            strSQL = "SELECT MAX(ID_InvoiceContact) AS MAXNR FROM tInvoiceContact WHERE cUSER=?";
            dbCom.CommandText = strSQL;
            o = dbCom.ExecuteScalar();
            dbCom.Parameters.Clear();

            if (!Convert.IsDBNull(o))
            {
                contactcash_ident = Convert.ToInt32(o);

                for (int i = 0; i < m_productcount; i++)
                {
                    if (m_products[i, 3] > 0)
                    {
                        strSQL = "INSERT INTO tBuffetMenueSold(ID_BuffetMenue,pieces,ID_Invoice,spprice,SoldType,Orderdate,SoldDate)";
                        strSQL = strSQL + " SELECT " + m_products[i, 5].ToString() + ",";
                        strSQL = strSQL + m_products[i, 3].ToString() + ",";
                        strSQL = strSQL + invoice_ident.ToString() + ",";
                        // The price is written as a "cents/100" expression that the database
                        // evaluates, e.g. "250/100".
                        strSQL = strSQL + m_products[i, 4].ToString().Replace(",", ".") + "/100,";
                        strSQL += "'BM',";
                        strSQL = strSQL + SQLDate(m_date) + ",";
                        strSQL = strSQL + SQLDate(dtNow) + ";";
                        dbCom.CommandText = strSQL;
                        dbCom.ExecuteNonQuery();
                    }
                }

                // Cash payment is m_cash minus m_returned; cashless is booked under its own
                // category.
                if (m_cash > 0)
                {
                    strSQL = "INSERT INTO tInvoiceContactPayments (ID_InvoiceContact,ID_ContactPaymentCategory,amount)";
                    strSQL = strSQL + " SELECT " + contactcash_ident.ToString() + ",";
                    strSQL = strSQL + GlobalVars.Setting.HC150CashPaymentCategory.ToString() + ",";
                    strSQL += bill_amount.ToString().Replace(",", ".");
                    dbCom.CommandText = strSQL;
                    dbCom.ExecuteNonQuery();
                }
                if (m_cashless > 0)
                {
                    strSQL = "INSERT INTO tInvoiceContactPayments (ID_InvoiceContact,ID_ContactPaymentCategory,amount)";
                    strSQL = strSQL + " SELECT " + contactcash_ident.ToString() + ",";
                    strSQL = strSQL + GlobalVars.Setting.HC150CashlessPaymentCategory.ToString() + ",";

                    strSQL += m_cashless.ToString().Replace(",", ".");
                    dbCom.CommandText = strSQL;

                    dbCom.ExecuteNonQuery();
                }


                // When the payments in whole cents differ from the product total, a cash-category
                // entry books the difference: products 5.00, cash 3.00, nothing returned and
                // cashless 1.50 give 450 against 500, so 0.50 is added.
                if ((int)(bill_amount * 100) + (int)(m_cashless * 100) != (int)(m_producttotal * 100))
                {
                    strSQL = "INSERT INTO tInvoiceContactPayments (ID_InvoiceContact,ID_ContactPaymentCategory,amount)";
                    strSQL = strSQL + " SELECT " + contactcash_ident.ToString() + ",";
                    strSQL = strSQL + GlobalVars.Setting.HC150CashPaymentCategory.ToString() + ",";
                    strSQL += (m_producttotal - m_cashless - bill_amount).ToString().Replace(",", ".");
                    dbCom.CommandText = strSQL;
                    dbCom.ExecuteNonQuery();
                }

            }

            GlobalVars.Billing.LastSavedInvoiceNr = invoice_ident;
            return true;
        }

        /// <summary>
        /// Two-digit years are placed in the current century: with a base of 2000, date "230715"
        /// and time "1430" give 2023, month 7, day 15, 14:30:00. "000000" yields 1 January 2000.
        /// </summary>
        private DateTime HC150DateTime(string strDate, string strTime)
        {

            if (strDate == "000000")
                return (new DateTime(2000, 1, 1));

            return (new DateTime(
                DateTime.Today.Year - (DateTime.Today.Year % 100) + Convert.ToInt32(strDate.Substring(0, 2)),
                Convert.ToInt32(strDate.Substring(2, 2)),
                Convert.ToInt32(strDate.Substring(4, 2)),
                Convert.ToInt32(strTime.Substring(0, 2)),
                Convert.ToInt32(strTime.Substring(2, 2)),
                0));
        }

        /// <summary>
        /// Builds a #M/D/YYYY H:M:S# literal without zero padding, e.g. #7/15/2023 14:30:0#.
        /// </summary>
        private string SQLDate(DateTime dt)
        {
            return "#" + dt.Month.ToString() + "/" + dt.Day.ToString() + "/" + dt.Year.ToString() + " " +
                     dt.Hour.ToString() + ":" + dt.Minute.ToString() + ":" + dt.Second.ToString() + "#";
        }

        /// <summary>
        /// Replaces a comma decimal separator with a dot so the number stays a valid SQL literal
        /// under cultures that format decimals with commas.
        /// </summary>
        private string SQLNumber(double Number)
        {
            return Number.ToString().Replace(",", ".");
        }


    }

    /// <summary>
    /// Exposes the Win32 Beep and MessageBeep functions through instance methods.
    /// </summary>
    public class mapi
    {

        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        public static extern bool Beep(Int32 frequency, Int32 duration);

        [System.Runtime.InteropServices.DllImport("User32.dll")]
        public static extern bool MessageBeep(uint beepType);

        /// <summary>
        /// Beep plays a tone of the given frequency in hertz for the given duration in
        /// milliseconds.
        /// </summary>
        public void RunBeep(Int32 frequency, Int32 duration)
        {
            Beep(frequency, duration);
        }

        /// <summary>
        /// MessageBeep with 0 plays the default system sound.
        /// </summary>
        public void RunUserBeep()
        {
            MessageBeep(0);
        }
    }


}
