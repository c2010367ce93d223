/*
 * Prints invoices for the partial Printing class, either by handing the job to a print server or
 * by printing locally. PrintInvoiceAsync first fills the shared _printJob with settings and three
 * invoice tables from the local database and calls SendToPrintServerAsync; only if that returns
 * false does it fall through to local printing. PrintInvoice is the same local path without the
 * print server step. Both methods lazily cache the compact and normal print setting lists, set the
 * m_printinginvoice and m_runningPrintJob flags, and print each copy through m_printinvoice,
 * adding a merchant receipt and a web transfer when the header row asks for them.
 */
using Privitix.Languages;
using privitix.classes.entity;
using PdfSharp.Drawing;
using System;
using System.Data;
using System.Drawing.Printing;
using System.Text;
using System.Threading.Tasks;

namespace privitix.classes
{
    internal partial class Printing
    {
        /// <summary>
        /// Does nothing for an InvoiceId of zero or less except clear m_printinginvoice. Compact
        /// asks for the compact layout, but it is forced off once compact settings have been found
        /// missing.
        /// </summary>
        public async Task PrintInvoiceAsync(long InvoiceId, String PrinterName = null, int Copies = 1, bool Compact = false)
        {
            try
            {
                if (InvoiceId > 0)
                {
                    m_printinginvoice = true;
                    // Cleared at the start so a value left from an earlier invoice cannot start a
                    // transfer of this one.
                    m_invoiceToTransfer = false;

                    // After the compact list has been found too short once, every later call skips
                    // compact without reloading that list.
                    if (m_noCompactPrintSettingExist)
                    {
                        Compact = false;
                    }

                    // Print Server
                    if (GlobalVars.Setting.PrintServerExists)
                    {
                        _printJob.Settings.InvoiceId = InvoiceId;
                        _printJob.Settings.PosNr = GlobalVars.Setting.POSNR;
                        _printJob.Settings.PrinterName = PrinterName;
                        _printJob.Settings.LastBonNumber = GlobalVars.Billing.LastBonNumber;
                        _printJob.Settings.StringToKnowList = StringsToKnow;
                        _printJob.Settings.RunOffline = GlobalVars.WebTransfer.RunOffline;
                        _printJob.Settings.UserName = GlobalVars.Setting.DatabaseUser;
                        _printJob.Settings.VoucherProductId = GlobalVars.Setting.VoucherProductId;
                        _printJob.Settings.Compact = Compact;
                        // The job title is the invoice id plus the table description when there is
                        // one, e.g. invoice 1042 with m_tabledesc "T5" gives "1042 T5", and with
                        // an empty description just "1042".
                        _printJob.Settings.Title = InvoiceId.ToString() + (String.IsNullOrEmpty(m_tabledesc) ? "" : " " + m_tabledesc);
                        _printJob.Settings.Copies = Copies;
                        _printJob.Settings.PrintType = (Compact ? PrintSettings.PrintType.RechnungKompakt : PrintSettings.PrintType.Rechnung);

                        // Header, item and payment rows are all read from the local database for
                        // this invoice and sent with the job.
                        _printJob.Data = new PrintData()
                        {
                            HeaderDataTable = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.InvoiceHeader(InvoiceId), DataBase.DatabaseType.LocaleDatabase),
                            ItemDataTable = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.InvoicePrint(InvoiceId), DataBase.DatabaseType.LocaleDatabase),
                            PaymentDataTable = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.InvoicePayments(InvoiceId), DataBase.DatabaseType.LocaleDatabase),
                        };

                        // A true result means the server accepted the job, so nothing is printed
                        // locally. A false result covers an empty server URL, a failed HTTP status
                        // or an exception, and in each case the invoice is printed locally
                        // instead.
                        if (await SendToPrintServerAsync())
                        {
                            return;
                        }
                    }

                    m_runningPrintJob = true;
                    m_lastPrintJobStarted = System.DateTime.Now;
                    // The page count is set once per job, not once per copy.
                    m_pageCount = 1;

                    m_printCompact = Compact;

                    // The compact list is loaded once and kept. It is not loaded again after it
                    // has been marked missing.
                    if (m_compactInvoiceprintsettings == null && m_noCompactPrintSettingExist == false)
                    {
                        m_compactInvoiceprintsettings = LoadPrintSettingList(PrintSettings.PrintType.RechnungKompakt);
                    }
                    // The compact layout needs at least three settings. With, say, two entries the
                    // list is cleared, the missing flag is set and this call prints the normal
                    // layout. When m_printCompact is false the Count check is skipped, so a null
                    // list is never read here.
                    if (m_printCompact && (m_compactInvoiceprintsettings.Count < 3))
                    {
                        m_compactInvoiceprintsettings.Clear();
                        m_noCompactPrintSettingExist = true;
                        m_printCompact = false;
                        Compact = false;
                    }

                    if (m_invoiceprintsettings == null)
                    {
                        m_invoiceprintsettings = LoadPrintSettingList(PrintSettings.PrintType.Rechnung);
                    }

                    // Each copy repeats the whole sequence: reset, choose the printer, print,
                    // merchant receipt, transfer and clearing the rows. A Copies value of zero or
                    // less prints nothing.
                    for (int copy = 1; copy <= Copies; copy++)
                    {
                        ResetIsPrinted();
                        m_printinvoiceid = InvoiceId;
                        m_printinvoice.DocumentName = Resources.tInvoice + ": " + InvoiceId.ToString();
                        // The vertical start position is reset for every copy, so each copy begins
                        // at the configured top margin.
                        m_top = GlobalVars.Setting.PrintTop;
                        // An explicit PrinterName wins over the configured printer. If both are
                        // missing or empty, m_printinvoice keeps whatever printer it was set to
                        // before.
                        if (PrinterName != null)
                        {
                            m_printinvoice.PrinterSettings.PrinterName = PrinterName;
                            // "PDF+Email" is not a real printer. The invoice goes to InvoicePDF
                            // with m_email, and the method returns at once, so only one PDF is
                            // made no matter what Copies is.
                            if (PrinterName == "PDF+Email")
                            {
                                InvoicePDF(m_email, InvoiceId);
                                return;
                            }
                        }
                        else if (GlobalVars.Setting.PrinterName.Length > 0)
                        {
                            m_printinvoice.PrinterSettings.PrinterName = GlobalVars.Setting.PrinterName;
                        }
                        // An invalid printer setting skips the print without raising an error.
                        if (m_printinvoice.PrinterSettings.IsValid)
                        {
                            m_printinvoice.Print();
                        }

                        // The merchant receipt is printed only when the header row has a non-null,
                        // non-empty MerchantReciept value and TerminalSignature is true. It always
                        // goes to the configured printer, not to PrinterName.
                        if (m_drheader != null && !Convert.IsDBNull(m_drheader["MerchantReciept"]) && (m_drheader["MerchantReciept"].ToString() != string.Empty) && TerminalSignature)
                        {
                            m_merchantReciept.DocumentName = "Merchant_ " + InvoiceId.ToString();
                            m_merchantReciept.PrinterSettings.PrinterName = GlobalVars.Setting.PrinterName;
                            m_merchantReciept.Print();
                        }

                        // Checked after printing, so only a flag set while this copy was printed
                        // leads to the transfer.
                        if (m_invoiceToTransfer)
                        {
                            await GlobalVars.WebTransfer.SendInvoicesAsync(InvoiceId);
                        }

                        // The cached rows are dropped after each copy, so the next copy or invoice
                        // reads its own data again.
                        m_drdetails = null;
                        m_drheader = null;
                        m_dtdetails = null;
                    }

                    m_runningPrintJob = false;
                }
                m_printinginvoice = false;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Printing.PrintInvoice", true);
                m_runningPrintJob = false;
                m_printinginvoice = false;
            }
            finally
            {
                m_printinginvoice = false;
            }
        }

        /// <summary>
        /// Synchronous version of PrintInvoiceAsync that never tries the print server and always
        /// prints locally. The steps and state handling are otherwise the same.
        /// </summary>
        public void PrintInvoice(long InvoiceId, String PrinterName = null, int Copies = 1, bool Compact = false)
        {
            try
            {
                if (InvoiceId > 0)
                {
                    m_printinginvoice = true;
                    m_invoiceToTransfer = false;

                    if (m_noCompactPrintSettingExist)
                    {
                        Compact = false;
                    }

                    m_runningPrintJob = true;
                    m_lastPrintJobStarted = System.DateTime.Now;
                    m_pageCount = 1;

                    m_printCompact = Compact;

                    if (m_compactInvoiceprintsettings == null && m_noCompactPrintSettingExist == false)
                    {
                        m_compactInvoiceprintsettings = LoadPrintSettingList(PrintSettings.PrintType.RechnungKompakt);
                    }
                    if (m_printCompact && (m_compactInvoiceprintsettings.Count < 3))
                    {
                        m_compactInvoiceprintsettings.Clear();
                        m_noCompactPrintSettingExist = true;
                        m_printCompact = false;
                        Compact = false;
                    }

                    if (m_invoiceprintsettings == null)
                    {
                        m_invoiceprintsettings = LoadPrintSettingList(PrintSettings.PrintType.Rechnung);
                    }

                    for (int copy = 1; copy <= Copies; copy++)
                    {
                        ResetIsPrinted();
                        m_printinvoiceid = InvoiceId;
                        m_printinvoice.DocumentName = Resources.tInvoice + ": " + InvoiceId.ToString();
                        m_top = GlobalVars.Setting.PrintTop;
                        if (PrinterName != null)
                        {
                            m_printinvoice.PrinterSettings.PrinterName = PrinterName;
                            if (PrinterName == "PDF+Email")
                            {
                                InvoicePDF(m_email, InvoiceId);
                                return;
                            }
                        }
                        else if (GlobalVars.Setting.PrinterName.Length > 0)
                        {
                            m_printinvoice.PrinterSettings.PrinterName = GlobalVars.Setting.PrinterName;
                        }
                        if (m_printinvoice.PrinterSettings.IsValid)
                        {
                            m_printinvoice.Print();
                        }

                        if (m_drheader != null && !Convert.IsDBNull(m_drheader["MerchantReciept"]) && (m_drheader["MerchantReciept"].ToString() != string.Empty) && TerminalSignature)
                        {
                            m_merchantReciept.DocumentName = "Merchant_ " + InvoiceId.ToString();
                            m_merchantReciept.PrinterSettings.PrinterName = GlobalVars.Setting.PrinterName;
                            m_merchantReciept.Print();
                        }

                        if (m_invoiceToTransfer)
                        {
                            // The transfer task is started but not awaited, so the loop goes on
                            // before the transfer finishes.
                            GlobalVars.WebTransfer.SendInvoicesAsync(InvoiceId).ConfigureAwait(false);
                        }

                        m_drdetails = null;
                        m_drheader = null;
                        m_dtdetails = null;
                    }

                    m_runningPrintJob = false;
                }
                m_printinginvoice = false;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Printing.PrintInvoice", true);
                m_runningPrintJob = false;
                m_printinginvoice = false;
            }
            finally
            {
                m_printinginvoice = false;
            }
        }

        /// <summary>
        /// Posts the already filled _printJob as JSON and reports whether the server answered with
        /// a success status. Callers must set _printJob.Data first, because it is read without a
        /// null check.
        /// </summary>
        public async Task<bool> SendToPrintServerAsync()
        {
            try
            {
                if (String.IsNullOrEmpty(GlobalVars.Setting.PrintServerUrl))
                {
                    return false;
                }

                // Renames item columns in place, cnt to Pieces and total to spprice, so the JSON
                // carries those names. The shared DataTable keeps the new names afterwards.
                if (_printJob.Data.ItemDataTable != null)
                {
                    if (_printJob.Data.ItemDataTable.Columns.Contains("cnt"))
                    {
                        _printJob.Data.ItemDataTable.Columns["cnt"].ColumnName = "Pieces";
                    }
                    if (_printJob.Data.ItemDataTable.Columns.Contains("total"))
                    {
                        _printJob.Data.ItemDataTable.Columns["total"].ColumnName = "spprice";
                    }
                }

                // The path is appended directly to the configured value, so PrintServerUrl must
                // end with "/" for the result to be a path under it.
                Uri sendto = new Uri(GlobalVars.Setting.PrintServerUrl + "Printing/Print");
                var jsonString = _printJob.ToJson();

                var dataString = new System.Net.Http.StringContent(jsonString, Encoding.UTF8, "application/json");
                using (var client = new System.Net.Http.HttpClient())
                {
                    client.BaseAddress = sendto;
                    // Posting to an empty relative URI resolves to BaseAddress, which is the full
                    // Printing/Print endpoint.
                    var response = await client.PostAsync("", dataString);
                    if (response.IsSuccessStatusCode)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                // Errors are logged and reported as false, so the caller falls back to local
                // printing.
                Log.LogError(ex, "Printing.SendInvoiceToPrintServer", true);
                return false;
            }
        }
    }
}
