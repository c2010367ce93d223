/*
 * Builds SQL command text as strings for a point-of-sale database; nothing here opens a
 * connection, so callers run the returned text and read its result sets in the order the
 * statements appear. One group exports journal data for a date range. Another drives the tQueue
 * table: rows are polled by ID_CommandType, counted, error-counted and then retired by changing or
 * negating that type. The rest reads and updates tInvoiceContactSigned for signature state,
 * unsigned invoices and zero-bill checks. GlobalVars.Setting supplies the machine name and the
 * DayCloseDelay minute offset used by the month-based queries.
 */
using privitix.classes;
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Globalization;

namespace privitix {
    public partial class SQLCommands {
        /// <summary>
        /// Splits the comma list and keeps only parts that parse as a long under the invariant
        /// culture, writing each back out in canonical form. For example " 5, x,+12 " becomes
        /// "5,12". A null, empty or fully unparsable input gives "NULL", so an IN (NULL) clause
        /// matches no row.
        /// </summary>
        private static string SQLIdList(string ids) {
            var items = new List<string>();
            foreach (string part in (ids ?? "").Split(',')) {
                long id;
                if (long.TryParse(part.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out id)) {
                    items.Add(id.ToString(CultureInfo.InvariantCulture));
                }
            }
            return items.Count == 0 ? "NULL" : string.Join(",", items);
        }
        /// <summary>
        /// Returns four result sets in fixed order: invoice headers, payments, sold lines, and
        /// cancelled lines. Callers must read them in that order. The first three keep an invoice
        /// when it is in no day close, when its day close has no ID_Online, or when that ID_Online
        /// is in OpenDayCloseId. All date filters are half-open, from StartDate inclusive to
        /// EndDate exclusive.
        /// </summary>
        public string JournalData(DateTime StartDate, DateTime EndDate,string OpenDayCloseId) {
            // The raw id string never reaches the SQL directly; only the rebuilt numeric list is
            // used. With no valid id, only invoices outside a day close or in a close without
            // ID_Online pass the filter.
            string dayCloseIds = SQLIdList(OpenDayCloseId);
            return $@"SELECT        dbo.tInvoiceContact.ID_Invoice AS RechnungNr,dbo.tInvoiceContact.InvoiceDate AS RechnungDatum,tContactEmployeeGroup.ContactCode AS Kunde, ISNULL(dbo.tTables.TableDesc,tInvoiceContact.ID_Table) AS Tisch, dbo.tAreas.AreaDesc AS Raum,  dbo.tInvoiceContact.cUSer AS Bediener
FROM            dbo.tAreas INNER JOIN
                         dbo.tTables ON dbo.tAreas.ID_Area = dbo.tTables.Id_Area RIGHT OUTER JOIN
                         dbo.tInvoiceContact ON dbo.tTables.ID_Table = dbo.tInvoiceContact.ID_Table LEFT OUTER JOIN
                         dbo.tDayCloseInvoices ON dbo.tInvoiceContact.ID_Invoice = dbo.tDayCloseInvoices.ID_Invoice
                       LEFT JOIN dbo.tDayClose ON tDayClose.ID_DayClose=tDayCloseInvoices.ID_DayClose
						 LEFT JOIN dbo.tContactEmployeeGroup ON tInvoiceContact.ID_Person=tContactEmployeeGroup.ID_Contact
						 WHERE (tDayCloseInvoices.ID_Invoice IS NULL OR tDayClose.ID_Online IS NULL OR tDayClose.ID_Online IN ({dayCloseIds})) AND tInvoiceContact.InvoiceDate>={StartDate.SQLDate()} AND tInvoiceContact.InvoiceDate<{EndDate.SQLDate()}
SELECT        dbo.tInvoiceContact.ID_Invoice AS RechnungNr, dbo.tContactPaymentCategory.PaymentCategoryDesc AS ZahlungsArt, dbo.tInvoiceContactPayments.amount AS ZahlungsBetrag
FROM            dbo.tInvoiceContactPayments INNER JOIN
                         dbo.tInvoiceContact ON dbo.tInvoiceContactPayments.ID_InvoiceContact = dbo.tInvoiceContact.ID_InvoiceContact INNER JOIN
                         dbo.tContactPaymentCategory ON 
                         dbo.tInvoiceContactPayments.ID_ContactPaymentCategory = dbo.tContactPaymentCategory.ID_ContactPaymentCategory LEFT OUTER JOIN
                         dbo.tDayCloseInvoices ON dbo.tInvoiceContact.ID_Invoice = dbo.tDayCloseInvoices.ID_Invoice
                       LEFT JOIN dbo.tDayClose ON tDayClose.ID_DayClose=tDayCloseInvoices.ID_DayClose
						 WHERE (tDayCloseInvoices.ID_Invoice IS NULL  OR tDayClose.ID_Online IS NULL OR tDayClose.ID_Online IN ({dayCloseIds}))  AND tInvoiceContact.InvoiceDate>={StartDate.SQLDate()} AND tInvoiceContact.InvoiceDate<{EndDate.SQLDate()}
SELECT        dbo.tBuffetMenueSold.ID_Invoice AS RechnungNr, dbo.tBuffetMenueSold.pieces AS Stk, dbo.tBuffetMenueSold.orderdate AS BestellDatum,dbo.tBuffetMenueSold.spprice/tBuffetMenueSold.pieces AS Preis, dbo.tBuffetMenueSold.spprice AS Umsatz, 
                        dbo.tBuffetMenue.MenueDesc AS Artikel, dbo.tBuffetMenue.tax AS Mwst, ISNULL(dbo.tBuffetMenue.PLU,dbo.tBuffetMenue.MenueNr) AS PLU, dbo.tBuffetMenue.EAN
FROM            dbo.tBuffetMenueSold INNER JOIN
                         dbo.tBuffetMenue ON dbo.tBuffetMenueSold.ID_BuffetMenue = dbo.tBuffetMenue.ID_BuffetMenue LEFT OUTER JOIN
                         dbo.tDayCloseInvoices ON dbo.tBuffetMenueSold.ID_Invoice = dbo.tDayCloseInvoices.ID_Invoice
                       LEFT JOIN dbo.tDayClose ON tDayClose.ID_DayClose=tDayCloseInvoices.ID_DayClose
WHERE        ((tDayCloseInvoices.ID_Invoice IS NULL  OR tDayClose.ID_Online IS NULL OR tDayClose.ID_Online IN ({dayCloseIds})))  AND tBuffetMenueSold.pieces<>0 AND  tBuffetMenueSold.solddate>={StartDate.SQLDate()} AND tBuffetMenueSold.solddate<{EndDate.SQLDate()}
UNION ALL
SELECT        dbo.tBuffetMenueSold.ID_Invoice, dbo.tBuffetMenueSold.pieces AS Stk, dbo.tBuffetMenueSold.orderdate AS BestellDatum,dbo.tBuffetMenueSold.spprice/tBuffetMenueSold.pieces AS Preis, dbo.tBuffetMenueSold.spprice AS Umsatz, 
                        dbo.tMeals.MealDesc AS Artikel, dbo.tMeals.tax AS Mwst, dbo.tMeals.SortCode AS PLU, NULL AS EAN
FROM            dbo.tBuffetMenueSold INNER JOIN
                         dbo.tMeals ON dbo.tBuffetMenueSold.ID_BuffetMenue = dbo.tMeals.ID_Meal LEFT OUTER JOIN
                         dbo.tDayCloseInvoices ON dbo.tBuffetMenueSold.ID_Invoice = dbo.tDayCloseInvoices.ID_Invoice
                       LEFT JOIN dbo.tDayClose ON tDayClose.ID_DayClose=tDayCloseInvoices.ID_DayClose
WHERE        ((tDayCloseInvoices.ID_Invoice IS NULL  OR tDayClose.ID_Online IS NULL OR tDayClose.ID_Online IN ({dayCloseIds})))   AND tBuffetMenueSold.pieces<>0 AND tBuffetMenueSold.solddate>={StartDate.SQLDate()} AND tBuffetMenueSold.solddate<{EndDate.SQLDate()};
--Sofortstorno
SELECT   tSoldCategory.SoldCategoryDesc AS Verkaufsart,    dbo.tBuffetMenueOrderCancelled.pieces AS Stk, dbo.tBuffetMenueOrderCancelled.orderdate AS StornoZeitpunkt,dbo.tBuffetMenueOrderCancelled.spprice / tBuffetMenueOrderCancelled.pieces AS Preis, dbo.tBuffetMenueOrderCancelled.spprice AS Umsatz, 
 dbo.tBuffetMenue.MenueDesc AS Artikel, dbo.tBuffetMenue.tax AS Mwst, ISNULL(dbo.tBuffetMenue.PLU, dbo.tBuffetMenue.MenueNr) AS PLU,dbo.tBuffetMenue.EAN
FROM dbo.tBuffetMenueOrderCancelled INNER JOIN
dbo.tBuffetMenue ON dbo.tBuffetMenueOrderCancelled.ID_BuffetMenue = dbo.tBuffetMenue.ID_BuffetMenue
INNER JOIN dbo.tSoldCategory
ON tBuffetMenueOrderCancelled.ID_SoldCategory = tSoldCategory.ID_SoldCategory
WHERE tBuffetMenueOrderCancelled.pieces <> 0 AND tBuffetMenueOrderCancelled.OrderDate >= {StartDate.SQLDate()}  AND tBuffetMenueOrderCancelled.OrderDate < {EndDate.SQLDate()}
UNION ALL

SELECT      tSoldCategory.SoldCategoryDesc,   dbo.tBuffetMenueOrderCancelled.pieces AS Stk, dbo.tBuffetMenueOrderCancelled.orderdate AS BestellDatum,dbo.tBuffetMenueOrderCancelled.spprice / tBuffetMenueOrderCancelled.pieces AS Preis, dbo.tBuffetMenueOrderCancelled.spprice AS Umsatz,  
dbo.tMeals.MealDesc AS Artikel, dbo.tMeals.tax AS Mwst, dbo.tMeals.SortCode AS PLU, NULL AS EAN
FROM            dbo.tBuffetMenueOrderCancelled INNER JOIN
dbo.tMeals ON dbo.tBuffetMenueOrderCancelled.ID_BuffetMenue = dbo.tMeals.ID_Meal

INNER JOIN dbo.tSoldCategory
ON tBuffetMenueOrderCancelled.ID_SoldCategory = tSoldCategory.ID_SoldCategory
WHERE tBuffetMenueOrderCancelled.pieces <> 0 AND tBuffetMenueOrderCancelled.OrderDate >= {StartDate.SQLDate()}  AND tBuffetMenueOrderCancelled.OrderDate < {EndDate.SQLDate()};";
        }
        /// <summary>
        /// Returns rows of command type 0 created within the last 24 hours (GETDATE()-1 subtracts
        /// one day) with fewer than 10 errors, oldest ID_Queue first. A row drops out after
        /// SetMobileOrderError has raised its ErrorCount to 10.
        /// </summary>
        public string GetNewMobileOrder {
            get {
                return
@"SELECT GUID,CommandText FROM dbo.tQueue Where ID_CommandType=0 AND cDate>GETDATE()-1 AND ErrorCount<10 ORDER BY ID_Queue ;
";
            }
        }
        /// <summary>
        /// Selects type-20 rows, the type AddTableOrder inserts, under the same age and error
        /// limits. The text is identical to GetTableOrder.
        /// </summary>
        public string GetNewTableOrder {
            get {
                return
@"SELECT GUID,CommandText FROM dbo.tQueue Where ID_CommandType=20 AND cDate>GETDATE()-1 AND ErrorCount<10 ORDER BY ID_Queue ;
";
            }
        }
        /// <summary>
        /// Unlike the GUID-only pollers, this one also returns ID_Queue, which the int overload of
        /// SetMobileOrderError takes to target a single row.
        /// </summary>
        public string GetMobileCommand {
            get {
                return
@"SELECT ID_Queue,GUID,CommandText FROM dbo.tQueue Where ID_CommandType=1 AND cDate>GETDATE()-1 AND ErrorCount<10 ORDER BY ID_Queue ;
";
            }
        }
        /// <summary>
        /// Same type-20 selection as GetNewTableOrder.
        /// </summary>
        public string GetTableOrder {
            get {
                return
@"SELECT GUID,CommandText FROM dbo.tQueue Where ID_CommandType=20 AND cDate>GETDATE()-1 AND ErrorCount<10 ORDER BY ID_Queue ;
";
            }
        }
        /// <summary>
        /// The COUNT check makes repeated calls with the same Guid insert only one row. That row
        /// gets type 20, so the two table-order pollers pick it up. Both Guid and TableOrderJson
        /// are embedded through SQLText.
        /// </summary>
        public string AddTableOrder(string Guid,string TableOrderJson) {
            return
$@"IF (SELECT COUNT(*) FROM dbo.tQueue WHERE GUID={Guid.SQLText()})=0
INSERT INTO dbo.tQueue (ID_CommandType,GUID,CommandText) VALUES (20,{Guid.SQLText()},{TableOrderJson.SQLText()});"
;
        }
        /// <summary>
        /// Each call deletes at most 1000 rows older than seven days, so a larger backlog needs
        /// repeated calls. Rows between one and seven days old are kept but are no longer polled or
        /// counted.
        /// </summary>
        public string MoileQueueCleanUp {
            get {
                return "DELETE TOP (1000) FROM dbo.tQueue  WHERE cDate<GETDATE()-7;";
            }
        }
        /// <summary>
        /// Updates tOpenTables rather than tQueue, matched by the same GUID value.
        /// </summary>
        public string SetMobileOrderPrinted(string Guid) {
            return $@"UPDATE dbo.tOpenTables SET PrintCount=PrintCount+1 WHERE GUID={Guid.SQLText()}";
        }
        /// <summary>
        /// Once ErrorCount reaches 10 the row is excluded from every polling query and from
        /// GetMobileQueueCount.
        /// </summary>
        public string SetMobileOrderError(string Guid) {
            return $@"UPDATE dbo.tQueue SET ErrorCount=ErrorCount+1 WHERE GUID={Guid.SQLText()}";
        }
        /// <summary>
        /// Records the invoice id on the queue row matched by GUID; the command type is left as it
        /// is.
        /// </summary>
        public string SetMobileInvoiceNumber(string Guid, Int64 InvoiceId) {
            return $@"UPDATE dbo.tQueue SET ID_Invoice={InvoiceId.ToString()} WHERE GUID={Guid.SQLText()}";
        }
        /// <summary>
        /// Targets one row by ID_Queue, as returned by GetMobileCommand, instead of every row
        /// sharing a GUID.
        /// </summary>
        public string SetMobileOrderError(int QueueId) {
            return $@"UPDATE dbo.tQueue SET ErrorCount=ErrorCount+1 WHERE id_Queue={QueueId.ToString()}";
        }
        /// <summary>
        /// Overwrites ID_CommandType with CommandResult, so the row leaves its polling query unless
        /// CommandResult is itself a polled type. CommandText is replaced only when commandText is
        /// non-empty; otherwise the stored text is kept.
        /// </summary>
        public string SetMobileCommandDone(string Guid, int CommandResult, string commandText = null) {
            if (string.IsNullOrEmpty(commandText)) {
                return $"UPDATE dbo.tQueue SET ID_CommandType={CommandResult.ToString()} WHERE GUID={Guid.SQLText()};";
            }
            return $"UPDATE dbo.tQueue SET ID_CommandType={CommandResult.ToString()},CommandText={commandText.SQLText()} WHERE GUID={Guid.SQLText()};";
        }
        /// <summary>
        /// Flips a positive type to its negative, for example 20 to -20, which hides the row from
        /// the pollers and from GetMobileQueueCount. The ID_CommandType&gt;0 guard makes a second
        /// call a no-op; without it, a second call would flip -20 back to 20 and re-queue the row.
        /// Type-0 rows are left unchanged.
        /// </summary>
        public string SetMobileCommandDone(string Guid) {
            return $"UPDATE dbo.tQueue SET ID_CommandType=-1*ID_CommandType WHERE GUID={Guid.SQLText()}  AND ID_CommandType>0;";
        }
        /// <summary>
        /// ISNULL lets the img element append to an empty receipt as well as an existing one.
        /// Single quotes in SignatureData are doubled because the value sits inside a quoted SQL
        /// string literal. The second statement clears ID_Online on the same invoice.
        /// </summary>
        public string SaveInvoiceSignature(Int64 InvoiceId, string SignatureData) {
            return
@"UPDATE dbo.tInvoiceContactTerminalReciepts SET MerchantReciept=ISNULL(MerchantReciept,'')+'
<img src=""" + (SignatureData ?? "").Replace("'", "''") + @""" class=""paymentSignature"" />' WHERE ID_Invoice=" + InvoiceId.ToString() + @";
UPDATE dbo.tInvoiceContact SET ID_Online=NULL WHERE ID_Invoice=" + InvoiceId.ToString() + ";";
        }
        /// <summary>
        /// Counts rows of any non-negative type, which includes rows retired with an explicit
        /// non-negative CommandResult. It uses the same 24-hour and error limits as the pollers, so
        /// rows negated by SetMobileCommandDone(Guid) are not counted.
        /// </summary>
        public string GetMobileQueueCount {
            get {
                return
@"SELECT Count(*) FROM dbo.tQueue Where ID_CommandType>=0 AND cDate>GETDATE()-1 AND ErrorCount<10 ;
";
            }
        }

        /// <summary>
        /// Deletes only the tOfflinePOSSettings rows belonging to this machine's configured
        /// ComputerName.
        /// </summary>
        public string RemoveSettings {
            get {
                return
@"DELETE dbo.tOfflinePOSSettings WHERE ComputerName=" + GlobalVars.Setting.ComputerName.SQLText();
            }
        }
        /// <summary>
        /// The month start is shifted by DayCloseDelay minutes, so a delay of 240 makes the window
        /// begin on the 1st at 04:00. The query counts status-12 invoices since then whose
        /// RequestNr begins with 'Monatszähler'.
        /// </summary>
        public string NextMonthlyZeroBill {
            get {
                DateTime MonthStart = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                MonthStart = MonthStart.AddMinutes(GlobalVars.Setting.DayCloseDelay);
                return $"DECLARE @MonthStart datetime={MonthStart.SQLDate()};"+@"
SELECT COUNT(*)
FROM tInvoiceContact INNER JOIN dbo.tInvoiceContactRequestNrs ON tInvoiceContact.ID_InvoiceContact=tInvoiceContactRequestNrs.ID_InvoiceContact 
WHERE ID_InvoiceStatus=12
AND InvoiceDate>=@MonthStart AND tInvoiceContactRequestNrs.RequestNr LIKE 'Monatszähler%';"; ;
            }
        }

        public string LastFiskalttrustState {
            get {
                DateTime MonthStart = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                MonthStart = MonthStart.AddMinutes(GlobalVars.Setting.DayCloseDelay);
                return $@"DECLARE @LastState bigint=3;
                DECLARE @MonthStart datetime={MonthStart.SQLDate()};
                SELECT TOP 1 @LastState=ftState % 256
                FROM tInvoiceContact INNER JOIN tInvoiceContactSigned 
                ON tInvoiceContact.ID_Invoice=tInvoiceContactSigned.ID_Invoice
                WHERE tInvoiceContact.InvoiceDate>=@MonthStart 
                ORDER BY tInvoiceContact.InvoiceDate DESC;
                SELECT @LastState;";
            }
        }
        /// <summary>
        /// The anchor is the lowest ID_InvoiceContact among signed status-12 invoices from the last
        /// 40 days. If there is none, MIN yields NULL, the IF test is not true, and no result sets
        /// come back. Otherwise three result sets follow: headers, lines, and payments of status-0
        /// invoices after the anchor that have no signed row. The window SUM gives each invoice's
        /// total, and DISTINCT collapses the header to one row per invoice. Lines with zero spprice
        /// are skipped, so an invoice with only zero-price lines is left out entirely.
        /// </summary>
        public string InvoicesNotSigned {
            get {
                return @"DECLARE @FIRST_SIGNED_INVOICE int= 0;
                DECLARE @FISKAL_TRUST_TEST_DATE datetime=DATEADD(day,-40,CONVERT(Date,GETDATE()));

            
                SELECT @FIRST_SIGNED_INVOICE = MIN(tInvoiceContact.ID_InvoiceContact) FROM tInvoiceContact
                INNER JOIN tInvoiceContactSigned
                ON tInvoiceContact.ID_Invoice = tInvoiceContactSigned.ID_Invoice
                WHERE tInvoiceContact.ID_InvoiceStatus=12
                AND tInvoiceContact.InvoiceDate>=@FISKAL_TRUST_TEST_DATE;

            IF(@FIRST_SIGNED_INVOICE) > 0
            BEGIN
                SELECT DISTINCT tInvoiceContact.ID_Invoice,tInvoiceContact.InvoiceDate,tInvoiceContact.cUser,tInvoiceContact.ID_InvoiceStatus,
                ISNULL(SUM(tBuffetMenueSold.spprice) OVER(Partition BY tBuffetMenueSold.ID_Invoice),0) AS InvoiceTotal
                FROM dbo.tInvoiceContact
                LEFT JOIN tInvoiceContactSigned
                ON tInvoiceContact.ID_Invoice = tInvoiceContactSigned.ID_Invoice
                INNER JOIN dbo.tBuffetMenueSold 
                ON tInvoiceContact.ID_Invoice=tBuffetMenueSold.ID_Invoice
                WHERE tInvoiceContactSigned.ID_Invoice IS NULL
                AND tInvoiceContact.ID_InvoiceContact > @FIRST_SIGNED_INVOICE
                AND tInvoiceContact.ID_InvoiceStatus=0
                AND tBuffetMenueSold.spprice<>0
                ORDER BY tInvoiceContact.InvoiceDate,tInvoiceContact.ID_Invoice;

                SELECT tInvoiceContact.ID_Invoice,tBuffetMenueSold.pieces,tBuffetMenueSold.spprice,tBuffetMenue.tax,tBuffetMenue.MenueDesc
                FROM dbo.tInvoiceContact
                LEFT JOIN tInvoiceContactSigned
                ON tInvoiceContact.ID_Invoice = tInvoiceContactSigned.ID_Invoice
                INNER JOIN dbo.tBuffetMenueSold
                ON tBuffetMenueSold.ID_Invoice = tInvoiceContact.ID_Invoice
                INNER JOIN tBuffetMenue ON tBuffetMenueSold.ID_BuffetMenue = tBuffetMenue.ID_BuffetMenue
                WHERE tInvoiceContactSigned.ID_Invoice IS NULL
                AND tInvoiceContact.ID_InvoiceContact > @FIRST_SIGNED_INVOICE
                AND tInvoiceContact.ID_InvoiceStatus=0
                AND tBuffetMenueSold.spprice<>0
                ORDER BY tInvoiceContact.InvoiceDate,tInvoiceContact.ID_Invoice;

                SELECT tInvoiceContact.ID_Invoice,tContactPaymentCategory.PaymentCategoryDesc,tInvoiceContactPayments.amount
                FROM dbo.tInvoiceContact
                LEFT JOIN tInvoiceContactSigned

                ON tInvoiceContact.ID_Invoice = tInvoiceContactSigned.ID_Invoice

                INNER JOIN dbo.tInvoiceContactPayments
                ON tInvoiceContactPayments.ID_InvoiceContact = tInvoiceContact.ID_InvoiceContact

                INNER JOIN dbo.tContactPaymentCategory
                ON tInvoiceContactPayments.ID_ContactPaymentCategory = tContactPaymentCategory.ID_ContactPaymentCategory

                WHERE tInvoiceContactSigned.ID_Invoice IS NULL
                AND tInvoiceContact.ID_InvoiceContact > @FIRST_SIGNED_INVOICE
                AND tInvoiceContact.ID_InvoiceStatus=0
                AND tInvoiceContactPayments.amount <> 0

                ORDER BY tInvoiceContact.InvoiceDate,tInvoiceContact.ID_Invoice;
                END";

            }
        }
        /// <summary>
        /// Returns the same three result sets as InvoicesNotSigned for a single invoice, without
        /// the 40-day anchor. The "0" format writes the number as plain digits, for example 1234
        /// becomes "1234", before it replaces each placeholder.
        /// </summary>
        public string InvoicesNotSignedByInvoiceNumber(Int64 InvoiceNumber) {
            return @"SELECT DISTINCT tInvoiceContact.ID_Invoice,tInvoiceContact.InvoiceDate,tInvoiceContact.cUser,tInvoiceContact.ID_InvoiceStatus,
                ISNULL(SUM(tBuffetMenueSold.spprice) OVER(Partition BY tBuffetMenueSold.ID_Invoice),0) AS InvoiceTotal
                FROM dbo.tInvoiceContact
                LEFT JOIN tInvoiceContactSigned
                ON tInvoiceContact.ID_Invoice = tInvoiceContactSigned.ID_Invoice
                INNER JOIN dbo.tBuffetMenueSold 
                ON tInvoiceContact.ID_Invoice=tBuffetMenueSold.ID_Invoice
                WHERE 
                tInvoiceContact.ID_Invoice=<InvoicNumber/>
                AND tInvoiceContactSigned.ID_Invoice IS NULL                
                AND tInvoiceContact.ID_InvoiceStatus=0
                AND tBuffetMenueSold.spprice<>0
                ORDER BY tInvoiceContact.InvoiceDate,tInvoiceContact.ID_Invoice;

                SELECT tInvoiceContact.ID_Invoice,tBuffetMenueSold.pieces,tBuffetMenueSold.spprice,tBuffetMenue.tax,tBuffetMenue.MenueDesc
                FROM dbo.tInvoiceContact
                LEFT JOIN tInvoiceContactSigned
                ON tInvoiceContact.ID_Invoice = tInvoiceContactSigned.ID_Invoice
                INNER JOIN dbo.tBuffetMenueSold
                ON tBuffetMenueSold.ID_Invoice = tInvoiceContact.ID_Invoice
                INNER JOIN tBuffetMenue ON tBuffetMenueSold.ID_BuffetMenue = tBuffetMenue.ID_BuffetMenue
                WHERE tInvoiceContact.ID_Invoice=<InvoicNumber/>
                AND  tInvoiceContactSigned.ID_Invoice IS NULL                
                AND tInvoiceContact.ID_InvoiceStatus=0
                AND tBuffetMenueSold.spprice<>0
                ORDER BY tInvoiceContact.InvoiceDate,tInvoiceContact.ID_Invoice;

                SELECT tInvoiceContact.ID_Invoice,tContactPaymentCategory.PaymentCategoryDesc,tInvoiceContactPayments.amount
                FROM dbo.tInvoiceContact
                LEFT JOIN tInvoiceContactSigned

                ON tInvoiceContact.ID_Invoice = tInvoiceContactSigned.ID_Invoice

                INNER JOIN dbo.tInvoiceContactPayments
                ON tInvoiceContactPayments.ID_InvoiceContact = tInvoiceContact.ID_InvoiceContact

                INNER JOIN dbo.tContactPaymentCategory
                ON tInvoiceContactPayments.ID_ContactPaymentCategory = tContactPaymentCategory.ID_ContactPaymentCategory

                WHERE tInvoiceContact.ID_Invoice=<InvoicNumber/>
                AND tInvoiceContactSigned.ID_Invoice IS NULL                
                AND tInvoiceContact.ID_InvoiceStatus=0
                AND tInvoiceContactPayments.amount <> 0

                ORDER BY tInvoiceContact.InvoiceDate,tInvoiceContact.ID_Invoice;
                ".Replace("<InvoicNumber/>", InvoiceNumber.ToString("0"));
        }
        /// <summary>
        /// Returns the latest InvoiceDate within the past 48 hours whose ftState % 256 is 0.
        /// Because MAX over no rows gives NULL, the single row then holds NULL.
        /// </summary>
        public string FiskaltrustLastGood {
            get {
                return @"SELECT MAX(InvoiceDate) AS LastGood
                    FROM tInvoiceContactSigned
                    INNER JOIN tInvoiceContact
                    ON tInvoiceContactSigned.ID_Invoice = tInvoiceContact.ID_Invoice
                    WHERE
                    tInvoiceContact.InvoiceDate > DATEADD(day, -2, GETDATE())
                    AND tInvoiceContactSigned.ftState % 256 = 0;";
            }
        }
        /// <summary>
        /// Reads the stored signature fields for one invoice id, formatted as plain digits.
        /// </summary>
        public string FiskaltrustSigned(Int64 InvoiceId) {
            return @"SELECT [ID_Invoice], [RKSVSignature], [ftInvoiceHeader], [ftInvoiceFooter], [ftState], [ftStateData], [ftReceiptIdentification], [ftZeroBillData]
                    FROM tInvoiceContactSigned
                    WHERE
                    tInvoiceContactSigned.ID_Invoice = " + InvoiceId.ToString();
        }
        /// <summary>
        /// When no status-12 invoice with ftState % 8 of 0 or 1 exists yet, this returns 1 so the
        /// check counts as passed. Otherwise the start is the earlier of the two most recent days
        /// before today that have invoices. For example, with sales on Friday and Monday and today
        /// Tuesday, the start is Friday 00:00; with no invoices before today, it is today 00:00.
        /// Signed invoices after that point are then counted.
        /// The comparison is a strict &gt;, so an invoice at exactly midnight on the start day is
        /// not counted.
        /// </summary>
        public string SignedInvoicesInLast2WorkDays {
            // Each script branch returns one row with the column InvoicesSignedWithSuccess. The
            // modulo test keeps ftState values 9 (remainder 1) or 16 (remainder 0) and drops 10
            // (remainder 2). The first SELECT orders by date ascending, so only whether any such
            // row exists matters for the IF.
            get {
                return @"DECLARE @Today datetime=CONVERT(date,GETDATE())
                        DECLARE @StartDate datetime;

						SELECT TOP  1 @StartDate=InvoiceDate FROM dbo.tInvoiceContact
                        INNER JOIN tInvoiceContactSigned
                        ON tInvoiceContactSigned.ID_Invoice=tInvoiceContact.ID_Invoice
						WHERE ID_InvoiceStatus=12
						AND NOT ftState % 8>1
						ORDER BY InvoiceDate 
                        
                        --dummy if no start bill created
						IF @StartDate IS NULL
							SELECT 1 AS InvoicesSignedWithSuccess;
						ELSE 
						BEGIN
							SELECt @StartDate=ISNULL(MIN(InvoiceDate),@Today) FROM (
							SELECT DISTINCT  TOP 2 CONVERT(Date,InvoiceDate) AS InvoiceDate
							FROM dbo.tInvoiceContact
							WHERE InvoiceDate<@Today
							ORDER BY CONVERT(Date,InvoiceDate) DESC) C

							SELECT COUNT(*) AS InvoicesSignedWithSuccess
							FROM dbo.tInvoiceContact
							INNER JOIN tInvoiceContactSigned
							ON tInvoiceContactSigned.ID_Invoice=tInvoiceContact.ID_Invoice
							WHERE InvoiceDate>@StartDate
							 AND NOT ftState % 8>1;
						END";
            }
        }
        /// <summary>
        /// DATEADD moves back DAY-1 days, so on the 17th it subtracts 16 and lands on the 1st at
        /// midnight, with no DayCloseDelay shift. PARTITION BY 1 treats every matching row as one
        /// partition, so FONSucceeds counts all zero bills this month whose code is '0', computed
        /// before TOP 1 picks the latest. No match returns no row.
        /// </summary>
        public string ValidZeroBillsThisMonth {
            get {
                return @"DECLARE @StartDate datetime;

                SET @StartDate=DATEADD(day,1-DAY(GETDATE()),CONVERT(Date,GETDATE()))

                SELECT TOP 1 SUM(CASE WHEN FONCheckResultCode='0' THEN 1 ELSE 0 END) OVER (PARTITION BY 1) AS FONSucceeds ,tInvoiceContactSigned.ID_Invoice AS LastZeroBill,tInvoiceContact.InvoiceDate,tInvoiceContactSigned.RKSVSignature FROM 
                dbo.tInvoiceContact
                INNER JOIN dbo.tInvoiceContactSigned 
                ON dbo.tInvoiceContact.ID_Invoice=tInvoiceContactSigned.ID_Invoice
                WHERE tInvoiceContact.InvoiceDate>=@StartDate
                AND tInvoiceContact.ID_InvoiceStatus=12
                AND tInvoiceContactSigned.ftState % 256=0
                ORDER BY tInvoiceContact.InvoiceDate DESC
                ";
            }
        }
        /// <summary>
        /// Uses a rolling 31-day window rather than the calendar month. Here FONSucceeds is 1 or 0
        /// for the latest row alone, not a sum.
        /// </summary>
        public string LastValidZeroBill {
            get {
                return @"DECLARE @StartDate datetime;

                SET @StartDate=DATEADD(day,-31,CONVERT(Date,GETDATE()))

                SELECT TOP 1 (CASE WHEN FONCheckResultCode='0' THEN 1 ELSE 0 END)  AS FONSucceeds ,tInvoiceContactSigned.ID_Invoice AS LastZeroBill,tInvoiceContact.InvoiceDate,tInvoiceContactSigned.RKSVSignature 
				FROM 
                dbo.tInvoiceContact
                INNER JOIN dbo.tInvoiceContactSigned 
                ON dbo.tInvoiceContact.ID_Invoice=tInvoiceContactSigned.ID_Invoice
                WHERE tInvoiceContact.InvoiceDate>=@StartDate
                AND tInvoiceContact.ID_InvoiceStatus=12
                AND tInvoiceContactSigned.ftState % 256=0
                ORDER BY tInvoiceContact.InvoiceDate DESC;
                ";
            }
        }
        /// <summary>
        /// The day shift goes to the 1st, then the month shift goes to January. For example, 17
        /// March becomes 1 March and then 1 January. FONSucceeds sums over the whole year.
        /// </summary>
        public string ValidZeroBillsThisYear {
            get {
                return @"DECLARE @StartDate datetime;

                SET @StartDate=DATEADD(month,1-MONTH(GETDATE()),DATEADD(day,1-DAY(GETDATE()),CONVERT(Date,GETDATE())))

               SELECT TOP 1 SUM(CASE WHEN FONCheckResultCode='0' THEN 1 ELSE 0 END) OVER (PARTITION BY 1) AS FONSucceeds ,tInvoiceContactSigned.ID_Invoice AS LastZeroBill,tInvoiceContact.InvoiceDate,tInvoiceContactSigned.RKSVSignature FROM 
                dbo.tInvoiceContact
                INNER JOIN dbo.tInvoiceContactSigned 
                ON dbo.tInvoiceContact.ID_Invoice=tInvoiceContactSigned.ID_Invoice
                WHERE tInvoiceContact.InvoiceDate>=@StartDate
                AND tInvoiceContact.ID_InvoiceStatus=12
                AND tInvoiceContactSigned.ftState % 256=0
                ORDER BY tInvoiceContact.InvoiceDate DESC
                ";
            }
        }
        /// <summary>
        /// Stores CheckResult's text and its Code; the ValidZeroBills queries compare
        /// FONCheckResultCode against '0'. FONCheckDate comes from the database server's clock, not
        /// the client's.
        /// </summary>
        public string SetZeroBillCheck(Int64 ID_Invoice, FONError CheckResult) {
            return $@"UPDATE dbo.tInvoiceContactSigned SET FONCheckResult={CheckResult.ToString().SQLText()},FONCheckDate=GETDATE(),FONCheckResultCode={CheckResult.Code.SQLText()} WHERE ID_Invoice={ID_Invoice.ToString()};";
        }

        /// <summary>
        /// Rows with no FONCheckDate are skipped, so this returns the most recently checked signed
        /// invoice, or no row if none has been checked.
        /// </summary>
        public string LastZeroBillCheckResult {
            get {
                return $@"SELECT TOP 1 tInvoiceContactSigned.ID_Invoice,tInvoiceContactSigned.FONCheckDate,tInvoiceContactSigned.FONCheckResult,tInvoiceContactSigned.FONCheckResultCode
                FROM dbo.tInvoiceContact
                INNER JOIN dbo.tInvoiceContactSigned
                ON tInvoiceContact.ID_Invoice= tInvoiceContactSigned.ID_Invoice
                WHERE NOT FONCheckDate IS NULL
                ORDER BY FONCheckDate DESC
                ";
            }
        }
    }
}
