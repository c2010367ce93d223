/*
 * Prints two kinds of slips from the shared detail table m_dtdetails: a one-page table bill using
 * the TischBon print settings, and production slips for one or more kitchen or bar printers using
 * the Produktion settings. Each job sets the printer name, resets the page top and calls Print()
 * on a PrintDocument; the PrintPage handlers then pick the settings rows of each section and hand
 * every row to DrawOnPrintDocument, which advances m_top and m_currentline. Before drawing, both
 * paths reshape m_dtdetails in place: they rename columns, attach side dishes to their main items
 * and merge rows with equal unit price into one, flagging the rest through an added Deleted
 * column. Production slips can also go to a print server instead of local printing. In per-piece
 * mode they repeat, printing one piece per slip, until no pieces are left for that printer.
 */
namespace privitix.classes
{
  using System;
  using System.Data;
  using System.Collections.Generic;
  using System.Linq;
  using System.Drawing;
  using System.Drawing.Imaging;
  using System.Drawing.Printing;
  using System.Windows.Forms;
  using System.Threading.Tasks;

  internal partial class Printing
  {
    #region Table

    public PrintDocument Table
    {
      get
      {
        return m_printtable;
      }
    }

    /// <summary>
    /// Sets m_printingtable and runs PrintTable on a thread-pool thread through the delegate's
    /// BeginInvoke, so the caller does not wait for the spooler; PrintingTableFinished is the
    /// matching reset of the flag.
    /// </summary>
    public void PrintTableAsynchronous(string PrinterName)
    {
      m_printingtable = true;
      PrintTableDelegate prthandler = PrintTable;
      prthandler.BeginInvoke(PrinterName, null, null);
    }

    private void PrintingTableFinished()
    {
      m_printingtable = false;
    }

    /// <summary>
    /// Loads the TischBon settings on first use only and keeps them in m_tableprintsettings. It
    /// then prints synchronously through m_printtable and afterwards sends DetailData to the web
    /// transfer. An invalid printer name skips both the print and the transfer.
    /// </summary>
    public async void PrintTable(string PrinterName)
    {
      m_pageCount = 0;
      if (m_tableprintsettings == null)
      {
        m_tableprintsettings = this.LoadPrintSettings(privitix.classes.entity.PrintSettings.PrintType.TischBon);
      }
      m_printtable.DocumentName = "Tischbon";
      // m_top is the running vertical position that DrawOnPrintDocument advances, so it must start
      // at the configured top margin before each job.
      m_top = GlobalVars.Setting.PrintTop;
      m_printtable.PrinterSettings.PrinterName = PrinterName;
      if (m_printtable.PrinterSettings.IsValid)
      {
        // Print() raises PrintPage (prntTable_PrintPage) on this thread and returns once the page
        // is drawn, so the transfer below runs after rendering.
        m_printtable.Print();

        await GlobalVars.WebTransfer.SendTablePrintAsync(DetailData, false).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Draws the whole table bill on one page in a fixed section order: Header, ItemHeader, one
    /// Detail block per item row, Summary, Footer. HasMorePages is never set here, so the output is
    /// always a single page. Totals and per-line state are cleared first because the handler reuses
    /// fields shared with the other print paths.
    /// </summary>
    private void prntTable_PrintPage(object sender, PrintPageEventArgs e)
    {
      this.ResetIsPrinted();

      m_currentline = 0;
      m_drheader = null;
      m_drdetails = null;
      m_total = 0m;
      m_nettotal = 0m;
      m_pageCount++;
      m_printtype = privitix.classes.entity.PrintSettings.PrintType.TischBon;
      // Nothing is drawn once m_pageCount reaches MAX_PAGES or when no settings are loaded; the
      // page then prints empty.
      if (m_tableprintsettings != null && m_pageCount < MAX_PAGES)
      {
        int leftMargin = e.MarginBounds.Left;
        int topMargin = e.MarginBounds.Top;
        m_printablearea = PrintableArea(e.PageSettings);

        System.Data.DataRow[] drs = m_tableprintsettings.Select("ID_PrintSection=" + ((int)privitix.classes.entity.PrintSettings.Sections.Header).ToString());
        for (int i = 0; i < drs.Length; i++)
        {
          this.DrawOnPrintDocument(e, drs[i]["ID_PrintContentType"].ToString(), System.Convert.ToDouble(drs[i]["ContentWidth"]), drs[i]["ID_PrintAlign"].ToString(), System.Convert.ToInt32(drs[i]["LineNumber"]), System.Convert.ToInt32(drs[i]["ColumnNumber"]), drs[i]["FontFamily"].ToString(), System.Convert.ToDouble(drs[i]["FontSize"]), System.Convert.ToInt32(drs[i]["FontBold"]), drs[i]["ForeColor"].ToString(), drs[i]["BackColor"].ToString(), drs[i]["PrintContent"].ToString());
        }
        drs = m_tableprintsettings.Select("ID_PrintSection=" + ((int)privitix.classes.entity.PrintSettings.Sections.ItemHeader).ToString());
        for (int i = 0; i < drs.Length; i++)
        {
          this.DrawOnPrintDocument(e, drs[i]["ID_PrintContentType"].ToString(), System.Convert.ToDouble(drs[i]["ContentWidth"]), drs[i]["ID_PrintAlign"].ToString(), System.Convert.ToInt32(drs[i]["LineNumber"]), System.Convert.ToInt32(drs[i]["ColumnNumber"]), drs[i]["FontFamily"].ToString(), System.Convert.ToDouble(drs[i]["FontSize"]), System.Convert.ToInt32(drs[i]["FontBold"]), drs[i]["ForeColor"].ToString(), drs[i]["BackColor"].ToString(), drs[i]["PrintContent"].ToString());
        }
        // The Detail settings are fetched once and replayed for every item row in the loop below,
        // with m_drdetails pointing at the current row.
        drs = m_tableprintsettings.Select("ID_PrintSection=" + ((int)privitix.classes.entity.PrintSettings.Sections.Detail).ToString());

        // The layout settings refer to Pieces and spprice, so source columns named cnt and total
        // are renamed in place; the check makes a second pass over the same table a no-op.
        if (m_dtdetails.Columns.Contains("cnt"))
        {
          m_dtdetails.Columns["cnt"].ColumnName = "Pieces";
        }

        if (m_dtdetails.Columns.Contains("total"))
        {
          m_dtdetails.Columns["total"].ColumnName = "spprice";
        }

        // Order matters: zero-price side dishes are dropped first, then side dishes take their
        // main item's sorter, and only then are rows merged. The merge step adds the Deleted
        // column that the Select below filters on.
        RemoveSideDishWithNoPrice();
        SetSideDishSorterToMainSorter();
        AggregateProductsWithNoSideDish();

        // Sorting by BuffetCategorySorter first keeps each side dish, which now shares its main
        // item's sorter, in the same category block as that item.
        System.Data.DataRow[] detailrows = m_dtdetails.Select("Pieces<>0 AND Deleted=0", "BuffetCategorySorter,AggregationDesc,ID_OpenTable");

        for (int z = 0; z < detailrows.Length; z++)
        {
          // Each detail row lays out its settings from line one again, so m_currentline is reset
          // per row, not per section.
          m_currentline = 0;

          m_drdetails = detailrows[z];
          if (!System.Convert.IsDBNull(m_drdetails["IsSideDishFrom"]))
          {
            // Side dishes are indented by three spaces in the row itself. AcceptChanges commits
            // this so the edit is not left pending in the table.
            m_drdetails["MenueDesc"] = "   " + m_drdetails["MenueDesc"]?.ToString();
            m_drdetails.AcceptChanges();
          }
          // m_total sums spprice of every selected row, side dishes included, whether or not the
          // row is drawn below; the Summary section reads it.
          m_total += System.Convert.ToDecimal(m_drdetails["spprice"]);
          // A row is drawn when it is a main item (IsSideDishFrom is DBNull) or a side dish with a
          // non-zero price.
          if (System.Convert.IsDBNull(m_drdetails["IsSideDishFrom"]) || System.Convert.ToDecimal(m_drdetails["spprice"]) != decimal.Zero)
          {
            for (int i = 0; i < drs.Length; i++)
            {
              this.DrawOnPrintDocument(e, drs[i]["ID_PrintContentType"].ToString(), System.Convert.ToDouble(drs[i]["ContentWidth"]), drs[i]["ID_PrintAlign"].ToString(), System.Convert.ToInt32(drs[i]["LineNumber"]), System.Convert.ToInt32(drs[i]["ColumnNumber"]), drs[i]["FontFamily"].ToString(), System.Convert.ToDouble(drs[i]["FontSize"]), System.Convert.ToInt32(drs[i]["FontBold"]), drs[i]["ForeColor"].ToString(), drs[i]["BackColor"].ToString(), drs[i]["PrintContent"].ToString());
            }
          }
        }

        m_currentline = 0;
        drs = m_tableprintsettings.Select("ID_PrintSection=" + ((int)privitix.classes.entity.PrintSettings.Sections.Summary).ToString());
        for (int i = 0; i < drs.Length; i++)
        {
          this.DrawOnPrintDocument(e, drs[i]["ID_PrintContentType"].ToString(), System.Convert.ToDouble(drs[i]["ContentWidth"]), drs[i]["ID_PrintAlign"].ToString(), System.Convert.ToInt32(drs[i]["LineNumber"]), System.Convert.ToInt32(drs[i]["ColumnNumber"]), drs[i]["FontFamily"].ToString(), System.Convert.ToDouble(drs[i]["FontSize"]), System.Convert.ToInt32(drs[i]["FontBold"]), drs[i]["ForeColor"].ToString(), drs[i]["BackColor"].ToString(), drs[i]["PrintContent"].ToString());
        }

        drs = m_tableprintsettings.Select("ID_PrintSection=" + ((int)privitix.classes.entity.PrintSettings.Sections.Footer).ToString());

        // Unlike the other sections, the footer resets m_currentline before each of its settings
        // rows, so every footer element is placed from line one.
        for (int i = 0; i < drs.Length; i++)
        {
          m_currentline = 0;
          this.DrawOnPrintDocument(e, drs[i]["ID_PrintContentType"].ToString(), System.Convert.ToDouble(drs[i]["ContentWidth"]), drs[i]["ID_PrintAlign"].ToString(), System.Convert.ToInt32(drs[i]["LineNumber"]), System.Convert.ToInt32(drs[i]["ColumnNumber"]), drs[i]["FontFamily"].ToString(), System.Convert.ToDouble(drs[i]["FontSize"]), System.Convert.ToInt32(drs[i]["FontBold"]), drs[i]["ForeColor"].ToString(), drs[i]["BackColor"].ToString(), drs[i]["PrintContent"].ToString());
        }
      }
    }

    /// <summary>
    /// Deletes every side-dish row whose spprice is zero. AcceptChanges commits the deletions so
    /// later Select calls and the print loop no longer return these rows.
    /// </summary>
    private void RemoveSideDishWithNoPrice()
    {
      foreach (DataRow dr in m_dtdetails.Rows)
      {
        if (!Convert.IsDBNull(dr["IsSideDishFrom"]) && Convert.ToDecimal(dr["spprice"]) == decimal.Zero)
        {
          dr.Delete();
        }
      }
      m_dtdetails.AcceptChanges();
    }

    /// <summary>
    /// Copies BuffetCategorySorter from the first row that has this row's SaleCounter and no
    /// IsSideDishFrom onto each side-dish row. A side dish with no such row keeps its own sorter.
    /// </summary>
    private void SetSideDishSorterToMainSorter()
    {
      foreach (DataRow dr in m_dtdetails.Rows)
      {
        if (!Convert.IsDBNull(dr["IsSideDishFrom"]))
        {
          DataRow[] drMain = m_dtdetails.Select("SaleCounter=" + dr["SaleCounter"].ToString() + " AND IsSideDishFrom IS NULL");
          if (drMain.Length > 0)
          {
            dr["BuffetCategorySorter"] = drMain[0]["BuffetCategorySorter"];
          }
        }
      }
      m_dtdetails.AcceptChanges();
    }

    /// <summary>
    /// Merges table-bill rows for the same ID_BuffetMenue from different ID_OpenTable rows when
    /// their unit price matches. Pieces and spprice are summed into the first row, and the other
    /// row is zeroed and flagged Deleted=1. Example: 2 pieces at 7.00 and 1 piece at 3.50 both give
    /// 3.50 per piece, so the result is 3 pieces at 10.50 and a zeroed second row.
    /// </summary>
    private void AggregateProductsWithNoSideDish()
    {
      try
      {

        string strFilter;

        // Both columns are added without checking whether they exist, so this expects a table that
        // has not been through this step. If either column exists, Add throws, the catch logs it
        // and no rows are merged.
        DataColumn dcSideDish = new DataColumn("HasSideDish", typeof(int));
        dcSideDish.DefaultValue = 0;
        m_dtdetails.Columns.Add(dcSideDish);

        DataColumn dcDeleted = new DataColumn("Deleted", typeof(int));
        dcDeleted.DefaultValue = 0;
        m_dtdetails.Columns.Add(dcDeleted);


        // A DataTable expression compares NULL as unknown, so this selects only rows whose
        // IsSideDishFrom is set and non-zero. Each one marks the first still-unmarked row whose
        // SaleCounter equals its IsSideDishFrom as having a side dish.
        foreach (DataRow dr in m_dtdetails.Select("IsSideDishFrom<>0"))
        {
          strFilter = "SaleCounter=" + dr["IsSideDishFrom"].ToString() + " AND HasSideDish=0";
          DataRow[] drM = m_dtdetails.Select(strFilter);
          if (drM.Length > 0)
            drM[0]["HasSideDish"] = 1;

        }
        m_dtdetails.AcceptChanges();


        // Rows with side dishes are never merged, because their side dishes point to them by
        // SaleCounter.
        foreach (DataRow dr in m_dtdetails.Select("HasSideDish=0 AND IsSideDishFrom IS NULL "))
        {
          // The outer array was selected before any merge, so a row already folded into an earlier
          // one is still in it; the Deleted check skips it.
          if (Convert.ToInt32(dr["Deleted"]) == 0)
          {

            strFilter = "ID_OpenTable<> " + dr["ID_OpenTable"].ToString() + " AND ID_BuffetMenue=" + dr["ID_BuffetMenue"].ToString() + " AND HasSideDish=0 AND IsSideDishFrom IS NULL AND pieces<>0  AND Deleted=0";
            foreach (DataRow drsameprice in m_dtdetails.Select(strFilter))
            {
              // The unit price is spprice divided by pieces. A row with zero pieces raises a
              // divide-by-zero here, which ends the whole merge through the catch below.
              decimal price1 = Convert.ToDecimal(dr["spprice"]) / Convert.ToDecimal(dr["pieces"]);
              decimal price2 = Convert.ToDecimal(drsameprice["spprice"]) / Convert.ToDecimal(drsameprice["pieces"]);

              if (price1 == price2)
              {
                dr["pieces"] = Convert.ToInt32(dr["pieces"]) + Convert.ToInt32(drsameprice["pieces"]);
                dr["spprice"] = Convert.ToDecimal(dr["spprice"]) + Convert.ToDecimal(drsameprice["spprice"]);
                drsameprice["pieces"] = 0;
                drsameprice["spprice"] = 0;
                drsameprice["Deleted"] = 1;
                dr.AcceptChanges();
                drsameprice.AcceptChanges();
              }

            }
          }
          m_dtdetails.AcceptChanges();
        }
      }
      catch (Exception ex)
      {
        Log.LogError(ex, "Printing.AggregateProducts", true);
      }
    }
    #endregion

    #region POS

    /// <summary>
    /// Starts all jobs to print on the various POS-printer(s)
    /// </summary>
    /// <param name="PrinterNames">Array of printers to print on</param>
    public async Task PrintPosAsync(List<string> PrinterNames, bool resetCopy)
    {
      try
      {
        _startTime = DateTime.Now;
        if (PrinterNames.Count() == 0)
        {
          return;
        }
        // Dropping the snapshot makes the first printer of this call take a fresh copy of
        // m_dtdetails below.
        if (resetCopy)
        {
          m_dtdetailsCopy = null;
        }

        m_runningPrintJob = true;
        m_lastPrintJobStarted = DateTime.Now;
        if (m_posprintsettings == null)
        {
          m_posprintsettings = this.LoadPrintSettings(privitix.classes.entity.PrintSettings.PrintType.Produktion);
        }

        if (m_posprintsettings.Rows.Count > 0)
        {
          int printerIdx = 0;
          while (printerIdx < PrinterNames.Count)
          {
            // Per-piece printing consumes Pieces while drawing. The first printer therefore
            // snapshots the untouched table, and each later printer starts again from that
            // snapshot with the next bon number.
            if (GlobalVars.Setting.PrintProductionByPiece && resetCopy)
            {
              if (m_dtdetailsCopy == null)
              {
                m_dtdetailsCopy = m_dtdetails.Copy();
              }
              else
              {
                m_dtdetails = m_dtdetailsCopy.Copy();
              }
              if (printerIdx > 0)
              {
                GlobalVars.Billing.LastBonNumber = GlobalVars.Billing.LastBonNumber + 1;
              }
            }

            this.ResetIsPrinted();
            int _copies = 1;
            string Printer = PrinterNames[printerIdx];
            // m_currentPrinterFilter keeps the raw entry, including any {n} suffix, and the
            // PrintPage row filter and the per-piece recount match printto against it.
            m_currentPrinterFilter = Printer;
            // An entry such as "Kitchen{2}" is split into printer "Kitchen" and 2 copies. The
            // suffix counts only when '{' is not the first character and comes before the last
            // '}'. If the text between the braces is not an integer, TryParse sets _copies to 0.
            int lenstr = Printer.LastIndexOf("{");
            int lendstr = Printer.LastIndexOf("}");
            if (lenstr > 0 && lenstr < lendstr)
            {
              string copies = Printer.Substring(lenstr + 1, lendstr - lenstr - 1);
              Printer = Printer.Substring(0, lenstr);
              int.TryParse(copies, out _copies);
            }
            bool sentToPrintServer = false;
            if (GlobalVars.Setting.PrintServerExists)
            {
              _printJob = new classes.entity.PrintJob();

              _printJob.Settings.InvoiceId = 0;
              // The print server gets the raw entry, with any copy suffix, as the printer name,
              // not the trimmed one.
              _printJob.Settings.PrinterName = PrinterNames[printerIdx];
              _printJob.Settings.LastBonNumber = GlobalVars.Billing.LastBonNumber;
              _printJob.Settings.StringToKnowList = StringsToKnow;
              _printJob.Settings.RunOffline = GlobalVars.WebTransfer.RunOffline;
              _printJob.Settings.UserName = GlobalVars.Setting.DatabaseUser;
              _printJob.Settings.VoucherProductId = GlobalVars.Setting.VoucherProductId;
              _printJob.Settings.Compact = false;
              _printJob.Settings.PrintType = classes.entity.PrintSettings.PrintType.Produktion;

              // The rows are merged before they are selected, so the server receives combined
              // quantities. The same merge runs again in PrintPage, where its column checks and
              // the Deleted flags make the repeat harmless.
              AggregatePOSProductsWithNoSideDish();

              // Keeps main items (no IsSideDishFrom) that are not flagged Deleted and whose
              // semicolon-separated printto list names this printer, compared case-insensitively.
              // They are ordered by course, description and sale counter, as in the local
              // PrintPage.
              var prs = m_dtdetails.AsEnumerable()
                      .Where(row => row.Field<string>("printto")?.ToLower().Split(';').Contains(Printer.ToLower()) == true && row.Field<int>("Deleted") == 0 && !row.Field<long?>("IsSideDishFrom").HasValue)
                      .OrderBy(row => row.Field<int?>("CourseNr"))
                      .ThenBy(row => row.Field<string>("Description"))
                      .ThenBy(row => row.Field<long?>("SaleCounter"))
                      .ThenBy(row => row.Field<long?>("IsSideDishfrom"))
                      .AsDataView().ToTable();

              if (m_drheader != null)
              {
                _printJob.Data.HeaderDataTable = m_drheader == null ? null : m_drheader.Table;
              }
              _printJob.Data.ItemDataTable = prs;


              // A true result from the print server means the job is handled, and the local
              // fallback below is skipped.
              sentToPrintServer = await SendToPrintServerAsync();
            }

            // Local printing happens only when the server did not take the job and this station
            // may print here: a mobile host, no configured production printers, or a printer name
            // found in that list in upper case.
            if (!sentToPrintServer && (GlobalVars.Setting.IsMobileHost || !UserSettings.ProductionPrinters.Any() || UserSettings.ProductionPrinters.Contains(Printer.ToUpper())))
            {
              m_printpos.DocumentName = "Produktion";
              m_top = GlobalVars.Setting.PrintTop;
              m_printpos.PrinterSettings.PrinterName = Printer;
              m_printpos.PrinterSettings.Copies = (short)_copies;

              if (m_printpos.PrinterSettings.IsValid)
              {
                m_printinigpos = true;
                m_printinigposStarted = DateTime.Now;
                m_pageCount = 0;

                // Print() runs m_printpos_PrintPage synchronously for every page before returning.
                m_printpos.Print();

                // Between printers, except after the last one, the thread waits PrinterWaitTime
                // and pumps pending window messages with DoEvents.
                if (printerIdx != PrinterNames.Count - 1)
                {
                  System.Threading.Thread.Sleep(GlobalVars.Setting.PrinterWaitTime);
                  Application.DoEvents();
                }

                m_printinigpos = false;
                // In per-piece mode the page handler has decremented Pieces on the printed row.
                // Rows at zero are removed, and if this printer still has pieces left, the method
                // calls itself for this printer alone with the next bon number. Example: a row
                // with 3 pieces yields three slips of 1 each.
                if (GlobalVars.Setting.PrintProductionByPiece)
                {
                  foreach (DataRow dr in m_dtdetails.Select("Pieces=0"))
                  {
                    dr.Delete();
                  }
                  m_dtdetails.AcceptChanges();

                  int count = m_dtdetails.Select("';'+printto+';' LIKE '*;" + m_currentPrinterFilter + ";*' AND Pieces<>0  AND Deleted=0 AND IsSideDishFrom IS NULL").Count();
                  if (count > 0)
                  {
                    GlobalVars.Billing.LastBonNumber = GlobalVars.Billing.LastBonNumber + 1;
                    await PrintPosAsync(new List<string>() { m_currentPrinterFilter }, false);
                  }
                }
              }
            }

            printerIdx++;
          }
        }

        // The flag is cleared both on normal completion and in the catch, so a failure does not
        // leave a job marked as running.
        m_runningPrintJob = false;
      }
      catch (Exception ex)
      {
        m_runningPrintJob = false;
        Log.LogError(ex, "PrintPos", true);

      }
    }

    public PrintDocument POS
    {
      get
      {
        return m_printpos;
      }
    }

    /// <summary>
    /// Draws one production page for the printer in m_currentPrinterFilter: Header, then for each
    /// matching item an optional Course block and the ProductHeader block, then Summary and Footer
    /// once per job. The m_SummaryIsPrinted and m_FooterIsPrinted flags carry across pages. Past
    /// MAX_PAGES it logs and stops the job.
    /// </summary>
    private void m_printpos_PrintPage(object sender, PrintPageEventArgs e)
    {
      m_currentline = 0;
      m_drheader = null;
      m_drdetails = null;
      m_total = 0m;
      m_nettotal = 0m;
      m_pageCount++;
      if (m_pageCount > MAX_PAGES)
      {
        Log.LogError("Printing production page max occurred ", "Printing.m_printpos_PrintPage", true);
        e.HasMorePages = false;
        return;
      }
      m_printtype = privitix.classes.entity.PrintSettings.PrintType.Produktion;
      if (m_posprintsettings != null)
      {
        if (m_dtdetails.Columns.Contains("cnt"))
        {
          m_dtdetails.Columns["cnt"].ColumnName = "Pieces";
        }

        if (m_dtdetails.Columns.Contains("total"))
        {
          m_dtdetails.Columns["total"].ColumnName = "spprice";
        }


        int leftMargin = e.MarginBounds.Left;
        int topMargin = e.MarginBounds.Top;
        m_printablearea = PrintableArea(e.PageSettings);

        AggregatePOSProductsWithNoSideDish();

        System.Data.DataRow[] drs = m_posprintsettings.Select("ID_PrintSection=" + ((int)privitix.classes.entity.PrintSettings.Sections.Header).ToString());
        for (int i = 0; i < drs.Length; i++)
        {
          this.DrawOnPrintDocument(e, drs[i]["ID_PrintContentType"].ToString(), System.Convert.ToDouble(drs[i]["ContentWidth"]), drs[i]["ID_PrintAlign"].ToString(), System.Convert.ToInt32(drs[i]["LineNumber"]), System.Convert.ToInt32(drs[i]["ColumnNumber"]), drs[i]["FontFamily"].ToString(), System.Convert.ToDouble(drs[i]["FontSize"]), System.Convert.ToInt32(drs[i]["FontBold"]), drs[i]["ForeColor"].ToString(), drs[i]["BackColor"].ToString(), drs[i]["PrintContent"].ToString());
        }
        // Wrapping printto in semicolons and matching '*;name;*' finds the printer as a whole
        // entry of the list. Example: ";Bar;Kitchen;" matches Kitchen but not Kitch.
        System.Data.DataRow[] printrows = m_dtdetails.Select("';'+printto+';' LIKE '*;" + m_currentPrinterFilter + ";*' AND Pieces<>0 AND Deleted=0 AND IsSideDishFrom IS NULL", "CourseNr,Description,SaleCounter,IsSideDishfrom");
        if (printrows.Length == 0)
        {
          // With no rows for this printer the job is cancelled, so no empty slip is produced.
          e.Cancel = true;
          return;
        }
        int latestcourse = Int32.MinValue;
        for (int z = 0; z < printrows.Length; z++)
        {
          m_drdetails = printrows[z];
          int pieces = System.Convert.ToInt32(m_drdetails["Pieces"]);
          if (pieces != 0)
          {
            m_total += System.Convert.ToDecimal(m_drdetails["spprice"]);
            // Net price is gross divided by (1 + tax/100). Example: 11.90 at tax 19 gives 11.90 /
            // 1.19 = 10.00.
            m_nettotal += System.Convert.ToDecimal(m_drdetails["spprice"]) / (1m + System.Convert.ToDecimal(m_drdetails["tax"]) / 100m);
            if (GlobalVars.Setting.PrintProductionByPiece)
            {
              // In per-piece mode the row shows a quantity of 1 (or -1 for a returned item) while
              // drawn. The real remainder is written back further down.
              m_drdetails["Pieces"] = Math.Sign(pieces);
            }

            if (!System.Convert.IsDBNull(m_drdetails["TextEntered"]))
            {
              m_drdetails["PrintDescription"] = m_drdetails["PrintDescription"]?.ToString() + " " + m_drdetails["TextEntered"]?.ToString();
              m_drdetails["Description"] = m_drdetails["Description"]?.ToString() + " " + m_drdetails["TextEntered"]?.ToString();
              // TextEntered is folded into both description fields and then cleared, so a later
              // pass over the same row does not append it again.
              m_drdetails["TextEntered"] = null;
            }


            // latestcourse starts at Int32.MinValue, so the first row with a CourseNr always opens
            // a Course block, and after that only a higher course does. drs ends up holding the
            // ProductHeader settings either way, and rows that open no new course reuse them.
            if (!System.Convert.IsDBNull(m_drdetails["CourseNr"]) && latestcourse < System.Convert.ToInt32(m_drdetails["CourseNr"]))
            {
              latestcourse = Convert.ToInt32(m_drdetails["CourseNr"]);
              drs = m_posprintsettings.Select("ID_PrintSection=" + ((int)privitix.classes.entity.PrintSettings.Sections.Course).ToString());
              for (int i = 0; i < drs.Length; i++)
              {
                this.DrawOnPrintDocument(e, drs[i]["ID_PrintContentType"].ToString(), System.Convert.ToDouble(drs[i]["ContentWidth"]), drs[i]["ID_PrintAlign"].ToString(), System.Convert.ToInt32(drs[i]["LineNumber"]), System.Convert.ToInt32(drs[i]["ColumnNumber"]), drs[i]["FontFamily"].ToString(), System.Convert.ToDouble(drs[i]["FontSize"]), System.Convert.ToInt32(drs[i]["FontBold"]), drs[i]["ForeColor"].ToString(), drs[i]["BackColor"].ToString(), drs[i]["PrintContent"].ToString());
              }
              drs = m_posprintsettings.Select("ID_PrintSection=" + ((int)privitix.classes.entity.PrintSettings.Sections.ProductHeader).ToString());
            }
            else if (z == 0)
            {
              drs = m_posprintsettings.Select("ID_PrintSection=" + ((int)privitix.classes.entity.PrintSettings.Sections.ProductHeader).ToString());
            }

            for (int i = 0; i < drs.Length; i++)
            {
              this.DrawOnPrintDocument(e, drs[i]["ID_PrintContentType"].ToString(), System.Convert.ToDouble(drs[i]["ContentWidth"]), drs[i]["ID_PrintAlign"].ToString(), System.Convert.ToInt32(drs[i]["LineNumber"]), System.Convert.ToInt32(drs[i]["ColumnNumber"]), drs[i]["FontFamily"].ToString(), System.Convert.ToDouble(drs[i]["FontSize"]), System.Convert.ToInt32(drs[i]["FontBold"]), drs[i]["ForeColor"].ToString(), drs[i]["BackColor"].ToString(), drs[i]["PrintContent"].ToString());
            }

            if (m_drdetails["PrintSeparatorLine"].ToString() == "1" && GlobalVars.Setting.PrintSeparatorLineHeight > 0)
            {
              // Draws a full-width horizontal rule of the configured height after an item flagged
              // with PrintSeparatorLine.
              this.DrawOnPrintDocument(e, "<hr/>", 100, "center", 1, 1, null, GlobalVars.Setting.PrintSeparatorLineHeight, 0, "#000000", "#ffffff", "");
            }
            // Moves Pieces one step toward zero from its original value and stops after this
            // single row, so each slip carries exactly one piece.
            if (GlobalVars.Setting.PrintProductionByPiece)
            {
              if (pieces > 0)
              {
                m_drdetails["Pieces"] = pieces - 1;
              }
              else if (pieces < 0)
              {
                m_drdetails["Pieces"] = pieces + 1;
              }

              m_drdetails.AcceptChanges();
              break;
            }
          }

        }



        if (!m_SummaryIsPrinted)
        {
          m_currentline = 0;
          drs = m_posprintsettings.Select("ID_PrintSection=" + ((int)privitix.classes.entity.PrintSettings.Sections.Summary).ToString());
          for (int i = 0; i < drs.Length; i++)
          {
            System.Data.DataRow dbpRow = drs[i];
            privitix.classes.entity.PrintSettings settings = new privitix.classes.entity.PrintSettings(dbpRow);
            this.DrawOnPrintDocument(e, settings);
          }
          m_SummaryIsPrinted = true;
          // If the space used so far plus both margins and the footer height exceeds the printable
          // height, the page ends here. The next call skips the summary through its flag, and
          // m_top restarts at the top margin. Example: 900 + 20 + 20 + 100 = 1040 > 1000 starts a
          // new page.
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
          drs = m_posprintsettings.Select("ID_PrintSection=" + ((int)privitix.classes.entity.PrintSettings.Sections.Footer).ToString());
          for (int i = 0; i < drs.Length; i++)
          {
            System.Data.DataRow dbpRow = drs[i];
            privitix.classes.entity.PrintSettings settings = new privitix.classes.entity.PrintSettings(dbpRow);
            this.DrawOnPrintDocument(e, settings);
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

      }
    }

    /// <summary>
    /// Marks production printing as active from the spooler's BeginPrint event; EndPrint records
    /// only the finish time.
    /// </summary>
    private void m_printpos_BeginPrint(object sender, PrintEventArgs e)
    {
      m_printinigpos = true;
      m_printinigposStarted = DateTime.Now;
    }

    private void m_printpos_EndPrint(object sender, PrintEventArgs e)
    {
      m_printinigposFinished = DateTime.Now;
    }

    /// <summary>
    /// Merges production rows that are main items without side dishes, ProductionInfo or
    /// TextEntered. Rows must share ID_Sell, SellType, the exact printto text and CourseNr (both
    /// null counts as equal), and have the same unit price. Pieces move into the first row, the
    /// other row gets 0 pieces and Deleted=1, and a separator-line flag carries over to the kept
    /// row.
    /// </summary>
    private void AggregatePOSProductsWithNoSideDish()
    {
      try
      {

        string strFilter;

        // The columns are added only when missing, so the method can run once before the
        // print-server send and again in every PrintPage call.
        if (!m_dtdetails.Columns.Contains("HasSideDish"))
        {
          DataColumn dcSideDish = new DataColumn("HasSideDish", typeof(int));
          dcSideDish.DefaultValue = 0;
          m_dtdetails.Columns.Add(dcSideDish);
        }

        if (!m_dtdetails.Columns.Contains("Deleted"))
        {
          DataColumn dcDeleted = new DataColumn("Deleted", typeof(int));
          dcDeleted.DefaultValue = 0;
          m_dtdetails.Columns.Add(dcDeleted);
        }

        foreach (DataRow dr in m_dtdetails.Select("IsSideDishFrom<>0"))
        {
          strFilter = "SaleCounter=" + dr["IsSideDishFrom"].ToString() + " AND HasSideDish=0";
          DataRow[] drM = m_dtdetails.Select(strFilter);
          if (drM.Length > 0)
            drM[0]["HasSideDish"] = 1;

        }
        m_dtdetails.AcceptChanges();

        foreach (DataRow dr in m_dtdetails.Select("HasSideDish=0 AND IsSideDishFrom IS NULL  AND (ProductionInfo IS NULL OR LEN(ProductionInfo)=0) AND (TextEntered IS NULL OR LEN(TextEntered)=0)"))
        {
          // The outer array is a snapshot taken before merging, so rows already folded into an
          // earlier row are skipped by their Deleted flag.
          if (Convert.ToInt32(dr["Deleted"]) == 0)
          {
            // CourseNr=null never matches in a DataTable expression, so rows without a course need
            // the separate CourseNr IS NULL filter to find their partners.
            if (Convert.IsDBNull(dr["CourseNr"]))
            {
              strFilter = "SaleCounter<> " + dr["SaleCounter"].ToString() + " AND ID_Sell=" + dr["ID_Sell"].ToString() + " AND Selltype='" + dr["SellType"].ToString() + "' AND printto='" + dr["printTo"].ToString() + "' AND  HasSideDish=0 AND IsSideDishFrom IS NULL AND (ProductionInfo IS NULL OR LEN(ProductionInfo)=0) AND (TextEntered IS NULL OR LEN(TextEntered)=0) AND CourseNr IS NULL AND pieces<>0  AND Deleted=0 ";
            }
            else
            {
              strFilter = "SaleCounter<> " + dr["SaleCounter"].ToString() + " AND ID_Sell=" + dr["ID_Sell"].ToString() + " AND Selltype='" + dr["SellType"].ToString() + "' AND printto='" + dr["printTo"].ToString() + "' AND HasSideDish=0 AND IsSideDishFrom IS NULL AND (ProductionInfo IS NULL OR LEN(ProductionInfo)=0) AND (TextEntered IS NULL OR LEN(TextEntered)=0) AND CourseNr=" + dr["CourseNr"].ToString() + " AND pieces<>0  AND Deleted=0 ";
            }
            foreach (DataRow drsameprice in m_dtdetails.Select(strFilter))
            {
              decimal price1 = Convert.ToDecimal(dr["spprice"]) / Convert.ToDecimal(dr["pieces"]);
              decimal price2 = Convert.ToDecimal(drsameprice["spprice"]) / Convert.ToDecimal(drsameprice["pieces"]);

              if (price1 == price2 )
              {
                dr["pieces"] = Convert.ToInt32(dr["pieces"]) + Convert.ToInt32(drsameprice["pieces"]);
                drsameprice["pieces"] = 0;

                if (drsameprice["PrintSeparatorLine"].ToString() == "1" && dr["PrintSeparatorLine"].ToString() != "1")
                  dr["PrintSeparatorLine"] = 1;

                drsameprice["Deleted"] = 1;
                dr.AcceptChanges();
                drsameprice.AcceptChanges();
              }

            }

          }

          m_dtdetails.AcceptChanges();
        }

      }
      catch (Exception ex)
      {
        Log.LogError(ex, "Printing.AggregateProductsWithNoSideDishNoProductionInfo", true);
      }
    }

    /// <summary>
    /// Builds a comma-separated text of the side dishes attached to SaleCounter, sorted by
    /// description, such as "1 Fries, 2 Salad (no onions)". ProductionInfo appears in parentheses.
    /// An item with no side dishes yields an empty string.
    /// </summary>
    private string GetSideDish(long SaleCounter)
    {
      String strSideDish = "";
      DataRow[] drSideDish = m_dtdetails.Select("IsSideDishFrom=" + SaleCounter.ToString(), "Description");
      for (int i = 0; i < drSideDish.Length; i++)
      {
        if (i > 0)
        {
          strSideDish += ", ";
        }
        decimal pieces = Convert.ToDecimal(drSideDish[i]["Pieces"]);
        if (GlobalVars.Setting.PrintProductionByPiece)
        {
          pieces = Math.Sign(pieces);
        }
        // Whole quantities print without decimals; otherwise four places are shown. Example: 1.5
        // prints as "1.5000". In per-piece mode the quantity is reduced to its sign first.
        if (Math.Round(pieces, 0) == Math.Round(pieces, 4))
        {
          strSideDish += pieces.ToString("0") + " " + drSideDish[i]["Description"].ToString();
        }
        else
        {
          strSideDish += pieces.ToString("0.0000") + " " + drSideDish[i]["Description"].ToString();
        }
        if (!System.Convert.IsDBNull(drSideDish[i]["ProductionInfo"]) && drSideDish[i]["ProductionInfo"].ToString().Length > 0)
        {
          strSideDish += " (" + drSideDish[i]["ProductionInfo"].ToString() + ")";
        }
      }
      return strSideDish;
    }


    #endregion



    #region Invoice

    /// <summary>
    /// Clears m_printinginvoice, the invoice counterpart of PrintingTableFinished.
    /// </summary>
    private void PrintingInvoiceFinished()
    {
      m_printinginvoice = false;
    }
    #endregion

  }
}
