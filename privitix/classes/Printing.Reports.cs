/*
 * Prints stock, order, day-close, user day-close, sales and coin reports for the partial Printing
 * class by driving System.Drawing.Printing documents. Each public Print method sets shared fields
 * (printer name, m_top, m_pageCount, the cached layout table m_printdocsettings) and calls Print,
 * which raises the matching PrintPage handler on the same thread. Most handlers pick rows of
 * m_printdocsettings by ID_PrintSection and pass each row's columns to DrawOnPrintDocument, while
 * the user day-close and sales handlers draw at fixed line numbers. The asynchronous wrappers set
 * busy flags and queue the synchronous method on a thread-pool thread. All reports share these
 * fields, so a cached layout table and the counters carry over to the next job unless something
 * resets them.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.Data;
using System.Windows.Forms;
using System.Security.Permissions;
using privitix.classes.entity;

namespace privitix.classes
{
    partial class Printing
    {
        #region printStock
        /// <summary>
        /// Draws the stock report on one page: Info, then InfoExtend, then the detail rows grouped
        /// by StockPlaceDesc, then Legend. It resets the per-page fields and counts the page before
        /// anything else, so earlier pages or jobs leave no totals or group key behind.
        /// HasMorePages is never set, so the print job ends after this page.
        /// </summary>
        private void m_prntStock_PrintPage(object sender, PrintPageEventArgs e)
        {
            m_currentline = 0;
            m_drheader = null;
            m_drdetails = null;
            m_total = 0;
            m_nettotal = 0;
            m_stockplace = "";

            m_pageCount++;

            try
            {
                // The page count is tested after it is raised. On either condition the page is
                // left blank and the job ends, because HasMorePages keeps its default of false.
                if (m_printdocsettings == null || m_pageCount >= MAX_PAGES)
                    return;

                int left = e.MarginBounds.Left;
                int top = e.MarginBounds.Top;
                // Stored in a field rather than a local so that the drawing calls below can lay
                // out content against the usable page area.
                m_printablearea = PrintableArea(e.PageSettings);

                // Selects the layout rows of one section by its numeric ID. Each row holds one
                // drawing instruction: content type, width, alignment, line, column, font, colours
                // and content text.
                DataRow[] drrows = m_printdocsettings.Select("ID_PrintSection=" + ((int)entity.PrintSettings.PrintArea.Info).ToString());
                for (int i = 0; i < drrows.Length; i++)
                {
                    DrawOnPrintDocument(e, drrows[i]["ID_PrintContentType"].ToString(), Convert.ToDouble(drrows[i]["ContentWidth"]), drrows[i]["ID_PrintAlign"].ToString(), Convert.ToInt32(drrows[i]["LineNumber"]), Convert.ToInt32(drrows[i]["ColumnNumber"]), drrows[i]["FontFamily"].ToString(), Convert.ToDouble(drrows[i]["FontSize"]), Convert.ToInt32(drrows[i]["FontBold"]), drrows[i]["ForeColor"].ToString(), drrows[i]["BackColor"].ToString(), drrows[i]["PrintContent"].ToString());
                }

                drrows = m_printdocsettings.Select("ID_PrintSection=" + ((int)entity.PrintSettings.PrintArea.InfoExtend).ToString());
                for (int i = 0; i < drrows.Length; i++)
                {
                    DrawOnPrintDocument(e, drrows[i]["ID_PrintContentType"].ToString(), Convert.ToDouble(drrows[i]["ContentWidth"]), drrows[i]["ID_PrintAlign"].ToString(), Convert.ToInt32(drrows[i]["LineNumber"]), Convert.ToInt32(drrows[i]["ColumnNumber"]), drrows[i]["FontFamily"].ToString(), Convert.ToDouble(drrows[i]["FontSize"]), Convert.ToInt32(drrows[i]["FontBold"]), drrows[i]["ForeColor"].ToString(), drrows[i]["BackColor"].ToString(), drrows[i]["PrintContent"].ToString());
                }

                // Renames the column on the shared detail table itself. The change lasts beyond
                // this page, and the Contains test makes a second pass a no-op.
                if (m_dtdetails.Columns.Contains("ProductDesc"))
                {
                        m_dtdetails.Columns["ProductDesc"].ColumnName = "MenueDesc";
                }

                // Each detail row becomes one block of PositionContent drawings. A group header
                // from StockGroupText goes first whenever the stock place differs from the
                // previous row's.
                for (int j = 0; j < m_dtdetails.Rows.Count; j++)
                {
                    m_currentline = 0;
                    m_drdetails = m_dtdetails.Rows[j];

                    // m_stockplace starts empty, so the first row opens a group unless its
                    // StockPlaceDesc is empty. For example, with places A, A, B the header is
                    // drawn before rows 0 and 2, and row 1 reuses the position layout.
                    if (m_stockplace != m_drdetails["StockPlaceDesc"].ToString())
                    {
                        m_stockplace = m_drdetails["StockPlaceDesc"].ToString();

                        drrows = m_printdocsettings.Select("ID_PrintSection=" + ((int)entity.PrintSettings.PrintArea.StockGroupText).ToString());
                        for (int i = 0; i < drrows.Length; i++)
                        {
                            DrawOnPrintDocument(e, drrows[i]["ID_PrintContentType"].ToString(), Convert.ToDouble(drrows[i]["ContentWidth"]), drrows[i]["ID_PrintAlign"].ToString(), Convert.ToInt32(drrows[i]["LineNumber"]), Convert.ToInt32(drrows[i]["ColumnNumber"]), drrows[i]["FontFamily"].ToString(), Convert.ToDouble(drrows[i]["FontSize"]), Convert.ToInt32(drrows[i]["FontBold"]), drrows[i]["ForeColor"].ToString(), drrows[i]["BackColor"].ToString(), drrows[i]["PrintContent"].ToString());
                        }
                        // Loads the position layout into drrows after the group header has been
                        // drawn, so the loop below draws the row content and not the header again.
                        drrows = m_printdocsettings.Select("ID_PrintSection=" + ((int)entity.PrintSettings.PrintArea.PositionContent).ToString());
                        m_currentline = 0;
                    }
                    else if (j == 0)
                    {
                        // Covers a first row whose StockPlaceDesc is empty and so matches the
                        // initial key. Without this branch drrows would still hold the InfoExtend
                        // rows and would draw those in place of the row.
                        drrows = m_printdocsettings.Select("ID_PrintSection=" + ((int)entity.PrintSettings.PrintArea.PositionContent).ToString());
                        m_currentline = 0;
                    }
                    for (int i = 0; i < drrows.Length; i++)
                    {
                        DrawOnPrintDocument(e, drrows[i]["ID_PrintContentType"].ToString(), Convert.ToDouble(drrows[i]["ContentWidth"]), drrows[i]["ID_PrintAlign"].ToString(), Convert.ToInt32(drrows[i]["LineNumber"]), Convert.ToInt32(drrows[i]["ColumnNumber"]), drrows[i]["FontFamily"].ToString(), Convert.ToDouble(drrows[i]["FontSize"]), Convert.ToInt32(drrows[i]["FontBold"]), drrows[i]["ForeColor"].ToString(), drrows[i]["BackColor"].ToString(), drrows[i]["PrintContent"].ToString());
                    }
                }

                // Legend rows follow all the detail rows. m_currentline is cleared before each
                // one, as it is before each detail row.
                drrows = m_printdocsettings.Select("ID_PrintSection=" + ((int)entity.PrintSettings.PrintArea.Legend).ToString());
                for (int i = 0; i < drrows.Length; i++)
                {
                    m_currentline = 0;
                    DrawOnPrintDocument(e, drrows[i]["ID_PrintContentType"].ToString(), Convert.ToDouble(drrows[i]["ContentWidth"]), drrows[i]["ID_PrintAlign"].ToString(), Convert.ToInt32(drrows[i]["LineNumber"]), Convert.ToInt32(drrows[i]["ColumnNumber"]), drrows[i]["FontFamily"].ToString(), Convert.ToDouble(drrows[i]["FontSize"]), Convert.ToInt32(drrows[i]["FontBold"]), drrows[i]["ForeColor"].ToString(), drrows[i]["BackColor"].ToString(), drrows[i]["PrintContent"].ToString());
                }
            }
            catch (Exception ex)
            {
              // Exceptions are logged and end the drawing of this page, so a bad layout value such
              // as a non-numeric FontSize produces a partial page instead of stopping the print
              // job.
              Log.LogError(ex, "Printing.printStock", true);
            }
        }
        #endregion

        #region printOrder
        /// <summary>
        /// Raises the busy flag before returning, then runs PrintOrder on a thread-pool thread
        /// through the delegate's BeginInvoke with no callback or state. It returns without waiting
        /// for the print.
        /// </summary>
        public void PrintOrderAsynchronous(string PrinterName, entity.PrintSettings.PrintType PrintType, bool IsSuggestion)
        {
            m_printing = true;
            PrintOrderDelegate d = new PrintOrderDelegate(PrintOrder);
            d.BeginInvoke(PrinterName, PrintType, IsSuggestion, null, null);
        }

        /// <summary>
        /// Clears the order busy flag that PrintOrderAsynchronous and PrintSale raise.
        /// </summary>
        private void PrintingOrderFinished()
        {
            m_printing = false;
        }

        /// <summary>
        /// Prepares and starts an order print. The PrintPage handler uses m_printtype and
        /// m_issuggestion, and resetting m_pageCount to 0 lets the first page pass the MAX_PAGES
        /// check.
        /// </summary>
        public void PrintOrder(string PrinterName, entity.PrintSettings.PrintType PrintType, bool IsSuggestion)
        {
            m_pageCount = 0;
            m_printtype = PrintType;
            m_issuggestion = IsSuggestion;

            // The layout is loaded only when none is cached. A table kept from an earlier call is
            // reused as is, whatever PrintType is passed now.
            if (m_printdocsettings == null)
                m_printdocsettings = LoadPrintSettings(m_printtype);

            // The order document is created once and kept. The handler is attached and the margins
            // are taken from GlobalVars only at that point, so later calls change only the
            // document name and the printer.
            if (m_printorder == null)
            {
                m_printorder = new PrintDocument();
                m_printorder.PrintPage += new PrintPageEventHandler(m_prntOrder_PrintPage);
                m_printorder.DefaultPageSettings.Margins.Left = GlobalVars.Setting.PrintLeft;
                m_printorder.DefaultPageSettings.Margins.Top = GlobalVars.Setting.PrintTop;
            }

            m_printorder.DocumentName = "Order";
            m_top = GlobalVars.Setting.PrintTop;
            // The printer is chosen per call, so one document object can print to different
            // printers.
            m_printorder.PrinterSettings.PrinterName = PrinterName;

            // If no installed printer has this name, IsValid is false and nothing is printed or
            // reported.
            if (m_printorder.PrinterSettings.IsValid)
                m_printorder.Print();
        }

        /// <summary>
        /// Draws an order page in the same section order as the stock report. An optional
        /// suggestion line comes first, and the group key is the pair of stock places.
        /// </summary>
        private void m_prntOrder_PrintPage(object sender, PrintPageEventArgs e)
        {
            m_currentline = 0;
            m_drheader = null;
            m_drdetails = null;
            m_total = 0;
            m_nettotal = 0;
            m_stockplace = "";

            m_pageCount++;

            try
            {
                if (m_printdocsettings == null || m_pageCount >= MAX_PAGES)
                    return;

                int left = e.MarginBounds.Left;
                int top = e.MarginBounds.Top;

                m_printablearea = PrintableArea(e.PageSettings);

                // Suggestion prints get a fixed, centred, bold heading at size 20 before the Info
                // section. LineNumber -1 and a null font family are passed straight to
                // DrawOnPrintDocument.
                if (m_issuggestion)
                {
                    DrawOnPrintDocument(e, "<content/>", 100, "center", -1, 1, null, 20, 1, "#000000", "#ffffff", "TIPP für");
                }

                DataRow[] drrows = m_printdocsettings.Select("ID_PrintSection=" + ((int)entity.PrintSettings.PrintArea.Info).ToString());
                for (int i = 0; i < drrows.Length; i++)
                {
                    DrawOnPrintDocument(e, drrows[i]["ID_PrintContentType"].ToString(), Convert.ToDouble(drrows[i]["ContentWidth"]), drrows[i]["ID_PrintAlign"].ToString(), Convert.ToInt32(drrows[i]["LineNumber"]), Convert.ToInt32(drrows[i]["ColumnNumber"]), drrows[i]["FontFamily"].ToString(), Convert.ToDouble(drrows[i]["FontSize"]), Convert.ToInt32(drrows[i]["FontBold"]), drrows[i]["ForeColor"].ToString(), drrows[i]["BackColor"].ToString(), drrows[i]["PrintContent"].ToString());
                }

                drrows = m_printdocsettings.Select("ID_PrintSection=" + ((int)entity.PrintSettings.PrintArea.InfoExtend).ToString());
                for (int i = 0; i < drrows.Length; i++)
                {
                    DrawOnPrintDocument(e, drrows[i]["ID_PrintContentType"].ToString(), Convert.ToDouble(drrows[i]["ContentWidth"]), drrows[i]["ID_PrintAlign"].ToString(), Convert.ToInt32(drrows[i]["LineNumber"]), Convert.ToInt32(drrows[i]["ColumnNumber"]), drrows[i]["FontFamily"].ToString(), Convert.ToDouble(drrows[i]["FontSize"]), Convert.ToInt32(drrows[i]["FontBold"]), drrows[i]["ForeColor"].ToString(), drrows[i]["BackColor"].ToString(), drrows[i]["PrintContent"].ToString());
                }

                // Both renames change the shared detail table for good, so later pages and other
                // reports see MenueDesc and Pieces. The Contains tests make repeat calls harmless.
                if (m_dtdetails.Columns.Contains("ProductDesc"))
                {
                        m_dtdetails.Columns["ProductDesc"].ColumnName = "MenueDesc";
                }

                if (m_dtdetails.Columns.Contains("amount"))
                {
                        m_dtdetails.Columns["amount"].ColumnName = "Pieces";
                }

                for (int j = 0; j < m_dtdetails.Rows.Count; j++)
                {
                    m_currentline = 0;
                    m_drdetails = m_dtdetails.Rows[j];
                    

                    // The group key joins StockPlaceDesc and FromStockPlaceDesc, so a group break
                    // happens when either part changes. For example, "Bar"+"Keller" and "Bar"+""
                    // are different groups.
                    if (m_stockplace != m_drdetails["StockPlaceDesc"].ToString() + m_drdetails["FromStockPlaceDesc"].ToString())
                    {
                        m_stockplace = m_drdetails["StockPlaceDesc"].ToString() + m_drdetails["FromStockPlaceDesc"].ToString();

                        drrows = m_printdocsettings.Select("ID_PrintSection=" + ((int)entity.PrintSettings.PrintArea.StockGroupText).ToString());
                        for (int i = 0; i < drrows.Length; i++)
                        {
                            DrawOnPrintDocument(e, drrows[i]["ID_PrintContentType"].ToString(), Convert.ToDouble(drrows[i]["ContentWidth"]), drrows[i]["ID_PrintAlign"].ToString(), Convert.ToInt32(drrows[i]["LineNumber"]), Convert.ToInt32(drrows[i]["ColumnNumber"]), drrows[i]["FontFamily"].ToString(), Convert.ToDouble(drrows[i]["FontSize"]), Convert.ToInt32(drrows[i]["FontBold"]), drrows[i]["ForeColor"].ToString(), drrows[i]["BackColor"].ToString(), drrows[i]["PrintContent"].ToString());
                        }
                        drrows = m_printdocsettings.Select("ID_PrintSection=" + ((int)entity.PrintSettings.PrintArea.PositionContent).ToString());
                        m_currentline = 0;
                    }
                    else if (j == 0)
                    {
                        // A first row whose joined key is empty matches the initial m_stockplace.
                        // This branch still loads the position layout so that the row is not drawn
                        // with the InfoExtend rows.
                        drrows = m_printdocsettings.Select("ID_PrintSection=" + ((int)entity.PrintSettings.PrintArea.PositionContent).ToString());
                        m_currentline = 0;
                    }
                    for (int i = 0; i < drrows.Length; i++)
                    {
                        DrawOnPrintDocument(e, drrows[i]["ID_PrintContentType"].ToString(), Convert.ToDouble(drrows[i]["ContentWidth"]), drrows[i]["ID_PrintAlign"].ToString(), Convert.ToInt32(drrows[i]["LineNumber"]), Convert.ToInt32(drrows[i]["ColumnNumber"]), drrows[i]["FontFamily"].ToString(), Convert.ToDouble(drrows[i]["FontSize"]), Convert.ToInt32(drrows[i]["FontBold"]), drrows[i]["ForeColor"].ToString(), drrows[i]["BackColor"].ToString(), drrows[i]["PrintContent"].ToString());
                    }
                }

                drrows = m_printdocsettings.Select("ID_PrintSection=" + ((int)entity.PrintSettings.PrintArea.Legend).ToString());
                for (int i = 0; i < drrows.Length; i++)
                {
                    m_currentline = 0;
                    DrawOnPrintDocument(e, drrows[i]["ID_PrintContentType"].ToString(), Convert.ToDouble(drrows[i]["ContentWidth"]), drrows[i]["ID_PrintAlign"].ToString(), Convert.ToInt32(drrows[i]["LineNumber"]), Convert.ToInt32(drrows[i]["ColumnNumber"]), drrows[i]["FontFamily"].ToString(), Convert.ToDouble(drrows[i]["FontSize"]), Convert.ToInt32(drrows[i]["FontBold"]), drrows[i]["ForeColor"].ToString(), drrows[i]["BackColor"].ToString(), drrows[i]["PrintContent"].ToString());
                }               
            }
            catch (Exception ex)
            {
                // Failures are logged with the report name and leave the page as drawn so far.
                Log.LogError(ex, "Printing.printOrder", true);
            }
        }
        #endregion

        #region printDayClose
        /// <summary>
        /// Exposes the document object that PrintDayClose configures and prints.
        /// </summary>
        public PrintDocument DayClose
        {
            get { return m_printdayclose; }
        }

        /// <summary>
        /// Raises the day-close busy flag, then queues PrintDayClose on a thread-pool thread and
        /// returns at once.
        /// </summary>
        public void PrintDayCloseAsynchronous(string PrinterName, bool IsMySale)
        {
            m_printingdayclose = true;
            PrintDayCloseDelegate d = new PrintDayCloseDelegate(PrintDayClose);
            d.BeginInvoke(PrinterName, IsMySale, null, null);
        }

        /// <summary>
        /// Clears the flag raised by PrintDayCloseAsynchronous.
        /// </summary>
        private void PrintDayCloseFinished()
        {
            m_printingdayclose = false;
        }

        /// <summary>
        /// Chooses the day-close layout only when no layout is cached. A table loaded earlier by
        /// another report is used as is.
        /// </summary>
        public void PrintDayClose(string PrinterName, bool IsMySale)
        {
            if (m_printdocsettings == null)
            {
                // For a personal sales report the MeinUmsatz layout is tried first. The code falls
                // back to the DayClose layout when that load returns null or a table with no rows.
                if (IsMySale)
                {
                    m_printdocsettings = LoadPrintSettings(entity.PrintSettings.PrintType.MeinUmsatz);
                    if (m_printdocsettings == null || m_printdocsettings.Rows.Count == 0)
                        m_printdocsettings = LoadPrintSettings(entity.PrintSettings.PrintType.DayClose);
                }
                else
                    m_printdocsettings = LoadPrintSettings(entity.PrintSettings.PrintType.DayClose);
            }

            // The document name carries the current local time down to the second, so each run
            // gets a distinct name in the spooler.
            m_printdayclose.DocumentName = "Tagesabschluss_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");
            // m_top is reset here and not in the page handler. The handler adds to it for every
            // group of payment types, so each job starts again from the configured top margin.
            m_top = GlobalVars.Setting.PrintTop;
            m_printdayclose.PrinterSettings.PrinterName = PrinterName;
            // Unlike PrintOrder this starts at 1, and the day-close handler does not test
            // MAX_PAGES.
            m_pageCount = 1;

            if (m_printdayclose.PrinterSettings.IsValid)
                m_printdayclose.Print();
        }

        /// <summary>
        /// Draws the day-close page: Info, InfoExtend, one PositionContent block per detail row
        /// with Type below 10, then InfoLeft and Legend. m_total adds up the Type 0 payment
        /// amounts.
        /// </summary>
        private void m_prntDayClose_PrintPage(object sender, PrintPageEventArgs e)
        {
            try
            {
                m_currentline = 0;
                m_drheader = null;
                m_drdetails = null;
                m_total = 0;
                m_nettotal = 0;
                // The print type is forced to DayClose even when the MeinUmsatz layout was loaded,
                // so drawing code that reads m_printtype handles both reports alike.
                m_printtype = entity.PrintSettings.PrintType.DayClose;

                m_pageCount++;

                // With no layout loaded, the page is left empty without an error.
                if (m_printdocsettings != null)
                {
                    int left = e.MarginBounds.Left;
                    int top = e.MarginBounds.Top;

                    m_printablearea = PrintableArea(e.PageSettings);

                    // Renames the count and sum columns to Pieces and spprice, the names used by
                    // the other reports. The renames persist on the shared table.
                    if (m_dtdetails.Columns.Contains("cnt"))
                        m_dtdetails.Columns["cnt"].ColumnName = "Pieces";

                    if (m_dtdetails.Columns.Contains("total"))
                        m_dtdetails.Columns["total"].ColumnName = "spprice";

                    DataRow[] drrows = m_printdocsettings.Select("ID_PrintSection=" + ((int)entity.PrintSettings.PrintArea.Info).ToString());
                    for (int i = 0; i < drrows.Length; i++)
                    {
                        DrawOnPrintDocument(e, drrows[i]["ID_PrintContentType"].ToString(), Convert.ToDouble(drrows[i]["ContentWidth"]), drrows[i]["ID_PrintAlign"].ToString(), Convert.ToInt32(drrows[i]["LineNumber"]), Convert.ToInt32(drrows[i]["ColumnNumber"]), drrows[i]["FontFamily"].ToString(), Convert.ToDouble(drrows[i]["FontSize"]), Convert.ToInt32(drrows[i]["FontBold"]), drrows[i]["ForeColor"].ToString(), drrows[i]["BackColor"].ToString(), drrows[i]["PrintContent"].ToString());
                    }

                    drrows = m_printdocsettings.Select("ID_PrintSection=" + ((int)entity.PrintSettings.PrintArea.InfoExtend).ToString());
                    for (int i = 0; i < drrows.Length; i++)
                    {
                        DrawOnPrintDocument(e, drrows[i]["ID_PrintContentType"].ToString(), Convert.ToDouble(drrows[i]["ContentWidth"]), drrows[i]["ID_PrintAlign"].ToString(), Convert.ToInt32(drrows[i]["LineNumber"]), Convert.ToInt32(drrows[i]["ColumnNumber"]), drrows[i]["FontFamily"].ToString(), Convert.ToDouble(drrows[i]["FontSize"]), Convert.ToInt32(drrows[i]["FontBold"]), drrows[i]["ForeColor"].ToString(), drrows[i]["BackColor"].ToString(), drrows[i]["PrintContent"].ToString());
                    }

                    // The position layout is selected once before the loop because this report has
                    // no group header that would replace drrows between rows.
                    drrows = m_printdocsettings.Select("ID_PrintSection=" + ((int)entity.PrintSettings.PrintArea.PositionContent).ToString());
                    int lasttype = 0;
                    for (int j = 0; j < m_dtdetails.Rows.Count; j++)
                    {
                        m_currentline = 0;
                        m_drdetails = m_dtdetails.Rows[j];

                        // Rows with Type 10 or above are skipped entirely: they are neither drawn
                        // nor added to the total.
                        if (Convert.ToInt32(m_drdetails["Type"]) < 10)
                        {

                            // A rise in Type pushes later output down by 20 through m_top, leaving
                            // a gap between groups. For the types 0, 0, 1, 2 there are gaps before
                            // the rows of type 1 and type 2. A fall in Type, such as 2 then 1,
                            // adds no gap.
                            if (lasttype < Convert.ToInt32(m_drdetails["Type"]))
                            {
                                lasttype = Convert.ToInt32(m_drdetails["Type"]);
                                m_top += 20;
                            }
                            if (Convert.ToInt32(m_drdetails["Type"]) == 0)
                            {
                                //tagessumme
                                m_total += Convert.ToDecimal(m_drdetails["PaymentAmount"]);
                            }
                            for (int i = 0; i < drrows.Length; i++)
                            {
                                DrawOnPrintDocument(e, drrows[i]["ID_PrintContentType"].ToString(), Convert.ToDouble(drrows[i]["ContentWidth"]), drrows[i]["ID_PrintAlign"].ToString(), Convert.ToInt32(drrows[i]["LineNumber"]), Convert.ToInt32(drrows[i]["ColumnNumber"]), drrows[i]["FontFamily"].ToString(), Convert.ToDouble(drrows[i]["FontSize"]), Convert.ToInt32(drrows[i]["FontBold"]), drrows[i]["ForeColor"].ToString(), drrows[i]["BackColor"].ToString(), drrows[i]["PrintContent"].ToString());
                            }
                        }



                    }

                    // InfoLeft and Legend are drawn after all detail rows. m_currentline is
                    // cleared before each layout row, as it is in the Legend loops of the other
                    // reports.
                    drrows = m_printdocsettings.Select("ID_PrintSection=" + ((int)entity.PrintSettings.PrintArea.InfoLeft).ToString());
                    for (int i = 0; i < drrows.Length; i++)
                    {
                        m_currentline = 0;
                        DrawOnPrintDocument(e, drrows[i]["ID_PrintContentType"].ToString(), Convert.ToDouble(drrows[i]["ContentWidth"]), drrows[i]["ID_PrintAlign"].ToString(), Convert.ToInt32(drrows[i]["LineNumber"]), Convert.ToInt32(drrows[i]["ColumnNumber"]), drrows[i]["FontFamily"].ToString(), Convert.ToDouble(drrows[i]["FontSize"]), Convert.ToInt32(drrows[i]["FontBold"]), drrows[i]["ForeColor"].ToString(), drrows[i]["BackColor"].ToString(), drrows[i]["PrintContent"].ToString());
                    }

                    drrows = m_printdocsettings.Select("ID_PrintSection=" + ((int)entity.PrintSettings.PrintArea.Legend).ToString());
                    for (int i = 0; i < drrows.Length; i++)
                    {
                        m_currentline = 0;
                        DrawOnPrintDocument(e, drrows[i]["ID_PrintContentType"].ToString(), Convert.ToDouble(drrows[i]["ContentWidth"]), drrows[i]["ID_PrintAlign"].ToString(), Convert.ToInt32(drrows[i]["LineNumber"]), Convert.ToInt32(drrows[i]["ColumnNumber"]), drrows[i]["FontFamily"].ToString(), Convert.ToDouble(drrows[i]["FontSize"]), Convert.ToInt32(drrows[i]["FontBold"]), drrows[i]["ForeColor"].ToString(), drrows[i]["BackColor"].ToString(), drrows[i]["PrintContent"].ToString());
                    }
                    
                }
            }
            catch (Exception ex)
            {
              // Logs any failure under the handler's own name. The page keeps whatever was drawn
              // before the error.
              Log.LogError(ex, "Printing.m_prntDayClose_PrintPage", true);
            }
        }

        #region printUserDayclose
        /// <summary>
        /// Builds a new PrintDocument on every call and wires it to the fixed-layout handler below.
        /// It always prints to the printer in GlobalVars.Setting.PrinterName.
        /// </summary>
        public void PrintUserDayClose()
        {
            try
            {
                m_printUserDayClose = new PrintDocument();
                m_printUserDayClose.PrintPage += new PrintPageEventHandler(printUserDayClose_PrintPage);
                m_printUserDayClose.DefaultPageSettings.Margins.Left = GlobalVars.Setting.PrintLeft;
                m_printUserDayClose.DefaultPageSettings.Margins.Top = GlobalVars.Setting.PrintTop;
                // Uses the shared print controller kept in m_printController, so this report runs
                // under the same controller as that field.
                m_printUserDayClose.PrintController = m_printController;

                m_printUserDayClose.DocumentName = "Tagesabschluss_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");
                m_top = GlobalVars.Setting.PrintTop;
                m_printUserDayClose.PrinterSettings.PrinterName = GlobalVars.Setting.PrinterName;
                m_pageCount = 1;

                // An invalid printer name skips printing without any message. Exceptions from
                // setup or printing are logged below.
                if (m_printUserDayClose.PrinterSettings.IsValid)
                    m_printUserDayClose.Print();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Printing.PrintUserDayClose", true);
            }
        }

        private void printUserDayClose_PrintPage(object sender, PrintPageEventArgs e)
        {
            try
            {
                m_printablearea = PrintableArea(e.PageSettings);
                DrawOnPrintDocument(e, "<content/>", 100, "left", 5, 1, "Verdana", 20, 1, "#000000", "#ffffff", Privitix.Languages.Resources.tUserDayClose);
                DrawOnPrintDocument(e, "<content/>", 100, "left", 10, 1, "Verdana", 20, 1, "#000000", "#ffffff", GetStringToKnow("UserName"));
                DrawOnPrintDocument(e, "<hr/>", 100, "left", 12, 1, null, 1, 0, "#000000", "#ffffff", "");
                DrawOnPrintDocument(e, "<content/>", 100, "left", 30, 1, "Verdana", 14, 1, "#000000", "#ffffff", DateTime.Now.ToString("dd.MM.yyyy HH:mm"));
                DrawOnPrintDocument(e, "<hr/>", 100, "left", 32, 1, null, 1, 0, "#000000", "#ffffff", "");
                DrawOnPrintDocument(e, "<content/>", 50, "left", 50, 1, "Verdana", 14, 1, "#000000", "#ffffff", Privitix.Languages.Resources.tPaymemtCategory);
                DrawOnPrintDocument(e, "<content/>", 50, "right", 50, 2, "Verdana", 14, 1, "#000000", "#ffffff", Privitix.Languages.Resources.tAmount);
                DrawOnPrintDocument(e, "<hr/>", 100, "left", 60, 1, null, 1, 0, "#000000", "#ffffff", "");

                int zeile = 100;
                int type = 1;

                foreach (DataRow dr in DetailData.Rows)
                {
                    zeile++;
                    if (type != Convert.ToInt32(dr["type"]))
                    {
                        type = Convert.ToInt32(dr["type"]);
                        DrawOnPrintDocument(e, "<hr/>", 100, "left", zeile, 1, null, 1, 0, "#000000", "#ffffff", "");
                        zeile++;
                    }
                    DrawOnPrintDocument(e, "<content/>", 50, "left", zeile, 1, "Verdana", 14, 1, "#000000", "#ffffff", dr["PaymentCategoryDesc"].ToString());
                    // The amount is formatted with grouping and two decimals in the current
                    // culture. For example, 1234.5 prints as 1,234.50 under an English culture.
                    DrawOnPrintDocument(e, "<content/>", 50, "right", zeile, 2, "Verdana", 14, 1, "#000000", "#ffffff", Convert.ToDecimal(dr["PaymentAmount"]).ToString("#,##0.00"));
                }
            }
            catch (Exception)
            { }
        }
        #endregion
        #endregion

        #region printSale
        /// <summary>
        /// Exposes the document object that PrintSale configures and prints.
        /// </summary>
        public PrintDocument Sale
        {
            get { return m_printsale; }
        }

        /// <summary>
        /// Raises the sale busy flag, then queues PrintSale on a thread-pool thread and returns at
        /// once.
        /// </summary>
        public void PrintSaleAsynchronous(string PrinterName)
        {
            m_printingsale = true;
            PrintSaleDelegate d = new PrintSaleDelegate(PrintSale);
            d.BeginInvoke(PrinterName, null, null);
        }

        /// <summary>
        /// Clears both the sale flag and the general m_printing flag, which PrintSale raises.
        /// </summary>
        private void PrintSaleFinished()
        {
            m_printingsale = false;
            m_printing = false;
        }

        /// <summary>
        /// Starts the sales print. The DayClose layout is loaded only so that the handler's null
        /// test passes, because the handler draws at fixed lines rather than from the layout.
        /// </summary>
        public void PrintSale(string PrinterName)
        {
            m_printing = true;
            m_pageCount = 0;

            if (m_printdocsettings == null)
                m_printdocsettings = LoadPrintSettings(entity.PrintSettings.PrintType.DayClose);

            m_printsale.DocumentName = "Umsatzstat";
            m_top = GlobalVars.Setting.PrintTop;
            m_printsale.PrinterSettings.PrinterName = PrinterName;

            if (m_printsale.PrinterSettings.IsValid)
                m_printsale.Print();
        }

        /// <summary>
        /// Draws the sales statistics: a header block, one table row per detail row in which every
        /// column but the last two appears as text, a piece count and a revenue per row, and a
        /// total line at the end.
        /// </summary>
        private void m_prntSale_PrintPage(object sender, PrintPageEventArgs e)
        {
            try
            {
                m_currentline = 0;
                m_drheader = null;
                m_drdetails = null;
                m_total = 0;
                m_nettotal = 0;
                m_pageCount++;
                // Sets the type to Schwund for the drawing calls on this page.
                m_printtype = entity.PrintSettings.PrintType.Schwund;

                int itempricefontsize = GlobalVars.Setting.PrintStatFontSize;

                // Checked after the page count is raised. PrintSale resets the count to 0, so the
                // first page counts as 1 here.
                if (m_printdocsettings == null || m_pageCount >= MAX_PAGES)
                    return;

                {
                    int left = e.MarginBounds.Left;
                    int top = e.MarginBounds.Top;

                    m_printablearea = PrintableArea(e.PageSettings);

                    int line = 1;

                    DrawOnPrintDocument(e, "<content/>", 100, "left", line, 1, null, GlobalVars.Setting.HeaderFontSize, 1, "#000000", "#ffffff", GlobalVars.Setting.RestaurantDesc + " " + GlobalVars.Setting.Header + " Kassa: " + GlobalVars.Setting.POSNR.ToString());
                    line = 3;
                    DrawOnPrintDocument(e, "<content/>", 100, "left", line, 1, null, GlobalVars.Setting.HeaderFontSize, 1, "#000000", "#ffffff", "Datum/Zeit:" + DateTime.Now.ToString("dd.MM.yyyy HH:mm"));
                    line++;
                    DrawOnPrintDocument(e, "<content/>", 100, "left", line, 1, null, GlobalVars.Setting.HeaderFontSize, 1, "#000000", "#ffffff", "Benutzer:" + GlobalVars.Setting.DatabaseUser);
                    line++;
                    DrawOnPrintDocument(e, "<hr/>", 100, "left", line, 1, null, 1, 0, "#000000", "#ffffff", "");
                    line++;
                    DrawOnPrintDocument(e, "<content/>", 100, "left", line, 1, null, GlobalVars.Setting.HeaderFontSize, 1, "#000000", "#ffffff", "UMSATZ:" + GetStringToKnow("StatStart") + "-" + GetStringToKnow("StatEnd"));
                    line++;
                    DrawOnPrintDocument(e, "<hr/>", 100, "left", 8, 1, null, 1, 0, "#000000", "#ffffff", "");

                    // All columns but the last two share a width of 55 by integer division, and
                    // the last two take 20 each, giving a table 95 wide. With four columns each
                    // text column is 55/2 = 27. With two columns or fewer the width stays 55.
                    int itemwidth = 55;
                    if (m_dtdetails.Columns.Count > 2)
                        itemwidth = itemwidth / (m_dtdetails.Columns.Count - 2);

                    line++;
                    for (int i = 0; i < m_dtdetails.Columns.Count - 2; i++)
                    {
                        DrawOnPrintDocument(e, "<td/>", itemwidth, "left", line, i + 1, null, GlobalVars.Setting.HeaderFontSize, 1, "#000000", "#ffffff", m_dtdetails.Columns[i].ColumnName.ToString());
                    }
                    // The last two header cells are fixed labels. The row values printed under
                    // them come from the pcs and spprice columns by name, not from the last two
                    // columns by position.
                    DrawOnPrintDocument(e, "<td/>", 20, "right", line, m_dtdetails.Columns.Count - 1, null, GlobalVars.Setting.HeaderFontSize, 1, "#000000", "#ffffff", "Stk");
                    DrawOnPrintDocument(e, "<td/>", 20, "right", line, m_dtdetails.Columns.Count, null, GlobalVars.Setting.HeaderFontSize, 1, "#000000", "#ffffff", "Umsatz");
                    line++;

                    foreach (DataRow dr in m_dtdetails.Rows)
                    {
                        line++;
                        // Revenue is added up as decimal, and the sum is printed right-aligned
                        // across 95 width units after the last rule.
                        m_total += Convert.ToDecimal(dr["spprice"]);

                        for (int i = 0; i < m_dtdetails.Columns.Count - 2; i++)
                        {
                            DrawOnPrintDocument(e, "<td/>", itemwidth, "left", line, i + 1, null, itempricefontsize, 0, "#000000", "#ffffff", dr[m_dtdetails.Columns[i].ColumnName].ToString());
                        }
                        DrawOnPrintDocument(e, "<td/>", 20, "right", line, m_dtdetails.Columns.Count - 1, null, itempricefontsize, 0, "#000000", "#ffffff", Convert.ToInt32(dr["pcs"]).ToString("#,##0"));
                        DrawOnPrintDocument(e, "<td/>", 20, "right", line, m_dtdetails.Columns.Count, null, itempricefontsize, 0, "#000000", "#ffffff", Convert.ToDecimal(dr["spprice"]).ToString("#,##0.00"));
                        line++;
                        DrawOnPrintDocument(e, "<hr/>", 100, "left", line, 1, null, 1, 0, "#000000", "#ffffff", "");
                    }
                    line++;
                    DrawOnPrintDocument(e, "<td/>", 95, "right", line, 1, null, itempricefontsize, 1, "#000000", "#ffffff", "Gesamt: " + m_total.ToString("#,##0.00"));
                }
            }
            catch (Exception ex)
            {
              // Logs the failure. The page keeps whatever was drawn before it.
              Log.LogError(ex, "Printing.m_prntSale_PrintPage", true);
            }
        }

        #endregion

        #region printCoins
        /// <summary>
        /// Exposes the document object that PrintCoins configures and prints.
        /// </summary>
        public PrintDocument Coins
        {
            get { return m_printcoins; }
        }

        /// <summary>
        /// Raises the general busy flag, then queues PrintCoins on a thread-pool thread and returns
        /// without waiting.
        /// </summary>
        public void PrintSaleCoinsAsynchronous(string PrinterName)
        {
            m_printing = true;
            PrintCoinsDelegate d = new PrintCoinsDelegate(PrintCoins);
            d.BeginInvoke(PrinterName, null, null);
        }

        /// <summary>
        /// Clears the general busy flag.
        /// </summary>
        private void PrintCoinsFinished()
        {
            m_printing = false;
        }

        /// <summary>
        /// Sets the page count to 1, the top offset, the document name and the printer, then prints
        /// if the printer is valid. It loads no layout table.
        /// </summary>
        public void PrintCoins(string PrinterName)
        {
            m_printing = true;
            m_pageCount = 1;

            m_printcoins.DocumentName = "Coins";
            m_top = GlobalVars.Setting.PrintTop;
            m_printcoins.PrinterSettings.PrinterName = PrinterName;

            if (m_printcoins.PrinterSettings.IsValid)
                m_printcoins.Print();
        }
        #endregion
    }
}
