/*
 * Loads the till's coin and note denominations from an XML config file and builds a fixed-length
 * cash-count string from a counted table. If the file is missing or cannot be read, a built-in
 * list of fifteen denominations is used and written out as that file. The config path comes from
 * PriviTixAppPath, which prefers the executable's folder over the roaming data folder. Init fills
 * the shared data set m_dsusersetting once, and AddCols must run before SetAmount, which writes
 * the Amount column that AddCols adds. GSAQR sums the counts per denomination, appends
 * GSACheckSum's two digits, and returns the string only when it is 269 characters long.
 */
using privitix.classes.entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace privitix.classes
{
    class CoinsNotes
    {
        /// <summary>
        /// These two folder names, placed below the roaming application data folder, form the
        /// default settings path.
        /// </summary>
        const string APP_COMAPNY = "SYNOVIA";
        const string APP_SETTING_FOLDER = "KASSA";
        /// <summary>
        /// These are the CoinCategory values. The default list writes them, and GSAQR compares each
        /// row's category against them exactly to split the note total from the coin total.
        /// </summary>
        const string NOTES = "Scheine";
        const string COINS = "Münzen";

        /// <summary>
        /// This is the default location, under the user's roaming application data folder.
        /// PriviTixAppPath replaces it when a config file sits next to the executable.
        /// </summary>
        string m_privitixapppath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\" + APP_COMAPNY + @"\" + APP_SETTING_FOLDER;

        // PosSystem
        string m_coinsconfig = "coinsnotes.config";

        /// <summary>
        /// Holds one "Coins" table read from the config and stays null until Init finds the file.
        /// GetDataTable, AddCols and SetAmount use it directly, so a loaded file must exist before
        /// they are called.
        /// </summary>
        DataSet m_dsusersetting;

        public CoinsNotes()
        {
            // If the file is missing, the data set stays null here. The first CoinsNotesData read
            // then writes the default file, and a later read loads it.
            Init();
        }

        public string PriviTixAppPath
        {
            // This getter has a side effect: once the config file is found beside the executable,
            // the field is overwritten, so this and every later read return the startup folder
            // even if that file is removed afterwards.
            get
            {
                if (File.Exists(Application.StartupPath + "\\" + m_coinsconfig))
                {
                    m_privitixapppath = Application.StartupPath;
                }
                return m_privitixapppath;
            }
        }

        public string PriviTixUserConfig
        {
            get
            {
                return PriviTixAppPath + "\\" + m_coinsconfig;
            }
        }

        public void AddCols()
        {
            // The Amount check makes a repeated call add nothing, and with no table loaded the
            // call does nothing.
            if (m_dsusersetting.Tables.Count > 0 && m_dsusersetting.Tables[0].Columns.Contains("Amount") == false)
            {
                DataColumn col = new DataColumn("Amount");
                col.DataType = System.Type.GetType("System.Int32");
                m_dsusersetting.Tables[0].Columns.Add(col);

                DataColumn col2 = new DataColumn("Total");
                col2.DataType = System.Type.GetType("System.Decimal");
                // The table computes Total itself: Amount 3 on the row with Value 0.5 gives 1.5,
                // and Total follows every change SetAmount makes to Amount.
                col2.Expression = "Amount * Value";
                m_dsusersetting.Tables[0].Columns.Add(col2);
            }
        }

        public void SetAmount(CoinNote coinNote)
        {
            // Only the first row whose Value equals the denomination gets the count; with no match
            // the count is dropped. The row must already have the Amount column, so AddCols has to
            // run first.
            if (m_dsusersetting.Tables.Count > 0)
            {
                // The filter is a DataTable expression, so the value is written invariantly (a
                // decimal point, whatever the till's culture).
                var row = m_dsusersetting.Tables[0].Select("value=" + Utils.SQLNumber(coinNote.Value));
                if (row.Length > 0)
                {
                    row[0]["Amount"] = coinNote.Amount;
                }
            }
        }

        public DataTable GetDataTable()
        {
            // Returns the shared table itself, so counts or columns the caller adds land in
            // m_dsusersetting.
            return m_dsusersetting.Tables[0];
        }

        /// <summary>
        /// The coin and note settings as a new table (CoinCategory, Description, Value,
        /// BankTransfer), for the caller to add its counting columns to
        /// </summary>
        public DataTable CoinsNotesSettingData
        {
            get
            {
                DataTable coins = new DataTable("Coins");
                coins.Columns.Add("CoinCategory", typeof(string));
                coins.Columns.Add("Description", typeof(string));
                coins.Columns.Add("Value", typeof(decimal));
                coins.Columns.Add("BankTransfer", typeof(bool));
                // Going through CoinsNotesData means this getter also writes the default file when
                // the config is missing or unreadable.
                foreach (CoinNote coinNote in CoinsNotesData)
                {
                    coins.Rows.Add(coinNote.CoinCategory, coinNote.Description, coinNote.Value, coinNote.BankTransfer);
                }
                return coins;
            }
        }

        public string CoinsConfigPath
        {
            get
            {
                // Gives the same path as PriviTixUserConfig. Both go through PriviTixAppPath, so
                // reading either one can switch the folder.
                return PriviTixAppPath + "\\" + m_coinsconfig;
            }
        }

        /// <summary>
        /// Runs only while the data set is null, so the file is read at most once per instance.
        /// Without the file the data set stays null, and CoinsNotesData falls back to its default
        /// list and writes it as the file.
        /// </summary>
        public void Init(){
            if (m_dsusersetting == null && File.Exists(CoinsConfigPath))
            {
                m_dsusersetting = new DataSet();
                // Coins
                DataTable tblCoins = new DataTable("Coins");
                // The schema is declared before ReadXml so that the file's values load as decimal
                // and bool into these typed columns.
                tblCoins.Columns.Add("CoinCategory", System.Type.GetType("System.String"));
                tblCoins.Columns.Add("Description", System.Type.GetType("System.String"));
                tblCoins.Columns.Add("Value", System.Type.GetType("System.Decimal"));
                tblCoins.Columns.Add("BankTransfer", System.Type.GetType("System.Boolean"));
                m_dsusersetting.Tables.Add(tblCoins);
                m_dsusersetting.ReadXml(CoinsConfigPath);
            }
        }

        public List<CoinNote> CoinsNotesData
        {
            get
            {
                // Init can still leave the data set null here. The resulting
                // NullReferenceException on the next line is what leads into the default list
                // below.
                Init();
                List<CoinNote> coinNotes = new List<CoinNote>();
                // The catch handles a null data set and any exception from building a CoinNote out
                // of a row. In both cases the whole result is replaced by the default list, not
                // merged with rows already read.
                try
                {
                    foreach (DataRow row in m_dsusersetting.Tables[0].Rows)
                    {
                        coinNotes.Add(new CoinNote(row));
                    }
                    return coinNotes;
                }
                catch
                {
                    // This schema matches Init's table, so the file written below reads back
                    // through Init with the same columns.
                    DataTable conis = new DataTable("Coins")
                    {
                        Columns = {
                                { "CoinCategory", System.Type.GetType("System.String") },
                                { "Description", System.Type.GetType("System.String") },
                                { "Value", System.Type.GetType("System.Decimal") },
                                { "BankTransfer", System.Type.GetType("System.Boolean") }
                            }
                    };

                    // Scheine
                    DataRow row = conis.NewRow();
                    row["CoinCategory"] = NOTES;
                    row["Description"] = "500";
                    row["Value"] = 500;
                    row["BankTransfer"] = true;
                    conis.Rows.Add(row);

                    row = conis.NewRow();
                    row["CoinCategory"] = NOTES;
                    row["Description"] = "200";
                    row["Value"] = 200;
                    row["BankTransfer"] = true;
                    conis.Rows.Add(row);

                    row = conis.NewRow();
                    row["CoinCategory"] = NOTES;
                    row["Description"] = "100";
                    row["Value"] = 100;
                    row["BankTransfer"] = true;
                    conis.Rows.Add(row);

                    row = conis.NewRow();
                    row["CoinCategory"] = NOTES;
                    row["Description"] = "50";
                    row["Value"] = 50;
                    row["BankTransfer"] = true;
                    conis.Rows.Add(row);

                    row = conis.NewRow();
                    row["CoinCategory"] = NOTES;
                    row["Description"] = "20";
                    row["Value"] = 20;
                    row["BankTransfer"] = true;
                    conis.Rows.Add(row);

                    row = conis.NewRow();
                    row["CoinCategory"] = NOTES;
                    row["Description"] = "10";
                    row["Value"] = 10;
                    row["BankTransfer"] = true;
                    conis.Rows.Add(row);

                    row = conis.NewRow();
                    row["CoinCategory"] = NOTES;
                    row["Description"] = "5";
                    row["Value"] = 5;
                    row["BankTransfer"] = true;
                    conis.Rows.Add(row);

                    row = conis.NewRow();
                    row["CoinCategory"] = COINS;
                    row["Description"] = "2";
                    row["Value"] = 2;
                    row["BankTransfer"] = true;
                    conis.Rows.Add(row);

                    row = conis.NewRow();
                    row["CoinCategory"] = COINS;
                    row["Description"] = "1";
                    row["Value"] = 1;
                    row["BankTransfer"] = true;
                    conis.Rows.Add(row);

                    row = conis.NewRow();
                    row["CoinCategory"] = COINS;
                    row["Description"] = "50 Cent";
                    // The double 0.5 is converted to the column's decimal type when it is
                    // assigned.
                    row["Value"] = 0.5;
                    row["BankTransfer"] = true;
                    conis.Rows.Add(row);

                    row = conis.NewRow();
                    row["CoinCategory"] = COINS;
                    row["Description"] = "20 Cent";
                    row["Value"] = 0.2;
                    row["BankTransfer"] = true;
                    conis.Rows.Add(row);

                    row = conis.NewRow();
                    row["CoinCategory"] = COINS;
                    row["Description"] = "10 Cent";
                    row["Value"] = 0.1;
                    row["BankTransfer"] = true;
                    conis.Rows.Add(row);

                    row = conis.NewRow();
                    row["CoinCategory"] = COINS;
                    row["Description"] = "5 Cent";
                    row["Value"] = 0.05;
                    row["BankTransfer"] = true;
                    conis.Rows.Add(row);

                    row = conis.NewRow();
                    row["CoinCategory"] = COINS;
                    row["Description"] = "2 Cent";
                    row["Value"] = 0.02;
                    row["BankTransfer"] = true;
                    conis.Rows.Add(row);

                    row = conis.NewRow();
                    row["CoinCategory"] = COINS;
                    row["Description"] = "1 Cent";
                    row["Value"] = 0.01;
                    row["BankTransfer"] = true;
                    conis.Rows.Add(row);

                    // Writing the file does not fill m_dsusersetting; this instance loads it
                    // through Init on its next CoinsNotesData read. If the target folder does not
                    // exist, WriteXml throws, and since this code already runs inside the catch,
                    // the exception leaves the getter.
                    conis.WriteXml(CoinsConfigPath);
                    foreach (DataRow rw in conis.Rows)
                    {
                        coinNotes.Add(new CoinNote(rw));
                    }
                    return coinNotes;
                }
            }
        }

        /// <summary>
        /// The date field comes from dayCloseDate, while the timestamp is the current clock time.
        /// The table parameter shadows the CoinsNotesData property and needs Amount, Value and
        /// CoinCategory columns, as added by AddCols. The method returns null whenever any field's
        /// width is off.
        /// </summary>
        public string GSAQR(DateTime dayCloseDate, string eWSNumber, DataTable CoinsNotesData)
        {
            string eodTimestamp;
            string dayOfAnnouncement;
            string spareField;
            Decimal billTotal;
            Decimal coinTotal;
            Decimal total;
            Decimal[] numberOfMoneyAmounts;

            DateTime now = System.DateTime.Now;

            // Field widths add up as 4 + 14 + 8 + 11 + 8 + three totals of 11 + 15 + 4 + 35 + 50 +
            // 85 count digits = 267, and the two checksum digits make 269.
            eodTimestamp = now.ToString("yyyyMMddHHmmss");
            dayOfAnnouncement = dayCloseDate.ToString("yyyyMMdd");
            spareField = "";
            billTotal = 0;
            coinTotal = 0;
            total = 0;

            // Seventeen slots in fixed order each add a five-digit count, giving 85 characters.
            // The two decimal.MinValue slots only get a non-zero count from a row with exactly
            // that Value, which the default list never has.
            numberOfMoneyAmounts = new[] {
                    500m,
                    200,
                    100,
                    50,
                    20,
                    10,
                    5,
                    decimal.MinValue,
                    decimal.MinValue,
                    2,
                    1,
                    0.50m,
                    0.20m,
                    0.10m,
                    0.05m,
                    0.02m,
                    0.01m
                };

            string gsa_qr = "0102" + eodTimestamp + dayOfAnnouncement;
            // The terminal number is cut to its first 11 characters or left-padded with zeros, so
            // "123" becomes "00000000123". A null value throws here.
            if (eWSNumber.Length > 11)
            {
                gsa_qr = gsa_qr + eWSNumber.Substring(0, 11);
            }
            else
            {
                gsa_qr = gsa_qr + eWSNumber.PadLeft(11, '0');
            }

            // The customer number from settings is fitted to exactly 8 characters the same way.
            if (GlobalVars.Setting.GSACustomerNumber.Length > 8)
            {
                gsa_qr = gsa_qr + GlobalVars.Setting.GSACustomerNumber.Substring(0, 8);
            }
            else
            {
                gsa_qr = gsa_qr + GlobalVars.Setting.GSACustomerNumber.PadLeft(8, '0');
            }

            // Banknoten und Münzen der entsprechenden Werte und Stückzahlen
            foreach (Decimal p in numberOfMoneyAmounts)
            {
                int numbers = 0;
                // Counts from all matching rows are added together, so duplicate rows of one value
                // sum up. A row whose category matches neither constant still counts toward total,
                // but toward neither the note nor the coin total.
                foreach (DataRow row in CoinsNotesData.Select("Amount>0 AND Value=" + Utils.SQLNumber(p)))
                {
                    numbers = numbers + Convert.ToInt32(row["Amount"]);
                    if (row["CoinCategory"].ToString() == COINS)
                        coinTotal = coinTotal + (Convert.ToDecimal(row["Amount"]) * p);
                    else if (row["CoinCategory"].ToString() == NOTES)
                        billTotal = billTotal + (Convert.ToDecimal(row["Amount"]) * p);
                    total = total + (Convert.ToDecimal(row["Amount"]) * p);
                }
                // A count above 99999 formats to more than five digits, which breaks the length
                // check and makes the method return null.
                spareField = spareField + numbers.ToString("00000");
            }

            // Totals are written in cents with the fraction truncated, so 12.345 becomes 1234. The
            // cast from decimal to int throws OverflowException for amounts beyond the int range.
            gsa_qr = gsa_qr + (((int)(billTotal * 100))).ToString("00000000000");
            gsa_qr = gsa_qr + (((int)(coinTotal * 100))).ToString("00000000000");
            gsa_qr = gsa_qr + (((int)(total * 100))).ToString("00000000000");
            // Rueckgabbe ist immer null
            gsa_qr = gsa_qr + new string(' ', 15);

            // Which of the two codes is used depends only on whether any notes were counted.
            if (billTotal > 0)
            {
                gsa_qr = gsa_qr + "GKOF";
            }
            else
            {
                gsa_qr = gsa_qr + "GKMM";
            }

            // Negativ Summe ist immer null
            gsa_qr = gsa_qr + new string(' ', 35);
            // Platzhalter sind immer null
            gsa_qr = gsa_qr + new string(' ', 50);

            // Stückzahlen weitere Blöcke
            gsa_qr = gsa_qr + spareField;

            gsa_qr = gsa_qr + GSACheckSum(gsa_qr);

            // The length equals 269 only when every field had its expected width and the checksum
            // was computed over exactly 267 characters.
            if (gsa_qr.Length == 269)
            {
                return gsa_qr;
            }
            return null;
        }

        public string GSACheckSum(string _gsaQR)
        {
            int gsa_summe = 0;
            int gsa_harry = 0;
            // Any other length gets "00". The caller's length check then fails, because 267
            // characters plus two can be the only way to reach 269.
            if (_gsaQR.Length != 267)
            {
                return "00";
            }

            // Summenprüfung
            foreach (char ch in _gsaQR)
            {
                gsa_summe = gsa_summe + Convert.ToInt32(ch);
            }
            // The result lies between 2 and 98. For example, a character-code sum of 20000 gives
            // 20000 % 97 = 18, and 98 − 18 = 80, returned as "80".
            gsa_harry = 98 - (gsa_summe % 97);
            return gsa_harry.ToString("00");
        }
    }
}
