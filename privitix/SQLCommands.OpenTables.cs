/*
 * Builds T-SQL command text for open tables, meaning orders held in tOpenTables against a table, a
 * chair or a customer until they are billed. Nearly every member returns a string with its values
 * concatenated in, which the caller must execute. The exceptions are OpenTableCount and
 * DistinctOpenTableCount, which run their query at once on GlobalVars.DataBase.WBVSQLConnection.
 * The output also depends on GlobalVars settings read at call time, such as the POS list, POSNR,
 * MaxInvoiceNumber and MaxLockTime. CancelInvoiceToTable reverses a billed invoice and puts its
 * items back on a table, and the lock members stamp or clear tOpens rows for this POS.
 */
using privitix.classes;
using privitix.classes.entity;
using System;
using System.Linq;
using System.Text;
using privitix.classes.entity;
using privitix.classes;
using System.Data.SqlClient;

namespace privitix
{
    public partial class SQLCommands 
    {
        /// <summary>
        /// Returns one batch that cancels invoice ID_Invoice with a counter-invoice and reopens its
        /// items on the original table or person. The new invoice number is read from
        /// GlobalVars.Billing.NextInvoiceNumber; nothing here advances that number.
        /// </summary>
        public string CancelInvoiceToTable(long ID_Invoice,string UserName) 
        {
            // Doubles apostrophes so the name can sit inside single-quoted SQL literals, and turns
            // null into an empty name.
            string SafeUserName = (UserName ?? string.Empty).Replace("'", "''");
            // The header fills its placeholders at the return statement and reads the original
            // invoice's table, person, contact and chair. It takes the RunningTotal of the newest
            // tInvoiceContact row and subtracts this invoice's summed spprice: a total of 500
            // minus items worth 120 gives 380 for the cancel row. If the invoice has no sold rows,
            // SUM yields NULL and so does @RunningTotal. A user name longer than 30 characters is
            // cut short in @DBUSER.
            string sSQLComand = @"DECLARE @ID_Invoice bigint=<ID_Invoice/>;
DECLARE @ID_InvoiceCancel bigint=<ID_InvoiceCancel/>;
DECLARE @ID_InvoiceStatus int=<ID_InvoiceStatus/>;
DECLARE @DBUSER nvarchar(30)='<DBUSER/>';

DECLARE @ID_Table int;
DECLARE @ID_Area int;
DECLARE @ChairNumber int;
DECLARE @ID_Person int;
DECLARE @ID_InvoiceContact int;
DECLARE @ID_InvoiceContactCancel int;
DECLARE @SaleNr bigint;
DECLARE @PreviousID_Invoice bigint,@RunningTotal money;

SELECT @ID_Table=ID_Table,@ID_Person=ID_Person,@ID_InvoiceContact=ID_InvoiceContact,@ChairNumber=ChairNumber FROM dbo.tInvoiceContact WHERE ID_Invoice=@ID_Invoice;
SELECT @ID_Area=ID_Area FROM dbo.tTables WHERE ID_Table=@ID_Table;

SET @ID_Area=ISNULL(@ID_Area,0);
SET @ID_Table=ISNULL(@ID_Table,0);
SELECT TOP 1 @PreviousID_Invoice =ID_Invoice,@RunningTotal=ISNULL(RunningTotal,0) FROM dbo.tInvoiceContact ORDER BY ID_InvoiceContact DESC;
SELECT @RunningTotal=@RunningTotal-SUM(spprice) FROM dbo.tBuffetMenueSold WHERE ID_Invoice=@ID_Invoice;
";
        
            // When a cancel table is configured, an invoice that had neither a table nor a person
            // is moved onto that table and its area. Without this setting, such an invoice fails
            // the IF below and the batch changes nothing.
            if (GlobalVars.Setting.InvoiceCancelTableId > 0)
            {
                sSQLComand = sSQLComand + @"
IF NOT (ISNULL(@ID_Table,0)<>0 OR ISNULL(@ID_Person,0)<>0)
BEGIN
SET @ID_Table=" + GlobalVars.Setting.InvoiceCancelTableId.ToString() + @";
SELECT @ID_Area=ID_Area FROM dbo.tTables WHERE ID_Table=@ID_Table;
END";    
            }

            // In one transaction, the batch marks the original as canceled, adds the cancel
            // invoice contact and inserts negated copies of every sold row. Those copies get
            // SaleNr -1, and their ID_Online holds the original ID_BuffetSold. All -1 rows are
            // then numbered on from the current maximum, so 1040 plus three rows gives 1041 to
            // 1043. The batch then redirects side-dish links to the new parents' SaleNr, which
            // must run after numbering. It clears ID_Online on the originals, negates the payments
            // and copies the original items into tOpenTables. Any error rolls back and is
            // re-raised at severity 16.
            sSQLComand = sSQLComand + @"
IF (ISNULL(@ID_Table,0)<>0 OR ISNULL(@ID_Person,0)<>0)
BEGIN	
BEGIN TRY
BEGIN TRAN
 UPDATE dbo.tInvoiceContact  SET CanceledAt=GETDATE(),CanceledBy='" + SafeUserName + @"' WHERE ID_invoice=" + ID_Invoice.ToString() + @";
	INSERT INTO dbo.tInvoiceContact (ID_Invoice, ID_Contact, ID_Person, ID_Table, InvoiceDate, cUSer, ChairNumber,ID_InvoiceStatus,RunningTotal,PreviousID_Invoice)
	SELECT @ID_InvoiceCancel,ID_Contact,@ID_Person,@ID_Table,GETDATE(),@DBUSER,ChairNumber, 
    @ID_InvoiceStatus,@RunningTotal,@PreviousID_Invoice 
	FROM dbo.tInvoiceContact 
	WHERE ID_Invoice=@ID_Invoice;

	SELECT @ID_InvoiceContactCancel = ID_InvoiceContact
	FROM dbo.tInvoiceContact 
	WHERE ID_Invoice=@ID_InvoiceCancel;

	INSERT INTO dbo.tBuffetMenueSold(ID_BuffetMenue, orderdate, ID_Table, ID_Person, solddate, pieces, ID_Invoice, SaleNr, 
	note, spprice, ID_SoldCategory, ID_Online, SoldType,  IsSideDishFrom,Weight,Tare,TextEntered,ProductionInfo,GivenRebatePercentage)
	SELECT ID_BuffetMenue, orderdate, ID_Table, ID_Person,GETDATE() AS solddate, -pieces, @ID_InvoiceCancel, -1 --SaleNr
	, 'STORNO auf Tisch', -spprice, " + (93).ToString() + @", ID_BuffetSold, SoldType,  IsSideDishFrom,-Weight,-Tare,TextEntered,ProductionInfo,ISNULL(GivenRebatePercentage,0)
	FROM dbo.tBuffetMenueSold 
	WHERE ID_Invoice=@ID_Invoice
	ORDER BY ID_BuffetSold;
	
	SELECT @SaleNr=ISNULL(MAX(SaleNr),-1) FROM dbo.tBuffetMenueSold;
	IF @SaleNr=-1
		SET @SaleNr=0;

	UPDATE tBuffetMenueSold Set SaleNr=C.SaleNr
	FROM tBuffetMenueSold
	INNER JOIN (
	SELECT C.ID_BuffetSold,C.ID_Invoice,C.orderdate,C.SoldType,C.ID_BuffetMenue,C.IsSideDishFrom,@SaleNr+ROW_NUMBER() OVER (ORDER BY C.ID_Invoice,convert(datetime2(0),orderdate),C.SoldType,C.ID_BuffetMenue,C.IsSideDishFrom) AS SaleNr
	FROM
	(SELECT ID_BuffetSold,ID_Invoice,orderdate,SoldType,ID_BuffetMenue,IsSideDishFrom
	FROM  dbo.tBuffetMenueSold
	WHERE SaleNr=-1
	GROUP BY  ID_BuffetSold,ID_Invoice,orderdate,SoldType,ID_BuffetMenue,IsSideDishFrom) C)
	AS C
	ON C.ID_Invoice=tBuffetMenueSold.ID_Invoice
	AND C.ID_BuffetSold=tBuffetMenueSold.ID_BuffetSold
	
	UPDATE NewSideSold
	SET IsSideDishFrom=NewSideSoldParent.SaleNr
	  FROM [dbo].[tBuffetMenueSold]
	  INNER JOIN [dbo].[tBuffetMenueSold] AS NewSideSold
	  ON tBUffetMenueSold.IsSideDishFrom=NewSideSold.IsSideDishFrom
	  INNER JOIN [dbo].[tBuffetMenueSold] AS SideSoldParent
	  ON tBUffetMenueSold.IsSideDishFrom=SideSoldParent.SaleNr
	  INNER JOIN [dbo].[tBuffetMenueSold] AS NewSideSoldParent
	  ON SideSoldParent.ID_BuffetSold=NewSideSoldParent.ID_Online  
	  WHERE [tBuffetMenueSold].IsSideDishFrom>0
	  AND [tBuffetMenueSold].ID_Invoice=@ID_Invoice
	  AND NewSideSold.ID_Invoice=@ID_InvoiceCancel
	  AND SideSoldParent.ID_Invoice=@ID_Invoice
	  AND NewSideSoldParent.ID_Invoice=@ID_InvoiceCancel;
    --SET ID_Online NULL to be transfered
    UPDATE tBuffetMenueSold Set ID_Online=NULL  WHERE ID_Invoice=@ID_Invoice AND ID_Online>=0;
  

	INSERT [dbo].[tInvoiceContactPayments] ( ID_InvoiceContact, ID_ContactPaymentCategory, amount, discount)
	SELECT @ID_InvoiceContactCancel,ID_ContactPaymentCategory,-amount, -discount
	FROM dbo.tInvoiceContactPayments
	WHERE ID_InvoiceContact=@ID_InvoiceContact;

	INSERT INTO dbo.tOpenTables (ID_Area, ID_Table, ID_BuffetMenue, orderdate, pieces, spprice, SoldType, UserName, SaleCounter, IsSideDishFrom, ChairNumber, ID_SoldCategory,  IsCancel, ID_Contact,Weight,TextEntered,ProductionInfo,GivenRebatePercentage)
	SELECT @ID_Area,@ID_Table,ID_BuffetMenue,orderdate,pieces,spprice,SoldType,@DBUSER,ISNULL(-IsSideDishFrom,-SaleNr),-IsSideDishFrom,@ChairNumber,ID_SoldCategory,0,@ID_Person,Weight,TextEntered,ProductionInfo,ISNULL(GivenRebatePercentage,0)
	FROM dbo.tBuffetMenueSold
	WHERE ID_Invoice=@ID_Invoice;

	IF @@TRANCOUNT>0
		COMMIT TRAN
END TRY
BEGIN CATCH
	DECLARE @ERROR_MSG nvarchar(max),@ERROR_NR bigint;
	SELECT @ERROR_MSG=ERROR_MESSAGE(),@ERROR_NR=ERROR_NUMBER();
	IF @@TRANCOUNT>0
	BEGIN
		ROLLBACK TRAN
	END 
	RAISERROR (@ERROR_MSG,16,1);

END CATCH

END";
            // Fills the header placeholders: @ID_InvoiceStatus is 9 in training mode and 0
            // otherwise.
            return sSQLComand.Replace("<DBUSER/>", SafeUserName).Replace("<ID_Invoice/>", ID_Invoice.ToString()).Replace("<ID_InvoiceCancel/>", GlobalVars.Billing.NextInvoiceNumber.ToString()).Replace("<ID_InvoiceStatus/>", GlobalVars.Setting.TrainingModeIsActive ? "9" : "0");
        }

        /// <summary>
        /// Unions buffet menus (own category, 'BM'), meals (category -1, 'M') and open-table meals
        /// (category 100000000, 'M'). Sorting by category puts meals first and open-table meals
        /// after any lower category id. UNION drops rows that are identical in every column.
        /// </summary>
        public String AllMenuesOpenTable
        {
            get
            {
                return "SELECT qBuffetMenue.MenueNr AS MenueNr,qBuffetMenue.ID_BuffetMenue, qBuffetMenue.MenueDesc, qBuffetMenue.price, qBuffetMenue.ID_Contact, qBuffetMenue.supporting, qBuffetMenue.tax, qBuffetMenue.ID_BuffetCategory, 0 AS addsupport, 'BM' AS Selltype FROM (" + this.BuffetMenue + ") AS qBuffetMenue" +
                "\nUNION \n" +
                "SELECT qMeals.SortCode AS MenueNr,qMeals.ID_Meal AS ID_BuffetMenue, qMeals.MealDesc AS MenueDesc, qMeals.price, qMeals.ID_Contact, qMeals.supporting, qMeals.tax, -1 AS ID_BuffetCategory, qMeals.addsupport, 'M' AS Selltype FROM (" + this.Meals + ") AS qMeals\n" +
                "UNION\n" +
                "SELECT qMealsOT.SortCode AS MenueNr,qMealsOT.ID_Meal AS ID_BuffetMenue, qMealsOT.MealDesc AS MenueDesc, qMealsOT.price, qMealsOT.ID_Contact, qMealsOT.supporting, qMealsOT.tax, 100000000 AS ID_BuffetCategory, qMealsOT.addsupport, 'M' AS Selltype FROM (" + MealsOpenTable + ") qMealsOT  " +
                "ORDER BY ID_BuffetCategory, MenueNr;";

            }
        }
        /// <summary>
        /// Sums pieces and price per item, booking status and side-dish flag, and joins on sell
        /// type as well as id so equal ids of different sell types stay apart. A customer id above
        /// 0 rebuilds the query to filter by contact alone, dropping both the table and chair
        /// filters. Main items sort before side dishes.
        /// </summary>
        public string OpenTableMenuesSummary(int TableNr,int ChairNumber,int? IDContact = null)
        {
            string sCmd =  "SELECT   qAllMenues.ID_BuffetMenue,qAllMenues.MenueDesc , SUM(tOpenTables.pieces) AS cnt, SUM(tOpenTables.spprice) AS total,tOpenTables.ID_BookingStatus, CASE WHEN  tOpenTables.IsSideDishFrom<>0 THEN 1 ELSE 0 END AS IsSideDishFrom FROM (" + this.AllItems(false, false, "0", false) + ") AS qAllMenues INNER JOIN tOpenTables ON (qAllMenues.Selltype = tOpenTables.SoldType) AND (qAllMenues.ID_BuffetMenue = tOpenTables.ID_BuffetMenue) WHERE tOpenTables.ID_Table=" + TableNr.ToString() + " AND tOpenTables.pieces<>0 ";
            if (ChairNumber > 0)
            {
                sCmd = sCmd + "\n AND ChairNumber=" + ChairNumber.ToString(); 
            }
            if (IDContact != null && IDContact > 0)
            {
                sCmd = "SELECT   qAllMenues.ID_BuffetMenue,qAllMenues.MenueDesc , SUM(tOpenTables.pieces) AS cnt, SUM(tOpenTables.spprice) AS total,tOpenTables.ID_BookingStatus, CASE WHEN  tOpenTables.IsSideDishFrom<>0 THEN 1 ELSE 0 END AS IsSideDishFrom FROM (" + this.AllItems(false, false, "0", false) + ") AS qAllMenues INNER JOIN tOpenTables ON (qAllMenues.Selltype = tOpenTables.SoldType) AND (qAllMenues.ID_BuffetMenue = tOpenTables.ID_BuffetMenue) WHERE tOpenTables.ID_Contact=" + IDContact.ToString() + " AND tOpenTables.pieces<>0 ";
            }
            sCmd += "\nGROUP BY qAllMenues.ID_BuffetMenue,qAllMenues.BuffetCategorySorter,qAllMenues.ID_BuffetMenue, qAllMenues.Selltype, qAllMenues.MenueDesc,tOpenTables.ID_BookingStatus, CASE WHEN  tOpenTables.IsSideDishFrom<>0 THEN 1 ELSE 0 END\nORDER BY CASE WHEN  tOpenTables.IsSideDishFrom<>0 THEN 1 ELSE 0 END, qAllMenues.BuffetCategorySorter,MenueDesc;";
            return sCmd;
        }

        /// <summary>
        /// Lists each open 'BM' row as a cart line, and throws when neither a table nor a customer
        /// above 0 is given. The table, chair and customer filters combine with AND here, unlike
        /// the summary query.
        /// </summary>
        public string OpenTableItems(int TableId, int ChairNumber, int? CustomerId = null, bool CartItemData = false)
        {
            if (TableId == 0 && ((CustomerId==null)||(CustomerId==0)))
            {
                throw new Exception(Privitix.Languages.Resources.Error_NoTableOrCustomerSelected);
            }
            // MenueDesc appends non-blank ProductionInfo and TextEntered in brackets, as in "Soup
            // (no salt)". GrossPrice is the unit price spprice/pieces. Inner joins leave out rows
            // whose menu, POS or category is not found.
            string sCmd=@"SELECT tOpenTables.ID_OpenTable,tOpenTables.ID_Table,tBuffetMenue.ID_BuffetMenue, 'BM' AS Selltype,
                        ISNULL(tBuffetMenue.ButtonCode,tBuffetMenue.MenueDesc)  + ISNULL(' (' + CASE WHEN LEN(LTRIM(RTRIM(tOpenTables.ProductionInfo)))=0 THEN NULL ELSE tOpenTables.ProductionInfo END  + ')', '') + ISNULL(' (' + CASE WHEN LEN(LTRIM(RTRIM(tOpenTables.TextEntered)))=0 THEN NULL ELSE tOpenTables.TextEntered END  + ')', '')  AS MenueDesc, 
                        ISNULL(tBuffetMenue.PLU,tBuffetMenue.MenueNr) AS PLU,                        
                        tOpenTables.pieces AS cnt, 
                        tOpenTables.spprice AS total, 
                        tOpenTables.OrderDate,
                        ISNULL(lower(tOpenTables.UserName),'-') AS UserName,
                        1 AS PcsSelected,tOpenTables.spprice/convert(money,tOPenTables.pieces) AS GrossPrice,
                        tOpenTables.SaleCounter,
                        tOpenTables.IsSideDishFrom,
                        tOpenTables.ProductionInfo,
                        tOpenTables.TextEntered,
                        tOpenTables.CourseNr,
                        ISNULL(tOpenTables.ChairNumber,0) AS ChairNumber,
                        tOpenTables.ID_SoldCategory,
                        tBuffetCategory.BuffetHierarchy.ToString() AS BuffetCategorySorter,
                        tOpenTables.ID_Contact,
                        tBuffetCategory.AggregationDesc,
                        tOpenTables.weight,tOpenTables.Tare,
                        tOpenTables.GivenRebatePercentage,
                        tBuffetMenue.EnterWeight,
                        tOpenTables.ID_BookingStatus, 
                        tOpenTables.ID_Sale,
                        tOpenTables.ID_TableOpened,
                        tOpenTables.ID_PersonOpened ";
            // Adds the menu data a cart item needs, with fixed values for fields that do not apply
            // to items taken from a table.
            if (CartItemData)
            {
                sCmd += @",ISNULL(ISNULL(tBuffetMenue.PrintCode, tBuffetMenue.ButtonCode), tBuffetMenue.MenueDesc) AS PrintMenueDesc,
                  tBuffetMenue.ID_Unit AS Unit,tBuffetMenue.price,tBuffetMenue.tax,tBuffetMenue.ID_BuffetMenue AS ID_Sell,tBuffetMenue.UseAreaPrinter,tBuffetMenue.ProductJson,
                        NULL AS PrintTo,NULL AS DispensingSystemCode,1 AS IsPrinted,0 AS PrintSeparatorLine,0 AS VoucherTotal,NULL AS ID_Person,tBuffetMenue.MinSideDish,tBuffetMenue.MaxSideDish ";   
            }
            sCmd += @"
                FROM tBuffetMenue 
                        INNER JOIN tContactPOS ON tBuffetMenue.ID_ContactPOS = tContactPOS.ID_ContactPOS  
                        INNER JOIN dbo.tBuffetCategory ON tBuffetMenue.ID_BuffetCategory=tBuffetCategory.ID_BuffetCategory
                        INNER JOIN tOpenTables ON tBuffetMenue.ID_BuffetMenue = tOpenTables.ID_BuffetMenue";
            sCmd += @"
WHERE  tOpenTables.pieces <> 0 ";
            if  (TableId != 0)
            {
                sCmd = sCmd + @"
 AND tOpenTables.ID_Table = " + TableId.ToString();
            }
            if (ChairNumber > 0)
            {
                sCmd = sCmd + @"
 AND ChairNumber=" + ChairNumber.ToString();
            }
            if (CustomerId!=null && CustomerId>0)
            {
                sCmd = sCmd + @"
 AND tOpenTables.ID_Contact=" + CustomerId.ToString();
            }
            sCmd += @"
 ORDER BY tOpenTables.ID_OpenTable;";

            return sCmd ;
        }

        /// <summary>
        /// Takes CartItemOnTable.Pieces and Total off its tOpenTables row, so 3 pieces at 15.00
        /// minus 2 at 10.00 leaves 1 at 5.00. A row reduced to 0 pieces stays in the table, but the
        /// queries here skip it through pieces&lt;&gt;0.
        /// </summary>
        public string MoveTableItemToCart(CartItem CartItemOnTable)
        {            
            System.Text.StringBuilder sCmd= new System.Text.StringBuilder();
            // With history backup on, the batch archives the moved amount first, using the last
            // booking's invoice number and date. The negated booking category goes into ErrorCode.
            // Only a row with ID_BookingStatus 0 is archived, while the update below runs either
            // way.
            if (GlobalVars.Setting.BackupOpenTableHistory)
            {
                sCmd.Append(@"
INSERT INTO tOpenTablesInvoices ([ID_OpenTable], [ID_Area], [ID_Table], [ChairNumber], [ID_Contact], [ID_BuffetMenue], [orderdate], [SoldType], [GUID], [PrintCount], [CourseNr], [UserName], [SaleCounter], [IsSideDishFrom], [ID_SoldCategory], [IsCancel], [ProductionInfo], [Weight], [TextEntered], [GivenRebatePercentage],[ID_Sale],[ID_TableOpened],[ID_PersonOpened], [pieces], [spprice], [ErrorCode], [ID_Invoice], [InvoiceDate])");
                sCmd.Append(@"
SELECT " + CartItemOnTable.OpenTableId.ToString() + @",[ID_Area], [ID_Table], [ChairNumber], [ID_Contact], [ID_BuffetMenue], [orderdate], [SoldType], [GUID], [PrintCount], [CourseNr], [UserName], [SaleCounter], [IsSideDishFrom], [ID_SoldCategory], [IsCancel], [ProductionInfo], [Weight], [TextEntered], [GivenRebatePercentage],[ID_Sale],[ID_TableOpened],[ID_PersonOpened], ");
                sCmd.Append("\n" + CartItemOnTable.Pieces.ToString() + ",");
                sCmd.Append("\n" + Utils.SQLNumber(CartItemOnTable.Total) + ",");
                sCmd.Append((-(int)GlobalVars.Billing.LastTableDoBookingCategory).ToString() + ",");
                sCmd.Append(GlobalVars.Billing.LastTableDoBookingInvoiceNumber.ToString() + ",");
                sCmd.Append(Utils.SQLDate(GlobalVars.Billing.LastTableDoBooking));
                sCmd.Append("\nFROM tOpenTables  WHERE ID_OpenTable=" + CartItemOnTable.OpenTableId.ToString() + " AND ID_BookingStatus=0;");
            }
            sCmd.Append("\nUPDATE tOpenTables SET pieces=pieces - ");
            sCmd.Append(Utils.SQLNumber(CartItemOnTable.Pieces));
            sCmd.Append(",spprice=spprice - ");
            sCmd.Append(Utils.SQLNumber(System.Convert.ToDecimal(CartItemOnTable.Total)));
            sCmd.Append(" WHERE ID_OpenTable="+CartItemOnTable.OpenTableId.ToString());
            return  sCmd.ToString();
        }

        /// <summary>
        /// Counts open rows with non-zero pieces; table 0 always counts 0 because of
        /// ID_Table&lt;&gt;0. A customer id above 0 rebuilds the query by contact alone, dropping
        /// the table and chair filters.
        /// </summary>
        public string OpenTableProductCount(int TableNr, int ChairNumber, int? IDContact = null)
        {
            string sCmd = "SELECT COUNT(*)  AS ProductCount FROM  tOpenTables  WHERE tOpenTables.ID_Table=" + TableNr.ToString() + " AND tOpenTables.ID_Table<>0 AND tOpenTables.pieces<>0 ";
            if (ChairNumber > 0)
            {
                sCmd = sCmd + "\n AND ChairNumber=" + ChairNumber.ToString();
            }
            if (IDContact != null && IDContact > 0)
            {
                sCmd = "SELECT COUNT(*) AS ProductCount FROM tOpenTables WHERE tOpenTables.ID_Contact=" + IDContact.ToString() + " AND tOpenTables.pieces<>0 ;";
            }
            return sCmd;
        }

        /// <summary>
        /// Areas is inserted as the body of an IN list; null, empty or "0" returns every table.
        /// </summary>
        public string TableList(string Areas)
        {
            string sCmd = "SELECT ID_Table FROM dbo.tTables";
            if (string.IsNullOrEmpty(Areas) == false && Areas != "0")
            {
                sCmd = sCmd + " WHERE ID_Area IN (" + Areas + ");";
            }
            return sCmd;
        }

        /// <summary>
        /// Counts the table's items whose menu belongs to a POS outside GlobalVars.Setting.POS, and
        /// a result above 0 means the action is not allowed. Rows without a matching tBuffetMenue
        /// have a NULL ID_ContactPOS, so NOT IN drops them from the count.
        /// </summary>
        public String TableActionPermitted(int TableId)
        {
            return (@"DECLARE @ID_Table int=<TableId/>;

                    SELECT ISNULL(COUNT(*),0) AS NotPermitted FROM tOpenTables
                    LEFT JOIN dbo.tBuffetMenue
                    ON tOpenTables.ID_BuffetMenue=tBuffetMenue.ID_BuffetMenue
                    WHERE tOpenTables.ID_Table=@ID_Table
                    AND tBuffetMenue.ID_ContactPOS NOT IN (" + GlobalVars.Setting.POS + ");").Replace("<TableId/>", TableId.ToString());   
        }

        /// <summary>
        /// Same check as TableActionPermitted, keyed on the customer's ID_Contact instead of the
        /// table.
        /// </summary>
        public String CustomerActionPermitted(int CustomerId)
        {
            return (@"DECLARE @ID_Contact int=<CustomerId/>;

                    SELECT ISNULL(COUNT(*),0) AS NotPermitted FROM tOpenTables
                    LEFT JOIN dbo.tBuffetMenue
                    ON tOpenTables.ID_BuffetMenue=tBuffetMenue.ID_BuffetMenue
                    WHERE tOpenTables.ID_Contact=@ID_Contact
                    AND tBuffetMenue.ID_ContactPOS NOT IN (" + GlobalVars.Setting.POS + ");").Replace("<CustomerId/>", CustomerId.ToString());
        }

        /// <summary>
        /// Each POS owns the SaleCounter range between POSNR*MaxInvoiceNumber and
        /// (POSNR+1)*MaxInvoiceNumber, both bounds excluded. With POSNR 2 and MaxInvoiceNumber
        /// 100000, it returns the largest counter from 200001 to 299999, or 200000 if none exists.
        /// </summary>
        public string LastSaleCounter
        {
            get
            {
                return "SELECT ISNULL(MAX(SaleCounter),"+(GlobalVars.Setting.POSNR * GlobalVars.Setting.MaxInvoiceNumber).ToString()+") AS MAXNR FROM tOpenTables WHERE SaleCounter>" + (GlobalVars.Setting.POSNR * GlobalVars.Setting.MaxInvoiceNumber).ToString() + " AND SaleCounter<" + ((GlobalVars.Setting.POSNR + 1) * GlobalVars.Setting.MaxInvoiceNumber).ToString();
            }
        }

        /// <summary>
        /// Upserts one shared row (ComputerName '-') with this machine's local time in the format
        /// that GetLastTableAction parses with style 120.
        /// </summary>
        public string SetLastTableAction
        {
            get
            {
                return @"UPDATE dbo.tOfflinePOSSettings 
SET SettingValue='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + @"'
WHERE ComputerName='-' AND OfflineSettingKey='LastTableAction';
--just for first run
IF @@ROWCOUNT=0
	INSERT INTO dbo.tOfflinePOSSettings  (ComputerName,OfflineSettingKey,SettingValue)
	Values ('-','LastTableAction','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + @"');";
            }
        }

        /// <summary>
        /// A NULL value reads as the current time minus one day. With no row present the query
        /// returns no rows at all.
        /// </summary>
        public string GetLastTableAction
        {
            get
            {
                return @"SELECT TOP 1 ISNULL(CONVERT(datetime,SettingValue,120),GETDATE()-1) AS LastTableAction FROM dbo.tOfflinePosSettings 
WHERE ComputerName='-' AND OfflineSettingKey='LastTableAction';";
            }
        }

        /// <summary>
        /// Locks the table's non-deleted tOpens rows for MaxLockTime minutes of server time,
        /// overwriting any existing lock with this user and POS.
        /// </summary>
        public string LockOpenTable(int TableId)
        { 
            return "Update dbo.tOpens SET LockedUntil=DATEADD(minute," + GlobalVars.Setting.MaxLockTime.ToString() + ",GETDATE()),LockedByUser='" + (GlobalVars.CurrentUser.UserName ?? string.Empty).Replace("'", "''") + "',LockedByPos=" + GlobalVars.Setting.POSNR.ToString() + " WHERE ID_Table=" + TableId.ToString() + " AND IsDeleted=0;";
        }

        /// <summary>
        /// Same lock as LockOpenTable, applied to the customer's rows.
        /// </summary>
        public string LockOpenCustomer(int CustomerId)
        {
            return "Update dbo.tOpens SET LockedUntil=DATEADD(minute," + GlobalVars.Setting.MaxLockTime.ToString() + ",GETDATE()),LockedByUser='" + (GlobalVars.CurrentUser.UserName ?? string.Empty).Replace("'", "''") + "',LockedByPos=" + GlobalVars.Setting.POSNR.ToString() + " WHERE ID_Contact=" + CustomerId.ToString() + " AND IsDeleted=0;";
        }

        /// <summary>
        /// Clears every lock this POS holds, whether on tables or on customers.
        /// </summary>
        public string UnLockOpenTables()
        {
            return "Update dbo.tOpens SET LockedUntil=null,LockedByUser=null,LockedByPos=null WHERE LockedByPos=" + GlobalVars.Setting.POSNR.ToString() + " AND IsDeleted=0;";
        }

        /// <summary>
        /// Runs at once on the shared connection and returns 0 on any failure. COUNT(DISTINCT)
        /// leaves out NULL table ids and includes rows with zero pieces.
        /// </summary>
        public int OpenTableCount
        {
            get
            {
                try
                {
                    return Convert.ToInt32(new SqlCommand("SELECT Count(DISTINCT ID_Table) AS CNT FROM tOpenTables;", GlobalVars.DataBase.WBVSQLConnection).ExecuteScalar());
                }
                catch
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Returns every open row with non-zero pieces across all tables and customers.
        /// </summary>
        public string OpenTableTransfer
        {
            get
            {
                return @"SELECT ID_OpenTable,ID_Table,ID_BuffetMenue,orderdate,pieces,spprice,SoldType,ID_Contact,UserName,SaleCounter,IsSideDishFrom,ProductionInfo
                        FROM dbo.tOpenTables WHERE pieces<>0;";
            }
        }

        /// <summary>
        /// Unlike OpenTableCount, DISTINCT keeps NULL as one value and COUNT(1) counts it, so NULL
        /// table ids add one.
        /// </summary>
        public int DistinctOpenTableCount
        {
            get
            {
                try
                {
                    return Convert.ToInt32(new SqlCommand("SELECT Count(1) AS CNT FROM (SELECT DISTINCT ID_Table FROM tOpenTables) C;", GlobalVars.DataBase.WBVSQLConnection).ExecuteScalar());
                }
                catch
                {
                    return 0;
                }
            }
        }

        public string OpenTableOrderDate(int ID_OpenTable)
        {
            return "SELECT OrderDate FROM tOpenTables WHERE ID_OpenTable=" + ID_OpenTable.ToString();
        }

        /// <summary>
        /// Lists areas that have at least one table, each with its number of distinct open tables
        /// that have a positive width and height. It appends a synthetic area 0, 'Kunden', sized to
        /// the main form minus FORM_HEIGHT_DIFF, whose corner list is that rectangle: 1024x768 with
        /// a difference of 40 gives '0,0;1024,0;1024,728;0,728'. That area counts distinct contacts
        /// with IsCancel=0 and appears only when the count is above 0. Ordering by IsCustomer puts
        /// it last.
        /// </summary>
        public string SelectableAreas(string Areas)
        {
            string sCmd;
            if (string.IsNullOrEmpty(Areas) || Areas == "0")
            {
                sCmd = "SELECT [tAreas].[ID_Area],[tAreas].[AreaDesc],[tAreas].[Width],[tAreas].[Height],[tAreas].[Scale],[tAreas].[BackgroundColor],[tAreas].[BackgroundImage],[tAreas].[Corners],ISNULL(OTC.OpenTables,0) AS OpenTables,0 AS IsCustomer FROM [dbo].[tAreas] LEFT JOIN (SELECT tTables.ID_Area,COUNT (DISTINCT tTables.ID_Table) AS OpenTables FROM dbo.tOpenTables INNER JOIN dbo.tTables ON tTables.ID_Table = dbo.tOpenTables.ID_Table WHERE tTables.pWidth>0 AND tTables.pHeight>0 GROUP BY tTables.ID_Area) AS OTC ON tAreas.ID_Area=OTC.ID_Area WHERE EXISTS (SELECT * FROM tTables AS T WHERE T.ID_Area=tAReas.ID_Area)";
                sCmd = sCmd + "\nUNION\nSELECT 0,'Kunden'," + GlobalVars.MainFormWidth.ToString() + ","+(GlobalVars.MainFormHeight-GlobalVars.FORM_HEIGHT_DIFF).ToString() + ",100,'#E5E5E5',NULL,'0,0;" + GlobalVars.MainFormWidth.ToString() + ",0;" + GlobalVars.MainFormWidth.ToString() + "," + (GlobalVars.MainFormHeight - GlobalVars.FORM_HEIGHT_DIFF).ToString() + ";0," + (GlobalVars.MainFormHeight - GlobalVars.FORM_HEIGHT_DIFF).ToString() + "',ISNULL(OTC.OpenCustomers,0) AS OpenTables,1 AS IsCustomer FROM (SELECT COUNT(DISTINCT ID_Contact) AS OpenCustomers FROM dbo.tOpenTables WHERE IsCancel=0) AS OTC WHERE ISNULL(OTC.OpenCustomers,0)>0";
                sCmd += "\nORDER BY IsCustomer,ID_Area;";
            }
            else
            {
               // Only the listed areas are kept here, but the customer area is still appended
               // whatever the list holds.
               sCmd= "SELECT [tAreas].[ID_Area],[tAreas].[AreaDesc],[tAreas].[Width],[tAreas].[Height],[tAreas].[Scale],[tAreas].[BackgroundColor],[tAreas].[BackgroundImage],[tAreas].[Corners],ISNULL(OTC.OpenTables,0) AS OpenTables,0 AS IsCustomer  FROM [dbo].[tAreas] LEFT JOIN (SELECT tTables.ID_Area,COUNT (DISTINCT tTables.ID_Table) AS OpenTables FROM dbo.tOpenTables INNER JOIN dbo.tTables ON tTables.ID_Table = dbo.tOpenTables.ID_Table WHERE tTables.pWidth>0 AND tTables.pHeight>0 GROUP BY tTables.ID_Area) AS OTC ON tAreas.ID_Area=OTC.ID_Area WHERE  tAreas.ID_Area IN (" + Areas + ") AND EXISTS (SELECT * FROM tTables AS T WHERE T.ID_Area=tAReas.ID_Area)";
               sCmd = sCmd + "\nUNION\nSELECT 0,'Kunden'," + GlobalVars.MainFormWidth.ToString() + "," + (GlobalVars.MainFormHeight - GlobalVars.FORM_HEIGHT_DIFF).ToString() + ",100,'#E5E5E5',NULL,'0,0;" + GlobalVars.MainFormWidth.ToString() + ",0;" + GlobalVars.MainFormWidth.ToString() + "," + (GlobalVars.MainFormHeight - GlobalVars.FORM_HEIGHT_DIFF).ToString() + ";0," + (GlobalVars.MainFormHeight - GlobalVars.FORM_HEIGHT_DIFF).ToString() + "',ISNULL(OTC.OpenCustomers,0) AS OpenTables,1 AS IsCustomer FROM (SELECT COUNT(DISTINCT ID_Contact) AS OpenCustomers FROM dbo.tOpenTables WHERE IsCancel=0) AS OTC WHERE ISNULL(OTC.OpenCustomers,0)>0";
               sCmd += "\nORDER BY IsCustomer,ID_Area;";
            }
            return sCmd;
        }

    }
}
