/*
 * Builds T-SQL text for saving an invoice, for the menu and point-of-sale lookups, and for the
 * table booking history kept in tOpenTablesInvoices. InvoiceHeader declares the batch variables
 * @ID_Invoice, @ID_InvoiceContact, @ID_Person, @InvoiceDate and @ID_BuffetSold. The fragments from
 * InvoicePayments, InvoiceContactRequestNrs, InvoiceProductSold, InvoiceEmployeeSupport and
 * SetSaleNr use those variables, so they only run when appended after the header text in the same
 * batch. When the fragment builders that use try/catch hit an exception, they log it and return a
 * raiserror statement, so running the combined batch reports the error. In the booking history, a
 * negative ErrorCode marks rows that are still open; confirming or restoring turns the code
 * positive.
 */
using System;
using System.Data.SqlClient;
using System.Text;
using System.Windows.Forms;
using privitix.classes.entity;
using privitix.classes;
using Privitix.Languages;

namespace privitix
{
    public partial class SQLCommands
    {
        /// <summary>
        /// Looks up the table id by its description, embedded through Utils.SQLText; if several
        /// tables share a description, more than one row comes back.
        /// </summary>
        public string InvoiceCancelTableId(string TableDesc)
        {
            return "SELECT ID_Table FROM dbo.tTables WHERE TableDesc=" + Utils.SQLText(TableDesc) + ";";
        }

        /// <summary>
        /// Lists only meals whose collector date equals today, since CONVERT(DATE,GetDate()) drops
        /// the time part; the inner join leaves out meals without a collector row.
        /// </summary>
        public string Meals
        {
            get
            {
                return "SELECT tMeals.ID_Meal, tMeals.MealDesc, tMeals.SortCode, tMeals.price, tMeals.tax, tMeals.supporting, tMeals.addsupport, tMealCollector.ID_Contact FROM tMeals INNER JOIN tMealCollector ON tMeals.ID_MealCollector = tMealCollector.ID_MealCollector WHERE (((tMealCollector.MealCollectorDate)=CONVERT(DATE,GetDate()))) ORDER BY tMeals.SortCode";
            }
        }

        /// <summary>
        /// Finds meals sold with SoldType 'M' on open tables whose collector date is before today;
        /// one row comes back per matching open-table line, so a meal can repeat, and there is no
        /// ordering.
        /// </summary>
        public string MealsOpenTable
        {
            get
            {
                return "SELECT tMeals.ID_Meal, tMeals.MealDesc, tMeals.SortCode, tMeals.price, tMeals.tax, tMeals.supporting, tMeals.addsupport, tMealCollector.ID_Contact FROM (tMeals INNER JOIN tOpenTables ON tMeals.ID_Meal = tOpenTables.ID_BuffetMenue) INNER JOIN tMealCollector ON tMeals.ID_MealCollector = tMealCollector.ID_MealCollector WHERE (((tOpenTables.SoldType)='M') AND ((tMealCollector.MealCollectorDate)<CONVERT(DATE,GetDate()))) ";
            }
        }

        /// <summary>
        /// Only the exact setting "0" turns the filter off; any other value is placed verbatim
        /// inside IN (...), so it must be a comma-separated id list, e.g. "2,5" gives IN (2,5).
        /// </summary>
        public string PosDescription
        {
            get
            {
                if (GlobalVars.Setting.POS == "0")
                {
                    return "SELECT ContactPosDesc FROM dbo.tContactPos WHERE onTS<>0   ORDER BY SORTCODE";
                }
                else
                {
                    return "SELECT ContactPosDesc FROM dbo.tContactPos WHERE onTS<>0 AND ID_ContactPos IN (" + GlobalVars.Setting.POS + ")   ORDER BY SORTCODE";
                }
            }
        }

        /// <summary>
        /// Same POS rule as PosDescription, but also returns the id so callers can map a
        /// description back to ID_ContactPos.
        /// </summary>
        public string PosList
        {
            get
            {
                if (GlobalVars.Setting.POS == "0")
                {
                    return "SELECT ID_ContactPos,ContactPosDesc FROM dbo.tContactPos WHERE onTS<>0   ORDER BY SORTCODE";
                }
                else
                {
                    return "SELECT ID_ContactPos,ContactPosDesc FROM dbo.tContactPos WHERE onTS<>0 AND ID_ContactPos IN (" + GlobalVars.Setting.POS + ")   ORDER BY SORTCODE";
                }
            }
        }

        /// <summary>
        /// Keeps menu items that have started (StartDate up to now) and not yet ended (EndDate
        /// after now or NULL), at a POS whose onTS is exactly 1.
        /// </summary>
        public string BuffetMenue
        {
            get
            {
                return "SELECT tBuffetMenue.ID_BuffetMenue, tBuffetMenue.MenueDesc, tBuffetMenue.price, tBuffetMenue.ID_Contact, tBuffetMenue.supporting, tBuffetMenue.tax, tBuffetMenue.ID_BuffetCategory, tBuffetMenue.MenueNr FROM tBuffetMenue INNER JOIN tContactPOS ON tBuffetMenue.ID_ContactPOS = tContactPOS.ID_ContactPOS WHERE (((tBuffetMenue.StartDate)<=GetDate()) AND ((tBuffetMenue.EndDate)>GetDate() Or (tBuffetMenue.EndDate) Is Null) AND ((tContactPOS.onTS)=1));";
            }
        }

        /// <summary>
        /// Checks only the last ten invoice numbers for a cart uid: with LastInvoiceNumber 500 the
        /// window is ID_Invoice 491 to 500 inclusive; a count above zero means a header with that
        /// uid exists there.
        /// </summary>
        public string BackupCartIsBilled(long LastInvoiceNumber, string Uid)
        {
            return "SELECT COUNT(*) AS CartIsBilled FROM dbo.tInvoiceContact WHERE ID_Invoice>" + (LastInvoiceNumber - 10) + " AND ID_Invoice<=" + LastInvoiceNumber + "  AND InvoiceUid=" + Utils.SQLText(Uid) + ";";
        }

        public string InvoiceHeader(Int64 iD_Invoice, int iD_InvoiceStatus, DateTime invoiceDate, Nullable<int> iD_Person, int iD_Table, decimal tip, decimal total, int pax, String uid)
        {
            try
            {
                StringBuilder strSQLBld = new StringBuilder();
                // Every variable the later fragments expect is declared here; @ID_BuffetSold and
                // @InvoiceUID start NULL and are only filled further on.
                strSQLBld.Append("DECLARE @ID_InvoiceContact bigint,@ID_Invoice bigint=" + iD_Invoice.ToString() + ",@ID_Person int=NULL,@ID_Table int=" + iD_Table.ToString() + ",@InvoiceDate DateTime,@PreviousID_Invoice bigint,@RunningTotal money,\n@ID_BuffetSold int,\n@InvoiceUID uniqueidentifier;");
                // RunningTotal chains on from the most recently inserted header, by highest
                // ID_InvoiceContact, and this invoice's total is added to it. When the table is
                // empty, @PreviousID_Invoice stays NULL and @RunningTotal starts at this invoice's total.
                strSQLBld.Append("\nSELECT TOP 1 @PreviousID_Invoice =ID_Invoice,@RunningTotal=RunningTotal+" + Utils.SQLNumber(total) + " FROM dbo.tInvoiceContact ORDER BY ID_InvoiceContact DESC;");
                strSQLBld.Append("\nSET @RunningTotal=ISNULL(@RunningTotal," + Utils.SQLNumber(total) + ");");
                // @InvoiceDate is reused by InvoiceProductSold as orderdate and solddate, so every
                // line item gets the header's date.
                strSQLBld.Append("\nSET @InvoiceDate=" + Utils.SQLDate(invoiceDate));
                // Without a person @ID_Person stays NULL, so both the header and
                // InvoiceEmployeeSupport store NULL for the contact.
                if (iD_Person != null)
                {
                    strSQLBld.Append("\nSET @ID_Person=" + iD_Person + ";");
                }
                // When no uid is given, the ISNULL(@InvoiceUID,newid()) in the insert generates a
                // fresh one.
                if (!string.IsNullOrEmpty(uid))
                {
                    strSQLBld.Append("\nSET @InvoiceUID=" + Utils.SQLText(uid) + ";");
                }
                strSQLBld.Append("\n--Invoice header\nINSERT INTO tInvoiceContact (ID_Invoice,ID_Contact,ID_Person,cUser,ID_Table,Tip,PrintCount,InvoiceDate,ID_InvoiceStatus,RunningTotal,PreviousID_Invoice,InvoiceUid) ");
                // ID_Contact is the restaurant id from settings, cUser the database user, and
                // PrintCount starts at 0.
                strSQLBld.Append("\nSELECT " + iD_Invoice.ToString() + "," + GlobalVars.Setting.RestaurantId.ToString() + ",@ID_Person," + Utils.SQLText(GlobalVars.Setting.DatabaseUser) + ",@ID_Table," + Utils.SQLNumber(tip) + "," + Utils.SQLNumber(0) + ",@InvoiceDate," + iD_InvoiceStatus.ToString() + ",@RunningTotal,@PreviousID_Invoice,ISNULL(@InvoiceUID,newid());\n");
                // Reads the new row back by invoice number plus restaurant id; if several rows
                // match, the variable ends with the value of one of them.
                strSQLBld.Append("SELECT @ID_InvoiceContact=ID_InvoiceContact FROM tInvoiceContact WHERE ID_Invoice=" + iD_Invoice.ToString() + " AND ID_Contact=" + GlobalVars.Setting.RestaurantId.ToString() + ";\n");

                if (iD_Person != null)
                {
                    // Copies the person's current name, address and VAT id into a snapshot tied to
                    // this header; TOP 1 limits it to one row, and no row is written if the person
                    // is not found.
                    strSQLBld.Append(@"INSERT INTO [dbo].[tInvoiceContactDataSaved] (ID_InvoiceContact, ContactCode, FirstName, LastName, CompanyName, Street, City, PostalCode, VATId)
			        SELECT TOP 1 @ID_InvoiceContact, tContactEmployeeGroup.ContactCode, tContactEmployeeGroup.FirstName, tContactEmployeeGroup.LastName, tContactEmployeeGroup.CompanyName, 
                    tContactEmployeeGroup.Street, tContactEmployeeGroup.City, tContactEmployeeGroup.PostalCode, tContactEmployeeGroup.VATId
			        FROM dbo.tContactEmployeeGroup			        
			        WHERE tContactEmployeeGroup.ID_Contact=@ID_Person;");
                }
                // Pax is stored only when RecordPax is on and pax is positive, as special data
                // type 1 with the number written as text.
                if (GlobalVars.Setting.RecordPax && pax > 0)
                {
                    strSQLBld.Append("INSERT INTO [dbo].[tInvoiceContactSpecialData] (ID_InvoiceContact, ID_SpecialDataType, SpecialDataValue)\nSELECT TOP 1 @ID_InvoiceContact, 1, " + Utils.SQLText(pax.ToString()) + ";");
                }

                // Returns the new header id as a result set so the caller can read it after the
                // batch runs.
                strSQLBld.Append("SELECT @ID_InvoiceContact AS ID_InvoiceContact;\n");

                return strSQLBld.ToString();
            }
            catch (Exception ee)
            {
                Log.LogError(ee, "SQLCommands.InvoiceEmployeeSupport", true);
                // The raiserror with severity 16 makes the failure show up when the batch executes
                // instead of the header silently going missing.
                return "\nraiserror('InvoiceHeader FAILED',16,1,1);";
            }
        }

        public string InvoiceTerminalReciept(Int64 iD_Invoice, String CustomerReciept, String MerchantReciept, String TransactionId)
        {
            try
            {   
                StringBuilder strSQLBld = new StringBuilder(); 
                
                strSQLBld.Append("INSERT INTO dbo.tInvoiceContactTerminalReciepts (ID_Invoice,CustomerReciept,MerchantReciept,TransactionId) \n SELECT ");
                strSQLBld.Append(iD_Invoice.ToString() + ",");
                strSQLBld.Append(Utils.SQLText(CustomerReciept) + ",");
                strSQLBld.Append(Utils.SQLText(MerchantReciept) + ",");
                strSQLBld.Append(Utils.SQLText(TransactionId) + ";\n");

                return strSQLBld.ToString();
            }
            catch (Exception ee)
            {
                Log.LogError(ee, "SQLCommands.InvoiceTerminalRecipet", true);
                return "\nraiserror('InvoiceTerminalReciept FAILED',16,1,1);";
            }
        }

        public string InvoicePayments(int iD_PaymentCategory, decimal amount)
        {
            try
            {   
                string strSQLBld="\n\n--PAYMENTS\nINSERT INTO tInvoiceContactPayments (ID_InvoiceContact,ID_ContactPaymentCategory,amount)\n";
                strSQLBld+=" SELECT  @ID_InvoiceContact," + iD_PaymentCategory.ToString() + "," + Utils.SQLNumber(amount);
               
                return strSQLBld;
            }
            catch (Exception ee)
            {
                Log.LogError(ee, "SQLCommands.InvoicePayments", true);
                return "\nraiserror('InvoicePayments FAILED',16,1,1);";
            }
        }

        /// <summary>
        /// Adds one request-number row to the current header; the note defaults to null and is
        /// passed to Utils.SQLText like the number.
        /// </summary>
        public string InvoiceContactRequestNrs(String requestNr, DateTime requestDate, String requestNote = null)
        {
            try
            {   string strSQLBld="\n\n--InvoiceContactRequestNrs\nINSERT INTO tInvoiceContactRequestNrs (ID_InvoiceContact,RequestNr,RequestDate,RequestNote)\n";
                strSQLBld+=" SELECT @ID_InvoiceContact," + Utils.SQLText(requestNr) + "," + Utils.SQLDate(requestDate) + "," + Utils.SQLText(requestNote)+";\n";       
                return strSQLBld;
            }
            catch (Exception ee)
            {
                Log.LogError(ee, "SQLCommands.InvoiceEmployeeSupport", true);
                return "\nraiserror('InvoiceContactRequestNrs FAILED',16,1,1);";
            }
        }

        /// <summary>
        /// Builds one tBuffetMenueSold insert whose values must follow the column list below in the
        /// same order; ID_Invoice and both dates come from the header's batch variables.
        /// </summary>
        public string InvoiceProductSold(CartItem cartItem)
        {
            try
            {
                StringBuilder strSQLBld = new StringBuilder();
                strSQLBld.Append("\nINSERT INTO tBuffetMenueSold(ID_BuffetMenue,ID_Person,pieces,Weight,ID_Invoice,spprice,SoldType,ID_SoldCategory,orderdate,solddate,SaleNr,IsSideDishFrom,ProductionInfo,TextEntered,GivenRebatePercentage,cUser,note,ID_Sale,ID_Table,ID_PersonOpened,Tare)");
                // The sold item's ID_Sell fills the ID_BuffetMenue column.
                strSQLBld.Append("\nSELECT " + cartItem.ID_Sell + ",");


                if (cartItem.PersonId == null)
                {
                    strSQLBld.Append("null,");
                }
                else
                {
                    strSQLBld.Append(cartItem.PersonId + ", ");
                }
                decimal pieces = cartItem.Pieces;
                // Weighed items store only the sign of pieces (1, 0 or -1) and put the quantity in
                // Weight, falling back to pieces when Weight is null: pieces -0.35 with no weight
                // gives pieces -1 and Weight -0.35.
                if (cartItem.EnterWeight)
                {
                    strSQLBld.Append(Math.Sign(pieces).ToString("0") + ",");
                    strSQLBld.Append(((cartItem.Weight == null) ? Utils.SQLNumber(pieces) : Utils.SQLNumber(cartItem.Weight.Value)) + ",");
                }
                else
                {
                    // Counted items keep pieces as given and leave Weight NULL.
                    strSQLBld.Append(Utils.SQLNumber(pieces) + ",NULL,");
                }
                strSQLBld.Append("@ID_Invoice,");
                // Rounds to 4 decimals when CalculateNetTotal is on, else to 2: a total of 3.14159
                // becomes 3.1416 or 3.14.
                strSQLBld.Append(Utils.SQLNumber(Math.Round(cartItem.Total, GlobalVars.Setting.CalculateNetTotal ? 4 : 2)) + ",");
                strSQLBld.Append(Utils.SQLText(cartItem.SellType) + ",");

                strSQLBld.Append(cartItem.SoldCategoryId + ",");
                // Order dates not after 2000-01-01, such as an unset DateTime, are replaced by
                // @InvoiceDate; solddate is always @InvoiceDate.
                if (cartItem.OrderDate > new DateTime(2000, 1, 1))
                {
                    strSQLBld.Append(Utils.SQLDate(cartItem.OrderDate) + ",");
                }
                else
                {
                    strSQLBld.Append("@InvoiceDate,");
                }
                strSQLBld.Append("@InvoiceDate,");
                // A counter of zero or below is written as -1, the value SetSaleNr later
                // renumbers.
                if (cartItem.SaleCounter > 0)
                {
                    strSQLBld.Append(cartItem.SaleCounter.ToString() + ",");
                }
                else
                {
                    strSQLBld.Append("-1,");
                }
                // For a side dish IsSideDishFrom holds a sale counter here; the follow-up
                // statement below turns it into the parent row's ID_BuffetSold.
                if (cartItem.IsSideDishFrom == null)
                {
                    strSQLBld.Append("NULL");
                }
                else
                {
                    strSQLBld.Append(cartItem.IsSideDishFrom);
                }
                strSQLBld.Append(",");
                if (string.IsNullOrEmpty(cartItem.ProductionInfo))
                {
                    strSQLBld.Append("NULL");
                }
                else
                {
                    strSQLBld.Append(Utils.SQLText(cartItem.ProductionInfo));
                }
                strSQLBld.Append(",");
                if (string.IsNullOrEmpty(cartItem.TextEntered))
                {
                    strSQLBld.Append("NULL");
                }
                else
                {
                    strSQLBld.Append(Utils.SQLText(cartItem.TextEntered));
                }
                strSQLBld.Append("," + Utils.SQLNumber(cartItem.GivenRebatePercentage));
                strSQLBld.Append("," + Utils.SQLText(cartItem.UserName));
                if (string.IsNullOrEmpty(cartItem.Note))
                {
                    strSQLBld.Append(",NULL");
                }
                else
                {
                    strSQLBld.Append("," + Utils.SQLText(cartItem.Note));
                }
                // A SaleId of 0 is stored as NULL just like a missing one.
                if (cartItem.SaleId == null || cartItem.SaleId == 0)
                {
                    strSQLBld.Append(",null");
                }
                else
                {
                    strSQLBld.Append("," + cartItem.SaleId);
                }
                if (cartItem.TableOpenedId == null)
                {
                    strSQLBld.Append(",null");
                }
                else
                {
                    strSQLBld.Append("," + cartItem.TableOpenedId);
                }
                if (cartItem.PersonOpenedId == null)
                {
                    strSQLBld.Append(",null");
                }
                else
                {
                    strSQLBld.Append("," + cartItem.PersonOpenedId);
                }                
                strSQLBld.Append("," + Utils.SQLNumber(cartItem.Tare));
                // The leading semicolon ends the insert; the main row (same SaleNr, IsSideDishFrom
                // NULL) must already be inserted earlier in the batch. Example: main and side dish
                // both carry counter 4, the side dish has IsSideDishFrom 4; if the main row got
                // ID_BuffetSold 1201, the side dish's IsSideDishFrom becomes 1201. Resetting
                // @ID_BuffetSold first makes a missing main row give NULL instead of an earlier
                // item's id.
                if (cartItem.IsSideDishFrom!=null)
                {
                    strSQLBld.Append("\n;SET @ID_BuffetSold=NULL;\nSELECT @ID_BuffetSold=ID_BuffetSold FROM dbo.tBuffetMenueSold WHERE ID_Invoice=@ID_Invoice "+
                                     " AND SaleNr=" + cartItem.SaleCounter + " AND IsSideDishFrom IS NULL\nUPDATE dbo.tBuffetMenueSold SET IsSideDishFrom=@ID_BuffetSold "+
                                     "WHERE ID_Invoice=@ID_Invoice " +
                                     " AND SaleNr=" + cartItem.SaleCounter + " AND IsSideDishFrom=" + cartItem.SaleCounter);
                }
                return strSQLBld.ToString();
            }
            catch (Exception ee)
            {
                Log.LogError(ee, "SQLCommands.InvoiceProductSold", true);
                return "\nraiserror('InvoiceProductSold FAILED',16,1,1);";
            }
        }

        public string InvoiceEmployeeSupport(decimal amount, decimal amountTax)
        {
            try
            {
                StringBuilder strSQLBld = new StringBuilder();

                strSQLBld.Append("\nINSERT INTO tContactSupport (ID_Contact,ID_Invoice,amount,amounttax) ");

                strSQLBld.Append(" SELECT @ID_Person,@ID_Invoice,");

                strSQLBld.Append(Utils.SQLNumber(amount) + ",");

                 strSQLBld.Append(Utils.SQLNumber(amountTax) + ";");

                return strSQLBld.ToString();
            }
            catch (Exception ee)
            {
                Log.LogError(ee, "SQLCommands.InvoiceEmployeeSupport", true);
                return "\nraiserror('InvoiceEmployeeSupport FAILED',16,1,1);";
            }
        }

        /// <summary>
        /// Must run after the product inserts. It first marks this invoice's rows -1, so the
        /// following MAX over the whole table skips them; with a maximum of 1500, three unnumbered
        /// rows get 1501, 1502 and 1503, ordered by invoice, order time cut to whole seconds, sold
        /// type, menu and side-dish link. Rows of other invoices still at -1 are numbered too. The
        /// last update swaps each side dish's parent ID_BuffetSold for the parent's new SaleNr.
        /// </summary>
        public string SetSaleNr()
        {
            return @"
UPDATE dbo.tBuffetMenueSold SET SaleNr=-1 WHERE ID_Invoice=@ID_Invoice AND SaleNr<>-1;

DECLARE @SaleNr bigint;
 
SELECT @SaleNr=ISNULL(MAX(SaleNr),-1) FROM dbo.tBuffetMenueSold
IF @SaleNr=-1
	SET @SaleNr=0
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
AND C.ID_BuffetSold=tBuffetMenueSold.ID_BuffetSold;


UPDATE dbo.tBuffetMenueSold SET IsSideDishFrom=Parent.SaleNr 
FROM dbo.tBuffetMenueSold INNER JOIN dbo.tBuffetMenueSold AS Parent
ON tBuffetMenueSold.IsSideDishFrom=Parent.ID_BuffetSold 
WHERE tBuffetMenueSold.ID_Invoice=@ID_Invoice AND Parent.ID_Invoice=@ID_Invoice;";
        }

        /// <summary>
        /// A count above zero means a signature row exists for the invoice.
        /// </summary>
        public string InvoiceIsSigned(long InvoiceNumber)
        {
            return "SELECT ISNULL(COUNT(*),0) AS CNT FROM dbo.tInvoiceContactSigned WHERE ID_Invoice=" + InvoiceNumber;
        }

        /// <summary>
        /// Both date bounds are inclusive, and RequestNr must start with the collection code
        /// followed by a space; rows without a note are skipped. The placeholders are filled after
        /// the text is built.
        /// </summary>
        public string InvoicesInCollected(DateTime StartDate, DateTime EndDate)
        {
            return (@"SELECT tInvoiceContactRequestNrs.RequestNote,tInvoiceContact.ID_Invoice
            FROM [dbo].[tInvoiceContactRequestNrs]
            INNER JOIN dbo.tInvoiceContact
            ON tInvoiceContact.ID_InvoiceContact=tInvoiceContactRequestNrs.ID_InvoiceContact
            WHERE tInvoiceContactRequestNrs.RequestDate>=<StartDate/>
            AND tInvoiceContactRequestNrs.RequestDate<=<EndDate/>
            AND tInvoiceContactRequestNrs.RequestNr LIKE '" + Resources.tCreateInvoiceCollectionCode + @" %'
AND NOT tInvoiceContactRequestNrs.RequestNote IS NULL;")
.Replace("<StartDate/>", Utils.SQLDate(StartDate))
.Replace("<EndDate/>", Utils.SQLDate(EndDate));
        }


        /// <summary>
        /// Writes one signature row for the invoice and then clears ID_Online on its header, but
        /// only where it was set.
        /// </summary>
        public string SaveSignatureData(long InvoiceNumber, FiskalTrust FiskalTrustData)
        {
            string retVal = "INSERT INTO dbo.tInvoiceContactSigned (ID_Invoice,RKSVSignature,ftInvoiceHeader,ftInvoiceFooter,ftState,ftStateData,ftReceiptIdentification,ftZeroBillData)\n SELECT ";
            retVal += InvoiceNumber;
            retVal += "," + Utils.SQLText(FiskalTrustData.RKSVSignature);
            retVal += "," + Utils.SQLText(FiskalTrustData.ReceiptHeader);
            retVal += "," + Utils.SQLText(FiskalTrustData.ReceiptFooter);
            retVal += "," + Utils.SQLNumber(FiskalTrustData.ReceiptState);
            retVal += "," + Utils.SQLText(FiskalTrustData.ReceiptStateData);
            retVal += "," + Utils.SQLText(FiskalTrustData.ReceiptIdentification);
            // StringsToKnow goes into ftZeroBillData as a JSON string, or NULL when it holds no
            // entries.
            if (FiskalTrustData.StringsToKnow.Count > 0)
            {
                retVal += "," + Utils.SQLText(Newtonsoft.Json.JsonConvert.SerializeObject(FiskalTrustData.StringsToKnow)) + ";";
            }
            else
            {
                retVal += ",NULL;";
            }
            retVal += "\nUPDATE dbo.tInvoiceContact SET ID_Online=NULL WHERE ID_Invoice=" + InvoiceNumber + " AND NOT ID_Online IS NULL;";

            return retVal;
        }

        /// <summary>
        /// DateTime.Today is midnight, so with KeepOpenTableHistoryDays 30 every row dated before
        /// the start of the day 30 days ago is deleted.
        /// </summary>
        public string ClearTableBookingHistory
        {
            get
            {
                return "DELETE tOpenTablesInvoices WHERE  InvoiceDate<" + Utils.SQLDate(DateTime.Today.AddDays(-GlobalVars.Setting.KeepOpenTableHistoryDays));
            }
        }

        public string DeleteTodoBoardTableItems(int TableId)
        {
            return "DELETE dbo.tOpenTables WHERE  ID_Table=" + TableId + " AND ID_BookingStatus=" + (int)Billing.BookingStatus.Open_changable_from_TODO_board + " AND spprice=0;";
        }

        /// <summary>
        /// Same rule as DeleteTodoBoardTableItems, keyed by customer instead of table.
        /// </summary>
        public string DeleteTodoBoardCustomerItems(int CustomerId)
        {
            return "DELETE dbo.tOpenTables WHERE  ID_Contact=" + CustomerId + " AND ID_BookingStatus=" + (int)Billing.BookingStatus.Open_changable_from_TODO_board + " AND spprice=0;";
        }

        /// <summary>
        /// Matches the last booking by invoice number, exact date and a code equal to minus its
        /// category; with category 3, rows holding -3 become 3.
        /// </summary>
        public string ConfirmLastTableAction
        {
            get
            {
                return "UPDATE tOpenTablesInvoices SET ErrorCode=ABS(ErrorCode) WHERE ID_Invoice=" + GlobalVars.Billing.LastTableDoBookingInvoiceNumber + " AND InvoiceDate=" + Utils.SQLDate(GlobalVars.Billing.LastTableDoBooking) + " AND ErrorCode=" + (-(int)GlobalVars.Billing.LastTableDoBookingCategory);
            }
        }

        /// <summary>
        /// Same match as ConfirmLastTableAction, but adds 9900: -3 becomes 9903, which is positive
        /// and so also drops out of the history queries.
        /// </summary>
        public string ConfirmLastTableActionAsCancelled
        {
            get
            {
                return "UPDATE tOpenTablesInvoices SET ErrorCode=ABS(ErrorCode)+9900 WHERE ID_Invoice=" + GlobalVars.Billing.LastTableDoBookingInvoiceNumber + " AND InvoiceDate=" + Utils.SQLDate(GlobalVars.Billing.LastTableDoBooking) + " AND ErrorCode=" + (-(int)GlobalVars.Billing.LastTableDoBookingCategory);
            }
        }

        /// <summary>
        /// Lists open bookings (negative ErrorCode) per table or customer, newest first; rows with
        /// neither a table description nor a customer code are dropped.
        /// </summary>
        public string TableBookingHistoryWithErrors(string sFilter = null)
        {
            string sRet =
                    @"SELECT  ISNULL(tTables.TableDesc,tContactEmployeeGroup.ContactCode) AS TableCustomerDesc, InvoiceDate,ID_Invoice,ErrorCode ,SUM(pieces) AS Pieces,SUM(spprice) AS GrossTotal
                            FROM tOpenTablesInvoices
                            INNER JOIN tBuffetMenue
                            ON tOpenTablesInvoices.ID_BuffetMenue=tBuffetMenue.ID_BuffetMenue
                            LEFT JOIN dbo.tTables
                            ON tOpenTablesInvoices.ID_Table=tTables.ID_Table
                            LEFT JOIN dbo.tContactEmployeeGroup
                            ON tOpenTablesInvoices.ID_Contact=tContactEmployeeGroup.ID_Contact
                            WHERE tOpenTablesInvoices.ErrorCode<0
                            AND NOT ISNULL(tTables.TableDesc,tContactEmployeeGroup.ContactCode) IS NULL
                            <InvoiceFilter/>
                            <Filter/>
                            GROUP BY ISNULL(tTables.TableDesc,tContactEmployeeGroup.ContactCode), InvoiceDate,ID_Invoice,ErrorCode 
                            ORDER BY InvoiceDate DESC";
            // AND binds tighter than OR, so a row qualifies when it is older than three minutes or
            // its invoice number lies in the configured range.
            sRet = sRet.Replace("<InvoiceFilter/>", " AND (Invoicedate<DATEADD(minute,-3,GETDATE()) OR ID_Invoice>" + GlobalVars.Setting.FirstInvoiceNumber + " AND ID_Invoice<=" + GlobalVars.Setting.LastInvoiceNumber + ")");
            if (string.IsNullOrEmpty(sFilter))
            {
                sRet = sRet.Replace("<Filter/>", "");
            }
            else
            {
                // Single quotes are doubled so the filter text stays inside the LIKE literal;
                // because the filter runs before GROUP BY, matching on a menu name sums only the
                // matching lines.
                string safeFilter = sFilter.Replace("'", "''");
                sRet = sRet.Replace("<Filter/>", " AND (ISNULL(tTables.TableDesc,tContactEmployeeGroup.ContactCode) LIKE '%" + safeFilter + "%' OR tBuffetMenue.MenueDesc LIKE '%" + safeFilter + "%')");
            }
            return sRet;
        }

        /// <summary>
        /// Gives per-menu sums for one open booking, identified by invoice number and exact date.
        /// </summary>
        public string TableBookingHistoryDetails(DateTime InvoiceDate, long InvoiceNr)
        {
            return @"SELECT  MenueDesc ,SUM(pieces) AS Pieces,SUM(spprice) AS GrossTotal
                            FROM tOpenTablesInvoices
                            INNER JOIN tBuffetMenue
                            ON tOpenTablesInvoices.ID_BuffetMenue=tBuffetMenue.ID_BuffetMenue
                            LEFT JOIN dbo.tTables
                            ON tOpenTablesInvoices.ID_Table=tTables.ID_Table
                            LEFT JOIN dbo.tContactEmployeeGroup
                            ON tOpenTablesInvoices.ID_Contact=tContactEmployeeGroup.ID_Contact
                            WHERE tOpenTablesInvoices.ErrorCode<0
                            AND NOT ISNULL(tTables.TableDesc,tContactEmployeeGroup.ContactCode) IS NULL" +
"\nAND tOpenTablesInvoices.ID_Invoice=" + InvoiceNr +
"\nAND tOpenTablesInvoices.InvoiceDate=" + Utils.SQLDate(InvoiceDate) +
"\nAND tOpenTablesInvoices.ErrorCode<0" +
"\nGROUP BY MenueDesc ";
        }

        /// <summary>
        /// The insert must come first because it copies only rows with a negative code and skips
        /// ID_BuffetMenue 0; the update then makes every row of that invoice and date positive, so
        /// a second restore copies nothing.
        /// </summary>
        public string RestoreTableBookingHistory(DateTime InvoiceDate, long InvoiceNr)
        {
            return @"INSERT INTO tOpenTables ([ID_Area], [ID_Table], [ID_BuffetMenue], [orderdate], [pieces], [spprice], [SoldType], [GUID], [PrintCount], [CourseNr], [UserName], [SaleCounter], [IsSideDishFrom], [ChairNumber], [ID_SoldCategory], [ProductionInfo], [IsCancel], [ID_Contact], [Weight], [TextEntered], [GivenRebatePercentage],[ID_Sale],[ID_TableOpened],[ID_PersonOpened])
                            SELECT  [ID_Area], [ID_Table], [ID_BuffetMenue], [orderdate], [pieces], [spprice], [SoldType], [GUID], [PrintCount], [CourseNr], [UserName], [SaleCounter], [IsSideDishFrom], [ChairNumber], [ID_SoldCategory], [ProductionInfo], [IsCancel], [ID_Contact], [Weight], [TextEntered], [GivenRebatePercentage],[ID_Sale],[ID_TableOpened],[ID_PersonOpened]
                            FROM tOpenTablesInvoices
                            WHERE tOpenTablesInvoices.ID_Invoice=<ID_Invoice/>
                            AND tOpenTablesInvoices.InvoiceDate=<InvoiceDate/>
                            AND tOpenTablesInvoices.ID_BuffetMenue<>0
                            AND tOpenTablesInvoices.ErrorCode<0;

                            UPDATE tOpenTablesInvoices
                            SET ErrorCode=ABS(ErrorCode)
                            WHERE tOpenTablesInvoices.ID_Invoice=<ID_Invoice/>
                            AND tOpenTablesInvoices.InvoiceDate=<InvoiceDate/>;"
                            .Replace("<ID_Invoice/>", InvoiceNr.ToString())
                            .Replace("<InvoiceDate/>", Utils.SQLDate(InvoiceDate));
        }
    }
}
