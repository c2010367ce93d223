/*
 * Builds T-SQL batches as strings for sale (promotion) scheduling and matching, sales statistics
 * and the cleanup of closed data; nothing here runs a query, the caller executes the returned
 * text. Values are spliced straight into the SQL: dates go through Utils.SQLDate, filter text
 * through Utils.SQLText, and terminal settings are read from GlobalVars.Setting at the moment each
 * string is built. The sale methods take a comma-separated ID list that becomes the body of an IN
 * (...) clause. Some batches declare variables first or return more than one result set, so they
 * must be sent as one batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using touchme;
using privitix.classes;

namespace privitix
{
    public partial class SQLCommands
    {

        private String SaleScheduleTodaySub
        {
            get
            {
                return @"SELECT ID_SaleSchedule, ID_Sale, ID_Schedule, enabled, ID_FrequencyType, FrequencyInterval, FrequencyRelativeInterval, StartDate, EndDate,
CASE WHEN StartTime<EndTime THEN  StartTime ELSE
CASE WHEN EndTime>GETDATE() THEN DATEADD(day,-1,StartTime)  
ELSE StartTime END
END AS StartTime,
CASE WHEN StartTime<EndTime THEN  EndTime ELSE
 CASE WHEN StartTime<=GETDATE() THEN DATEADD(day,1,EndTime)  
ELSE EndTime END
END 	 AS EndTime
FROM  (
SELECT ID_SaleSchedule, ID_Sale, ID_Schedule, enabled, ID_FrequencyType, FrequencyInterval, FrequencyRelativeInterval, StartDate,  EndDate,
DATEADD(Minute,DATEPART(Minute,tSaleSchedule.StartDate),DATEADD(HOUR,DATEPART(HOUR,tSaleSchedule.StartDate),@TODAY)) AS StartTime,
DATEADD(Minute,DATEPART(Minute,tSaleSchedule.EndDate),DATEADD(HOUR,DATEPART(HOUR,tSaleSchedule.EndDate),@TODAY)) AS EndTime
FROM dbo.tSaleSchedule
WHERE enabled=1 ) AS SUB
WHERE StartDate<=GETDATE()
AND (EndDate<Startdate OR EndDate>=GETDATE())";
            }
        }

        /// <summary>
        /// Returns one row holding the earliest time later today at which an enabled sale with an
        /// enabled schedule starts. MIN yields NULL when no schedule qualifies. SET DATEFIRST 1
        /// makes Monday weekday 1, so in the weekly branch Wednesday gives POWER(2,2)=4, and the
        /// schedule fires only if bit 4 is set in FrequencyRelativeInterval. Each branch also
        /// requires the day, week or month distance from StartDate to be a whole multiple of
        /// FrequencyInterval; an interval of 0 would make the modulo fail.
        /// </summary>
        public String NextSaleCheck
        {
            get
            {
                return @"SET DATEFIRST 1

DECLARE @TODAY AS DATETIME=CONVERT(DATETIME,CONVERT(DATE,GETDATE())) SELECT MIN(DATEADD(Minute,DATEPART(Minute,tSaleSchedule.StartDate),DATEADD(HOUR,DATEPART(HOUR,tSaleSchedule.StartDate),@TODAY))) AS StartTime
FROM dbo.tSales INNER JOIN dbo.tSaleSchedule ON dbo.tSales.ID_Sale = dbo.tSaleSchedule.ID_Sale
WHERE (dbo.tSales.enabled = 1) AND (dbo.tSaleSchedule.enabled = 1) AND (dbo.tSaleSchedule.EndDate < dbo.tSaleSchedule.StartDate OR
dbo.tSaleSchedule.EndDate > GETDATE()) AND (dbo.tSaleSchedule.StartDate <= GETDATE()) 
AND DATEADD(Minute,DATEPART(Minute,tSaleSchedule.StartDate),DATEADD(HOUR,DATEPART(HOUR,tSaleSchedule.StartDate),@TODAY))>=GETDATE()
AND ( 
--täglich überprüfen 
(dbo.tSaleSchedule.ID_FrequencyType = 4 AND DATEDIFF(day,tSaleSchedule.StartDate,GETDATE()) % tSaleSchedule.FrequencyInterval=0) 
--wöchentlich 
OR (dbo.tSaleSchedule.ID_FrequencyType = 8 AND ABS(DATEDIFF(week,tSaleSchedule.StartDate,GETDATE())) % tSaleSchedule.FrequencyInterval=0 AND tSaleSchedule.FrequencyRelativeInterval & POWER(2,DATEPART(w,GETDATE())-1)<>0) 
--monatlich 
OR (dbo.tSaleSchedule.ID_FrequencyType = 16 AND ABS(DATEDIFF(month,tSaleSchedule.StartDate,GETDATE())) % tSaleSchedule.FrequencyInterval=0 AND DAY(tSaleSchedule.FrequencyRelativeInterval)=DAY(GETDATE())));";
            }
        }
        /// <summary>
        /// Lists the (sale, menu item) pairs the given sales apply to. Each current menu item
        /// (StartDate passed, EndDate NULL or still ahead) is paired with every criterion row. A
        /// NULL in a criterion's category, ContactPos or Menue column matches anything. Categories
        /// also match their descendants via BuffetHierarchy.IsDescendantOf. Permit rows
        /// (DenyOrPermit=1) select items. The DenyBM left join then drops any item that a deny row
        /// (DenyOrPermit=0) of the same sale also matches, so a deny beats a permit. Criteria
        /// limited to another terminal's PosNr are ignored. SaleIDs must hold at least one ID, or
        /// the IN clause is empty.
        /// </summary>
        public String SaleProducts(String SaleIDs)
        {
            return @"SELECT DISTINCT tSaleCriteria.ID_Sale,tBUffetMenue.ID_BuffetMenue FROM dbo.tBUffetMenue INNER JOIN dbo.tBuffetCategory ON tBuffetCategory.ID_BuffetCategory=tBuffetMenue.ID_BuffetCategory CROSS JOIN dbo.tSaleCriteria  LEFT JOIN dbo.tBuffetCategory AS CBC ON CBC.ID_BuffetCategory=tSaleCriteria.ID_BuffetCategory LEFT JOIN (SELECT tSaleCriteria.ID_Sale, tBuffetMenue.ID_BuffetMenue FROM dbo.tBuffetMenue INNER JOIN dbo.tBuffetCategory ON tBuffetCategory.ID_BuffetCategory=tBuffetMenue.ID_BuffetCategory CROSS JOIN dbo.tSaleCriteria  LEFT JOIN dbo.tBuffetCategory AS CBC ON CBC.ID_BuffetCategory=tSaleCriteria.ID_BuffetCategory WHERE tSaleCriteria.ID_Sale IN (" + SaleIDs + ") AND (PosNr IS NULL OR PosNr=" + GlobalVars.Setting.POSNR.ToString() + @") AND tBuffetMenue.StartDate<=GETDATE() AND ISNULL(tBuffetMenue.EndDate,GETDATE()+1)>GETDATE() AND (tSaleCriteria.ID_BuffetCategory IS NULL OR tBuffetCategory.BuffetHierarchy.IsDescendantOf(CBC.BuffetHierarchy)=1) AND (tSaleCriteria.ID_ContactPos IS NULL OR tBUffetMenue.ID_ContactPOS=tSaleCriteria.ID_ContactPos) AND (tSaleCriteria.ID_Menue IS NULL OR tBUffetMenue.ID_Menue=tSaleCriteria.ID_Menue) AND tSaleCriteria.DenyOrPermit=0) AS DenyBM ON tBuffetMenue.ID_BuffetMenue=DenyBM.ID_BuffetMenue AND tSaleCriteria.ID_Sale=DenyBM.ID_Sale 
WHERE tSaleCriteria.ID_Sale IN (" + SaleIDs + ") AND (PosNr IS NULL OR PosNr=" + GlobalVars.Setting.POSNR.ToString() + ") AND tBuffetMenue.StartDate<=GETDATE() AND ISNULL(tBuffetMenue.EndDate,GETDATE()+1)>GETDATE() AND (tSaleCriteria.ID_BuffetCategory IS NULL OR tBuffetCategory.BuffetHierarchy.IsDescendantOf(CBC.BuffetHierarchy)=1) AND (tSaleCriteria.ID_ContactPos IS NULL OR tBUffetMenue.ID_ContactPOS=tSaleCriteria.ID_ContactPos) AND (tSaleCriteria.ID_Menue IS NULL OR tBUffetMenue.ID_Menue=tSaleCriteria.ID_Menue) AND tSaleCriteria.DenyOrPermit=1 AND DenyBM.ID_BuffetMenue IS NULL; ";
        }
       

        /// <summary>
        /// Returns every rule row of the listed sales; an empty SaleIDs leaves an empty IN clause.
        /// </summary>
        public String SaleRules(String SaleIDs)
        {
            return @"SELECT DISTINCT tSaleRules.ID_SaleRule, tSaleRules.ID_Sale,tSaleRules.MinAmount,tSaleRules.MaxAmount,tSaleRules.MaxOccurrence,tSaleRules.ID_SaleRuleCategory 
FROM dbo.tSaleRules
WHERE ID_Sale In (" + SaleIDs + ");";
        }

        /// <summary>
        /// Applies the same permit/deny matching as SaleProducts to one sale, limited to open-table
        /// rows that carry no sale yet and no percentage rebate. Returns two result sets: the
        /// matching open-table rows with their Pieces, then the sale's own header row, which is
        /// empty when the sale is disabled.
        /// </summary>
        public String SaleProductOnTable(Int32 SaleID,Int32? TableId,Int32? ChairNr,Int32? CustomerId)
        {
            String retval = @"SELECT DISTINCT tSaleCriteria.ID_Sale,tBUffetMenue.ID_BuffetMenue,tOpenTables.ID_OpenTable,tOpenTables.Pieces FROM dbo.tBuffetMenue INNER JOIN dbo.tBuffetCategory ON tBuffetCategory.ID_BuffetCategory=tBuffetMenue.ID_BuffetCategory 
INNER JOIN dbo.tOpenTables 
ON tOpenTables.ID_BuffetMenue=tBuffetMenue.ID_BuffetMenue 
CROSS JOIN dbo.tSaleCriteria  LEFT JOIN dbo.tBuffetCategory AS CBC ON CBC.ID_BuffetCategory=tSaleCriteria.ID_BuffetCategory LEFT JOIN (SELECT tSaleCriteria.ID_Sale, tBuffetMenue.ID_BuffetMenue FROM dbo.tBuffetMenue INNER JOIN dbo.tBuffetCategory ON tBuffetCategory.ID_BuffetCategory=tBuffetMenue.ID_BuffetCategory CROSS JOIN dbo.tSaleCriteria  LEFT JOIN dbo.tBuffetCategory AS CBC ON CBC.ID_BuffetCategory=tSaleCriteria.ID_BuffetCategory WHERE tSaleCriteria.ID_Sale =" + SaleID.ToString() + " AND (PosNr IS NULL OR PosNr=" + GlobalVars.Setting.POSNR.ToString() + @") AND tBuffetMenue.StartDate<=GETDATE() AND ISNULL(tBuffetMenue.EndDate,GETDATE()+1)>GETDATE() AND (tSaleCriteria.ID_BuffetCategory IS NULL OR tBuffetCategory.BuffetHierarchy.IsDescendantOf(CBC.BuffetHierarchy)=1) AND (tSaleCriteria.ID_ContactPos IS NULL OR tBUffetMenue.ID_ContactPOS=tSaleCriteria.ID_ContactPos) AND (tSaleCriteria.ID_Menue IS NULL OR tBUffetMenue.ID_Menue=tSaleCriteria.ID_Menue) AND tSaleCriteria.DenyOrPermit=0) AS DenyBM ON tBuffetMenue.ID_BuffetMenue=DenyBM.ID_BuffetMenue AND tSaleCriteria.ID_Sale=DenyBM.ID_Sale 
WHERE tSaleCriteria.ID_Sale = " + SaleID.ToString() + " AND (PosNr IS NULL OR PosNr=" + GlobalVars.Setting.POSNR.ToString() + ") AND tBuffetMenue.StartDate<=GETDATE() AND ISNULL(tBuffetMenue.EndDate,GETDATE()+1)>GETDATE() AND (tSaleCriteria.ID_BuffetCategory IS NULL OR tBuffetCategory.BuffetHierarchy.IsDescendantOf(CBC.BuffetHierarchy)=1) AND (tSaleCriteria.ID_ContactPos IS NULL OR tBUffetMenue.ID_ContactPOS=tSaleCriteria.ID_ContactPos) AND (tSaleCriteria.ID_Menue IS NULL OR tBUffetMenue.ID_Menue=tSaleCriteria.ID_Menue) AND tSaleCriteria.DenyOrPermit=1 AND DenyBM.ID_BuffetMenue IS NULL AND tOpenTables.ID_Sale IS NULL AND ISNULL(tOpenTables.GivenRebatePercentage,0)=0 ";
            // A null or 0 for TableId, ChairNr or CustomerId adds no condition, so 0 cannot be
            // used to select ID 0.
            if (TableId != null && TableId != 0)
            {
                retval += "\nAND tOpenTables.ID_Table=" + TableId.ToString();
            }
            if (ChairNr != null && ChairNr != 0)
            {
                retval += "\nAND tOpenTables.ChairNr=" + ChairNr.ToString();
            }
            if (CustomerId != null && CustomerId != 0)
            {
                retval += "\nAND tOpenTables.ID_Contact=" + CustomerId.ToString();
            }
            // The semicolon closes the first SELECT, so the sale header below arrives as a
            // separate result set.
            retval += ";\n";
            retval += "SELECT ID_Sale,SaleDesc,RebatePercentage, RebateAbsoluteAmount,FixPrice,KeepUntilCleared,Priority,ID_ChildSale,CustomerDesc,ID_SaleTotalCategory FROM dbo.tSales WHERE enabled=1 AND ID_Sale=" + SaleID.ToString();
            retval += ";\n";
            return retval;
        }

        /// <summary>
        /// For each listed sale that has contact criteria, first emits a row with ID_Contact -1. It
        /// is followed by the contacts that a permit criterion covers and no deny criterion covers.
        /// An employee group of NULL matches every group. Only memberships with no exitdate, or an
        /// exitdate still ahead, count. Sorting by ID_Sale then ID_Contact places the -1 row first
        /// within each sale.
        /// </summary>
        public String SaleContacts(String SaleIDs)
        {
            String retVal = @"SELECT DISTINCT tSaleContactCriteria.ID_Sale,-1 AS ID_Contact
FROM dbo.tSaleContactCriteria
WHERE tSaleContactCriteria.ID_Sale IN (" + SaleIDs + ") ";
            // DenyE is joined on ID_Contact alone. A contact denied by any sale in SaleIDs is
            // therefore dropped from the permitted rows of every listed sale.
            retVal += @"
UNION
SELECT DISTINCT tSaleContactCriteria.ID_Sale,tContactEmployeeGroup.ID_Contact 
FROM dbo.tContactEmployeeGroup 
CROSS JOIN dbo.tSaleContactCriteria  
LEFT JOIN (SELECT DISTINCT tSaleContactCriteria.ID_Sale,tContactEmployeeGroup.ID_Contact 
FROM dbo.tContactEmployeeGroup 
CROSS JOIN dbo.tSaleContactCriteria  
WHERE tSaleContactCriteria.ID_Sale IN (" + SaleIDs + @") 
AND ISNULL(tContactEmployeeGroup.exitdate,GETDATE()+1)>GETDATE() 
AND (tSaleContactCriteria.ID_EmployeeGroup IS NULL OR tContactEmployeeGroup.ID_EmployeeGroup=tSaleContactCriteria.ID_EmployeeGroup) 
AND tSaleContactCriteria.DenyOrPermit=0 ) AS DenyE 
ON tContactEmployeeGroup.ID_Contact=DenyE.ID_Contact 
WHERE tSaleContactCriteria.ID_Sale IN (" + SaleIDs + @") 
AND (tSaleContactCriteria.ID_EmployeeGroup IS NULL OR tContactEmployeeGroup.ID_EmployeeGroup=tSaleContactCriteria.ID_EmployeeGroup) 
AND tSaleContactCriteria.DenyOrPermit=1 
AND ISNULL(tContactEmployeeGroup.exitdate,GETDATE()+1)>GETDATE() 
AND DenyE.ID_Contact IS NULL
ORDER BY ID_Sale,ID_Contact; ";
            return retVal;
        }

        /// <summary>
        /// Tax rate and ftChargeItemCase for each country, unfiltered.
        /// </summary>
        public String CountryTaxList
        { 
            get {
                return "SELECT ID_Country,Tax,ftChargeItemCase FROM [dbo].[tCountryTaxes];";
            }
        }

        /// <summary>
        /// Picks a start date for statistics in three steps. It first takes the earliest invoice
        /// with a positive ID that no day close includes. If there is none, it takes the date of
        /// the latest day close. If that is NULL too, it takes 1 January of the previous year: year
        /// Y builds the text '1.1.(Y-1)', which style 104 reads as day.month.year.
        /// </summary>
        public String StatMinStartDate
        { get { return @"DECLARE @MinStartDate datetime;
SELECT @MinStartDate=Min(tInvoiceContact.InvoiceDate ) FROM dbo.tInvoiceContact LEFT JOIN dbo.tDayCloseInvoices
ON tDayCloseInvoices.ID_Invoice=tInvoiceContact.ID_Invoice

WHERE tDayCloseInvoices.ID_Invoice IS NULL
AND tInvoiceContact.ID_Invoice>0;
--last day  close if null
IF @MinStartDate IS NULL
	SELECT @MinStartDate=MAX(DayCloseDate) FROM tDayClose ;
--last year if null
SELECT ISNULL(@MinStartDate,CONVERT(DateTime,'1.1.' + CONVERT(VARCHAR(4),YEAR(GETDATE())-1) ,104));"; } }

        /// <summary>
        /// dtSelectedFields needs the columns Id, selected, DataBaseField and Description. Each row
        /// with selected=1 becomes a select column aliased by its Description and a GROUP BY/ORDER
        /// BY term, in table order. If the row with Id 101 is not selected, quantities and amounts
        /// are summed from sold menu items; otherwise payment rows are counted and their amounts
        /// summed. With nothing selected, the query returns one total row without grouping.
        /// </summary>
        public String ProductStatistic(DateTime StartDate,DateTime EndDate, Int32 PosNr, DataTable dtSelectedFields)
        {
            String SQL = @"DECLARE @MinStartDate datetime;";
            String groupby = "";
            Int32 selected=0;
            Boolean isSP = dtSelectedFields.Select("Id=101 AND selected=1").Length == 0;

            // DateTime.MinValue leaves @MinStartDate NULL, so the IF below falls back to the
            // earliest invoice not yet in a day close.
            if (StartDate > DateTime.MinValue)
            {
                SQL += "\nSET @MinStartDate=" + Utils.SQLDate(StartDate);
            }
            SQL += @"IF @MinStartDate IS NULL
	SELECT @MinStartDate=Min(tInvoiceContact.InvoiceDate ) FROM dbo.tInvoiceContact LEFT JOIN dbo.tDayCloseInvoices
	ON tDayCloseInvoices.ID_Invoice=tInvoiceContact.ID_Invoice
	WHERE tDayCloseInvoices.ID_Invoice IS NULL
	AND tInvoiceContact.ID_Invoice>0;";
            SQL += "SELECT ";
            foreach (DataRow Row in dtSelectedFields.Rows)
            {
                if (Convert.ToInt32(Row["selected"]) == 1)
                {
                    if (selected > 0)
                    {
                        SQL += ",";
                        groupby += ",";
                    }
                    // DataBaseField is inserted as a raw SQL expression, and it may use any table
                    // joined below, such as tTables, tAreas or tContactEmployeeGroup.
                    SQL += Row["DataBaseField"].ToString() + " AS [" + Row["Description"].ToString() + "]";
                    groupby += Row["DataBaseField"].ToString() ;
                    selected++;
                }
            }
            if (selected > 0)
            {
                // Separates the last selected field from the Pcs/spprice aggregates that always
                // follow.
                SQL+=",";
            }
            if (isSP)
            {
                SQL += "\nSUM(tBuffetMenueSold.pieces) AS Pcs,ROUND(SUM(tBuffetMenueSold.spprice),2) AS spprice ";
            }
            else
            {
                SQL += "\nCOUNT(*) AS Pcs,ROUND(SUM(tInvoiceContactPayments.amount),2) AS spprice ";
            }
            SQL += "\nFROM dbo.tInvoiceContact ";
            if (isSP)
            {
                SQL += @" 
INNER JOIN dbo.tBuffetMenueSold ON tBuffetMenueSold.ID_Invoice=tInvoiceContact.ID_Invoice 
INNER JOIN dbo.tBuffetMenue ON tBuffetMenueSold.ID_BuffetMenue=tBuffetMenue.ID_BuffetMenue
INNER JOIN dbo.tBuffetCategory
ON tBuffetMenue.ID_BuffetCategory=tBuffetCategory.ID_BuffetCategory";
            }
            else
            {
                SQL += @" 
INNER JOIN dbo.tInvoiceContactPayments ON tInvoiceContactPayments.ID_InvoiceContact=tInvoiceContact.ID_InvoiceContact 
INNER JOIN dbo.tContactPaymentCategory ON tInvoiceContactPayments.ID_ContactPaymentCategory=tContactPaymentCategory.ID_ContactPaymentCategory";
            }
            // The range includes StartDate but excludes EndDate. The left joins keep invoices that
            // have no table, area or employee group.
            SQL += @"
LEFT JOIN dbo.tTables
ON tInvoiceContact.ID_Table=tTables.ID_Table
LEFT JOIN dbo.tAreas
ON tTables.ID_Area=tAreas.ID_Area
LEFT JOIN dbo.tContactEmployeeGroup
ON tInvoiceContact.ID_Person=tContactEmployeeGroup.ID_Contact
WHERE tInvoiceContact.InvoiceDate>=@MinStartDate AND tInvoiceContact.InvoiceDate<" + Utils.SQLDate(EndDate);

            // With SplitDayClose on and POS holding a list other than "0", only invoices with at
            // least one sold item from the listed ContactPos IDs are counted. The whole invoice
            // then stays in, including its items from other POS.
            if (GlobalVars.Setting.SplitDayClose && GlobalVars.Setting.POS != "0" && GlobalVars.Setting.POS.Length > 0)
            {
                SQL += "\nAND EXISTS (SELECT * FROM tBuffetMenueSold AS BMS INNER JOIN tBuffetMenue AS BM ON BMS.ID_BuffetMenue=BM.ID_BuffetMenue WHERE BMS.ID_Invoice=tInvoiceContact.ID_Invoice AND BM.ID_ContactPos IN (" + GlobalVars.Setting.POS + "))";
            }
            if (selected > 0)
            {
                SQL += "\nGROUP BY " + groupby;
                SQL += "\nORDER BY " + groupby + ";";
            }
            return SQL;
        }

        /// <summary>
        /// Builds the same statistic as the DataTable overload, but from the active buttons: Key is
        /// the SQL expression and Description is the column alias. Id 101 selects between
        /// item-based and payment-based totals here as well.
        /// </summary>
        public String ProductStatistic(DateTime StartDate, DateTime EndDate, Int32 PosNr, List<TouchButton> SelectedButtons, Dictionary<String, String> Filters,String OrderBy)
        {
            String SQL = @"DECLARE @MinStartDate datetime;";
            String filterBy = "";
            String groupby = "";
            Int32 selected=0;
            Boolean isSP = SelectedButtons.Where((q) => q.ID == 101 && q.IsActive).Count()==0;

            if (StartDate > DateTime.MinValue)
            {
                SQL += "\nSET @MinStartDate=" + Utils.SQLDate(StartDate);
            }
            SQL += @"IF @MinStartDate IS NULL
	SELECT @MinStartDate=Min(tInvoiceContact.InvoiceDate ) FROM dbo.tInvoiceContact LEFT JOIN dbo.tDayCloseInvoices
	ON tDayCloseInvoices.ID_Invoice=tInvoiceContact.ID_Invoice
	WHERE tDayCloseInvoices.ID_Invoice IS NULL
	AND tInvoiceContact.ID_Invoice>0
";
            SQL += "SELECT ";
            // Inactive buttons are skipped, so only active ones shape the columns, filters and
            // grouping.
            foreach (TouchButton Btn in SelectedButtons.Where((q) => q.IsActive))
            {
                if (selected > 0)
                {
                    SQL += ",";
                    groupby += ",";
                }
                SQL+=Btn.Key+" AS [" + Btn.Description + "]";
                if (Filters != null)
                {
                    String Filter = null;
                    // Filters is keyed by the button's Description. A found value adds a substring
                    // LIKE on the button's expression converted to nvarchar; a filtered button
                    // that is not active has no effect.
                    Filters.TryGetValue(Btn.Description, out Filter);
                    if (Filter != null)
                    {
                        filterBy += "\n AND (CONVERT(nvarchar(MAX)," + Btn.Key + ") LIKE " + Utils.SQLText("%"+Filter+"%")+") ";
                    }
                }
                groupby += Btn.Key;
                selected++;
            }
            if (selected > 0)
            {
                SQL+=",";
            }
            if (isSP)
            {
                SQL += "\nSUM(tBuffetMenueSold.pieces) AS Pcs,ROUND(SUM(tBuffetMenueSold.spprice),2) AS spprice ";
            }
            else
            {
                SQL += "\nCOUNT(*) AS Pcs,ROUND(SUM(tInvoiceContactPayments.amount),2) AS spprice ";
            }
            SQL += "\nFROM dbo.tInvoiceContact ";
            if (isSP)
            {
                SQL += @" 
INNER JOIN dbo.tBuffetMenueSold ON tBuffetMenueSold.ID_Invoice=tInvoiceContact.ID_Invoice 
INNER JOIN dbo.tBuffetMenue ON tBuffetMenueSold.ID_BuffetMenue=tBuffetMenue.ID_BuffetMenue
INNER JOIN dbo.tBuffetCategory
ON tBuffetMenue.ID_BuffetCategory=tBuffetCategory.ID_BuffetCategory";
            }
            else
            {
                SQL += @" 
INNER JOIN dbo.tInvoiceContactPayments ON tInvoiceContactPayments.ID_InvoiceContact=tInvoiceContact.ID_InvoiceContact 
INNER JOIN dbo.tContactPaymentCategory ON tInvoiceContactPayments.ID_ContactPaymentCategory=tContactPaymentCategory.ID_ContactPaymentCategory";
            }
            SQL += @"
LEFT JOIN dbo.tTables
ON tInvoiceContact.ID_Table=tTables.ID_Table
LEFT JOIN dbo.tAreas
ON tTables.ID_Area=tAreas.ID_Area
LEFT JOIN dbo.tContactEmployeeGroup
ON tInvoiceContact.ID_Person=tContactEmployeeGroup.ID_Contact
WHERE tInvoiceContact.InvoiceDate>=@MinStartDate AND tInvoiceContact.InvoiceDate<" + Utils.SQLDate(EndDate)+filterBy;

            if (GlobalVars.Setting.SplitDayClose && GlobalVars.Setting.POS != "0" && GlobalVars.Setting.POS.Length > 0)
            {
                SQL += "\nAND EXISTS (SELECT * FROM tBuffetMenueSold AS BMS INNER JOIN tBuffetMenue AS BM ON BMS.ID_BuffetMenue=BM.ID_BuffetMenue WHERE BMS.ID_Invoice=tInvoiceContact.ID_Invoice AND BM.ID_ContactPos IN (" + GlobalVars.Setting.POS + "))";
            }
            if (selected > 0)
            {
                SQL += "\nGROUP BY " + groupby;
                // A supplied OrderBy replaces the default ordering by the grouped columns. It is
                // only used when at least one field is grouped.
                if (String.IsNullOrWhiteSpace(OrderBy))
                {
                    SQL += "\nORDER BY " + groupby + ";";
                }
                else
                {
                    SQL += "\nORDER BY " + OrderBy + ";";
                }
                     
            }
            return SQL;
        }

        /// <summary>
        /// Lists day closes that have an ID_Online and still have linked invoices with a positive
        /// ID in tInvoiceContact, meaning invoice data remains to be cleaned up.
        /// </summary>
        public String OpenDayClose
        {
            get {
                return @"SELECT DISTINCT dbo.tDayClose.ID_DayClose, dbo.tDayClose.ID_Online FROM dbo.tDayClose INNER JOIN dbo.tDayCloseInvoices ON dbo.tDayClose.ID_DayClose = dbo.tDayCloseInvoices.ID_DayClose INNER JOIN
dbo.tInvoiceContact ON dbo.tDayCloseInvoices.ID_Invoice = dbo.tInvoiceContact.ID_Invoice WHERE        (dbo.tDayCloseInvoices.ID_Invoice > 0) AND (NOT (dbo.tDayClose.ID_Online IS NULL));";
            }
        }

        public String InvoiceCleanUp(Int32 ID_DayClose,DateTime KeyDate)
        {
            String retVal = "DECLARE @MaxInvoice bigint,@ID_DayClose int";
            retVal += "\nSELECT @ID_DayClose=" + ID_DayClose.ToString();
            retVal += "\nSELECT @MaxInvoice=" + GlobalVars.Setting.MaxInvoiceNumber.ToString();
            retVal += @"
BEGIN TRY
BEGIN TRANSACTION
DELETE dbo.tBuffetMenueSold FROM dbo.tBuffetMenueSold INNER JOIN dbo.tDayCloseInvoices ON tBuffetMenueSold.ID_Invoice=tDayCloseInvoices.ID_Invoice WHERE tDayCloseInvoices.ID_DayClose=@ID_DayClose AND tBuffetMenueSold.solddate<=" + Utils.SQLDate(KeyDate) + @"
DELETE dbo.tInvoiceContactPayments FROM dbo.tInvoiceContact INNER JOIN dbo.tInvoiceContactPayments  ON tInvoiceContact.ID_InvoiceContact=tInvoiceContactPayments.ID_InvoiceContact 
    INNER JOIN dbo.tDayCloseInvoices ON tInvoiceContact.ID_Invoice=tDayCloseInvoices.ID_Invoice
WHERE tDayCloseInvoices.ID_DayClose=@ID_DayClose AND tInvoiceContact.InvoiceDate<=" + Utils.SQLDate(KeyDate) + @"
DELETE dbo.tContactSupport FROM dbo.tInvoiceContact INNER JOIN dbo.tContactSupport ON tInvoiceContact.ID_Invoice=tContactSupport.ID_Invoice INNER JOIN dbo.tDayCloseInvoices ON tInvoiceContact.ID_Invoice=tDayCloseInvoices.ID_Invoice
WHERE tDayCloseInvoices.ID_DayClose=@ID_DayClose  AND tInvoiceContact.InvoiceDate<=" + Utils.SQLDate(KeyDate) + @"
DELETE dbo.tInvoiceContact FROM dbo.tInvoiceContact INNER JOIN dbo.tDayCloseInvoices ON tInvoiceContact.ID_Invoice=tDayCloseInvoices.ID_Invoice LEFT JOIN (SELECT MAX(ID_Invoice) AS MAXINVOICE FROM dbo.tInvoiceContact GROUP BY ID_Invoice/@MaxInvoice) AS MAXID ON tInvoiceContact.ID_Invoice=MAXID.MAXINVOICE WHERE tDayCloseInvoices.ID_DayClose=@ID_DayClose AND MAXID.MAXINVOICE IS NULL  AND tInvoiceContact.InvoiceDate<=" + Utils.SQLDate(KeyDate) + @"
IF @@TRANCOUNT>0
		COMMIT TRANSACTION
END TRY
BEGIN CATCH
	IF @@TRANCOUNT>0
		ROLLBACK TRANSACTION
END CATCH";
            return retVal;
        }

        /// <summary>
        /// Removes orders, and their product lines first, whose dates fall strictly before KeyDate
        /// and which have an ID_Online; orders without one are kept. The lines must go first
        /// because their delete finds them by joining tOrder.
        /// </summary>
        public String OrderCleanUp(DateTime KeyDate)
        {
            return @"DECLARE @LastStockTakingDate datetime
SET  @LastStockTakingDate = " + Utils.SQLDate(KeyDate) + @"
BEGIN TRY
BEGIN TRANSACTION
DELETE dbo.tProductOrder FROM dbo.tProductOrder INNER JOIN dbo.tOrder ON tOrder.ID_Order=tProductOrder.ID_Order WHERE tProductOrder.deliverydate<@LastStockTakingDate AND tOrder.OrderDate<@LastStockTakingDate AND NOT tOrder.ID_Online IS NULL
DELETE dbo.tOrder WHERE OrderDate<@LastStockTakingDate AND NOT tOrder.ID_Online IS NULL
IF @@TRANCOUNT>0
	COMMIT TRANSACTION
END TRY
BEGIN CATCH
IF @@TRANCOUNT>0
	ROLLBACK TRANSACTION	
END CATCH";
        }


        /// <summary>
        /// Works the same way for stock takings: product rows first, then the stock-taking headers,
        /// strictly before KeyDate and only those with an ID_Online. Errors are rolled back
        /// silently.
        /// </summary>
        public String StockTakingCleanUp(DateTime KeyDate)
        {
            return @"DECLARE @LastStockTakingDate datetime
SET  @LastStockTakingDate = " + Utils.SQLDate(KeyDate) + @"
BEGIN TRY
BEGIN TRANSACTION
DELETE dbo.tProductStocktaking FROM dbo.tProductStocktaking INNER JOIN dbo.tStockTaking ON tStockTaking.ID_Stocktaking=tProductStocktaking.ID_Stocktaking WHERE  tStockTaking.StockTakingDate<@LastStockTakingDate AND NOT tStockTaking.ID_Online IS NULL
DELETE dbo.tStockTaking WHERE  tStockTaking.StockTakingDate<@LastStockTakingDate AND NOT tStockTaking.ID_Online IS NULL
IF @@TRANCOUNT>0
	COMMIT TRANSACTION
END TRY
BEGIN CATCH
IF @@TRANCOUNT>0
	ROLLBACK TRANSACTION	
END CATCH";
        }
        /// <summary>
        /// Earliest positive-ID invoice that is not yet in a finished day close. Its day close may
        /// be missing, have no ID_Online, or have an ID_Online listed in OpenDayCloseId.
        /// OpenDayCloseId is compared against tDayClose.ID_Online and must not be empty.
        /// </summary>
        public String JournalStartDate(String OpenDayCloseId)
        {
            return "SELECT MIN(InvoiceDate) AS MinDate FROM dbo.tInvoiceContact LEFT JOIN dbo.tDayCloseInvoices  ON tInvoiceContact.ID_Invoice=tDayCloseInvoices.ID_Invoice LEFT JOIN dbo.tDayClose ON tDayClose.ID_DayClose=tDayCloseInvoices.ID_DayClose  WHERE tInvoiceContact.ID_Invoice>0 AND (tDayCloseInvoices.ID_Invoice IS NULL OR tDayClose.ID_Online IS NULL OR tDayClose.ID_Online IN (" + OpenDayCloseId + "))";
        }
    }

}
