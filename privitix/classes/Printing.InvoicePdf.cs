/*
 * Builds and outputs several documents: a coin and banknote slip and a cash-transfer slip drawn by
 * PrintPage handlers onto System.Drawing print jobs, and an invoice PDF built with PDFsharp from
 * configurable layout sections and then emailed. Every entry point works through shared instance
 * fields (m_top, m_currentline, m_drheader, m_drdetails, m_dtdetails, m_total and others). Each
 * one resets these fields before drawing and sets them before each draw call, so two jobs running
 * at once on one instance share the same state. For email, EmailInvoicePDF calls CreateInvoicePDF,
 * then PdfAttachmentFromPdfDocument, then UtilMail. EmailInvoiceAsyc instead asks a web API to
 * send the invoice. The asynchronous print methods run their synchronous versions through delegate
 * BeginInvoke.
 */
using System;
using System.Windows.Forms;
using privitix.classes.entity;
using vallania.classes.entity;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System.Data;
using System.Drawing.Printing;
using System.Drawing;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Runtime.Remoting.Lifetime;
using System.IO;
using System.Drawing.Imaging;
using System.Net.Http;

namespace privitix.classes
{
    partial class Printing
    {
        /// <summary>
        /// PrintPage handler for the coin slip. It draws a fixed header, then one row per detail
        /// record that has an Amount. Each coin category ends with a subtotal. After that come a
        /// grand total, a signature line and a QR image. The handler never sets HasMorePages, so
        /// the job has exactly one page.
        /// </summary>
        void m_prntCoins_PrintPage(object sender, PrintPageEventArgs e)
        {
            try
            {
                // Clears the shared drawing state left by an earlier job, because these fields
                // outlive a single print.
                m_currentline = 0;
                m_drheader = null;
                m_drdetails = null;
                m_total = 0;
                m_nettotal = 0;
                m_pageCount++;
                // coinTotal holds the running sum of the current category and goes back to 0 after
                // each subtotal. m_total holds the sum across all categories.
                decimal coinTotal = 0;
                string strCoinCategory = "";
                m_printtype = PrintSettings.PrintType.Schwund;


                int FontSizeStat = GlobalVars.Setting.PrintStatFontSize;
                int startAtXaxis = e.MarginBounds.Left;
                int startAtYaxis = e.MarginBounds.Top;
                m_printablearea = PrintableArea(e.PageSettings);
                DrawOnPrintDocument(e, "<content/>", 100, "left", 1, 1, null, GlobalVars.Setting.HeaderFontSize, 1, "#000000", "#ffffff", "Abfuhrbeleg " + GlobalVars.Setting.RestaurantDesc);
                DrawOnPrintDocument(e, "<content/>", 100, "left", 2, 1, null, GlobalVars.Setting.HeaderFontSize, 1, "#000000", "#ffffff", DateTime.Now.ToString("dd.MM.yyyy HH:mm"));
                DrawOnPrintDocument(e, "<content/>", 100, "left", 3, 1, null, GlobalVars.Setting.HeaderFontSize, 1, "#000000", "#ffffff", "EWS-Nummer:");
                DrawOnPrintDocument(e, "<content/>", 100, "left", 4, 1, null, GlobalVars.Setting.HeaderFontSize, 1, "#000000", "#ffffff", GetStringToKnow("EWS"));
                DrawOnPrintDocument(e, "<content/>", 100, "left", 5, 1, null, GlobalVars.Setting.HeaderFontSize, 1, "#000000", "#ffffff", "GSA-Kundennummer:");
                DrawOnPrintDocument(e, "<content/>", 100, "left", 6, 1, null, GlobalVars.Setting.HeaderFontSize, 1, "#000000", "#ffffff", GlobalVars.Setting.GSACustomerNumber);
                DrawOnPrintDocument(e, "<content/>", 100, "left", 7, 1, null, GlobalVars.Setting.HeaderFontSize, 1, "#000000", "#ffffff", "Benutzer:");
                DrawOnPrintDocument(e, "<content/>", 100, "left", 8, 1, null, GlobalVars.Setting.HeaderFontSize, 1, "#000000", "#ffffff", GlobalVars.Setting.DatabaseUser);
                
                DrawOnPrintDocument(e, "<hr/>", 100, "left", 9, 1, null, 1, 0, "#000000", "#ffffff", "");
                DrawOnPrintDocument(e, "<td/>", 20, "right", 10, 1, null, GlobalVars.Setting.HeaderFontSize, 1, "#000000", "#ffffff", "Stk");
                DrawOnPrintDocument(e, "<td/>", 45, "right", 10, 2, null, GlobalVars.Setting.HeaderFontSize, 1, "#000000", "#ffffff", "Münze/Schein");
                DrawOnPrintDocument(e, "<td/>", 30, "right", 10, 3, null, GlobalVars.Setting.HeaderFontSize, 1, "#000000", "#ffffff", "Umsatz");
                int line = 11;
                for (int i = 0; i < m_dtdetails.Rows.Count; i++)
                {

                    DataRow dr = m_dtdetails.Rows[i];
                    // Takes the first row's category as the starting group, so the first
                    // comparison in the loop has something to compare against.
                    if (i == 0)
                    {
                        strCoinCategory = m_dtdetails.Rows[0]["CoinCategory"].ToString();
                    }
                    // Records with a DBNull Amount draw nothing and add nothing to the totals.
                    // They still count for the category-break check below.
                    if (!Convert.IsDBNull(dr["Amount"]))
                    {
                        line = line + 1;
                        DrawOnPrintDocument(e, "<td/>", 20, "right", line, m_dtdetails.Columns.Count - 1, null, FontSizeStat, 0, "#000000", "#ffffff", Convert.ToInt32(dr["Amount"]).ToString("#,##0"));
                        DrawOnPrintDocument(e, "<td/>", 45, "right", line, m_dtdetails.Columns.Count - 1, null, FontSizeStat, 0, "#000000", "#ffffff", dr["Description"].ToString());
                        DrawOnPrintDocument(e, "<td/>", 30, "right", line, m_dtdetails.Columns.Count, null, FontSizeStat, 0, "#000000", "#ffffff", Convert.ToDecimal(dr["Total"]).ToString("#,##0.00"));
                        line = line + 1;
                        DrawOnPrintDocument(e, "<hr/>", 100, "left", line, 1, null, 1, 0, "#000000", "#ffffff", "");
                        // Adds the row's Total to both the grand total and the category subtotal.
                        m_total += Convert.ToDecimal(dr["Total"]);
                        coinTotal += Convert.ToDecimal(dr["Total"]);
                    }
                    // A group ends on the last row or when the next row's category differs. The
                    // check for the last row comes first, so Rows[i + 1] is only read when it
                    // exists. Example: categories A, A, B close A at i = 1 and close B at i = 2.
                    if (i == m_dtdetails.Rows.Count - 1 || m_dtdetails.Rows[i + 1]["CoinCategory"].ToString() != strCoinCategory)
                    {
                        // Takes the category of the row that ends the group, so the subtotal label
                        // names the category being closed.
                        strCoinCategory = m_dtdetails.Rows[i]["CoinCategory"].ToString();
                        // A category whose rows summed to 0, or had no Amount at all, gets no
                        // subtotal line and uses no line.
                        if (coinTotal != 0)
                        {
                            DrawOnPrintDocument(e, "<td/>", 95, "right", 3, 3, null, GlobalVars.Setting.HeaderFontSize, 1, "#000000", "#ffffff", "Gesamt (" + strCoinCategory + "): " + coinTotal.ToString("#,##0.00"));
                            coinTotal = 0;
                            line++;
                        }
                        // Moves the tracked category on to the next group so the next comparison
                        // works against the new group.
                        if (i < m_dtdetails.Rows.Count - 1)
                            strCoinCategory = m_dtdetails.Rows[i + 1]["CoinCategory"].ToString();

                    }
                }
                // Grand total of all printed records across all categories.
                DrawOnPrintDocument(e, "<td/>", 95, "right", line, 3, null, GlobalVars.Setting.HeaderFontSize, 1, "#000000", "#ffffff", "Gesamt: " + m_total.ToString("#,##0.00"));
                line++;
                DrawOnPrintDocument(e, "<td/>", 95, "left", line, 3, null, GlobalVars.Setting.HeaderFontSize, 1, "#000000", "#ffffff", "Unterschrift");
                // Adds one LineSpace to the shared vertical cursor, which leaves room for the
                // signature above the rule.
                m_top = m_top + GlobalVars.Setting.LineSpace;
                line++;
                DrawOnPrintDocument(e, "<hr/>", 100, "left", line, 1, null, 1, 0, "#000000", "#ffffff", "");
                m_top = m_top + GlobalVars.Setting.LineSpace;

                // Makes the QR image half the printable width and centres it. Example: width 280
                // gives qrsize 140 and x = left margin + 70.
                double pagewith = m_printablearea.Width;
                double qrsize = pagewith * 0.5;
                double x = startAtXaxis + (m_printablearea.Width - qrsize) / 2;
                // Adds one more LineSpace so the image starts below the last rule.
                m_top = m_top + GlobalVars.Setting.LineSpace;

                // The QR payload comes from GetStringToKnow("QR"). The image is drawn square at
                // the current m_top.
                e.Graphics.DrawImage(QRImage(GetStringToKnow("QR"), qrsize), (int)x, (int)m_top, (int)qrsize, (int)qrsize);

            }
            catch (Exception ex)
            {
                // An exception is logged and swallowed, so the page ends where drawing stopped and
                // no error reaches the print job.
                Log.LogError(ex, "Printing.m_prntCoins_PrintPage", true);
            }
        }


        /// <summary>
        /// Exposes the cash-transfer PrintDocument so callers can reach the same instance that
        /// PrintCashTransfer configures.
        /// </summary>
        public PrintDocument CashTransfer
        {
            get { return m_printcashtransfer; }
        }
        /// <summary>
        /// Sets m_printing before it returns and runs PrintCashTransfer on a thread-pool thread.
        /// The caller does not wait for printing to finish.
        /// </summary>
        public void PrintCashTransferAsynchronous(string PrinterName)
        {
            m_printing = true;


            PrintCashTransferDelegate dlgt = new PrintCashTransferDelegate(PrintCashTransfer);
            dlgt.BeginInvoke(PrinterName, null, null);
        }
        /// <summary>
        /// Clears the flag set by the print methods. PrintCashTransfer itself never clears it.
        /// </summary>
        void PrintCashTransferFinished()
        {
            m_printing = false;
        }

        /// <summary>
        /// Resets the page counter and the top position, then names the target printer. Print runs
        /// only when PrinterSettings.IsValid is true. An unknown printer name prints nothing and
        /// raises no error.
        /// </summary>
        public void PrintCashTransfer(string PrinterName)
        {
            m_printing = true;

            m_pageCount = 1;
            m_printcashtransfer.DocumentName = "Cash Transfer";
            m_top = GlobalVars.Setting.PrintTop;
            m_printcashtransfer.PrinterSettings.PrinterName = PrinterName;
            if (m_printcashtransfer.PrinterSettings.IsValid)
            {
                m_printcashtransfer.Print();
            }
        }

        /// <summary>
        /// PrintPage handler for the cash-transfer slip. It draws a header, the from and to users,
        /// a note, the payment kind, the amount and a signature line. All values come from
        /// GetStringToKnow. The handler never sets HasMorePages, so the job is one page.
        /// </summary>
        void m_prntCashTransfer_PrintPage(object sender, PrintPageEventArgs e)
        {
            try
            {
                // Clears the totals and row references so nothing is left over from an earlier job
                // on this instance.
                m_pageCount++;
                m_currentline = 0;
                m_drheader = null;
                m_drdetails = null;
                m_total = 0;
                m_nettotal = 0;
                m_printtype = PrintSettings.PrintType.Schwund;


                int FontSizeStat = GlobalVars.Setting.PrintStatFontSize;
                int startAtXaxis = e.MarginBounds.Left;
                int startAtYaxis = e.MarginBounds.Top;
                m_printablearea = PrintableArea(e.PageSettings);
                DrawOnPrintDocument(e, "<content/>", 100, "left", 1, 1, null, GlobalVars.Setting.HeaderFontSize, 1, "#000000", "#ffffff", GlobalVars.Setting.RestaurantDesc + " Kassa: " + GlobalVars.Setting.POSNR.ToString());
                DrawOnPrintDocument(e, "<content/>", 100, "left", 3, 1, null, GlobalVars.Setting.HeaderFontSize, 0, "#000000", "#ffffff", "Geldtransfer:" + DateTime.Now.ToString("dd.MM.yyyy HH:mm"));
                DrawOnPrintDocument(e, "<content/>", 100, "left", 4, 1, null, GlobalVars.Setting.HeaderFontSize, 0, "#000000", "#ffffff", "Benutzer:" + GlobalVars.Setting.DatabaseUser);

                DrawOnPrintDocument(e, "<hr/>", 100, "left", 5, 1, null, 1, 0, "#000000", "#ffffff", "");
                // The line numbers here jump (60, 70, 80…). They are passed through unchanged as
                // the line argument of DrawOnPrintDocument.
                DrawOnPrintDocument(e, "<content/>", 100, "left", 60, 1, null, GlobalVars.Setting.HeaderFontSize, 0, "#000000", "#ffffff", "Von: " + GetStringToKnow("FromUser"));
                DrawOnPrintDocument(e, "<content/>", 100, "left", 70, 1, null, GlobalVars.Setting.HeaderFontSize, 0, "#000000", "#ffffff", "An: " + GetStringToKnow("ToUser"));
                DrawOnPrintDocument(e, "<hr/>", 100, "left", 80, 1, null, 1, 0, "#000000", "#ffffff", "");
                DrawOnPrintDocument(e, "<content/>", 100, "left", 85, 1, null, GlobalVars.Setting.HeaderFontSize, 0, "#000000", "#ffffff", "Anmerkung: " + GetStringToKnow("Note"));
                DrawOnPrintDocument(e, "<content/>", 100, "left", 86, 1, null, GlobalVars.Setting.HeaderFontSize, 0, "#000000", "#ffffff", "Art: " + GetStringToKnow("PaymentCategory"));
                DrawOnPrintDocument(e, "<hr/>", 100, "left", 80, 1, null, 1, 0, "#000000", "#ffffff", "");
                DrawOnPrintDocument(e, "<td/>", 45, "left", 90, 1, null, GlobalVars.Setting.HeaderFontSize, 1, "#000000", "#ffffff", "Betrag:");
                DrawOnPrintDocument(e, "<td/>", 45, "left", 90, 2, null, GlobalVars.Setting.HeaderFontSize, 1, "#000000", "#ffffff", GetStringToKnow("Amount"));
                DrawOnPrintDocument(e, "<hr/>", 100, "left", 100, 1, null, 1, 0, "#000000", "#ffffff", "");
                DrawOnPrintDocument(e, "<content/>", 100, "left", 110, 1, null, GlobalVars.Setting.HeaderFontSize, 0, "#000000", "#ffffff", "Unterschrift Empfänger:");
                DrawOnPrintDocument(e, "<hr/>", 100, "left", 120, 1, null, 1, 0, "#000000", "#ffffff", "");

            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so a failed page stays partly drawn.
                Log.LogError(ex, "Printing.m_prntCoins_PrintPage", true);
            }
        }


        /// <summary>
        /// Loads the PDF layout only once, then reuses it. It sets a fixed 185 × 290 printable area
        /// with the cursor measured down from its height, builds the file path and mails it.
        /// </summary>
        public void InvoicePDF(string EmailTo, long InvoiceId)
        {
            if (m_invoicepdfprintsettings == null)
                m_invoicepdfprintsettings = LoadPrintSettings(PrintSettings.PrintType.RechnungPDF);

            m_printablearea = new RectangleF(0, 0, 185, 290);
            m_top = m_printablearea.Height - GlobalVars.Setting.PrintTop;

            // Example: InvoiceId 42 gives DatabasePath + "\PDF\Rechnung_42.pdf".
            string strFilePath = GlobalVars.Setting.DatabasePath + "\\PDF\\Rechnung_" + InvoiceId.ToString() + ".pdf";
            m_pdfinvoice = new PdfDocument();
            PdfPage page = new PdfPage(m_pdfinvoice);

            UtilMail mail = new UtilMail();


            // Sends the mail with strFilePath as its attachment argument. The PdfDocument and page
            // created above are not saved to that path in this method.
            mail.SendMail(GlobalVars.Setting.SmtpFromAddress, EmailTo, null, null, "Ihre Rechnung ", "TEST RECHNUNG " + InvoiceId.ToString(), UtilMail.TargetMailFormat.HTML, strFilePath);



        }

        /// <summary>
        /// Turns a PDFsharp document into a mail attachment held in memory. The document is closed
        /// and disposed here, so the caller must not use pdfDoc afterwards.
        /// </summary>
        public static System.Net.Mail.Attachment PdfAttachmentFromPdfDocument(PdfDocument pdfDoc, string strFilename)
        {
            // The stream stays open after Save, because the false argument tells PDFsharp not to
            // close it. The attachment reads the PDF from this stream and takes ownership of it.
            MemoryStream outStream = new MemoryStream();
            pdfDoc.Save(outStream, false);
            pdfDoc.Close();
            pdfDoc.Dispose();

            // We need to set the content type here, otherwise we get an app/octet stream type attachment
            System.Net.Mime.ContentType contentType = new System.Net.Mime.ContentType("application/pdf");
            System.Net.Mail.Attachment attachment = new System.Net.Mail.Attachment(outStream, contentType);
            // Sets the file name the recipient sees for the attachment.
            attachment.ContentDisposition.FileName = strFilename;

            return attachment;
        }




        /// <summary>
        /// Asks the web API to email an invoice instead of building the PDF locally. It returns
        /// false without calling the API when the email subject setting is missing or no ApiKey is
        /// set. It returns true only on a success status code.
        /// </summary>
        public async Task<bool> EmailInvoiceAsyc(long ID_Invoice)
        {
            try
            {
                if (!GlobalVars.Setting.EmailInvoiceSubjectExists)
                    return false;
                if (string.IsNullOrEmpty(GlobalVars.Setting.ApiKey))
                    return false;
                // Reads the invoice's GUID from the local database. The API request sends it
                // together with the numeric id.
                string uniqueInvoiceGuid = GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.GetInvoiceGuid(ID_Invoice), DataBase.DatabaseType.LocaleDatabase);
                // Awaited before the email request, so the invoice upload has finished before the
                // API is asked to mail it.
                await GlobalVars.WebTransfer.SendInvoicesAsync(ID_Invoice);
                // Example: id 42 gives ApiUrl +
                // "/invoice/EmailInvoice?invoiceid=42&invoiceGuid=<guid>".
                var uri = new Uri(GlobalVars.Setting.ApiUrl + string.Format("/invoice/EmailInvoice?invoiceid={0}&invoiceGuid={1}", ID_Invoice, uniqueInvoiceGuid));
                HttpClient httpClient = new HttpClient { BaseAddress = uri };
                // TryAddWithoutValidation sends the custom "api <key>" scheme and the location id
                // as they are, without header format checks.
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", "api " + GlobalVars.Setting.ApiKey);
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Content-Location-Id", GlobalVars.Setting.RestaurantId.ToString());
                var response = await httpClient.GetAsync(uri);
                return response.IsSuccessStatusCode;

            }
            catch (Exception ex)
            {
                // Any failure, including network errors and failed lookups, is logged and reported
                // as false.
                Log.LogError(ex, "Printing.EmailInvoiceAsyc", true);
                return false;
            }
        }

        /// <summary>
        /// Builds the invoice PDF, fills subject and body from settings, attaches the PDF and mails
        /// it. It may then print the merchant receipt. Returns true on success and false after
        /// logging on any exception.
        /// </summary>
        public bool EmailInvoicePDF(string MailTo, long ID_Invoice)
        {
            try
            {
                // m_printPDF stays true while the PDF is built and mailed. It is cleared on both
                // the success path and the exception path.
                m_printPDF = true;
                PdfDocument inv = CreateInvoicePDF(ID_Invoice);

                string subject = GlobalVars.Setting.EmailSubject;
                string xbody = GlobalVars.Setting.EmailBody;

                // Tag replacement runs after CreateInvoicePDF, so the shared invoice fields that
                // method sets are already filled.
                xbody = ReplaceHTMLPrintTags(xbody);
                subject = ReplaceHTMLPrintTags(subject);


                // A null document from CreateInvoicePDF (id ≤ 0 or no header) makes this step
                // throw. The catch then returns false and no mail is sent.
                System.Net.Mail.Attachment attachment = PdfAttachmentFromPdfDocument(inv, "Rechnung_" + ID_Invoice.ToString() + ".pdf");

                UtilMail mail = new UtilMail();
                mail.SendMailWithAttachment(GlobalVars.Setting.EmailFrom, MailTo, null, null, subject, xbody, UtilMail.TargetMailFormat.HTML, attachment);
                m_printPDF = false;

                // The merchant receipt prints only when all of these hold: the header loaded, its
                // MerchantReciept text is non-empty, TerminalSignature is set, and invoices are
                // configured as JustMail.
                if (m_drheader != null && !Convert.IsDBNull(m_drheader["MerchantReciept"]) && m_drheader["MerchantReciept"].ToString() != string.Empty && TerminalSignature && GlobalVars.Setting.EmailInvoices == Settings.EmailInvoiceType.JustMail)
                {
                    m_merchantReciept.DocumentName = "Merchant_ " + ID_Invoice.ToString();
                    m_merchantReciept.PrinterSettings.PrinterName = GlobalVars.Setting.PrinterName;
                    // Print runs without checking PrinterSettings.IsValid. An invalid printer name
                    // raises an exception, which the catch turns into false after the mail has
                    // already gone out.
                    m_merchantReciept.Print();
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Printing.EmailInvoicePDF", true);
                m_printPDF = false;
                return false;
            }

        }
        /// <summary>
        /// Renders one invoice into a new A4 PdfDocument. It draws the layout sections in this
        /// order: zero-bill block, header, customer, column headers, one details block per item,
        /// totals, one tax block per rate, one payment block per payment, customer receipt, footer,
        /// QR code and the remaining zero-bill entries. Returns null when the id is not positive,
        /// the layout is missing or the header row is missing.
        /// </summary>
        public PdfDocument CreateInvoicePDF(long ID_Invoice)
        {
            m_document = new PdfDocument();
            m_printinvoiceid = ID_Invoice;

            // Create new page
            m_page = m_document.AddPage();
            m_page.Size = PageSize.A4;
            m_PDFPrintPaddingLeft = GlobalVars.Setting.PDFPrintPaddingLeft;
            m_PDFPrintPaddingRight = GlobalVars.Setting.PDFPrintPaddingRight;
            // Usable width in points. Example: A4 is about 595 pt wide, so paddings of 40 and 30
            // leave 525.
            m_PDFPrintWidth = (int)(PageSizeConverter.ToSize(PageSize.A4).Width) - m_PDFPrintPaddingLeft - m_PDFPrintPaddingRight;

            m_PDFPrintPaddingTop = GlobalVars.Setting.PDFPrintPaddingTop;
            m_top = m_PDFPrintPaddingTop;

            m_PDFPrintPaddingBottom = GlobalVars.Setting.PDFPrintPaddingBottom;
            // PDFsharp 6 findet Schriften nur über einen Font-Resolver; er wird einmal gesetzt.
            if (PdfSharp.Fonts.GlobalFontSettings.FontResolver == null)
                PdfSharp.Fonts.GlobalFontSettings.FontResolver = new PdfFontResolver();
            // Every draw for this page goes through m_gfx. It is replaced whenever a new page is
            // added.
            m_gfx = XGraphics.FromPdfPage(m_page);

            // Resets all shared rendering state and empties the tax list, so no values from an
            // earlier invoice reach this one.
            m_currentline = 0;
            m_dtdetails = null;
            m_drheader = null;
            m_drdetails = null;
            m_total = 0;
            m_nettotal = 0;
            m_totalgivenrebate = 0;
            m_taxlist.GetList().Clear();


            // Reloads the layout on every call using the Rechnung print type. This replaces any
            // layout InvoicePDF stored in the same field.
            m_invoicepdfprintsettings = LoadPrintSettings(PrintSettings.PrintType.Rechnung);
            if (ID_Invoice > 0)
            {
                m_drheader = GlobalVars.SQLCommand.InvoiceHeaderRow(ID_Invoice);

                List<StringToKnow> lstZeroBill = new List<StringToKnow>();
                if (m_invoicepdfprintsettings != null && m_drheader != null)
                {
                    DataRow[] drPS;
                    // ftZeroBillData is a JSON list of StringToKnow entries. The first entry's
                    // Code is drawn between two rules at the top. Entries from index 1 on are
                    // drawn at the end of the document.
                    if (!Convert.IsDBNull(m_drheader["ftZeroBillData"]))
                    {
                        string strZeroBillData = m_drheader["ftZeroBillData"].ToString();
                        if (!string.IsNullOrEmpty(strZeroBillData))
                        {
                            lstZeroBill = JsonConvert.DeserializeObject<List<StringToKnow>>(strZeroBillData);
                            DrawOnPdfDocument("<hr/>", 100, "left", 1, 1, "Verdana", 5, 1, "#000000", "#ffffff", lstZeroBill[0].Code);
                            DrawOnPdfDocument("<content/>", 100, "left", 2, 1, "Verdana", 10, 1, "#000000", "#ffffff", lstZeroBill[0].Code);
                            DrawOnPdfDocument("<hr/>", 100, "left", 3, 1, "Verdana", 5, 1, "#000000", "#ffffff", lstZeroBill[0].Code);
                        }

                    }
                    // Each section is the set of layout rows whose ID_PrintSection matches. Each
                    // row supplies content type, width, alignment, line, column, size, bold,
                    // colours and content. The font is always Verdana here, whatever the layout
                    // says.
                    drPS = m_invoicepdfprintsettings.Select("ID_PrintSection=" + ((int)PrintSettings.Rechnung.Section.HeaderTop).ToString());
                    for (int i = 0; i < drPS.Length; i++)
                    {
                        DrawOnPdfDocument(drPS[i]["ID_PrintContentType"].ToString(), Convert.ToDouble(drPS[i]["ContentWidth"]), drPS[i]["ID_PrintAlign"].ToString(), Convert.ToInt32(drPS[i]["LineNumber"]), Convert.ToInt32(drPS[i]["ColumnNumber"]), "Verdana", Convert.ToDouble(drPS[i]["FontSize"]), Convert.ToInt32(drPS[i]["FontBold"]), drPS[i]["ForeColor"].ToString(), drPS[i]["BackColor"].ToString(), drPS[i]["PrintContent"].ToString());

                    }
                    // Before each section and each repeated block, m_currentline goes back to 0,
                    // so every block starts from the same line state.
                    m_currentline = 0;
                    drPS = m_invoicepdfprintsettings.Select("ID_PrintSection=" + ((int)PrintSettings.Rechnung.Section.HeaderCustomer).ToString());
                    // The customer section is drawn only when the invoice has an ID_Person.
                    if (!Convert.IsDBNull(m_drheader["ID_Person"]))
                    {
                        for (int i = 0; i < drPS.Length; i++)
                        {
                            DrawOnPdfDocument(drPS[i]["ID_PrintContentType"].ToString(), Convert.ToDouble(drPS[i]["ContentWidth"]), drPS[i]["ID_PrintAlign"].ToString(), Convert.ToInt32(drPS[i]["LineNumber"]), Convert.ToInt32(drPS[i]["ColumnNumber"]), "Verdana", Convert.ToDouble(drPS[i]["FontSize"]), Convert.ToInt32(drPS[i]["FontBold"]), drPS[i]["ForeColor"].ToString(), drPS[i]["BackColor"].ToString(), drPS[i]["PrintContent"].ToString());

                        }
                    }
                    m_currentline = 0;
                    drPS = m_invoicepdfprintsettings.Select("ID_PrintSection=" + ((int)PrintSettings.Rechnung.Section.HeaderColumns).ToString());
                    for (int i = 0; i < drPS.Length; i++)
                    {
                        DrawOnPdfDocument(drPS[i]["ID_PrintContentType"].ToString(), Convert.ToDouble(drPS[i]["ContentWidth"]), drPS[i]["ID_PrintAlign"].ToString(), Convert.ToInt32(drPS[i]["LineNumber"]), Convert.ToInt32(drPS[i]["ColumnNumber"]), "Verdana", Convert.ToDouble(drPS[i]["FontSize"]), Convert.ToInt32(drPS[i]["FontBold"]), drPS[i]["ForeColor"].ToString(), drPS[i]["BackColor"].ToString(), drPS[i]["PrintContent"].ToString());

                    }
                    m_currentline = 0;
                    drPS = m_invoicepdfprintsettings.Select("ID_PrintSection=" + ((int)PrintSettings.Rechnung.Section.Details).ToString());

                    // Item rows for the invoice come from the local database. The whole Details
                    // section is drawn once per row, with that row in m_drdetails.
                    m_dtdetails = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.InvoicePrint(m_printinvoiceid), DataBase.DatabaseType.LocaleDatabase);
                    if (m_dtdetails.Columns.Contains("cnt"))
                    {
                        // Renames the cnt column so item rows show their count under the column
                        // name Pieces.
                        m_dtdetails.Columns["cnt"].ColumnName = "Pieces";
                    }
                    for (int j = 0; j < m_dtdetails.Rows.Count; j++)
                    {
                        m_drdetails = m_dtdetails.Rows[j];
                        // The stored tax percentage becomes a fraction (20 → 0.20) and is added
                        // with the line's spprice. The same spprice goes into m_total, and
                        // GivenRebate goes into m_totalgivenrebate. These sums are complete before
                        // the Total section is drawn.
                        m_taxlist.AddTax(new Tax(Convert.ToDecimal(m_drdetails["tax"]) / 100, Convert.ToDecimal(m_drdetails["spprice"])));
                        m_total += Convert.ToDecimal(m_drdetails["spprice"]);
                        m_totalgivenrebate += Convert.ToDecimal(m_drdetails["GivenRebate"]);


                        m_currentline = 0;
                        for (int i = 0; i < drPS.Length; i++)
                        {
                            DrawOnPdfDocument(drPS[i]["ID_PrintContentType"].ToString(), Convert.ToDouble(drPS[i]["ContentWidth"]), drPS[i]["ID_PrintAlign"].ToString(), Convert.ToInt32(drPS[i]["LineNumber"]), Convert.ToInt32(drPS[i]["ColumnNumber"]), "Verdana", Convert.ToDouble(drPS[i]["FontSize"]), Convert.ToInt32(drPS[i]["FontBold"]), drPS[i]["ForeColor"].ToString(), drPS[i]["BackColor"].ToString(), drPS[i]["PrintContent"].ToString());

                        }


                    }
                    // Clears the item row and table, so the Total section draws with m_total still
                    // holding the sum of spprice.
                    m_drdetails = null;
                    m_dtdetails = null;
                    m_currentline = 0;
                    m_currentline = 0;
                    drPS = m_invoicepdfprintsettings.Select("ID_PrintSection=" + ((int)PrintSettings.Rechnung.Section.Total).ToString());
                    for (int i = 0; i < drPS.Length; i++)
                    {
                        DrawOnPdfDocument(drPS[i]["ID_PrintContentType"].ToString(), Convert.ToDouble(drPS[i]["ContentWidth"]), drPS[i]["ID_PrintAlign"].ToString(), Convert.ToInt32(drPS[i]["LineNumber"]), Convert.ToInt32(drPS[i]["ColumnNumber"]), "Verdana", Convert.ToDouble(drPS[i]["FontSize"]), Convert.ToInt32(drPS[i]["FontBold"]), drPS[i]["ForeColor"].ToString(), drPS[i]["BackColor"].ToString(), drPS[i]["PrintContent"].ToString());

                    }




                    m_currentline = 0;
                    // m_totalTax holds the sum of GrossAmount across the tax rows drawn below.
                    m_totalTax = 0;
                    m_drdetails = null;
                    m_dtdetails = null;
                    drPS = m_invoicepdfprintsettings.Select("ID_PrintSection=" + ((int)PrintSettings.Rechnung.Section.Tax).ToString());
                    m_dtdetails = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.InvoiceTax(m_printinvoiceid), DataBase.DatabaseType.LocaleDatabase);
                    for (int j = 0; j < m_dtdetails.Rows.Count; j++)
                    {
                        m_currentline = 0;
                        // The j-th tax row from the database is paired with the j-th entry of
                        // m_taxlist. Both must hold the same rates in the same order, and more
                        // database rows than list entries makes this index throw.
                        m_currenttax = m_taxlist.GetList()[j];
                        m_drdetails = m_dtdetails.Rows[j];
                        m_totalTax += Convert.ToDecimal(m_drdetails["GrossAmount"]);
                        for (int i = 0; i < drPS.Length; i++)
                        {
                            DrawOnPdfDocument(drPS[i]["ID_PrintContentType"].ToString(), Convert.ToDouble(drPS[i]["ContentWidth"]), drPS[i]["ID_PrintAlign"].ToString(), Convert.ToInt32(drPS[i]["LineNumber"]), Convert.ToInt32(drPS[i]["ColumnNumber"]), "Verdana", Convert.ToDouble(drPS[i]["FontSize"]), Convert.ToInt32(drPS[i]["FontBold"]), drPS[i]["ForeColor"].ToString(), drPS[i]["BackColor"].ToString(), drPS[i]["PrintContent"].ToString());

                        }


                    }

                    m_currentline = 0;
                    m_currenttax = null;

                    // m_total is reused. From here on it sums PaymentAmount, so the payment blocks
                    // see running payment totals. Example: payments 30 and 20.50 leave 50.50.
                    m_total = 0;
                    {
                        drPS = m_invoicepdfprintsettings.Select("ID_PrintSection=" + ((int)PrintSettings.Rechnung.Section.Payments).ToString());
                        m_dtdetails = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.InvoicePayments(m_printinvoiceid), DataBase.DatabaseType.LocaleDatabase);
                        for (int j = 0; j < m_dtdetails.Rows.Count; j++)
                        {
                            m_currentline = 0;
                            m_drdetails = m_dtdetails.Rows[j];
                            m_total += Convert.ToDecimal(m_drdetails["PaymentAmount"]);
                            for (int i = 0; i < drPS.Length; i++)
                            {
                                DrawOnPdfDocument(drPS[i]["ID_PrintContentType"].ToString(), Convert.ToDouble(drPS[i]["ContentWidth"]), drPS[i]["ID_PrintAlign"].ToString(), Convert.ToInt32(drPS[i]["LineNumber"]), Convert.ToInt32(drPS[i]["ColumnNumber"]), "Verdana", Convert.ToDouble(drPS[i]["FontSize"]), Convert.ToInt32(drPS[i]["FontBold"]), drPS[i]["ForeColor"].ToString(), drPS[i]["BackColor"].ToString(), drPS[i]["PrintContent"].ToString());

                            }


                        }

                    }
                    m_drdetails = null;
                    m_dtdetails = null;
                    m_currentline = 0;
                    // A non-empty customer receipt gets one extra LineSpace above it and is drawn
                    // centred in Courier New at size 8.
                    if (!Convert.IsDBNull(m_drheader["CustomerReciept"]) && m_drheader["CustomerReciept"].ToString() != string.Empty)
                    {
                        m_currentline = 0;
                        m_top += GlobalVars.Setting.LineSpace;
                        DrawOnPdfDocument("<content/>", 100, "center", 20, 1, "Courier New", 8, 0, "#000000", "#ffffff", m_drheader["CustomerReciept"].ToString());
                    }
                    drPS = m_invoicepdfprintsettings.Select("ID_PrintSection=" + ((int)PrintSettings.Rechnung.Section.FooterBottom).ToString());
                    for (int i = 0; i < drPS.Length; i++)
                    {
                        m_currentline = 0;
                        DrawOnPdfDocument(drPS[i]["ID_PrintContentType"].ToString(), Convert.ToDouble(drPS[i]["ContentWidth"]), drPS[i]["ID_PrintAlign"].ToString(), Convert.ToInt32(drPS[i]["LineNumber"]), Convert.ToInt32(drPS[i]["ColumnNumber"]), "Verdana", Convert.ToDouble(drPS[i]["FontSize"]), Convert.ToInt32(drPS[i]["FontBold"]), drPS[i]["ForeColor"].ToString(), drPS[i]["BackColor"].ToString(), drPS[i]["PrintContent"].ToString());

                    }
                    m_currentline = 0;



                    // The QR code is drawn only if m_qrIsPrinted is false and PrintQR is enabled.
                    // This method does not reset m_qrIsPrinted.
                    if (!m_qrIsPrinted && GlobalVars.Setting.PrintQR)
                    {
                        // Starts a new A4 page if the 200-pt QR plus the PrintTop and PrintBottom
                        // margins would pass the bottom padding. Example: height 842 and bottom
                        // padding 30 give a limit of 812, and m_top 600 with margins of 10 + 10
                        // reaches 820, so a new page starts.
                        if (m_top + GlobalVars.Setting.PrintBottom + GlobalVars.Setting.PrintTop + 200 > m_page.Height - GlobalVars.Setting.PDFPrintPaddingBottom)
                        {
                            m_page = m_document.AddPage();
                            m_page.Size = PageSize.A4;
                            m_gfx = XGraphics.FromPdfPage(m_page);
                            m_top = GlobalVars.Setting.PDFPrintPaddingTop;
                        }
                        // Draws the QR at the left padding and the current m_top, 200 pt square,
                        // which matches the 200 reserved in the check above.
                        DrawRKSVQRonPDF(m_PDFPrintPaddingLeft, (int)m_top, 200);
                    }
                    if (lstZeroBill.Count > 1)
                    {
                        for (int i = 1; i < lstZeroBill.Count; i++)
                        {

                            // Each extra zero-bill entry starts with a thin rule and its Code. The
                            // rule's content argument is the first entry's Code.
                            DrawOnPdfDocument("<hr/>", 100, "left", 1, 1, "Verdana", 2, 1, "#000000", "#ffffff", lstZeroBill[0].Code);
                            DrawOnPdfDocument("<content/>", 100, "left", 2, 1, "Verdana", 10, 1, "#000000", "#ffffff", lstZeroBill[i].Code);
                            if (lstZeroBill[i].Format == FiskalTrust.Format.AZTEC)
                            {
                                // AZTEC entries are rendered as a 300 × 300 ZXing bitmap. The
                                // bitmap is written as BMP to memory, base64-encoded and wrapped
                                // in an img tag with a data URI, which is what the "<qr/>" content
                                // type receives.
                                var qrwriter = new ZXing.BarcodeWriter()
                                {
                                    Format = ZXing.BarcodeFormat.AZTEC,
                                    Options =
                                    {
                                     Height = 300,
                                     Width = 300
                                    }
                                };
                                var qrBitmap = qrwriter.Write(lstZeroBill[i].Value);
                                MemoryStream ms = new MemoryStream();
                                qrBitmap.Save(ms, ImageFormat.Bmp);
                                string base64String = Convert.ToBase64String(ms.ToArray());
                                string qrString = string.Format("<img src=\"data:image/Bmp;base64,{0}\">", base64String);
                                DrawOnPdfDocument("<qr/>", 50, "center", 1, 1, "Verdana", 0, 0, "#000000", "#ffffff", qrString);

                            }
                            else
                            {
                                // Entries in any other format print their Value as bold text.
                                DrawOnPdfDocument("<content/>", 100, "left", 3, 1, "Verdana", 10, 1, "#000000", "#ffffff", lstZeroBill[i].Value);
                            }

                        }

                    }

                    return m_document;




                }
                else
                    return null;
            }
            else
                return null;
        }

        /// <summary>
        /// Runs PrintChildSale on a thread-pool thread and returns at once. Unlike the
        /// cash-transfer path, it does not touch m_printing.
        /// </summary>
        public void PrintChildSaleAsynchronous()
        {
            PrintChildSaleDelegate dlgt = new PrintChildSaleDelegate(PrintChildSale);
            dlgt.BeginInvoke(null, null);
        }

        /// <summary>
        /// Points the child-sale document at the configured printer and prints only if
        /// PrinterSettings.IsValid is true. Otherwise it does nothing.
        /// </summary>
        public void PrintChildSale()
        {
            m_childSale.PrinterSettings.PrinterName = GlobalVars.Setting.PrinterName;
            if (m_childSale.PrinterSettings.IsValid)
            {
                m_childSale.Print();
            }


        }
    }
}
