/*
 * Renders the short printouts of Printing that are not receipts: the fiscal signature QR block on
 * a receipt, voucher barcodes, free-text messages, table-ordering QR slips, loss lists and the
 * stock list. The public entry points store values through AddStringToKnow and reset m_pageCount.
 * They then either hand a job to the print server or call Print on a System.Drawing PrintDocument.
 * The PrintPage handlers here reset the shared per-page fields and draw the cached layout sections
 * in order. Every draw step reads and advances the vertical cursor m_top, which is shared instance
 * state along with m_pageCount, m_printablearea and the cached layout lists, so two prints running
 * at once on one instance would overwrite each other's cursor.
 */
using System;
using System.Linq;
using System.Data;
using System.Threading.Tasks;
using System.Drawing;
using System.Drawing.Printing;
using privitix.classes;
using privitix.classes.entity;
using Privitix.Languages;

namespace privitix.classes
{
    partial class Printing
    {

        /// <summary>
        /// Draws the signature QR code at (Left, m_top) as a Width by Width square, with a text
        /// block beside or below it. When no printable signature exists, it instead draws a
        /// right-aligned error text for invoices with a non-zero payment total. In every path that
        /// does not throw, m_top ends at least Width lower. m_qrIsPrinted is set when either the
        /// code or the error text is drawn.
        /// </summary>
        private void DrawRKSVQR(PrintPageEventArgs printDoc, double Left, double Width)
        {
            try
            {
                // Both columns are tested for DBNull first because Convert.ToInt64 and the QR
                // writer need real values; a missing signature or state falls through to the
                // error-text check below.
                if ((GlobalVars.Setting.PrintQR) && (!Convert.IsDBNull(m_drheader["RKSVSignature"])) && (!Convert.IsDBNull(m_drheader["ftState"])))
                {


                    // The modulo keeps the lowest four bits of the state: 24 gives 24 % 16 = 8 and
                    // takes this branch as offline, 32 gives 0, while 17 gives 1 and falls through
                    // to the error-text check.
                    if ((Convert.ToInt64(m_drheader["ftState"])) % 16 == 0 || Convert.ToInt64(m_drheader["ftState"]) % 16 == 8) //Transaction finished or TransactionFinishedOffline
                    {
                        ZXing.BarcodeWriter codewriter = new ZXing.BarcodeWriter();
                        codewriter.Format = ZXing.BarcodeFormat.QR_CODE;

                        // Height and width both equal Width so the generated code is square like
                        // the area it is drawn into.
                        codewriter.Options.Height = (int)Width;
                        codewriter.Options.Width = (int)Width;

                        Bitmap bm = codewriter.Write(m_drheader["RKSVSignature"].ToString());
                        printDoc.Graphics.DrawImage(bm, (int)Left, (int)m_top, (int)Width, (int)Width);


                        SizeF sizeF = new SizeF();
                        // Three lines of text: the register id from settings, then the invoice
                        // number and receipt moment, which ReplaceValue resolves from their tags.
                        string BonText = "Kassa-ID:" + GlobalVars.Setting.PosIdentificationNr + "\nFT-Nr:" + ReplaceValue("<FT_InvoiceNr/>") + "\nFT-Datum:" + ReplaceValue("<FT_RecieptMoment/>");
                        if (Convert.ToInt64(m_drheader["ftState"]) % 16 == 8) //TransactionFinishedOffline
                        {
                            BonText += "\n" + Resources.RKSV_SUBSEQUENT_ENTRY_DONE_DESCRIPTION;
                        }
                        Font font = new Font(GlobalVars.Setting.PrintFontName, 7, GlobalVars.Setting.FiskalTrustPrintBold ? FontStyle.Bold : FontStyle.Regular);
                        // The measuring width is the space left to the right of the code
                        // (m_printablearea.Width - Left - Width), so the text wraps to fit beside
                        // it.
                        sizeF = printDoc.Graphics.MeasureString(BonText, font, Convert.ToInt32((m_printablearea.Width - Left - Width)));  //All with Down-Shift

                        // m_top is raised by 15 only while the text position is built, so the text
                        // starts 15 below the top edge of the code; the -15 after the check
                        // restores the cursor.
                        m_top += 15;  //Down Shift Must be bigger
                        PointF pointF = new PointF((float)(Left + Width), (int)m_top);
                        // When 102 units or fewer remain right of the code, the text moves under
                        // it. Example: Left 10, Width 150 and a printable width of 250 give X 160,
                        // and 262 > 250. The text is then placed at x 10, y m_top + 150, and the
                        // cursor gains the text height plus LineSpace.
                        if ((pointF.X + 102) > m_printablearea.Width)
                        {
                            pointF = new PointF((float)Left, (float)(m_top + Width));
                            m_top += sizeF.Height + GlobalVars.Setting.LineSpace;
                        }
                        m_top -= 15;

                        printDoc.Graphics.DrawString(BonText, font, new SolidBrush(System.Drawing.Color.Black), new RectangleF(pointF, sizeF), StringFormat.GenericTypographic);

                        // Moves the cursor below the code itself.
                        m_top += Width;
                        m_qrIsPrinted = true;
                        // Returning here keeps the error-text branch below from also running.
                        return;
                    }
                }

                // Reached when printing QR is off, the signature or state is null, or the state is
                // not a finished one. The error text is drawn only when the payment total for
                // ID_InvoiceContact is non-zero, so zero-amount invoices get no text here.
                if ((GlobalVars.Setting.PrintQR) && (GlobalVars.SQLCommand.InvoicePaymentTotal(Convert.ToInt32(m_drheader["ID_InvoiceContact"])) != decimal.Zero))
                {
                    // Resetting m_currentline and adding a line space starts the error text on a
                    // fresh line.
                    m_currentline = 0; m_top += GlobalVars.Setting.LineSpace;
                    string BonText = Resources.Error_NoSign;
                    Font font = new Font(GlobalVars.Setting.PrintFontName, GlobalVars.Setting.PrintFontSize, FontStyle.Bold);
                    SizeF sizeF = new SizeF();
                    sizeF = printDoc.Graphics.MeasureString(BonText, font, (int)Width);  //All with Down-Shift

                    // The text is measured within Width, and its x is taken from
                    // GetLeftPrintPosition with right alignment.
                    float pp = GetLeftPrintPosition(sizeF.Width, "right");
                    PointF pointF = new PointF(pp, (int)m_top);
                    printDoc.Graphics.DrawString(BonText, font, new SolidBrush(System.Drawing.Color.Black), new RectangleF(pointF, sizeF), StringFormat.GenericTypographic);

                    m_top += Width;

                    m_qrIsPrinted = true;
                }
                else
                {
                    // Even with nothing drawn, the cursor advances by Width, so the space for the
                    // code stays blank; this also happens when PrintQR is off.
                    m_top += Width;
                }

            }
            catch (Exception e)
            {
                Log.LogError(e, "Printing.DrawRKSVQR", true);
            }
        }

        /// <summary>
        /// Draws VoucherCode at (Left, m_top) as a Width-square image: a QR code when
        /// VoucherPrintFormat is "QR", or an EAN-8 barcode when it is "EAN". Any other format, or
        /// an empty code, draws nothing and leaves m_top unchanged. After drawing, the cursor ends
        /// Width lower, plus LineSpace when 102 units or fewer remain right of the image, since the
        /// empty SizeF adds zero height there.
        /// </summary>
        private void DrawVoucherQR(PrintPageEventArgs printDoc, double Left, double Width, string VoucherCode)
        {
            try
            {
                if (!string.IsNullOrEmpty(VoucherCode) && (GlobalVars.Setting.VoucherPrintFormat == "QR"))
                {
                    ZXing.BarcodeWriter codewriter = new ZXing.BarcodeWriter();
                    codewriter.Format = ZXing.BarcodeFormat.QR_CODE;

                    codewriter.Options.Height = (int)Width;
                    codewriter.Options.Width = (int)Width;

                    Bitmap bm = codewriter.Write(VoucherCode);
                    printDoc.Graphics.DrawImage(bm, (int)Left, (int)m_top, (int)Width, (int)Width);

                    SizeF sizeF = new SizeF();
                    m_top += 15;  //Down Shift Must be bigger
                    PointF pointF = new PointF((float)(Left + Width), (int)m_top);
                    if ((pointF.X + 102) > m_printablearea.Width)
                    {
                        pointF = new PointF((float)Left, (float)(m_top + Width));
                        m_top += sizeF.Height + GlobalVars.Setting.LineSpace;
                    }
                    m_top -= 15;

                    m_top += Width;
                }
                else if (!string.IsNullOrEmpty(VoucherCode) && (GlobalVars.Setting.VoucherPrintFormat == "EAN"))
                {
                    ZXing.BarcodeWriter codewriter = new ZXing.BarcodeWriter();

                    // EAN-8 encodes only a short digit string; a code it cannot encode makes Write
                    // throw, and the catch below logs it without drawing.
                    codewriter.Format = ZXing.BarcodeFormat.EAN_8;
                    // The barcode is stretched into the same square as the QR code.
                    codewriter.Options.Height = (int)Width;
                    codewriter.Options.Width = (int)Width;

                    Bitmap bm = codewriter.Write(VoucherCode);
                    printDoc.Graphics.DrawImage(bm, (int)Left, (int)m_top, (int)Width, (int)Width);

                    SizeF sizeF = new SizeF();
                    m_top += 15;  //Down Shift Must be bigger
                    PointF pointF = new PointF((float)(Left + Width), (int)m_top);
                    if ((pointF.X + 102) > m_printablearea.Width)
                    {
                        pointF = new PointF((float)Left, (float)(m_top + Width));
                        m_top += sizeF.Height + GlobalVars.Setting.LineSpace;
                    }
                    m_top -= 15;

                    m_top += Width;
                }
            }
            catch (Exception e)
            {
                Log.LogError(e, "Printing.DrawRKSVQR", true);
            }

        }

        /// <summary>
        /// Clears the message-busy flag m_printinigmessage.
        /// </summary>
        private void PrintingMessageFinished()
        {
            m_printinigmessage = false;
        }

        /// <summary>
        /// Prints Message on each printer in the semicolon-separated PrinterName, through the print
        /// server when one exists, otherwise locally via m_printmessage. The message is stored
        /// under the key Message before any job, so both the server job's StringToKnowList and the
        /// local page handler can read it.
        /// </summary>
        public async Task PrintMessageAsync(string Message, string PrinterName = null)
        {
            m_printmessage.DocumentName = "Nachricht an " + PrinterName;
            AddStringToKnow("Message", Message);
            // Reset before printing because each PrintPage increments it and stops drawing at
            // MAX_PAGES.
            m_pageCount = 0;
            if (GlobalVars.Setting.PrintServerExists)
            {
                bool printedOnPrintserver = false;
                // Null falls back to the configured printer; an empty string is kept and splits
                // into one empty name.
                if (PrinterName == null)
                {
                    PrinterName = GlobalVars.Setting.PrinterName;
                }
                string[] printerNames = PrinterName.Split(';');
                foreach (var cp in printerNames)
                {
                    // The shared _printJob is refilled for each printer, with invoice id 0 and one
                    // copy, then sent.
                    _printJob.Settings.InvoiceId = 0;
                    _printJob.Settings.PosNr = GlobalVars.Setting.POSNR;
                    _printJob.Settings.PrinterName = cp;
                    _printJob.Settings.LastBonNumber = GlobalVars.Billing.LastBonNumber;
                    _printJob.Settings.StringToKnowList = StringsToKnow;
                    _printJob.Settings.RunOffline = GlobalVars.WebTransfer.RunOffline;
                    _printJob.Settings.UserName = GlobalVars.Setting.DatabaseUser;
                    _printJob.Settings.VoucherProductId = GlobalVars.Setting.VoucherProductId;
                    _printJob.Settings.Compact = false;
                    _printJob.Settings.Title = string.IsNullOrEmpty(m_tabledesc) ? "" : " " + m_tabledesc;
                    _printJob.Settings.Copies = 1;
                    _printJob.Settings.PrintType = PrintSettings.PrintType.Nachricht;
                    _printJob.Data = new PrintData();
                    printedOnPrintserver = await SendToPrintServerAsync();
                    // Stops at the first failed send. printedOnPrintserver then stays false and
                    // the code falls through to local printing of the whole list, including names
                    // already sent to the server.
                    if (!printedOnPrintserver)
                    {
                        break;
                    }
                }
                if (printedOnPrintserver)
                {
                    return;
                }
            }

            // The layout list is loaded once and kept for later messages.
            if (m_messageprintsettings == null)
            {
                m_messageprintsettings = LoadPrintSettingList(PrintSettings.PrintType.Nachricht);
            }

            if (!String.IsNullOrEmpty(PrinterName))
            {
                // Each listed printer is tried in turn; names that PrinterSettings reports as not
                // valid are skipped without an error.
                foreach (var cp in PrinterName.Split(';'))
                {
                    m_printmessage.PrinterSettings.PrinterName = cp;
                    if (m_printmessage.PrinterSettings.IsValid)
                    {
                        m_printmessage.Print();
                    }
                }
            }
            else if (GlobalVars.Setting.PrinterName.Length > 0)
            {
                // Only reached when no name was passed and no print server exists; the configured
                // printer is used if its name is non-empty.
                m_printmessage.PrinterSettings.PrinterName = GlobalVars.Setting.PrinterName;

                if (m_printmessage.PrinterSettings.IsValid)
                {
                    m_printmessage.Print();
                }
            }
        }

        /// <summary>
        /// Prints a slip for table TableKey with the same server-first, then local flow as
        /// PrintMessageAsync, using m_printOpenTable and the OpenTable layout when printing
        /// locally.
        /// </summary>
        public async Task PrintOpenTableAsync(string TableKey, string PrinterName = null)
        {
            m_printOpenTable.DocumentName = "Tisch öffnen " + PrinterName;
            // Both keys hold TableOrderUrl followed by the key; the page handler reads QR back to
            // build the code.
            AddStringToKnow("QR", GlobalVars.Setting.TableOrderUrl + TableKey);
            AddStringToKnow("TableOrderUrl", GlobalVars.Setting.TableOrderUrl + TableKey);

            m_pageCount = 0;
            if (GlobalVars.Setting.PrintServerExists)
            {
                bool printedOnPrintserver = false;
                if (PrinterName == null)
                {
                    PrinterName = GlobalVars.Setting.PrinterName;
                }
                string[] printerNames = PrinterName.Split(';');
                foreach (var cp in printerNames)
                {
                    _printJob.Settings.InvoiceId = 0;
                    _printJob.Settings.PosNr = GlobalVars.Setting.POSNR;
                    _printJob.Settings.PrinterName = cp;
                    _printJob.Settings.LastBonNumber = GlobalVars.Billing.LastBonNumber;
                    _printJob.Settings.StringToKnowList = StringsToKnow;
                    _printJob.Settings.RunOffline = GlobalVars.WebTransfer.RunOffline;
                    _printJob.Settings.UserName = GlobalVars.Setting.DatabaseUser;
                    _printJob.Settings.VoucherProductId = GlobalVars.Setting.VoucherProductId;
                    _printJob.Settings.Compact = false;
                    _printJob.Settings.Title = string.IsNullOrEmpty(m_tabledesc) ? "" : " " + m_tabledesc;
                    _printJob.Settings.Copies = 1;
                    _printJob.Settings.PrintType = PrintSettings.PrintType.Nachricht;
                    _printJob.Data = new PrintData();
                    printedOnPrintserver = await SendToPrintServerAsync();
                    if (!printedOnPrintserver)
                    {
                        break;
                    }
                }
                if (printedOnPrintserver)
                {
                    return;
                }
            }

            // The OpenTable layout list is loaded once and kept for later slips.
            if (m_openTablePrintSettings == null)
            {
                m_openTablePrintSettings = LoadPrintSettingList(PrintSettings.PrintType.OpenTable);
            }

            if (!String.IsNullOrEmpty(PrinterName))
            {
                foreach (var cp in PrinterName.Split(';'))
                {
                    m_printOpenTable.PrinterSettings.PrinterName = cp;
                    if (m_printOpenTable.PrinterSettings.IsValid)
                    {
                        m_printOpenTable.Print();
                    }
                }
            }
            else if (GlobalVars.Setting.PrinterName.Length > 0)
            {
                m_printOpenTable.PrinterSettings.PrinterName = GlobalVars.Setting.PrinterName;

                if (m_printOpenTable.PrinterSettings.IsValid)
                {
                    m_printOpenTable.Print();
                }
            }
        }

        /// <summary>
        /// Draws one message page. It clears the receipt fields and counts the page. When a layout
        /// exists and the page limit is not reached, it draws the Header, Details and Footer
        /// entries, each sorted by line, then by column.
        /// </summary>
        private void m_printmessage_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            // Detail and header rows are nulled so no data from an earlier print is left in the
            // shared fields while the message layout draws.
            m_currentline = 0;
            m_dtdetails = null;
            m_drheader = null;
            m_drdetails = null;
            m_total = 0;
            m_nettotal = 0;
            m_pageCount++;
            m_printtype = PrintSettings.PrintType.Rechnung;

            // m_pageCount is already incremented, so the first page draws only if MAX_PAGES is
            // above 1. HasMorePages is never set, so Print ends after this one page.
            if ((m_messageprintsettings != null) && (m_pageCount < MAX_PAGES))
            {
                m_printablearea = PrintableArea(e.PageSettings);
                // The cursor restarts at the configured top margin on each page.
                m_top = GlobalVars.Setting.PrintTop;

                foreach (PrintSettings ps in m_messageprintsettings.Where(q => q.Section == PrintSettings.PrintSection.Header).OrderBy(l => l.Line).ThenBy(c => c.Column).ToList())
                {
                    DrawOnPrintDocument(e, ps);
                }

                foreach (PrintSettings ps in m_messageprintsettings.Where(q => q.Section == PrintSettings.PrintSection.Details).OrderBy(l => l.Line).ThenBy(c => c.Column).ToList())
                {
                    DrawOnPrintDocument(e, ps);
                }

                foreach (PrintSettings ps in m_messageprintsettings.Where(q => q.Section == PrintSettings.PrintSection.Footer).OrderBy(l => l.Line).ThenBy(c => c.Column).ToList())
                {
                    DrawOnPrintDocument(e, ps);
                }
            }
        }

        /// <summary>
        /// Open-table page: header and details, a horizontal rule, a QR code for the stored QR
        /// string, then the footer. The code is half the printable width wide and sits at the left
        /// margin.
        /// </summary>
        private void m_printOpenTable_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            m_currentline = 0;
            m_dtdetails = null;
            m_drheader = null;
            m_drdetails = null;
            m_total = 0;
            m_nettotal = 0;
            m_pageCount++;
            m_printtype = PrintSettings.PrintType.OpenTable;

            if ((m_openTablePrintSettings != null) && (m_pageCount < MAX_PAGES))
            {
                m_printablearea = PrintableArea(e.PageSettings);
                m_top = GlobalVars.Setting.PrintTop;
                int lineNumber = 0;
                int left = e.MarginBounds.Left;

                // Any error on this page is logged, and the rest of the page is skipped.
                try
                {
                    foreach (PrintSettings ps in m_openTablePrintSettings.FindAll(m => m.Section == PrintSettings.PrintSection.Header).OrderBy(l => l.Line).ThenBy(c => c.Column).ToList())
                    {
                        DrawOnPrintDocument(e, ps);
                    }

                    foreach (PrintSettings ps in m_openTablePrintSettings.FindAll(m => m.Section == PrintSettings.PrintSection.Details).OrderBy(l => l.Line).ThenBy(c => c.Column).ToList())
                    {
                        DrawOnPrintDocument(e, ps);
                    }

                    lineNumber++;
                    DrawOnPrintDocument(e, "<hr/>", 100d, "left", lineNumber, 1, null, 1, 0, "#000000", "#ffffff", "");
                    m_top += GlobalVars.Setting.LineSpace;
                    double width = m_printablearea.Width;
                    // Example: a printable width of 280 gives a code 140 units square.
                    width = width * 0.5;
                    // The code sits at the page's MarginBounds left edge, not at a layout column.
                    var QRLeft = left;
                    m_top += GlobalVars.Setting.LineSpace;
                    e.Graphics.DrawImage(QRImage(GetStringToKnow("QR"), width), QRLeft, (int)m_top, (int)width, (int)width);
                    foreach (PrintSettings ps in m_openTablePrintSettings.FindAll(m => m.Section == PrintSettings.PrintSection.Footer).OrderBy(l => l.Line).ThenBy(c => c.Column).ToList())
                    {
                        DrawOnPrintDocument(e, ps);
                    }
                }
                catch (Exception ex)
                {
                    Log.LogError(ex, "Printing.m_printOpenTable_PrintPage", true);
                }

            }
        }

        /// <summary>
        /// Exposes the loss PrintDocument so callers can reach it directly.
        /// </summary>
        public System.Drawing.Printing.PrintDocument Loss
        {
            get
            {
                return m_printloss;
            }
        }

        /// <summary>
        /// Marks loss printing as busy and runs PrintLoss on a thread-pool thread via the
        /// delegate's BeginInvoke, returning at once. No callback is passed, so completion is not
        /// reported here.
        /// </summary>
        public void PrintLossAsynchronous(string PrinterName)
        {
            m_printingloss = true;
            PrintLossDelegate psd = new PrintLossDelegate(PrintLoss);
            psd.BeginInvoke(PrinterName, null, null);
        }

        private void PrintingLossFinished()
        {
            m_printingloss = false;
        }

        /// <summary>
        /// Prints the loss list to one printer. m_dtdetails must be filled before this call,
        /// because the page handler reads its columns and rows.
        /// </summary>
        public void PrintLoss(string PrinterName)
        {
            m_pageCount = 0;
            if (m_lossprintsettings == null)
            {
                // Loaded once as a DataTable of layout rows for the Schwund type, then reused.
                m_lossprintsettings = LoadPrintSettings(PrintSettings.PrintType.Schwund);
            }
            m_printloss.DocumentName = "Schwund";
            // The loss page handler does not reset m_top, so it is set here before Print.
            m_top = GlobalVars.Setting.PrintTop;

            m_printloss.PrinterSettings.PrinterName = PrinterName;
            // An unknown printer name prints nothing and raises no error.
            if (m_printloss.PrinterSettings.IsValid)
            {
                m_printloss.Print();
            }
        }

        /// <summary>
        /// Draws the loss list from the DataTable layout: section 10, section 25, section 30 once
        /// per detail row, then section 70. Each layout row is passed to DrawOnPrintDocument field
        /// by field.
        /// </summary>
        private void m_prntLoss_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            m_currentline = 0;
            m_drheader = null;
            m_drdetails = null;
            m_total = 0;
            m_nettotal = 0;
            m_printtype = PrintSettings.PrintType.Schwund;
            m_pageCount++;

            if ((m_lossprintsettings != null) && (m_pageCount < MAX_PAGES))
            {
                m_printablearea = PrintableArea(e.PageSettings);

                // After the first rename the old names no longer exist, so later pages skip these
                // steps.
                if (m_dtdetails.Columns.Contains("cnt"))
                {
                    m_dtdetails.Columns["cnt"].ColumnName = "Pieces";  //rename column for compatibility issues with format CS-Style
                }
                if (m_dtdetails.Columns.Contains("total"))
                {
                    m_dtdetails.Columns["total"].ColumnName = "spprice";   //rename column for compatibility issues with format CS-Style
                }
                // Select with only a filter returns rows in the table's default order, not sorted
                // by line or column.
                DataRow[] em = m_lossprintsettings.Select("ID_PrintSection=10");
                for (int i = 0; i < em.Length; i++)
                {
                    DrawOnPrintDocument(e, em[i]["ID_PrintContentType"].ToString(), Convert.ToDouble(em[i]["ContentWidth"]), em[i]["ID_PrintAlign"].ToString(), Convert.ToInt32(em[i]["LineNumber"]), Convert.ToInt32(em[i]["ColumnNumber"]), em[i]["FontFamily"].ToString(), Convert.ToDouble(em[i]["FontSize"]), Convert.ToInt32(em[i]["FontBold"]), em[i]["ForeColor"].ToString(), em[i]["BackColor"].ToString(), em[i]["PrintContent"].ToString());
                }

                em = m_lossprintsettings.Select("ID_PrintSection=25");
                for (int i = 0; i < em.Length; i++)
                {
                    DrawOnPrintDocument(e, em[i]["ID_PrintContentType"].ToString(), Convert.ToDouble(em[i]["ContentWidth"]), em[i]["ID_PrintAlign"].ToString(), Convert.ToInt32(em[i]["LineNumber"]), Convert.ToInt32(em[i]["ColumnNumber"]), em[i]["FontFamily"].ToString(), Convert.ToDouble(em[i]["FontSize"]), Convert.ToInt32(em[i]["FontBold"]), em[i]["ForeColor"].ToString(), em[i]["BackColor"].ToString(), em[i]["PrintContent"].ToString());
                }

                em = m_lossprintsettings.Select("ID_PrintSection=30");
                // For each detail row, m_currentline is reset and m_drdetails points to that row,
                // so the section-30 entries draw its values; an empty table draws no detail lines.
                for (int i = 0; i < m_dtdetails.Rows.Count; i++)
                {
                    m_currentline = 0;
                    m_drdetails = m_dtdetails.Rows[i];

                    for (int w = 0; w < em.Length; w++)
                    {
                        DrawOnPrintDocument(e, em[w]["ID_PrintContentType"].ToString(), Convert.ToDouble(em[w]["ContentWidth"]), em[w]["ID_PrintAlign"].ToString(), Convert.ToInt32(em[w]["LineNumber"]), Convert.ToInt32(em[w]["ColumnNumber"]), em[w]["FontFamily"].ToString(), Convert.ToDouble(em[w]["FontSize"]), Convert.ToInt32(em[w]["FontBold"]), em[w]["ForeColor"].ToString(), em[w]["BackColor"].ToString(), em[w]["PrintContent"].ToString());
                    }
                }

                em = m_lossprintsettings.Select("ID_PrintSection=70");
                for (int i = 0; i < em.Length; i++)
                {
                    // m_currentline is reset before every footer entry.
                    m_currentline = 0;
                    DrawOnPrintDocument(e, em[i]["ID_PrintContentType"].ToString(), Convert.ToDouble(em[i]["ContentWidth"]), em[i]["ID_PrintAlign"].ToString(), Convert.ToInt32(em[i]["LineNumber"]), Convert.ToInt32(em[i]["ColumnNumber"]), em[i]["FontFamily"].ToString(), Convert.ToDouble(em[i]["FontSize"]), Convert.ToInt32(em[i]["FontBold"]), em[i]["ForeColor"].ToString(), em[i]["BackColor"].ToString(), em[i]["PrintContent"].ToString());
                }
            }
        }

        /// <summary>
        /// Sets m_printingloss and runs PrintStock on a thread-pool thread via BeginInvoke,
        /// returning at once.
        /// </summary>
        public void PrintStockAsynchronous(string PrinterName)
        {
            m_printingloss = true;
            PrintStockDelegate psd = new PrintStockDelegate(PrintStock);
            psd.BeginInvoke(PrinterName, null, null);
        }

        /// <summary>
        /// Clears m_printing.
        /// </summary>
        private void PrintingStockFinished()
        {
            m_printing = false;
        }

        /// <summary>
        /// Prints the stock list to one printer using m_printstock.
        /// </summary>
        public void PrintStock(string PrinterName)
        {
            // Set first because it is passed to LoadPrintSettings below.
            m_printtype = PrintSettings.PrintType.Lager;

            m_pageCount = 0;
            // m_printdocsettings is loaded only while null, so a list it already holds is reused
            // as is.
            if (m_printdocsettings == null)
            {
                m_printdocsettings = LoadPrintSettings(m_printtype);
            }
            m_printstock.DocumentName = "Lager";
            // The stock page starts at the configured top margin, so the cursor is set before
            // Print.
            m_top = GlobalVars.Setting.PrintTop;

            m_printstock.PrinterSettings.PrinterName = PrinterName;

            if (m_printstock.PrinterSettings.IsValid)
            {
                m_printstock.Print();
            }
        }
    }
}
