/*
 * Builds T-SQL batches as strings for stock handling: orders whose product lines come from an XML
 * document, a replacement stocktaking, a per-place stock balance and several lookup and cleanup
 * statements. Most members only return the SQL text for a caller to run, while the two day-close
 * counters run their query at once on GlobalVars.DataBase.WBVSQLConnection and return an int. Text
 * values placed inside quoted literals go through EscapeSqlLiteral first. The stock balance is the
 * last stocktaking plus deliveries since then minus recipe consumption since then, so the
 * stocktaking, order and sales tables written here feed that one query.
 */
using System;
using privitix.classes;

namespace privitix
{
    public partial class SQLCommands
    {
        /// <summary>
        /// Doubles every single quote so the value can sit between quotes in a T-SQL literal, e.g.
        /// O'Neil becomes O''Neil; a null input gives null, which C# string concatenation adds as
        /// nothing.
        /// </summary>
        private static string EscapeSqlLiteral(string sValue)
        {
            return sValue == null ? null : sValue.Replace("'", "''");
        }

        /// <summary>
        /// Returns one batch that inserts a single tOrder row and one tProductOrder row per
        /// /order/details node of the XML, all inside one transaction; the caller must run it.
        /// </summary>
        public string SaveOrder(int? ID_Contact, DateTime OrderDate, int ID_OrderCategory, string DNR, string sXMLOrderDetail) 
        {
            string sSQL = "DECLARE @ID_Contact int,@OrderDate DateTime,@DNR nvarchar(15),@ID_OrderCategory int,@ID_Order int, @OrderDetail xml,@ID_ProductOrder int\n";
            // The date is written as yyyy-MM-dd HH:mm:ss and read back with style 120, so the
            // server parses it the same way whatever its language setting.
            sSQL += "SELECT @OrderDate=convert(datetime,'" + OrderDate.ToString("yyyy-MM-dd HH:mm:ss") + "',120),@OrderDetail='" + EscapeSqlLiteral(sXMLOrderDetail) + "'\n";
            // Without a contact, @ID_Contact stays NULL and the order is stored with a NULL
            // ID_DeliveryContact.
            if (ID_Contact.HasValue)
                sSQL += "SELECT @ID_Contact=" + ID_Contact.ToString() + "\n";
            sSQL += "SELECT @ID_OrderCategory=" + ID_OrderCategory.ToString() + ",@DNR='" + EscapeSqlLiteral(DNR) + "'\n";
            // The new order takes the next negative ID: with a smallest existing negative ID of -3
            // it gets -4, and with none it gets -1.
            sSQL += "SELECT @ID_Order=ISNULL(MIN(ID_Order)-1,-1) FROM dbo.tOrder WHERE ID_Order<0\n";
            // The line ID base is the table's smallest ID minus one, or 0 on an empty table; each
            // inserted row then subtracts its row number, so a minimum of -10 gives base -11 and
            // rows -12, -13 and so on.
            sSQL += "SELECT @ID_ProductOrder=ISNULL(MIN(ID_ProductOrder)-1,-0) FROM dbo.tProductOrder\n";
            sSQL += "\nBEGIN TRY\nBEGIN TRANSACTION\n";
            sSQL += "INSERT INTO dbo.tOrder (ID_Order,ID_DeliveryContact,OrderDate,ID_OrderStatus,DNR,ID_OrderCategory)\n";
            sSQL += "VALUES (@ID_Order,@ID_Contact,@OrderDate,10,@DNR,@ID_OrderCategory)\n";
            sSQL += "INSERT INTO dbo.tProductOrder (ID_ProductOrder,ID_Order,ID_Product,req_amount,deliveryamount,deliverydate,ID_StockPlace)\n";
            // Each node supplies product, amount and target place; the amount is rounded to two
            // places and scaled by camount/amount_unit (2.5 with camount 6 and amount_unit 1 gives
            // 15), stored both as requested and delivered amount. Nodes whose product is missing
            // from tProducts are dropped by the inner join.
            sSQL += "SELECT @ID_ProductOrder  - ROW_NUMBER() OVER(ORDER BY @ID_Order),@ID_Order, torder.details.value('ID_Product[1]','INT'),ROUND(torder.details.value('amount[1]','MONEY'),2)*convert(money,tProducts.camount)/convert(money,tProducts.amount_unit),ROUND(torder.details.value('amount[1]','MONEY'),2)*convert(money,tProducts.camount)/convert(money,tProducts.amount_unit),@OrderDate, torder.details.value('ID_StockPlace[1]','INT')  FROM @OrderDetail.nodes('/order/details') torder(details)\n"
                        +"INNER JOIN dbo.tProducts ON tProducts.ID_Product=torder.details.value('ID_Product[1]','INT')";
            // A transfer also books the same quantities negated at ID_FromStockPlace in the same
            // order, so the stock balance moves the goods from the source place to the target
            // place.
            if (ID_OrderCategory == (int)GlobalVars.OrderCategory.Transfer)
            {
                // The base is read again after the first insert so the negative lines continue
                // below the IDs just used, e.g. after -12 and -13 the next rows are -15 and -16.
                sSQL+="SELECT @ID_ProductOrder=ISNULL(MIN(ID_ProductOrder)-1,-0) FROM dbo.tProductOrder\n"
                        +"\nINSERT INTO dbo.tProductOrder (ID_ProductOrder,ID_Order,ID_Product,req_amount,deliveryamount,deliverydate,ID_StockPlace)\n";
                sSQL += "SELECT @ID_ProductOrder  - ROW_NUMBER() OVER(ORDER BY @ID_Order),@ID_Order, torder.details.value('ID_Product[1]','INT'),"
                        + "ROUND(torder.details.value('amount[1]','MONEY'),2)*convert(money,-tProducts.camount)/convert(money,tProducts.amount_unit),"
                        + "ROUND(torder.details.value('amount[1]','MONEY'),2)*convert(money,-tProducts.camount)/convert(money,tProducts.amount_unit),"
                        + "@OrderDate, torder.details.value('ID_FromStockPlace[1]','INT')  FROM @OrderDetail.nodes('/order/details') torder(details)\n"
                        +"INNER JOIN dbo.tProducts ON tProducts.ID_Product=torder.details.value('ID_Product[1]','INT')";
            }
            // Any error jumps to CATCH and rolls back, so an order is stored whole or not at all;
            // the error is then raised again to the caller.
            sSQL += "\nIF @@TRANCOUNT>0\nCOMMIT TRANSACTION\nEND TRY\n";
            // THROW must follow a statement ended by a semicolon, which is why ROLLBACK
            // TRANSACTION carries one.
            sSQL += "BEGIN CATCH\nIF @@TRANCOUNT>0\nROLLBACK TRANSACTION;\nTHROW;\nEND CATCH";

            return sSQL;
        }

        /// <summary>
        /// Replaces every stocktaking with a single one, ID 1 and note 'WebshopDummy', whose
        /// amounts come from the XML; once its date is before the server's current time,
        /// CurrentStock uses it as the starting balance.
        /// </summary>
        public string SaveDummyStocktaking(string sXMLOrderDetail)
        {
            string sSQL = "DECLARE @ID_Contact int,@StockTakingDate DateTime,@DNR nvarchar(15),@ID_OrderCategory int,@ID_Stocktaking int, @OrderDetail xml\n";
            // The stocktaking date is the local clock of the machine building the batch, not the
            // server's.
            sSQL += "SELECT @StockTakingDate=convert(datetime,'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',120),@OrderDetail='" + EscapeSqlLiteral(sXMLOrderDetail) + "'\n";
            // A fixed ID of 1 works only because both stocktaking tables are emptied before the
            // insert.
            sSQL += "SELECT @ID_Stocktaking = 1;";
            
            sSQL += "\nBEGIN TRY\nBEGIN TRANSACTION\n";
            // These deletes have no WHERE clause, so all earlier stocktakings and their product
            // lines are removed.
            sSQL += "DELETE tStockTaking;\nDELETE tProductStocktaking;\n";
            sSQL += "INSERT INTO dbo.tStocktaking (ID_StockTaking,StockTakingDate,note,ID_Online)\n";
            sSQL += "VALUES (@ID_StockTaking,@StockTakingDate,'WebshopDummy',-1);\n";
            sSQL += "INSERT INTO dbo.tProductStocktaking (ID_ProductStockTaking, ID_StockTaking,ID_Product,amount,ID_StockPlace)\n";
            // Lines are numbered 1..n in product ID order, amounts are scaled as in SaveOrder, and
            // the place comes from ID_FromStockPlace rather than ID_StockPlace.
            sSQL += "SELECT ROW_NUMBER() OVER(ORDER BY torder.details.value('ID_Product[1]', 'INT')), @ID_Stocktaking, torder.details.value('ID_Product[1]', 'INT')," +
                "ROUND(torder.details.value('amount[1]', 'MONEY'),2) * convert(money, tProducts.camount) / convert(money, tProducts.amount_unit), torder.details.value('ID_FromStockPlace[1]', 'INT') " +
                " FROM @OrderDetail.nodes('/order/details') torder(details) INNER JOIN dbo.tProducts ON tProducts.ID_Product = torder.details.value('ID_Product[1]', 'INT')";
            sSQL += "\nIF @@TRANCOUNT>0\nCOMMIT TRANSACTION\nEND TRY\n";
            // Unlike SaveOrder, the CATCH only rolls back and does not raise the error again, so
            // the earlier stocktaking data remains and the batch ends without an error.
            sSQL += "BEGIN CATCH\nIF @@TRANCOUNT>0\nROLLBACK TRANSACTION\nEND CATCH";

            return sSQL;
        }

        /// <summary>
        /// bCheck limits the result to products flagged CheckOnDayClose, KeyDate is the exclusive
        /// upper bound for sales, and StockPlaceToCheckMinAmount keeps only rows below MinStock at
        /// matching places.
        /// </summary>
        public string CurrentStock(bool bCheck=false,DateTime? KeyDate=null,string StockPlaceToCheckMinAmount=null)
        {
            // Picks the newest stocktaking dated before the server's current time; with none, both
            // variables stay NULL and the comparisons against them match no stocktaking, delivery
            // or sales rows.
            string sSQL = "DECLARE @LastStockTaking datetime,@KeyDate datetime,@LastStockTakingId int,@DefaultStockPlace int=NULL;\n"
                + "SELECT TOP 1 @LastStockTakingId =ID_Stocktaking,@LastSTockTaking=StockTakingDate FROm tStockTaking WHERE StockTakingDate<GETDATE() ORDER BY StockTakingDate DESC\n";
            // A nonzero setting makes that place the default for consumption of products that have
            // no tProductStockPLace row, ahead of the recipe's own place.
            if (GlobalVars.Setting.TargetStockIdForRoute != 0)
            {
                sSQL += "\nSET @DefaultStockPlace="+GlobalVars.Setting.TargetStockIdForRoute.ToString()+";\n";
            }
            if (KeyDate.HasValue)
            {
                sSQL+="\nSET @KeyDate="+Utils.SQLDate(KeyDate.Value);
            }
            else
            {
                // Without a key date the bound is one day ahead, so every sale up to now,
                // including today's, is counted.
                sSQL+="\nSET @KeyDate=GETDATE()+1";
            }
            // ONSTOCK tags three sources as ST, Order and Sold and sums them per place and
            // product, so amount = stocktaking + deliveries − consumption; e.g. 20 counted, 12
            // delivered and 5 pieces at Amount_unit 1 give 27. Negative transfer lines reduce the
            // source place here, and Divisor defaults to 1.
            sSQL+="\n;WITH ONSTOCK AS (SELECT STOCKCALC.ID_StockPlace,STOCKCALC.ID_Product,sum(case when STOCKCALC.qType='ST' THEN STOCKCALC.amount ELSE 0 END) AS PrevStock,sum(case when STOCKCALC.qType='Order' THEN STOCKCALC.amount ELSE 0 END) AS AmountIn,sum(case when STOCKCALC.qType='Sold' THEN STOCKCALC.amount ELSE 0 END) AS SoldAmount,sum(case when STOCKCALC.qType='ST' THEN STOCKCALC.COUNTER ELSE 0 END) AS PrevCounter,\n"
                    +"sum(STOCKCALC.amount) as amount,sum(ISNULL(STOCKCALC.COUNTER,0)) AS [COUNTER],\n"
                    +"sum(StockCalc.MinStock) AS MinStock,ISNULL(MAX(StockCalc.Divisor),1) AS Divisor,MAX(StockCalc.DivisorDesc) AS  DivisorDesc,MAx(StockCalc.HasCounter) AS HasCounter,MAX(StockCalc.ID_BuffetMenueForCorrection) AS ID_BuffetMenueForCorrection,MAX(STOCKCALC.SortCode) AS SortCode      \n"
                    +"FROM \n(SELECT 'ST' AS qType,ID_StockPlace,ID_Product,sum(tProductStocktaking.amount) AS amount,SUM(tProductStocktaking.Counter) AS Counter,0 AS MinStock,NULL AS Divisor,NULL AS DivisorDesc,NULL AS HasCounter,NULL AS ID_BuffetMenueForCorrection,NULL AS SortCode FROM dbo.tProductStocktaking WHERE ID_Stocktaking=@LastStockTakingId GROUP BY ID_StockPlace,ID_Product\n" 
                        +" \nUNION ALL SELECT 'Order' AS qType,ID_StockPlace,ID_Product,sum(tProductOrder.deliveryamount) AS amount,0 AS Counter,0 AS MinStock,NULL AS Divisor,NULL AS DivisorDesc,NULL AS HasCounter,NULL AS ID_BuffetMenueForCorrection,NULL AS SortCode FROM dbo.tProductOrder WHERE deliverydate>=@LastStockTaking GROUP BY ID_StockPlace,ID_Product\n"
                        +"UNION ALL \n"
                        +"SELECT 'Sold' AS qType,ISNULL(tProductStockPLace.ID_StockPlace,ISNULL(@DefaultStockPlace,tRecipe.ID_StockPlace)) AS ID_Stockplace,tRecipe.ID_Product,-sum(ISNULL(SOLD.pieces,0)*Amount_unit) AS amount,sum(ISNULL(SOLD.pieces,0)*tRecipe.Counter) AS Counter,ISNULL(tProductStockPLace.MinStock, 0) AS MinStock,Divisor,DivisorDesc, CASE WHEN tRecipe.Counter IS NULL THEN 0 ELSE 1 END AS HasCounter,tProductStockPLace.ID_BuffetMenueForCorrection,tProductStockPLace.SortCode FROM dbo.tRecipe INNER JOIN dbo.tBuffetMenue ON dbo.tRecipe.ID_Recipe = dbo.tBuffetMenue.ID_BuffetMenue";
                // With bCheck the inner join keeps consumption only for products set up with
                // CheckOnDayClose at the selling POS; otherwise the left join keeps every recipe
                // product and falls back to the default or recipe stock place.
                if (bCheck)
                    sSQL += "\nINNER JOIN dbo.tProductStockPLace ON tRecipe.ID_Product=tProductStockPLace.ID_Product AND tBuffetMenue.ID_ContactPOS=tProductStockPLace.ID_ContactPos AND tProductStockPLace.CheckOnDayClose<>0 ";
                else
                    sSQL += "\nLEFT JOIN dbo.tProductStockPLace ON tRecipe.ID_Product=tProductStockPLace.ID_Product AND tBuffetMenue.ID_ContactPOS=tProductStockPLace.ID_ContactPos ";
                // Sold pieces come from booked 'BM' sales and from items still on open tables
                // within the same window, so unpaid orders already reduce stock; invoices with
                // status 9 are left out unless training mode is active.
                sSQL += 
                "LEFT OUTER JOIN\n(SELECT tBuffetMenueSold.ID_BuffetMenue,sum(tBuffetMenueSold.pieces) AS pieces FROM " +
                " dbo.tBuffetMenueSold INNER JOIN dbo.tInvoiceContact ON tInvoiceContact.ID_Invoice=tBuffetMenueSold.ID_Invoice\n " +
                " WHERE  tBuffetMenueSold.SoldType='BM' AND tBuffetMenueSold.solddate>=@LastStockTaking AND tBuffetMenueSold.solddate<@KeyDate "
                + (GlobalVars.Setting.TrainingModeIsActive ? "" : "\n AND tInvoiceContact.ID_InvoiceStatus<>9 ")
                + "\nGROUP BY tBuffetMenueSold.ID_BuffetMenue" +
                "\nUNION ALL SELECT tOpenTables.[ID_BuffetMenue],sum(pieces) AS Pieces FROM dbo.tOpenTables WHERE tOpenTables.orderdate>=@LastStockTaking AND tOpenTables.orderdate<@KeyDate GROUP BY tOpenTables.[ID_BuffetMenue]) AS SOLD ON SOLD.ID_BuffetMenue=tRecipe.ID_Recipe \n"
                +"WHERE (dbo.tRecipe.RecipeType = 'BM') \n"
                +"GROUP BY ISNULL(tProductStockPLace.ID_StockPlace,ISNULL(@DefaultStockPlace,tRecipe.ID_StockPlace)), dbo.tRecipe.ID_Product, ISNULL(dbo.tProductStockPLace.MinStock, 0), dbo.tProductStockPLace.Divisor, dbo.tProductStockPLace.DivisorDesc, dbo.tRecipe.Counter,tProductStockPLace.ID_BuffetMenueForCorrection,tProductStockPLace.SortCode\n"
                + ") AS STOCKCALC";
            // TotalDesc and the three similar columns show a quantity as whole order units plus a
            // remainder: with camount 6, amount_unit 1 and amount 27 this gives "4 <ID_UnitOrder>
            // 3 <cUnit>". The remainder is divided by Divisor and labelled with DivisorDesc when
            // set, and tProductStockplace is grouped per product and place so several POS rows do
            // not multiply the result.
            sSQL
                += "\nGROUP BY STOCKCALC.ID_StockPlace,STOCKCALC.ID_Product) \n"
                + "\nSELECT  @LastStockTaking AS LastStockTaking,tStockPlace.ID_StockPlace,ISNULL(tStockPlace.ParentStockPlace + '/','') + tStockPlace.StockPlaceDesc AS StockPlaceDesc,tProductCategory.ID_ProductCategory,tProductCategory.ProductCategoryDesc,tProducts.ID_Product," +
                    "tProducts.ProductDesc  AS ProductDesc,ONSTOCK.PrevStock,ONSTOCK.PrevCounter,ONSTOCK.amount ,cUNIT,tProducts.camount,tProducts.amount_unit,ONSTOCK.amount/cAmount AS OrderAmount," +
                        "ID_UnitOrder,COUNTER,tProductStockplace.MinStock,AmountIn,SoldAmount,ISNULL(ONSTOCK.HasCounter,0) AS HasCounter\n" +
                    "\n,CASE WHEN FLOOR(ABS([amount_unit]*ONSTOCK.[amount]/cAmount))<>0 THEN CONVERT(varchar(10),CONVERT(INT,SIGN([amount])*FLOOR(ABS([amount_unit]*ONSTOCK.[amount]/cAmount)))) + " +
                    "CONCAT(' ',ID_UnitOrder,' ') WHEN [amount]<0 THEN '-' ELSE '' END  + CASE WHEN ABS(amount) % CONVERT(int,(camount/amount_unit)) <>0 THEN CONVERT(varchar(10),CONVERT(int,ABS(amount) % CONVERT(int,(camount/amount_unit))/ONSTOCK.Divisor)) " +
                        "+' '+ ISNULL(ONSTOCK.DivisorDesc,cUnit) ELSE '' END AS TotalDesc \n" +
                    ",CASE WHEN FLOOR(ABS([amount_unit]*ONSTOCK.[PrevStock]/cAmount))<>0 THEN CONVERT(varchar(10),CONVERT(INT,SIGN([PrevStock])*FLOOR(ABS([amount_unit]*ONSTOCK.[PrevStock]/cAmount)))) + " +
                    "CONCAT(' ',ID_UnitOrder,' ') WHEN [PrevStock]<0 THEN '-' ELSE '' END  + CASE WHEN ABS([PrevStock]) % CONVERT(int,(camount/amount_unit)) <>0 THEN CONVERT(varchar(10),CONVERT(int,ABS([PrevStock]) % CONVERT(int,(camount/amount_unit))/ONSTOCK.Divisor)) " +
                        "+' '+ ISNULL(ONSTOCK.DivisorDesc,cUnit) ELSE '' END AS PrevTotalDesc \n" +
                    ",CASE WHEN FLOOR(ABS([amount_unit]*ONSTOCK.[AmountIn]/cAmount))<>0 THEN CONVERT(varchar(10),CONVERT(INT,SIGN([AmountIn])*FLOOR(ABS([amount_unit]*ONSTOCK.[AmountIn]/cAmount)))) + " +
                    "CONCAT(' ',ID_UnitOrder,' ') WHEN [AmountIn]<0 THEN '-' ELSE '' END  + CASE WHEN ABS(AmountIn) % CONVERT(int,(camount/amount_unit)) <>0 THEN CONVERT(varchar(10),CONVERT(int,ABS(AmountIn) % CONVERT(int,(camount/amount_unit))/ONSTOCK.Divisor)) " +
                        "+' '+ ISNULL(ONSTOCK.DivisorDesc,cUnit) ELSE '' END AS AmountInDesc \n" +
                    ",CASE WHEN FLOOR(ABS([amount_unit]*ONSTOCK.[SoldAmount]/cAmount))<>0 THEN CONVERT(varchar(10),CONVERT(INT,SIGN([SoldAmount])*FLOOR(ABS([amount_unit]*ONSTOCK.[SoldAmount]/cAmount)))) + " +
                    "CONCAT(' ',ID_UnitOrder,' ') WHEN [SoldAmount]<0 THEN '-' ELSE '' END  + CASE WHEN ABS([SoldAmount]) % CONVERT(int,(camount/amount_unit)) <>0 THEN CONVERT(varchar(10),CONVERT(int,ABS([SoldAmount]) % CONVERT(int,(camount/amount_unit))/ONSTOCK.Divisor)) " +
                        "+' '+ ISNULL(ONSTOCK.DivisorDesc,cUnit) ELSE '' END AS AmountOutDesc \n" +
                    ", 0 as ck,ONSTOCK.Divisor,ONSTOCK.DivisorDesc,ONSTOCK.ID_BuffetMenueForCorrection,ROUND(CorrInfo.price*(1+convert(money,tax)/100),2) AS CorrPrice\n" +
                "FROM ONSTOCK INNER JOIN dbo.tProducts ON tProducts.ID_Product=ONSTOCK.ID_Product INNER JOIN dbo.tProductCategory ON tProducts.ID_ProductCategory=tProductCategory.ID_ProductCategory INNER JOIN dbo.tStockPlace ON tStockPlace.ID_StockPlace=ONSTOCK.ID_StockPlace \n" +
                "LEFT JOIN dbo.tBuffetMenue AS CorrInfo ON CorrInfo.ID_BuffetMenue=ONSTOCK.ID_BuffetMenueForCorrection \n" +
                "LEFT JOIN \n" +
                "(SELECT ID_Product,ID_StockPlace,MAX(SortCode) AS SortCode,MAX(MinStock) AS MinStock FROM dbo.tProductStockplace\tGROUP BY  ID_Product,ID_StockPlace) AS tProductStockplace \n" +
                    " ON ONSTOCK.ID_StockPlace=tProductStockplace.ID_StockPlace \n" +
                "AND ONSTOCK.ID_Product=tProductStockplace.ID_Product ";
            // With bCheck only products with a CheckOnDayClose entry at that place remain; under
            // split day close the POS setting is inserted as is into the IN list, so it must hold
            // a comma-separated list of IDs.
            if (bCheck)
            {
                sSQL += "\nWHERE EXISTS (\n\tSELECT * FROM dbo.tProductStockPLace PSP WHERE PSP.ID_Product=ONSTOCK.ID_Product AND PSP.CheckOnDayClose<>0 AND PSP.ID_StockPlace=tStockPlace.ID_StockPlace ";
                if (GlobalVars.Setting.SplitDayClose && GlobalVars.Setting.POS != "0" && GlobalVars.Setting.POS.Length > 0)
                    sSQL += "\n AND PSP.ID_ContactPos IN (" + GlobalVars.Setting.POS + ")";
                sSQL += ") ";
            }
            // The condition is joined with AND when the bCheck filter has already opened the WHERE
            // clause, otherwise it opens it.
            if (StockPlaceToCheckMinAmount != null)
            {
                if (bCheck)
                    sSQL += "\nAND ";
                else
                    sSQL += "\nWHERE ";
                // The text must follow a slash in the path, so places without a parent never
                // match, and % or _ in it still act as LIKE wildcards. A row is kept when MinStock
                // exceeds the rounded-up order units: MinStock 5 with 27 at camount 6 gives
                // CEILING(4.5)=5, so it is not listed.
                sSQL += "\n tProductStockplace.MinStock>0 AND ISNULL(tStockPlace.ParentStockPlace + '/','') + tStockPlace.StockPlaceDesc LIKE '%/" + EscapeSqlLiteral(StockPlaceToCheckMinAmount) + "%' AND tProductStockplace.MinStock>CEILING(CONVERT(DECIMAL,amount)*amount_unit/camount)\n";
            }
            // Sorts by place hierarchy, then the place-specific sort code with ONSTOCK's as
            // fallback, then category hierarchy and product name.
            sSQL += "\nORDER BY tStockPlace.StockPlaceHierarchy,ISNULL(tProductStockplace.SortCode,ONSTOCK.SortCode),tProductCategory.ProductHierarchy,tProducts.ProductDesc;";
            return sSQL;
        }

        /// <summary>
        /// Lists the other products that share a recipe with the given one (MOrder 0) and then the
        /// members of its check group (MOrder 1); UNION removes duplicate pairs, but a product
        /// found both ways appears once with each MOrder.
        /// </summary>
        public string CheckForMixProducts(int ID_Product)
        {
            return "SELECT Mix.ID_Product,0 AS MOrder "
                    + "FROM tRecipe INNER JOIN  tRecipe AS MIX ON  MIX.ID_Recipe=tRecipe.ID_Recipe AND MIX.RecipeType=tRecipe.RecipeType AND MIX.ID_Product<>tRecipe.ID_Product "
                    + "WHERE tRecipe.ID_Product=" + ID_Product.ToString()
                    + "\nUNION \n"
                    + "SELECT [ID_ProductInGroup],1 FROM [dbo].[tProductCheckGroup] WHERE ID_Product=" + ID_Product.ToString() + "\n"
                    + "ORDER BY MOrder";
        }

        /// <summary>
        /// Returns Amount_unit per Counter step of the correction recipe set for this product and
        /// place, e.g. 30 / 3 = 10; Amount_unit 0 yields 1, and Counter&lt;&gt;0 keeps the division
        /// defined. If several rows match, TOP 1 without ORDER BY returns one of them.
        /// </summary>
        public string AmountForCounter(int ID_Product,int ID_StockPlace)
        {
            return "SELECT TOP 1 " +
                "CASE WHEN (tRecipe.Amount_unit=0) THEN 1 ELSE tRecipe.Amount_unit / tRecipe.Counter END AS CounterAmount " +
                "FROm tRecipe INNER JOIN tProductStockPLace " +
                "ON tRecipe.ID_Recipe=tProductStockPLace.ID_BuffetMenueForCorrection AND tRecipe.RecipeType='BM' " +
                "WHERE tProductStockPLace.ID_StockPlace=" + ID_StockPlace.ToString() +
                " AND tProductStockPLace.ID_Product=" + ID_Product.ToString()+
                " AND Counter<>0";
        }

        /// <summary>
        /// The gross price is price × (1 + tax/100) rounded to two places, e.g. 10 at 19 gives
        /// 11.90; because the WHERE tests ID_Product, menus without a recipe line for that product
        /// return no row despite the left join.
        /// </summary>
        public string StockCorrBookingInformationTable(int ID_BuffetMenue,int ID_Product)
        {
            return "SELECT MenueDesc,MenueNr,Round(price*(1+convert(money,tax)/100),2) AS grossprice," +
                    "tRecipe.Counter,tRecipe.Amount_unit " +
                    "FROM tBuffetMenue LEFT JOIN dbo.tRecipe ON tRecipe.ID_Recipe=tBuffetmenue.ID_BuffetMenue " +
                    " WHERE ID_BuffetMenue="+ID_BuffetMenue.ToString()+" AND ID_Product="+ID_Product.ToString();
        }

        /// <summary>
        /// Removes open-table rows with no menu and zero special price, rows with zero pieces, and
        /// rows with neither a table nor a contact (NULL or 0).
        /// </summary>
        public string OpenTableCleanup
        {
            get
            {
                return "DELETE dbo.tOpenTables WHERE ID_BuffetMenue=0 AND spprice=0" +
                    ";DELETE dbo.tOpenTables WHERE pieces=0;" +
                    "\nDELETE dbo.tOpenTables WHERE ID_Table=0 AND ISNULL(ID_Contact,0)=0;";
            }
        }

        /// <summary>
        /// Clears every table assignment, since the statement has no condition.
        /// </summary>
        public string AssignTableCleanup
        {
            get
            {
                return "DELETE dbo.tTableAssignments;";
            }
        }

        /// <summary>
        /// Counts invoices dated before DayCloseDate that are not yet in tDayCloseInvoices, running
        /// at once on the shared connection, which must already be open.
        /// </summary>
        public int DayCloseInvoiceCount(DateTime DayCloseDate)
        {
            string sSQL = "SELECT COUNT(*) AS CNT FROM dbo.tInvoiceContact"+
                (GlobalVars.Setting.SplitDayClose && GlobalVars.Setting.POS != "0" && GlobalVars.Setting.POS.Length >0 ? 
                "\nINNER JOIN dbo.tBuffetMenueSold ON  tInvoiceContact.ID_Invoice=tBuffetMenueSold.ID_Invoice\n"+
                "INNER JOIN tBuffetMenue ON tBuffetMenueSold.ID_BuffetMenue=tBuffetMenue.ID_BuffetMenue"
                :"")+
                "\n WHERE NOT EXISTS (SELECT * FROM dbo.tDayCloseInvoices WHERE dbo.tDayCloseInvoices.ID_Invoice=tInvoiceContact.ID_Invoice)";
            // Uses the same condition as the join above, so the POS filter is only added when the
            // joined tables are present.
            if (GlobalVars.Setting.SplitDayClose && GlobalVars.Setting.POS != "0" && GlobalVars.Setting.POS.Length > 0)
                sSQL += "\nAND (tBuffetMenue.ID_ContactPos IN (" + GlobalVars.Setting.POS + "))";
            sSQL += "\nAND InvoiceDate<" + Utils.SQLDate(DayCloseDate) + ";";

            object objCont = new System.Data.SqlClient.SqlCommand(sSQL, GlobalVars.DataBase.WBVSQLConnection).ExecuteScalar();
            // COUNT(*) always returns a row; the DBNull check just maps a missing value to 0.
            if (Convert.IsDBNull(objCont)) return 0;
            return Convert.ToInt32(objCont);
        }
        /// <summary>
        /// Counts the current user's invoices not yet in a day close, with no date limit.
        /// </summary>
        public int UserOpenDayCloseInvoiceCount()
        {
            string SQL = "SELECT COUNT(*) AS CNT FROM dbo.tInvoiceContact WHERE cUser='<UserName/>'  " +
                " AND NOT EXISTS (SELECT * FROM dbo.tDayCloseInvoices WHERE dbo.tDayCloseInvoices.ID_Invoice=tInvoiceContact.ID_Invoice)";

            // The user name replaces the placeholder inside the quoted literal, escaped first,
            // before the query runs on the shared connection.
            object objCont = new System.Data.SqlClient.SqlCommand(SQL.Replace("<UserName/>", EscapeSqlLiteral(GlobalVars.CurrentUser.UserName)), GlobalVars.DataBase.WBVSQLConnection).ExecuteScalar();
            if (Convert.IsDBNull(objCont)) return 0;
            return Convert.ToInt32(objCont);
        }
    }
}
