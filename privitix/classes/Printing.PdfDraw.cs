/*
 * Lays out a print template onto A4 pages with PDFsharp, one element per call. A vertical cursor
 * (m_top), the left padding, the printable width and per-line bookkeeping (m_currentline,
 * m_previoustop, m_maxlineheight) live in fields that persist between calls. Elements that share a
 * line number start at the same top. After each element the cursor moves down by the tallest
 * element of that line plus the configured line spacing, and a page is added when text or a QR
 * code would cross the bottom padding. Text first goes through ReplacePrintTags, which swaps every
 * "<Name/>" tag for the value ReplaceValue gives, and content with a "?>" prefix is printed only
 * when its condition is true.
 */
using privitix.classes;
using log4net;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.ServiceBus;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.IO;
using System.ServiceProcess;
using System.Timers;
using System.Web.Services.Protocols;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using ZXing;
using System.Security.Cryptography;
using System.Net;

namespace privitix.classes
{
    internal partial class Printing
    {
        /// <summary>
        /// Draws one template element and advances the cursor; printWidth arrives as a percentage
        /// of the printable width and is turned into points before use, and lineNumber decides
        /// whether the element opens a new line or sits beside the previous one. Any exception is
        /// logged and only this element is lost, so the caller can go on with the next one.
        /// </summary>
        private void DrawOnPdfDocument(string printContentType, double printWidth, string printAlign, int lineNumber, int columnNumber, string FontFamily, double fontSize, int fontBold, string foreColor, string backColor, string printContent)
        {
            try
            {
                // A "<position/>" element moves the cursor instead of drawing: the content is
                // "left;top" in whole millimetres, and a leading "+" or "-" makes that part
                // relative. For "+10;20" the left padding grows by (int)XUnit.FromMillimeter(10),
                // about 28 points, and the top is set to about 56.7 points; nothing is drawn and
                // m_currentline is not touched.
                if (printContentType == "<position/>")
                {//Die Aktuelle Position wird eingestellt, Der Text wird dann an dieser Stelle gedruck in Millimeter aber später umgewandelt
                    // Content without a separator is ignored; a part that is not a whole number
                    // makes Convert.ToInt32 throw, which ends in the logged catch at the end of
                    // the method.
                    if (printContent.IndexOf(";") == -1)
                        return;
                    string[] position = printContent.Split(';');
                    if (position[0].StartsWith("+"))
                        m_PDFPrintPaddingLeft = m_PDFPrintPaddingLeft + (int)XUnit.FromMillimeter(Convert.ToInt32((position[0].Replace("+", ""))));
                    else if (position[0].StartsWith("-"))
                        m_PDFPrintPaddingLeft = m_PDFPrintPaddingLeft - (int)XUnit.FromMillimeter(Convert.ToInt32((position[0].Replace("-", ""))));
                    else
                        m_PDFPrintPaddingLeft = (int)XUnit.FromMillimeter(Convert.ToInt32(position[0]));
                    // Recomputed from the A4 width so that later percentage widths span only the
                    // space right of the new left edge.
                    m_PDFPrintWidth = (int)PageSizeConverter.ToSize(PageSize.A4).Width - m_PDFPrintPaddingLeft - m_PDFPrintPaddingRight;
                    if (position[1].StartsWith("+"))
                        m_top = m_top + (double)XUnit.FromMillimeter(Convert.ToInt32((position[1].Replace("+", ""))));
                    else if (position[1].StartsWith("-"))
                        m_top = m_top - (double)XUnit.FromMillimeter(Convert.ToInt32((position[1].Replace("-", ""))));
                    else
                        m_top = (double)XUnit.FromMillimeter(Convert.ToInt32(position[1]));
                    return;
                }
                else if (printContent.IndexOf("?>") > 0)
                {//Abfrage ob ein Wert gedruckt wird
                    // If building or evaluating the condition throws, the error is swallowed and
                    // the text after "?>" is printed as if the condition were true.
                    try
                    {
                        string script = printContent.Substring(1, (printContent.IndexOf("?>") - 1));
                        // Tag values inside the condition are escaped as string text, so the
                        // condition has to put each tag inside quotes to compare it.
                        script = ReplacePrintTags(script, true);

                        // A false condition skips the element completely: no drawing, no cursor
                        // move and no change of the current line.
                        if (!Z.Expressions.Eval.Execute<bool>(script))
                            return;
                    }
                    catch (Exception)
                    {
                    }
                    printContent = printContent.Substring(printContent.IndexOf("?>") + 2);
                }
                // With a printable width of 500 points and printWidth 40 the element gets 200
                // points.
                printWidth = (double)((m_PDFPrintWidth * printWidth) / 100);
                int position_left = m_PDFPrintPaddingLeft;

                string fontName = GlobalVars.Setting.PrintFontName;
                // The requested family is used only when it is installed; otherwise the configured
                // print font applies.
                if (!string.IsNullOrEmpty(FontFamily) && FontExists(FontFamily))
                    fontName = FontFamily;
                // First element of a new line: the line's column width and height start again from
                // zero, and a page break is decided before anything is drawn.
                if (m_currentline != lineNumber)
                {
                    m_previouscolumnswidth = 0;
                    m_maxlineheight = 0;

                    if ((printContentType == "<td/>" || printContentType == "<content/>") && !String.IsNullOrEmpty(printContent))
                    {
                        XPoint position = new XPoint(position_left, (int)m_top);
                        XFont font = new XFont(fontName, (float)fontSize, fontBold == 1 ? XFontStyleEx.Bold : XFontStyleEx.Regular);
                        XTextFormatterEx tf = new XTextFormatterEx(m_gfx);
                        int countparagraph;
                        double parawgraphheight;
                        XRect rect = new XRect(position.X, position.Y, printWidth, double.MaxValue);
                        XBrush brush = new XSolidBrush(XColor.FromArgb(ColorTranslator.FromHtml(foreColor).ToArgb()));
                        // The text is only measured here, wrapped to the column width, to learn
                        // its height; the tags in it are not yet resolved.
                        tf.PrepareDrawString(printContent, font, rect, out countparagraph, out parawgraphheight);
                        // With m_top 780, PrintBottom 10 and a text height of 30 the sum is 820,
                        // which passes an 842-point A4 page less a 30-point bottom padding, so the
                        // element goes to the top padding of a fresh page.
                        if (m_top + GlobalVars.Setting.PrintBottom + parawgraphheight > m_page.Height - GlobalVars.Setting.PDFPrintPaddingBottom)
                        {
                            m_page = m_document.AddPage();
                            m_page.Size = PdfSharp.PageSize.A4;
                            m_gfx = XGraphics.FromPdfPage(m_page);
                            m_top = GlobalVars.Setting.PDFPrintPaddingTop;
                        }
                    }
                    else if (printContentType == "<qr/>")
                    {
                        // A QR code is square, so its width in points doubles as the height
                        // checked against the bottom padding.
                        if (m_top + (printWidth) > m_page.Height - GlobalVars.Setting.PDFPrintPaddingBottom)
                        {
                            //new at m_top if image not fit printing
                            m_page = m_document.AddPage();
                            m_page.Size = PdfSharp.PageSize.A4;
                            m_gfx = XGraphics.FromPdfPage(m_page);
                            m_top = GlobalVars.Setting.PDFPrintPaddingTop;
                        }
                    }
                }
                else
                    m_top = m_previoustop;
                // Saved so the next element of this line can return to the same top.
                m_previoustop = m_top;
                // Any background other than white is drawn as a line across the column, as thick
                // as the text height and centred on m_top, since a pen stroke is centred on its
                // path.
                if (backColor.ToLower() != "#ffffff")
                {//draws a colored line with given width
                    XFont font = new XFont(fontName, (float)fontSize,
                        fontBold == 1 ? XFontStyleEx.Bold : XFontStyleEx.Regular);
                    XSize fontsize = new XSize();
                    fontsize = m_gfx.MeasureString(printContent, font);
                    position_left = GetLeftPrintPosition(printWidth, printAlign);
                    XPen p = new XPen(XColor.FromArgb(System.Drawing.ColorTranslator.FromHtml(backColor).ToArgb()), (int)fontsize.Height);
                    m_gfx.DrawLine(p, new XPoint(position_left, (int)m_top), new XPoint(position_left + (int)System.Math.Floor(printWidth), (int)m_top));
                }
                // Images are scaled to the column width keeping their aspect ratio: a 400x200
                // pixel image in a 250-point column gets factor 0.625 and is 125 points high,
                // which also becomes the line height if it is the tallest.
                if (printContentType == "<img/>")
                {
                    // An empty path from GetImagePath draws nothing and leaves the line height
                    // unchanged.
                    printContent = GetImagePath(printContent);
                    if (!string.IsNullOrEmpty(printContent))
                    {
                        Image image = Image.FromFile(printContent);
                        double imageWidthRel = printWidth / image.Width;
                        position_left = GetLeftPrintPosition(image.Width * imageWidthRel, printAlign);
                        m_gfx.DrawImage(ToXImage(image), position_left, (int)m_top, (int)printWidth, (int)System.Math.Floor((image.Height * imageWidthRel)));
                        if (m_maxlineheight < image.Height * imageWidthRel)
                            m_maxlineheight = (image.Height * imageWidthRel);
                    }
                }
                else
                {
                    // An empty "<content/>" element draws nothing but reserves the height of one
                    // line of the chosen font, measured with "X".
                    if ((printContentType == "<content/>" && (printContent == null || printContent.Length == 0)))
                    {
                        printContent = "X";
                        var font = new XFont(fontName, (float)fontSize, fontBold == 1 ? XFontStyleEx.Bold : XFontStyleEx.Regular);
                        XSize fontsize = new XSize();
                        fontsize = m_gfx.MeasureString("X", font);
                        if (m_maxlineheight < (int)fontsize.Height)
                            m_maxlineheight = (int)fontsize.Height;
                    }
                    else if (printContentType == "<td/>" || printContentType == "<content/>")
                    {//prints in the PDF
                        // Tags are resolved only here, after the page-break check above.
                        printContent = ReplacePrintTags(printContent);
                        // When all tags resolve to nothing, nothing is drawn, but the column width
                        // is still counted.
                        if (printContent.Length > 0)
                        {
                            XFont font = new XFont(fontName, (float)fontSize, fontBold == 1 ? XFontStyleEx.Bold : XFontStyleEx.Regular);
                            position_left = (int)GetLeftPrintPosition(printWidth, printAlign, (int)printWidth);
                            XPoint position = new XPoint(position_left, (int)m_top);
                            XTextFormatterEx tf = new XTextFormatterEx(m_gfx);
                            int countparagraph;
                            double parawgraphheight;
                            XRect rect = new XRect(position.X, position.Y, printWidth, double.MaxValue);
                            XBrush brush = new XSolidBrush(XColor.FromArgb(ColorTranslator.FromHtml(foreColor).ToArgb()));
                            tf.PrepareDrawString(printContent, font, rect, out countparagraph, out parawgraphheight);
                            // A negative measured height is replaced by 100 points before the
                            // drawing rectangle is built.
                            if (parawgraphheight < 0)
                                parawgraphheight = 100;
                            rect = new XRect(position.X, position.Y, printWidth, parawgraphheight);
                            if (printAlign == "left")
                            {
                                tf.Alignment = XParagraphAlignment.Left;
                                tf.DrawString(printContent, font, brush, rect, XStringFormats.TopLeft);
                            }
                            else if (printAlign == "center")
                            {
                                tf.Alignment = XParagraphAlignment.Center;
                                tf.DrawString(printContent, font, brush, rect, XStringFormats.TopCenter);
                            }
                            else if (printAlign == "right")
                            {
                                // Right-aligned text is kept 5 points inside the right edge of its
                                // column.
                                rect.Width = rect.Width - 5;
                                tf.Alignment = XParagraphAlignment.Right;
                                tf.DrawString(printContent, font, brush, rect, XStringFormats.TopRight);
                            }
                            if (m_maxlineheight < parawgraphheight)
                                m_maxlineheight = parawgraphheight;
                        }
                        // Running total, in points, of the text columns on this line.
                        m_previouscolumnswidth += (int)printWidth;
                    }
                    else if (printContentType == "<hr/>")
                    {//Draws a line
                        // A rule first moves the cursor down by half the line spacing, then draws
                        // a line whose thickness is the font size; both amounts count towards the
                        // line height.
                        m_top = m_top + GlobalVars.Setting.PDFLineSpace / 2;
                        position_left = GetLeftPrintPosition(printWidth, printAlign);
                        XPen p = new XPen(XColor.FromArgb(ColorTranslator.FromHtml(foreColor).ToArgb()), (int)fontSize);
                        m_gfx.DrawLine(p, new XPoint(position_left, (int)m_top), new XPoint(position_left + (int)System.Math.Floor(printWidth), (int)m_top));
                        if (m_maxlineheight < GlobalVars.Setting.PDFLineSpace / 2 + (int)fontSize)
                            m_maxlineheight = GlobalVars.Setting.PDFLineSpace / 2 + (int)fontSize;
                    }
                    else if (printContentType == "<qr/>")
                    {
                        position_left = GetLeftPrintPosition(printWidth, printAlign);
                        DrawRKSVQRonPDF(position_left, (int)m_top, (int)printWidth);
                        // Reduces the cursor by the line height and spacing so the common advance
                        // below cancels out, leaving m_top where it was unless DrawRKSVQRonPDF
                        // moved it itself.
                        m_top = (int)(m_top - m_maxlineheight - GlobalVars.Setting.PDFLineSpace);
                    }
                }
                // Moves to the next line position, truncated to whole points: m_top 100.4, line
                // height 12.6 and spacing 4 give 117. Every element of a line restarts at
                // m_previoustop and m_maxlineheight only grows, so the advance after the last
                // element is the one that counts.
                m_top = (int)(m_top + m_maxlineheight + GlobalVars.Setting.PDFLineSpace);              
                // Remembered so the next element with the same line number is placed beside this
                // one.
                m_currentline = lineNumber;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Printing.DrawOnPdfDocument." + printContentType, true);
            }
        }

        /// <summary>
        /// Only values starting with "http" are changed: a cached copy in the configured image
        /// folder, named after the last URL segment, is used when present, otherwise the image is
        /// downloaded and saved there unless running offline. Offline without a cached copy the URL
        /// comes back unchanged; a failed save gives an empty path, and a failing request throws to
        /// the caller.
        /// </summary>
        private string GetImagePath(string ImagePath)
        {
            if (ImagePath.ToLower().StartsWith("http"))
            {//Prüft ob siche ein lokales Bild im unserem Bildverzeichnis befindet
                string LocalImagePath = GlobalVars.Setting.ImagePath + @"\" + ImagePath.Substring(ImagePath.LastIndexOf("/") + 1);
                if (File.Exists(LocalImagePath))
                {
                    ImagePath = LocalImagePath;
                }
                else if (!GlobalVars.WebTransfer.RunOffline)
                {
                    WebResponse response = WebRequest.Create(ImagePath).GetResponse();
                    try
                    {
                        // The image is stored under the local name, so the next print finds it in
                        // the folder.
                        Image.FromStream(response.GetResponseStream()).Save(LocalImagePath);
                        ImagePath = LocalImagePath;
                    }
                    catch
                    {
                        ImagePath = "";
                    }
                }
            }
            return ImagePath;
        }

        /// <summary>
        /// Starts the cursor at the configured top padding for the first page.
        /// </summary>
        private void InitPDF(int ID_Contact, long InvoiceNr)
        {
            m_top = GlobalVars.Setting.PDFPrintPaddingTop;
        }
        /// <summary>
        /// PDFsharp 6 nimmt keine GDI-Bilder mehr an: das Bild wird als PNG übergeben.
        /// </summary>
        private static XImage ToXImage(Image image)
        {
            // The stream is rewound so XImage reads the PNG from its start.
            MemoryStream stream = new MemoryStream();
            image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
            stream.Position = 0;
            return XImage.FromStream(stream);
        }

        /// <summary>
        /// With QR printing on and an RKSVSignature in the header, encodes that value as a QR code
        /// of Width by Width pixels at X,Y and prints register ID, receipt number and moment beside
        /// it. Without a signature an error text is printed on its own line and Width points are
        /// reserved instead; both paths set m_qrIsPrinted.
        /// </summary>
        private void DrawRKSVQRonPDF(int X, int Y, int Width)
        {
            if (GlobalVars.Setting.PrintQR && !Convert.IsDBNull(m_drheader["RKSVSignature"]))
            { 
                BarcodeWriter QRcodewriter = new BarcodeWriter();
                QRcodewriter.Format = BarcodeFormat.QR_CODE;
                QRcodewriter.Options.Height = Width;
                QRcodewriter.Options.Width = Width;
                XImage QRcode = ToXImage(QRcodewriter.Write(m_drheader["RKSVSignature"].ToString()));
                m_gfx.DrawImage(QRcode, new XPoint(X, Y));
                m_qrIsPrinted = true;
                if (Width > 0)
                {
                    // Built through ReplaceValue, so it relies on the same header row as the rest
                    // of the receipt.
                    string kassenid ="Kassa-ID:"+ GlobalVars.Setting.PosIdentificationNr
                        + "\nFT-Nr:" + ReplaceValue("<FT_InvoiceNr/>")
                        + "\nFT-Datum:" + ReplaceValue("<FT_RecieptMoment/>");

                    XFont font = new XFont(GlobalVars.Setting.PrintFontName, (float)GlobalVars.Setting.PrintFontSize, XFontStyleEx.Regular);

                    // With Width 100 and left padding 40 the text starts at 150, 20 points below
                    // the current top, and may use m_PDFPrintWidth minus 150 points.
                    int QRPosX = Width + m_PDFPrintPaddingLeft + 10;
                    XPoint position = new XPoint(QRPosX, (int)m_top + 20);
                    int QRWidth = (m_PDFPrintWidth - QRPosX);
                    XTextFormatterEx tf = new XTextFormatterEx(m_gfx);
                    int countparagraph;
                    double parawgraphheight;
                    XRect rect = new XRect(position.X, position.Y, QRWidth, double.MaxValue);
                    XBrush brush = new XSolidBrush(XColors.Black);
                    tf.PrepareDrawString(kassenid, font, rect, out countparagraph, out parawgraphheight);
                    if (parawgraphheight < 0)
                        parawgraphheight = 100;
                    rect = new XRect(position.X, position.Y, QRWidth, parawgraphheight);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(kassenid, font, brush, rect, XStringFormats.TopLeft);
                }
            }
            else if (GlobalVars.Setting.PrintQR)
            {
                // Resetting m_currentline makes the recursive call treat the message (lineNumber
                // 1) as a new line, so its height starts fresh and the page-break check runs.
                m_currentline = 0;
                m_top += GlobalVars.Setting.PDFLineSpace;

                DrawOnPdfDocument("<content/>", 100.0, "center", 1, 1, "Verdana", 10.0, 0, "#000000",
                                    "#ffffff", Privitix.Languages.Resources.Error_NoSign);
                
                // Reserves the space the code would have taken.
                m_top = m_top + Width;
                m_qrIsPrinted = true;
            }
        }

        /// <summary>Replaces each print tag with its value; in a script (a print condition) the value is escaped as a
        /// string literal's text.</summary>
        private string ReplacePrintTags(string printContent, bool inScript = false)
        {
            try
            {
                // The scan takes each '<' up to the next "/>" as one tag and replaces every
                // occurrence of it at once, then searches again behind the first inserted value;
                // "Sum <GrossTotal/> EUR" with a value of "12,50" becomes "Sum 12,50 EUR". A '<'
                // with no later "/>" is stepped over.
                int p1 = printContent.IndexOf('<', 0);
                int p2 = 0;
                string tagname = "";
                string tagreplacement = "";
                while (p1 >= 0)
                {
                    p2 = printContent.IndexOf("/>", p1 + 1);
                    if (p2 > p1)
                    {
                        tagname = printContent.Substring(p1, p2 - p1 + 2);
                        tagreplacement = ReplaceValue(tagname);
                        if (tagreplacement == null)
                            tagreplacement = "";
                        if (inScript)
                            tagreplacement = tagreplacement.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
                        printContent = printContent.Replace(tagname, tagreplacement);
                    }
                    else
                        p1 = p1 + 1;
                    p1 = printContent.IndexOf('<', p1 + tagreplacement.Length);//jump right to the next
                }
                return printContent;
            }
            catch (Exception ex)
            {
                // The error is logged and an empty string returned, so the element prints nothing.
                Log.LogError(ex, "Printing.ReplacePrintTags." + printContent, true);
            }
            return "";
        }
        /// <summary>
        /// Same scan as ReplacePrintTags without escaping, except that a tag whose value is empty
        /// stays in the text unchanged and the search steps one character past its '&lt;'.
        /// </summary>
        private string ReplaceHTMLPrintTags(string printContent)
        {
            try
            {
                int p1 = printContent.IndexOf('<', 0);
                int p2 = 0;
                string tagname = "";
                string tagreplacement = "";
                while (p1 >= 0)
                {
                    p2 = printContent.IndexOf("/>", p1 + 1);
                    if (p2 > p1)
                    {
                        tagname = printContent.Substring(p1, p2 - p1 + 2);
                        tagreplacement = ReplaceValue(tagname);
                        if (tagreplacement == null)
                            tagreplacement = "";
                        if (tagreplacement == string.Empty)
                            p1 = p1 + 1;
                        else
                            printContent = printContent.Replace(tagname, tagreplacement);
                    }
                    else
                        p1 = p1 + 1;
                    p1 = printContent.IndexOf('<', p1 + tagreplacement.Length);//jump right to the next
                    // Cleared so a tag left in place does not push the next search forward by the
                    // previous value's length.
                    tagreplacement = "";
                }
                return printContent;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Printing.ReplacePrintTags." + printContent, true);
            }
            return "";
        }
    }
}
