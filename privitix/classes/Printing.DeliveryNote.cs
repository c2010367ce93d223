/*
 * Renders a delivery note, a child-sale slip with a QR code, and per-description tax totals.
 * PrintDeliveryNote picks a printer, caches the delivery-note print settings and calls Print on
 * m_printDeliveryNote; m_printDeliveryNote_PrintPage then draws the sections Header, Customer,
 * DetailDescription, Details, Summary and Footer, followed by an optional RKSV QR code. The page
 * code shares instance fields: m_top is the vertical drawing cursor, m_currentDetailRow and the
 * *IsPrinted flags record how far output has got, and m_total and m_nettotal accumulate sums over
 * the detail rows. When a page fills up, the handler sets HasMorePages, resets m_top and returns;
 * the next pass resumes from those fields. CreateAggregationData groups m_dtdetails by description
 * and tax rate into m_dtAggregation.
 */
#region

using privitix.classes.entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Net.Http;
using System.Web.Configuration;
using ZXing;

#endregion

namespace privitix.classes
{
    internal partial class Printing
    {
        #region Delegates

        /// <summary>
        /// Each delegate mirrors the parameters of a print method so it can be started through
        /// BeginInvoke; PrintDeliveryNoteDelegate backs PrintDeliveryNoteAsynchronous.
        /// </summary>
        private delegate void PrintCashTransferDelegate(string PrinterName);

        private delegate void PrintChildSaleDelegate();

        private delegate void PrintCoinsDelegate(string PrinterName);

        private delegate void PrintDayCloseDelegate(string PrinterName, bool IsMySale);

        private delegate void PrintDeliveryNoteDelegate(long DeliveryId, string PrinterName = null);

        private delegate void PrintInvoiceDelegate(long InvoiceId, string PrinterName = null, int Copies = 1,
            bool Compact = false);

        private delegate void PrintLossDelegate(string PrinterName);

        private delegate void PrintOrderDelegate(string PrinterName, PrintSettings.PrintType PrintType,
            bool IsSuggestion);

        private delegate void PrintSaleDelegate(string PrinterName);

        private delegate void PrintStockDelegate(string PrinterName);

        private delegate void PrintTableDelegate(string PrinterName);

        #endregion

        private void m_childSale_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            try
            {
                // Clears the row and total state left over from earlier print jobs so this slip
                // starts clean, and tags the job as Schwund.
                m_pageCount++;
                m_currentline = 0;
                m_drheader = null;
                m_drdetails = null;
                m_total = 0;
                m_nettotal = 0;
                m_printtype = PrintSettings.PrintType.Schwund;

                 // The QR helper compares against m_printablearea, so it must be computed before
                 // any drawing.
                 m_printablearea = PrintableArea(e.PageSettings);

                DrawOnPrintDocument(e, "<content/>", 100, "left", 1, 1, null, GlobalVars.Setting.HeaderFontSize, 1, "#000000", "#ffffff", GetStringToKnow("Header"));
            
                //Header
                DrawOnPrintDocument(e, "<hr/>", 100, "left", 2, 1, null, 2, 1, "#000000", "#ffffff", "=");

                // Draws a 100×100 QR code at left 100 from the current m_top; the helper then
                // advances m_top past the image so the sale-code text below does not overlap it.
                DrawChildSaleCodeQR(e, 100, 100, GetStringToKnow("SaleCode"));

                DrawOnPrintDocument(e, "<content/>", 100, "center", 10, 1, null, GlobalVars.Setting.HeaderFontSize, 1, "#000000", "#ffffff", GetStringToKnow("SaleCode"));
                DrawOnPrintDocument(e, "<hr/>", 100, "left", 15, 1, null, 2, 1, "#000000", "#ffffff", "=");
                DrawOnPrintDocument(e, "<content/>", 100, "left", 20, 1, null, GlobalVars.Setting.HeaderFontSize, 1, "#000000", "#ffffff",GetStringToKnow("Footer"));

                 
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, so the page ends with whatever has been
                // drawn so far.
                Log.LogError(ex, "Printing._childSale_PrintPage", true);
            }
        }

        private void DrawChildSaleCodeQR(System.Drawing.Printing.PrintPageEventArgs printDoc, double Left, double Width, string SaleCode)
        {
            try
            {
                // With a null or empty code nothing is drawn and m_top stays unchanged.
                if (!string.IsNullOrEmpty(SaleCode))
                {
                    ZXing.BarcodeWriter qrwriter = new ZXing.BarcodeWriter();
                    qrwriter.Format = BarcodeFormat.QR_CODE;
                    qrwriter.Options.Height = (int)Width;
                    qrwriter.Options.Width = (int)Width;
                    System.Drawing.Bitmap qrimage = qrwriter.Write(SaleCode);

                    // The image is drawn square, Width by Width, with its top edge at the current
                    // cursor.
                    printDoc.Graphics.DrawImage(qrimage, (int)Left, (int)m_top, (int)Width, (int)Width);
                    SizeF strsize = new SizeF();
                    // The 15 added here is taken away again below, so the net effect on m_top is
                    // only the QR height plus any LineSpace.
                    m_top = m_top + 15;
                    System.Drawing.PointF orgpnt = new System.Drawing.PointF((float)(Left + Width), (int)m_top);

                    // Tests whether 102 units remain to the right of the QR. Example: Left 100 and
                    // Width 100 give X 200, so on an area narrower than 302 the cursor also moves
                    // by LineSpace; strsize is empty, so its height adds 0.
                    if ((orgpnt.X + 102) > m_printablearea.Width)
                    {
                        orgpnt = new PointF((float)Left, (float)(m_top+Width));
                        m_top = m_top + strsize.Height + GlobalVars.Setting.LineSpace;
                    }

                    m_top = m_top - 15;
                    // Leaves m_top at the bottom of the QR, e.g. 100 units lower for Width 100.
                    m_top = m_top + Width;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Printing.DrawChildSaleCodeQR", true);
            }

        }

        private void CreateAggregationData()
        {
            // With no detail rows the table is not rebuilt, so m_dtAggregation keeps whatever it
            // held before.
            if (m_dtdetails.Rows.Count > 0)
            {
                // Each row of this table is one (AggregationDesc, Tax) group with gross, net and
                // tax sums.
                m_dtAggregation = new DataTable();
                DataColumn dtColumn = new DataColumn("AggregationDesc");
                dtColumn.DataType = Type.GetType("System.String");
                m_dtAggregation.Columns.Add(dtColumn);

                dtColumn = new DataColumn("Tax");
                dtColumn.DataType = Type.GetType("System.Decimal");
                m_dtAggregation.Columns.Add(dtColumn);


                dtColumn = new DataColumn("GrossAmount");
                dtColumn.DataType = Type.GetType("System.Decimal");
                m_dtAggregation.Columns.Add(dtColumn);


                dtColumn = new DataColumn("NetAmount");
                dtColumn.DataType = Type.GetType("System.Decimal");
                m_dtAggregation.Columns.Add(dtColumn);


                dtColumn = new DataColumn("TaxAmount");
                dtColumn.DataType = Type.GetType("System.Decimal");
                m_dtAggregation.Columns.Add(dtColumn);


                for (int i = 0; i < m_dtdetails.Rows.Count; i++)
                {
                    m_drdetails = m_dtdetails.Rows[i];

                    // Finds an existing group through a DataTable filter expression. Quotes are
                    // doubled to escape them inside the string literal, and a comma decimal
                    // separator becomes a dot because filter expressions parse numbers
                    // invariantly, e.g. "20,00" becomes Tax=20.00.
                    DataRow[] aggregationrow = m_dtAggregation.Select("AggregationDesc='" + m_drdetails["AggregationDesc"].ToString().Replace("'", "''") + "' AND Tax=" + m_drdetails["Tax"].ToString().Replace(",", "."));
                    // The first row of a group seeds the sums; its tax amount is the gross price
                    // minus the net price.
                    if (aggregationrow.Length == 0)
                    {
                        DataRow newrow = m_dtAggregation.NewRow();
                        newrow["AggregationDesc"] = m_drdetails["AggregationDesc"];
                        newrow["Tax"] = Convert.ToDecimal(m_drdetails["Tax"]);
                        newrow["GrossAmount"] = Convert.ToDecimal(m_drdetails["spprice"]);
                        newrow["NetAmount"] = Convert.ToDecimal(m_drdetails["NetPrice"]);
                        newrow["TaxAmount"] = Convert.ToDecimal(m_drdetails["spprice"]) - Convert.ToDecimal(m_drdetails["NetPrice"]);
                        m_dtAggregation.Rows.Add(newrow);
                    }
                    else
                    {
                        DataRow existingrow = aggregationrow[0];
                        // Later rows add to the sums. Example: rows (Food, 10, 11/10) and (Food,
                        // 10, 5.5/5) give gross 16.5, net 15 and tax 1.5.
                        existingrow["GrossAmount"] = Convert.ToDecimal(existingrow["GrossAmount"]) + Convert.ToDecimal(m_drdetails["spprice"]);
                        existingrow["NetAmount"] = Convert.ToDecimal(existingrow["NetAmount"]) + Convert.ToDecimal(m_drdetails["NetPrice"]);
                        existingrow["TaxAmount"] = Convert.ToDecimal(existingrow["TaxAmount"]) + (Convert.ToDecimal(m_drdetails["spprice"]) - Convert.ToDecimal(m_drdetails["NetPrice"]));
                    }
                }
                // Marks the built rows as unchanged. m_drdetails is left pointing at the last
                // detail row.
                m_dtAggregation.AcceptChanges();
            }
        }

        public void PrintDeliveryNoteAsynchronous(long DeliveryId, string PrinterName = null)
        {
            // BeginInvoke runs PrintDeliveryNote on a thread-pool thread, which needs .NET
            // Framework delegate async support. No callback or EndInvoke is used, and errors are
            // caught and logged inside PrintDeliveryNote.
            new PrintDeliveryNoteDelegate(PrintDeliveryNote).BeginInvoke(DeliveryId, PrinterName, null, null);
        }

        public void PrintDeliveryNote(long DeliveryId, string PrinterName = null)
        {
            try
            {
                // A zero or negative id prints nothing.
                if (DeliveryId > 0)
                {
                    // The page handler increments this before its MAX_PAGES check, so the first
                    // page is checked with a count of 2.
                    m_pageCount = 1;
                    m_printdeliveryid = DeliveryId;

                    // The settings are loaded once and reused for every later delivery note on
                    // this instance.
                    if (m_deliveryNotePrintSettings == null)
                    {
                        m_deliveryNotePrintSettings = LoadPrintSettingList(PrintSettings.PrintType.Lieferschein);
                    }

                    // Printer precedence is the explicit argument, then the configured name if it
                    // is non-empty, otherwise the printer the document already holds.
                    m_printDeliveryNote.DocumentName = "Lieferschein: " + DeliveryId.ToString();

                    m_top = GlobalVars.Setting.PrintTop;
                    //Prüfen, ob ein anderer Drucker ausgewählt wurde. 
                    //Falls nicht, prüfen, ob das System einen anderen Drucker vorschlägt.
                    if (PrinterName != null)
                    {
                        m_printDeliveryNote.PrinterSettings.PrinterName = PrinterName;
                    }
                    else if (GlobalVars.Setting.PrinterName.Length > 0)
                    {
                        m_printDeliveryNote.PrinterSettings.PrinterName = GlobalVars.Setting.PrinterName;
                    }

                    // An invalid printer name skips printing without logging.
                    if (m_printDeliveryNote.PrinterSettings.IsValid)
                    {
                        m_printDeliveryNote.Print();
                    }

                    // Print renders all pages before it returns, so the row data can be dropped
                    // afterwards.
                    m_drdetails = null;
                    m_drheader = null;
                    m_dtdetails = null;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Printing.PrintDeliveryNote", true);
            }
        }

        private void m_printDeliveryNote_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            // Detail data is cleared at the start of every page, and the details query below runs
            // again on each page that reaches that section.
            m_currentline = 0;
            m_dtdetails = null;
            m_drheader = null;
            m_drdetails = null;

            m_pageCount++;
            // Example: with MAX_PAGES 100, page k runs with a count of k+1, so pages up to 98 draw
            // content and later passes draw nothing.
            if ((m_printdeliveryid > 0) && (m_pageCount < MAX_PAGES))
            {
                m_printtype = PrintSettings.PrintType.Lieferschein;
                m_drheader = GlobalVars.SQLCommand.DeliveryNoteHeaderRow(m_printdeliveryid);
                List<PrintSettings> settinglist = m_deliveryNotePrintSettings;
                if (settinglist != null && m_drheader != null)
                {
                    // The left margin is kept for positioning the RKSV QR code at the end.
                    int left = Convert.ToInt32(e.MarginBounds.Left);

                    m_printablearea = PrintableArea(e.PageSettings);
                    // Pulls the right edge in by 5 units for every drawing call on this page.
                    m_printablearea.Width = m_printablearea.Width - 5;

                    List<PrintSettings> plist = new List<PrintSettings>();
                    // Header and customer are only considered before any detail row has been
                    // output.
                    if (m_currentDetailRow == 0)
                    {
                        if (!m_headerIsPrinted)
                        {
                            // Settings are drawn in Line, then Column order, so the layout is
                            // built top-down and left to right within a line.
                            plist = settinglist.FindAll(m => m.Section == PrintSettings.PrintSection.Header).OrderBy(l => l.Line).ThenBy(c => c.Column).ToList();
                            foreach (PrintSettings printset in plist)
                            {
                                DrawOnPrintDocument(e, printset);
                            }
                            m_headerIsPrinted = true;
                            // Page-full test used after every section: the cursor plus both page
                            // margins plus the reserved footer height must fit the printable
                            // height. Example: PrintTop 20, PrintBottom 20 and footer 60 on a
                            // height of 1100 break once m_top exceeds 1000.
                            if (m_top + GlobalVars.Setting.PrintBottom + GlobalVars.Setting.PrintTop + m_printFooterHeight > (int)m_printablearea.Height)
                            {
                                // The section flag is already set, so the next pass skips what was
                                // drawn and continues with the following section at the top of the
                                // new page.
                                e.HasMorePages = true;
                                m_top = GlobalVars.Setting.PrintTop;
                                m_previoustop = GlobalVars.Setting.PrintTop;
                                return;
                            }
                            else
                            {
                                e.HasMorePages = false;
                            }
                        }

                        if (!m_CustomerIsPrinted)
                        {
                            // The customer block is drawn only when the header row has a person
                            // id.
                            if (!Convert.IsDBNull(m_drheader["ID_Person"]))
                            {
                                plist = settinglist.FindAll(m => m.Section == PrintSettings.PrintSection.Customer).OrderBy(l => l.Line).ThenBy(c => c.Column).ToList();
                                foreach (PrintSettings printset in plist)
                                {
                                    DrawOnPrintDocument(e, printset);
                                }
                            }
                        }
                        // Set even when there is no person, so the customer section is not retried
                        // on later pages.
                        m_CustomerIsPrinted = true;
                        if (m_top + GlobalVars.Setting.PrintBottom + GlobalVars.Setting.PrintTop + m_printFooterHeight > (int)m_printablearea.Height)
                        {
                            e.HasMorePages = true;
                            m_top = GlobalVars.Setting.PrintTop;
                            m_previoustop = GlobalVars.Setting.PrintTop;
                            return;
                        }
                        else
                        {
                            e.HasMorePages = false;
                        }
                    }

                    if (!m_DetailDescriptionIsPrinted)
                    {
                        plist = settinglist.FindAll(m => m.Section == PrintSettings.PrintSection.DetailDescription).OrderBy(l => l.Line).ThenBy(c => c.Column).ToList();
                        foreach (PrintSettings printset in plist)
                        {
                            DrawOnPrintDocument(e, printset);
                        }

                        m_DetailDescriptionIsPrinted = true;
                        if (m_top + GlobalVars.Setting.PrintBottom + GlobalVars.Setting.PrintTop + m_printFooterHeight > (int)m_printablearea.Height)
                        {
                            e.HasMorePages = true;
                            m_top = GlobalVars.Setting.PrintTop;
                            m_previoustop = GlobalVars.Setting.PrintTop;
                            return;
                        }
                        else
                        {
                            e.HasMorePages = false;
                        }
                    }

                    if (!m_DetailsIsPrinted)
                    {
                        plist = settinglist.FindAll(m => m.Section == PrintSettings.PrintSection.Details).OrderBy(l => l.Line).ThenBy(c => c.Column).ToList();

                        m_dtdetails = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.DeliveryPrint(m_printdeliveryid), DataBase.DatabaseType.LocaleDatabase);
                        if (m_dtdetails.Columns.Contains("cnt"))
                        {
                            // Renames the count column so print settings can address it as Pieces.
                            m_dtdetails.Columns["cnt"].ColumnName = "Pieces";
                        }

                        // Resumes from the first row not yet printed; on the first pass this
                        // starts at 0.
                        for (int i = m_currentDetailRow; i < m_dtdetails.Rows.Count; i++)
                        {
                            m_drdetails = m_dtdetails.Rows[i];
                            // Totals accumulate across pages because each row is visited only
                            // once.
                            m_total += Convert.ToDecimal(m_drdetails["spprice"]);
                            m_nettotal += Convert.ToDecimal(m_drdetails["NetPrice"]);
                            m_currentline = 0;

                            m_drdetails = m_dtdetails.Rows[i];
                            // The index advances before drawing, so after a page break the next
                            // pass starts at the following row; the row that crossed the limit
                            // stays on this page.
                            m_currentDetailRow++;

                            foreach (PrintSettings printset in plist)
                            {
                                DrawOnPrintDocument(e, printset);
                            }

                            if (m_top + GlobalVars.Setting.PrintBottom + GlobalVars.Setting.PrintTop + m_printFooterHeight > (int)m_printablearea.Height)
                            {
                                e.HasMorePages = true;
                                m_top = GlobalVars.Setting.PrintTop;
                                m_previoustop = GlobalVars.Setting.PrintTop;
                                return;
                            }
                            else
                            {
                                e.HasMorePages = false;
                            }
                        }
                        // Reached only after the last row fits, which marks the whole details
                        // section as done.
                        m_drdetails = null;
                        m_dtdetails = null;
                        m_DetailsIsPrinted = true;
                    }

                    if (!m_SummaryIsPrinted)
                    {
                        // Resets the line counter so the summary's own line numbering starts
                        // fresh.
                        m_currentline = 0;
                        plist = settinglist.FindAll(m => m.Section == PrintSettings.PrintSection.Summary).OrderBy(l => l.Line).ThenBy(c => c.Column).ToList();
                        foreach (PrintSettings printset in plist)
                        {
                            DrawOnPrintDocument(e, printset);
                        }

                        m_SummaryIsPrinted = true;
                        if (m_top + GlobalVars.Setting.PrintBottom + GlobalVars.Setting.PrintTop + m_printFooterHeight > (int)m_printablearea.Height)
                        {

                            e.HasMorePages = true;
                            m_top = GlobalVars.Setting.PrintTop;
                            m_previoustop = GlobalVars.Setting.PrintTop;
                            return;
                        }
                        else
                        {
                            e.HasMorePages = false;
                        }
                    }

                    if (!m_FooterIsPrinted)
                    {
                        plist = settinglist.FindAll(m => m.Section == PrintSettings.PrintSection.Footer).OrderBy(l => l.Line).ThenBy(c => c.Column).ToList();
                        foreach (PrintSettings printset in plist)
                        {
                            DrawOnPrintDocument(e, printset);
                        }

                        m_FooterIsPrinted = true;
                        if (m_top + GlobalVars.Setting.PrintBottom + GlobalVars.Setting.PrintTop + m_printFooterHeight > (int)m_printablearea.Height)
                        {
                            e.HasMorePages = true;
                            m_top = GlobalVars.Setting.PrintTop;
                            m_previoustop = GlobalVars.Setting.PrintTop;
                            return;
                        }
                        else
                        {
                            e.HasMorePages = false;
                        }
                    }


                    if (!m_qrIsPrinted)
                    {
                        // The RKSV QR code is drawn only when the RunFiskaltrust setting is on.
                        if (GlobalVars.Setting.RunFiskaltrust == true)
                        {
                            m_top = m_top + GlobalVars.Setting.LineSpace;
                            float printwidth = this.m_printablearea.Width;
                            double printleft = 0;
                            // The QR size is a fraction of the usable width. Example: width 280
                            // and QRWitdh 0.5 give 140; printleft is 0, so the full width is used.
                            double printcenter = (printwidth - printleft) * GlobalVars.Setting.QRWitdh;
                            double f = left;
                            DrawRKSVQR(e, f, printcenter );
                        }
                    }
                }
            }
        }

        public Bitmap QRImage(string QRValueString, double Width)
        {
            try
            {
                // The generated bitmap is square, Width by Width pixels.
                BarcodeWriter qrwriter = new BarcodeWriter();
                qrwriter.Format = BarcodeFormat.QR_CODE;
                qrwriter.Options.Height = (int)Width;
                qrwriter.Options.Width = (int)Width;

                // The caller receives a new Bitmap and is responsible for disposing it.
                return qrwriter.Write(QRValueString);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Printing.QRImage", true);
            }
            // Reached only after a failure, e.g. content the encoder rejects, which is logged
            // first; callers must handle null.
            return null;
        }


        #region Private and static Methods

        ///<summary>
        ///Prüft, ob eine angegebene Schriftart in einem GDI+-Schriftartobjekt verwendet werden kann.
        ///</summary>
        ///<param name="FontName">Der Name der zu prüfenden Schriftart</param>
        ///<returns>True, wenn ein Schriftartobjekt einen gültigen Zeichensatz für die gewünschte Schriftart erstellt, ansonsten false.</returns>
        public static bool FontExists(string FontName)
        {
            // GDI+ substitutes a fallback family when the requested one is not installed, so the
            // resulting Name reveals whether the font was found.
            using (Font fontTester = new Font(FontName, 12, FontStyle.Regular, GraphicsUnit.Pixel))
            {
                // The comparison is case-sensitive, so a name that differs only in case from the
                // installed family name returns false.
                if (fontTester.Name == FontName)
                {

                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        #endregion
    }
}
