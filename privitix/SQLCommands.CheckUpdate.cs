/*
 * Builds SQL text for a table-service floor view, chair and side-dish lookups and print-layout
 * rows, and adds missing tables and columns to the database. The query builders only return
 * strings for a caller to run; SelectableTables shapes its query from layout settings, form size
 * and the signed-in user held in GlobalVars. CheckUpdate runs commands itself on the shared
 * connection GlobalVars.DataBase.WBVSQLConnection: it probes each table or column and creates it
 * only when the probe throws. EmployeeID also runs on that connection, with a parameter, and
 * returns one value.
 */
using privitix.classes;
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace privitix
{
    public partial class SQLCommands
    {
        /// <summary>
        /// Returns one query whose rows are either area tables (IsCustomer 0) or customers with
        /// open items (IsCustomer 1), joined by UNION so both feed the same layout. Areas is a
        /// comma-separated list of area ids, with null, empty or "0" meaning every area. IsOpen
        /// keeps only tables with open items and only customers with a live tOpens row. Both halves
        /// must keep 28 columns in the same order, because UNION matches columns by position and
        /// takes the names from the first SELECT.
        /// </summary>
        public string SelectableTables(string Areas, bool IsOpen)
        {
            StringBuilder sb = new StringBuilder();
            // Customer tiles sit on a grid that splits the main form into CustomersPerRow columns.
            // For example a 1000-pixel-wide form with 5 per row gives tiles 200 pixels wide. A
            // zero in either per-row or per-column setting throws DivideByZeroException before any
            // SQL is built.
            int CustomerWidth = GlobalVars.MainFormWidth / GlobalVars.Setting.CustomersPerRow;
            // FORM_HEIGHT_DIFF is taken off the form height first, and the rest is shared among
            // CustomersPerColumn rows.
            int CustomerHeight = (GlobalVars.MainFormHeight - GlobalVars.FORM_HEIGHT_DIFF) / GlobalVars.Setting.CustomersPerColumn;
            // In web-touch mode the tile height stops depending on the form and uses the
            // configured minimum button height instead.
            if (GlobalVars.Setting.UseWebTouch) CustomerHeight = GlobalVars.Setting.MinButtonHeight;

            // Table columns: geometry from tTables, open-item totals from the OTC subquery with
            // ISNULL so a table without items shows 0, opener and lock details from tOpens, and
            // printer, name and colour of the area from tAreas.
            sb.Append(
                        "SELECT DISTINCT 0 AS IsCustomer, "
                + "[tTables].ID_Table, "
                + "[tTables].Id_Area, "
                + "[tTables].ID_TableType, "
                + "[tTables].TableDesc, "
                + "[tTables].pTop, "
                + "[tTables].pLeft, "
                + "[tTables].pWidth, "
                + "[tTables].pHeight, "
                + "[tTables].pAngle, "
                + "[tTables].pChairsTop, "
                + "[tTables].pChairsLeft, "
                + "[tTables].pChairsBottom, "
                + "[tTables].pChairsRight,"
                + "ISNULL(OTC.ItemCount,0) AS ItemCount,"
                + "ISNULL(OTC.pieces,0) AS pieces,"
                + "ISNULL(OTC.total,0) as total,"
                + "OTC.LastOrder,"
                + "tOpens.OpenedByUser,"
                + "tOpens.OpenedAt,"
                + "tOpens.LockedByUser,"
                + "tOpens.LockedByPos,"
                + "tOpens.LockedUntil,"
                + "tAreas.ProductionPrinter,"
                + "tAreas.AreaDesc,"
                + "tAreas.BackgroundColor AS AreaBackColor,");
            // This condition must stay the same as the one that adds the Assignments join below;
            // selecting Assignments columns without that join would make the query invalid.
            if (GlobalVars.Setting.TableAssign && GlobalVars.CurrentUser != null)
            {
                sb.Append("\nAssignments.AssignedToMe,Assignments.AssignedToOther");
            }
            else
            {
                // Constant zeros keep the column count at 28 when assignment is off or nobody is
                // signed in.
                sb.Append("\n0 AS AssignedToMe,0 AS AssignedToOther");
            }
            // OTC aggregates all tOpenTables rows per table: SUM(1) counts rows, pieces and
            // spprice are summed and the latest OrderDate kept. OTC and tOpens are LEFT joined so
            // tables without orders or without a live open record still appear, with NULLs there;
            // IsDeleted=0 sits in the ON clause rather than in WHERE for that reason.
            sb.Append("\nFROM [dbo].[tTables]\n"
        + "INNER JOIN dbo.tAreas\n"
        + "ON tAreas.ID_Area=tTables.ID_Area\n"
        + "LEFT JOIN (SELECT ID_Table,SUM(1) AS ItemCount,SUM(pieces) AS pieces,SUM(spprice) as total,MAX(OrderDate) AS LastOrder "
        + "FROM dbo.tOpenTables GROUP BY ID_Table) AS OTC ON tTables.ID_Table=OTC.ID_Table "
+ "LEFT JOIN dbo.tOpens\n"
        + "ON tTables.ID_Table=tOpens.ID_Table AND IsDeleted=0");
            if (GlobalVars.Setting.TableAssign && GlobalVars.CurrentUser != null)
            {
                // MAX over a CASE yields 1 if any assignment row for the table names the current
                // user (AssignedToMe) or any other user (AssignedToOther); both can be 1 at once.
                // A table with no assignment rows gets NULL in both through the LEFT JOIN.
                sb.Append("\nLEFT JOIN (SELECT ID_Table,"
                    + "MAX(CASE WHEN UserName=" + GlobalVars.CurrentUser.UserName.SQLText() + " THEN 1 ELSE 0 END) AS AssignedToMe,"
                    + "MAX(CASE WHEN UserName<>" + GlobalVars.CurrentUser.UserName.SQLText() + " THEN 1 ELSE 0 END) AS AssignedToOther "
                    + "FROM [dbo].[tTableAssignments] GROUP BY ID_Table) AS Assignments ON Assignments.ID_Table=tTables.ID_Table");
            }
            // The ids are rebuilt by AreaIdList as parsed integers, so "3, 5" becomes IN (3,5).
            // The WHERE 1=1 fallback lets the IsOpen condition below always begin with AND.
            if (!String.IsNullOrEmpty(Areas) && Areas != "0") sb.Append("\nWHERE [tTables].Id_Area IN (" + AreaIdList(Areas) + ")");
            else
                sb.Append("\nWHERE 1=1");
            // OTC.ID_Table is NULL exactly when the table has no tOpenTables rows, so this keeps
            // only tables with at least one open item.
            if (IsOpen) sb.Append("\nAND NOT OTC.ID_Table IS NULL\n");
            // Customer half: each contact gets a generated tile position. Rows are numbered by
            // ContactCode then ID_Contact; with 5 per row, width 200 and row number 7, index 6
            // gives grid row 6/5=1 (integer division) and column 6%5=1, so pTop is
            // CustomerHeight+3 and pLeft is 205. Width and height are cut by 5 and 3 to leave gaps
            // between tiles. ContactCode lands in the TableDesc position and ID_Contact in
            // ID_Table, and the five zeros fill pAngle and the four chair columns.
            sb.Append(
                "\nUNION\n"
                + "SELECT 1 AS IsCustomer,OpenCustomers.ID_Contact,0 AS ID_Area,1 AS ID_TableType,ContactCode,"
                + "FLOOR(((ROW_NUMBER() OVER (ORDER BY ContactCode,OpenCustomers.ID_Contact))-1)/" + GlobalVars.Setting.CustomersPerRow.ToString() + ")* " + CustomerHeight.ToString() + " + 3 AS pTop,\n"
                + "(((ROW_NUMBER() OVER (ORDER BY ContactCode,OpenCustomers.ID_Contact))-1) % " + GlobalVars.Setting.CustomersPerRow.ToString() + ") * " + CustomerWidth.ToString() + " + 5 AS pLeft,\n"
                + (CustomerWidth - 5).ToString() + " AS Width,\n" + (CustomerHeight - 3).ToString() + " as Height,0,0,0,0,0,"
                + "ISNULL(OpenCustomers.ItemCount,0) AS ItemCount, pieces,total,LastOrder,tOpens.OpenedByUser AS Opener,tOpens.OpenedAt,tOpens.LockedByUser,tOpens.LockedByPos,tOpens.LockedUntil,"
                + "NULL AS ProductionPrinter,'Kunden',NULL AS BackColor,0 AS AssignedToMe,0 AS AssignedToOther " +
                "\nFROM (\n" +
                "SELECT [tOpenTables].ID_Contact, tContactEmployeeGroup.ContactCode," +
                "SUM(1) AS ItemCount, SUM(pieces) AS pieces,SUM(tOpenTables.spprice) as total,MAX(OrderDate) AS LastOrder \nFROM [dbo].[tOpenTables]\n"
                + "INNER JOIN dbo.tContactEmployeeGroup\n"
                + "ON tOpenTables.ID_Contact=tContactEmployeeGroup.ID_Contact"
            );
            // Grouping by contact and code folds each customer's open items into one row; the
            // inner join to tContactEmployeeGroup drops items whose contact has no row there.
            // Customers without open items never appear in this half, whatever IsOpen is.
            sb.Append("\nGROUP BY [tOpenTables].ID_Contact, tContactEmployeeGroup.ContactCode"
                + ") AS OpenCustomers"
            );
            // Left join, so a customer with open items but no live tOpens row still shows, with
            // NULL opener and lock columns, unless IsOpen filters it out.
            sb.Append("\nLEFT JOIN dbo.tOpens\n");
            sb.Append("\nON OpenCustomers.ID_Contact = tOpens.ID_Contact AND IsDeleted = 0");
            if (IsOpen) sb.Append("\nWHERE NOT tOpens.ID_Contact IS NULL\n");
            // The ORDER BY covers the whole union and uses the first SELECT's names, so tables
            // come first, by area and description, then customers by ContactCode, since their
            // ID_Area is always 0.
            sb.Append("\nORDER BY IsCustomer,ID_Area,TableDesc;");
            return sb.ToString();
        }
        /// <summary>
        /// Splits on commas, drops empty entries, trims and parses each entry as int, so only
        /// integer text reaches the IN list; for example ",4, 7," gives "4,7". A non-numeric entry
        /// makes int.Parse throw FormatException and no query is returned.
        /// </summary>
        private static string AreaIdList(string Areas)
        {
            return String.Join(",", Areas.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(a => int.Parse(a.Trim()).ToString()));
        }
        /// <summary>
        /// Counts open items per table and chair across all areas, with the latest order time; rows
        /// on table 0 or chair 0 are left out, so items not tied to a seat do not count.
        /// </summary>
        public string ChairsWithOrder()
        {
            return "SELECT ID_Table,ChairNumber,COUNT(*) AS OrderCount,MAX(OrderDate) AS LastOrder\n"
                + "FROM dbo.tOpenTables WHERE ID_Table<>0 AND ChairNumber<>0\n"
                + "GROUP BY ID_Table,ChairNumber;";
        }
        /// <summary>
        /// Per-chair totals for one area: OpenedAt is the earliest and LastOrder the latest
        /// OrderDate, Pieces sums pieces and ItemCount counts non-NULL pieces values. The inner
        /// join to tOpens with IsDeleted=0 keeps only tables that have a live open record. Rows are
        /// sorted by table only, so chair order within a table is not fixed.
        /// </summary>
        public string ChairsWithOrder(int AreaId)
        {
            return "SELECT tAreas.ID_Area,tOpenTables.ID_Table,tOpenTables.ChairNumber,MIN(tOpenTables.OrderDate) AS OpenedAt, Sum(tOpenTables.pieces) AS Pieces,COUNT(tOpenTables.pieces) AS ItemCount,MAX(tOpenTables.OrderDate) AS LastOrder,SUM(tOpenTables.spprice) AS total\n"
                + "FROM dbo.tOpenTables\n"
                + "INNER JOIN dbo.tTables ON tTables.ID_Table=tOpenTables.ID_Table INNER JOIN dbo.tAreas ON tAreas.ID_Area=tTables.ID_Area\n"
                + "INNER JOIN dbo.tOpens ON tOpens.ID_Table=tOpenTables.ID_Table\n"
                + " WHERE tAreas.ID_Area=" + AreaId.ToString() + " AND tOpenTables.ID_Table<>0 AND ChairNumber<>0 AND tOpens.IsDeleted=0\n"
                + "GROUP BY tAreas.ID_Area,tOpenTables.ID_Table,tOpenTables.ChairNumber ORDER BY tOpenTables.ID_Table;";
        }
        /// <summary>
        /// Batch that finds the side-dish rows of one main item. The first SELECT reads the item's
        /// SaleCounter and table only when the item is not itself a side dish; the second returns
        /// other rows on that table whose IsSideDishFrom equals that SaleCounter. If the id is
        /// unknown or names a side dish, both variables stay NULL and the second SELECT returns
        /// nothing, since comparisons with NULL are never true.
        /// </summary>
        public string SideDishOfOpenTable(int ID_OpenTable)
        {
            return "DECLARE @SaleCounter bigint,@ID_Table int\n"
            + "SELECT @SaleCounter=SaleCounter,@ID_Table=ID_Table FROM dbo.tOpenTables WHERE ID_OpenTable=" + ID_OpenTable.ToString() + " AND IsSideDishFrom IS NULL  \n"
            + "SELECT ID_OpenTable FROM dbo.tOpenTables WHERE SaleCounter=@SaleCounter AND ID_OpenTable<>" + ID_OpenTable.ToString() + "\nAND ID_Table=@ID_Table AND IsSideDishFrom=@SaleCounter";
        }
        /// <summary>
        /// The SQL held in SetLastTableAction runs first in the same batch; then the live tOpens
        /// row for this table and contact gets the server time as its next-course request. If no
        /// row matches both ids with IsDeleted=0, the UPDATE changes nothing.
        /// </summary>
        public string SetNextCourseRequest(int TableId, int CustomerId)
        {
            string sql = SetLastTableAction;
            sql += "\n" + "UPDATE dbo.tOpens Set NextCourseRequest=GETDATE() WHERE ID_Table=" + TableId.ToString() + " AND ID_Contact=" + CustomerId.ToString() + " AND IsDeleted=0;";
            return sql;
        }
        /// <summary>
        /// Each step probes a column with SELECT TOP 1 and runs CREATE or ALTER statements only
        /// when that probe throws. An empty table does not throw, because ExecuteScalar then
        /// returns null, so it counts as present. Every step has its own try blocks, so one failing
        /// step does not stop later ones, while inside one block a failing statement skips the rest
        /// of it. The connection must already be open; otherwise every probe and fallback throws,
        /// is caught, and nothing changes.
        /// </summary>
        public void CheckUpdate()
        {
            //add IncreaseType if not exists
            try
            {
                SqlCommand cmd = GlobalVars.DataBase.WBVSQLConnection.CreateCommand();
                cmd.CommandText = "SELECT TOP 1 IncreaseType FROM tContactAmount";
                cmd.ExecuteScalar();
            }
            catch
            {
                try
                {
                    SqlCommand cmd = GlobalVars.DataBase.WBVSQLConnection.CreateCommand();
                    cmd.CommandText = "ALTER TABLE tContactAmount ADD IncreaseType NVARCHAR(15)";
                    cmd.ExecuteNonQuery();
                }
                catch
                {

                }
            }
            //tCashBook
            try
            {
                // tCashBook is created without AllowUpdate; on a new database the next step's
                // probe then fails and adds that column, so the two steps must keep this order.
                SqlCommand cmd = GlobalVars.DataBase.WBVSQLConnection.CreateCommand();
                cmd.CommandText = "SELECT TOP 1 RecordNr FROM tCashBook";
                cmd.ExecuteScalar();
            }
            catch
            {
                try
                {
                    string sql = "CREATE TABLE tCashBook (ID_CashBook INT IDENTITY(1,1) CONSTRAINT PK_tCashBook PRIMARY KEY,";
                    sql += "ID_Contact INTEGER,";
                    sql += "RecordNr INTEGER,";
                    sql += "RecordDate DATETIME,";
                    sql += "RecordDesc NVARCHAR(50),";
                    sql += "amount MONEY,";
                    sql += "tax MONEY,";
                    sql += "cDate DATETIME,";
                    sql += "cUser NVARCHAR(30),";
                    sql += "ID_Online INTEGER)";
                    var cmd = GlobalVars.DataBase.WBVSQLConnection.CreateCommand();
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                    // The unique constraint allows each RecordNr only once per contact; an insert
                    // repeating a contact and record number pair fails.
                    sql = "ALTER TABLE tCashBook ADD CONSTRAINT IX_ContactRecord UNIQUE  (ID_Contact,RecordNr)";
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    string err = ex.Message;
                }
            }
            //Add AllowUpdate if not exists
            try
            {
                SqlCommand cmd = GlobalVars.DataBase.WBVSQLConnection.CreateCommand();
                cmd.CommandText = "SELECT TOP 1 AllowUpdate FROM tCashBook";
                cmd.ExecuteScalar();
            }
            catch
            {
                try
                {
                    var cmd = GlobalVars.DataBase.WBVSQLConnection.CreateCommand();
                    cmd.CommandText = "ALTER TABLE tCashBook ADD AllowUpdate integer";
                    cmd.ExecuteNonQuery();
                }
                catch
                {

                }
            }
            //Check tEuroBankNotes
            try
            {
                SqlCommand cmd = GlobalVars.DataBase.WBVSQLConnection.CreateCommand();
                cmd.CommandText = "SELECT TOP 1 CashValue FROM tEuroBankNotes";
                cmd.ExecuteScalar();
            }
            catch
            {
                try
                {
                    // CashValue is the primary key, so each denomination exists once. The seed
                    // rows, from 500 down to 0.01, are inserted only right after the table is
                    // created; an insert that fails skips all later ones, since they share one
                    // try.
                    string sql = "CREATE TABLE tEuroBankNotes (CashValue MONEY CONSTRAINT PK_tEuroBankNotes PRIMARY KEY,";
                    sql += "CashDesc NVARCHAR(20))";
                    var cmd = GlobalVars.DataBase.WBVSQLConnection.CreateCommand();
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                    sql = "INSERT INTO tEuroBankNotes(CashValue,CashDesc) SELECT 500,'€-Scheine'";
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                    sql = "INSERT INTO tEuroBankNotes(CashValue,CashDesc) SELECT 200,'€-Scheine'";
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                    sql = "INSERT INTO tEuroBankNotes(CashValue,CashDesc) SELECT 100,'€-Scheine'";
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                    sql = "INSERT INTO tEuroBankNotes(CashValue,CashDesc) SELECT 50,'€-Scheine'";
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                    sql = "INSERT INTO tEuroBankNotes(CashValue,CashDesc) SELECT 20,'€-Scheine'";
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                    sql = "INSERT INTO tEuroBankNotes(CashValue,CashDesc) SELECT 10,'€-Scheine'";
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                    sql = "INSERT INTO tEuroBankNotes(CashValue,CashDesc) SELECT 5,'€-Scheine'";
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                    sql = "INSERT INTO tEuroBankNotes(CashValue,CashDesc) SELECT 2,'€-Münzen'";
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                    sql = "INSERT INTO tEuroBankNotes(CashValue,CashDesc) SELECT 1,'€-Münzen'";
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                    sql = "INSERT INTO tEuroBankNotes(CashValue,CashDesc) SELECT 0.5,'Cent Münzen'";
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                    sql = "INSERT INTO tEuroBankNotes(CashValue,CashDesc) SELECT 0.2,'Cent Münzen'";
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                    sql = "INSERT INTO tEuroBankNotes(CashValue,CashDesc) SELECT 0.1,'Cent Münzen'";
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                    sql = "INSERT INTO tEuroBankNotes(CashValue,CashDesc) SELECT 0.05,'Cent Münzen'";
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                    sql = "INSERT INTO tEuroBankNotes(CashValue,CashDesc) SELECT 0.02,'Cent Münzen'";
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                    sql = "INSERT INTO tEuroBankNotes(CashValue,CashDesc) SELECT 0.01,'Cent Münzen'";
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    string err = ex.Message;
                }
            }
            //Check tCashierClose
            try
            {
                SqlCommand cmd = GlobalVars.DataBase.WBVSQLConnection.CreateCommand();
                cmd.CommandText = "SELECT TOP 1 CashValue FROM tCashierClose";
                cmd.ExecuteScalar();
            }
            catch
            {
                try
                {
                    // IX_CashierCloseDT allows one row per CashValue within a header id.
                    string sql = "CREATE TABLE tCashierClose (ID_CashierClose INT IDENTITY(1,1) CONSTRAINT PK_tCashierClose PRIMARY KEY,";
                    sql += "ID_CashierCloseHeader INTEGER NOT NULL,";
                    sql += "Amount INTEGER NOT NULL,";
                    sql += "CashValue MONEY NOT NULL,";
                    sql += "cDate DATETIME NOT NULL,";
                    sql += "cUser NVARCHAR(30),";
                    sql += "ID_Online INTEGER)";
                    var cmd = GlobalVars.DataBase.WBVSQLConnection.CreateCommand();
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                    sql = "ALTER TABLE tCashierClose ADD CONSTRAINT IX_CashierCloseDT UNIQUE  (ID_CashierCloseHeader,CashValue)";
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }
                catch
                {

                }
            }
            //Check tCashierClose.cUser
            try
            {
                SqlCommand cmd = GlobalVars.DataBase.WBVSQLConnection.CreateCommand();
                // Probes three columns at once; if any is missing, all three blocks below run.
                // Each block is separate, so a column already present only makes its own block
                // fail.
                cmd.CommandText = "SELECT TOP 1 ID_CashierCloseHeader,cUser,cDate FROM tCashierClose";
                cmd.ExecuteScalar();
            }
            catch
            {
                try
                {
                    string sql = "ALTER TABLE tCashierClose ADD ID_CashierCloseHeader integer";
                    var cmd = GlobalVars.DataBase.WBVSQLConnection.CreateCommand();
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                    sql = "ALTER TABLE tCashierClose ADD CONSTRAINT IX_CashierCloseDT UNIQUE  (ID_CashierCloseHeader,CashValue)";
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }
                catch
                {

                }
                // Adds cUser, then drops IX_CashierCloseDT and the CloseDateTime column; the two
                // drops run only if adding cUser succeeded first.
                try
                {
                    string sql = "ALTER TABLE tCashierClose ADD cUser NVARCHAR(30)";
                    var cmd = GlobalVars.DataBase.WBVSQLConnection.CreateCommand();
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                    sql = "ALTER TABLE tCashierClose DROP CONSTRAINT IX_CashierCloseDT";
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                    sql = "ALTER TABLE tCashierClose DROP column CloseDateTime";
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    string err = ex.Message;
                }
                try
                {
                    string sql = "ALTER TABLE tCashierClose ADD cDate DATETIME NOT NULL";
                    var cmd = GlobalVars.DataBase.WBVSQLConnection.CreateCommand();
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }
                catch
                {

                }
            }
            //Check tCashierCloseHeader
            try
            {
                SqlCommand cmd = GlobalVars.DataBase.WBVSQLConnection.CreateCommand();
                // tCashierCloseHeader is created with ID_CashierCloseHeader, so the step after
                // this one acts only on a table that exists without that column, adding it as an
                // identity with a unique constraint.
                cmd.CommandText = "SELECT TOP 1 CloseDateTime FROM tCashierCloseHeader";
                cmd.ExecuteScalar();
            }
            catch
            {
                try
                {
                    string sql = "CREATE TABLE tCashierCloseHeader (ID_CashierCloseHeader INT IDENTITY(1,1) CONSTRAINT PK_tCashierCloseHeader PRIMARY KEY,";
                    sql += "CloseDateTime DateTime,";
                    sql += "VariousAmount MONEY NOT NULL,";
                    sql += "deficiency MONEY NOT NULL,";
                    sql += "cDate DATETIME NOT NULL,";
                    sql += "cUser NVARCHAR(30),";
                    sql += "ID_Online INTEGER)";
                    var cmd = GlobalVars.DataBase.WBVSQLConnection.CreateCommand();
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();

                }
                catch
                {

                }
            }
            try
            {
                SqlCommand cmd = GlobalVars.DataBase.WBVSQLConnection.CreateCommand();
                cmd.CommandText = "SELECT TOP 1 ID_CashierCloseHeader FROM tCashierCloseHeader";
                cmd.ExecuteScalar();
            }
            catch
            {
                try
                {
                    string sql = "ALTER TABLE tCashierCloseHeader ADD ID_CashierCloseHeader INT IDENTITY(1,1)";
                    var cmd = GlobalVars.DataBase.WBVSQLConnection.CreateCommand();
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                    sql = "ALTER TABLE tCashierCloseHeader ADD CONSTRAINT IX_CashierCloseHeaderCT UNIQUE  (ID_CashierCloseHeader)";
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }
                catch
                {

                }
            }
            //Check tInvoiceContactRequestNrs
            try
            {
                SqlCommand cmd = GlobalVars.DataBase.WBVSQLConnection.CreateCommand();
                cmd.CommandText = "SELECT TOP 1 RequestNr FROM tInvoiceContactRequestNrs";
                cmd.ExecuteScalar();
            }
            catch
            {
                try
                {
                    // ID_InvoiceContact is the primary key without IDENTITY, so the caller
                    // supplies it and each invoice contact holds one request number row.
                    // RequestDate and RequestNote are not in this create; on a new table the next
                    // probe fails and adds both.
                    string sql = "CREATE TABLE tInvoiceContactRequestNrs (ID_InvoiceContact INTEGER CONSTRAINT PK_tInvoiceContactRequestNrs PRIMARY KEY,";
                    sql += "RequestNr NVARCHAR(30),";
                    sql += "ID_Online INTEGER)";
                    var cmd = GlobalVars.DataBase.WBVSQLConnection.CreateCommand();
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }
                catch
                {

                }
            }
            try
            {
                SqlCommand cmd = GlobalVars.DataBase.WBVSQLConnection.CreateCommand();
                cmd.CommandText = "SELECT TOP 1 RequestDate,RequestNote FROM tInvoiceContactRequestNrs";
                cmd.ExecuteScalar();
            }
            catch
            {
                try
                {
                    string sql;
                    sql = "ALTER TABLE tInvoiceContactRequestNrs ADD RequestDate DATETIME";
                    var cmd = GlobalVars.DataBase.WBVSQLConnection.CreateCommand();
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                    sql = "ALTER TABLE tInvoiceContactRequestNrs ADD RequestNote NVARCHAR(100)";
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }
                catch
                {

                }
            }
            //Check tBuffetMenueASCONR
            try
            {
                SqlCommand cmd = GlobalVars.DataBase.WBVSQLConnection.CreateCommand();
                cmd.CommandText = "SELECT TOP 1 ID_BuffetMenue FROM tBuffetMenueASCONR";
                cmd.ExecuteScalar();
            }
            catch
            {
                try
                {
                    // The composite primary key is added after creation, so each ID_BuffetMenue
                    // and ASCONR pair can be stored once.
                    string sql = "CREATE TABLE tBuffetMenueASCONR (ID_BuffetMenue INTEGER NOT NULL,";
                    sql += "ASCONR INTEGER NOT NULL)";
                    var cmd = GlobalVars.DataBase.WBVSQLConnection.CreateCommand();
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                    sql = "ALTER TABLE tBuffetMenueASCONR ADD CONSTRAINT PK_tBuffetMenueASCONR PRIMARY KEY  (ID_BuffetMenue,ASCONR)";
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    string err = ex.Message;
                }
            }
            //Check tVendingMachineSale
            try
            {
                SqlCommand cmd = GlobalVars.DataBase.WBVSQLConnection.CreateCommand();
                cmd.CommandText = "SELECT TOP 1 ID_VendingMachineSale FROM tVendingMachineSale";
                cmd.ExecuteScalar();
            }
            catch
            {
                try
                {
                    // The unique constraint on POS, SalesDate and FileName lets a sale from one
                    // file for one POS and date be recorded once; a second insert of that triple
                    // fails.
                    string sql = "CREATE TABLE tVendingMachineSale (ID_VendingMachineSale INT IDENTITY(1,1) CONSTRAINT PK_tVendingMachineSale PRIMARY KEY,";
                    sql += "ID_Contact INTEGER NOT NULL,";
                    sql += "ID_ContactPOS INTEGER NOT NULL,";
                    sql += "Format NVARCHAR(15) NOT NULL,";
                    sql += "Amount MONEY NOT NULL,";
                    sql += "Pieces INTEGER NOT NULL,";
                    sql += "SalesDate DateTime NOT NULL,";
                    sql += "MDE_NR INTEGER NOT NULL,";
                    sql += "PrevDate DateTime,";
                    sql += "PrevMDE_NR INTEGER,";
                    sql += "cumAmount MONEY,";
                    sql += "cumPieces MONEY,";
                    sql += "Cash MONEY,";
                    sql += "Notes MONEY,";
                    sql += "Coins MONEY,";
                    sql += "Returned MONEY,";
                    sql += "Overpayed MONEY,";
                    sql += "Cashless MONEY,";
                    sql += "cumCashless MONEY,";
                    sql += "FileName NVARCHAR(50) NOT NULL,";
                    sql += "cUser NVARCHAR(30) NOT NULL,";
                    sql += "cDate DateTime NOT NULL)";
                    SqlCommand cmd = GlobalVars.DataBase.WBVSQLConnection.CreateCommand();
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                    sql = "ALTER TABLE tVendingMachineSale ADD CONSTRAINT IX_VendingMachineSale UNIQUE (ID_ContactPos,SalesDate,FileName)";
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    string err = ex.Message;
                }
            }
            //Check tSupportbyFile
            try
            {
                SqlCommand cmd = GlobalVars.DataBase.WBVSQLConnection.CreateCommand();
                cmd.CommandText = "SELECT TOP 1 ID_Person FROM tSupportByFile";
                cmd.ExecuteScalar();
            }
            catch
            {
                try
                {
                    string sql = "CREATE TABLE tSupportByFile (ID_SupportByFile INT IDENTITY(1,1) CONSTRAINT PK_tSupportByFile PRIMARY KEY,";
                    sql += "ID_Contact INTEGER NOT NULL,";
                    sql += "Amount MONEY NOT NULL,";
                    sql += "PeriodDate DATETIME NOT NULL,";
                    sql += "PayOutDate DATETIME,";
                    sql += "cDate DATETIME NOT NULL,";
                    sql += "cUser NVARCHAR(30) NOT NULL)";
                    SqlCommand cmd = GlobalVars.DataBase.WBVSQLConnection.CreateCommand();
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                    // Two non-unique indexes: one for lookups by contact and payout date, one by
                    // payout date alone.
                    sql = "CREATE INDEX IX_SupportByFileRecord ON  tSupportByFile (ID_Contact,PayOutDate);";
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                    sql = "CREATE INDEX IX_SupportByFilePayOut ON  tSupportByFile (PayOutDate);";
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    string err = ex.Message;
                }
            }
            //Add tContactPOS.Printers if not exists
            try
            {
                SqlCommand cmd = GlobalVars.DataBase.WBVSQLConnection.CreateCommand();
                // Adds a Printers column to tContactPOS when the probe cannot read it.
                cmd.CommandText = "SELECT TOP 1 Printers FROM tContactPOS";
                cmd.ExecuteScalar();
            }
            catch
            {
                try
                {
                    var cmd = GlobalVars.DataBase.WBVSQLConnection.CreateCommand();
                    cmd.CommandText = "ALTER TABLE tContactPOS ADD Printers NVARCHAR(255)";
                    cmd.ExecuteNonQuery();
                }
                catch
                {

                }
            }
            //Check tBuffetMenueOrderCancelled
            try
            {
                SqlCommand cmd = GlobalVars.DataBase.WBVSQLConnection.CreateCommand();
                cmd.CommandText = "SELECT TOP 1 ID_BuffetMenue FROM tBuffetMenueOrderCancelled";
                cmd.ExecuteScalar();
            }
            catch
            {
                try
                {
                    // Created in one statement with an identity key; a failure is caught and the
                    // method goes on to its end.
                    string sql = "CREATE TABLE tBuffetMenueOrderCancelled (ID_BuffetMenueOrderCancelled INT IDENTITY(1,1) CONSTRAINT PK_tBuffetMenueOrderCancelled PRIMARY KEY,";
                    sql += "ID_BuffetMenue INTEGER,";
                    sql += "OrderDate DATETIME,";
                    sql += "ID_Person INTEGER,";
                    sql += "pieces INTEGER,";
                    sql += "spprice MONEY,";
                    sql += "ID_SoldCategory TINYINT,";
                    sql += "SoldTYpe NVARCHAR(2),";
                    sql += "cUser NVARCHAR(30),";
                    sql += "ID_Online INTEGER)";
                    var cmd = GlobalVars.DataBase.WBVSQLConnection.CreateCommand();
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    string err = ex.Message;
                }
            }
        }
        public string DeletePrintSetting(int PosNr, int ID_PrintType)
        {
            // Removes all tOfflinePosPrinting rows for one POS number and print type; both ints
            // are written into the text directly.
            return "DELETE dbo.tOfflinePosPrinting WHERE PosNr=" + PosNr.ToString() + " AND ID_PrintType=" + ID_PrintType.ToString();
        }
        public string InsertPrintSetting(int PosNr, int ID_PrintType, int ID_PrintSection, int LineNumber, int ColumnNumber, string ID_PrintContentType, string PrintContent, double FontSize, int FontBold, double ContentWidth, string ID_PrintAlign, string ForeColor, string BackColor, string FontFamily)
        {
            // Builds a single-row insert whose values follow the column list in order.
            // ID_PrintContentType is quoted inline, with null turned into an empty string and each
            // single quote doubled, so O'x becomes 'O''x'; the other strings go through SQLText
            // and the two doubles through SQLNumber.
            return "INSERT INTO dbo.tOfflinePosPrinting (PosNr,ID_PrintType,ID_PrintSection,LineNumber,ColumnNumber,ID_PrintContentType,PrintContent,FontSize,FontBold,ContentWidth,ID_PrintAlign,ForeColor,BackColor,FontFamily) VALUES(" + PosNr.ToString() + "," + ID_PrintType.ToString() + "," + ID_PrintSection.ToString() + "," + LineNumber.ToString() + "," + ColumnNumber.ToString() + ",'" + (ID_PrintContentType ?? "").Replace("'", "''") + "'," + PrintContent.SQLText() + "," + FontSize.SQLNumber() + "," + FontBold.ToString() + "," + ContentWidth.SQLNumber() + "," + ID_PrintAlign.SQLText() + "," + ForeColor.SQLText() + "," + BackColor.SQLText() + "," + FontFamily.SQLText() + ")";
        }

        public string EmployeeID(string ContactCode)
        {
            // Looks up IdentityNr for a contact code with a parameterised query; a null code is
            // sent as an empty string.
            var cmd = new SqlCommand("SELECT tContactEmployeeGroup.IdentityNr FROM tContactEmployeeGroup WHERE tContactEmployeeGroup.ContactCode=@ContactCode", GlobalVars.DataBase.WBVSQLConnection);
            cmd.Parameters.AddWithValue("@ContactCode", ContactCode ?? "");
            var dr = cmd.ExecuteReader();
            // When several rows match, the last one read wins; with no match, or a NULL
            // IdentityNr, the result is an empty string.
            string result = "";
            while (dr.Read()) result = dr["IdentityNr"].ToString();
            // Closing the reader frees the shared connection for the next command run on it.
            dr.Close();
            return result;
        }
    }
}
