/*
 * Prints the point-of-sale slips on the local printer. The constructor builds a PrintDocument for
 * each kind of slip, attaches its PrintPage handler and sets margins from the global settings, and
 * gives each of them the shared SinglePrintController so that only one job prints at a time. A
 * slip is laid out entry by entry through DrawOnPrintDocument. Each entry carries a type, a width
 * in percent, an alignment, a line number, a font, colors and content, and drawing it moves a
 * shared vertical cursor (m_top) together with the current line, the previous top, the tallest
 * block and the width of the columns already used. Layouts are loaded from the local database per
 * print type, placeholder values are collected in the strings-to-know list, and ResetIsPrinted
 * clears the per-document section flags, totals and row counters.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.Net;
using System.IO;
using System.Collections.Generic;
using privitix.classes.entity;
using vallania.classes;
using vallania.classes.entity;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using PdfSharp.Internal;

namespace privitix.classes
{
    internal partial class Printing
    {
        #region MemberVars

        //document to print
        private PrintDocument m_printtable;
        private PrintDocument m_printpos;
        private PrintDocument m_printinvoice;
        private PrintDocument m_printDeliveryNote;
        private PrintDocument m_printmessage;
        private PrintDocument m_printloss;
        private PrintDocument m_printdayclose;
        private PrintDocument m_printsale;
        private PrintDocument m_printcoins;
        private PrintDocument m_printcashtransfer;
        private PrintDocument m_printstock;
        private PrintDocument m_printorder;
        private PrintDocument m_merchantReciept;
        private PrintDocument m_childSale;
        private PrintDocument m_printOpenTable;
        private PrintDocument m_printUserDayClose;
        private PdfDocument m_pdfinvoice;

        /// <summary>
        /// Layout entries loaded per print type; the invoice list is replaced by
        /// SetInvoicePrintSettingsByPosNr and set to null by ClearInvoicePrintSettings.
        /// </summary>
        private List<PrintSettings> m_invoiceprintsettings;
        private DataTable m_invoicepdfprintsettings;
        private List<PrintSettings> m_compactInvoiceprintsettings;
        private List<PrintSettings> m_deliveryNotePrintSettings;
        private List<PrintSettings> m_openTablePrintSettings;
        private bool m_noCompactPrintSettingExist;
        private List<PrintSettings> m_messageprintsettings;
        private DataTable m_posprintsettings;
        private DataTable m_tableprintsettings;
        private DataTable m_lossprintsettings;
        private DataTable m_printdocsettings;
        private long m_printinvoiceid;
        private long m_printdeliveryid;
        private bool m_invoiceToTransfer;

        private PdfDocument m_document;
        private PdfPage m_page;
        private XGraphics m_gfx;

        /// <summary>
        /// Layout cursor shared by every DrawOnPrintDocument call: m_top is the y position of the
        /// next block, m_previoustop the top of the current line, m_maxlineheight the tallest block
        /// on that line and m_previouscolumnswidth the width already taken by td cells on that
        /// line.
        /// </summary>
        private double m_top;
        private double m_maxlineheight;
        private double m_previoustop;
        private double m_previouscolumnswidth;
        private RectangleF m_printablearea;
        private int m_currentline;

        /// <summary>
        /// Used instead of PrintLeft and the printable width when m_printPDF is set, in
        /// GetLeftPrintPosition.
        /// </summary>
        private int m_PDFPrintPaddingLeft;
        private int m_PDFPrintPaddingRight;
        private int m_PDFPrintPaddingTop;
        private int m_PDFPrintPaddingBottom;
        private int m_PDFPrintWidth;
        private bool m_printPDF;


        private PrintSettings.PrintType m_printtype;
        private DataTable m_dtdetails;
        private DataTable m_dtdetailsCopy;
        private DataTable m_dtAggregation;
        private DataRow m_drdetails;
        /// <summary>
        /// Row positions inside the detail, payment and tax data; ResetIsPrinted sets them back to
        /// 0.
        /// </summary>
        private int m_currentDetailRow;
        private int m_currentPaymentRow;
        private int m_currentTaxRow;
        private bool m_runningPrintJob;
        private bool m_printVoucherQR;

        private DataRow m_drheader;
        private bool m_printcopy;
        // helpers to skip already printed sections
        private bool m_printinigmessage;
        private bool m_printinginvoice;
        private bool m_printinigpos;
        private bool m_printingtable;
        private bool m_printingloss;
        private bool m_printingdayclose;
        private bool m_printingsale;
        private bool m_printCompact;
        private bool m_printing;

        /// <summary>
        /// Section flags, cleared together with the running totals by ResetIsPrinted.
        /// </summary>
        private bool m_headerIsPrinted;
        private bool m_CustomerIsPrinted;
        private bool m_GroupingIsPrinted;
        private bool m_DetailDescriptionIsPrinted;
        private bool m_DetailsIsPrinted;
        private bool m_SummaryIsPrinted;
        private bool m_TaxIsPrinted;
        private bool m_PaymentsIsPrinted;
        private bool m_FooterIsPrinted;
        private bool m_qrIsPrinted;
        private decimal m_total;
        private decimal m_nettotal;
        private decimal m_totalTax;
        private decimal m_totalPayments;
        private decimal m_totalgivenrebate;
        private Tax m_currenttax;

        private int? m_idtable;
        private string m_tabledesc = "";
        private string m_chairnumber = "";
        private string m_areadesc = "";

        private string m_stockplace = "";
        private string m_email = "";
        private bool m_issuggestion;

        /// <summary>
        /// One controller instance is shared by every PrintDocument created in InitializeComponent;
        /// its lock is static, so jobs are serialized across all Printing instances in the process.
        /// </summary>
        private PrintController m_printController = new SinglePrintController();
        private double m_printFooterHeight = 30;

        private const int MAX_PAGES = 50;
        private int m_pageCount = 1;

        private PrintJob _printJob = new PrintJob();

        private DateTime m_lastPrintJobStarted = DateTime.MinValue;
        private const int MAX_PRINT_TIME = 5000;
        private DateTime m_printinigposStarted = DateTime.MaxValue;
        private DateTime m_printinigposFinished = DateTime.MaxValue;
        private DateTime _startTime = DateTime.Now;

        private string m_currentsidedish = "";
        private string m_currentPrinterFilter = "";

        /// <summary>
        /// Codes stored in the strings-to-know list; GetStringToKnow strips "&lt;" and "/&gt;" from
        /// a tag before comparing it with these codes.
        /// </summary>
        private const string TABLE_DESCRIPTION = "TableDescription";  //<TableDescription/>
        private const string AREA_DESCRIPTION = "AreaeDescription";  //<AreaDescription/>
        private const string CHAIR_NUMBER = "ChairNumber";       //<ChairNumber/>

        /// <summary>
        /// Code/value pairs looked up by GetStringToKnow; the TableDescription and Chairnumber
        /// setters append to it.
        /// </summary>
        private List<StringToKnow> m_stringstoknow = new List<StringToKnow>();

        private TaxList m_taxlist = new TaxList();
        private List<Voucher> m_voucherRedeemList;

        #endregion

        /// <summary>
        /// All PrintDocuments are created here, so margins are read from GlobalVars.Setting once,
        /// at construction.
        /// </summary>
        public Printing()
        {
            InitializeComponent();
        }

        public DataTable DetailData
        {
            get
            {
                return m_dtdetails;
            }
            set
            {
                m_dtdetails = value;
            }
        }

        public bool RunningPrintJob
        {
            get
            {
                return m_runningPrintJob;
            }
        }
        
        public bool InvoiceIsPrinting
        {
            get
            {
                return m_printinginvoice;
            }
            set
            {
                // used to indicate whether invoice print was not suspended
                // occurrs if the printer is busy
                // this results in a sold table that is missing an invoice
                m_printinginvoice = value;
            }
        }

        public DateTime LastPrintJobStarted
        {
            get
            {
                return m_lastPrintJobStarted;
            }
        }

        /// <summary>
        /// Call before laying out a new document: it clears every section flag, the tax, gross,
        /// net, payment and rebate totals, and the detail, payment and tax row counters. The page
        /// count goes to 0 here, whereas the field starts at 1.
        /// </summary>
        public void ResetIsPrinted()
        {
            m_headerIsPrinted = false;
            m_CustomerIsPrinted = false;
            m_GroupingIsPrinted = false;
            m_DetailDescriptionIsPrinted = false;
            m_DetailsIsPrinted = false;
            m_SummaryIsPrinted = false;
            m_TaxIsPrinted = false;
            m_PaymentsIsPrinted = false;
            m_FooterIsPrinted = false;
            m_qrIsPrinted = false;

            m_totalTax = 0;
            m_total = 0;
            m_nettotal = 0;

            m_totalPayments = 0;
            m_totalgivenrebate = 0;

            m_currentDetailRow =0;
            m_currentPaymentRow = 0;
            m_currentTaxRow = 0;
            m_pageCount = 0;
        }
        
        #region Properties

        /// <summary>
        /// Each set appends a new pair and does not replace an earlier one, so after two sets
        /// GetStringToKnow still returns the first value until ClearStringsToKnow is called.
        /// </summary>
        public string TableDescription
        {
            set
            {
                m_tabledesc = value;
                AddStringToKnow(TABLE_DESCRIPTION, value);
            }
        }

        public string Chairnumber
        {
            set
            {
                m_chairnumber = value;
                AddStringToKnow(CHAIR_NUMBER, value);
            }
        }

        /// <summary>
        /// Setting a table id also resolves the area and table descriptions, but only when the id
        /// is not null and manual table selection is off. In the other cases the descriptions keep
        /// their previous values. Unlike TableDescription, this setter adds nothing to the
        /// strings-to-know list.
        /// </summary>
        public int? ID_Table
        {
            get
            {
                return m_idtable;
            }
            set
            {
                m_idtable = value;
                if (m_idtable != null && !GlobalVars.Setting.SelectTableManual)
                {
                    try
                    {
                        // The cached table list is tried first; the two database queries run only
                        // when the id is not in it.
                        Table t = GlobalVars.DataBase.TableList.FirstOrDefault(q => q.ID_Table == m_idtable);
                        if (t == null)
                        {
                            m_areadesc = GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.AreaDescription(m_idtable.Value), DataBase.DatabaseType.LocaleDatabase);
                            m_tabledesc = GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.TableDescription(m_idtable.Value), DataBase.DatabaseType.LocaleDatabase);
                        }
                        else
                        {
                            m_areadesc = t.AreaDesc;
                            m_tabledesc = t.TableDesc;
                        }
                    }
                    catch
                    {
                        // On any lookup error the slip still gets a table name: the id itself as
                        // text, with an empty area.
                        m_areadesc = "";
                        m_tabledesc = m_idtable.ToString();
                    }
                }
            }
        }

        public bool TerminalSignature
        {
            get;
            set;
        }

        public List<Voucher> VoucherRedeemList
        {
            get
            {
                return m_voucherRedeemList;
            }
            set
            {
                m_voucherRedeemList = value;
            }
        }

        public string EmailAddress
        {
            get
            {
                return m_email;
            }
            set
            {
                m_email = value;
            }
        }

        /// <summary>
        /// The setter swaps in the caller's list, so later AddStringToKnow calls add to that same
        /// list object.
        /// </summary>
        public List<StringToKnow> StringsToKnow
        {
            get
            {
                return m_stringstoknow;
            }
            set
            {
                m_stringstoknow = value;
            }
        }

        public decimal GivenRebateTotal
        {
            get
            {
                return m_totalgivenrebate;
            }
            set
            {
                m_totalgivenrebate = value;
            }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Appends without checking for an existing code; duplicates are kept.
        /// </summary>
        public void AddStringToKnow(string code, string value)
        {
            StringToKnow sk = new StringToKnow();
            sk.Code = code;
            sk.Value = value;
            m_stringstoknow.Add(sk);
        }

        /// <summary>
        /// The tag is reduced to its code by removing every "&lt;" and "/&gt;", so
        /// "&lt;ChairNumber/&gt;" matches the code "ChairNumber". The first matching pair wins, and
        /// an unknown code yields an empty string.
        /// </summary>
        public string GetStringToKnow(string code)
        {
            code = code.Replace("<", "").Replace("/>", "");
            foreach (StringToKnow sk in m_stringstoknow)
            {
                if (sk.Code == code) return sk.Value;
            }
            return "";
        }

        public void ClearStringsToKnow()
        {
            m_stringstoknow.Clear();
        }

        #endregion

        #region intialize
        /// <summary>
        /// Each document gets its handler, the global left and top margins and the shared
        /// controller. The whole block is in one try that swallows exceptions, so a failure leaves
        /// every document after the failing one null. Only the pos document also handles BeginPrint
        /// and EndPrint.
        /// </summary>
        private void InitializeComponent()
        {
            try
            {
                //printing a table
                m_printtable = new PrintDocument();
                m_printtable.PrintPage += prntTable_PrintPage;
                m_printtable.DefaultPageSettings.Margins.Left = GlobalVars.Setting.PrintLeft;
                m_printtable.DefaultPageSettings.Margins.Top = GlobalVars.Setting.PrintTop;
                m_printtable.PrintController = m_printController;

                //printing a pos
                m_printpos = new PrintDocument();
                m_printpos.PrintPage += m_printpos_PrintPage;
                m_printpos.BeginPrint += m_printpos_BeginPrint;
                m_printpos.EndPrint += m_printpos_EndPrint;
                m_printpos.DefaultPageSettings.Margins.Left = GlobalVars.Setting.PrintLeft;
                m_printpos.DefaultPageSettings.Margins.Top = GlobalVars.Setting.PrintTop;
                m_printpos.PrintController = m_printController;

                m_printinvoice = new PrintDocument();
                m_printinvoice.PrintController = m_printController;
                m_printinvoice.PrintPage += m_printInvoice_PrintPage;
                m_printinvoice.DefaultPageSettings.Margins.Left = GlobalVars.Setting.PrintLeft;
                m_printinvoice.DefaultPageSettings.Margins.Top = GlobalVars.Setting.PrintTop;

                //printing a message
                m_printmessage = new PrintDocument();
                m_printmessage.PrintPage += m_printmessage_PrintPage;
                m_printmessage.DefaultPageSettings.Margins.Left = GlobalVars.Setting.PrintLeft;
                m_printmessage.DefaultPageSettings.Margins.Top = GlobalVars.Setting.PrintTop;
                m_printmessage.PrintController = m_printController;

                m_printOpenTable = new PrintDocument();
                m_printOpenTable.PrintPage += m_printOpenTable_PrintPage;
                m_printOpenTable.DefaultPageSettings.Margins.Left = GlobalVars.Setting.PrintLeft;
                m_printOpenTable.DefaultPageSettings.Margins.Top = GlobalVars.Setting.PrintTop;
                m_printOpenTable.PrintController = m_printController;

                m_printloss = new PrintDocument();
                m_printloss.PrintPage += m_prntLoss_PrintPage;
                m_printloss.DefaultPageSettings.Margins.Left = GlobalVars.Setting.PrintLeft;
                m_printloss.DefaultPageSettings.Margins.Top = GlobalVars.Setting.PrintTop;
                m_printloss.PrintController = m_printController;

                m_printstock = new PrintDocument();
                m_printstock.PrintPage += m_prntStock_PrintPage;
                m_printstock.DefaultPageSettings.Margins.Left = GlobalVars.Setting.PrintLeft;
                m_printstock.DefaultPageSettings.Margins.Top = GlobalVars.Setting.PrintTop;
                m_printstock.PrintController = m_printController;

                m_printdayclose = new PrintDocument();
                m_printdayclose.PrintPage += m_prntDayClose_PrintPage;
                m_printdayclose.DefaultPageSettings.Margins.Left = GlobalVars.Setting.PrintLeft;
                m_printdayclose.DefaultPageSettings.Margins.Top = GlobalVars.Setting.PrintTop;
                m_printdayclose.PrintController = m_printController;

                m_printsale = new PrintDocument();
                m_printsale.PrintPage += m_prntSale_PrintPage;
                m_printsale.DefaultPageSettings.Margins.Left = GlobalVars.Setting.PrintLeft;
                m_printsale.DefaultPageSettings.Margins.Top = GlobalVars.Setting.PrintTop;
                m_printsale.PrintController = m_printController;

                m_printcoins = new PrintDocument();
                m_printcoins.PrintPage += m_prntCoins_PrintPage;
                m_printcoins.DefaultPageSettings.Margins.Left = GlobalVars.Setting.PrintLeft;
                m_printcoins.DefaultPageSettings.Margins.Top = GlobalVars.Setting.PrintTop;
                m_printcoins.PrintController = m_printController;

                m_printcashtransfer = new PrintDocument();
                m_printcashtransfer.PrintPage += m_prntCashTransfer_PrintPage;
                m_printcashtransfer.DefaultPageSettings.Margins.Left = GlobalVars.Setting.PrintLeft;
                m_printcashtransfer.DefaultPageSettings.Margins.Top = GlobalVars.Setting.PrintTop;
                m_printcashtransfer.PrintController = m_printController;

                m_merchantReciept = new PrintDocument();
                m_merchantReciept.PrintPage += merchantReciept_PrintPage;
                m_merchantReciept.DefaultPageSettings.Margins.Left = GlobalVars.Setting.PrintLeft;
                m_merchantReciept.DefaultPageSettings.Margins.Top = GlobalVars.Setting.PrintTop;
                m_merchantReciept.PrintController = m_printController;

                m_printDeliveryNote = new PrintDocument();
                m_printDeliveryNote.PrintPage += m_printDeliveryNote_PrintPage;
                m_printDeliveryNote.DefaultPageSettings.Margins.Left = GlobalVars.Setting.PrintLeft;
                m_printDeliveryNote.DefaultPageSettings.Margins.Top = GlobalVars.Setting.PrintTop;
                m_printDeliveryNote.PrintController = m_printController;

                m_childSale = new PrintDocument();
                m_childSale.PrintPage += m_childSale_PrintPage;
                m_childSale.DefaultPageSettings.Margins.Left = GlobalVars.Setting.PrintLeft;
                m_childSale.DefaultPageSettings.Margins.Top = GlobalVars.Setting.PrintTop;
                m_childSale.PrintController = m_printController;
            }
            catch { }
        }

        /// <summary>
        /// Prints one document at a time: Mono's GDI+ (libgdiplus) measures and draws the text of
        /// two documents printed at once from two threads (the receipt and the production ticket
        /// of a bill) into each other's layout. A document whose print ended in an exception never
        /// reaches OnEndPrint: after 10 seconds the next one takes its place.
        /// </summary>
        private class SinglePrintController : StandardPrintController
        {
            /// <summary>
            /// Static, so the wait covers documents printed by any controller instance.
            /// </summary>
            private static readonly object m_lock = new object();
            private static PrintDocument m_current;
            private static DateTime m_currentSince;

            /// <summary>
            /// Waits while another document is current and started less than 10 seconds ago.
            /// Monitor.Wait releases the lock for up to 100 ms per round, so OnEndPrint can take it
            /// and pulse. Once that age is reached, this document takes over whether or not the
            /// other one ended.
            /// </summary>
            public override void OnStartPrint(PrintDocument document, PrintEventArgs e)
            {
                lock (m_lock)
                {
                    while (m_current != null && DateTime.Now - m_currentSince < TimeSpan.FromSeconds(10))
                        System.Threading.Monitor.Wait(m_lock, 100);
                    m_current = document;
                    m_currentSince = DateTime.Now;
                }
                base.OnStartPrint(document, e);
            }

            /// <summary>
            /// The slot is released in finally, so an exception from the base end-print still lets
            /// waiting documents go.
            /// </summary>
            public override void OnEndPrint(PrintDocument document, PrintEventArgs e)
            {
                try
                {
                    base.OnEndPrint(document, e);
                }
                finally
                {
                    lock (m_lock)
                    {
                        // Clears the slot only if this document still owns it; a document that was
                        // taken over after the timeout must not free the slot of the one that
                        // replaced it.
                        if (m_current == document)
                            m_current = null;
                        System.Threading.Monitor.PulseAll(m_lock);
                    }
                }
            }
        }

        /// <summary>
        /// The printable area of the page. Mono leaves PageSettings.PrintableArea empty, and its
        /// printer Graphics places text in points (1/72 inch) where it takes other coordinates in
        /// hundredths of an inch: there the paper's size in points stands in for it, so the
        /// layout's text stays on the paper.
        /// </summary>
        private static RectangleF PrintableArea(PageSettings Settings)
        {
            // Mono fallback as described above: a paper 315 hundredths of an inch wide gives 315 ×
            // 0.72 = 226.8 points.
            if (Settings.PrintableArea.IsEmpty)
                return new RectangleF(0, 0, Settings.PaperSize.Width * 0.72f, Settings.PaperSize.Height * 0.72f);
            return Settings.PrintableArea;
        }

        /// <summary>
        /// Returns the raw rows for the print type from the local database.
        /// </summary>
        private DataTable LoadPrintSettings(PrintSettings.PrintType printType)
        {
            return GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.PrintSettings((int)printType), DataBase.DatabaseType.LocaleDatabase);
        }

        /// <summary>
        /// Same query as LoadPrintSettings, wrapped into one PrintSettings per row in query order;
        /// an empty table yields an empty list.
        /// </summary>
        private List<PrintSettings> LoadPrintSettingList(PrintSettings.PrintType printType)
        {
            DataTable dt = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.PrintSettings((int)printType), DataBase.DatabaseType.LocaleDatabase);
            List<PrintSettings> lst = new List<PrintSettings>();
            foreach (DataRow dr in dt.Rows)
            {
                lst.Add(new PrintSettings(dr));
            }
            return lst;
        }

        /// <summary>
        /// Replaces the invoice layout with the one stored for the given pos number.
        /// </summary>
        public void SetInvoicePrintSettingsByPosNr(int PosNr)
        {
            DataTable dt = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.InvoicePrintSettings(PosNr), DataBase.DatabaseType.LocaleDatabase);
            m_invoiceprintsettings = new List<PrintSettings>();
            foreach (DataRow dr in dt.Rows)
            {
                m_invoiceprintsettings.Add(new PrintSettings(dr));
            }

        }
        public void ClearInvoicePrintSettings()
        {
            m_invoiceprintsettings = null;
        }

        #endregion

        #region Printing

        /// <summary>
        /// Starts at the left margin (PDF padding or PrintLeft) and offsets by the free space for
        /// "right" and half of it for "center"; any other value stays left. Example: margin 10,
        /// page 280, object 100 gives 190 for right and 100 for center. An object wider than the
        /// page gets a position left of the margin.
        /// </summary>
        private int GetLeftPrintPosition(double objectWidth, string printAlign)
        {
            int leftPosition = m_printPDF ? m_PDFPrintPaddingLeft : GlobalVars.Setting.PrintLeft;
            int pagewidth = m_printPDF ? m_PDFPrintWidth : (int)m_printablearea.Width;
            if (printAlign == "right")
            {
                leftPosition = leftPosition + (int)Math.Floor(pagewidth - objectWidth);
            }
            else if (printAlign == "center")
            {
                leftPosition = leftPosition + (int)Math.Floor(((pagewidth - objectWidth) / 2));
            }
            return leftPosition;
        }

        /// <summary>
        /// Column variant for td cells: the position is relative to the end of the cells already
        /// placed on the line. Example: margin 10, previous columns 140, column 140 and text 60
        /// wide right-aligned give 10 + 140 + 80 = 230.
        /// </summary>
        private double GetLeftPrintPosition(double objectWidth, string printAlign, int ColumnWidth)
        {
            double leftPosition = m_printPDF ? m_PDFPrintPaddingLeft : GlobalVars.Setting.PrintLeft;
            if (printAlign == "right")
            {
                leftPosition = leftPosition + m_previouscolumnswidth + (int)Math.Floor(ColumnWidth - objectWidth);
            }
            else if (printAlign == "center")
            {
                leftPosition = leftPosition + m_previouscolumnswidth + (int)Math.Floor(((ColumnWidth - objectWidth) / 2));
            }
            else
            {
                leftPosition = leftPosition + m_previouscolumnswidth;
            }
            return leftPosition;
        }

        /// <summary>
        /// Draws one layout entry at m_top and then advances m_top by the tallest block on the line
        /// plus the line spacing. Entries that share a line number are drawn at the same top, so
        /// they must arrive one after another. A position entry or a false condition returns early,
        /// without advancing the cursor or changing the current line.
        /// </summary>
        private void DrawOnPrintDocument(PrintPageEventArgs printDoc, string printContentType, double printWidth, string printAlign, int lineNumber, int columnNumber, string FontFamily, double fontSize, int fontBold, string foreColor, string backColor, string printContent)
        {

            //printContentType can be <hr/>, <img/> or .....
            if (printContentType == "<position/>")
            {
                //printContent = left;top
                if (printContent.IndexOf(";") == -1) return;
                // Content is "left;top" in millimetres; a leading + or - moves relative to the
                // current value, otherwise the value is absolute. The factor converts millimetres
                // to hundredths of an inch: "+5;10" adds 19 to PrintLeft (19.68 truncated) and
                // sets m_top to 39.37.
                String[] topleft = printContent.Split(';');
                double mmToDPIConversion = 3.937007874015748;
                if (topleft[0].StartsWith("+"))
                {
                    // This writes the global PrintLeft setting, so the new left margin stays in
                    // effect for every later entry and document that reads it.
                    GlobalVars.Setting.PrintLeft += (int)(Convert.ToDouble(topleft[0].Replace("+", "")) * mmToDPIConversion);
                }
                else if (topleft[0].StartsWith("-"))
                {
                    GlobalVars.Setting.PrintLeft -= (int)(Convert.ToDouble(topleft[0].Replace("-", "")) * mmToDPIConversion);
                }
                else
                {
                    GlobalVars.Setting.PrintLeft = (int)(Convert.ToDouble(topleft[0]) * mmToDPIConversion);
                }
                // The usable width shrinks by the new left margin and 5 more units.
                m_printablearea.Width = PrintableArea(printDoc.PageSettings).Width - GlobalVars.Setting.PrintLeft - 5;

                // The top part goes through Convert.ToInt32, so it must be whole millimetres,
                // while the left part may be a decimal.
                if (topleft[1].StartsWith("+"))
                {
                    m_top = m_top + (Convert.ToInt32(topleft[1].Replace("+", "")) * mmToDPIConversion);
                }
                else if (topleft[1].StartsWith("-"))
                {
                    m_top = m_top - (Convert.ToInt32(topleft[1].Replace("-", "")) * mmToDPIConversion);
                }
                else
                {
                    m_top = (Convert.ToInt32(topleft[1]) * mmToDPIConversion);
                }

                return;
            }
            else
            {
                // Content of the form "<expression?>text" prints text only if the expression is
                // true. The first character and everything from "?>" on are cut off, tags are
                // replaced and the rest is evaluated as a boolean. If evaluation throws, the error
                // is logged and the text is printed as if the condition held.
                if (printContent.IndexOf("?>") > 0)
                {
                    try
                    {
                        string ifexpr;
                        ifexpr = printContent.Substring(1, printContent.IndexOf("?>") - 1); // -1 bis der Pos ist wo ? steht
                        ifexpr = ReplacePrintTags(ifexpr, true);
                        bool evalExp = Z.Expressions.Eval.Execute<bool>(ifexpr);
                        // nach dem Evaluieren pruefen was rauskommt
                        if (evalExp == false) return; // expression not equal to true -> don't print this line                                     
                    }
                    catch (Exception e)
                    {
                        Log.LogError(e, "Printing.DrawOnPrintDocument.Parse", true);
                    }
                    printContent = printContent.Substring(printContent.IndexOf("?>") + 2);// eigentlich hier den substring bilden den <if xxx echt> ausblendet
                }

                double areaWidth = m_printablearea.Width;
                double xXPos;
                // Width is given in percent of the printable width: 50 on a width of 280 becomes
                // 140.
                printWidth = ((areaWidth - 0) * printWidth) / 100;

                xXPos = 0;


                string printFontFamily = GlobalVars.Setting.PrintFontName;
                if (!string.IsNullOrEmpty(FontFamily) && Utils.FontExists(FontFamily))
                {
                    printFontFamily = FontFamily;
                }

                if (m_currentline == lineNumber)
                {
                    //ein spaeterer Block in der selben Zeile wird unter den vorherigen Block gesetzt
                    m_top = m_previoustop;
                }
                else
                {
                    m_previouscolumnswidth = 0;
                    m_maxlineheight = 0;
                }
                m_previoustop = m_top;

                // Any background other than white is drawn as a line whose thickness is the
                // measured text height. GDI+ centers the pen on the line, so the band lies half
                // above m_top.
                if (backColor.ToLower() != "#ffffff")
                {


                    System.Drawing.Font f = new System.Drawing.Font(printFontFamily, (float)fontSize, fontBold == 1 ? FontStyle.Bold : FontStyle.Regular);
                    SizeF measure = new SizeF();
                    measure = printDoc.Graphics.MeasureString(printContent, f);
                    xXPos = GetLeftPrintPosition(printWidth, printAlign);

                    Pen pen = new Pen(System.Drawing.ColorTranslator.FromHtml(backColor), (int)measure.Height);
                    printDoc.Graphics.DrawLine(pen, new Point((int)xXPos, (int)m_top), new Point((int)(xXPos + Math.Floor(printWidth)), (int)m_top));

                }

                if (printContentType == "<img/>")
                {
                    // Draws a square QR code, printWidth on each side, for the invoice PDF address
                    // built from the header's InvoiceUid. It needs m_drheader to be set, and it
                    // flags the invoice for transfer.
                    if (printContent == "<InvoiceUrl/>")
                    {
                        string str = GlobalVars.Setting.AppInvoicePDFUrl + m_drheader["InvoiceUid"].ToString();
                        ZXing.BarcodeWriter barcodeWriter = new  ZXing.BarcodeWriter();
                        barcodeWriter.Format = ZXing.BarcodeFormat.QR_CODE;
                        barcodeWriter.Options.Height = (int)printWidth;
                        barcodeWriter.Options.Width = (int)printWidth;
                        Bitmap bitmap = barcodeWriter.Write(str);
                        xXPos = GetLeftPrintPosition(printWidth, printAlign);
                        printDoc.Graphics.DrawImage(bitmap, (int)xXPos, (int)m_top, (int)printWidth, (int)printWidth);
                        if (m_maxlineheight < (int)printWidth)
                        {
                            m_maxlineheight = (int)printWidth;
                        }
                        m_invoiceToTransfer = true;
                    }
                    //check if printcontent is an HTTP url, then load this image from the url, then load image from the local reference
                    else if (printContent.ToLower().StartsWith("http"))
                    {
                        Image img;
                        string localfilename = GlobalVars.Setting.ImagePath + @"\" + printContent.Substring(printContent.LastIndexOf("/") + 1);
                        if (File.Exists(localfilename))
                        {
                            printContent = localfilename;
                        }
                        else
                        {

                            if (!GlobalVars.WebTransfer.RunOffline)
                            {
                                WebResponse response = WebRequest.Create(printContent).GetResponse();
                                try
                                {
                                    img = System.Drawing.Image.FromStream(response.GetResponseStream());
                                    img.Save(localfilename);
                                    printContent = localfilename;
                                }
                                catch
                                {
                                }
                            }
                        }

                    }

                    if (File.Exists(printContent))
                    {
                        Image image = System.Drawing.Image.FromFile(printContent);
                        //formation ratio = new_value/orignal_value ;to maintain the aspect ratio which is difference in x and y dimension 
                        double ratio = (double)(printWidth) / image.Width;
                        xXPos = GetLeftPrintPosition(image.Width * ratio, printAlign);
                        printDoc.Graphics.DrawImage(image, (int)xXPos, (int)m_top, (int)printWidth, (int)Math.Floor(image.Height * ratio));

                        if (m_maxlineheight < image.Height * ratio) //if the height of the last image is higher 
                        {
                            m_maxlineheight = image.Height * ratio;
                        }
                    }
                }
                else if (printContentType == "<content/>" && (printContent == null || printContent.Length == 0))
                {
                    // Empty content draws nothing but reserves the height of one "X" in this font,
                    // so the layout keeps a blank line.
                    printContent = "X";
                    System.Drawing.Font f = new System.Drawing.Font(printFontFamily, (float)fontSize, fontBold == 1 ? FontStyle.Bold : FontStyle.Regular);
                    SizeF measure = new SizeF();
                    measure = printDoc.Graphics.MeasureString(printContent, f, (int)printWidth);

                    if (m_maxlineheight < (int)measure.Height)
                    {
                        m_maxlineheight = (int)measure.Height;
                    }
                }
                else if (printContentType == "<content/>")
                {
                    printContent = ReplacePrintTags(printContent);
                    System.Drawing.Font f = new System.Drawing.Font(printFontFamily, (float)fontSize, fontBold == 1 ? FontStyle.Bold : FontStyle.Regular);

                    SizeF measure = new SizeF();
                    // Text is wrapped to the entry width; the measured width, not the entry width,
                    // drives alignment.
                    measure = printDoc.Graphics.MeasureString(printContent, f, (int)printWidth);
                    xXPos = GetLeftPrintPosition(measure.Width, printAlign);

                    var drawArea = new PointF((int)xXPos, (int)m_top);
                    printDoc.Graphics.DrawString(printContent, f, new SolidBrush(System.Drawing.ColorTranslator.FromHtml(foreColor)), new RectangleF(drawArea, measure), StringFormat.GenericTypographic);
                    if (m_maxlineheight < (int)measure.Height)
                    {
                        m_maxlineheight = (int)measure.Height;
                    }
                }
                else if (printContentType == "<td/>")  //this results into a side by side columns on PDF
                {
                    printContent = ReplacePrintTags(printContent);
                    System.Drawing.Font f = new System.Drawing.Font(printFontFamily, (float)fontSize, fontBold == 1 ? FontStyle.Bold : FontStyle.Regular);
                    SizeF measure = new SizeF();
                    measure = printDoc.Graphics.MeasureString(printContent, f, (int)printWidth);


                    // Aligned within its own column, after which the column offset grows by the
                    // column width so the next cell on the same line starts to its right.
                    xXPos = GetLeftPrintPosition(measure.Width, printAlign, (int)printWidth);

                    m_previouscolumnswidth += (int)printWidth;

                    var drawArea = new PointF((int)xXPos, (int)m_top);
                    printDoc.Graphics.DrawString(printContent, f, new SolidBrush(System.Drawing.ColorTranslator.FromHtml(foreColor)), new RectangleF(drawArea, measure), StringFormat.GenericTypographic);


                    if (m_maxlineheight < (int)measure.Height)
                    {
                        m_maxlineheight = (int)measure.Height;
                    }
                }
                else if (printContentType == "<hr/>")
                {
                    // The rule sits half a line space below the cursor, with the font size used as
                    // pen thickness. That half space plus the thickness counts toward the line
                    // height.
                    m_top = m_top + (GlobalVars.Setting.LineSpace / 2);
                    xXPos = GetLeftPrintPosition(printWidth, printAlign);
                    Pen pen = new Pen(System.Drawing.ColorTranslator.FromHtml(foreColor), (int)fontSize);
                    printDoc.Graphics.DrawLine(pen, new Point((int)xXPos, (int)m_top), new Point((int)(xXPos + Math.Floor(printWidth)), (int)m_top));
                    if (m_maxlineheight < (GlobalVars.Setting.LineSpace / 2) + (int)fontSize)
                    {
                        m_maxlineheight = (GlobalVars.Setting.LineSpace / 2) + (int)fontSize;
                    }
                }
                else if (printContentType == "<qr/>")
                {
                    xXPos = GetLeftPrintPosition(printWidth, printAlign);
                    DrawRKSVQR(printDoc, (int)xXPos, printWidth);
                    // Subtracting the current line height and spacing here offsets the shared
                    // advance at the end of the method.
                    m_top = (int)(m_top - m_maxlineheight - GlobalVars.Setting.LineSpace);
                }

            }
            // Example: top 100, tallest block 18.6 and line spacing 4 give a new top of 122 after
            // truncation to a whole number.
            m_top = (int)(m_top + m_maxlineheight + GlobalVars.Setting.LineSpace);
            m_currentline = lineNumber;
        }

        /// <summary>
        /// Unpacks a PrintSettings entry into the full overload, turning Bold into 1 or 0.
        /// </summary>
        private void DrawOnPrintDocument(PrintPageEventArgs printDoc, PrintSettings printSetting)
        {

            DrawOnPrintDocument(printDoc, printSetting.Type, printSetting.Width, printSetting.Align, printSetting.Line, printSetting.Column, printSetting.FontFamily, printSetting.FontSize, (printSetting.Bold ? 1 : 0), printSetting.ForeColor, printSetting.BackColor, printSetting.Content);

        }
        #endregion
    }
}
