/*
 * Keeps an in-memory list of sales with their schedules, products, customers and rules, loaded
 * from the local database or, for sales fetched by code or ID, from the web transfer service, and
 * applies them to single prices and to cart items. LoadDataAsync reloads everything in order:
 * schedules, then products, customers and rules, then child sales. It also picks the loyalty-card
 * sale. The next refresh time comes from NextSaleCheck and is checked before each price or cart
 * calculation. CalculateSaleOnCart works on a background task, coordinates with earlier runs
 * through a running flag, a start time and a cancel flag, and raises CartChanged when done. Sales
 * kept for a table are stored by SetSaleOnTable and restored by GetSaleOnTable, and
 * GetSaleChildCode prints codes for child sales applied in the last calculation.
 */
using vallania.api;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace privitix.classes
{
    /// <summary>
    /// Its sale lists, refresh time and calculation flags are read and written both by the
    /// synchronous methods and by the Task.Run bodies of the async ones.
    /// </summary>
    public class UtilSaleCalculation
    {
        #region Variables
        private DateTime m_lastsalecheck = DateTime.MinValue;
        /// <summary>
        /// Time after which the next price or cart calculation reloads all sale data; it starts at
        /// MinValue, so the first calculation loads unless NextSaleCheck was read or set before,
        /// and every read of NextSaleCheck overwrites it.
        /// </summary>
        private DateTime m_nextsalecheck = DateTime.MinValue;
        public List<entity.Sale> SaleList 
        { 
            get { return m_saleList; }
            set { m_saleList = value; }
        }
        /// <summary>
        /// Main sale list; the load methods add an entry only when no entry with that ID exists,
        /// and products, customers and rules are attached to these entries by sale ID.
        /// </summary>
        private List<entity.Sale> m_saleList = new List<entity.Sale>();
        /// <summary>
        /// True once any sale is known; the product, customer and rule loaders query the database
        /// only while it is true, otherwise they only clear the existing lists.
        /// </summary>
        private bool m_saleexists = false;
        public List<entity.Sale> ChildSaleList
        {
            get { return m_childSaleList; }
            set { m_childSaleList = value; }
        }
        /// <summary>
        /// Child sales, rebuilt on every LoadChildSales call; GetSaleChildCode looks up a parent's
        /// ChildId here.
        /// </summary>
        private List<entity.Sale> m_childSaleList = new List<entity.Sale>();
        /// <summary>
        /// Comma-separated IDs of all entries in m_saleList, e.g. "4,9", rebuilt by
        /// LoadSaleProducts and LoadSaleRules when sales exist and reused by LoadSaleCustomer when
        /// it loads all sales, so customers must load after products or rules.
        /// </summary>
        private string m_currentsaleids = "";
        /// <summary>
        /// Sale that gave the lowest price in a GetSalePrice call; int.MinValue means none, and
        /// Clear resets it.
        /// </summary>
        private int m_currentSaleId = int.MinValue;
        /// <summary>
        /// IDs of sales with a ChildId that were applied in the latest CalculateSaleOnCart run;
        /// cleared at the start of each run and read by GetSaleChildCode.
        /// </summary>
        private List<int> m_saleIdsWithChilds = new List<int>();

        /// <summary>
        /// One printer object reused for every child-code slip; its Header, SaleCode and Footer
        /// values are set again before each print.
        /// </summary>
        Printing _childCodePrint = new Printing();

        /// <summary>
        /// Set while a cart calculation is running; a new CalculateSaleOnCart waits on it.
        /// </summary>
        private bool m_calculationTaskRunning = false;
        public int CurrentSaleId 
        { 
            get { return m_currentSaleId; } 
        }

        /// <summary>
        /// When the current calculation started; together with MAX_CALCULATION_RUNTIME it bounds
        /// how long a new calculation waits.
        /// </summary>
        private DateTime m_calculationTaskStartTime = DateTime.MinValue;
        public bool CalculationTaskIsRunning
        {
            get { return m_calculationTaskRunning; }
            // Setting true also stamps the start time, so the wait limit in CalculateSaleOnCart
            // counts from this moment.
            set 
            { 
                m_calculationTaskRunning = value; 
                if (m_calculationTaskRunning) 
                { 
                    m_calculationTaskStartTime = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Sale that has a LoyaltyCard rule, set by LoadDataAsync; a value of 0 or less turns off
        /// the loyalty preload at the start of CalculateSaleOnCart.
        /// </summary>
        public int LoyaltySaleId { get; set; } = int.MinValue;
        /// <summary>
        /// Upper limit in milliseconds on how long CalculateSaleOnCart waits for an earlier run to
        /// finish.
        /// </summary>
        private const int MAX_CALCULATION_RUNTIME = 3000; // 3 seconds

        /// <summary>
        /// Card of the customer checked last; reused while the customer ID matches and reset by
        /// Clear.
        /// </summary>
        public LoyaltyCard CurrentLoyaltyCard { get; set; } = null;
        /// <summary>
        /// Request to stop the running calculation; checked once per sale in the
        /// CalculateSaleOnCart loop.
        /// </summary>
        private bool m_cancelCalculationTask = false;
        #endregion

        public UtilSaleCalculation()
        {

        }

        #region Public Methods and Functions
        /// <summary>
        /// The stop happens at the next sale boundary, not at once; the flag is cleared again by
        /// the loop or by the next CalculateSaleOnCart.
        /// </summary>
        public void CancelCalculationTask()
        {
            m_cancelCalculationTask = true;
        }

        /// <summary>
        /// The order matters: schedules create or update the sale entries that the product,
        /// customer and rule loaders then fill, and the customer load reuses the ID list the
        /// product load stores. Each step catches and logs its own errors, so a failed step leaves
        /// its lists cleared or partly filled while the others still run.
        /// </summary>
        public async Task LoadDataAsync()
        {

            try
            {
                // Reading NextSaleCheck stores the next refresh time in m_nextsalecheck, which
                // GetSalePrice and CalculateSaleOnCart compare with the current time.
                DateTime nextsalecheck = NextSaleCheck;
                // Resets the flag to whether any code sale remains; LoadSaleSchedule sets it to
                // true again as soon as it reads a scheduled sale row.
                m_saleexists = m_saleList.Any(q => q.HasCode);


                await LoadSaleSchedule();
                // ID 0 means all sales: every list is cleared and reloaded for the IDs in
                // m_saleList.
                await LoadSaleProducts(0);
                await LoadSaleCustomer(0);
                await LoadSaleRules(0);

                await LoadChildSales();
                
                // The last sale in list order with a LoyaltyCard rule wins; when none has one,
                // LoyaltySaleId keeps its earlier value.
                foreach (entity.Sale sale in SaleList)
                {
                    if (sale.RuleList.Where(q => q.TotalBy == entity.SaleRule.TotalCategory.LoyaltyCard).Any())
                    {
                        LoyaltySaleId = sale.Id;
                    }
                }
            }
            catch (Exception x)
            {
                Log.LogError(x, "Sale.LoadData");
            }
        }
        /// <summary>
        /// Resets per-bill state: code sales leave the list, and the loyalty card is dropped so the
        /// next CheckLoyalty fetches it again.
        /// </summary>
        public void Clear()
        {
            // assigned only for one Bill 
            // remove any sale with sale code
            RemoveScheduleWithCode();
            m_currentSaleId = int.MinValue;
            CurrentLoyaltyCard = null;
        }

        /// <summary>
        /// Runs on the thread pool and changes m_saleList in place.
        /// </summary>
        public async Task LoadSaleSchedule()
        {
            await Task.Run(() =>
            {
                try
                {
                    //delete actual sales without code
                    foreach (entity.Sale s in m_saleList.Where(q => q.HasCode == false))
                    {
                        // Only sales without a code lose their schedules here, so code sales keep
                        // theirs.
                        s.ScheduleList.Clear();
                    }
                    // Each row adds one schedule; the first row for an ID also creates the sale
                    // from that row, and later rows for the same ID only add schedules, so two
                    // rows with ID_Sale 7 give one sale 7 with two schedules. Sales without any
                    // row keep an empty schedule list and are skipped by the price and cart
                    // calculations.
                    foreach (DataRow dr in GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.SaleScheduleToday, DataBase.DatabaseType.LocaleDatabase).Rows)
                    {
                        entity.Sale v = null;
                        int sale = Convert.ToInt32(dr["ID_Sale"]);
                        if (m_saleList.Count(q => q.Id == sale) == 0)
                        {
                            v = new entity.Sale(dr);
                            m_saleList.Add(v);
                        }
                        if (v == null)
                        {
                            //liste ist nicht leer
                            v = m_saleList.FirstOrDefault(q => q.Id == sale);
                        }
                        v.ScheduleList.Add(new entity.SaleSchedule(dr));
                        // Any scheduled row enables the product, rule and customer loads.
                        m_saleexists = true;
                    }

                }
                catch (Exception x)
                {
                    Log.LogError(x, "Sale.LoadSaleSchdeule");
                }
            });
        }


        /// <summary>
        /// Rebuilds the child list from scratch; unlike LoadSaleSchedule, every row becomes its own
        /// entry with one schedule, so rows that share an ID give separate entries and a lookup by
        /// ID finds the first.
        /// </summary>
        public async Task LoadChildSales()
        {
            await Task.Run(() =>
            {
                try
                {
                    m_childSaleList.Clear();
                    foreach (DataRow dr in GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.ChildSales, DataBase.DatabaseType.LocaleDatabase).Rows)
                    {
                        entity.Sale v = null;
                        int sale = Convert.ToInt32(dr["ID_Sale"]);
                        v = new entity.Sale(dr);
                        v.ScheduleList.Add(new entity.SaleSchedule(dr));
                        m_childSaleList.Add(v);
                    }

                }
                catch (Exception x)
                {
                    Log.LogError(x, "Sale.LoadSaleSchdeule");
                }
            });
        }


        /// <summary>
        /// Looks up a sale by the entered code through the web service, adds or updates it, loads
        /// its products, customers and rules, then stores the table's kept sales. An unknown code
        /// shows a message and changes nothing.
        /// </summary>
        public async Task AddSaleScheduleByCode(string SaleCode)
        {
            try
            {
                int sale = 0;
                DataTable salechk = GlobalVars.WebTransfer.GetSaleDataByCode(SaleCode);
                if (salechk == null || salechk.Rows.Count == 0)
                {
                    Utils.ShowMessage(Privitix.Languages.Resources.Error_NoSaleFoundForCode);
                    return;
                }

                foreach (DataRow dr in salechk.Rows)
                {
                    sale = Convert.ToInt32(dr["ID_Sale"]);
                    entity.Sale v = null;
                    if (m_saleList.Count(q => q.Id == sale) == 0)
                    {
                        // The entered code is stored on the entry, whether it is new here or
                        // already in the list.
                        v = new entity.Sale(dr) { Code = SaleCode };
                        m_saleList.Add(v);
                    }
                    if (v == null)
                    {
                        //liste ist nicht leer
                        v = m_saleList.FirstOrDefault(q => q.Id == sale);
                        v.Code = SaleCode;
                    }
                    // Only a sale without schedules gets the row's schedule, so a sale already
                    // loaded from the local schedule keeps its own.
                    if (v.ScheduleList.Count() == 0)
                    {
                        v.ScheduleList.Add(new entity.SaleSchedule(dr));
                    }
                    m_saleexists = true;
                }
                // sale holds the ID of the last row, so when rows name several sales only that
                // last one gets its details loaded here.
                if (sale != 0)
                {
                    await LoadSaleProducts(sale);
                    await LoadSaleCustomer(sale);
                    await LoadSaleRules(sale);
                }
                // The current customer is passed as 0 when none exists.
                await SetSaleOnTable(GlobalVars.Billing.TableId, GlobalVars.Customer.Exists ? GlobalVars.Customer.ID_Person.Value : 0);
            }
            catch (Exception x)
            {
                Log.LogError(x, "Sale.AddSaleScheduleByCode");
            }
        }

        /// <summary>
        /// Works like AddSaleScheduleByCode but sets no code and does not store the table state;
        /// GetSaleOnTable uses it to restore stored sales, and on a mobile host an unknown sale is
        /// dropped without a message.
        /// </summary>
        public async Task AddSaleScheduleById(int SaleId)
        {
            try
            {
                int sale = 0;
                DataTable salechk = GlobalVars.WebTransfer.GetSaleDataById(SaleId);
                if (salechk == null || salechk.Rows.Count == 0)
                {
                    if (!GlobalVars.Setting.IsMobileHost)
                    {
                        Utils.ShowMessage(Privitix.Languages.Resources.Error_NoSaleFoundForCode);
                    }
                    return;
                }

                foreach (DataRow dr in salechk.Rows)
                {
                    sale = Convert.ToInt32(dr["ID_Sale"]);
                    entity.Sale v = null;
                    if (m_saleList.Count(q => q.Id == sale) == 0)
                    {
                        v = new entity.Sale(dr);
                        m_saleList.Add(v);
                    }
                    if (v == null)
                    {
                        //liste ist nicht leer
                        v = m_saleList.FirstOrDefault(q => q.Id == sale);
                    }
                    if (v.ScheduleList.Count() == 0)
                    {
                        v.ScheduleList.Add(new entity.SaleSchedule(dr));
                    }
                    m_saleexists = true;
                }
                if (sale != 0)
                {
                    await LoadSaleProducts(sale);
                    await LoadSaleCustomer(sale);
                    await LoadSaleRules(sale);
                }
            }
            catch (Exception x)
            {
                Log.LogError(x, "Sale.AddSaleScheduleById");
            }
        }

        public void GetSaleOnTable(int ID_Table, int ID_Contact)
        {
            // Only in rebate-by-code mode: sales that have a code are dropped, then the ids stored
            // for this table and contact (separated by ';') are loaded again through the web
            // service, one after another.
            if (GlobalVars.Setting.RebateByCode)
            {
                // no check if the rebate exists allready
                try
                {
                    // vorher alle SaleKeys rauswerfen
                    RemoveScheduleWithCode();

                    // A null result means nothing is stored for this table and contact; the code
                    // sales are already removed at this point.
                    object data = GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.GetSaleOnTable(ID_Table, ID_Contact), DataBase.DatabaseType.LocaleDatabase);
                    if (data == null)
                    {
                        return;
                    }
                    // The stored value is the ';'-joined list that SetSaleOnTable writes; "4;9;"
                    // restores sales 4 and 9, and empty pieces are skipped below.
                    List<string> SaleList = data.ToString().Split(new char[] { ';' }).ToList();
                    if (SaleList.Count() > 0)
                    {
                        // This blocks the caller until all loads finish. Each load is awaited in
                        // full before the next one starts.
                        foreach (string saleId in SaleList)
                        {
                            if (!string.IsNullOrEmpty(saleId))
                            {
                                // saleId is the foreach variable, so each lambda captures its own
                                // value.
                                Task.Run(() => AddSaleScheduleById(Convert.ToInt32(saleId))).Wait();
                            }
                        }
                    }
                }
                catch (Exception x)
                {
                    Log.LogError(x, "Sale.GetSaleOnTable");
                }
            }
        }

        /// <summary>
        /// Writes the IDs of sales flagged KeepUntilCleared for the table and contact, joined by
        /// ';'; sales 4 and 9 give "4;9", and with none an empty string is still written.
        /// </summary>
        public async Task SetSaleOnTable(int ID_Table, int ID_Contact)
        {
            //a schedule with key will not be keeped allways
            try
            {
                string saleids = "";
                foreach (entity.Sale sale in m_saleList.Where(q => q.KeepUntilCleared == true).ToList())
                {
                    if (saleids.Length > 0)
                    {
                        saleids = saleids + ";";
                    }
                    saleids = saleids + sale.Id.ToString();
                }
                await GlobalVars.DataBase.ExecuteNonQueryAsync(GlobalVars.SQLCommand.SetSaleOnTable(ID_Table, ID_Contact, saleids), DataBase.DatabaseType.LocaleDatabase);
            }
            catch (Exception x)
            {
                Log.LogError(x, "UtilSaleCalculation.SetSaleOnTable");
            }
        }

        /// <summary>
        /// Removes the whole entries, not just their schedules, so their products, customers and
        /// rules go with them.
        /// </summary>
        public void RemoveScheduleWithCode()
        {
            // assigned only for one Bill 
            m_saleList.RemoveAll(q => q.HasCode == true);
        }





        /// <summary>
        /// SaleId 0 clears and reloads products for all sales; any other ID clears only that sale
        /// and returns early when it is not in the list. Rows whose ID_Sale has no entry are
        /// dropped.
        /// </summary>
        public async Task LoadSaleProducts(int SaleId)
        {
            await Task.Run(() =>
            {
                try
                {
                    if (SaleId == 0)
                    {
                        //delete all old items items
                        foreach (entity.Sale s in m_saleList)
                        {
                            s.ItemList.Clear();
                        }
                    }
                    else
                    {
                        entity.Sale v = m_saleList.FirstOrDefault(q => q.Id == SaleId);
                        if (v != null)
                        {
                            v.ItemList.Clear();
                        }
                        else
                        {
                            return;
                        }
                    }
                    if (m_saleexists == true)
                    {
                        // Stored for LoadSaleCustomer, which uses it when loading all sales.
                        m_currentsaleids = string.Join(",", m_saleList.Select(q => q.Id));
                        DataTable dt;
                        if (SaleId == 0)
                        {
                            dt = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.SaleProducts(m_currentsaleids), DataBase.DatabaseType.LocaleDatabase);
                        }
                        else
                        {
                            dt = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.SaleProducts(SaleId.ToString()), DataBase.DatabaseType.LocaleDatabase);
                        }
                        foreach (DataRow dr in dt.Rows)
                        {
                            // A direct cast, so the column must hold an int, unlike the
                            // Convert.ToInt32 used for schedule rows.
                            int sale = (int)dr["ID_Sale"];
                            entity.Sale v = m_saleList.FirstOrDefault(q => q.Id == sale);
                            if (v != null)
                            {
                                v.ItemList.Add(new entity.SaleItem(dr));
                            }
                        }
                    }
                } // try
                catch (Exception x)
                {
                    Log.LogError(x, "Sale.LoadSaleProducts");
                }
            });
        }

        /// <summary>
        /// Same pattern as LoadSaleProducts, filling RuleList; CalculateSaleOnCart needs every rule
        /// of a sale to match.
        /// </summary>
        public async Task LoadSaleRules(int SaleId)
        {
            await Task.Run(() =>
            {
                try
                {
                    if (SaleId == 0)
                    {
                        //delete all old items items
                        foreach (entity.Sale s in m_saleList)
                        {
                            s.RuleList.Clear();
                        }
                    }
                    else
                    {
                        entity.Sale v = m_saleList.FirstOrDefault(q => q.Id == SaleId);
                        if (v != null)
                        {
                            v.RuleList.Clear();
                        }
                        else
                        {
                            return;
                        }
                    }
                    if (m_saleexists == true)
                    {
                        m_currentsaleids = string.Join(",", m_saleList.Select(q => q.Id));
                        DataTable dt;
                        if (SaleId == 0)
                        {
                            dt = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.SaleRules(m_currentsaleids), DataBase.DatabaseType.LocaleDatabase);
                        }
                        else
                        {
                            dt = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.SaleRules(SaleId.ToString()), DataBase.DatabaseType.LocaleDatabase);
                        }
                        foreach (DataRow dr in dt.Rows)
                        {
                            int sale = (int)dr["ID_Sale"];
                            entity.Sale v = m_saleList.FirstOrDefault(q => q.Id == sale);
                            if (v != null)
                            {
                                v.RuleList.Add(new entity.SaleRule(dr));
                            }
                        }
                    }
                } // try
                catch (Exception x)
                {
                    Log.LogError(x, "Sale.LoadSaleRules");
                }
            });
        }

        /// <summary>
        /// Same pattern as LoadSaleProducts, but it does not rebuild m_currentsaleids, so when
        /// loading all sales it relies on the list that an earlier products or rules load stored.
        /// </summary>
        public async Task LoadSaleCustomer(int SaleId)
        {
            await Task.Run(() =>
            {
                try
                {

                    if (SaleId == 0)
                    {
                        //delete all old items items
                        foreach (entity.Sale s in m_saleList)
                        {
                            s.CustomerList.Clear();
                        }
                    }
                    else
                    {
                        entity.Sale v = m_saleList.FirstOrDefault(q => q.Id == SaleId);
                        if (v != null)
                        {
                            v.CustomerList.Clear();
                        }
                        else
                        {
                            return;
                        }
                    }
                    if (m_saleexists == true)
                    {
                        DataTable dt;
                        if (SaleId == 0)
                        {
                            dt = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.SaleContacts(m_currentsaleids), DataBase.DatabaseType.LocaleDatabase);
                        }
                        else
                        {
                            dt = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.SaleContacts(SaleId.ToString()), DataBase.DatabaseType.LocaleDatabase);
                        }
                        // v caches the last sale found, so consecutive rows with the same ID_Sale
                        // skip the list search; rows grouped by sale need one lookup per group.
                        entity.Sale v = null;
                        foreach (DataRow dr in dt.Rows)
                        {
                            int sale = (int)dr["ID_Sale"];
                            if (v == null || v.Id != sale)
                            {
                                v = null;
                                v = m_saleList.FirstOrDefault(q => q.Id == sale);
                            }
                            if (v != null)
                            {
                                v.CustomerList.Add(new entity.SaleCustomer(dr));
                            }
                        }
                    }
                } // try
                catch (Exception x)
                {
                    Log.LogError(x, "Sale.LoadSaleCustomer");
                }
            });
        }

        /// <summary>
        /// Each read queries the database, takes the first row of the NextSaleCheck query and
        /// stores the result in m_nextsalecheck.
        /// </summary>
        public DateTime NextSaleCheck
        {
            get
            {
                DataTable data = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.NextSaleCheck, DataBase.DatabaseType.LocaleDatabase);
                if (data.Rows.Count > 0)
                {
                    // The threshold is today's midnight plus RefreshSaleMinutes, not the current
                    // time. With 30 minutes, StartTime 00:20 is used as is, and a time already
                    // past makes the next calculation reload; StartTime 14:00 or null gives now
                    // plus 30 minutes.
                    if (Convert.IsDBNull(data.Rows[0]["StartTime"]) || Convert.ToDateTime(data.Rows[0]["StartTime"]) > DateTime.Today.AddMinutes(GlobalVars.Setting.RefreshSaleMinutes))
                    {
                        m_nextsalecheck = DateTime.Now.AddMinutes(GlobalVars.Setting.RefreshSaleMinutes);
                    }
                    else
                    {
                        m_nextsalecheck = Convert.ToDateTime(data.Rows[0]["StartTime"]);
                    }
                }
                else
                {
                    // noch keine Angebote vorhanden, erste Prüfung nach RefreshSaleMinutes
                    m_nextsalecheck = DateTime.Now.AddMinutes(GlobalVars.Setting.RefreshSaleMinutes);
                }
                return m_nextsalecheck;
            }
            set { m_nextsalecheck = value; }
        }

        /// <summary>
        /// Returns the lowest price any valid sale gives for one item, rounded to the configured
        /// decimal places, and records the winning sale in m_currentSaleId; on error it returns
        /// Price unchanged. When the refresh time has passed it first reloads, blocking the caller.
        /// </summary>
        [Obsolete]
        public decimal GetSalePrice(int ItemId, int? CustomerId, decimal Price)
        {
            try
            {
                decimal LowestPrice = Price;


                if (m_nextsalecheck <= DateTime.Now)
                {
                    Task.Run(() => LoadDataAsync()).Wait();
                }
                if (m_saleexists == true)
                {
                    foreach (entity.Sale s in m_saleList)
                    {
                        decimal SalePrice = Price;
                        if (s.ScheduleList.Where(q => q.IsValid == true).Count() > 0)
                        {
                            // A sale with customers applies only to those customers; an empty
                            // customer list means any customer, and also no customer.
                            if (s.CustomerList.Count() > 0)
                            {
                                if (!CustomerId.HasValue)
                                {
                                    continue;
                                }
                                if (s.CustomerList.Where(q => q.CustomerId == CustomerId.Value).Count() == 0)
                                {
                                    continue;
                                }
                            }
                            // Here an empty item list means every item, while CalculateSaleOnCart
                            // needs the item to be listed.
                            if (s.ItemList.Count() > 0)
                            {
                                if (s.ItemList.Where(q => q.ItemId == ItemId).Count() == 0)
                                {
                                    continue;
                                }
                            }

                            //price allready defined
                            if (s.FixPrice == null)
                            {
                                // The percentage is a fraction: Price 10, RebatePercentage 0.2 and
                                // RebateAbsoluteAmount 1 give 10 - (2 + 1) = 7, while a FixPrice
                                // replaces the price instead.
                                SalePrice = SalePrice - ((SalePrice * s.RebatePercentage) + s.RebateAbsoluteAmount);
                            }
                            else
                            {
                                SalePrice = s.FixPrice.Value;
                            }
                            // Strict less-than keeps the first sale on a tie, and m_currentSaleId
                            // changes only when a sale beats the price so far, so with no cheaper
                            // sale it keeps its previous value.
                            if (SalePrice < LowestPrice)
                            {
                                LowestPrice = SalePrice;
                                m_currentSaleId = s.Id;
                            }
                        }
                    }
                }
                // return the lowest price
                return Math.Round(LowestPrice, GlobalVars.Setting.DecimalPlaces);
            }
            catch (Exception x)
            {
                Log.LogError(x, "Sale.GetSalePrice");
                return Price;
            }
        }

        /// <summary>
        /// Applies matching sales to cart items in the background and raises CartChanged. In item
        /// mode different items may get different sales; any other category applies at most one
        /// sale.
        /// </summary>
        public async Task CalculateSaleOnCart(entity.Cart cart, int? CustomerId, entity.Sale.SaleCategory calcSaleBy = entity.Sale.SaleCategory.Item)
        {

            // The reload happens before the running-flag handshake, so the wait below does not
            // cover it.
            if (m_nextsalecheck <= DateTime.Now)
            {
                await LoadDataAsync();
            }

            // A new calculation replaces an older one: it asks the older one to stop, then waits.
            if (m_calculationTaskRunning)
            {
                // Cancel old Taskt
                m_cancelCalculationTask = true;
            }

            // Waits at most MAX_CALCULATION_RUNTIME from the older run's start: if that run
            // started at time T and this call arrives at T + 1 s, this call waits until the flag
            // clears or until T + 3 s, whichever comes first.
            while (m_calculationTaskRunning && m_calculationTaskStartTime.AddMilliseconds(MAX_CALCULATION_RUNTIME) > DateTime.Now)
            {
                Thread.Sleep(10); // Wait until allready running calculation is finished
            }

            // Resets the cancel flag so this run is not stopped by its own request, then claims
            // the running flag.
            m_cancelCalculationTask = false;
            m_calculationTaskRunning = true;
            m_calculationTaskStartTime = DateTime.Now;

        
            // Loads the loyalty card once per customer before the background loop, so the check
            // inside the loop can use the cached card.
            if (CustomerId != null && LoyaltySaleId > 0 && CurrentLoyaltyCard == null)
            {
                await CheckLoyalty(CustomerId.Value, LoyaltySaleId);
            }

            await Task.Run(() =>
            {
                try
                {
                    if (calcSaleBy == entity.Sale.SaleCategory.Item)
                    {
                        // Items that carry a sale from a previous run but are not marked
                        // SaleCalculated lose it, so each run decides them anew; SaleCalculated
                        // items keep theirs.
                        cart.Items.Where(q => q.SaleId != null && !q.SaleCalculated && q.SoldCategory == Billing.SoldCategory.Verkauf).ToList().ForEach(v => v.SaleId = null);
                    }

                    m_saleIdsWithChilds.Clear();
                    DateTime start = DateTime.Now;

                    // Highest Priority first (by -Priority), then lower RebatePercentage, then
                    // lower RebateAbsoluteAmount: priorities 5 and 2 put 5 first, and two
                    // priority-5 sales with 0.1 and 0.2 try 0.1 first. In item mode an item given
                    // to an earlier sale is excluded from later ones, so this order decides which
                    // sale wins.
                    foreach (entity.Sale _sale in m_saleList.Where(q => q.CalcSaleBy == calcSaleBy).OrderBy(q => -q.Priority).ThenBy(q => q.RebatePercentage).ThenBy(q => q.RebateAbsoluteAmount).ToList())
                    {
                        // Cancellation is only checked between sales. The flag is reset here and when
                        // a calculation starts, so the call that set it does not cancel itself.
                        if (m_cancelCalculationTask)
                        {
                            m_cancelCalculationTask = false;
                            m_calculationTaskRunning = false;
                            break;
                        }
                        bool useSale = true;
                        // Sales without a currently valid schedule are skipped.
                        if (_sale.ScheduleList.Where(q => q.IsValid == true).Count() != 0)
                        {
                            // check if the role fits to the customer
                            if (_sale.CustomerList.Count() > 0)
                            {
                                if (!CustomerId.HasValue)
                                {
                                    continue;
                                }
                                if (_sale.CustomerList.Where(q => q.CustomerId == CustomerId.Value).Count() == 0)
                                {
                                    continue;
                                }
                            }

                            // Eligible items have no sale yet, no manual rebate, no SaleCalculated
                            // mark, sold category Verkauf, and appear in this sale's items, so a
                            // sale with an empty item list matches nothing.
                            var cartitems = cart.Items.Where(q => q.SaleId == null && q.GivenRebatePercentage == 0 && !q.SaleCalculated && q.SoldCategory == Billing.SoldCategory.Verkauf &&
                                _sale.ItemList.Any(i => q.Id == i.ItemId)).ToList();
                            if (cartitems.Count == 0)
                            {
                                continue;
                            }

                            // For the loyalty sale, a LoyaltyCard rule requires a customer whose
                            // card is redeemable; CheckLoyalty is waited on synchronously inside
                            // the background task.
                            if (LoyaltySaleId == _sale.Id)
                            {
                                var rule = _sale.RuleList.FirstOrDefault(q => q.TotalBy == entity.SaleRule.TotalCategory.LoyaltyCard);
                                if (rule != null)
                                {
                                    if (CustomerId == null)
                                    {
                                        useSale = false;
                                        continue;
                                    }
                                    if (CheckLoyalty(CustomerId.Value, _sale.Id).Result == false)
                                    {
                                        useSale = false;
                                        continue;
                                    }
                                }
                            }

                            // Every rule must match; the loop still runs the remaining rules after
                            // one fails.
                            foreach (entity.SaleRule rule in _sale.RuleList)
                            {
                                if (rule.MatchByItems(_sale.CalcSaleBy, cartitems) == false)
                                {
                                    useSale = false;
                                }
                            }

                            // RedeemsOpen null means unlimited; zero or less skips the sale.
                            if (_sale.RedeemsOpen != null && _sale.RedeemsOpen <= 0)
                            {
                                // no Rebates left
                                useSale = false;
                                continue;
                            }

                            // Item mode spends the open redemptions piece by piece across the
                            // eligible items. With 3 open and two items of 2 pieces, the first
                            // uses 2 (1 left) and the second, since 2 > 1, is marked with
                            // int.MinValue and left out below; an item is covered only whole,
                            // never in part.
                            if (_sale.RedeemsOpen != null && _sale.CalcSaleBy == entity.Sale.SaleCategory.Item)
                            {
                                int cc = _sale.RedeemsOpen.Value;
                                foreach (entity.CartItem ci in cartitems)
                                {
                                    if (ci.SaleId != int.MinValue)
                                    {
                                        if (ci.Pieces <= cc)
                                        {
                                            // The cast drops any fractional part of Pieces.
                                            cc -= (int)ci.Pieces;
                                        }
                                        else
                                        {
                                            ci.SaleId = int.MinValue;
                                        }
                                    }
                                }
                            }

                            // Wenn alle Regeln greifen
                            if (useSale)
                            {
                                // Marked items are reset to null and skipped; the rest get this
                                // sale's ID and price. ListPrice 20, RebatePercentage 0.25 and
                                // RebateAbsoluteAmount 2 give 20 * 0.75 - 2 = 13, while a FixPrice
                                // replaces the price.
                                foreach (entity.CartItem it in cartitems)
                                {
                                    if (it.SaleId == int.MinValue)
                                    {
                                        it.SaleId = null;
                                        continue;
                                    }
                                    it.SaleId = _sale.Id;
                                    if (_sale.FixPrice != null)
                                    {
                                        it.GrossPrice = _sale.FixPrice.Value;
                                    }
                                    else
                                    {
                                        it.GrossPrice = it.ListPrice * (1 - _sale.RebatePercentage) - _sale.RebateAbsoluteAmount;
                                    }
                                }

                                // Recorded so GetSaleChildCode can print a code for the child
                                // sale.
                                if (_sale.ChildId != null)
                                {
                                    m_saleIdsWithChilds.Add(_sale.Id);
                                }
                                // Outside item mode, the first sale applied ends the loop.
                                if (calcSaleBy != entity.Sale.SaleCategory.Item)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                // A rejected sale releases the items it marked, since later sales
                                // only take items whose SaleId is null.
                                cartitems.Where(q => q.SaleId == int.MinValue).ToList().ForEach(v => v.SaleId = null);
                            }
                        }
                    }
                    double d = (DateTime.Now - start).TotalMilliseconds;
                    // Cleared before raising CartChanged, so handlers see the run as finished. A
                    // cancelled run also reaches here after its break and raises the event with
                    // the items changed so far. The event fires on the thread-pool thread, so
                    // handlers that update controls must marshal to the UI thread.
                    m_calculationTaskRunning = false;
                    OnCartChanged(this, new EventArgs());
                } // try
                catch (Exception x)
                {
                    Log.LogError(x, "Sale.CalculateSaleOnCart");
                }
                finally
                {
                    // Also clears the flag when the loop throws, so a failure does not make later
                    // calls wait out the full limit.
                    m_calculationTaskRunning = false;
                }
            });
        }

        /// <summary>
        /// For each sale with a child that the last calculation applied, requests a new code for
        /// the child sale from the web service and prints it between the parent's and the child's
        /// CustomerDesc. Afterwards Clear removes code sales and drops the loyalty card.
        /// </summary>
        public void GetSaleChildCode()
        {
            try
            {
                foreach (entity.Sale _sale in SaleList.Where(q => q.ChildId != null && m_saleIdsWithChilds.Contains(q.Id)).Distinct().ToList())
                {
                    entity.Sale _childsale = m_childSaleList.FirstOrDefault(q => q.Id == _sale.ChildId);
                    if (_childsale == null)
                    {
                        // A missing child ends the whole loop, not just this sale, and Clear still
                        // runs.
                        break;
                    }

                    string code = GlobalVars.WebTransfer.CreateSaleCode(_sale.ChildId.Value);

                    string payload = _sale.CustomerDesc+ "\r\n";
                    _childCodePrint.AddStringToKnow("Header", payload);
                    _childCodePrint.AddStringToKnow("SaleCode", code);
                    payload = _childsale.CustomerDesc;
                    _childCodePrint.AddStringToKnow("Footer", payload);      
                    _childCodePrint.PrintChildSale();
                }
                Clear();
            }
            catch (Exception x)
            {
                Log.LogError(x, "UtilSaleClaculation.GetSaleChildCode");
            }
        }

        public delegate void CartChangedEventHandler(object sender, EventArgs e);
        public event CartChangedEventHandler CartChanged;
        /// <summary>
        /// Copies the delegate before the null check so an unsubscribe between check and call
        /// cannot lead to a null call; the sender passed on is always this, whatever is given.
        /// </summary>
        protected virtual void OnCartChanged(object sender, EventArgs e)
        {
            CartChangedEventHandler handler = CartChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Fetches a card only when none is cached or the cached one belongs to another customer;
        /// saleId is used only for that fetch. Any error is logged and counts as not redeemable.
        /// </summary>
        private async Task<bool> CheckLoyalty(int CustomerId, int saleId)
        {
            try
            {
                if (CurrentLoyaltyCard == null || CurrentLoyaltyCard.CustomerId != CustomerId)
                {
                    CurrentLoyaltyCard = new LoyaltyCard();
                    await CurrentLoyaltyCard.GetLoyaltyCard(GlobalVars.Setting.RestaurantId, CustomerId, saleId);
                }
                return CurrentLoyaltyCard.IsRedeemable;
            }
            catch (Exception x) { Log.LogError(x, "UtilSaleCalculation.CheckLoyalty"); return false; }
        }
        #endregion
    }
}
