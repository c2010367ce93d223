/*
 * Builds SQL Server query text for till menu categories, product categories, product and stock
 * lookups, and payment settings; each member only returns a string for the caller to run. Several
 * buffet queries reuse one pattern: a window of the category tree around a chosen node,
 * inner-joined to a count of active menu items gathered through the hierarchy and through extra
 * sort links. Point-of-sale ID lists, passed in or read from classes.GlobalVars.Setting, are
 * rebuilt by IdList before they are inserted. Other settings read here are HideBuffetCategories,
 * MenueRows, RestaurantId and ComputerName.
 */
using System;
using System.Globalization;

namespace privitix
{
    public partial class SQLCommands
    {

        /// <summary>
        /// Returns, for each category at level 1 or deeper, the number of active menu items in that
        /// category or any category below it, with a separate row for each ID_Contact. A non-empty
        /// POS other than "0" limits items to those point-of-sale IDs. POS must not be null,
        /// because the Length check runs once POS differs from "0".
        /// </summary>
        public string CategoriesPOS(string POS)
        {
            // The self-join matches each item's own category (SUB) to every category whose
            // hierarchy contains it. IsDescendantOf is also true for the node itself, so an item
            // in /1/4/ is counted under both /1/4/ and /1/. An item is active when StartDate is
            // not in the future and EndDate is null or still ahead.
            string sRet = @"SELECT tBuffetCategory.ID_BuffetCategory, tBuffetCategory.BuffetCategoryDesc, tBuffetMenue.ID_Contact,tBuffetCategory.SortCode,tBuffetCategory.BackColor,tBuffetCategory.Columns AS MenuColumns,tBuffetCategory.Rows AS MenuRows 
,tBuffetCategory.BuffetHierarchy.GetLevel() AS Level ,COUNT(*) AS MCount 
FROM tBuffetMenue 
INNER JOIN dbo.tBuffetCategory AS SUB
  ON tBuffetMenue.ID_BuffetCategory=SUB.ID_BuffetCategory
INNER JOIN tBuffetCategory
  ON   SUB.BuffetHierarchy.IsDescendantOf(tBuffetCategory.BuffetHierarchy)=1
WHERE tBuffetMenue.StartDate<=GETDATE() 
  AND (tBuffetMenue.EndDate IS NULL OR tBuffetMenue.EndDate>GETDATE())
  AND tBuffetCategory.BuffetHierarchy.GetLevel()>=1 ";
            if (POS != "0" && POS.Length > 0)
            {
                sRet += " AND tBuffetMenue.ID_ContactPos IN (" + IdList(POS) + ") ";
            }
            // Every non-aggregated column is grouped, so MCount counts rows for each category and
            // contact pair; sorting by hierarchyid puts parents before their children, depth
            // first.
            sRet += "GROUP BY tBuffetCategory.BuffetHierarchy,tBuffetCategory.ID_BuffetCategory, tBuffetCategory.BuffetCategoryDesc, tBuffetMenue.ID_Contact,tBuffetCategory.SortCode,tBuffetCategory.BackColor,tBuffetCategory.Columns ,tBuffetCategory.Rows ORDER BY tBuffetCategory.BuffetHierarchy";
            return sRet;
        }

        /// <summary>
        /// Lists image file names for all categories that have one, so the caller can check or load
        /// them.
        /// </summary>
        public string CategoryImages
        {
            get
            {
                return "SELECT tBuffetCategory.ImageFileName FROM  tBuffetCategory   WHERE NOT ImageFileName IS NULL ";
            }
        }

        /// <summary>
        /// Builds the menu navigation window around the category ID_BuffetCategory. It returns
        /// every level-1 category shown on the till. Below level 1 it adds ancestors and
        /// descendants of the selected node no more than one level under it, plus the selected
        /// node's siblings. Categories with no active items are dropped by the inner join.
        /// </summary>
        public string BuffetCategoryHierarchy(string POS, int ID_BuffetCategory)
        {

            // Example: if the selected node is /2/5/ at level 2, the result holds all level-1
            // nodes, /2/5/ with its children at level 3, and the siblings under /2/ at level 2.
            // Grandchildren such as /2/5/1/3/ fail the level limit of @Level+1.
            string sRet = @"DECLARE @ID_BuffetCategory int,@BuffetHierarchy hierarchyid,@Level int
SET @ID_BuffetCategory =" + ID_BuffetCategory.ToString() + @"
    SELECT @BuffetHierarchy=BuffetHierarchy,@Level=BuffetHierarchy.GetLevel() FROM tBuffetCategory WHERE ID_BuffetCategory=@ID_BuffetCategory   
                     

	SELECT BM.ID_BuffetCategory,BM.ID_ParentBuffetCategory,BM.BuffetCategoryDesc,BM.SortCode,BM.BackColor,BM.Columns AS MenuColumns,BM.Rows  AS MenuRows, HS,EXISTING.ItemCount,BM.BuffetHierarchy.GetLevel() AS Level,BM.ImageFileName,BM.BuffetCategoryCode FROM 
	(SELECT ID_BuffetCategory,BuffetCategoryDesc,BuffetHierarchy,SortCode,BackColor,Columns,Rows,BuffetHierarchy.ToString()  AS HS,tBuffetCategory.ID_ParentBuffetCategory,tBuffetCategory.ImageFileName,tBuffetCategory.BuffetCategoryCode  FROM tBuffetCategory    
    WHERE tBuffetCategory.BuffetHierarchy.GetLevel()=1    
    AND tBuffetCategory.ShowOnTill=1 
    UNION   
    SELECT ID_BuffetCategory,BuffetCategoryDesc,BuffetHierarchy,SortCode,BackColor,Columns,Rows,BuffetHierarchy.ToString(),tBuffetCategory.ID_ParentBuffetCategory,tBuffetCategory.ImageFileName,tBuffetCategory.BuffetCategoryCode  FROM tBuffetCategory WHERE BuffetHierarchy.GetLevel()>1     
    AND (((BuffetHierarchy.IsDescendantOf(@BuffetHierarchy)=1 OR @BuffetHierarchy.IsDescendantOf(BuffetHierarchy)=1)   AND BuffetHierarchy.GetLevel()<=@Level+1    )
	OR (BuffetHierarchy.IsDescendantOf(@BuffetHierarchy.GetAncestor(1))=1   AND BuffetHierarchy.GetLevel()=@Level    ))
    ) AS BM
	INNER JOIN (
 SELECT ID_BuffetCategory,SUM(ItemCount) AS ItemCount FROM(
		SELECT tBuffetCategory.ID_BuffetCategory,COUNT(*) AS ItemCount FROM tBuffetMenue
		INNER JOIN tBuffetCategory AS SUB
		ON SUB.ID_BuffetCategory=tBuffetMenue.ID_BuffetCategory
		INNER JOIN tBuffetCategory 
		ON SUB.BuffetHierarchy.IsDescendantOf(tBuffetCategory.BuffetHierarchy)=1 
		WHERE tBuffetCategory.ShowOnTill=1 AND SUB.ShowOnTill=1 AND tBuffetMenue.StartDate<=GETDATE()
		AND  (tBuffetMenue.EndDate IS NULL OR tBuffetMenue.EndDate>GETDATE())";
            // The same POS rule as CategoriesPOS applies to both counting branches; the filter is
            // added to each branch separately so both totals use the same items.
            if (POS != "0" && POS.Length > 0)
            {
                sRet += @"
		AND tBUffetMenue.ID_ContactPOS IN (" + IdList(POS) + ")";
            }
            // The second branch counts items linked through tBuffetCategorySorting to a category
            // other than their own. UNION ALL keeps both counts, even when they are equal, and the
            // outer SUM adds them per category.
            sRet += @"
		GROUP BY tBuffetCategory.ID_BuffetCategory
UNION ALL
SELECT tBuffetCategory.ID_BuffetCategory,COUNT(*) AS ItemCount FROM tBuffetMenue
INNER JOIN tBuffetCategorySorting
ON tBuffetMenue.ID_BuffetMenue = tBuffetCategorySorting.ID_BuffetMenue
INNER JOIN dbo.tBuffetCategory
ON tBuffetCategory.ID_BuffetCategory = tBuffetCategorySorting.ID_BuffetCategory
WHERE tBuffetCategory.ShowOnTill = 1  AND tBuffetMenue.StartDate <= GETDATE()
AND(tBuffetMenue.EndDate IS NULL OR tBuffetMenue.EndDate > GETDATE())
AND tBuffetMenue.ID_BuffetCategory<> tBuffetCategorySorting.ID_BuffetCategory";
            if (POS != "0" && POS.Length > 0)
            {
                sRet += @"
		AND tBUffetMenue.ID_ContactPOS IN (" + IdList(POS) + ")";
            }
            sRet += @"
GROUP BY tBuffetCategory.ID_BuffetCategory) AS C
GROUP BY ID_BuffetCategory) AS EXISTING
		ON BM.ID_BuffetCategory=EXISTING.ID_BuffetCategory";

            // HideBuffetCategories, when set, is a comma-separated ID list. Those categories are
            // removed after the join, so they are missing from the result even when they hold
            // items.
            if (!string.IsNullOrEmpty(classes.GlobalVars.Setting.HideBuffetCategories))
            {
                sRet += @"
WHERE EXISTING.ID_BuffetCategory NOT IN(" + IdList(classes.GlobalVars.Setting.HideBuffetCategories) + @")";
            }
            // Rows come out level by level, and within a level in hierarchy order.
            sRet += @"
	ORDER BY BuffetHierarchy.GetLevel(),BuffetHierarchy";



            return sRet;
        }

        /// <summary>
        /// Returns the single root category at level 0 shaped like the other category queries.
        /// ID_ParentBuffetCategory and ItemCount are fixed to 0, and MenuRows comes from the
        /// MenueRows setting instead of the table's Rows column.
        /// </summary>
        public string StartBuffetCategory()
        {
            return @"SELECT BM.ID_BuffetCategory,0 AS ID_ParentBuffetCategory,BM.BuffetCategoryDesc,BM.SortCode,BM.BackColor,BM.Columns AS MenuColumns," + classes.GlobalVars.Setting.MenueRows.ToString() + @" AS MenuRows, HS,0 AS ItemCount,BM.BuffetHierarchy.GetLevel() AS Level, BM.ImageFileName,BM.BuffetCategoryCode FROM 
(SELECT ID_BuffetCategory, BuffetCategoryDesc, BuffetHierarchy, SortCode, BackColor, Columns, Rows, BuffetHierarchy.ToString() AS HS, tBuffetCategory.ID_ParentBuffetCategory, tBuffetCategory.ImageFileName, tBuffetCategory.BuffetCategoryCode 
FROM tBuffetCategory
WHERE tBuffetCategory.BuffetHierarchy.GetLevel()= 0) AS BM";
        }

        /// <summary>
        /// Returns the direct children of ParentId, matched by ID_ParentBuffetCategory rather than
        /// by hierarchy, each with the same two-branch active item count. Children without active
        /// items are dropped by the inner join. Rows are sorted by level and then SortCode.
        /// </summary>
        public string ChildBuffetCategories(string POS, int ParentId)
        {

            // The query uses the tokens <ID_BuffetCategory/> and <POSFILTER/>, which are replaced
            // once the literal is complete. Here a null, empty or "0" POS leaves the filter empty
            // instead of failing.
            return @"DECLARE @ID_BuffetCategory int;
            SET @ID_BuffetCategory =<ID_BuffetCategory/>;
    
            DECLARE @tmp table (ID_BuffetCategory int not null,ID_ParentBuffetCategory int null,BuffetCategoryDesc nvarchar(25),
            BuffetHierarchy hierarchyid,SortCode int,BackColor varchar(7),Columns int,Rows int,
            HS varchar(100),ItemCount int,Level int,ImageFileName nvarchar(255),BuffetCategoryCode nvarchar(5))                     
 
            
	          

	            INSERT INTO @tmp
	            (ID_BuffetCategory,ID_ParentBuffetCategory,BuffetCategoryDesc,
            BuffetHierarchy,SortCode,BackColor,Columns,Rows,HS,ItemCount,Level,ImageFileName ,BuffetCategoryCode)
	            SELECT BM.ID_BuffetCategory,BM.ID_ParentBuffetCategory,BM.BuffetCategoryDesc,BM.BuffetHierarchy,BM.SortCode,BM.BackColor,BM.Columns AS MenuColumns,BM.Rows  AS MenuRows, HS,EXISTING.ItemCount,BM.BuffetHierarchy.GetLevel() AS Level,BM.ImageFileName,BM.BuffetCategoryCode FROM 
	            (SELECT ID_BuffetCategory,BuffetCategoryDesc,BuffetHierarchy,SortCode,BackColor,Columns,Rows,BuffetHierarchy.ToString() AS HS,tBuffetCategory.ID_ParentBuffetCategory,tBuffetCategory.ImageFileName,tBuffetCategory.BuffetCategoryCode  
				FROM tBuffetCategory
				WHERE tBuffetCategory.ID_ParentBuffetCategory=@ID_BuffetCategory
                ) AS BM
	            INNER JOIN (
             SELECT ID_BuffetCategory,SUM(ItemCount) AS ItemCount FROM(
		            SELECT tBuffetCategory.ID_BuffetCategory,COUNT(*) AS ItemCount FROM tBuffetMenue
		            INNER JOIN tBuffetCategory AS SUB
		            ON SUB.ID_BuffetCategory=tBuffetMenue.ID_BuffetCategory
		            INNER JOIN tBuffetCategory 
		            ON SUB.BuffetHierarchy.IsDescendantOf(tBuffetCategory.BuffetHierarchy)=1 
		            WHERE tBuffetCategory.ShowOnTill=1 AND SUB.ShowOnTill=1 AND tBuffetMenue.StartDate<=GETDATE()
		            AND  (tBuffetMenue.EndDate IS NULL OR tBuffetMenue.EndDate>GETDATE())
		            <POSFILTER/>
		            GROUP BY tBuffetCategory.ID_BuffetCategory
            UNION ALL
                SELECT tBuffetCategory.ID_BuffetCategory,COUNT(*) AS ItemCount FROM tBuffetMenue
                INNER JOIN tBuffetCategorySorting
                ON tBuffetMenue.ID_BuffetMenue = tBuffetCategorySorting.ID_BuffetMenue
                INNER JOIN dbo.tBuffetCategory
                ON tBuffetCategory.ID_BuffetCategory = tBuffetCategorySorting.ID_BuffetCategory
                WHERE tBuffetCategory.ShowOnTill = 1  AND tBuffetMenue.StartDate <= GETDATE()
                AND(tBuffetMenue.EndDate IS NULL OR tBuffetMenue.EndDate > GETDATE())
                AND tBuffetMenue.ID_BuffetCategory<> tBuffetCategorySorting.ID_BuffetCategory
                <POSFILTER/>
                GROUP BY tBuffetCategory.ID_BuffetCategory) AS C
            GROUP BY ID_BuffetCategory) AS EXISTING
		            ON BM.ID_BuffetCategory=EXISTING.ID_BuffetCategory
		            ;
	

	        

            SELECT DISTINCT ID_BuffetCategory ,ID_ParentBuffetCategory ,BuffetCategoryDesc ,
            SortCode ,BackColor ,Columns AS MenuColumns ,Rows  AS MenuRows,HS ,ItemCount ,Level ,ImageFileName ,BuffetCategoryCode 
            FROM @tmp
            ORDER BY Level,SortCode;".Replace("<ID_BuffetCategory/>", ParentId.ToString())
            .Replace("<POSFILTER/>", ((string.IsNullOrEmpty(POS) || POS == "0") ? "" : "AND(tBuffetMenue.ID_ContactPOS IN(" + IdList(POS) + "))"));
        }

        /// <summary>
        /// Walks up from ID_BuffetCategory towards level 1 and collects the navigation window at
        /// each step. The window is the same one BuffetCategoryHierarchy builds, but each pass
        /// keeps only rows at or below the current node's level. The result is the selected branch
        /// plus the siblings and children of every ancestor on the way up.
        /// </summary>
        public string BuffetCategorySubHierarchy(string POS, int ID_BuffetCategory)
        {

            // @Level begins at 100 only so the WHILE body runs at least once. Inside the loop it
            // is reset from the current node's own level. Each pass then lowers it by one and
            // moves to the parent, and the loop ends once a level-1 node has been handled.
            // Example: starting at /1/3/7/ (level 3), the first pass adds /1/3/7/'s children,
            // /1/3/7/ itself and its siblings. The second pass, at /1/3/, adds level-2 siblings
            // and /1/3/'s children. The third pass, at /1/, adds all level-1 nodes and /1/'s
            // children, and then @Level is 0.
            return @"DECLARE @ID_BuffetCategory int,@BuffetHierarchy hierarchyid,@Level int=100,@ID_ParentBuffetCategory int
            SET @ID_BuffetCategory =<ID_BuffetCategory/>
    
            DECLARE @tmp table (ID_BuffetCategory int not null,ID_ParentBuffetCategory int null,BuffetCategoryDesc nvarchar(25),
            BuffetHierarchy hierarchyid,SortCode int,BackColor varchar(7),Columns int,Rows int,
            HS varchar(100),ItemCount int,Level int,ImageFileName nvarchar(255),BuffetCategoryCode nvarchar(5))                     
 
            WHILE @Level>0
            BEGIN
	
	            SELECT @BuffetHierarchy=BuffetHierarchy,
	            @Level=BuffetHierarchy.GetLevel(),
	            @ID_ParentBuffetCategory=ID_ParentBuffetCategory FROM tBuffetCategory WHERE ID_BuffetCategory=@ID_BuffetCategory   ;

	            INSERT INTO @tmp
	            (ID_BuffetCategory,ID_ParentBuffetCategory,BuffetCategoryDesc,
            BuffetHierarchy,SortCode,BackColor,Columns,Rows,HS,ItemCount,Level,ImageFileName ,BuffetCategoryCode)
	            SELECT BM.ID_BuffetCategory,BM.ID_ParentBuffetCategory,BM.BuffetCategoryDesc,BM.BuffetHierarchy,BM.SortCode,BM.BackColor,BM.Columns AS MenuColumns,BM.Rows  AS MenuRows, HS,EXISTING.ItemCount,BM.BuffetHierarchy.GetLevel() AS Level,BM.ImageFileName,BM.BuffetCategoryCode FROM 
	            (SELECT ID_BuffetCategory,BuffetCategoryDesc,BuffetHierarchy,SortCode,BackColor,Columns,Rows,BuffetHierarchy.ToString()  AS HS,tBuffetCategory.ID_ParentBuffetCategory,tBuffetCategory.ImageFileName,tBuffetCategory.BuffetCategoryCode  
	            FROM tBuffetCategory    
                WHERE tBuffetCategory.BuffetHierarchy.GetLevel()=1    
	            AND tBuffetCategory.ShowOnTill=1 
	            UNION
                SELECT ID_BuffetCategory,BuffetCategoryDesc,BuffetHierarchy,SortCode,BackColor,Columns,Rows,BuffetHierarchy.ToString() AS HS,tBuffetCategory.ID_ParentBuffetCategory,tBuffetCategory.ImageFileName,tBuffetCategory.BuffetCategoryCode  FROM tBuffetCategory WHERE BuffetHierarchy.GetLevel()>1     
                AND (((BuffetHierarchy.IsDescendantOf(@BuffetHierarchy)=1 OR @BuffetHierarchy.IsDescendantOf(BuffetHierarchy)=1)   AND BuffetHierarchy.GetLevel()<=@Level+1    )
	            OR (BuffetHierarchy.IsDescendantOf(@BuffetHierarchy.GetAncestor(1))=1   AND BuffetHierarchy.GetLevel()=@Level    ))
                ) AS BM
	            INNER JOIN (
             SELECT ID_BuffetCategory,SUM(ItemCount) AS ItemCount FROM(
		            SELECT tBuffetCategory.ID_BuffetCategory,COUNT(*) AS ItemCount FROM tBuffetMenue
		            INNER JOIN tBuffetCategory AS SUB
		            ON SUB.ID_BuffetCategory=tBuffetMenue.ID_BuffetCategory
		            INNER JOIN tBuffetCategory 
		            ON SUB.BuffetHierarchy.IsDescendantOf(tBuffetCategory.BuffetHierarchy)=1 
		            WHERE tBuffetCategory.ShowOnTill=1 AND SUB.ShowOnTill=1 AND tBuffetMenue.StartDate<=GETDATE()
		            AND  (tBuffetMenue.EndDate IS NULL OR tBuffetMenue.EndDate>GETDATE())
		            <POSFILTER/>
		            GROUP BY tBuffetCategory.ID_BuffetCategory
            UNION ALL
                SELECT tBuffetCategory.ID_BuffetCategory,COUNT(*) AS ItemCount FROM tBuffetMenue
                INNER JOIN tBuffetCategorySorting
                ON tBuffetMenue.ID_BuffetMenue = tBuffetCategorySorting.ID_BuffetMenue
                INNER JOIN dbo.tBuffetCategory
                ON tBuffetCategory.ID_BuffetCategory = tBuffetCategorySorting.ID_BuffetCategory
                WHERE tBuffetCategory.ShowOnTill = 1  AND tBuffetMenue.StartDate <= GETDATE()
                AND(tBuffetMenue.EndDate IS NULL OR tBuffetMenue.EndDate > GETDATE())
                AND tBuffetMenue.ID_BuffetCategory<> tBuffetCategorySorting.ID_BuffetCategory
                <POSFILTER/>
                GROUP BY tBuffetCategory.ID_BuffetCategory) AS C
            GROUP BY ID_BuffetCategory) AS EXISTING
		            ON BM.ID_BuffetCategory=EXISTING.ID_BuffetCategory
		            WHERE BuffetHierarchy.GetLevel()>=@Level
	

	            SET @Level=@Level-1;
	            SET @ID_BuffetCategory=@ID_ParentBuffetCategory;
	
            END

            SELECT DISTINCT ID_BuffetCategory ,ID_ParentBuffetCategory ,BuffetCategoryDesc ,
            SortCode ,BackColor ,Columns AS MenuColumns ,Rows  AS MenuRows,HS ,ItemCount ,Level ,ImageFileName ,BuffetCategoryCode 
            FROM @tmp
            ORDER BY Level,HS;".Replace("<ID_BuffetCategory/>", ID_BuffetCategory.ToString())
            .Replace("<POSFILTER/>", ((string.IsNullOrEmpty(POS) || POS == "0") ? "" : "AND(tBuffetMenue.ID_ContactPOS IN(" + IdList(POS) + "))"));
        }

        /// <summary>
        /// Builds the same navigation window as BuffetCategoryHierarchy over tProductCategory. Here
        /// the top visible level is 2, there is no visibility flag and no item count, and only the
        /// ID, description and level are returned.
        /// </summary>
        public string ProductCategoryHierarchy(int ID_ProductCategory)
        {



            return @"DECLARE @ID_ProductCategory int,@ProductHierarchy hierarchyid,@Level int
SET @ID_ProductCategory =" + ID_ProductCategory.ToString() + @"
    SELECT @ProductHierarchy=ProductHierarchy,@Level=ProductHierarchy.GetLevel() FROM tProductCategory WHERE ID_ProductCategory=@ID_ProductCategory   
                     
	
	SELECT BM.ID_ProductCategory,BM.ProductCategoryDesc,BM.ProductHierarchy.GetLevel() AS Level FROM 
	(SELECT ID_ProductCategory,ProductCategoryDesc,ProductHierarchy,ProductHierarchy.ToString()  AS HS FROM tProductCategory    
    WHERE ProductHierarchy.GetLevel()=2    
    UNION   
    SELECT ID_ProductCategory,ProductCategoryDesc,ProductHierarchy,ProductHierarchy.ToString()  FROm tProductCategory WHERE ProductHierarchy.GetLevel()>2     
    AND (((ProductHierarchy.IsDescendantOf(@ProductHierarchy)=1 OR @ProductHierarchy.IsDescendantOf(ProductHierarchy)=1)   AND ProductHierarchy.GetLevel()<=@Level+1    )
	OR (ProductHierarchy.IsDescendantOf(@ProductHierarchy.GetAncestor(1))=1   AND ProductHierarchy.GetLevel()=@Level    ))
    ) AS BM
	ORDER BY ProductHierarchy.GetLevel(),ProductHierarchy";
        }

        /// <summary>
        /// Lists all product categories from level 2 down, with the hierarchy as text. The self
        /// LEFT JOIN on GetAncestor(1) finds each row's parent ID, and ID_Parent is null when no
        /// row holds that parent path. Ordering by hierarchyid gives depth-first tree order.
        /// </summary>
        public string ProductCategories()
        {

            return @"SELECT tProductCategory.ID_ProductCategory,tProductCategory.ProductCategoryDesc,tProductCategory.ProductHierarchy.ToString() AS ProductHierarchy,tProductCategory.ProductHierarchy.ToString()  AS HS,tProductCategory.ProductHierarchy.GetLevel() AS Level,Ancestor.ID_ProductCategory AS ID_Parent
            FROM tProductCategory   
            LEFT JOIN tProductCategory   AS Ancestor
            ON Ancestor.ProductHierarchy=tProductCategory.ProductHierarchy.GetAncestor(1)  
            WHERE tProductCategory.ProductHierarchy.GetLevel()>=2        
            ORDER BY tProductCategory.ProductHierarchy";
        }

        /// <summary>
        /// Lists products in a product category and all of its subcategories, sorted by
        /// description. ID_ProductCategory 0 selects every category. The optional arguments each
        /// add one more condition; bOnStock also adds a calculated stock Amount and keeps only
        /// products with a positive stock.
        /// </summary>
        public string ProductByCategory(int ID_ProductCategory, string filter = null, bool bOnStock = false, int? ID_StockPlace = default, int? ID_Contact = default, int? ID_ToStockPlace = default)
        {

            // The most recent stocktaking dated before now supplies both the baseline counts (by
            // ID) and the cut-off date for the later movements.
            string sRet = @"DECLARE @LastStockTaking datetime,@LastStockTakingId int
SELECT TOP 1 @LastStockTakingId =ID_Stocktaking,@LastSTockTaking=StockTakingDate FROm tStockTaking WHERE StockTakingDate<GETDATE() ORDER BY StockTakingDate DESC
DECLARE @ID_ProductCategory int,@ProductHierarchy hierarchyid,@Level int
SET @ID_ProductCategory =" + ID_ProductCategory.ToString() + @"
    SELECT @ProductHierarchy=ProductHierarchy,@Level=ProductHierarchy.GetLevel() FROM tProductCategory WHERE ID_ProductCategory=@ID_ProductCategory   
	SELECT  tProducts.ID_Product,tProducts.ID_ProductCategory,tProducts.ProductDesc,tProducts.ID_UnitOrder,tProducts.EAN ,tProducts.cAmount,tProducts.cUnit,tProducts.amount_unit,tProductCategory.ProductCategoryDesc";
            if (bOnStock)
            {
                // The summed stock amount is scaled by amount_unit over cAmount: for example, an
                // amount of 12 with amount_unit 1 and cAmount 6 gives 2.
                sRet += ",convert(money,ONSTOCK.Amount)*convert(money,tProducts.amount_unit)/convert(money,tProducts.cAmount) AS Amount ";
            }
            sRet += @"
FROM dbo.tProducts INNER JOIN dbo.tProductCategory ON tProducts.ID_ProductCategory=tProductCategory.ID_ProductCategory
";

            if (bOnStock)
            {
                // STOCKCALC sums three sources per stock place and product: counts from the last
                // stocktaking, delivered amounts since that date, and sold quantities (pieces
                // times Amount_unit) as negative values. Each branch has its own qType literal, so
                // UNION cannot merge equal rows that come from different branches.
                sRet += @"
INNER JOIN (SELECT  ID_Product,sum(amount) AS amount FROM 
(SELECT 'ST' AS qType,ID_StockPlace,ID_Product,sum(tProductStocktaking.amount) AS amount,SUM(tProductStocktaking.Counter) AS Counter FROM dbo.tProductStocktaking WHERE ID_Stocktaking=@LastStockTakingId GROUP BY ID_StockPlace,ID_Product     
UNION      SELECT 'Order' AS qType,ID_StockPlace,ID_Product,sum(tProductOrder.deliveryamount) AS amount,0 AS Counter FROM dbo.tProductOrder WHERE deliverydate>=@LastStockTaking GROUP BY ID_StockPlace,ID_Product      
UNION     SELECT 'Sold' AS qType,ISNULL(tProductStockPLace.ID_StockPlace,tRecipe.ID_StockPlace) AS ID_Stockplave,tRecipe.ID_Product,-sum(tBuffetMenueSold.pieces*Amount_unit) AS amount,sum(tBuffetMenueSold.pieces*tRecipe.Counter) AS Counter FROM dbo.tBuffetMenueSold  INNER JOIN dbo.tBuffetMenue ON tBuffetMenueSold.ID_BuffetMenue=tBuffetMenue.ID_BuffetMenue INNER JOIN dbo.tRecipe ON tRecipe.ID_Recipe = tBuffetMenueSold.ID_BuffetMenue AND tRecipe.RecipeType=tBuffetMenueSold.SoldType  
LEFT JOIN dbo.tProductStockPLace ON tRecipe.ID_Product=tProductStockPLace.ID_Product AND tBuffetMenue.ID_ContactPOS=tProductStockPLace.ID_ContactPos AND tProductStockPLace.CheckOnDayClose<>0 
WHERE tBuffetMenueSold.orderdate>@LastStockTaking GROUP BY ISNULL(tProductStockPLace.ID_StockPlace,tRecipe.ID_StockPlace),tRecipe.ID_Product  ) AS STOCKCALC";
                // When ID_StockPlace is given, only movements for that stock place enter the sum;
                // otherwise stock across all places is added per product.
                if (ID_StockPlace.HasValue)
                {
                    sRet += @"
WHERE STOCKCALC.ID_StockPlace=" + ID_StockPlace.ToString();
                }
                sRet += @"
GROUP BY ID_Product
HAVING sum(amount)>0) AS ONSTOCK
ON tProducts.ID_Product=ONSTOCK.ID_Product ";
            }

            // The category test uses IsDescendantOf, which includes the category itself as well as
            // its subcategories.
            sRet += @"WHERE (@ID_ProductCategory=0 OR tProductCategory.ProductHierarchy.IsDescendantOf(@ProductHierarchy)=1)
";
            if (filter != null)
            {
                // Single quotes are doubled to keep the value one SQL literal, and the trailing %
                // makes it a prefix match; any % or _ inside filter still act as LIKE wildcards.
                sRet += " AND ProductDesc LIKE '" + filter.Replace("'", "''") + "%'";
            }
            if (ID_Contact.HasValue)
            {
                // Only products with a tProductDeliveryInfo row for this contact pass.
                sRet += " AND EXISTS (SELECT * FROM tProductDeliveryInfo AS PDI WHERE PDI.ID_Contact=" + ID_Contact.ToString() + " AND PDI.ID_Product=tProducts.ID_Product) ";
            }
            if (ID_ToStockPlace.HasValue)
            {
                // If the target stock place has no product assignments at all, every product
                // passes; otherwise only products assigned to that place pass.
                sRet += @"
AND (NOT EXISTS (SELECT * FROM tProductStockPLace AS ToStockPlace WHERE   ToStockPlace.ID_StockPlace=" + ID_ToStockPlace.ToString() + @" ) 
OR  EXISTS (SELECT * FROM tProductStockPLace AS ToStockPlace WHERE ToStockPlace.ID_Product=tProducts.ID_Product AND ToStockPlace.ID_StockPlace=" + ID_ToStockPlace.ToString() + " ))";
            }

            sRet += @"
ORDER BY ProductDesc";
            return sRet;
        }
        /// <summary>
        /// Returns the ID of one product whose EAN equals the given text. A null EAN is treated as
        /// an empty string, and quotes are doubled.
        /// </summary>
        public string ProductByEAN(string EAN)
        {
            return "SELECT TOP 1 ID_Product FROM dbo.tProducts WHERE EAN='" + (EAN ?? "").Replace("'", "''") + "'";
        }



        /// <summary>
        /// Returns the latest stocktaking date, or 1 January 2000 (style 104, day.month.year) when
        /// the table is empty.
        /// </summary>
        public string LastStockTaking
        {
            get
            {
                return "SELECT ISNULL(MAX(StockTakingDate),CONVERT(datetime,'1.1.2000',104)) FROM dbo.tStockTaking";
            }
        }
        /// <summary>
        /// Returns the latest day-close date, with the same 1 January 2000 fallback when no row
        /// exists.
        /// </summary>
        public string LastDayClose
        {
            get
            {
                return "SELECT ISNULL(MAX(DayCloseDate),CONVERT(datetime,'1.1.2000',104)) FROM dbo.tDayClose";
            }
        }
        /// <summary>
        /// Counts invoice contact rows with no ID_Online and a positive ID_Invoice.
        /// </summary>
        public string InvoicesToTransferCount
        {
            get
            {
                return @"SELECT COUNT(*)
FROM tInvoiceContact
WHERE ID_Online IS NULL AND ID_Invoice>0";
            }

        }

        /// <summary>
        /// Reads this computer's stored value for the LastPaymentControllDayClose key and converts
        /// it as a style 104 date. MAX picks the latest if there are several rows, and 1 January
        /// 2000 is returned when there are none. Both values are passed through
        /// classes.Utils.SQLText before they are inserted.
        /// </summary>
        public string LastPaymentControllDayClose
        {
            get
            {
                return "SELECT ISNULL(MAX(CONVERT(datetime,SettingValue,104)),CONVERT(datetime,'1.1.2000',104)) FROM dbo.tOfflinePOSSettings WHERE ComputerName=" + classes.Utils.SQLText(classes.GlobalVars.Setting.ComputerName) + " AND OfflineSettingKey=" + classes.Utils.SQLText("LastPaymentControllDayClose") + ";";
            }
        }

        /// <summary>
        /// Lists stock places that have a parent, sorted by StockPlaceHierarchy. The display name
        /// is the part of ParentStockPlace after its first '/', then '/', then the place's own
        /// description. For example, a parent "A/B" and the description "C" give "B/C". A parent
        /// without '/' gives just the description.
        /// </summary>
        public string StockPlace
        {
            get
            {
                // With a point-of-sale setting, a place is listed if it is linked to one of those
                // POS IDs or has no assignment checked at day close. The setting must not be null
                // here.
                if (classes.GlobalVars.Setting.POS != "0" && classes.GlobalVars.Setting.POS.Length > 0)
                {
                    return @"SELECT ID_StockPlace,CASE WHEN CHARINDEX('/',ParentStockPlace)=0 THEN StockPlaceDesc ELSE ISNULL(RIGHT(ParentStockPlace,LEN(ParentStockPlace)-CHARINDEX('/',ParentStockPlace))+'/','') + StockPlaceDesc END AS StockPlaceDesc 
FROM tStockPlace 
WHERE NOT ID_ParentStockPlace IS NULL 
AND (EXISTS (SELECT * FROM tProductStockPlace AS PSP WHERE PSP.ID_StockPlace=tStockPlace.ID_StockPlace AND PSP.ID_ContactPos IN (" + IdList(classes.GlobalVars.Setting.POS) + @")) 
OR NOT EXISTS (SELECT * FROM tProductStockPlace AS PSP WHERE PSP.ID_StockPlace=tStockPlace.ID_StockPlace  AND PSP.CheckOnDayClose=1))
ORDER BY StockPlaceHierarchy";
                }
                else
                {
                    // When ParentStockPlace is null, CHARINDEX yields null and the ELSE branch
                    // runs; RIGHT and the '/' concatenation then give null, so ISNULL reduces the
                    // name to the description alone.
                    return @"SELECT ID_StockPlace,CASE WHEN CHARINDEX('/',ParentStockPlace)=0 THEN StockPlaceDesc ELSE ISNULL(RIGHT(ParentStockPlace,LEN(ParentStockPlace)-CHARINDEX('/',ParentStockPlace))+'/','') + StockPlaceDesc END AS StockPlaceDesc 
FROM tStockPlace 
WHERE NOT ID_ParentStockPlace IS NULL 
ORDER BY StockPlaceHierarchy";
                }
            }
        }

        /// <summary>
        /// Lists the ID and code of every contact whose ContactCategory is 3, sorted by code.
        /// </summary>
        public string DeliveryContact
        {
            get
            {
                return "SELECT ID_Contact,ContactCode FROM tContacts WHERE ContactCategory=3 ORDER BY ContactCode";
            }
        }

        /// <summary>
        /// Lists the full settings of the payment categories currently valid for the configured
        /// restaurant, meaning started and not yet ended.
        /// </summary>
        public string PaymentCategories
        {
            get
            {
                // Sorting puts standard entries first, then the entry named exactly 'bar', then
                // others by the position of 'bar' in the description, descending. For example,
                // 'karte bar' (position 7) comes before 'bar karte' (position 1), and names
                // without it (position 0) come last.
                return @"SELECT tContactPaymentCategory.ID_ContactPaymentCategory, tContactPaymentCategory.ID_Contact, tContactPaymentCategory.ID_PaymentCategory, tContactPaymentCategory.PaymentCategoryDesc, tContactPaymentCategory.reqID, tContactPaymentCategory.reqCashless, tContactPaymentCategory.reqBook, tContactPaymentCategory.openDrawer, tContactPaymentCategory.isCash, tContactPaymentCategory.isStandard,tContactPaymentCategory.ID_CardType,tContactPaymentCategory.ID_FTPayItemCase,tContactPaymentCategory.IsVoucher ,tContactPaymentCategory.MinAmount,tContactPaymentCategory.MaxAmount,tContactPaymentCategory.SortCode,tContactPaymentCategory.AggregationGroup,tContactPaymentCategory.BackColor
FROM tContactPaymentCategory INNER JOIN tPaymentCategory ON tContactPaymentCategory.ID_PaymentCategory = tPaymentCategory.ID_PaymentCategory WHERE ID_Contact=" + classes.GlobalVars.Setting.RestaurantId.ToString() + @" AND tContactPaymentCategory.StartDate<=GetDate() AND (tContactPaymentCategory.EndDate>GetDate() Or tContactPaymentCategory.EndDate Is Null)
ORDER BY IsStandard Desc,CASE WHEN tContactPaymentCategory.PaymentCategoryDesc='bar' THEN 0 ELSE 1 END,CHARINDEX('bar',tContactPaymentCategory.PaymentCategoryDesc) DESC;";
            }
        }

        /// <summary>
        /// Returns only the ID and description of the restaurant's currently valid payment
        /// categories, with the same date rule and no ordering.
        /// </summary>
        public string PaymentCategoryList
        {
            get
            {
                return "SELECT tContactPaymentCategory.ID_ContactPaymentCategory, tContactPaymentCategory.PaymentCategoryDesc  FROM tContactPaymentCategory WHERE tContactPaymentCategory.ID_Contact=" + classes.GlobalVars.Setting.RestaurantId.ToString() + " AND tContactPaymentCategory.StartDate<=GetDate() AND (tContactPaymentCategory.EndDate>GetDate() Or tContactPaymentCategory.EndDate Is Null);";
            }
        }

        /// <summary>
        /// Rebuilds a comma-separated ID list by parsing each part as an int, so only integer text
        /// reaches the SQL: " 3, 07" becomes "3,7". An empty part, such as from "1,,2" or a
        /// trailing comma, non-numeric text, or a value outside the int range makes int.Parse
        /// throw. A null list throws on Split.
        /// </summary>
        private static string IdList(string ids)
        {
            string[] parts = ids.Split(',');
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = int.Parse(parts[i].Trim(), CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            }
            return string.Join(",", parts);
        }
    }
}
