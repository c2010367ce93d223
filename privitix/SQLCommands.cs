/*
 * Builds T-SQL command text for a point-of-sale client: customer lookups, menu item lists by
 * category or PLU, side dishes, text-box chains, menu additions and items sold under a terminal
 * transaction. Nearly every member only returns a string, and the caller runs it. The restaurant
 * id is read from GlobalVars.Setting on each call, so every query reflects the setting at the time
 * it is built. POS id lists go through PosIdList before being inserted, and the longer templates
 * are filled by string.Replace on placeholder tags. MealPrinter is the one member that runs a
 * query itself, on the shared GlobalVars.DataBase connection, and it caches the answer.
 */
using privitix.classes;
using System;
using System.Data.SqlClient;
using System.Data;
using System.Globalization;

namespace privitix
{
    public partial class SQLCommands
    {
        public SQLCommands()
        {

        }
        private int m_recordnr;
        /// <summary>
        /// Cache for MealPrinter; null means no usable value has been read yet, so the query runs
        /// again on the next get.
        /// </summary>
        private string m_mealprinter = null;
        /// <summary>
        /// Category id that is concatenated into the MealPrinter query as a literal.
        /// </summary>
        const string ID_MEALPOSCATEGORY = "5"; 
         /// <summary>
         /// Printers value of the first tContactPOS row in the meal category, read once and then
         /// served from m_mealprinter; an empty string is returned, and not cached, when no value
         /// is found.
         /// </summary>
         public string MealPrinter
        {
            get
            {
                // A non-null cache returns at once, so the database is queried at most until the
                // first successful read.
                if (m_mealprinter != null)
                    return m_mealprinter;
                if (m_mealprinter == null)
                {
                    // TOP 1 has no ORDER BY, so when several rows share the category the row
                    // returned is whichever SQL Server picks.
                    string SQLCommand = "SELECT TOP 1 Printers FROM tContactPOS WHERE ID_POSCategory="+ID_MEALPOSCATEGORY;
                    SqlCommand SQL_Command = new SqlCommand();
                    SQL_Command.Connection = GlobalVars.DataBase.WBVSQLConnection;
                    SQL_Command.CommandText = SQLCommand;
                    // ExecuteScalar needs the shared connection to be open; any exception it
                    // raises comes before the try block and reaches the caller.
                    object result=SQL_Command.ExecuteScalar();
                    try
                    {
                        // ExecuteScalar gives DBNull for a NULL column but plain null when no row
                        // matches; null passes this test and fails on ToString below.
                        if (!Convert.IsDBNull( result))
                        {
                            m_mealprinter = result.ToString();
                            return m_mealprinter;    
                        }
                        else    
                            return "";
                    }
                    catch
                    {
                         // Covers the no-row case: result.ToString() on null throws, and the
                         // getter returns an empty string with the cache left null.
                         return "";
                    }
                }
                else
                    return "";
            }
        }
        /// <summary>
        /// Normalises a comma-separated id list for an IN clause by parsing each part as a long
        /// with the invariant culture and printing it back, so only digits and commas reach the
        /// SQL. Example: " 3, 07,12" becomes "3,7,12". An empty part such as "3,,4" or an empty
        /// input throws FormatException, a value beyond the long range throws OverflowException,
        /// and a null POS throws NullReferenceException at Split.
        /// </summary>
        private static string PosIdList(string POS)
        {
            string[] parts = POS.Split(',');
            for (int i = 0; i < parts.Length; i++)
                parts[i] = long.Parse(parts[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            return string.Join(",", parts);
        }
        public string AddSQLTransactionToCommand(string sqlCommand)
        {
           return  "BEGIN TRY\n"+
                    "BEGIN Transaction\n" +
                    sqlCommand+"\n"+ 
                    "IF @@TranCount>0\n" +
                    "COMMIT Transaction\n"+
                    "END TRY\n" +
                    "BEGIN CATCH\n" +
                    "IF @@TRANCOUNT>0\n"+
                    "ROLLBACK Transaction;\n"+
                    "THROW;\n"+
                    "END CATCH";
        }

        /// <summary>
        /// Query for every active member of the current restaurant's employee groups, plus their
        /// support settings. The LEFT JOIN with MAX collapses several support-calculation rows into
        /// one row per person and group, and a group with no calculation gets NULL absamount and
        /// percentage. An exitdate of today still counts as active, because GetDate() is cut to a
        /// date before the comparison.
        /// </summary>
        public string Customer
        {
            get
            {
                // TelefonSearch and AddressSearch wrap each part in ISNULL so that one missing
                // field does not make the whole lowercase search key NULL. TelefonSearch also
                // strips spaces, so "0171 23" and mobile "45" become "017123" plus "45".
                // SearchField has no ISNULL, so a NULL in any of its three parts makes it NULL.
                return "SELECT tEmployeeGroups.ID_Contact, tContactEmployeeGroup.ID_Contact AS ID_Person, tContactEmployeeGroup.IdentityNr,\n" +
                "tContactEmployeeGroup.PersonalNr, tContactEmployeeGroup.ContactCode,tContactEmployeeGroup.CompanyName,tContactEmployeeGroup.FirstName,tContactEmployeeGroup.LastName,\n" +
                "tContactEmployeeGroup.Street,tContactEmployeeGroup.PostalCode,tContactEmployeeGroup.City,tContactEmployeeGroup.Country,\n"+
                "tContactEmployeeGroup.Email,tContactEmployeeGroup.Telefon,tContactEmployeeGroup.Mobile,\n" +
                "LOWER(REPLACE(ISNULL(tContactEmployeeGroup.Telefon,'')+ISNULL(tContactEmployeeGroup.Mobile,''),' ','')) AS TelefonSearch, \n" +
                "LOWER(ISNULL(tContactEmployeeGroup.PostalCode,'')+ISNULL(tContactEmployeeGroup.City,'')+ISNULL(tContactEmployeeGroup.Street,'')) AS AddressSearch ,\n" +
                "tContactEmployeeGroup.cashless, Max(tContactSupportCalculation.absamount) AS absamount, Max(tContactSupportCalculation.percentage) AS percentage, \n"+
                "Max(tEmployeeGroups.maxamount) AS maxamount, tEmployeeGroups.taxsupport, tEmployeeGroups.ID_EmployeeGroup,'' AS SMSShort,\n" +
                "LOWER(tContactEmployeeGroup.ContactCode + tContactEmployeeGroup.IdentityNr + tContactEmployeeGroup.PersonalNr) AS SearchField\n" +
                "FROM (tContactEmployeeGroup INNER JOIN tEmployeeGroups ON tContactEmployeeGroup.ID_EmployeeGroup = tEmployeeGroups.ID_EmployeeGroup)\n" +
                "LEFT JOIN tContactSupportCalculation ON tEmployeeGroups.ID_EmployeeGroup = tContactSupportCalculation.ID_EmployeeGroup\n" +
                "WHERE (((tContactEmployeeGroup.exitdate)>=CONVERT(DATE,GetDate()) Or (tContactEmployeeGroup.exitdate) Is Null) AND ((tEmployeeGroups.ID_Contact)="+GlobalVars.Setting.RestaurantId.ToString()+")) \n"+
                "GROUP BY tEmployeeGroups.ID_Contact, tContactEmployeeGroup.ID_Contact, tContactEmployeeGroup.IdentityNr, tContactEmployeeGroup.PersonalNr, tContactEmployeeGroup.ContactCode, tContactEmployeeGroup.cashless,tEmployeeGroups.taxsupport, tEmployeeGroups.ID_EmployeeGroup,tContactEmployeeGroup.CompanyName,tContactEmployeeGroup.FirstName,tContactEmployeeGroup.LastName,tContactEmployeeGroup.Street,tContactEmployeeGroup.PostalCode,tContactEmployeeGroup.City,tContactEmployeeGroup.Country,tContactEmployeeGroup.Email,tContactEmployeeGroup.Mobile,tContactEmployeeGroup.Telefon;";
            }
        }
        /// <summary>
        /// Same customer query narrowed by ContactCode LIKE, without CompanyName or the phone and
        /// address search columns. A null filter throws at Replace.
        /// </summary>
        public string CustomerOnDemand(string filter)
        {
            // Turns the user wildcard into the SQL one, so "12*" matches every code that starts
            // with 12. The result then goes through Utils.SQLText before it is inserted.
            filter=filter.Replace("*", "%");
              return "SELECT tEmployeeGroups.ID_Contact, tContactEmployeeGroup.ID_Contact AS ID_Person, tContactEmployeeGroup.IdentityNr, tContactEmployeeGroup.PersonalNr, tContactEmployeeGroup.ContactCode,tContactEmployeeGroup.FirstName,tContactEmployeeGroup.LastName,tContactEmployeeGroup.Street,tContactEmployeeGroup.PostalCode,tContactEmployeeGroup.City,tContactEmployeeGroup.Country,tContactEmployeeGroup.Email,tContactEmployeeGroup.Telefon,tContactEmployeeGroup.Mobile, tContactEmployeeGroup.cashless, Max(tContactSupportCalculation.absamount) AS absamount, Max(tContactSupportCalculation.percentage) AS percentage, Max(tEmployeeGroups.maxamount) AS maxamount, tEmployeeGroups.taxsupport, tEmployeeGroups.ID_EmployeeGroup,'' AS SMSShort,LOWER(tContactEmployeeGroup.ContactCode + tContactEmployeeGroup.IdentityNr + tContactEmployeeGroup.PersonalNr) AS SearchField FROM (tContactEmployeeGroup INNER JOIN tEmployeeGroups ON tContactEmployeeGroup.ID_EmployeeGroup = tEmployeeGroups.ID_EmployeeGroup) LEFT JOIN tContactSupportCalculation ON tEmployeeGroups.ID_EmployeeGroup = tContactSupportCalculation.ID_EmployeeGroup WHERE (((tContactEmployeeGroup.exitdate)>=CONVERT(DATE,GetDate()) Or (tContactEmployeeGroup.exitdate) Is Null) AND ((tEmployeeGroups.ID_Contact)=" + GlobalVars.Setting.RestaurantId.ToString()+
              ")) AND ContactCode LIKE "+ Utils.SQLText(filter)+
              "\nGROUP BY tEmployeeGroups.ID_Contact, tContactEmployeeGroup.ID_Contact, tContactEmployeeGroup.IdentityNr, tContactEmployeeGroup.PersonalNr, tContactEmployeeGroup.ContactCode, tContactEmployeeGroup.cashless,tEmployeeGroups.taxsupport, tEmployeeGroups.ID_EmployeeGroup,tContactEmployeeGroup.FirstName,tContactEmployeeGroup.LastName,tContactEmployeeGroup.Street,tContactEmployeeGroup.PostalCode,tContactEmployeeGroup.City,tContactEmployeeGroup.Country,tContactEmployeeGroup.Email,tContactEmployeeGroup.Telefon,tContactEmployeeGroup.Mobile;";
        }
        /// <summary>
        /// Id and code of every active contact across all restaurants, sorted by code; no
        /// restaurant filter is applied.
        /// </summary>
        public string CustomerList
        {
            get
            {
                return "SELECT  tContactEmployeeGroup.ID_Contact AS ID_Contact,  tContactEmployeeGroup.ContactCode FROM dbo.tContactEmployeeGroup WHERE tContactEmployeeGroup.exitdate>=CONVERT(DATE,GetDate()) Or tContactEmployeeGroup.exitdate Is Null ORDER BY tContactEmployeeGroup.ContactCode;";
            }
        }
        /// <summary>
        /// Builds the item query for the current restaurant. POS "0" means no POS filter, and any
        /// other value must be a list PosIdList can parse. Current limits rows to the date window
        /// StartDate &lt;= now &lt; EndDate, and a NULL EndDate is open-ended. onTS keeps only POS
        /// rows flagged onTS. The ORDER BY is added only when border is true, so otherwise the row
        /// order is undefined.
        /// </summary>
        public string AllItems(bool border, bool Current, string POS,bool onTS=true)
        {
            string SQLCMD = "SELECT tBuffetMenue.ID_BuffetMenue,ISNULL(tBuffetMenue.ButtonCode,tBuffetMenue.MenueDesc) AS MenueDesc,ISNULL(tBuffetMenue.PrintCode,ISNULL(tBuffetMenue.ButtonCode,tBuffetMenue.MenueDesc)) AS PrintMenueDesc,ISNULL(tBuffetMenue.PLU,tBuffetMenue.MenueNr) AS MenueNr,tBuffetMenue.ID_Menue,tBuffetMenue.price,  tBuffetMenue.supporting, tBuffetMenue.tax, tBuffetMenue.ID_BuffetCategory, 0 as addsupport, 'BM' AS Selltype, ISNULL(tBuffetMenue.SortCode,tBuffetMenue.BS2000NR) AS SortCode , tBuffetMenue.Printers,tBuffetMenue.BackColor,ISNULL(tBuffetMenue.Columns,1) AS Columns,ISNULL(tBuffetMenue.Rows,1) AS Rows,tBuffetMenue.ProductionInfo,tBuffetCategory.CourseNr AS DefaultCourseNr,'' AS SMSShort,tBuffetMenue.MinSideDish,tBuffetMenue.MaxSideDish ,tBuffetMenue.FavoritePos,tBuffetMenue.EAN,DispensingSystemCode,tBuffetCategory.BuffetHierarchy.ToString() AS BuffetCategorySorter,tBuffetCategory.AggregationDesc,tBuffetMenue.PermitEnterPrice,tBuffetMenue.PermitEnterText,tBuffetCategory.ShowOnTill,tBuffetMenue.EnterWeight,tBuffetMenue.ID_Unit,tBUffetMenue.AmountPerUnit,ISNULL(tBuffetMenue.HasAddition,0) AS HasAddition,tBuffetMenue.ProductJson,UseAreaPrinter,0 AS AdditionCount\n" +
                     "FROM tBuffetMenue INNER JOIN tContactPOS ON tBuffetMenue.ID_ContactPOS = tContactPOS.ID_ContactPOS ";
                SQLCMD += " INNER JOIN dbo.tBuffetCategory ON tBuffetMenue.ID_BuffetCategory=tBuffetCategory.ID_BuffetCategory";
            SQLCMD += " WHERE tBuffetMenue.ID_Contact=" + GlobalVars.Setting.RestaurantId.ToString();
            // Filters are added after the fixed WHERE on ID_Contact, so each one starts with AND
            // and they can be combined in any order.
            if (onTS)
                SQLCMD += "\nAND  tContactPOS.onTS=1 ";
            if (POS != "0")
                SQLCMD = SQLCMD + " AND (tBuffetMenue.ID_ContactPOS IN (" + PosIdList(POS) + ")) ";
            if (Current)
                SQLCMD += " AND tBuffetMenue.StartDate<=GetDate() AND (tBuffetMenue.EndDate>GetDate() Or tBuffetMenue.EndDate Is Null) ";
            // ORDER BY uses the select-list aliases BuffetCategorySorter, SortCode and MenueDesc,
            // which SQL Server allows, so rows group by hierarchy path, then category, then sort
            // code and button text.
            if (border)
                SQLCMD += " ORDER BY  BuffetCategorySorter,tBuffetMenue.ID_BuffetCategory,SortCode,MenueDesc;";
            
            return SQLCMD;
        }
        /// <summary>
        /// Returns the primary-key column and rowhash for every row of dbo.TableName. Both names
        /// are inserted as given, so the caller must supply real identifiers.
        /// </summary>
        public string Hashes(string TableName,string PKColumnName)
        {
            return "SELECT " +PKColumnName+",rowhash FROM dbo."+TableName+";";
        }
        /// <summary>
        /// Single-item lookup by PLU with the same POS, Current and onTS filters as AllItems. It
        /// lacks the ProductJson, UseAreaPrinter and AdditionCount columns, and FavoritePos is a
        /// ROW_NUMBER over POS sort code and favourite position instead of the stored value.
        /// </summary>
        public string GetItemByPLU(int PLU, bool Current, string POS, bool onTS = true)
        {
            string SQLCMD = "SELECT TOP 1 tBuffetMenue.ID_BuffetMenue,ISNULL(tBuffetMenue.ButtonCode,tBuffetMenue.MenueDesc) AS MenueDesc,ISNULL(tBuffetMenue.PrintCode,ISNULL(tBuffetMenue.ButtonCode,tBuffetMenue.MenueDesc)) AS PrintMenueDesc,ISNULL(tBuffetMenue.PLU,tBuffetMenue.MenueNr) AS MenueNr,tBuffetMenue.ID_Menue,tBuffetMenue.price,  tBuffetMenue.supporting, tBuffetMenue.tax, tBuffetMenue.ID_BuffetCategory, 0 as addsupport, 'BM' AS Selltype, ISNULL(tBuffetMenue.SortCode,tBuffetMenue.BS2000NR) AS SortCode , tBuffetMenue.Printers,tBuffetMenue.BackColor,ISNULL(tBuffetMenue.Columns,1) AS Columns,ISNULL(tBuffetMenue.Rows,1) AS Rows,tBuffetMenue.ProductionInfo,tBuffetCategory.CourseNr AS DefaultCourseNr,'' AS SMSShort,tBuffetMenue.MinSideDish,tBuffetMenue.MaxSideDish ,ROW_NUMBER() OVER (ORDER BY tContactPos.SortCode,tBuffetMenue.FavoritePos) AS FavoritePos,tBuffetMenue.EAN,DispensingSystemCode,tBuffetCategory.BuffetHierarchy.ToString() AS BuffetCategorySorter,tBuffetCategory.AggregationDesc,tBuffetMenue.PermitEnterPrice,tBuffetMenue.PermitEnterText,tBuffetCategory.ShowOnTill,tBuffetMenue.EnterWeight,tBuffetMenue.ID_Unit,tBUffetMenue.AmountPerUnit,ISNULL(tBuffetMenue.HasAddition,0) AS HasAddition\n" +
                "FROM tBuffetMenue INNER JOIN tContactPOS ON tBuffetMenue.ID_ContactPOS = tContactPOS.ID_ContactPOS ";
            SQLCMD += " INNER JOIN dbo.tBuffetCategory ON tBuffetMenue.ID_BuffetCategory=tBuffetCategory.ID_BuffetCategory";
            SQLCMD += " WHERE tBuffetMenue.ID_Contact=" + GlobalVars.Setting.RestaurantId.ToString();
            // Matches ISNULL(PLU, MenueNr), so an item with no PLU can be found by its menu
            // number. When several rows match, TOP 1 without ORDER BY returns any one of them.
            SQLCMD += "\nAND ISNULL(tBuffetMenue.PLU,tBuffetMenue.MenueNr)=" + PLU.ToString();
            if (onTS)
                SQLCMD += "\nAND  tContactPOS.onTS=1 ";
            if (POS != "0")
                SQLCMD = SQLCMD + " AND (tBuffetMenue.ID_ContactPOS IN (" + PosIdList(POS) + ")) ";
            if (Current)
                SQLCMD += " AND tBuffetMenue.StartDate<=GetDate() AND (tBuffetMenue.EndDate>GetDate() Or tBuffetMenue.EndDate Is Null) ";
            
            return SQLCMD;
        }
        /// <summary>
        /// Every addition row whose parent menu is inside its date window, for all restaurants.
        /// Ordering by the parent id keeps each menu's additions in one block.
        /// </summary>
        public string MenuesToAdd
        {
            get
            {
                return "SELECT tBuffetMenueAddition.[ID_BuffetMenueAddition],tBuffetMenueAddition.[ID_BuffetMenue],tBuffetMenueAddition.[ID_BuffetMenueToAdd]\n"+
                ", tBuffetMenueAddition.[ID_AdditionCategory],tBuffetMenueAddition.[Pieces],tBuffetMenueAddition.[NetPrice]\n"+
                "FROM [dbo].[tBuffetMenueAddition]\n"+
                "INNER JOIN dbo.tBuffetMenue ON tBuffetMenue.ID_BuffetMenue=tBuffetMenueAddition.ID_BuffetMenue\n"+
                "WHERE tBuffetMenue.StartDate<=GetDate() AND (tBuffetMenue.EndDate>GetDate() Or tBuffetMenue.EndDate Is Null)\n"+
                "ORDER BY tBuffetMenueAddition.ID_BuffetMenue";
            }
        }
        /// <summary>
        /// Items for the category subtree and for other items pinned to this category through
        /// tBuffetCategorySorting. The first UNION branch takes items whose category is the given
        /// one or a descendant (IsDescendantOf includes the node itself) and sets ForeignCategory
        /// 0. The second branch takes items pinned from any category and sets it to 1. ROW_NUMBER
        /// per item ordered by ForeignCategory keeps one row, preferring the subtree row, and the
        /// Adds subquery adds the count of addition rows, with 0 when there are none.
        /// </summary>
        public string AllItemsByCategory(int ID_BuffetCategory, bool border, bool Current, string POS)
        {
            // S is 0 for items with a sorting row for this category and 1 otherwise, so pinned
            // items come first. For a pinned item SortCode becomes its sorting code plus 1, so
            // code 4 becomes 5. R ranks the unpinned items by hierarchy; pinned items give NULL,
            // which SQL Server sorts first, so they all share rank 1. In the UNION the second
            // branch's column names follow the first branch's.
            string SQLCMD = "DECLARE @BuffetHierarchy hierarchyid\r\n                        SELECT @BuffetHierarchy=BuffetHierarchy FROM tBuffetCategory WHERE ID_BuffetCategory=<ID_BuffetCategory/>;\r\n\r\n                        SELECT C.ID_BuffetMenue, MenueDesc,PrintMenueDesc,MenueNr,ID_Menue,price,  supporting, tax, ID_BuffetCategory, addsupport, Selltype, \r\n                        SortCode ,Printers,BackColor, Columns,Rows, FavoritePos,DispensingSystemCode,BuffetCategorySorter,\r\n\t\t\t\t\t\tPermitEnterPrice,PermitEnterText,EnterWeight,\r\n                        ID_Unit,AmountPerUnit ,\r\n\t\t\t\t\t\t S,R,UseAreaPrinter,\r\n                        ProductionInfo,DefaultCourseNr,MinSideDish,MaxSideDish,ean,AggregationDesc,ShowOnTill,ProductJson\r\n                        ,ISNULL(Adds.AdditionCount,0) AS AdditionCount,NULL AS SMSShort\r\n\t\t\t\t\t\tFROM (\r\n                        SELECT ID_BuffetMenue, MenueDesc,PrintMenueDesc,MenueNr,ID_Menue,price,  supporting, tax, ID_BuffetCategory, addsupport, Selltype, \r\n                        SortCode ,Printers,BackColor, Columns,Rows, FavoritePos,DispensingSystemCode,BuffetCategorySorter,\r\n\t\t\t\t\t\tPermitEnterPrice,PermitEnterText,EnterWeight,\r\n                        ID_Unit,AmountPerUnit ,\r\n\t\t\t\t\t\tS,R,ROW_NUMBER() OVER (Partition By  ID_BuffetMenue ORDER BY ForeignCategory) AS RowNumber,ForeignCategory,UseAreaPrinter\r\n                        ,ProductionInfo,DefaultCourseNr,MinSideDish,MaxSideDish,ean,AggregationDesc,ShowOnTill,ProductJson\r\n                        FROM (\r\n                        SELECT MAX(tBuffetCategorySorting.SortCode) OVER (Partition BY 1) AS  MaxSort, \r\n                        CASE WHEN tBuffetCategorySorting.ID_BuffetMenue IS NULL THEN 1 ELSE 0 END AS S,\r\n                        RANK() OVER (ORDER BY CASE WHEN tBuffetCategorySorting.ID_BuffetMenue IS NULL THEN tBuffetCategory.BuffetHierarchy ELSE NULL END ) AS R, \r\n                        tBuffetMenue.ID_BuffetMenue,\r\n                        ISNULL(tBuffetMenue.ButtonCode,tBuffetMenue.MenueDesc) AS MenueDesc,ISNULL(tBuffetMenue.PrintCode,ISNULL(tBuffetMenue.ButtonCode,tBuffetMenue.MenueDesc)) AS PrintMenueDesc,\r\n                        ISNULL(tBuffetMenue.PLU,tBuffetMenue.MenueNr) AS MenueNr,\r\n                        tBuffetMenue.ID_Menue,tBuffetMenue.price,  tBuffetMenue.supporting, tBuffetMenue.tax, tBuffetMenue.ID_BuffetCategory, 0 as addsupport, 'BM' AS Selltype, \r\n                        ISNULL(tBuffetCategorySorting.SortCode+1,tBuffetMenue.SortCode) AS SortCode , tBuffetMenue.Printers,tBuffetMenue.BackColor,ISNULL(tBuffetMenue.Columns,1) AS Columns,\r\n                        ISNULL(tBuffetMenue.Rows,1) AS Rows,ROW_NUMBER() OVER (ORDER BY tContactPos.SortCode,tBuffetMenue.FavoritePos) AS FavoritePos,\r\n                        DispensingSystemCode,tBuffetCategory.BuffetHierarchy.ToString() AS BuffetCategorySorter,\r\n                        tBuffetMenue.PermitEnterPrice,tBuffetMenue.PermitEnterText,tBuffetMenue.EnterWeight,\r\n                        tBuffetMenue.ID_Unit,tBuffetMenue.AmountPerUnit ,0 AS ForeignCategory,tBuffetMenue.UseAreaPrinter,\r\n                        tBuffetMenue.ProductionInfo,tBuffetCategory.CourseNr AS DefaultCourseNr,tBuffetMenue.MinSideDish,tBuffetMenue.MaxSideDish,tBuffetMenue.ean,tBuffetCategory.AggregationDesc,tBuffetCategory.ShowOnTill,tBuffetMenue.ProductJson\r\n                        FROM tBuffetMenue INNER JOIN tContactPOS ON tBuffetMenue.ID_ContactPOS = tContactPOS.ID_ContactPOS\r\n                         INNER JOIN tBuffetCategory ON tBuffetMenue.ID_BuffetCategory=tBuffetCategory.ID_BuffetCategory\r\n\r\n                         LEFT JOIN dbo.tBuffetCategorySorting ON tBuffetCategorySorting.ID_BuffetCategory=<ID_BuffetCategory/> \r\n                        AND tBuffetMenue.ID_BuffetMenue=tBuffetCategorySorting.ID_BuffetMenue  \r\n                        WHERE tBuffetCategory.ShowOnTill=1 \r\n                        AND BuffetHierarchy.IsDescendantOf(@BuffetHierarchy)=1 \r\n                        AND tContactPOS.onTS=1 \r\n                        <WherePos/>\r\n                        AND tBuffetMenue.ID_Contact=<ID_Restaurant/>\r\n                        <WhereCurrent/> \r\n                        UNION\r\n\t\t\t\t\t\tSELECT MAX(tBuffetCategorySorting.SortCode) OVER (Partition BY 1) AS  MaxSort, \r\n                        CASE WHEN tBuffetCategorySorting.ID_BuffetMenue IS NULL THEN 1 ELSE 0 END AS S,\r\n                        RANK() OVER (ORDER BY CASE WHEN tBuffetCategorySorting.ID_BuffetMenue IS NULL THEN tBuffetCategory.BuffetHierarchy ELSE NULL END ) AS R, \r\n                        tBuffetMenue.ID_BuffetMenue,\r\n                        ISNULL(tBuffetMenue.ButtonCode,tBuffetMenue.MenueDesc) AS MenueDesc,ISNULL(tBuffetMenue.PrintCode,ISNULL(tBuffetMenue.ButtonCode,tBuffetMenue.MenueDesc)) AS PrintMenueDesc,\r\n                        ISNULL(tBuffetMenue.PLU,tBuffetMenue.MenueNr) AS MenueNr,\r\n                        tBuffetMenue.ID_Menue,tBuffetMenue.price,  tBuffetMenue.supporting, tBuffetMenue.tax, tBuffetMenue.ID_BuffetCategory, 0 as addsupport, 'BM' AS Selltype, \r\n                        ISNULL(tBuffetCategorySorting.SortCode+1,tBuffetMenue.SortCode) AS SortCode , tBuffetMenue.Printers,tBuffetMenue.BackColor,ISNULL(tBuffetMenue.Columns,1) AS Columns,\r\n                        ISNULL(tBuffetMenue.Rows,1) AS Rows,ROW_NUMBER() OVER (ORDER BY tContactPos.SortCode,tBuffetMenue.FavoritePos) AS FavoritePos,\r\n                        DispensingSystemCode,tBuffetCategory.BuffetHierarchy.ToString() AS BuffetCategorySorter,\r\n                        tBuffetMenue.PermitEnterPrice,tBuffetMenue.PermitEnterText,tBuffetMenue.EnterWeight,\r\n                        tBuffetMenue.ID_Unit,tBuffetMenue.AmountPerUnit ,1 AS FoeignCategory,tBuffetMenue.UseAreaPrinter,\r\n                        tBuffetMenue.ProductionInfo,tBuffetCategory.CourseNr AS DefaultCourseNr,tBuffetMenue.MinSideDish,tBuffetMenue.MaxSideDish,tBuffetMenue.ean,tBuffetCategory.AggregationDesc,tBuffetCategory.ShowOnTill,tBuffetMenue.ProductJson\r\n                        FROM tBuffetMenue INNER JOIN tContactPOS ON tBuffetMenue.ID_ContactPOS = tContactPOS.ID_ContactPOS\r\n\t\t\t\t\t\tINNER JOIN dbo.tBuffetCategorySorting ON tBuffetMenue.ID_BuffetMenue=tBuffetCategorySorting.ID_BuffetMenue \r\n                        INNER JOIN tBuffetCategory ON tBuffetMenue.ID_BuffetCategory=tBuffetCategory.ID_BuffetCategory\r\n\t\t\t\t\t\tWHERE tBuffetCategory.ShowOnTill=1  \r\n                        AND tContactPOS.onTS=1          \r\n                        <WherePos/>\r\n                        AND tBuffetMenue.ID_Contact=<ID_Restaurant/>\r\n                        AND tBuffetCategorySorting.ID_BuffetCategory=<ID_BuffetCategory/> \r\n                        <WhereCurrent/>                         \r\n                        ) AS C\r\n                        ) AS C\r\n                        LEFT JOIN (SELECT ID_BuffetMenue,COUNT(*) AS AdditionCount FROM tBuffetMenueAddition GROUP BY ID_BuffetMenue) AS Adds\r\n\t\t\t\t\t\tON Adds.ID_BuffetMenue=C.ID_BuffetMenue\r\n                        WHERE RowNumber=1\r\n                        ORDER BY S,R,SortCode,MenueDesc;";
            // string.Replace swaps every occurrence, so the category id fills all three tags and
            // the restaurant id fills both of its tags in one call.
            SQLCMD = SQLCMD.Replace("<ID_BuffetCategory/>", ID_BuffetCategory.ToString());
            SQLCMD = SQLCMD.Replace("<ID_Restaurant/>", GlobalVars.Setting.RestaurantId.ToString());
            // Each tag must be replaced even when its filter is off; a tag left in the text would
            // make the SQL invalid, so a blank is put in its place.
            if (POS != "0")
                SQLCMD = SQLCMD.Replace("<WherePos/>", " AND (tBuffetMenue.ID_ContactPOS IN (" + PosIdList(POS) + ")) ");
            else
                SQLCMD = SQLCMD.Replace("<WherePos/>", " ");
            // The date filter lands in both UNION branches, so pinned and subtree items follow the
            // same window.
            if (Current)
                SQLCMD = SQLCMD.Replace("<WhereCurrent/>", "AND tBuffetMenue.StartDate<=GetDate() AND (tBuffetMenue.EndDate>GetDate() Or tBuffetMenue.EndDate Is Null) ");
            else
                SQLCMD = SQLCMD.Replace("<WhereCurrent/>", " ");
            return SQLCMD;
        }
        /// <summary>
        /// Script that returns one comma-separated text: the global TextBox setting followed by the
        /// TextBox of each category on the item's path, from its own category up to the root,
        /// skipping NULLs. Selltype takes no part in the query.
        /// </summary>
        public string MenueTextBox(int ID_BuffetMenue,string Selltype)
        {
            // The setting is embedded as a literal with quotes doubled; a null setting yields ''
            // through ?. and string concatenation. LEN(@TextBox)>0 adds a comma only after
            // existing text, so with setting "A" and path values "B" and "C" the result is
            // "A,B,C", and with an empty setting it starts at "B".
            return "DECLARE @ID_BuffetMenue int,@BuffetHierarchy hierarchyid,@TextBox varchar(max)\n"+
                "SET @ID_BuffetMenue="+ID_BuffetMenue.ToString()+"\n"+
                "SELECT @BuffetHierarchy=tBuffetCategory.BuffetHierarchy FROM dbo.tBuffetMenue INNER JOIN dbo.tBuffetCategory ON tBuffetMenue.ID_BuffetCategory=tBuffetCategory.ID_BuffetCategory WHERE ID_BuffetMenue=@ID_BuffetMenue\n" +
                "SELECT @TextBox='"+GlobalVars.Setting.TextBox?.Replace("'", "''")+"'\n"+
                "SELECT @TextBox=ISNULL(@TextBox,'')+CASE WHEN LEN(@TextBox)>0 THEN ',' ELSE '' END +ISNULL(Parent.TextBox,'') FROM tBuffetCategory\n"+
                "INNER JOIN tBuffetCategory AS Parent\n"+
                "ON @BuffetHierarchy.IsDescendantOf(Parent.BuffetHierarchy)=1\n"+
                "WHERE tBuffetCategory.BuffetHierarchy=@BuffetHierarchy \n"+
                "AND NOT Parent.TextBox  IS NULL\n"+
                "SELECT @TextBox";
        }
        /// <summary>
        /// Items from side-dish categories that apply to an item. A main category is any
        /// non-side-dish category that is an ancestor of the item's category, the category itself,
        /// or a descendant of it. A side-dish category qualifies when it is flagged IsSideDish and
        /// sits exactly one level below such a main category. Only current, onTS items of the
        /// restaurant are listed, grouped by side-dish path.
        /// </summary>
        public string SideDishes(int ID_BuffetMenue, string POS)
        {
            string SQLCommand = "DECLARE @BuffetHierarchy hierarchyid\n";
            // Loads the item's category path into @BuffetHierarchy; both later conditions compare
            // against this variable.
            SQLCommand += "SELECT @BuffetHierarchy=BuffetHierarchy FROM tBuffetCategory INNER JOIN tBuffetMenue ON tBuffetMenue.ID_BuffetCategory=tBuffetCategory.ID_BuffetCategory WHERE ID_BuffetMenue=" + ID_BuffetMenue.ToString();
            SQLCommand += "\nSELECT DISTINCT tBuffetMenue.ID_BuffetMenue,ISNULL(tBUffetMenue.ButtonCode,tBuffetMenue.MenueDesc) AS MenueDesc,ISNULL(tBuffetMenue.PLU,tBuffetMenue.MenueNr) AS MenueNr,tBuffetMenue.ID_Menue,tBuffetMenue.price,  tBuffetMenue.supporting, tBuffetMenue.tax, tBuffetMenue.ID_BuffetCategory, 0 as addsupport, 'BM' AS Selltype, ISNULL(tBuffetMenue.SortCode,tBuffetMenue.BS2000NR) AS SortCode , tBuffetMenue.Printers,tBuffetMenue.BackColor,ISNULL(tBuffetMenue.Columns,1) AS Columns,ISNULL(tBuffetMenue.Rows,1) AS Rows  ,SideDishes.BuffetHierarchy.ToString() AS  BuffetHierarchy,SideDishes.Rows AS SideRows,SideDishes.Columns AS SideColumns,tBuffetMenue.SortCode,SideDishes.BuffetHierarchy.IsDescendantOf(@BuffetHierarchy) AS IsDescendant ";
            SQLCommand += "\nFROM tBuffetCategory AS MainBC\n"; 
            SQLCommand += "INNER JOIN tBuffetCategory AS SideDishes\n";
            SQLCommand += "ON SideDishes.BuffetHierarchy.IsDescendantOf(MainBC.BuffetHierarchy)=1 \n";
            SQLCommand += "INNER JOIN tBuffetMenue ON tBuffetMenue.ID_BuffetCategory=SideDishes.ID_BuffetCategory\n";
            SQLCommand += "INNER JOIN tContactPos ON tBuffetMenue.ID_ContactPOS=tContactPOS.ID_ContactPOS\n";
            // Example with the item's category at /1/2/: main category /1/ qualifies as an
            // ancestor, and its side-dish child /1/5/ is returned with IsDescendant 0; side-dish
            // child /1/2/1/ of /1/2/ is returned with IsDescendant 1.
            SQLCommand += "WHERE   (@BuffetHierarchy.IsDescendantOf(MainBC.BuffetHierarchy)=1 OR    MainBC.BuffetHierarchy.IsDescendantOf(@BuffetHierarchy)=1 )\n"; 
            // The GetLevel check limits matches to direct children, so a side-dish category two
            // levels below a main category is not picked up through that main category.
            SQLCommand += "AND MainBC.IsSideDish=0 AND SideDishes.IsSideDish=1 AND MainBC.BuffetHierarchy.GetLevel()=SideDishes.BuffetHierarchy.GetLevel()-1\n ";
            SQLCommand += " AND SideDishes.IsSideDish=1  AND tContactPOS.onTS=1 AND tBuffetMenue.ID_Contact=" + GlobalVars.Setting.RestaurantId.ToString();
            if (POS != "0")
                SQLCommand = SQLCommand + " AND (tBuffetMenue.ID_ContactPOS IN (" + PosIdList(POS) + ")) ";
            // The date window is always applied here, unlike the optional Current flag in the item
            // queries.
            SQLCommand += " AND tBuffetMenue.StartDate<=GetDate() AND (tBuffetMenue.EndDate>GetDate() Or tBuffetMenue.EndDate Is Null) ";
            SQLCommand +="\nORDER BY SideDishes.BuffetHierarchy.ToString(),tBuffetMenue.SortCode,ISNULL(tBUffetMenue.ButtonCode,tBuffetMenue.MenueDesc)";
            return SQLCommand;
        }
        /// <summary>
        /// Rebuilds sold lines for a terminal transaction by joining invoice, terminal receipt,
        /// sold rows and menu items. Constant columns mark every line as printed with no voucher
        /// total, and the order date is the time of the query.
        /// </summary>
        public string GetItemsByTransactionId(string TransacttionId)
        {
            // The id is embedded in an nvarchar literal with quotes doubled. A null id makes
            // Replace remove the tag, which leaves an empty-string search. GrossPrice converts tax
            // to money before dividing, so a whole-number tax of 19 gives 0.19 and not 0; price 10
            // then gives ROUND(11.9,2)=11.90.
            return "DECLARE @TransactionId nvarchar(255)='<TransactionId/>';\r\n                        SELECT tBuffetMenue.ID_BuffetMenue,tBuffetMenue.ID_BuffetMenue AS ID_Sell,'BM' AS SellType,tBuffetMenue.ID_Menue,tBuffetMenue.MenueNr,tInvoiceContact.ID_InvoiceContact, tInvoiceContact.ID_Invoice,tInvoiceContact.InvoiceDate,\r\n                        tBuffetMenueSold.pieces AS Cnt,tBuffetMenueSold.spprice,tBuffetMenueSold.ID_SoldCategory,tBuffetMenueSold.GivenRebatePercentage,tBuffetMenueSold.ID_Sale,\r\n                        Null As CourseNr,ISNULL(tBuffetMenue.PLU,tBuffetMenue.MenueNr) AS PLU,tBuffetMenue.MenueDesc,tBuffetMenue.tax,tBuffetMenue.EnterWeight,tBuffetMenueSold.Weight,tBuffetMenue.ID_Unit AS Unit,\r\n                        tBuffetMenueSold.spprice AS Total,tBuffetMenue.price,ROUND(tBuffetMenue.price*(1+Convert(money,tax)/100),2) AS GrossPRice,tBuffetMenue.Printers AS PrintTo,tBuffetMenue.DispensingSystemCode,tBuffetMenueSold.ProductionInfo,tBuffetMenueSold.Tare,\r\n                        GETDATE() AS orderdate,1 AS IsPrinted,tBuffetMenueSold.SaleNr AS SaleCounter,tBuffetMenueSold.IsSideDishFrom,NULL AS PrintSeparatorLine, \r\n                        tBuffetMenueSold.TextEntered,tBuffetMenue.MinSideDish,tBuffetMenue.MaxSideDish,tBuffetMenueSold.cUser AS UserName,0 AS VoucherTotal,tBuffetMenueSold.ID_Person,tBuffetMenueSold.ID_PersonOpened,NULL AS ID_TableOpened,NULL AS UseAreaPrinter,tBuffetMenue.ProductJson,ISNULL(tBuffetMenue.PrintCode,tBuffetMenue.MenueDesc) AS PrintMenueDesc\r\n\r\n                        FROM dbo.tInvoiceContact\r\n                        INNER JOIN dbo.tInvoiceContactTerminalReciepts\r\n                        ON tInvoiceContactTerminalReciepts.ID_Invoice=tInvoiceContact.ID_Invoice\r\n                        INNER JOIN dbo.tBuffetMenueSold\r\n                        ON tBuffetMenueSold.ID_Invoice=tInvoiceContactTerminalReciepts.ID_Invoice\r\n                        INNER JOIN dbo.tBuffetMenue\r\n                        ON tBuffetMenue.ID_BuffetMenue=tBuffetMenueSold.ID_BuffetMenue\r\n                        WHERE tInvoiceContactTerminalReciepts.TransactionId=@TransactionId;\r\n                        ".Replace("<TransactionId/>",TransacttionId?.Replace("'", "''"));
        }
    }
}
