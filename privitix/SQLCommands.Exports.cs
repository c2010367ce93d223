/*
 * Builds T-SQL batches as strings for exporting sold items, importing web-shop order lines into
 * the open-table list, cleaning the to-do board, dashboard totals, per-user time tracking and
 * delivery notes; only DeliveryNoteHeaderRow runs its own query, and every other member returns
 * text for a caller to execute. Values from GlobalVars.Setting, such as DayCloseDelay, POS,
 * DecimalPlaces and DatabaseUser, are written straight into the text.
 * GlobalVars.Billing.SaleCounter is shared state that the two web-shop import methods may
 * increment. Order matters: the two-step export must be followed by its commit call, and
 * delivery-note product statements only work after the header statements in the same batch.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using privitix.classes;
using privitix.classes.entity;
using System.Windows.Forms;
using System.Dynamic;

using System.Data.SqlClient;
using touchme;
using Newtonsoft.Json;
using System.Web;


namespace privitix
{
    public partial class SQLCommands
    {
        /// <summary>
        /// Returns one batch: a SELECT that sums sold rows not yet marked for this export, then an
        /// UPDATE that stamps those rows' note with the marker and the current time, so the next
        /// call skips them. The business date shifts solddate back by DayCloseDelay minutes; with a
        /// delay of 240, a sale at 02:30 counts for the previous day. Price is the unit gross
        /// price, e.g. 10.00 at tax 19 gives 11.90.
        /// </summary>
        public string NectadayCloseExport()
        {
            string sql = @"DECLARE @MaxInvoiceNr bigint;

SELECT @MaxInvoiceNr = CONVERT(bigint, SettingValue) FROM dbo.tOfflinePosSettings WHERE OfflineSettingKey = 'MaxInvoiceNr';

SELECT CONVERT(DATETIME, CONVERT(Date, DATEADD(minute,-" + GlobalVars.Setting.DayCloseDelay.ToString() + @", tBuffetMenueSold.[solddate]))) AS Datum,tBuffetMenue.ID_Contact AS Kassennummer, ID_SoldCategory, ISNULL(tBuffetMenue.DispensingSystemCode,tBUffetMenue.PLU) AS PLU,
SUM(tBuffetMenueSold.pieces) AS Pieces, SUM(spprice) AS Umsatz, ROUND(tBuffetMenue.price * (1.00 + CONVERT(money, tax) / 100), 2) AS Price, tBuffetMenue.tax AS Tax
FROM[dbo].[tBuffetMenueSold] 
INNER JOIN dbo.tBuffetMenue 
ON tBuffetMenue.ID_BuffetMenue = tBuffetMenueSold.ID_BuffetMenue
WHERE
tBuffetMenueSold.ID_Online IS NULL
AND(note is null or NOT note like '%ExportedToNecta%')
";
            // A POS setting of "0" means all registers; any other value is used as the contents of
            // an IN list.
            if (GlobalVars.Setting.POS != "0")
            {
                sql += "AND ID_ContactPos IN (" + GlobalVars.Setting.POS + ")\n ";
            }
            sql += "GROUP BY CONVERT(Date, DATEADD(minute,-" + GlobalVars.Setting.DayCloseDelay.ToString() + @", tBuffetMenueSold.[solddate])), tBuffetMenue.ID_Contact, ID_SoldCategory,
ISNULL(tBuffetMenue.DispensingSystemCode,tBUffetMenue.PLU), tBuffetMenue.price * (1.00 + CONVERT(money, tax) / 100), tBuffetMenue.tax; 

";
            sql += @"UPDATE [tBuffetMenueSold]
SET note = ISNULL(note + ' ', '') + 'ExportedToNecta: ' + CONVERT(nvarchar(20), GETDATE(), 120)
FROM [dbo].[tBuffetMenueSold] 
INNER JOIN dbo.tBuffetMenue 
ON tBuffetMenue.ID_BuffetMenue = tBuffetMenueSold.ID_BuffetMenue
WHERE tBuffetMenueSold.ID_Online IS NULL
AND (note is null or NOT note like '%ExportedToNecta%')
";

            // The same POS filter is added to the UPDATE so it marks the same set of rows that the
            // SELECT returned.
            if (GlobalVars.Setting.POS != "0")
            {
                sql += "AND ID_ContactPos IN (" + GlobalVars.Setting.POS + ")\n ";
            }
            return sql;
        }


        /// <summary>
        /// Returns sold rows from the last 14 days that lack the export marker, grouped per invoice
        /// and sold time. NetTotal divides the gross sum by 1 + tax/100, so 11.90 at tax 19 gives
        /// 10.00. Nothing is marked here; EinkaufsberaterCommitTransfer does that after the
        /// transfer.
        /// </summary>
        public string EinkaufsberaterExport()
        {
            string sql = @"DECLARE @MaxInvoiceNr bigint;

SELECT @MaxInvoiceNr = CONVERT(bigint, SettingValue) FROM dbo.tOfflinePosSettings WHERE OfflineSettingKey = 'MaxInvoiceNr';

SELECT tBuffetMenueSold.ID_Invoice,solddate,tBuffetMenue.ID_Contact AS Kassennummer, ID_SoldCategory, ISNULL(tBUffetMenue.PLU,Menuenr) AS PLU,tBuffetMenue.MenueDesc,
SUM(tBuffetMenueSold.pieces) AS Pieces, SUM(spprice) AS GrossTotal, SUM(tBuffetMenueSold.spprice)/(1+convert(money,tBuffetMenue.Tax)/100) AS NetTotal, tBuffetMenue.tax AS Tax
FROM[dbo].[tBuffetMenueSold] 
INNER JOIN dbo.tBuffetMenue 
ON tBuffetMenue.ID_BuffetMenue = tBuffetMenueSold.ID_BuffetMenue
WHERE tBuffetMenueSold.SoldDate>GETDATE()-14
AND tBuffetMenueSold.ID_Online IS NULL
AND(note is null or NOT note like '%ExportedToEinkaufsberater%')
";
            sql += "GROUP BY tBuffetMenueSold.ID_Invoice,solddate, tBuffetMenue.ID_Contact, ID_SoldCategory,tBuffetMenue.MenueDesc,\nISNULL(tBUffetMenue.PLU,Menuenr), tBuffetMenue.price * (1.00 + CONVERT(money, tax) / 100), tBuffetMenue.tax; \n\n";
            return sql;
        }

        /// <summary>
        /// Returns two result sets, both ordered by ID_Invoice so a reader can walk them together:
        /// first the grouped sale lines, then the payments per invoice. PosNr is integer division
        /// of the bigint invoice number, so with MaxInvoiceNr 1000000 invoice 3000042 yields 3.
        /// Quantity takes the weight when it is set, otherwise pieces.
        /// </summary>
        public string EinkaufsberaterV2Export()
        {
            string sql = @"DECLARE @MaxInvoiceNr bigint;

SELECT @MaxInvoiceNr = CONVERT(bigint, SettingValue) FROM dbo.tOfflinePosSettings WHERE OfflineSettingKey = 'MaxInvoiceNr';

SELECT tBuffetMenueSold.ID_Invoice,tBuffetMenueSold.ID_Invoice/@MaxInvoiceNr AS PosNr,solddate,tBuffetMenue.ID_Contact AS Kassennummer, ID_SoldCategory, ISNULL(tBUffetMenue.PLU,Menuenr) AS PLU,tBuffetMenue.MenueDesc,tTables.TableDesc,tBuffetMenueSold.orderdate,
tBuffetCategory.ID_BuffetCategory ,tBuffetCategory.BuffetCategoryDesc,MainCategory.ID_BuffetCategory AS ID_MainCategory, MainCategory.BuffetCategoryDesc AS MainCategoryDesc,
SUM(ISNULL(tBuffetMenueSold.Weight, tBuffetMenueSold.pieces)) AS Quantity, SUM(spprice) AS GrossTotal, SUM(tBuffetMenueSold.spprice)/(1+convert(money,tBuffetMenue.Tax)/100) AS NetTotal, tBuffetMenue.tax AS Tax
FROM[dbo].[tBuffetMenueSold] 
INNER JOIN dbo.tBuffetMenue 
ON tBuffetMenue.ID_BuffetMenue = tBuffetMenueSold.ID_BuffetMenue
INNER JOIN  dbo.tBuffetCategory
ON tBuffetCategory.ID_BuffetCategory = tBuffetMenue.ID_BuffetCategory
INNER JOIN  dbo.tBuffetCategory AS MainCategory
ON tBuffetCategory.BuffetHierarchy.IsDescendantOf(MainCategory.BuffetHierarchy) = 1
AND MainCategory.BuffetHierarchy.GetLevel() = 1
INNER JOIN dbo.tInvoiceContact
ON tInvoiceContact.ID_Invoice=tBuffetMenueSold.ID_Invoice
LEFT JOIN dbo.tTables
ON tTables.ID_Table=tInvoiceContact.ID_Table
WHERE tBuffetMenueSold.SoldDate>GETDATE()-14
AND tBuffetMenueSold.ID_Online IS NULL
--AND(note is null or NOT note like '%ExportedToEinkaufsberater%')
";
            // Exclusion of rows already sent here rests only on ID_Online being NULL, which the
            // commit step sets.
            sql += @"GROUP BY tBuffetMenueSold.ID_Invoice,solddate, tBuffetMenue.ID_Contact, ID_SoldCategory,tBuffetMenue.MenueDesc,tTables.TableDesc,tBuffetMenueSold.orderdate,
ISNULL(tBUffetMenue.PLU,Menuenr), tBuffetMenue.price * (1.00 + CONVERT(money, tax) / 100), tBuffetMenue.tax, 

tBuffetCategory.ID_BuffetCategory ,tBuffetCategory.BuffetCategoryDesc,MainCategory.ID_BuffetCategory, MainCategory.BuffetCategoryDesc
ORDER BY tBuffetMenueSold.ID_Invoice;

";
            sql += @"SELECT tInvoiceContact.ID_Invoice,tInvoiceContactPayments.ID_ContactPaymentCategory,tContactPaymentCategory.PaymentCategoryDesc,tInvoiceContactPayments.amount
FROM dbo.tInvoiceContactPayments
INNER JOIN dbo.tInvoiceContact
ON tInvoiceContact.ID_InvoiceContact = tInvoiceContactPayments.ID_InvoiceContact
INNER JOIN dbo.tContactPaymentCategory
ON tContactPaymentCategory.ID_ContactPaymentCategory = tInvoiceContactPayments.ID_ContactPaymentCategory
WHERE tInvoiceContact.InvoiceDate > GETDATE() - 14
AND tInvoiceContactPayments.ID_Online IS NULL
ORDER BY ID_Invoice;";
            return sql;
        }

        /// <summary>
        /// Marks the given invoices as sent: both the sale lines and their payments get ID_Online
        /// set to today's date as an eight-digit year-month-day number. The sale lines also get the
        /// marker text that EinkaufsberaterExport filters on. Call it only with the invoice IDs
        /// that were actually transferred.
        /// </summary>
        public string EinkaufsberaterCommitTransfer(List<Int64> InvoiceIdList)
        {
            string sql = @"DECLARE @MaxInvoiceNr bigint;

UPDATE[dbo].[tBuffetMenueSold] 

SET ID_Online=" + DateTime.Now.ToString("yyyyMMdd") + @"
,note=ISNULL(note,'')+'ExportedToEinkaufsberater'
WHERE tBuffetMenueSold.ID_Invoice IN (" + String.Join(",", InvoiceIdList) + @");";

            sql += @"UPDATE dbo.tInvoiceContactPayments 

SET ID_Online=" + DateTime.Now.ToString("yyyyMMdd") + @"
FROM dbo.tInvoiceContactPayments 
INNER JOIN dbo.tInvoiceContact
ON tInvoiceContact.ID_InvoiceContact=tInvoiceContactPayments.ID_InvoiceContact
WHERE tInvoiceContact.ID_Invoice IN (" + String.Join(",", InvoiceIdList) + @");";

            return sql;
        }

        /// <summary>
        /// Three deletes run in this order. Status rows older than seven days whose open-table row
        /// no longer exists go first. Then come side-dish rows linked by IsSideDishFrom to the
        /// parent's SaleCounter, on the same table and contact, where a missing contact counts as
        /// 0. The parent rows go last, because the side-dish join needs the parents to still exist.
        /// </summary>
        public string TodoBoardCleanUp
        {
            get
            {
                return @"DELETE  dbo.tToDoStatus FROM dbo.tToDoStatus LEFT JOIN dbo.tOpenTables ON tOpenTables.ID_OpenTable = tToDoStatus.ID_OpenTable WHERE tOpenTables.ID_OpenTable IS NULL And tToDoStatus.mDate < GETDATE() - 7;
                        DELETE SideDish
                        FROM dbo.tToDoStatus INNER JOIN dbo.tOpenTables ON tOpenTables.ID_OpenTable = tToDoStatus.ID_OpenTable 
                        INNER JOIN dbo.tOpenTables AS SideDish ON SideDish.IsSideDishFrom = tOpenTables.SaleCounter AND SideDish.ID_Table = tOpenTables.ID_Table  AND ISNULL(SideDish.ID_Contact,0) = ISNULL(tOpenTables.ID_Contact,0)
                        WHERE tOpenTables.ID_BookingStatus = 91 AND tToDoStatus.ID_Status >= 2 ;
                        DELETE dbo.tOpenTables FROM dbo.tToDoStatus INNER JOIN dbo.tOpenTables ON tOpenTables.ID_OpenTable = tToDoStatus.ID_OpenTable WHERE tOpenTables.ID_BookingStatus = 91 AND tToDoStatus.ID_Status >= 2; ";
            }
        }

        /// <summary>
        /// Builds one INSERT into tOpenTables for a web-shop order line from a row with the columns
        /// read below. Area, table and chair are 0, SoldType is 'BM' and print count, course and
        /// category are 1. The caller runs the result.
        /// </summary>
        public string InsertWebShopToOpenTable(DataRow TourData)
        {
            Int64 SR = 0;
            string sql = @"INSERT INTO [dbo].[tOpenTables] ([ID_Area],[ID_Table],[ChairNumber],[ID_Contact],[ID_BuffetMenue],
                [orderdate] ,[pieces],[spprice] ,[weight],[SoldType],[PrintCount],[CourseNr],[UserName] ,[ID_SoldCategory],GUID,ProductionInfo,SaleCounter,IsSideDishFrom
            ,[GivenRebatePercentage])";
            sql += "VALUES (0,0,0," + Convert.ToInt64(TourData["ID_Contact"]).ToString();
            sql += ",";
            sql += Convert.ToInt64(TourData["ID_BuffetMenue"]).ToString();
            sql += ",";
            // The delivery date of the order is stored as the order date.
            sql += Utils.SQLDate(Convert.ToDateTime(TourData["DeliveryDate"]));//orderdate
            sql += "," + Utils.SQLNumber(Convert.ToDecimal(TourData["Pieces"]));//pieces
            // The gross total is rounded to the configured number of decimal places before it is
            // written.
            sql += "," + Utils.SQLNumber(Math.Round(Convert.ToDecimal(TourData["GrossPriceTotal"]), GlobalVars.Setting.DecimalPlaces));//spprice
            // Weight is optional: the column may be missing from the source table or hold DBNull,
            // and in both cases NULL is written.
            if (TourData.Table.Columns.Contains("weight") && !Convert.IsDBNull(TourData["weight"]))
            {
                sql += "," + Utils.SQLNumber(Math.Round(Convert.ToDecimal(TourData["weight"]), GlobalVars.Setting.DecimalPlaces));//weight
            }
            else
            {
                sql += ",null";//weight
            }
            sql += ",'BM',1,1," + Utils.SQLText(GlobalVars.Setting.DatabaseUser);//SoldType	PrintCount	CourseNr	UserName 
            sql += ",1,";
            // The GUID column gets the order number padded to twelve digits, e.g. order 123 gives
            // "00000000-0000-0000-0000-000000000123". The order number times 10000 becomes the
            // base for SaleCounter, so order 42 starts at 420000.
            if (!Convert.IsDBNull(TourData["OrderNumber"]))
            {
                Int64 ON = 0;
                // If the order number does not parse, ON stays 0, so the base for SaleCounter is
                // 0.
                Int64.TryParse(TourData["OrderNumber"].ToString(), out ON);
                sql += Utils.SQLText("00000000-0000-0000-0000-" + ON.ToString("000000000000")) + ",";
                SR = ON * 10000;
            }
            else
            {
                sql += "NULL,";
            }

            if (!Convert.IsDBNull(TourData["ProductionInfo"]))
            {
                sql += Utils.SQLText(TourData["ProductionInfo"].ToString()) + ",";
            }
            else
            {
                sql += "NULL,";//ProductionInfo
            }
            // With a source ID, SaleCounter is the base plus ParentSourceId when that is set and
            // non-zero, otherwise plus SourceId. Order 42 with SourceId 7 and no parent gives
            // 420007, and a child whose ParentSourceId is 7 also gives 420007.
            if (!Convert.IsDBNull(TourData["SourceId"]))
            {
                if (Convert.IsDBNull(TourData["ParentSourceId"]) || Convert.ToInt64(TourData["ParentSourceId"]) == 0)
                {
                    SR += Convert.ToInt64(TourData["SourceId"]);
                }
                else
                {
                    SR += Convert.ToInt64(TourData["ParentSourceId"]);
                }
                sql += SR.ToString() + ",";
            }
            else
            {
                // Without a source ID the shared GlobalVars.Billing.SaleCounter is pre-incremented
                // and its new value written, e.g. 41 becomes 42 both in memory and in the row.
                sql += ++GlobalVars.Billing.SaleCounter + ",";//SaleCounter
            }
            if (Convert.IsDBNull(TourData["ParentSourceId"]) || Convert.ToInt64(TourData["ParentSourceId"]) == 0)
            {
                sql += "NULL,";//ParentSR
            }
            else
            {
                sql += SR.ToString() + ",";//ParentSR
            }
            // The rebate share is stored as a fraction of the pre-rebate total, e.g. rebate 2 and
            // gross 8 give 0.2. The zero check avoids dividing by zero when both are 0.
            if (Convert.ToDecimal(TourData["GivenRebate"]) + Convert.ToDecimal(TourData["GrossPriceTotal"]) != 0)
            {
                sql += Utils.SQLNumber(Convert.ToDecimal(TourData["GivenRebate"]) / (Convert.ToDecimal(TourData["GivenRebate"]) + Convert.ToDecimal(TourData["GrossPriceTotal"]))) + ");\n";//GivenRebatePercentage
            }
            else
            {
                sql += "0);\n";//GivenRebatePercentage
            }
            return sql;
        }



        /// <summary>
        /// Works like InsertWebShopToOpenTable, but for a table booking. The given table ID fills
        /// both ID_Table and ID_TableOpened, the customer fills both ID_Contact and
        /// ID_PersonOpened, and ID_Sale is stored. There is no weight or GUID column.
        /// </summary>
        public string InsertTableBookingWebShopToOpenTable(int TableId, DateTime OrderDate, DataRow ItemData)
        {
            // SR has no order-number base here, so SaleCounter is the source or parent source ID
            // itself.
            Int64 SR = 0;
            string sql = @"INSERT INTO [dbo].[tOpenTables] ([ID_Area],[ID_Table],[ID_TableOpened],[ChairNumber],[ID_Contact],[ID_PersonOpened],[ID_BuffetMenue],
                [orderdate] ,[pieces],[spprice] ,[SoldType],[PrintCount],[CourseNr],[UserName] ,[ID_SoldCategory],ProductionInfo,SaleCounter,IsSideDishFrom
            ,[GivenRebatePercentage],[ID_Sale])";
            sql += "VALUES (0," + TableId.ToString() + "," + TableId.ToString() + ",0,";
            if (!Convert.IsDBNull(ItemData["ID_Customer"]))
            {
                sql += Convert.ToInt64(ItemData["ID_Customer"]).ToString() + "," + Convert.ToInt64(ItemData["ID_Customer"]).ToString();
            }
            else
            {
                sql += "NULL,NULL";
            }
            sql += ",";
            sql += Convert.ToInt64(ItemData["ID_BuffetMenue"]).ToString();
            sql += ",";
            sql += Utils.SQLDate(OrderDate);//orderdate
            sql += "," + Utils.SQLNumber(Convert.ToDecimal(ItemData["Pieces"]));//pieces
            sql += "," + Utils.SQLNumber(Math.Round(Convert.ToDecimal(ItemData["GrossPriceTotal"]), GlobalVars.Setting.DecimalPlaces));//spprice

            sql += ",'BM',1,1," + Utils.SQLText(GlobalVars.Setting.DatabaseUser);//SoldType	PrintCount	CourseNr	UserName 
            sql += ",1,";

            if (!Convert.IsDBNull(ItemData["ProductionInfo"]))
            {
                sql += Utils.SQLText(ItemData["ProductionInfo"].ToString()) + ",";
            }
            else
            {
                sql += "NULL,";//ProductionInfo
            }
            if (!Convert.IsDBNull(ItemData["SourceId"]))
            {
                if (Convert.IsDBNull(ItemData["ParentSourceId"]) || Convert.ToInt64(ItemData["ParentSourceId"]) == 0)
                {
                    SR += Convert.ToInt64(ItemData["SourceId"]);
                }
                else
                {
                    SR += Convert.ToInt64(ItemData["ParentSourceId"]);
                }
                sql += SR.ToString() + ",";
            }
            else
            {
                // The same shared counter fallback as in InsertWebShopToOpenTable applies,
                // including the increment of GlobalVars.Billing.SaleCounter.
                sql += ++GlobalVars.Billing.SaleCounter + ",";//SaleCounter
            }
            if (Convert.IsDBNull(ItemData["ParentSourceId"]) || Convert.ToInt64(ItemData["ParentSourceId"]) == 0)
            {
                sql += "NULL,";//ParentSR
            }
            else
            {
                sql += SR.ToString() + ",";//ParentSR
            }
            if (Convert.ToDecimal(ItemData["GivenRebate"]) + Convert.ToDecimal(ItemData["GrossPriceTotal"]) != 0)
            {
                sql += Utils.SQLNumber(Convert.ToDecimal(ItemData["GivenRebate"]) / (Convert.ToDecimal(ItemData["GivenRebate"]) + Convert.ToDecimal(ItemData["GrossPriceTotal"]))); //GivenRebatePercentage
            }
            else
            {
                sql += "0";//GivenRebatePercentage
            }
            if(Convert.IsDBNull(ItemData["ID_Sale"]))
            {
                sql += ",null";
            }
            else
            {
                sql += "," + Convert.ToInt64(ItemData["ID_Sale"]).ToString();
            }
            sql+= ");\n";
            return sql;
        }

        /// <summary>
        /// Returns two result sets of totals: closed sales since the current business day began,
        /// and everything currently in tOpenTables with no date filter.
        /// </summary>
        public string TotalMessage()
        {
            // The hour columns compare only the hour of day, not the date. At 14:xx, TotalThisHour
            // sums hour 14 and TotalLastHour sums rows whose hour is 13 or 15.
            string sql = @"SELECT SUM(spprice) AS Total,SUM(pieces) AS Pieces,
            CONVERT(nvarchar(10),MIN(solddate),108) AS FirstInvoice,CONVERT(nvarchar(10),MAX(solddate),108) AS LastInvoice,
            SUM(Weight) AS Weight,COUNT(DISTINCT ID_Invoice) AS InvoiceCount,
            SUM(CASE WHEN ABS(DATEPART(hour,solddate)-DATEPART(hour,getdate()))=1 THEN spprice Else 0 END) AS TotalLastHour,
            SUM(CASE WHEN(DATEPART(hour, solddate) - DATEPART(hour, getdate())) = 0 THEN spprice Else 0 END) AS TotalThisHour  
            FROM tBuffetMenueSold WITH (NOLOCK) WHERE solddate>";
            // The business day starts DayCloseDelay minutes after midnight. With a delay of 240 at
            // 02:00, today 04:00 is still ahead, so the cutoff is yesterday 04:00; at 10:00 it is
            // today 04:00.
            if (DateTime.Today.AddMinutes(GlobalVars.Setting.DayCloseDelay) > DateTime.Now)
            {
                sql += Utils.SQLDate(DateTime.Today.AddDays(-1).AddMinutes(GlobalVars.Setting.DayCloseDelay));
            }
            else
            {
                sql += Utils.SQLDate(DateTime.Today.AddMinutes(GlobalVars.Setting.DayCloseDelay));
            }

            // The open-table count counts distinct contact and table pairs, with a missing contact
            // treated as 0.
            sql += @";
            SELECT ISNULL(SUM(spprice),0) AS Total,ISNULL(SUM(pieces),0) AS Pieces,
            CONVERT(nvarchar(10),MIN(orderdate),108) AS FirstInvoice,CONVERT(nvarchar(10),MAX(orderdate),108) AS LastInvoice,
            SUM(Weight) AS Weight,COUNT(DISTINCT CONVERT(varchar(10),ISNULL(ID_Contact,0))+'_'+CONVERT(varchar(10),ID_Table)) AS TableCount,
            SUM(CASE WHEN ABS(DATEPART(hour,orderdate)-DATEPART(hour,getdate()))=1 THEN spprice Else 0 END) AS TotalLastHour,
            SUM(CASE WHEN(DATEPART(hour, orderdate) - DATEPART(hour, getdate())) = 0 THEN spprice Else 0 END) AS TotalThisHour  
            FROM tOpenTables WITH (NOLOCK) ; ";

            return sql;
        }




        /// <summary>
        /// Returns an empty string when no user is set (UserId 0), so callers must handle an empty
        /// batch.
        /// </summary>
        public string TrackUserTime
        {
            get
            {
                if (GlobalVars.Setting.UserId == 0)
                {
                    return "";
                }

                string sql;

                // TrackDay is the date of now minus DayCloseDelay, so with a delay of 240 a call
                // at 02:30 still belongs to the previous day.
                sql = @"DECLARE @ID_User int=" + GlobalVars.Setting.UserId.ToString() + @";
                DECLARE @Trackday datetime=" + Utils.SQLDate(DateTime.Now.AddMinutes(-GlobalVars.Setting.DayCloseDelay).Date) + @"

                SET NOCOUNT OFF;
	
	                UPDATE [dbo].[tUserTimeTracking]
	                SET TrackEnd=GETDATE(),TrackCount=TrackCount+1,ID_Online=NULL
	                FROM [dbo].[tUserTimeTracking]
	                WHERE ID_User=@ID_User AND TrackDay=@Trackday;

	                IF @@ROWCOUNT=0
		                INSERT INTO dbo.tUserTimeTracking (ID_User,TrackDay,TrackStart,TrackEnd,TrackCount)
		                SELECT @ID_User,@Trackday,GETDATE(),GETDATE(),1;";

                return sql;
            }
        }


        /// <summary>
        /// Finds the highest delivery number inside the inclusive range from FirstInvoiceNumber to
        /// LastInvoiceNumber; MAXNR is NULL when none exists yet.
        /// </summary>
        public string NextDeliveryNoteNumber
        {
            get
            {
                return "SELECT MAX(ID_Delivery) AS MAXNR FROM dbo.tDeliveryNote WHERE ID_Delivery>=" + GlobalVars.Setting.FirstInvoiceNumber.ToString() + " AND ID_Delivery<=" + GlobalVars.Setting.LastInvoiceNumber.ToString();
            }
        }

        /// <summary>
        /// Uses the open range between POSNR times MaxInvoiceNumber and the next multiple. With
        /// POSNR 3 and 1000000, that is numbers above 3000000 and below 4000000.
        /// </summary>
        public string LastDeliveryNumber
        {
            get
            {
                return "SELECT MAX(ID_Delivery) AS MAXNR FROM dbo.tDeliveryNote WHERE ID_Delivery> " + (GlobalVars.Setting.POSNR * GlobalVars.Setting.MaxInvoiceNumber).ToString() + " AND ID_Delivery<" + ((GlobalVars.Setting.POSNR + 1) * GlobalVars.Setting.MaxInvoiceNumber).ToString();
            }
        }

        public string DeliveryNoteHeader(Int64 ID_Delivery, int ID_Person)
        {
            try
            {
                StringBuilder sb = new StringBuilder();

                sb.Append("DECLARE @ID_DeliveryNote int,@ID_Delivery bigint=" + ID_Delivery.ToString() + ",@ID_Person int=" + ID_Person.ToString() + ";\n");

                sb.Append("\n--delivery note header\nINSERT INTO dbo.tDeliveryNote (ID_Delivery,ID_Contact,ID_Person,cUser) ");
                sb.Append("\nSELECT " + ID_Delivery.ToString() + "," + GlobalVars.Setting.RestaurantId.ToString() + ",@ID_Person," + Utils.SQLText(GlobalVars.Setting.DatabaseUser) + ";\n");
                sb.Append("SELECT @ID_DeliveryNote=ID_DeliveryNote FROM dbo.tDeliveryNote WHERE ID_Delivery=" + ID_Delivery.ToString() + " AND ID_Contact=" + GlobalVars.Setting.RestaurantId.ToString() + ";\n");

                sb.Append("SELECT @ID_DeliveryNote AS ID_DeliveryNote;\n");
                return sb.ToString();
           }
            catch (Exception ex)
            {
                Log.LogError(ex, "SQLCommands.DeliveryNoteHeader", true);
                // On failure the returned text raises a severity-16 error, so executing the batch
                // fails instead of writing a partial note.
                return "\nraiserror('DeliveryNoteHeader FAILED',16,1,1);";
            }
        }

        public string DeliveryNoteProduct(CartItem Item)
        {
            try
            {

                StringBuilder sb = new StringBuilder();
                sb.Append("\nINSERT INTO tBuffetMenueDeliveryNote(ID_DeliveryNote, ID_BuffetMenue, pieces, weight, spprice, TextEntered, ProductionInfo)");
                sb.Append("\nSELECT @ID_DeliveryNote," + Item.ID_Sell.ToString() + ","); 
                // For weighed items Item.Pieces holds the weight. Pieces becomes its sign, so 0.75
                // gives 1 and -0.5 gives -1, while the weight column keeps the amount.
                if (Item.EnterWeight)
                {
                    sb.Append(Math.Sign(Item.Pieces).ToString("0") + ",");
                    sb.Append(Utils.SQLNumber(Item.Pieces)+",");
                }
                else
                {
                    sb.Append(Utils.SQLNumber(Item.Pieces) + ",NULL,");
                }

                sb.Append(Utils.SQLNumber(Item.Total)+",");
                sb.Append(Utils.SQLText(Item.TextEntered) + ",");
                sb.Append(Utils.SQLText(Item.ProductionInfo));

                return sb.ToString();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "SQLCommands.DeliveryNoteProduct", true);
                return "\nraiserror('DeliveryNoteProduct FAILED',16,1,1);";
            }

        }


        /// <summary>
        /// Runs its own query on WBVSQLConnection and returns the first header row joined with the
        /// person's contact data. It returns null when no note matches or after logging an
        /// exception.
        /// </summary>
        public DataRow DeliveryNoteHeaderRow(Int64 DeliveryId)
        {
            try
            {
                SqlDataAdapter sqlDataAdapter = new System.Data.SqlClient.SqlDataAdapter(new SqlCommand(@"
SELECT IdentityNr,PersonalNr,tDeliveryNote.ID_Person,tContactEmployeeGroup.ContactCode AS ContactCode,tDeliveryNote.ID_Delivery,tDeliveryNote.DeliveryDate,tDeliveryNote.ID_DeliveryNote,tContactEmployeeGroup.Street AS Street,tContactEmployeeGroup.PostalCode AS PostalCode,tContactEmployeeGroup.City AS City,tContactEmployeeGroup.Country,tContactEmployeeGroup.CompanyName AS CompanyName,tContactEmployeeGroup.VATId AS VATId,tContactEmployeeGroup.FirstName AS FirstName,tContactEmployeeGroup.LastName AS LastName,tContactEmployeeGroup.Telefon,tContactEmployeeGroup.Mobile,tContactEmployeeGroup.Email  ,tContactEmployeeGroup.ContactNote 
FROM tDeliveryNote WITH (NOLOCK)  
INNER JOIN tContactEmployeeGroup WITH (NOLOCK)  ON tDeliveryNote.ID_Person=tContactEmployeeGroup.ID_Contact
WHERE (tDeliveryNote.ID_Delivery=" + DeliveryId.ToString() + ")", GlobalVars.DataBase.WBVSQLConnection));

                DataTable dt = new DataTable();
                sqlDataAdapter.Fill(dt);
                if (dt.Rows.Count > 0)
                {
                    return dt.Rows[0];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "SQLCommands.DeliveryNoteHeaderRow", true);
                return null;
            }
        }



        /// <summary>
        /// Returns the printable lines of one delivery note. The display text is PrintCode, else
        /// ButtonCode, else MenueDesc, plus any entered text. Grouping includes the unit price
        /// spprice/pieces, so one article sold at two prices prints as two lines. The
        /// pieces&lt;&gt;0 filter keeps zero rows out of that division. Lines are ordered by
        /// category hierarchy, then display text.
        /// </summary>
        public string DeliveryPrint(Int64 DeliveryId)
        {
            return @"SELECT 
ISNULL(qAllMenues.PrintCode,ISNULL(qAllMenues.ButtonCode,qAllMenues.MenueDesc))   + ISNULL(' ' + tBuffetMenueDeliveryNote.TextEntered,'') AS MenueDesc,qAllMenues.EnterWeight, qAllMenues.tax,qAllMenues.ID_Unit,qAllMenues.price AS NetListPrice,ROUND(qAllMenues.price*(1+Convert(money,tax)/100),2) AS GrossListPrice,
qAllMenues.ID_BuffetMenue,tBuffetMenueDeliveryNote.TextEntered,tBuffetMenueDeliveryNote.ProductionInfo,
sum(tBuffetMenueDeliveryNote.spprice) AS spprice, SUM(tBuffetMenueDeliveryNote.pieces) AS pieces,
SUM(tBuffetMenueDeliveryNote.weight) AS weight,
SUM(ROUND(tBuffetMenueDeliveryNote.spprice/(1+CONVERT(money,qAllMenues.tax)/100.00),2)) AS NetPrice
FROM (tBuffetMenueDeliveryNote WITH (NOLOCK) INNER JOIN  tBuffetMenue   AS  qAllMenues WITH (NOLOCK)
ON  (tBuffetMenueDeliveryNote.ID_BuffetMenue = qAllMenues.ID_BuffetMenue))
 INNER JOIN dbo.tBuffetCategory WITH (NOLOCK)  ON qAllMenues.ID_BuffetCategory=tBuffetCategory.ID_BuffetCategory
INNER JOIN tDeliveryNote WITH (NOLOCK)  
ON tBuffetMenueDeliveryNote.ID_DeliveryNote = tDeliveryNote.ID_DeliveryNote
WHERE tDeliveryNote.ID_Delivery=" + DeliveryId.ToString() + @" AND tBuffetMenueDeliveryNote.pieces<>0
GROUP BY  tDeliveryNote.DeliveryDate, tDeliveryNote.ID_Delivery,tBuffetCategory.BuffetHierarchy,qAllMenues.ID_BuffetMenue,tBuffetMenueDeliveryNote.TextEntered,tBuffetMenueDeliveryNote.ProductionInfo, 
ISNULL(qAllMenues.PrintCode,ISNULL(qAllMenues.ButtonCode,qAllMenues.MenueDesc))  + ISNULL(' ' + tBuffetMenueDeliveryNote.TextEntered,'') , qAllMenues.tax,qAllMenues.EnterWeight,qAllMenues.ID_Unit,tBuffetMenueDeliveryNote.spprice/tBuffetMenueDeliveryNote.pieces,qAllMenues.price,ROUND(qAllMenues.price*(1+Convert(money,tax)/100),2)
ORDER BY tBuffetCategory.BuffetHierarchy,ISNULL(qAllMenues.PrintCode,ISNULL(qAllMenues.ButtonCode,qAllMenues.MenueDesc))   + ISNULL(' ' + tBuffetMenueDeliveryNote.TextEntered,'');";
        }
    }
}
