using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using privitix.classes;
using privitix.classes.entity;

namespace privitix
{
    public partial class SQLCommands
    {
        #region Helpers

        /// <summary>
        /// A text value as a T-SQL expression of its character codes, e.g. "Tisch 1" becomes
        /// NCHAR(84)+NCHAR(105)+...; the text itself never enters the statement. null gives NULL.
        /// </summary>
        private static string SQLChars(string Value)
        {
            if (Value == null)
            {
                return "NULL";
            }
            if (Value.Length == 0)
            {
                return "N''";
            }
            return string.Join("+", Value.Select(c => "NCHAR(" + ((int)c).ToString(CultureInfo.InvariantCulture) + ")"));
        }

        private static string SQLId(int? Value)
        {
            return Value.HasValue ? Value.Value.ToString(CultureInfo.InvariantCulture) : "NULL";
        }

        /// <summary>
        /// The tOpens row of a table, or of a customer tab when TableId is 0
        /// </summary>
        private static string OpensFilter(int TableId, int CustomerId)
        {
            if (TableId != 0)
            {
                return "ID_Table=" + SQLId(TableId) + " AND IsDeleted=0";
            }
            return "ISNULL(ID_Table,0)=0 AND ID_Contact=" + SQLId(CustomerId) + " AND IsDeleted=0";
        }

        #endregion

        #region Tables and customers (tOpens)

        /// <summary>
        /// Customer shared onto the table, -1 when there is none
        /// </summary>
        public string GetCustomerOnTable(int TableId)
        {
            return "SELECT ISNULL(MAX(ID_Contact),-1) AS ID_Contact FROM dbo.tOpens WHERE ID_Table=" + SQLId(TableId) + " AND IsDeleted=0 AND ID_Contact>0;";
        }

        /// <summary>
        /// User who opened the table
        /// </summary>
        public string GetTableOpener(int TableId)
        {
            return "SELECT TOP 1 OpenedByUser FROM dbo.tOpens WHERE " + OpensFilter(TableId, 0) + " ORDER BY OpenedAt;";
        }

        /// <summary>
        /// User who opened the customer tab
        /// </summary>
        public string GetCustomerOpener(int CustomerId)
        {
            return "SELECT TOP 1 OpenedByUser FROM dbo.tOpens WHERE " + OpensFilter(0, CustomerId) + " ORDER BY OpenedAt;";
        }

        /// <summary>
        /// Opens the table (or, for table 0, the tab of the customer, by default the current one)
        /// unless it is open already. The opener is the user with OpenedByUserId, by default the
        /// current user; OpenedAt defaults to now.
        /// </summary>
        public string SetTableOpener(int TableId, int? CustomerId = null, int LockedByPos = 0, int? OpenedByUserId = null, DateTime? OpenedAt = null)
        {
            if (CustomerId == 0)
            {
                CustomerId = null;
            }
            if (TableId == 0 && CustomerId == null && GlobalVars.Customer.Exists)
            {
                CustomerId = GlobalVars.Customer.ID_Person;
            }
            if (TableId == 0 && CustomerId == null)
            {
                return "";
            }
            if (OpenedByUserId == null && GlobalVars.CurrentUser != null)
            {
                OpenedByUserId = GlobalVars.CurrentUser.Id;
            }
            return "\nINSERT INTO dbo.tOpens (ID_Table,ID_Contact,OpenedByUser,OpenedAt,LockedByPos,IsDeleted)" +
                " SELECT " + SQLId(TableId) + "," + SQLId(CustomerId) + "," +
                "(SELECT TOP 1 UserName FROM dbo.tUsers WHERE ID_Contact=" + SQLId(OpenedByUserId) + ")," +
                (OpenedAt.HasValue ? Utils.SQLDate(OpenedAt.Value) : "GETDATE()") + "," +
                (LockedByPos != 0 ? SQLId(LockedByPos) : "NULL") + ",0" +
                " WHERE NOT EXISTS (SELECT 1 FROM dbo.tOpens WHERE " + OpensFilter(TableId, CustomerId ?? 0) + ");";
        }

        /// <summary>
        /// Closes the opened tables and customer tabs that have no open items left
        /// </summary>
        public string SetTablesClosed
        {
            get
            {
                return @"UPDATE dbo.tOpens SET IsDeleted=1
WHERE IsDeleted=0 AND NOT EXISTS (SELECT 1 FROM dbo.tOpenTables WHERE tOpenTables.pieces<>0
AND ((ISNULL(tOpens.ID_Table,0)<>0 AND tOpenTables.ID_Table=tOpens.ID_Table) OR (ISNULL(tOpens.ID_Table,0)=0 AND tOpenTables.ID_Contact=tOpens.ID_Contact)));";
            }
        }

        /// <summary>
        /// Removes the closed table openings (program end)
        /// </summary>
        public string ClearTableOpens
        {
            get
            {
                return "DELETE dbo.tOpens WHERE IsDeleted=1;";
            }
        }

        /// <summary>
        /// Binds the customer to the table: the opening and the items on the table
        /// </summary>
        public string ShareTableCustomer(int TableId, int CustomerId)
        {
            return "UPDATE dbo.tOpens SET ID_Contact=" + SQLId(CustomerId) + " WHERE ID_Table=" + SQLId(TableId) + " AND IsDeleted=0;" +
                "\nUPDATE dbo.tOpenTables SET ID_Contact=" + SQLId(CustomerId) + " WHERE ID_Table=" + SQLId(TableId) + ";";
        }

        public string RemoveCustomerSharing(int TableId)
        {
            return "UPDATE dbo.tOpens SET ID_Contact=NULL WHERE ID_Table=" + SQLId(TableId) + " AND IsDeleted=0;" +
                "\nUPDATE dbo.tOpenTables SET ID_Contact=NULL WHERE ID_Table=" + SQLId(TableId) + ";";
        }

        /// <summary>
        /// Ids of the sales (rebate codes) kept on the table or customer tab, separated by ';'
        /// </summary>
        public string GetSaleOnTable(int TableId, int CustomerId)
        {
            return "SELECT TOP 1 SaleIds FROM dbo.tOpens WHERE " + OpensFilter(TableId, CustomerId) + ";";
        }

        /// <summary>
        /// Keeps the sale ids (numbers separated by ';') on the table or customer tab
        /// </summary>
        public string SetSaleOnTable(int TableId, int CustomerId, string SaleIds)
        {
            // Only the numbers are taken over, so the stored list holds digits and ';' alone.
            string ids = string.Join(";", (SaleIds ?? "").Split(';').Where(q => int.TryParse(q, out _)).Select(q => int.Parse(q).ToString(CultureInfo.InvariantCulture)));
            return "UPDATE dbo.tOpens SET SaleIds='" + ids + "' WHERE " + OpensFilter(TableId, CustomerId) + ";";
        }

        /// <summary>
        /// Sum of the prepaid payments of this customer on this table today, as an amount still to
        /// be credited (the prepayment was booked as a negative payment)
        /// </summary>
        public string GetPrepaidOnTable(int TableId, int CustomerId)
        {
            return @"SELECT -ISNULL(SUM(tInvoiceContactPayments.amount),0) AS Prepaid
FROM dbo.tInvoiceContact
INNER JOIN dbo.tInvoiceContactPayments ON tInvoiceContact.ID_InvoiceContact=tInvoiceContactPayments.ID_InvoiceContact
WHERE tInvoiceContact.ID_Person=" + SQLId(CustomerId) + " AND ISNULL(tInvoiceContact.ID_Table,0)=" + SQLId(TableId) +
" AND tInvoiceContactPayments.ID_ContactPaymentCategory=" + SQLId(GlobalVars.Setting.PrepaidPaymentId) +
" AND tInvoiceContact.InvoiceDate>=CONVERT(DATE,GETDATE());";
        }

        /// <summary>
        /// One open-table line of a cart item. When the cart was taken from a table, its lines that
        /// are still on the table are not booked a second time.
        /// </summary>
        public string TableBookLine(CartItem Item, DateTime OrderDate, int TableId, int ChairNr, int? CustomerId, Billing.BookingStatus BookingStatus, Billing.BillingMode BillingMode)
        {
            if (BillingMode == Billing.BillingMode.FromTableBooking && Item.OpenTableId != null)
            {
                return "";
            }
            StringBuilder sql = new StringBuilder();
            sql.Append("\nINSERT INTO dbo.tOpenTables ([ID_Area],[ID_Table],[ID_BuffetMenue],[orderdate],[pieces],[spprice],[SoldType],[GUID],[PrintCount],[CourseNr],[UserName],[SaleCounter],[IsSideDishFrom],[ChairNumber],[ID_SoldCategory],[ProductionInfo],[IsCancel],[ID_Contact],[Weight],[Tare],[TextEntered],[GivenRebatePercentage],[ID_Sale],[ID_TableOpened],[ID_PersonOpened],[ID_BookingStatus])");
            sql.Append("\nSELECT ISNULL((SELECT ID_Area FROM dbo.tTables WHERE ID_Table=" + SQLId(TableId) + "),0),");
            sql.Append(SQLId(TableId) + "," + SQLId(Item.ID_Sell) + "," + Utils.SQLDate(OrderDate) + ",");
            sql.Append(Utils.SQLNumber(Item.Pieces) + "," + Utils.SQLNumber(Item.Total) + "," + SQLChars(Item.SellType) + "," + SQLChars(Item.Uid) + ",");
            sql.Append(SQLId(Item.IsPrinted) + "," + SQLId(Item.CourseNr) + "," + SQLChars(Item.UserName ?? GlobalVars.Setting.DatabaseUser) + ",");
            sql.Append(Utils.SQLNumber(Item.SaleCounter) + "," + (Item.IsSideDishFrom.HasValue ? Utils.SQLNumber(Item.IsSideDishFrom.Value) : "NULL") + ",");
            sql.Append(SQLId(ChairNr) + "," + SQLId(Item.SoldCategoryId) + "," + SQLChars(Item.ProductionInfo) + ",0," + SQLId(CustomerId > 0 ? CustomerId : null) + ",");
            sql.Append(Utils.SQLNumber(Item.Weight) + "," + Utils.SQLNumber(Item.Tare) + "," + SQLChars(Item.TextEntered) + "," + Utils.SQLNumber(Item.GivenRebatePercentage) + ",");
            sql.Append(SQLId(Item.SaleId) + "," + SQLId(Item.TableOpenedId ?? (TableId != 0 ? TableId : (int?)null)) + "," + SQLId(Item.PersonOpenedId ?? (CustomerId > 0 ? CustomerId : null)) + ",");
            sql.Append(SQLId((int)BookingStatus) + ";");
            return sql.ToString();
        }

        /// <summary>
        /// Weighed line on a table: new tare and weight (kg), the price follows the weight
        /// </summary>
        public string SetWeightCorrectionOnOpenTable(int OpenTableId, decimal Tare, decimal NewWeight)
        {
            return "UPDATE dbo.tOpenTables SET spprice=CASE WHEN ISNULL(Weight,0)=0 THEN spprice ELSE ROUND(spprice/Weight*" + Utils.SQLNumber(NewWeight) + ",2) END," +
                "Weight=" + Utils.SQLNumber(NewWeight) + ",Tare=" + Utils.SQLNumber(Tare) +
                " WHERE ID_OpenTable=" + SQLId(OpenTableId) + ";";
        }

        #endregion

        #region Tables and areas

        public string TableDescription(int TableId)
        {
            return "SELECT TableDesc FROM dbo.tTables WHERE ID_Table=" + SQLId(TableId) + ";";
        }

        public string AreaDescription(int TableId)
        {
            return "SELECT tAreas.AreaDesc FROM dbo.tTables INNER JOIN dbo.tAreas ON tAreas.ID_Area=tTables.ID_Area WHERE tTables.ID_Table=" + SQLId(TableId) + ";";
        }

        /// <summary>
        /// Table id of the table with this description
        /// </summary>
        public string DefaultTable(string TableDesc)
        {
            return "SELECT ID_Table FROM dbo.tTables WHERE TableDesc=" + SQLChars(TableDesc) + ";";
        }

        /// <summary>
        /// Lowest table without open items
        /// </summary>
        public string NextFreeTableNr
        {
            get
            {
                return "SELECT TOP 1 ID_Table FROM dbo.tTables WHERE NOT ID_Table IN (SELECT ID_Table FROM dbo.tOpenTables WHERE pieces<>0 AND NOT ID_Table IS NULL) ORDER BY ID_Table;";
            }
        }

        #endregion

        #region Table assignments

        /// <summary>
        /// Assigned users per table of the area (ID_Table, Users)
        /// </summary>
        public string TableAssignements(int AreaId)
        {
            return @"SELECT tTableAssignments.ID_Table,STRING_AGG(tTableAssignments.UserName,', ') AS Users
FROM dbo.tTableAssignments INNER JOIN dbo.tTables ON tTables.ID_Table=tTableAssignments.ID_Table
WHERE tTables.ID_Area=" + SQLId(AreaId) + @"
GROUP BY tTableAssignments.ID_Table;";
        }

        /// <summary>
        /// Areas with a table assigned to the user or a table assigned to nobody (ID_Area)
        /// </summary>
        public string AssignedToMeOrNot(string UserName)
        {
            return @"SELECT DISTINCT tTables.ID_Area FROM dbo.tTables
LEFT JOIN dbo.tTableAssignments ON tTableAssignments.ID_Table=tTables.ID_Table
WHERE tTableAssignments.ID_Table IS NULL OR tTableAssignments.UserName=" + SQLChars(UserName) + ";";
        }

        public string AssignTable(int TableId, string UserName)
        {
            return "INSERT INTO dbo.tTableAssignments (ID_Table,UserName) SELECT " + SQLId(TableId) + "," + SQLChars(UserName) +
                " WHERE NOT EXISTS (SELECT 1 FROM dbo.tTableAssignments WHERE ID_Table=" + SQLId(TableId) + " AND UserName=" + SQLChars(UserName) + ");";
        }

        /// <summary>
        /// Removes the user's assignment of the table, without a user all of its assignments
        /// </summary>
        public string UnAssignTable(int TableId, string UserName)
        {
            return "DELETE dbo.tTableAssignments WHERE ID_Table=" + SQLId(TableId) + (UserName != null ? " AND UserName=" + SQLChars(UserName) : "") + ";";
        }

        public string ClearAssignments
        {
            get
            {
                return "DELETE dbo.tTableAssignments;";
            }
        }

        #endregion

        #region Day close

        /// <summary>
        /// Tips of the invoices of a day close
        /// </summary>
        public string GetDayCloseTip(int ID_DayClose)
        {
            return @"SELECT SUM(tInvoiceContact.Tip) AS Tip FROM dbo.tDayCloseInvoices
INNER JOIN dbo.tInvoiceContact ON tDayCloseInvoices.ID_Invoice=tInvoiceContact.ID_Invoice
WHERE tDayCloseInvoices.ID_DayClose=" + SQLId(ID_DayClose) + ";";
        }

        /// <summary>
        /// The current user's share of each day close, in the columns of GetDayClose
        /// </summary>
        public string GetUserDayClose()
        {
            return @"SELECT 0 AS [Type],tDayClose.ID_DayClose," + (GlobalVars.Setting.ShowPaymentCategoryOnDayClose ? "tContactPaymentCategory.PaymentCategoryDesc," : "") + @"
MIN(tInvoiceContact.InvoiceDate) AS Start,MAX(tInvoiceContact.InvoiceDate) AS [End],
MIN(tInvoiceContact.ID_Invoice) AS FirstNr,MAX(tInvoiceContact.ID_Invoice) AS LastNr,COUNT(*) AS Pieces,
SUM(tInvoiceContactPayments.amount) AS PaymentAmount
FROM dbo.tDayCloseInvoices
INNER JOIN dbo.tDayClose ON tDayClose.ID_DayClose=tDayCloseInvoices.ID_DayClose
INNER JOIN dbo.tInvoiceContact ON tDayCloseInvoices.ID_Invoice=tInvoiceContact.ID_Invoice
INNER JOIN dbo.tInvoiceContactPayments ON tInvoiceContact.ID_InvoiceContact=tInvoiceContactPayments.ID_InvoiceContact
INNER JOIN dbo.tContactPaymentCategory ON tInvoiceContactPayments.ID_ContactPaymentCategory=tContactPaymentCategory.ID_ContactPaymentCategory
WHERE tInvoiceContact.cUser=" + SQLChars(GlobalVars.Setting.DatabaseUser) + @"
GROUP BY tDayClose.ID_DayClose" + (GlobalVars.Setting.ShowPaymentCategoryOnDayClose ? ",tContactPaymentCategory.PaymentCategoryDesc" : "") + @"
ORDER BY tDayClose.ID_DayClose DESC;";
        }

        /// <summary>
        /// The current user's payments not yet in a day close: per payment category (Type 0) and
        /// the total (Type 10)
        /// </summary>
        public string GetUserOpenDayClose()
        {
            string from = @"
FROM dbo.tInvoiceContact
INNER JOIN dbo.tInvoiceContactPayments ON tInvoiceContact.ID_InvoiceContact=tInvoiceContactPayments.ID_InvoiceContact
INNER JOIN dbo.tContactPaymentCategory ON tInvoiceContactPayments.ID_ContactPaymentCategory=tContactPaymentCategory.ID_ContactPaymentCategory
LEFT JOIN dbo.tDayCloseInvoices ON tDayCloseInvoices.ID_Invoice=tInvoiceContact.ID_Invoice
WHERE tDayCloseInvoices.ID_Invoice IS NULL AND tInvoiceContact.cUser=" + SQLChars(GlobalVars.Setting.DatabaseUser);
            return "SELECT 0 AS [Type],tContactPaymentCategory.PaymentCategoryDesc,SUM(tInvoiceContactPayments.amount) AS PaymentAmount" + from +
                "\nGROUP BY tContactPaymentCategory.PaymentCategoryDesc" +
                "\nUNION ALL\nSELECT 10 AS [Type],'Summe' AS PaymentCategoryDesc,SUM(tInvoiceContactPayments.amount) AS PaymentAmount" + from +
                "\nORDER BY [Type],PaymentCategoryDesc;";
        }

        /// <summary>
        /// Given rebates of a day close by kind (RebateDesc, GivenRebateTotal), computed as in GetDayClose
        /// </summary>
        public string DayCloseRebateDetails(int ID_DayClose)
        {
            return @"SELECT CASE WHEN ISNULL(tBuffetMenueSold.ID_Sale,0)<>0 THEN ISNULL(tSales.SaleDesc,'Aktion')
WHEN tBuffetMenueSold.ID_SoldCategory=0 THEN 'Intern' WHEN tBuffetMenueSold.ID_SoldCategory=10 THEN 'Bruch'
WHEN tBuffetMenueSold.ID_SoldCategory=20 THEN 'Mitarbeiter' WHEN tBuffetMenueSold.ID_SoldCategory=30 THEN 'Einladung'
WHEN tBuffetMenueSold.ID_SoldCategory=40 THEN 'Chef' ELSE 'Rabatt' END AS RebateDesc,
SUM(ROUND((Pieces*tBuffetMenue.Price)*ISNULL(tBuffetMenueSold.Weight,1)*(1.00+Convert(money,Tax)/100),2)-spprice) AS GivenRebateTotal
FROM dbo.tDayCloseInvoices
INNER JOIN dbo.tBuffetMenueSold ON tDayCloseInvoices.ID_Invoice = tBuffetMenueSold.ID_Invoice
INNER JOIN dbo.tBuffetMenue On tBuffetMenueSold.ID_BuffetMenue = tBuffetMenue.ID_BuffetMenue
LEFT JOIN dbo.tSales ON tSales.ID_Sale=tBuffetMenueSold.ID_Sale
WHERE (GivenRebatePercentage <> 0 OR tBuffetMenueSold.ID_Sale <> 0 OR ID_SoldCategory IN (0, 10, 20, 30, 40))
AND ID_DayClose = " + SQLId(ID_DayClose) + @"
GROUP BY CASE WHEN ISNULL(tBuffetMenueSold.ID_Sale,0)<>0 THEN ISNULL(tSales.SaleDesc,'Aktion')
WHEN tBuffetMenueSold.ID_SoldCategory=0 THEN 'Intern' WHEN tBuffetMenueSold.ID_SoldCategory=10 THEN 'Bruch'
WHEN tBuffetMenueSold.ID_SoldCategory=20 THEN 'Mitarbeiter' WHEN tBuffetMenueSold.ID_SoldCategory=30 THEN 'Einladung'
WHEN tBuffetMenueSold.ID_SoldCategory=40 THEN 'Chef' ELSE 'Rabatt' END
ORDER BY RebateDesc;";
        }

        /// <summary>
        /// Payments of the day per user and payment category (cUser, k = count, PaymentCategoryDesc, sAMO)
        /// </summary>
        public string CloseCashByDate(DateTime CloseDate)
        {
            return @"SELECT tInvoiceContact.cUser,COUNT(*) AS k,tContactPaymentCategory.PaymentCategoryDesc,SUM(tInvoiceContactPayments.amount) AS sAMO
FROM tInvoiceContact
INNER JOIN tInvoiceContactPayments ON tInvoiceContact.ID_InvoiceContact=tInvoiceContactPayments.ID_InvoiceContact
INNER JOIN tContactPaymentCategory ON tInvoiceContactPayments.ID_ContactPaymentCategory=tContactPaymentCategory.ID_ContactPaymentCategory
WHERE tInvoiceContact.InvoiceDate>=" + Utils.SQLDate(CloseDate.Date) + " AND tInvoiceContact.InvoiceDate<" + Utils.SQLDate(CloseDate.Date.AddDays(1)) + @"
GROUP BY tInvoiceContact.cUser,tContactPaymentCategory.PaymentCategoryDesc
ORDER BY tInvoiceContact.cUser,tContactPaymentCategory.PaymentCategoryDesc;";
        }

        #endregion

        #region Meals, support, Cloudbed

        /// <summary>
        /// The meals of a day with empty staff meal (MA_Essen) and waste (Abfall) counts to fill in
        /// </summary>
        public string MealsByDate(DateTime MealDate)
        {
            return "SELECT tMeals.ID_Meal, tMeals.MealDesc, 0 AS MA_Essen, 0 AS Abfall FROM tMeals INNER JOIN tMealCollector ON tMeals.ID_MealCollector = tMealCollector.ID_MealCollector" +
                " WHERE tMealCollector.MealCollectorDate=" + Utils.SQLDate(MealDate.Date) + " ORDER BY tMeals.SortCode;";
        }

        /// <summary>
        /// Support of an employee group for one item: [0] the support, [1] its tax part when the
        /// group is supported including tax (TaxSupport 1). The absolute amount of the group wins
        /// over its percentage; the support never exceeds the gross price.
        /// </summary>
        public decimal[] Support(int EmployeeGroupId, int MenueId, int RotationId, byte TaxSupport, decimal Price, decimal Tax, string SellType)
        {
            decimal[] result = new decimal[2];
            DataTable dt = GlobalVars.DataBase.ExecuteGetDataTable("SELECT ISNULL(MAX(absamount),0) AS absamount,ISNULL(MAX(percentage),0) AS percentage FROM dbo.tContactSupportCalculation WHERE ID_EmployeeGroup=" + SQLId(EmployeeGroupId) + ";", DataBase.DatabaseType.LocaleDatabase);
            if (dt == null || dt.Rows.Count == 0)
            {
                return result;
            }
            decimal grossPrice = Price * (1 + Tax / 100);
            decimal absAmount = Convert.ToDecimal(dt.Rows[0]["absamount"]);
            decimal support = absAmount != 0 ? absAmount : grossPrice * Convert.ToDecimal(dt.Rows[0]["percentage"]) / 100;
            support = Math.Min(support, grossPrice);
            result[0] = support;
            // z.B. 5.00 Stützung bei 10 % MwSt enthalten 0.45 Steuer
            result[1] = TaxSupport == 1 ? support - support / (1 + Tax / 100) : 0;
            return result;
        }

        /// <summary>
        /// Request numbers of the Cloudbed check-outs billed here (RequestNr "CheckedOut: ...")
        /// </summary>
        public string CloudBedCheckOutsBilled()
        {
            return "SELECT RequestNr FROM dbo.tInvoiceContactRequestNrs WHERE RequestNr LIKE 'CheckedOut: %';";
        }

        #endregion
    }
}
