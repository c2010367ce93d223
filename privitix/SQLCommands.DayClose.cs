/*
 * Builds T-SQL batches as strings for closing a business day, posting its takings to a cash book,
 * and reading back a day-close summary, and leaves running them to the caller. CreateDayClose
 * creates a tDayClose row, links open invoices to it in tDayCloseInvoices, and can also snapshot
 * computed stock and write cash-book rows in the same transaction. DayCloseToOnlineCashBook and
 * GetDayClose both read through the tDayCloseInvoices links for a given day-close id. Every
 * variant depends on settings read from GlobalVars.Setting at build time. SqlText and SqlIdList
 * prepare the setting values that are spliced into the SQL text.
 */
using privitix.classes;
using privitix.classes.entity;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace privitix
{
    public partial class SQLCommands
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a T-SQL string literal, for
        /// example O'Neil becomes O''Neil; null stays null.
        /// </summary>
        private static string SqlText(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Keeps only digits, commas, minus signs and spaces, so "1, 2;x3" becomes "1, 23". The
        /// result is spliced into an IN (...) list; null stays null.
        /// </summary>
        private static string SqlIdList(string value)
        {
            return value == null ? null : new string(value.Where(c => char.IsDigit(c) || c == ',' || c == '-' || c == ' ').ToArray());
        }

        /// <summary>
        /// Returns one batch whose final result set is the new tDayClose id. Before the transaction
        /// starts, the batch projects stock per stock place and product: the amounts from the
        /// latest stocktaking before the close date, plus deliveries since then, minus sold pieces
        /// times Amount_unit. For example, 10 counted, 5 delivered and 3 sold at 2 per piece gives
        /// 9. This step runs only when some tProductStockPLace row has CheckOnDayClose set. A null
        /// dayCloseDate means GETDATE() throughout.
        /// </summary>
        public string CreateDayClose(DateTime? dayCloseDate, StockItemCorrection stockItemCorrection)
        {
            //stocktaking and fill it with SoldProducts
            string SqlCommand = @"DECLARE @LastStockTaking datetime,@LastStockTakingId int,@ID_ProductStockTaking int
DECLARE @CreateStockTaking int
DECLARE @tmpStock table (ID_Product int,ID_StockPlace int,amount money,Counter money)
SELECT @CreateStockTaking=COUNT(*) FROM dbo.tProductStockPLace WHERE CheckOnDayClose<>0
IF @CreateStockTaking>0 
BEGIN
SELECT TOP 1 @LastStockTakingId =ID_Stocktaking,@LastSTockTaking=StockTakingDate FROm tStockTaking WHERE StockTakingDate<" + (!dayCloseDate.HasValue ? "GETDATE()" : Utils.SQLDate(dayCloseDate.Value)) + @" ORDER BY StockTakingDate DESC
SELECT @ID_ProductStockTaking=ISNULL(MIN(ID_ProductStockTaking )-1,-1) FROM dbo.tProductStocktaking WHERE ID_ProductStockTaking<0
;WITH ONSTOCK AS (	SELECT ID_StockPlace,ID_Product,sum(case when qType='ST' THEN amount ELSE 0 END) AS PrevStock,sum(case when qType='Order' THEN amount ELSE 0 END) AS AmountIn,sum(case when qType='Sold' THEN amount ELSE 0 END) AS SoldAmount,sum(case when qType='ST' THEN COUNTER ELSE 0 END) AS PrevCounter,sum(amount) as amount,sum(ISNULL(COUNTER,0)) AS [COUNTER],sum(MinStock) AS MinStock,ISNULL(MAX(Divisor),1) AS Divisor,MAX(DivisorDesc) AS  DivisorDesc  FROM (	SELECT 'ST' AS qType,ID_StockPlace,ID_Product,sum(tProductStocktaking.amount) AS amount,SUM(tProductStocktaking.Counter) AS Counter,0 AS MinStock,NULL AS Divisor,NULL AS DivisorDesc FROM dbo.tProductStocktaking WHERE ID_Stocktaking=@LastStockTakingId GROUP BY ID_StockPlace,ID_Product 	UNION 	SELECT 'Order' AS qType,ID_StockPlace,ID_Product,sum(tProductOrder.deliveryamount) AS amount,0 AS Counter,0 AS MinStock,NULL AS Divisor,NULL AS DivisorDesc FROM dbo.tProductOrder WHERE deliverydate>=@LastStockTaking GROUP BY ID_StockPlace,ID_Product 	UNION	SELECT 'Sold' AS qType,ISNULL(tProductStockPLace.ID_StockPlace,tRecipe.ID_StockPlace) AS ID_Stockplace,tRecipe.ID_Product,-sum(tBuffetMenueSold.pieces*Amount_unit) AS amount,sum(tBuffetMenueSold.pieces*tRecipe.Counter) AS Counter,ISNULL(tProductStockPLace.MinStock, 0) AS MinStock,Divisor,DivisorDesc FROM dbo.tBuffetMenueSold  INNER JOIN dbo.tBuffetMenue ON tBuffetMenueSold.ID_BuffetMenue=tBuffetMenue.ID_BuffetMenue INNER JOIN dbo.tRecipe ON tRecipe.ID_Recipe = tBuffetMenueSold.ID_BuffetMenue AND tRecipe.RecipeType=tBuffetMenueSold.SoldType  " + "\n";
            // The sold quantities take their stock place from the product's stock-place row for
            // the menu's POS when one exists, and otherwise from the recipe's own ID_StockPlace,
            // through the ISNULL in the grouping.
            SqlCommand += @"
LEFT JOIN dbo.tProductStockPLace ON tRecipe.ID_Product=tProductStockPLace.ID_Product AND tBuffetMenue.ID_ContactPOS=tProductStockPLace.ID_ContactPos ";
            // Sales are counted strictly after the last stocktaking date, while deliveries on or
            // after it are counted. Partial sums of zero are dropped before the outer grouping
            // adds the ST, Order and Sold rows together.
            SqlCommand += @"
WHERE tBuffetMenueSold.orderdate>@LastStockTaking GROUP BY ISNULL(tProductStockPLace.ID_StockPlace,tRecipe.ID_StockPlace),tRecipe.ID_Product ,ISNULL(tProductStockPLace.MinStock, 0),Divisor,DivisorDesc ) AS STOCKCALC  
 WHERE STOCKCALC.amount<>0
GROUP BY ID_StockPlace,ID_Product	) 

INSERT INTO @tmpStock (ID_Product,ID_StockPlace,amount,counter)

SELECT  ID_Product,ID_StockPlace,ONSTOCK.amount ,COUNTER

FROM ONSTOCK
END ";
            // @ID_StockTaking stays NULL unless the stocktaking block below runs. The correction
            // updates further down depend on this.
            SqlCommand += @"

DECLARE @ID_StockTaking int,@ID_DayClose int
";

            SqlCommand += @"
BEGIN TRY
BEGIN TRANSACTION
";
            // The close date, POS number and database user are written as literals. The user name
            // passes through SqlText because it is quoted.
            SqlCommand += @"
INSERT INTO dbo.tDayClose(DayCloseDate,POSNR,cUser) SELECT " + (!dayCloseDate.HasValue ? "GETDATE()" : Utils.SQLDate(dayCloseDate.Value)) + "," + GlobalVars.Setting.POSNR + ",'" + SqlText(GlobalVars.Setting.DatabaseUser) + @"'
";
            // Captures the id of the tDayClose row just inserted. Every later statement links to
            // the close through @ID_DayClose.
            SqlCommand += @"SET @ID_DayClose=@@IDENTITY
";
            // Invoices with status 12 are linked regardless of date or POS, but only if no earlier
            // day close already holds them.
            SqlCommand += @"
INSERT INTO dbo.tDayCloseInvoices(ID_DayClose,ID_Invoice)
SELECT DISTINCT @ID_DayClose,tInvoiceContact.ID_Invoice 
FROM dbo.tInvoiceContact
WHERE ID_InvoiceStatus=12

AND  NOT EXISTS (SELECT * FROM dbo.tDayCloseInvoices AS EDCI WHERE EDCI.ID_Invoice=tInvoiceContact.ID_Invoice)
";
            // Links the remaining invoices dated up to the close date that are not yet in any day
            // close. DISTINCT matters when the join below adds one row per sold item.
            SqlCommand += @"
INSERT INTO dbo.tDayCloseInvoices(ID_DayClose,ID_Invoice)
SELECT DISTINCT @ID_DayClose,tInvoiceContact.ID_Invoice 
FROM dbo.tInvoiceContact ";
            // A split close applies only when SplitDayClose is on and POS is neither "0" nor
            // empty. Only then does the join to sold items get added, so the POS filter further
            // down can reference tBuffetMenue.
            if (GlobalVars.Setting.SplitDayClose && GlobalVars.Setting.POS != "0" && GlobalVars.Setting.POS.Length>0)
            {
                SqlCommand += @"
INNER JOIN dbo.tBuffetMenueSold ON  tInvoiceContact.ID_Invoice=tBuffetMenueSold.ID_Invoice
INNER JOIN tBuffetMenue ON tBuffetMenueSold.ID_BuffetMenue=tBuffetMenue.ID_BuffetMenue";
            }
            SqlCommand += @"
WHERE tInvoiceContact.InvoiceDate<=" + (!dayCloseDate.HasValue ? "GETDATE()" : Utils.SQLDate(dayCloseDate.Value)) + @"
AND  NOT EXISTS (SELECT * FROM dbo.tDayCloseInvoices AS EDCI WHERE EDCI.ID_Invoice=tInvoiceContact.ID_Invoice)
";
            // Restricts the split close to invoices that have at least one sold item on the listed
            // POS contacts. An invoice is linked as a whole, even if it also has items from other
            // POS.
            if (GlobalVars.Setting.SplitDayClose && GlobalVars.Setting.POS != "0" && GlobalVars.Setting.POS.Length > 0)
            {
                SqlCommand += @"
AND (tBuffetMenue.ID_ContactPos IN (" + SqlIdList(GlobalVars.Setting.POS) + "))";
            }
            // The stocktaking is written only when stock is tracked, no tables are open, and every
            // non-status-12 invoice is now in some day close. Because this check runs after the
            // links above, invoices dated later or belonging to another POS still block it.
            SqlCommand += @"
IF @CreateStockTaking>0
AND (SELECT COUNT(*) FROM tOpenTables)=0
AND (SELECT COUNT(*) FROM tInvoiceContact WHERE ID_InvoiceStatus<>12 AND  NOT EXISTS (SELECT * FROM dbo.tDayCloseInvoices AS EDCI WHERE EDCI.ID_Invoice=tInvoiceContact.ID_Invoice) )=0";
            // Stocktaking ids are allocated downward from -1: the next id is one below the current
            // lowest negative id, so an existing -5 gives -6.
            SqlCommand += @"
BEGIN
SELECT @ID_StockTaking=ISNULL(MIN(ID_StockTaking)-1,-1) FROM dbo.tStockTaking WHERE ID_StockTaking<0
";
            // The note carries the day-close id so the stocktaking can be traced back to this
            // close.
            SqlCommand += @"
INSERT INTO dbo.tStockTaking (ID_StockTaking,StockTakingDate,note) SELECT @ID_StockTaking," + (!dayCloseDate.HasValue ? "GETDATE()" : Utils.SQLDate(dayCloseDate.Value)) + ",'ABRECHNUNG ' + convert(varchar(20),@ID_DayClose)";
            // Product rows count down from @ID_ProductStockTaking, which was computed as
            // lowest-existing minus one. An existing lowest of -5 therefore gives -7, -8 and so
            // on, in stock place and product order.
            SqlCommand += @"
INSERT INTO dbo.tProductStockTaking(ID_ProductStockTaking,ID_Stocktaking,ID_Product,amount,ID_StockPlace,Counter)
SELECT @ID_ProductStockTaking + (-1) *ROW_NUMBER() OVER (ORDER BY ID_StockPlace,ID_Product),@ID_StockTaking,ID_Product,amount,ID_StockPlace,Counter FROM @tmpStock  
";
            SqlCommand += @"
END";


            // Cash-book rows are inserted here only for the offline cash book. When CashBookOnline
            // is set, DayCloseToOnlineCashBook builds the matching rows as a query instead.
            if (GlobalVars.Setting.DayCloseToCashBook && !GlobalVars.Setting.CashBookOnline)
            {
                SqlCommand += @"
--CashBook insert
DECLARE @RecordNr int=0;";
                // Entries may be separated by ';' or ','. For example, "0;3,-7" yields a total
                // row, an income row for category 3 and an expense row for category 7, in that
                // order.
                foreach (string pId in GlobalVars.Setting.DayCloseToCashBookPayments.Replace(";", ",").Split(','))
                {
                    int dcpId = 0;
                    // TryParse leaves dcpId at 0 for an empty or non-numeric entry, so such
                    // entries also produce a total row.
                    int.TryParse(pId, out dcpId);
                    if (dcpId == 0)
                    {
                        // RecordNr is re-read before every insert and continued with ROW_NUMBER,
                        // so the numbers follow on from the highest existing one. With
                        // DayCloseToCashBookWithUser, each user gets its own row, numbered by user
                        // name.
                        SqlCommand += @"
SELECT @RecordNr=ISNULL(MAX(RecordNr),0) FROM dbo.tCashBook;
INSERT INTO dbo.tCashBook(ID_Contact, RecordNr, RecordDate, RecordDesc, amount, tax, cUser, AllowUpdate, ID_ContactPaymentCategory,cDate)
SELECT " + GlobalVars.Setting.RestaurantId.ToString() + @",@RecordNr + ROW_NUMBER() OVER(ORDER BY " + (GlobalVars.Setting.DayCloseToCashBookWithUser ? "tInvoiceContact.cUser" : "tDayClose.DayCloseDate") + @") AS RecordNr, CONVERT(date, tDayClose.DayCloseDate) AS RecordDate,'Einnahmen Gesamt', SUM(tInvoiceContactPayments.amount) AS Amount, 0, " + (GlobalVars.Setting.DayCloseToCashBookWithUser ? "tInvoiceContact.cUser" : "'" + SqlText(GlobalVars.Setting.DatabaseUser) + "'") + @", 0, 0,GETDATE()
FROM dbo.tInvoiceContact
INNER JOIN dbo.tInvoiceContactPayments
ON tInvoiceContact.ID_InvoiceContact = tInvoiceContactPayments.ID_InvoiceContact
INNER JOIN dbo.tDayCloseInvoices
ON tInvoiceContact.ID_Invoice = tDayCloseInvoices.ID_Invoice
INNER JOIN dbo.tDayClose
ON tDayClose.ID_DayClose = tDayCloseInvoices.ID_DayClose
WHERE tDayCloseInvoices.ID_DayClose = @ID_DayClose
GROUP BY tDayClose.DayCloseDate " + (GlobalVars.Setting.DayCloseToCashBookWithUser ? ",tInvoiceContact.cUser" : " ") + @";
";
                    }
                    else if (dcpId > 0)
                    {
                        // Adds one income row per user, or one for the whole close, for the single
                        // payment category dcpId. The description is built from the category's
                        // text.
                        SqlCommand += @"
SELECT @RecordNr=ISNULL(MAX(RecordNr),0) FROM dbo.tCashBook;

INSERT INTO dbo.tCashBook(ID_Contact, RecordNr, RecordDate, RecordDesc, amount, tax, cUser, AllowUpdate, ID_ContactPaymentCategory,cDate)
SELECT " + GlobalVars.Setting.RestaurantId.ToString() + @",@RecordNr + ROW_NUMBER() OVER(ORDER BY " + (GlobalVars.Setting.DayCloseToCashBookWithUser ? "tInvoiceContact.cUser" : "tDayClose.DayCloseDate") + @",tContactPaymentCategory.ID_ContactPaymentCategory) AS RecordNr, CONVERT(date, tDayClose.DayCloseDate) AS RecordDate,'Einnahmen: ' + tContactPaymentCategory.PaymentCategoryDesc, SUM(tInvoiceContactPayments.amount) AS Amount, 0, " + (GlobalVars.Setting.DayCloseToCashBookWithUser ? "tInvoiceContact.cUser" : "'" + SqlText(GlobalVars.Setting.DatabaseUser) + "'") + @", 0, tContactPaymentCategory.ID_ContactPaymentCategory,GETDATE()
FROM dbo.tInvoiceContact
INNER JOIN dbo.tInvoiceContactPayments
ON tInvoiceContact.ID_InvoiceContact = tInvoiceContactPayments.ID_InvoiceContact
INNER JOIN dbo.tContactPaymentCategory
ON tInvoiceContactPayments.ID_ContactPaymentCategory = tContactPaymentCategory.ID_ContactPaymentCategory
INNER JOIN dbo.tDayCloseInvoices
ON tInvoiceContact.ID_Invoice = tDayCloseInvoices.ID_Invoice
INNER JOIN dbo.tDayClose
ON tDayClose.ID_DayClose = tDayCloseInvoices.ID_DayClose
WHERE tDayCloseInvoices.ID_DayClose = @ID_DayClose
AND tInvoiceContactPayments.ID_ContactPaymentCategory=" + dcpId.ToString() + @"
GROUP BY tDayClose.DayCloseDate, " + (GlobalVars.Setting.DayCloseToCashBookWithUser ? "tInvoiceContact.cUser," : " ") + @" tContactPaymentCategory.PaymentCategoryDesc, tContactPaymentCategory.ID_ContactPaymentCategory";
                    }
                    else if (dcpId < 0)
                    {
                        // A negative entry names category Math.Abs(dcpId) and posts its payments
                        // with the sign flipped, under an expense description.
                        SqlCommand += @"
SELECT @RecordNr=ISNULL(MAX(RecordNr),0) FROM dbo.tCashBook;

INSERT INTO dbo.tCashBook(ID_Contact, RecordNr, RecordDate, RecordDesc, amount, tax, cUser, AllowUpdate, ID_ContactPaymentCategory,cDate)
SELECT " + GlobalVars.Setting.RestaurantId.ToString() + @",@RecordNr + ROW_NUMBER() OVER(ORDER BY " + (GlobalVars.Setting.DayCloseToCashBookWithUser ? "tInvoiceContact.cUser" : "tDayClose.DayCloseDate") + @",tContactPaymentCategory.ID_ContactPaymentCategory) AS RecordNr, CONVERT(date, tDayClose.DayCloseDate) AS RecordDate,'Ausgaben: ' + tContactPaymentCategory.PaymentCategoryDesc, -SUM(tInvoiceContactPayments.amount) AS Amount, 0, " + (GlobalVars.Setting.DayCloseToCashBookWithUser ? "tInvoiceContact.cUser" : "'" + SqlText(GlobalVars.Setting.DatabaseUser) + "'") + @", 0, tContactPaymentCategory.ID_ContactPaymentCategory,GETDATE()
FROM dbo.tInvoiceContact
INNER JOIN dbo.tInvoiceContactPayments
ON tInvoiceContact.ID_InvoiceContact = tInvoiceContactPayments.ID_InvoiceContact
INNER JOIN dbo.tContactPaymentCategory
ON tInvoiceContactPayments.ID_ContactPaymentCategory = tContactPaymentCategory.ID_ContactPaymentCategory
INNER JOIN dbo.tDayCloseInvoices
ON tInvoiceContact.ID_Invoice = tDayCloseInvoices.ID_Invoice
INNER JOIN dbo.tDayClose
ON tDayClose.ID_DayClose = tDayCloseInvoices.ID_DayClose
WHERE tDayCloseInvoices.ID_DayClose = @ID_DayClose
AND tInvoiceContactPayments.ID_ContactPaymentCategory=" + Math.Abs(dcpId).ToString() + @"
GROUP BY tDayClose.DayCloseDate, " + (GlobalVars.Setting.DayCloseToCashBookWithUser ? "tInvoiceContact.cUser," : " ") + @"  tContactPaymentCategory.PaymentCategoryDesc, tContactPaymentCategory.ID_ContactPaymentCategory";
                    }
                }
            }
            // Corrections target the stocktaking created above through @ID_StockTaking. If that
            // block did not run, the variable is NULL, and the comparison with NULL matches no
            // rows.
            if (stockItemCorrection != null)
            {
                foreach (StockItem stockItem in stockItemCorrection.StockItemsForCorrection)
                {
                    if (stockItem.HasCounter)
                    {
                        // Items that have a counter get their Counter overwritten; all other items
                        // get their Amount overwritten. The match is by product and stock place
                        // within the new stocktaking.
                        SqlCommand += @"
UPDATE dbo.tProductStockTaking SET Counter=" + Utils.SQLNumber(stockItem.Counter) + " WHERE ID_StockTaking=@ID_StockTaking AND ID_Product=" + Utils.SQLNumber(stockItem.ProductId) + "AND ID_StockPlace=" + Utils.SQLNumber(stockItem.StockPlaceId);
                    }
                    else
                    {
                        SqlCommand += @"
UPDATE dbo.tProductStockTaking SET Amount=" + Utils.SQLNumber(stockItem.Amount) + " WHERE ID_StockTaking=@ID_StockTaking AND ID_Product=" + Utils.SQLNumber(stockItem.ProductId) + "AND ID_StockPlace=" + Utils.SQLNumber(stockItem.StockPlaceId);
                    }
                }
            }

            // On success the transaction commits, and the new day-close id is returned as the last
            // result set.
            SqlCommand += @"
 IF @@TRANCOUNT>0
COMMIT TRANSACTION
SELECT @ID_DayClose
END TRY
";
            // Any error inside the TRY rolls back the day close, the invoice links, the
            // stocktaking and the cash-book rows together. The stock projection above ran before
            // the TRY.
            SqlCommand += "BEGIN CATCH\n IF @@TRANCOUNT>0\n ROLLBACK TRANSACTION\nEND CATCH;";
            return SqlCommand;
        }

        /// <summary>
        /// Returns a single UNION ALL query for an existing day close, and nothing is inserted. Its
        /// columns are RecordDate, RecordDesc, Amount, cUser and ID_ContactPaymentCategory. Entries
        /// from DayCloseToCashBookPayments are read the same way as in CreateDayClose's cash-book
        /// branch: 0 gives the total, a positive id gives income and a negative id gives expenses.
        /// </summary>
        public string DayCloseToOnlineCashBook(int DayCloseId)
        {
            var sqlCommand = "";
            // Split always yields at least one entry, and every entry falls into one of the three
            // branches below. An empty setting therefore still returns the total query.
            foreach (string pId in GlobalVars.Setting.DayCloseToCashBookPayments.Replace(";", ",").Split(','))
            {
                int dcpId = 0;
                int.TryParse(pId, out dcpId);
                if (dcpId == 0)
                {
                    // The total row is joined to earlier entries with UNION ALL like the other
                    // entries, so it may stand anywhere in the list.
                    sqlCommand += (sqlCommand.Length > 0 ? @"
UNION ALL
" : "") + @"SELECT  CONVERT(date, tDayClose.DayCloseDate) AS RecordDate,'Einnahmen Gesamt' AS RecordDesc, SUM(tInvoiceContactPayments.amount) AS Amount,  " + (GlobalVars.Setting.DayCloseToCashBookWithUser ? "tInvoiceContact.cUser" : "'" + SqlText(GlobalVars.Setting.DatabaseUser) + "'") + @" AS cUser,  0 AS ID_ContactPaymentCategory
FROM dbo.tInvoiceContact
INNER JOIN dbo.tInvoiceContactPayments
ON tInvoiceContact.ID_InvoiceContact = tInvoiceContactPayments.ID_InvoiceContact
INNER JOIN dbo.tDayCloseInvoices
ON tInvoiceContact.ID_Invoice = tDayCloseInvoices.ID_Invoice
INNER JOIN dbo.tDayClose
ON tDayClose.ID_DayClose = tDayCloseInvoices.ID_DayClose
WHERE tDayCloseInvoices.ID_DayClose = " + DayCloseId.ToString() + @"
GROUP BY tDayClose.DayCloseDate " + (GlobalVars.Setting.DayCloseToCashBookWithUser ? ",tInvoiceContact.cUser" : " ") + @"
";
                }
                else if (dcpId > 0)
                {
                    // Each later SELECT is prefixed with UNION ALL. Its column order must match
                    // the total row's, where the category id column is a literal 0.
                    sqlCommand += (sqlCommand.Length > 0 ? @"
UNION ALL
" : "") + @"
SELECT CONVERT(date, tDayClose.DayCloseDate) AS RecordDate,'Einnahmen: ' + tContactPaymentCategory.PaymentCategoryDesc  AS RecordDesc, SUM(tInvoiceContactPayments.amount) AS Amount,  " + (GlobalVars.Setting.DayCloseToCashBookWithUser ? "tInvoiceContact.cUser" : "'" + SqlText(GlobalVars.Setting.DatabaseUser) + "'") + @" AS cUser,  tContactPaymentCategory.ID_ContactPaymentCategory
FROM dbo.tInvoiceContact
INNER JOIN dbo.tInvoiceContactPayments
ON tInvoiceContact.ID_InvoiceContact = tInvoiceContactPayments.ID_InvoiceContact
INNER JOIN dbo.tContactPaymentCategory
ON tInvoiceContactPayments.ID_ContactPaymentCategory = tContactPaymentCategory.ID_ContactPaymentCategory
INNER JOIN dbo.tDayCloseInvoices
ON tInvoiceContact.ID_Invoice = tDayCloseInvoices.ID_Invoice
INNER JOIN dbo.tDayClose
ON tDayClose.ID_DayClose = tDayCloseInvoices.ID_DayClose
WHERE tDayCloseInvoices.ID_DayClose = " + DayCloseId.ToString() + @"
AND tInvoiceContactPayments.ID_ContactPaymentCategory=" + dcpId.ToString() + @"
GROUP BY tDayClose.DayCloseDate, " + (GlobalVars.Setting.DayCloseToCashBookWithUser ? "tInvoiceContact.cUser," : " ") + @" tContactPaymentCategory.PaymentCategoryDesc, tContactPaymentCategory.ID_ContactPaymentCategory";
                }
                else if (dcpId < 0)
                {
                    // The expense branch queries category Math.Abs(dcpId) and negates its sum. A
                    // -4 entry with payments of 30 returns -30 under the expense description.
                    sqlCommand += (sqlCommand.Length > 0 ? @"
UNION ALL
" : "") + @"
SELECT CONVERT(date, tDayClose.DayCloseDate) AS RecordDate,'Ausgaben: ' + tContactPaymentCategory.PaymentCategoryDesc  AS RecordDesc, -SUM(tInvoiceContactPayments.amount) AS Amount,  " + (GlobalVars.Setting.DayCloseToCashBookWithUser ? "tInvoiceContact.cUser" : "'" + SqlText(GlobalVars.Setting.DatabaseUser) + "'") + @" AS cUser,  tContactPaymentCategory.ID_ContactPaymentCategory
FROM dbo.tInvoiceContact
INNER JOIN dbo.tInvoiceContactPayments
ON tInvoiceContact.ID_InvoiceContact = tInvoiceContactPayments.ID_InvoiceContact
INNER JOIN dbo.tContactPaymentCategory
ON tInvoiceContactPayments.ID_ContactPaymentCategory = tContactPaymentCategory.ID_ContactPaymentCategory
INNER JOIN dbo.tDayCloseInvoices
ON tInvoiceContact.ID_Invoice = tDayCloseInvoices.ID_Invoice
INNER JOIN dbo.tDayClose
ON tDayClose.ID_DayClose = tDayCloseInvoices.ID_DayClose
WHERE tDayCloseInvoices.ID_DayClose = " + DayCloseId.ToString() + @"
AND tInvoiceContactPayments.ID_ContactPaymentCategory=" + Math.Abs(dcpId).ToString() + @"
GROUP BY tDayClose.DayCloseDate, " + (GlobalVars.Setting.DayCloseToCashBookWithUser ? "tInvoiceContact.cUser," : " ") + @"  tContactPaymentCategory.PaymentCategoryDesc, tContactPaymentCategory.ID_ContactPaymentCategory";
                }
            }
            return sqlCommand;
        }

        /// <summary>
        /// Returns two result sets for one day close. The first is the summary union: Type 0 rows
        /// per payment category, Type 1 rows per AggregationGroup, and one Type 10 grand total. The
        /// second is GivenRebateTotal. Which grouping columns appear depends on the three
        /// ShowXOnDayClose settings.
        /// </summary>
        public string GetDayClose(int ID_DayClose)
        {
            bool append = false;
            // @InvDivider holds MaxInvoiceNumber, and the POS column is the invoice number divided
            // by it. With a divider of 1000000 and an integer invoice number, invoice 3000123
            // gives POS 3.
            string SqlCommand = @"
DECLARE @InvDivider int 
SELECT @InvDivider=" + GlobalVars.Setting.MaxInvoiceNumber.ToString() + @"
SELECT 0 AS [Type],";
            // Each optional column added here must also get a matching GROUP BY entry below. The
            // Type 1 and Type 10 selects must add columns at the same positions so the union lines
            // up.
            if (GlobalVars.Setting.ShowPosOnDayClose)
            {
                SqlCommand += @" tDayCloseInvoices.ID_Invoice/@InvDivider AS POS,";
            }
            if (GlobalVars.Setting.ShowUserOnDayClose)
            {
                SqlCommand += @" tInvoiceContact.cUser AS [User],";
            }
            if (GlobalVars.Setting.ShowPaymentCategoryOnDayClose)
                SqlCommand += @" tContactPaymentCategory.PaymentCategoryDesc,
";
            // COUNT(*) counts payment rows, so an invoice paid in two categories counts twice when
            // categories are not grouped.
            SqlCommand += @"MIN(tInvoiceContact.InvoiceDate) AS Start,MAX(tInvoiceContact.InvoiceDate) AS [End],
MIN(tInvoiceContact.ID_Invoice) AS FirstNr,MAX(tInvoiceContact.ID_Invoice) AS LastNr,COUNT(*) AS Pieces,
sum(tInvoiceContactPayments.amount) AS PaymentAmount
FROM 
dbo.tDayCloseInvoices 
INNER JOIN dbo.tInvoiceContact
ON tDayCloseInvoices.ID_Invoice=tInvoiceContact.ID_Invoice
INNER JOIN dbo.tInvoiceContactPayments
ON tInvoiceContact.ID_InvoiceContact=tInvoiceContactPayments.ID_InvoiceContact
INNER JOIN dbo.tContactPaymentCategory
ON tInvoiceContactPayments.ID_ContactPaymentCategory=tContactPaymentCategory.ID_ContactPaymentCategory
WHERE tDayCloseInvoices.ID_DayClose=" + ID_DayClose.ToString() + @"
";
            // The GROUP BY clause is built only from the enabled settings. With none enabled there
            // is no GROUP BY, and the select yields one aggregate row.
            if (GlobalVars.Setting.ShowPosOnDayClose)
            {
                if (append)
                {
                    SqlCommand += ",";
                }
                else
                {
                    SqlCommand += "GROUP BY ";
                    append = true;
                }
                SqlCommand += "tDayCloseInvoices.ID_Invoice/@InvDivider";
                append = true;
            }
            if (GlobalVars.Setting.ShowUserOnDayClose)
            {
                if (append)
                {
                    SqlCommand += ",";
                }
                else
                {
                    SqlCommand += "GROUP BY ";
                    append = true;
                }
                SqlCommand += " tInvoiceContact.cUser";
            }
            if (GlobalVars.Setting.ShowPaymentCategoryOnDayClose)
            {
                if (append)
                {
                    SqlCommand += ",";
                }
                else
                {
                    SqlCommand += "GROUP BY ";
                    append = true;
                }
                SqlCommand += " tContactPaymentCategory.PaymentCategoryDesc";
            }
            // Drops a trailing comma if the text ends with one, before UNION ALL is appended.
            if (SqlCommand.EndsWith(","))
            {
                SqlCommand = SqlCommand.Substring(0, SqlCommand.Length - 1);
            }

            append = false;
            // Type 1 rows repeat the same aggregates but group payments by AggregationGroup. Only
            // categories with a non-null group are included.
            SqlCommand += @"
UNION ALL
SELECT 1 AS [Type],";
            if (GlobalVars.Setting.ShowPosOnDayClose)
            {
                SqlCommand += @" tDayCloseInvoices.ID_Invoice/@InvDivider AS POS,";
            }
            if (GlobalVars.Setting.ShowUserOnDayClose)
            {
                SqlCommand += @" tInvoiceContact.cUser AS [User],";
            }
            // AggregationGroup fills the same column position as PaymentCategoryDesc in the Type 0
            // select. Column names come from that first select.
            if (GlobalVars.Setting.ShowPaymentCategoryOnDayClose)
                SqlCommand += @" tContactPaymentCategory.AggregationGroup,
";
            SqlCommand += @"MIN(tInvoiceContact.InvoiceDate) AS Start,MAX(tInvoiceContact.InvoiceDate) AS [End],
MIN(tInvoiceContact.ID_Invoice) AS FirstNr,MAX(tInvoiceContact.ID_Invoice) AS LastNr,COUNT(*) AS Pieces,
sum(tInvoiceContactPayments.amount) AS PaymentAmount
FROM 
dbo.tDayCloseInvoices 
INNER JOIN dbo.tInvoiceContact
ON tDayCloseInvoices.ID_Invoice=tInvoiceContact.ID_Invoice
INNER JOIN dbo.tInvoiceContactPayments
ON tInvoiceContact.ID_InvoiceContact=tInvoiceContactPayments.ID_InvoiceContact
INNER JOIN dbo.tContactPaymentCategory
ON tInvoiceContactPayments.ID_ContactPaymentCategory=tContactPaymentCategory.ID_ContactPaymentCategory
WHERE tDayCloseInvoices.ID_DayClose=" + ID_DayClose.ToString() + @" AND NOT tContactPaymentCategory.AggregationGroup IS NULL
";
            if (GlobalVars.Setting.ShowPosOnDayClose)
            {
                if (append)
                {
                    SqlCommand += ",";
                }
                else
                {
                    SqlCommand += "GROUP BY ";
                    append = true;
                }
                SqlCommand += "tDayCloseInvoices.ID_Invoice/@InvDivider";
                append = true;
            }
            if (GlobalVars.Setting.ShowUserOnDayClose)
            {
                if (append)
                {
                    SqlCommand += ",";
                }
                else
                {
                    SqlCommand += "GROUP BY ";
                    append = true;
                }
                SqlCommand += " tInvoiceContact.cUser";
            }
            if (GlobalVars.Setting.ShowPaymentCategoryOnDayClose)
            {
                if (append)
                {
                    SqlCommand += ",";
                }
                else
                {
                    SqlCommand += "GROUP BY ";
                    append = true;
                }
                SqlCommand += " tContactPaymentCategory.AggregationGroup";
            }
            if (SqlCommand.EndsWith(","))
            {
                SqlCommand = SqlCommand.Substring(0, SqlCommand.Length - 1);
            }
            append = false;

            // The Type 10 row has no GROUP BY and covers every payment of the close. Its optional
            // columns are filled with empty strings and 'Total' so the union keeps the same shape.
            SqlCommand += @"
UNION ALL
SELECT 10 AS [Type],";
            if (GlobalVars.Setting.ShowPosOnDayClose)
            {
                SqlCommand += @" '' AS POS,";
            }
            if (GlobalVars.Setting.ShowUserOnDayClose)
            {
                SqlCommand += @" '' AS [User],";
            }
            if (GlobalVars.Setting.ShowPaymentCategoryOnDayClose)
            {
                SqlCommand += @" 'Total' AS Payment,
";
            }
            SqlCommand += @"MIN(tInvoiceContact.InvoiceDate) AS Start,MAX(tInvoiceContact.InvoiceDate) AS [End],
MIN(tInvoiceContact.ID_Invoice) AS FirstNr,MAX(tInvoiceContact.ID_Invoice) AS LastNr,COUNT(*) AS Pieces,
sum(tInvoiceContactPayments.amount) AS PaymentAmount
FROM 
dbo.tDayCloseInvoices 
INNER JOIN dbo.tInvoiceContact
ON tDayCloseInvoices.ID_Invoice=tInvoiceContact.ID_Invoice
INNER JOIN dbo.tInvoiceContactPayments
ON tInvoiceContact.ID_InvoiceContact=tInvoiceContactPayments.ID_InvoiceContact
INNER JOIN dbo.tContactPaymentCategory
ON tInvoiceContactPayments.ID_ContactPaymentCategory=tContactPaymentCategory.ID_ContactPaymentCategory
WHERE tDayCloseInvoices.ID_DayClose=" + ID_DayClose.ToString() + @" 
";

            // This ORDER BY applies to the whole union: detail rows first, then aggregation
            // groups, then the total, each ordered by first invoice number.
            SqlCommand += @"
ORDER BY Type,FirstNr;
";
            // For each qualifying sold item, the rebate is its gross list value minus spprice. The
            // gross value is pieces times price times weight (1 when null), times one plus tax
            // percent, rounded to 2 places. For example, 2 pieces at 5.00 with 10 tax and an
            // spprice of 9.90 gives 11.00 - 9.90 = 1.10.
            SqlCommand += @"SELECT SUM(ROUND((Pieces*tBuffetMenue.Price)*ISNULL(tBuffetMenueSold.Weight,1)*(1.00+Convert(money,Tax)/100),2)-spprice) AS GivenRebateTotal
FROM dbo.tDayCloseInvoices
INNER JOIN dbo.tBuffetMenueSold ON tDayCloseInvoices.ID_Invoice = tBuffetMenueSold.ID_Invoice
INNER JOIN dbo.tBuffetMenue On tBuffetMenueSold.ID_BuffetMenue = tBuffetMenue.ID_BuffetMenue
WHERE(GivenRebatePercentage <> 0 OR ID_Sale <> 0 OR ID_SoldCategory IN(0, 10, 20, 30, 40))
AND ID_DayClose = " + ID_DayClose.ToString();

            return SqlCommand;
        }
    }
}
