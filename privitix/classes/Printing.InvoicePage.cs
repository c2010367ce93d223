/*
 * Draws an invoice page by page for a Windows Forms PrintDocument, and separately prints a
 * one-page merchant receipt. On every call the invoice handler reloads the header row and item
 * table, then draws its sections in a fixed order: header, customer, item captions, items,
 * summary, aggregation, tax, payments, customer receipt, footer, fiscal QR code and zero-bill
 * block. Shared fields carry progress from one call to the next: a printed flag for each section,
 * resume indexes for item, tax and payment rows, running totals and the vertical cursor m_top.
 * When the cursor passes the usable height, the handler sets HasMorePages and returns. The next
 * call skips finished sections and continues where it stopped. Nothing here sets the flags or
 * indexes back, so each new job depends on them starting cleared.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using ZXing;
using ZXing.Common;
using Newtonsoft.Json;
using System.Drawing.Imaging;

namespace privitix.classes
{
    partial class Printing
    {
        #region Functions
        /// <summary>
        /// Печать счета
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void m_printInvoice_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            // Per-call state is cleared first. The header row and item table are queried again
            // below on every page, so only the progress fields survive from a previous call.
            m_currentline = 0;
            m_dtdetails = null;
            m_drheader = null;
            m_drdetails = null;

            int ftSigningLogRows = 0;
            m_pageCount++;
            // Nothing is drawn without an invoice id, or once m_pageCount reaches MAX_PAGES.
            // HasMorePages then stays at its default false and the job ends. The count is
            // incremented before the test, so with a MAX_PAGES of 10 at most nine pages are drawn.
            if (m_printinvoiceid > 0 && m_pageCount < MAX_PAGES)
            {
                if (m_printCompact)
                {
                    m_printtype = entity.PrintSettings.PrintType.RechnungKompakt;
                }
                else
                {
                    m_printtype = entity.PrintSettings.PrintType.Rechnung;
                }

                m_drheader = GlobalVars.SQLCommand.InvoiceHeaderRow(m_printinvoiceid);
                m_dtdetails = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.InvoicePrint(m_printinvoiceid), DataBase.DatabaseType.LocaleDatabase);
                // The query's "cnt" column is renamed so it is addressed as "Pieces" from here on.
                // Because the table is reloaded on every call, the rename runs each time.
                if (m_dtdetails.Columns.Contains("cnt"))
                {
                    m_dtdetails.Columns["cnt"].ColumnName = "Pieces";
                }

                int printcount = Convert.ToInt32(m_drheader["PrintCount"]);
                // A print count above zero on the first page means the invoice was printed before,
                // so this output is marked as a copy.
                if (m_pageCount == 1)
                {
                    m_printcopy = printcount > 0 ? true : false;
                }
                // ftZeroBillData holds a JSON list of StringToKnow entries. The first entry's Code
                // serves as a banner above the header, and each later entry is printed in the
                // zero-bill block at the end. Empty data leaves the list empty.
                string ftZeroBillData = m_drheader["ftZeroBillData"].ToString();
                List<entity.StringToKnow> lstZeroBill = new List<entity.StringToKnow>();
                if (!string.IsNullOrEmpty(ftZeroBillData))
                {
                    lstZeroBill = JsonConvert.DeserializeObject<List<entity.StringToKnow>>(ftZeroBillData);
                }
                // More than one zero-bill entry with fiskaltrust on forces the full layout.
                // Because the field itself is changed, this also holds for later page calls.
                if (lstZeroBill.Count > 1 && GlobalVars.Setting.RunFiskaltrust)
                {
                    m_printCompact = false;
                }

                // Compact settings apply only when compact printing is on and a compact list
                // exists; otherwise the full invoice settings are used.
                List<entity.PrintSettings> printingSettings = m_printCompact && m_compactInvoiceprintsettings != null ? m_compactInvoiceprintsettings : m_invoiceprintsettings;
                if (printingSettings != null && m_drheader != null)
                {
                    int left = e.MarginBounds.Left;
                    int top = e.MarginBounds.Top;
                    // The usable area comes from the page settings and is narrowed by 5 units
                    // before anything is drawn; its Height drives every page-break test below.
                    m_printablearea = PrintableArea(e.PageSettings);
                    m_printablearea.Width -= 5;

                    // ID_Table is updated only when the header has a value; otherwise it keeps
                    // whatever it held before.
                    if (!Convert.IsDBNull(m_drheader["ID_Table"]))
                    {
                        ID_Table = Convert.ToInt32(m_drheader["ID_Table"]);
                    }

                    // Header and customer are considered only while no item row has been drawn.
                    // When a later page resumes mid-items, both are skipped.
                    if (m_currentDetailRow == 0)
                    {
                        #region Header
                        if (!m_headerIsPrinted)
                        {
                            try
                            {
                                // A non-empty zero-bill payload prints its first entry's Code
                                // between two rules above the header. Any exception here, an empty
                                // deserialized list included, is swallowed so the configured
                                // header still prints.
                                if (!string.IsNullOrEmpty(ftZeroBillData))
                                {
                                    DrawOnPrintDocument(e, "<hr/>", 100, "left", 1, 1, GlobalVars.Setting.PrintHeaderFont.FontFamily.Name, 5, 1, "#000000", "#ffffff", lstZeroBill[0].Code);
                                    DrawOnPrintDocument(e, "<content/>", 100, "left", 2, 1, GlobalVars.Setting.PrintHeaderFont.FontFamily.Name, GlobalVars.Setting.PrintHeaderFont.Size, 1, "#000000", "#ffffff", lstZeroBill[0].Code);
                                    DrawOnPrintDocument(e, "<hr/>", 100, "left", 3, 1, GlobalVars.Setting.PrintHeaderFont.FontFamily.Name, 5, 1, "#000000", "#ffffff", lstZeroBill[0].Code);
                                }
                            }
                            catch
                            {
                            }

                            // Every section draws its settings sorted by Line, then Column, so
                            // layout order follows those values and not the stored order of the
                            // list.
                            List<entity.PrintSettings> lstSettings = printingSettings.FindAll(delegate(entity.PrintSettings m) { return m.Section == entity.PrintSettings.PrintSection.Header; }).OrderBy(l => l.Line)
                            .ThenBy(c => c.Column).ToList();
                            foreach (var setting in lstSettings)
                            {
                                DrawOnPrintDocument(e, setting);
                            }
                            m_headerIsPrinted = true;

                            // This is the page-break test used after each block: the cursor plus
                            // the top and bottom margins and the reserved footer height must fit
                            // the printable height. For example m_top 900, PrintTop 40,
                            // PrintBottom 40 and footer 60 give 1040. That exceeds a height of
                            // 1000, so the page ends, the cursor returns to PrintTop and the next
                            // call starts with the next unfinished section.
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
                        #endregion

                        #region Customer
                        // The customer block is drawn only when the invoice has an ID_Person. It
                        // is marked printed either way, so it is never retried.
                        if (!m_CustomerIsPrinted && !Convert.IsDBNull(m_drheader["ID_Person"]))
                        {
                            List<entity.PrintSettings> lstSettings = printingSettings.FindAll(delegate(entity.PrintSettings m) { return m.Section == entity.PrintSettings.PrintSection.Customer; }).OrderBy(l => l.Line)
                            .ThenBy(c => c.Column).ToList();
                            foreach (var setting in lstSettings)
                            {
                                DrawOnPrintDocument(e, setting);
                            }
                        }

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

                        #endregion
                    }

                    #region DetailDescription
                    // Item captions are not limited to the first page, but the flag keeps them to
                    // a single printing per job.
                    if (!m_DetailDescriptionIsPrinted)
                    {
                        List<entity.PrintSettings> lstSettings = printingSettings.FindAll(delegate(entity.PrintSettings m) { return m.Section == entity.PrintSettings.PrintSection.DetailDescription; }).OrderBy(l => l.Line)
                                .ThenBy(c => c.Column).ToList();
                        foreach (var setting in lstSettings)
                        {
                            DrawOnPrintDocument(e, setting);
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
                    #endregion

                    #region Details
                    if (!m_DetailsIsPrinted)
                    {
                        List<entity.PrintSettings> lstSettings = printingSettings.FindAll(delegate(entity.PrintSettings m) { return m.Section == entity.PrintSettings.PrintSection.Details; }).OrderBy(l => l.Line)
                                .ThenBy(c => c.Column).ToList();

                        string note = "";
                        #region detail row
                        // The loop starts at m_currentDetailRow, so a continuation page resumes
                        // with the first undrawn row. The index and the totals advance before the
                        // row is drawn and checked. A row that pushes past the limit is therefore
                        // finished on the current page, and the next call begins with the
                        // following row.
                        for (int i = m_currentDetailRow; i < m_dtdetails.Rows.Count; i++)
                        {
                            m_drdetails = m_dtdetails.Rows[i];
                            // Totals of spprice, NetPrice and GivenRebate accumulate in fields
                            // across page calls, so they cover the whole invoice only after the
                            // last row. Each of these columns must be non-null to convert.
                            m_total += Convert.ToDecimal(m_drdetails["spprice"]);
                            m_nettotal += Convert.ToDecimal(m_drdetails["NetPrice"]);
                            m_totalgivenrebate += Convert.ToDecimal(m_drdetails["GivenRebate"]);

                            m_currentline = 0;
                            m_drdetails = m_dtdetails.Rows[i];
                            m_currentDetailRow++;

                            // With SeparateCollectorByInvoice on, a non-empty note that differs
                            // from the previous row's is drawn as a heading before the row, so
                            // consecutive rows with the same note share one heading. The tracker
                            // is local to the call, so after a page break the heading is drawn
                            // again above the first row of the new page.
                            if (GlobalVars.Setting.SeparateCollectorByInvoice &&
                                !Convert.IsDBNull(m_drdetails["note"]) && !string.IsNullOrEmpty(m_drdetails["note"].ToString()) &&
                                note != m_drdetails["note"].ToString())
                            {
                                note = m_drdetails["note"].ToString();
                                DrawOnPrintDocument(e, "<content/>", 100, "left", 10, 1, GlobalVars.Setting.PrintFontName, GlobalVars.Setting.PrintHeaderFont.SizeInPoints, 1,
                                "#000000", "#ffffff", note);
                                m_currentline = 0;
                            }
                            foreach (entity.PrintSettings setting in lstSettings)
                            {
                                DrawOnPrintDocument(e, setting);
                                // If drawing a setting left m_printVoucherQR set, the row's
                                // ProductionInfo is drawn as a 100 by 100 voucher QR right after
                                // it. The flag is then cleared, so one trigger yields one code.
                                if (m_printVoucherQR)
                                {
                                    string referenceCode = m_drdetails["ProductionInfo"].ToString();
                                    DrawVoucherQR(e, 100, 100, referenceCode);
                                    m_printVoucherQR = false;
                                }
                            }
                            #region Scaling data
                            // Scale items with a non-zero weight get an extra caption line and a
                            // thin rule, in the full layout only. A DBNull weight is tested first,
                            // so it never reaches the decimal conversion.
                            if (!m_printCompact && GlobalVars.Setting.Scaling &&
                                !Convert.IsDBNull(m_drdetails["weight"]) && Convert.ToDecimal(m_drdetails["weight"]) != 0)
                            {
                                // The caption and its size-2 rule use consecutive Line values near
                                // Int32.MaxValue, with the rule one higher than the caption.
                                entity.PrintSettings setting = new entity.PrintSettings(Privitix.Languages.Resources.Print_ScalingItemData);
                                setting.Line = Int32.MaxValue - 10;
                                DrawOnPrintDocument(e, setting);

                                setting = new entity.PrintSettings(string.Empty);
                                setting.Line = Int32.MaxValue - 9;
                                setting.FontSize = 2;
                                setting.Type = "<hr/>";
                                DrawOnPrintDocument(e, setting);
                            }
                            #endregion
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
                        #endregion

                        #region Agregation
                        // Aggregation data is built only when the active settings contain an
                        // Aggregation section, and only here, after the last item row.
                        if (printingSettings.Where(q => q.Section == entity.PrintSettings.PrintSection.Aggregation).Count() > 0)
                        {
                            CreateAggregationData();
                        }
                        #endregion

                        // This point is reached only after every item row has been drawn. The
                        // table is released and the block is marked done.
                        m_drdetails = null;
                        m_dtdetails = null;

                        m_DetailsIsPrinted = true;
                    }
                    #endregion

                    #region Summary
                    if (!m_SummaryIsPrinted)
                    {
                        // The summary starts on fresh line numbering. Like the other sections, it
                        // is marked printed before the page-break check, so it is not redrawn on
                        // the next page.
                        m_currentline = 0;
                        List<entity.PrintSettings> lstSettings = printingSettings.FindAll(delegate(entity.PrintSettings m) { return m.Section == entity.PrintSettings.PrintSection.Summary; }).OrderBy(l => l.Line)
                                .ThenBy(c => c.Column).ToList();
                        foreach (var setting in lstSettings)
                        {
                            DrawOnPrintDocument(e, setting);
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
                    #endregion


                    #region Aggregation
                    {
                        // Aggregation has no printed flag and no page-break check of its own. It
                        // draws every row of m_dtAggregation through the shared m_dtdetails and
                        // m_drdetails fields. m_dtAggregation is cleared afterwards, so later page
                        // calls draw nothing here unless it is filled again.
                        m_currentline = 0;
                        List<entity.PrintSettings> lstSettings = printingSettings.FindAll(delegate(entity.PrintSettings m) { return m.Section == entity.PrintSettings.PrintSection.Aggregation; }).OrderBy(l => l.Line)
                                .ThenBy(c => c.Column).ToList();

                        m_dtdetails = m_dtAggregation;
                        if (m_dtdetails != null && lstSettings.Count() > 0)
                        {
                            for (int i = 0; i < m_dtdetails.Rows.Count; i++)
                            {
                                m_drdetails = m_dtdetails.Rows[i];
                                foreach (var setting in lstSettings)
                                {
                                    DrawOnPrintDocument(e, setting);
                                }

                                m_currentline = 0;
                            }

                            m_dtAggregation = null;
                            m_dtdetails = null;
                        }
                    }
                    // These are cleared again unconditionally, so the tax and payment blocks start
                    // without a stale table even when there are no aggregation settings.
                    m_currentline = 0;
                    m_dtAggregation = null;
                    m_dtdetails = null;
                    #endregion

                    #region Tax

                    if (!m_TaxIsPrinted)
                    {
                        List<entity.PrintSettings> lstSettings = printingSettings.FindAll(delegate(entity.PrintSettings m) { return m.Section == entity.PrintSettings.PrintSection.Tax; }).OrderBy(l => l.Line)
                                .ThenBy(c => c.Column).ToList();

                        if (lstSettings.Count() > 0)
                        {
                            // IncreaseInvoicePrint runs before the tax rows load, and only when
                            // tax settings exist. ftSigningLogRows is a local starting at zero, so
                            // the check prevents only a repeat within one call. A call that
                            // resumes the tax rows runs it again.
                            if (ftSigningLogRows == 0)
                            {
                                ftSigningLogRows = Convert.ToInt32(GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.IncreaseInvoicePrint(m_printinvoiceid), DataBase.DatabaseType.LocaleDatabase));
                            }
                            m_dtdetails = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.InvoiceTax(m_printinvoiceid), DataBase.DatabaseType.LocaleDatabase);

                            // Tax rows resume from m_currentTaxRow and add GrossAmount to
                            // m_totalTax. The tax table is requeried on each call, so the index is
                            // valid only while the query returns rows in the same order.
                            for (int i = m_currentTaxRow; i < m_dtdetails.Rows.Count; i++)
                            {
                                m_currentline = 0;
                                m_drdetails = m_dtdetails.Rows[i];
                                m_currentTaxRow++;
                                m_totalTax += Convert.ToDecimal(m_drdetails["GrossAmount"]);

                                foreach (var setting in lstSettings)
                                {
                                    DrawOnPrintDocument(e, setting);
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
                        }

                        // Reached after the last tax row, or at once when no tax settings exist;
                        // in both cases the section is marked done.
                        m_drdetails = null;
                        m_dtdetails = null;

                        m_TaxIsPrinted = true;
                    }
                    #endregion

                    #region Payments

                    if (!m_PaymentsIsPrinted)
                    {
                        List<entity.PrintSettings> lstSettings = printingSettings.FindAll(delegate(entity.PrintSettings m) { return m.Section == entity.PrintSettings.PrintSection.Payments; }).OrderBy(l => l.Line)
                                .ThenBy(c => c.Column).ToList();

                        if (lstSettings.Count() > 0)
                        {
                            m_dtdetails = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.InvoicePayments(m_printinvoiceid), DataBase.DatabaseType.LocaleDatabase);
                            // Payments follow the tax pattern. Rows resume from
                            // m_currentPaymentRow, and PaymentAmount adds to m_totalPayments. The
                            // section is marked done only after its last row fits on a page.
                            for (int i = m_currentPaymentRow; i < m_dtdetails.Rows.Count; i++)
                            {
                                m_currentline = 0;
                                m_drdetails = m_dtdetails.Rows[i];
                                m_totalPayments += Convert.ToDecimal(m_drdetails["PaymentAmount"]);
                                m_currentPaymentRow++;

                                foreach (var setting in lstSettings)
                                {
                                    DrawOnPrintDocument(e, setting);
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
                        }
                        m_drdetails = null;
                        m_dtdetails = null;

                        m_PaymentsIsPrinted = true;
                    }

                    #endregion

                    // A non-empty CustomerReciept text from the header is printed bold in Courier
                    // New between two rules, one LineSpace below the cursor. It has no break check
                    // of its own. It is skipped once the footer flag is set, so it is not repeated
                    // on a page that follows the footer.
                    if (!m_FooterIsPrinted && !Convert.IsDBNull(m_drheader["CustomerReciept"]) && m_drheader["CustomerReciept"].ToString() != string.Empty)
                    {
                        m_currentline = 0;
                        m_top = m_top + GlobalVars.Setting.LineSpace;
                        entity.PrintSettings setting = new entity.PrintSettings("-");
                        setting.Bold = true;
                        setting.Type = "<hr/>";
                        setting.Line = 1;
                        setting.FontSize = 3;
                        setting.FontFamily = "Courier New";
                        DrawOnPrintDocument(e, setting);
                        setting = new entity.PrintSettings(m_drheader["CustomerReciept"].ToString());
                        setting.Bold = true;
                        setting.FontSize = 7;
                        setting.Line = 2;
                        setting.Align = "left";
                        setting.Width = 100;
                        setting.FontFamily = "Courier New";
                        DrawOnPrintDocument(e, setting);
                        setting = new entity.PrintSettings("-");
                        setting.Bold = true;
                        setting.Type = "<hr/>";
                        setting.Line = 3;
                        setting.FontSize = 3;
                        setting.FontFamily = "Courier New";
                        DrawOnPrintDocument(e, setting);
                    }

                    #region Footer
                    if (!m_FooterIsPrinted)
                    {
                        List<entity.PrintSettings> lstSettings = printingSettings.FindAll(delegate(entity.PrintSettings m) { return m.Section == entity.PrintSettings.PrintSection.Footer; }).OrderBy(l => l.Line)
                                .ThenBy(c => c.Column).ToList();
                        foreach (var setting in lstSettings)
                        {
                            DrawOnPrintDocument(e, setting);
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
                    #endregion
                    #region RKSVQR
                    // The fiscal QR is drawn only with fiskaltrust on. In compact mode it also
                    // needs more than one zero-bill entry. Its size is the printable width times
                    // QRWitdh, for example 280 × 0.5 = 140, placed at the left margin.
                    if (!m_qrIsPrinted && GlobalVars.Setting.RunFiskaltrust)
                    {
                        if (!m_printCompact || lstZeroBill.Count > 1)
                        {
                            m_top += GlobalVars.Setting.LineSpace;
                            double printablewidth = m_printablearea.Width;
                            double barcodesize = printablewidth * GlobalVars.Setting.QRWitdh;
                            double barcodeleft = left;
                            DrawRKSVQR(e, barcodeleft, barcodesize);
                        }
                    }

                    #region ZeroBill
                    // Each zero-bill entry after the first is drawn as a rule and its Code,
                    // followed by either an AZTEC code or its Value as text.
                    if (lstZeroBill.Count > 1 && GlobalVars.Setting.RunFiskaltrust)
                    {
                        for (int i = 1; i < lstZeroBill.Count; i++)
                        {
                            DrawOnPrintDocument(e, "<hr/>", 100, "left", 1, 1, GlobalVars.Setting.PrintHeaderFont.FontFamily.Name, 3, 1, "#000000", "#ffffff", lstZeroBill[0].Code);

                            DrawOnPrintDocument(e, "<content/>", 100, "left", 2, 1, GlobalVars.Setting.PrintHeaderFont.FontFamily.Name, GlobalVars.Setting.PrintHeaderFont.Size, 1, "#000000", "#ffffff", lstZeroBill[i].Code);

                            // The barcode spans the full printable width, so the centring offset
                            // (width − size) / 2 is zero and the code starts at the left margin.
                            // m_top advances by its size so that later entries go below it.
                            double barcodewidth = m_printablearea.Width;
                            double barcodesize = barcodewidth;
                            double barcodeOffset = left + (m_printablearea.Width - barcodesize) / 2;
                            if (lstZeroBill[i].Format == FiskalTrust.Format.AZTEC)
                            {
                                try
                                {
                                    BarcodeWriter writer = new BarcodeWriter();
                                    writer.Format = BarcodeFormat.AZTEC;
                                    writer.Options.Height = (int)barcodesize;
                                    writer.Options.Width = (int)barcodesize;
                                    Bitmap qr = writer.Write(lstZeroBill[i].Value);
                                    e.Graphics.DrawImage(qr, (int)barcodeOffset, (int)m_top, (int)barcodesize, (int)barcodesize);
                                    m_top += barcodesize;
                                }
                                catch (Exception ex)
                                {
                                    // A failed barcode is logged and the cursor is not moved, so
                                    // the next entry draws at the same height.
                                    Log.LogError(ex, "Printing.m_printInvoice_PrintPage.Print.AZTEC", true);
                                }
                            }
                            else if (lstZeroBill[i].Code.ToLower().IndexOf("beleg #") == -1 && lstZeroBill[i].Code.ToLower().IndexOf("jahresbeleg") == -1)
                            {
                                DrawOnPrintDocument(e, "<content/>", 100, "left", 3, 1, GlobalVars.Setting.PrintHeaderFont.FontFamily.Name, GlobalVars.Setting.PrintHeaderFont.Size, 1, "#000000", "#ffffff", lstZeroBill[i].Value);
                            }
                        }
                    }
                    #endregion
                    #endregion
                }
            }
        }
        /// <summary>
        /// Печать копии чека для продавца
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void merchantReciept_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            // The merchant copy is a single page. HasMorePages is never set, so the job ends after
            // this call. The cursor restarts at PrintTop plus one LineSpace.
            try
            {
                m_currentline = 0;
                m_top = GlobalVars.Setting.PrintTop;
                m_top = m_top + GlobalVars.Setting.LineSpace;
                // MerchantReciept is read from m_drheader, which the invoice page handler loads.
                // If it is null, the exception is caught and logged and nothing more is drawn.
                entity.PrintSettings setting = new entity.PrintSettings(m_drheader["MerchantReciept"].ToString());
                setting.Bold = true;
                setting.FontSize = 7;
                setting.FontFamily = "Courier New";
                DrawOnPrintDocument(e, setting);

                // Each redeemed voucher gets its own 100 by 100 QR code, built from its Code.
                if (m_voucherRedeemList != null && m_voucherRedeemList.Count() > 0)
                {
                    foreach (var voucher in m_voucherRedeemList)
                    {
                        DrawVoucherQR(e, 100, 100, voucher.Code);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Printing.merchantReciept_PrintPage", true);
            }

        }
        #endregion
    }
}
