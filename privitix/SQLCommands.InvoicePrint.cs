/*
 * Builds SQL Server query text for listing, cancelling and printing invoices; every method returns
 * a string for the caller to run and opens no connection itself. Values from GlobalVars.Setting
 * are read at call time and spliced into the text, so a changed setting affects the next string
 * built. The two list builders have the same shape: with no filter they select directly, and with
 * a filter they fill a @Sale table variable with a searchable text column, then apply one LIKE per
 * word. InvoicePrint, InvoicePayments and InvoiceTax each take one invoice ID and return its
 * lines, its payment totals per category and its split by tax rate.
 */
using System.Data.SqlClient;
using System;

namespace privitix
{
     public   partial class SQLCommands
    {       
        /// <summary>
        /// Returns invoice-list SQL with ID_Invoice, InvoiceDate, customer or table text,
        /// GrossTotal and the joined payment category names. GrossTotal is the sum of payments, or
        /// 0 when there are none. IsCancelAble adds two exclusions. The first drops invoices paid
        /// with a category that has reqBook=1 and a card type. The second applies only when
        /// Setting.CreateVoucher is on and drops invoices with a payment of category 40.
        /// </summary>
        public string InvoiceList(string sFilter, bool IsCancelAble = false)
        {
            string sSQL = "";
            // Null and empty both take the unfiltered path. A filter of spaces only does not; it
            // reaches the word loop below.
            if (string.IsNullOrEmpty(sFilter))
            {
                // The cutoff is CONVERT(DATE, GetDate()-N), which is midnight N days back, while
                // the filtered branch uses DATEADD and keeps the time of day. The ORDER BY puts
                // this POS's own number range first. With MaxInvoiceNumber 100000 and POSNR 2, IDs
                // 200000 to 299999 get key 0 and come before all others, and each group is sorted
                // by ID_Invoice descending.
                sSQL = "SELECT TOP " + privitix.classes.GlobalVars.Setting.TopInvoicePrint.ToString() + @" tInvoiceContact.ID_Invoice, tInvoiceContact.InvoiceDate, CONCAT(ISNULL(tContactEmployeeGroup.ContactCode,''),ISNULL(tTables.TableDesc,tInvoiceContact.ID_Table)) AS CustomerTable," +
    "ISNULL(sum(Payments.amount),0) AS GrossTotal,STRING_AGG(tContactPaymentCategory.PaymentCategoryDesc,',') AS PaymentCategories,tTables.TableDesc," +
     "tContactEmployeeGroup.ContactCode,tInvoiceContact.cUser AS UserName" +
   " FROM tInvoiceContact" +
    " LEFT JOIN tContactEmployeeGroup ON tContactEmployeeGroup.ID_Contact=tInvoiceContact.ID_Person" +
   " LEFT JOIN dbo.tInvoiceContactPayments AS Payments ON tInvoiceContact.ID_InvoiceContact=Payments.ID_InvoiceContact " +
    "\nLEFT JOIN tContactPaymentCategory ON tContactPaymentCategory.ID_ContactPaymentCategory=Payments.ID_ContactPaymentCategory" +
     @"
LEFT JOIN tTables ON tInvoiceContact.ID_Table=tTables.ID_Table WHERE  tInvoiceContact.InvoiceDate>CONVERT(DATE,GetDate()-" + privitix.classes.GlobalVars.Setting.MaxInvoiceDay.ToString() + ") " +
(IsCancelAble ? @"
AND NOT EXISTS(SELECT * FROM dbo.tInvoiceContactPayments AS E INNER JOIN dbo.tContactPaymentCategory As EP ON E.ID_ContactPaymentCategory= EP.ID_ContactPaymentCategory WHERE E.ID_InvoiceContact= tInvoiceContact.ID_InvoiceContact ANd EP.reqBook= 1 AND NOT EP.ID_CardType IS NULL)
" : "")
+ (IsCancelAble && privitix.classes.GlobalVars.Setting.CreateVoucher ? @"
AND NOT EXISTS(SELECT * FROM dbo.tInvoiceContactPayments AS E INNER JOIN dbo.tContactPaymentCategory As EP ON E.ID_ContactPaymentCategory= EP.ID_ContactPaymentCategory   WHERE E.ID_InvoiceContact= tInvoiceContact.ID_InvoiceContact ANd EP.ID_PaymentCategory= 40)
" : "" )+
 @"GROUP BY  tInvoiceContact.ID_Invoice, tInvoiceContact.InvoiceDate,  CONCAT(ISNULL(tContactEmployeeGroup.ContactCode,''),ISNULL(tTables.TableDesc,tInvoiceContact.ID_Table)),tTables.TableDesc,tInvoiceContact.cUser,tContactEmployeeGroup.ContactCode  " +
 @"
ORDER BY CASE WHEN tInvoiceContact.ID_Invoice BETWEEN " + (privitix.classes.GlobalVars.Setting.MaxInvoiceNumber*privitix.classes.GlobalVars.Setting.POSNR).ToString()+" AND  "+((privitix.classes.GlobalVars.Setting.MaxInvoiceNumber*(privitix.classes.GlobalVars.Setting.POSNR+1)) - 1).ToString()+" THEN 0 ELSE 1 END,ID_Invoice DESC;";
                return sSQL;
            }
            else
            {
                // Holds the WHERE clause built from the filter words; it stays empty until the
                // first word is added.
                string sWHEREsFullText = "";
                // Splitting on single spaces keeps empty entries, so "ab  cd" gives ab, an empty
                // string and cd. An empty word becomes LIKE '%%', which matches every row because
                // CONCAT never returns NULL.
                string[] words = sFilter.Split(' ');
                // The batch first stores one row per invoice in @Sale. Its sFullText column joins
                // the invoice ID, personal and identity numbers, contact code, the date as dd.mm
                // (style 104 cut to 5 chars) and the time as hh:mi (style 114 cut to 5). It then
                // adds the payment sum with a comma decimal (12.50 becomes 12,50), the table, the
                // user and the payment categories. A search word can match any of these pieces.
                string sWHEREs = @"DECLARE @Sale table (ID_Invoice bigint,InvoiceDate datetime,ContactCode nvarchar(100),Sale money,TableDesc nvarchar(50),sFullText nvarchar(max),PaymentCategories nvarchar(100),UserName nvarchar(30));
INSERT INTO @Sale (ID_Invoice,InvoiceDate,ContactCode,Sale,TableDesc,sFullText,PaymentCategories,UserName)
SELECT tInvoiceContact.ID_Invoice, tInvoiceContact.InvoiceDate, tContactEmployeeGroup.ContactCode,ISNULL(sum(Payments.amount),0) AS Sale ,ISNULL(tTables.TableDesc,tInvoiceContact.ID_Table),CONCAT(Convert(nvarchar(20),tInvoiceContact.ID_Invoice),tContactEmployeeGroup.PersonalNr,tContactEmployeeGroup.IdentityNr,tContactEmployeeGroup.ContactCode,CONVERT(varchar(5),tInvoiceContact.InvoiceDate,104),CONVERT(varchar(5),tInvoiceContact.InvoiceDate,114),REPLACE(CONVERT(nvarchar(30),sum(Payments.amount)),'.',','),ISNULL(tTables.TableDesc,tInvoiceContact.ID_Table),tInvoiceContact.cUser,STRING_AGG(tContactPaymentCategory.PaymentCategoryDesc,',')),STRING_AGG(tContactPaymentCategory.PaymentCategoryDesc,',') AS PaymentCategories,tInvoiceContact.cUser
FROM tInvoiceContact LEFT JOIN tContactEmployeeGroup ON tContactEmployeeGroup.ID_Contact=tInvoiceContact.ID_Person
LEFT JOIN dbo.tInvoiceContactPayments AS Payments ON tInvoiceContact.ID_InvoiceContact=Payments.ID_InvoiceContact 
LEFT JOIN tContactPaymentCategory ON tContactPaymentCategory.ID_ContactPaymentCategory=Payments.ID_ContactPaymentCategory
LEFT JOIN tTables ON tInvoiceContact.ID_Table=tTables.ID_Table 
WHERE  tInvoiceContact.InvoiceDate>DATEADD(day,-" + privitix.classes.GlobalVars.Setting.MaxInvoiceDay.ToString() + @"  ,GETDATE())
" +
(IsCancelAble ? @"
AND NOT EXISTS(SELECT * FROM dbo.tInvoiceContactPayments AS E INNER JOIN dbo.tContactPaymentCategory As EP ON E.ID_ContactPaymentCategory= EP.ID_ContactPaymentCategory WHERE E.ID_InvoiceContact= tInvoiceContact.ID_InvoiceContact ANd EP.reqBook= 1 AND NOT EP.ID_CardType IS NULL)
" : "")
+ ( IsCancelAble && privitix.classes.GlobalVars.Setting.CreateVoucher ? @"
AND NOT EXISTS(SELECT * FROM dbo.tInvoiceContactPayments AS E INNER JOIN dbo.tContactPaymentCategory As EP ON E.ID_ContactPaymentCategory= EP.ID_ContactPaymentCategory   WHERE E.ID_InvoiceContact= tInvoiceContact.ID_InvoiceContact ANd EP.ID_PaymentCategory= 40)
" :"" )
 + @"GROUP BY  tInvoiceContact.ID_Invoice, tInvoiceContact.InvoiceDate,tContactEmployeeGroup.PersonalNr,tContactEmployeeGroup.IdentityNr,tContactEmployeeGroup.ContactCode,ISNULL(tTables.TableDesc,tInvoiceContact.ID_Table),tInvoiceContact.cUSer

--HAVING CONCAT(Convert(nvarchar(20),tInvoiceContact.ID_Invoice),tContactEmployeeGroup.PersonalNr,tContactEmployeeGroup.IdentityNr,tContactEmployeeGroup.ContactCode,CONVERT(varchar(5),tInvoiceContact.InvoiceDate,104),CONVERT(varchar(5),tInvoiceContact.InvoiceDate,114),REPLACE(CONVERT(nvarchar(30),sum(Payments.amount)),'.',','),ISNULL(tTables.TableDesc,tInvoiceContact.ID_Table),tInvoiceContact.cUser) LIKE '%" + sFilter.Replace("\r", " ").Replace("\n", " ") + @"%'

ORDER BY  tInvoiceContact.InvoiceDate DESC, tInvoiceContact.ID_Invoice DESC;";

                // TOP sits in the outer SELECT, after the word filter, so it limits matching
                // invoices. Sale is returned as GrossTotal so the columns match the unfiltered
                // branch.
                sSQL = sWHEREs +
                    "\nSELECT  TOP " + privitix.classes.GlobalVars.Setting.TopInvoicePrint.ToString() + " ID_Invoice ,InvoiceDate ,ContactCode,TableDesc,Sale AS GrossTotal,PaymentCategories,UserName \n FROM @Sale \n";
                foreach (string word in words)
                {
                    // The first word opens with WHERE and the rest join with AND, so every word
                    // must occur somewhere in sFullText, in any order. Single quotes are doubled
                    // so each word stays inside its string literal, but a % or _ in a word still
                    // acts as a LIKE wildcard.
                    sWHEREsFullText += sWHEREsFullText == "" ? "WHERE sFulltext LIKE '%" + word.Replace("'", "''") + "%'" : " AND sFulltext LIKE '%" + word.Replace("'", "''") + "%'";
                }
                // Uses the same own-POS-range-first ordering as the unfiltered branch, applied to
                // the @Sale rows that passed the word filter.
                sSQL += sWHEREsFullText + "\nORDER BY CASE WHEN ID_Invoice BETWEEN " + (privitix.classes.GlobalVars.Setting.MaxInvoiceNumber * privitix.classes.GlobalVars.Setting.POSNR).ToString() + " AND  " + ((privitix.classes.GlobalVars.Setting.MaxInvoiceNumber * (privitix.classes.GlobalVars.Setting.POSNR + 1)) - 1).ToString() + " THEN 0 ELSE 1 END,ID_Invoice DESC;";
            }
            return sSQL;
        }
        /// <summary>
        /// Lists invoices that may still be cancelled. An invoice qualifies when CanceledAt is null
        /// and it is not paid with a reqBook card category. It must also be tied to a table or
        /// person, unless Setting.InvoiceCancelTableId is positive, which makes that test always
        /// true. Unless Setting.CancelClosedInvoices is on, invoices listed in tDayCloseInvoices
        /// are left out. Sale here is the sum of sold item prices from tBuffetMenueSold, not of
        /// payments.
        /// </summary>
        [Obsolete]
        public string CancelInvoiceList(string sFilter)
        {
            string sSQL = "";
            // Only null selects the unfiltered query. An empty string goes to the filter branch,
            // splits into one empty word and gives LIKE '%%', so it lists every qualifying row up
            // to TOP.
            if (sFilter == null)
            {
                // Sold items are LEFT JOINed, so an invoice without sold lines still appears, with
                // Sale 0.
                sSQL = "SELECT TOP " + privitix.classes.GlobalVars.Setting.TopInvoicePrint.ToString()+ @" tInvoiceContact.ID_Invoice, tInvoiceContact.InvoiceDate, tContactEmployeeGroup.ContactCode,ISNULL(sum(Sold.spprice),0) AS Sale,ISNULL(tTables.TableDesc,tInvoiceContact.ID_Table) AS TableDesc,tInvoiceContact.cUser AS UserName
 FROM tInvoiceContact
LEFT JOIN tContactEmployeeGroup ON tContactEmployeeGroup.ID_Contact=tInvoiceContact.ID_Person
LEFT JOIN dbo.tBuffetMenueSold AS Sold ON tInvoiceContact.ID_Invoice=Sold.ID_Invoice
LEFT JOIN tTables ON tInvoiceContact.ID_Table=tTables.ID_Table
WHERE  tInvoiceContact.InvoiceDate>CONVERT(DATE,GetDate()-" + privitix.classes.GlobalVars.Setting.MaxInvoiceDay.ToString() + @")
AND tInvoiceContact.CanceledAt IS NULL
AND ((tInvoiceContact.ID_Table>0 OR tInvoiceContact.ID_Person>0) OR (" + privitix.classes.GlobalVars.Setting.InvoiceCancelTableId.ToString()+ @">0))
AND NOT EXISTS(SELECT* FROM dbo.tInvoiceContactPayments AS E INNER JOIN dbo.tContactPaymentCategory As EP ON E.ID_ContactPaymentCategory= EP.ID_ContactPaymentCategory WHERE E.ID_InvoiceContact= tInvoiceContact.ID_InvoiceContact ANd EP.reqBook= 1 AND NOT EP.ID_CardType IS NULL)
" + (privitix.classes.GlobalVars.Setting.CancelClosedInvoices ? "": "AND NOT EXISTS (SELECT * FROM tDayCloseInvoices WHERE tDayCloseInvoices.ID_Invoice=tInvoiceContact.ID_Invoice) \n") +
"GROUP BY  tInvoiceContact.ID_Invoice, tInvoiceContact.InvoiceDate, tContactEmployeeGroup.ContactCode, ISNULL(tTables.TableDesc,tInvoiceContact.ID_Table),tInvoiceContact.cUser " +
@"

ORDER BY CASE WHEN tInvoiceContact.ID_Invoice BETWEEN " + (privitix.classes.GlobalVars.Setting.MaxInvoiceNumber*privitix.classes.GlobalVars.Setting.POSNR).ToString()+" AND  "+((privitix.classes.GlobalVars.Setting.MaxInvoiceNumber*(privitix.classes.GlobalVars.Setting.POSNR+1)) - 1).ToString()+" THEN 0 ELSE 1 END,ID_Invoice DESC;";
                return sSQL;
            }
            else
            {
                string sWHEREsFullText = "";
                string[] words = sFilter.Split(' ');
                // TOP applies only after the word filter runs on @Sale, so the limit counts
                // matches and not scanned rows.
                string sWHEREs = "DECLARE @Sale table (ID_Invoice bigint,InvoiceDate datetime,ContactCode nvarchar(100),Sale money,TableDesc nvarchar(50),sFullText nvarchar(max),UserName nvarchar(50));" +
        @"
INSERT INTO @Sale (ID_Invoice,InvoiceDate,ContactCode,Sale,TableDesc,sFullText,UserName)
SELECT tInvoiceContact.ID_Invoice, tInvoiceContact.InvoiceDate, tContactEmployeeGroup.ContactCode,ISNULL(sum(Sold.spprice),0) AS Sale ,ISNULL(tTables.TableDesc,tInvoiceContact.ID_Table),CONCAT(Convert(nvarchar(20),tInvoiceContact.ID_Invoice),tContactEmployeeGroup.PersonalNr,tContactEmployeeGroup.IdentityNr,tContactEmployeeGroup.ContactCode,CONVERT(varchar(5),tInvoiceContact.InvoiceDate,104),CONVERT(varchar(5),tInvoiceContact.InvoiceDate,114),REPLACE(CONVERT(nvarchar(30),sum(Sold.spprice)),'.',','),ISNULL(tTables.TableDesc,tInvoiceContact.ID_Table),tInvoiceContact.cUser),tInvoiceContact.cUser
FROM tInvoiceContact LEFT JOIN tContactEmployeeGroup ON tContactEmployeeGroup.ID_Contact=tInvoiceContact.ID_Person LEFT JOIN dbo.tBuffetMenueSold  AS Sold ON tInvoiceContact.ID_Invoice=Sold.ID_Invoice  LEFT JOIN tTables ON tInvoiceContact.ID_Table=tTables.ID_Table 
WHERE  tInvoiceContact.InvoiceDate>DATEADD(day,-" + privitix.classes.GlobalVars.Setting.MaxInvoiceDay.ToString() + @"  ,GETDATE())
 AND tInvoiceContact.CanceledAt IS NULL
AND ((tInvoiceContact.ID_Table>0 OR tInvoiceContact.ID_Person>0)
 OR (" + privitix.classes.GlobalVars.Setting.InvoiceCancelTableId.ToString() + @">0))
AND NOT EXISTS(SELECT* FROM dbo.tInvoiceContactPayments AS E INNER JOIN dbo.tContactPaymentCategory As EP ON E.ID_ContactPaymentCategory= EP.ID_ContactPaymentCategory WHERE E.ID_InvoiceContact= tInvoiceContact.ID_InvoiceContact ANd EP.reqBook= 1 AND NOT EP.ID_CardType IS NULL)
" + (privitix.classes.GlobalVars.Setting.CancelClosedInvoices ? "" : "AND NOT EXISTS (SELECT * FROM tDayCloseInvoices WHERE tDayCloseInvoices.ID_Invoice=tInvoiceContact.ID_Invoice) \n") +
 @"GROUP BY  tInvoiceContact.ID_Invoice, tInvoiceContact.InvoiceDate,tContactEmployeeGroup.PersonalNr,tContactEmployeeGroup.IdentityNr,tContactEmployeeGroup.ContactCode,ISNULL(tTables.TableDesc,tInvoiceContact.ID_Table),tInvoiceContact.cUSer
";
                // Unlike InvoiceList, the outer SELECT keeps the column name Sale and returns no
                // PaymentCategories.
                sSQL = sWHEREs +
                    "SELECT TOP " + privitix.classes.GlobalVars.Setting.TopInvoicePrint.ToString() + " ID_Invoice ,InvoiceDate ,ContactCode,TableDesc,Sale,UserName  FROM @Sale \n";
                foreach (string word in words)
                {
                    // Builds the same word filter as InvoiceList: WHERE for the first word, AND
                    // for the rest, with quotes doubled.
                    sWHEREsFullText += sWHEREsFullText == "" ? "WHERE sFulltext LIKE '%" + word.Replace("'", "''") + "%'" : " AND sFulltext LIKE '%" + word.Replace("'", "''") + "%'";
                }
                // Puts invoices in this POS's number range first, then sorts by ID_Invoice
                // descending.
                sSQL +=
                    sWHEREsFullText + "\nORDER BY CASE WHEN ID_Invoice BETWEEN " + (privitix.classes.GlobalVars.Setting.MaxInvoiceNumber * privitix.classes.GlobalVars.Setting.POSNR).ToString() + " AND  " + ((privitix.classes.GlobalVars.Setting.MaxInvoiceNumber * (privitix.classes.GlobalVars.Setting.POSNR + 1)) - 1).ToString() + " THEN 0 ELSE 1 END,ID_Invoice DESC;";
            }
            return sSQL;
        }
        /// <summary>
        /// Reads the print layout cells for the current POS (Setting.POSNR) and the given print
        /// type, ordered by LineNumber and then ColumnNumber, so rows come out line by line.
        /// </summary>
        public string PrintSettings(int ID_PrintType)
        {
            return "SELECT [PosNr],[ID_PrintType],[ID_PrintSection],[LineNumber],[ColumnNumber],[PrintContent],[FontSize],[ForeColor],[ID_PrintAlign],[ContentWidth],[FontBold],[BackColor],[ID_PrintContentType],FontFamily " +
                " FROM [dbo].[tOfflinePosPrinting]" +
                " WHERE PosNr=" + privitix.classes.GlobalVars.Setting.POSNR.ToString()+ " AND ID_PrintType=" + ID_PrintType.ToString()+ " ORDER BY LineNumber,ColumnNumber";
        }
        /// <summary>
        /// Runs the same layout query for an explicit PosNr, with the print type fixed at 1.
        /// </summary>
        public string InvoicePrintSettings(int PosNr)
        {
            return "SELECT [PosNr],[ID_PrintType],[ID_PrintSection],[LineNumber],[ColumnNumber],[PrintContent],[FontSize],[ForeColor],[ID_PrintAlign],[ContentWidth],[FontBold],[BackColor],[ID_PrintContentType],FontFamily " +
                " FROM [dbo].[tOfflinePosPrinting]" +
                " WHERE PosNr=" + PosNr.ToString() + " AND ID_PrintType=1 ORDER BY LineNumber,ColumnNumber";
        }
        /// <summary>
        /// Returns one row per item group of an invoice. The display text is PrintCode, else
        /// ButtonCode, else MenueDesc, followed by a space and TextEntered when that is not NULL.
        /// The GROUP BY includes spprice/pieces, so one item sold at two unit prices gives two
        /// rows. For weighed items WeighedDummy is the row's own ID_BuffetSold, so each weighing
        /// stays a separate line. Rows with zero pieces are excluded, and HAVING drops groups whose
        /// pieces and price both sum to 0.
        /// </summary>
        public string InvoicePrint(long InvoiceId)
        {
            // Price 10.00 with tax 20 gives GrossListPrice ROUND(10*1.2,2), which is 12.00. A sold
            // price of 8.00 with GivenRebatePercentage 0.2 gives GivenRebate 8/0.8-8, which is
            // 2.00; a percentage of exactly 1 takes the first branch and avoids dividing by zero.
            // NetPrice rounds each row before summing. VoucherValue parses TextEntered with de-AT
            // culture only for VoucherProductId and is NULL when parsing fails. With
            // SeparateCollectorByInvoice, note must stay in SELECT, GROUP BY and ORDER BY, because
            // any selected or ordered column has to be grouped.
            return "SELECT tContactEmployeeGroup.IdentityNr, tInvoiceContact.InvoiceDate, tInvoiceContact.ID_Invoice,"+
                @"
ISNULL(qAllMenues.PrintCode,ISNULL(qAllMenues.ButtonCode,qAllMenues.MenueDesc))   " +
"+ ISNULL(' ' + tBuffetMenueSold.TextEntered,'')" + " AS MenueDesc,qAllMenues.EnterWeight, qAllMenues.tax,qAllMenues.ID_Unit,tBuffetMenueSold.ID_SoldCategory,qAllMenues.price AS NetListPrice,ROUND(qAllMenues.price*(1+Convert(money,tax)/100),2) AS GrossListPrice," +
@"
qAllMenues.ID_BuffetMenue,tBuffetMenueSold.TextEntered,tBuffetMenueSold.ProductionInfo,tBuffetMenueSold.IsSideDishFrom,
"+(privitix.classes.GlobalVars.Setting.SeparateCollectorByInvoice? "tBuffetMenueSold.note,\n" : "")+
@"CASE WHEN qAllMenues.ID_BuffetMenue=" + privitix.classes.GlobalVars.Setting.VoucherProductId.ToString() + @" THEN TRY_PARSE(TExtEntered AS money USING 'de-AT') ELSE 0.00 END AS VoucherValue,
CASE WHEN qAllMenues.EnterWeight=1 THEN tBuffetMenueSold.ID_BuffetSold ELSE NULL END AS WeighedDummy,
qAllMenues.ProductJson,
tBuffetCategory.AggregationDesc,
sum(tBuffetMenueSold.spprice) AS spprice, SUM(tBuffetMenueSold.pieces) AS Pieces,
SUM(tBuffetMenueSold.weight) AS weight,SUM(tBuffetMenueSold.Tare) AS Tare,
SUM(ROUND(CASE WHEN tBuffetMenueSold.GivenRebatePercentage = 1 THEN 
spprice
ELSE
tBuffetMenueSold.spprice/(1-tBuffetMenueSold.GivenRebatePercentage)-spprice
	END,2)) AS GivenRebate
,SUM(ROUND(tBuffetMenueSold.spprice/(1+CONVERT(money,qAllMenues.tax)/100.00),2)) AS NetPrice
FROM (tBuffetMenueSold WITH (NOLOCK) INNER JOIN  tBuffetMenue   AS  qAllMenues WITH (NOLOCK)
ON  (tBuffetMenueSold.ID_BuffetMenue = qAllMenues.ID_BuffetMenue))
 INNER JOIN dbo.tBuffetCategory WITH (NOLOCK)  ON qAllMenues.ID_BuffetCategory=tBuffetCategory.ID_BuffetCategory
INNER JOIN (tInvoiceContact WITH (NOLOCK)  LEFT JOIN tContactEmployeeGroup WITH (NOLOCK) " + @"
ON tInvoiceContact.ID_Person = tContactEmployeeGroup.ID_Contact)
ON tBuffetMenueSold.ID_Invoice = tInvoiceContact.ID_Invoice
WHERE tInvoiceContact.ID_Invoice=" + InvoiceId.ToString() + @" AND tBuffetMenueSold.pieces<>0
GROUP BY tContactEmployeeGroup.IdentityNr, tInvoiceContact.InvoiceDate, tInvoiceContact.ID_Invoice,tBuffetCategory.BuffetHierarchy,qAllMenues.ID_BuffetMenue,tBuffetMenueSold.TextEntered,tBuffetMenueSold.ProductionInfo,tBuffetMenueSold.IsSideDishFrom, 
"+
(privitix.classes.GlobalVars.Setting.SeparateCollectorByInvoice? "tBuffetMenueSold.note,\n" : "")+
@"ISNULL(qAllMenues.PrintCode,ISNULL(qAllMenues.ButtonCode,qAllMenues.MenueDesc))  " +
"+ ISNULL(' ' + tBuffetMenueSold.TextEntered,'') " + @", qAllMenues.tax,qAllMenues.EnterWeight,qAllMenues.ID_Unit,tBuffetMenueSold.ID_SoldCategory,tBuffetMenueSold.spprice/tBuffetMenueSold.pieces,qAllMenues.price,qAllMenues.ProductJson,ROUND(qAllMenues.price*(1+Convert(money,tax)/100),2),tBuffetCategory.AggregationDesc, 
CASE WHEN qAllMenues.EnterWeight=1 THEN tBuffetMenueSold.ID_BuffetSold ELSE NULL END
HAVING (SUM(tBuffetMenueSold.pieces)<>0 OR sum(tBuffetMenueSold.spprice)<>0)
ORDER BY " + (privitix.classes.GlobalVars.Setting.SeparateCollectorByInvoice? "tBuffetMenueSold.note,\n" : "")+
 "tBuffetCategory.BuffetHierarchy,ISNULL(qAllMenues.PrintCode,ISNULL(qAllMenues.ButtonCode,qAllMenues.MenueDesc))   " +
"+ ISNULL(' ' + tBuffetMenueSold.TextEntered,'')" + ";";
        }
        /// <summary>
        /// Returns InvoiceUID for one invoice; an unknown ID returns no row.
        /// </summary>
        public string GetInvoiceGuid(long InvoiceId)
        {
            return "SELECT tInvoiceContact.InvoiceUID FROM tInvoiceContact WITH(NOLOCK) WHERE ID_Invoice=" + InvoiceId.ToString();
        }
        /// <summary>
        /// Runs two statements in one batch: the UPDATE raises PrintCount by one, counting NULL as
        /// 0, and the SELECT reads the new value. A NULL count yields 1 on the first print. For an
        /// unknown ID the UPDATE changes nothing and MAX over no rows is NULL, so the result is 0.
        /// </summary>
        public string IncreaseInvoicePrint(long InvoiceId)
        {
            return "UPDATE dbo.tInvoiceContact SET PrintCount=ISNULL(PrintCount,0)+1 WHERE ID_Invoice=" + InvoiceId.ToString()+
           "\nSELECT ISNULL(MAX(PrintCount),0) AS PrintCount FROM dbo.tInvoiceContact WHERE ID_Invoice=" + InvoiceId.ToString();
        }
        /// <summary>
        /// Returns the summed payment amount per category for one invoice. Categories with the same
        /// description are merged, because grouping is by PaymentCategoryDesc.
        /// </summary>
        public string InvoicePayments(long InvoiceId)
        {
            return "SELECT Sum(tInvoiceContactPayments.amount) AS PaymentAmount, tContactPaymentCategory.PaymentCategoryDesc "+
            "FROM (tInvoiceContactPayments INNER JOIN tInvoiceContact ON tInvoiceContactPayments.ID_InvoiceContact = tInvoiceContact.ID_InvoiceContact) INNER JOIN tContactPaymentCategory ON tInvoiceContactPayments.ID_ContactPaymentCategory = tContactPaymentCategory.ID_ContactPaymentCategory " +
            "WHERE (((tInvoiceContact.ID_Invoice)=" + InvoiceId.ToString()+ ")) GROUP BY tContactPaymentCategory.PaymentCategoryDesc;";
             }
        /// <summary>
        /// Returns one row per tax rate with gross, tax and net sums for the invoice's sold lines.
        /// Lines are matched to the AllItems subquery on both SoldType and ID_BuffetMenue. For
        /// gross 12.00 at tax 20, net is 12/1.2, which is 10.00, and tax is 2.00. Here rounding
        /// happens after summing, while InvoicePrint rounds NetPrice per line first, so the two
        /// totals can differ by a cent.
        /// </summary>
        public string InvoiceTax(long InvoiceId)
        {
            return "SELECT Sum(tBuffetMenueSold.spprice) AS GrossAmount, qAllMenues.Tax, ROUND(Sum(([spprice]-[spprice]/(1+Convert(money,[tax])/100))),2) AS TaxAmount, ROUND(Sum(([spprice]/(1+Convert(money,[tax])/100))),2) AS NetAmount "+
            "FROM tBuffetMenueSold INNER JOIN (" + AllItems(false,false,"0",false)+ ")  AS qAllMenues ON (tBuffetMenueSold.SoldType = qAllMenues.Selltype) AND (tBuffetMenueSold.ID_BuffetMenue = qAllMenues.ID_BuffetMenue) "+
            "WHERE (((tBuffetMenueSold.ID_Invoice)=" + InvoiceId.ToString() + ")) GROUP BY qAllMenues.tax;";
        }
    }
}
