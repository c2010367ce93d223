// Stand-in for the Infragistics WinForms controls: printing a grid (UltraGridPrintDocument), its
// preview dialog (UltraPrintPreviewDialog) and the formula host (UltraCalcManager).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.Printing;

namespace Infragistics.Win.Printing
{
    public delegate void PagePrintingEventHandler(object sender, PagePrintingEventArgs e);
    public delegate void PageSetupDialogDisplayingEventHandler(object sender, PageSetupDialogDisplayingEventArgs e);

    public class PagePrintingEventArgs : CancelEventArgs
    {
    }

    public class PageSetupDialogDisplayingEventArgs : CancelEventArgs
    {
    }

    /// <summary>Text of a page section (the footer of the print document).</summary>
    public class PageSection
    {
        public string TextCenter { get; set; }
    }

    /// <summary>Shows the preview of a grid's print document; "Page setup" raises PageSetupDialogDisplaying.</summary>
    public class UltraPrintPreviewDialog : Component
    {
        public UltraPrintPreviewDialog(IContainer container)
        {
            container?.Add(this);
        }

        public PrintDocument Document { get; set; }
        public string Name { get; set; }
        public event PageSetupDialogDisplayingEventHandler PageSetupDialogDisplaying;

        public DialogResult ShowDialog(IWin32Window owner)
        {
            if (Document is Infragistics.Win.UltraWinGrid.UltraGridPrintDocument gridDocument && gridDocument.Grid != null && !gridDocument.Grid.OnInitializePrintPreview(gridDocument))
                return DialogResult.Cancel;
            using (PrintPreviewDialog dialog = new PrintPreviewDialog { Document = Document, Text = Name })
            {
                ToolStrip tools = dialog.Controls.OfType<ToolStrip>().FirstOrDefault();
                tools?.Items.Add(new ToolStripButton("Seite einrichten", null, (s, e) => ShowPageSetup(dialog)));
                return dialog.ShowDialog(owner);
            }
        }

        private void ShowPageSetup(PrintPreviewDialog preview)
        {
            using (PageSetupDialog dialog = new PageSetupDialog { Document = Document })
            {
                PageSetupDialogDisplayingEventArgs e = new PageSetupDialogDisplayingEventArgs();
                PageSetupDialogDisplaying?.Invoke(this, e);
                if (!e.Cancel && dialog.ShowDialog(preview) == DialogResult.OK)
                    preview.PrintPreviewControl.InvalidatePreview();
            }
        }
    }
}

namespace Infragistics.Win.UltraWinCalcManager
{
    /// <summary>Host of the grids' formulas; the grid stand-in works out its summary formulas itself.</summary>
    public class UltraCalcManager : Component, ISupportInitialize
    {
        private bool m_initializing;

        public UltraCalcManager(IContainer container)
        {
            container?.Add(this);
        }

        public ContainerControl ContainingControl { get; set; }

        /// <summary>
        /// The flag set here and in EndInit is not read anywhere in this stub, and the component
        /// evaluates no formula. In Infragistics, the calc manager computes the formulas it hosts.
        /// </summary>
        void ISupportInitialize.BeginInit()
        {
            m_initializing = true;
        }

        void ISupportInitialize.EndInit()
        {
            m_initializing = false;
        }
    }
}

namespace Infragistics.Win.UltraWinGrid
{
    public class CancelablePrintEventArgs : CancelEventArgs
    {
        public CancelablePrintEventArgs(UltraGridPrintDocument document)
        {
            PrintDocument = document;
        }

        public UltraGridPrintDocument PrintDocument { get; }
        public LogicalPageLayoutInfo DefaultLogicalPageLayoutInfo { get { return PrintDocument.DefaultLogicalPageLayoutInfo; } }
    }

    public class CancelablePrintPreviewEventArgs : CancelablePrintEventArgs
    {
        public CancelablePrintPreviewEventArgs(UltraGridPrintDocument document) : base(document) { }
    }

    /// <summary>Page header and footer of a grid printout.</summary>
    public class LogicalPageLayoutInfo
    {
        public string PageHeader { get; set; }
        public int PageHeaderHeight { get; set; }
        public AppearanceBase PageHeaderAppearance { get; set; } = new Appearance();
        public string PageFooter { get; set; }
        public int PageFooterHeight { get; set; }
        public AppearanceBase PageFooterAppearance { get; set; } = new Appearance();
        public int FitWidthToPages { get; set; }
    }

    /// <summary>Prints the visible rows and columns of a grid's band 0, fitted to the page width, with the summaries at the end.</summary>
    public class UltraGridPrintDocument : PrintDocument
    {
        private int m_nextRow;
        private int m_page;

        public UltraGridPrintDocument()
        {
        }

        public UltraGridPrintDocument(IContainer container)
        {
            container?.Add(this);
        }

        public UltraGrid Grid { get; set; }
        /// <summary>
        /// FitWidthToPages is never read in this stub, and neither is
        /// LogicalPageLayoutInfo.FitWidthToPages. OnPrintPage always scales the visible columns to
        /// fit the width of one page's margins. In Infragistics, this value instead sets how many
        /// pages wide the printout may run.
        /// </summary>
        public int FitWidthToPages { get; set; }
        public PageSection Footer { get; } = new PageSection();
        internal LogicalPageLayoutInfo DefaultLogicalPageLayoutInfo { get; } = new LogicalPageLayoutInfo();
        public event PagePrintingEventHandler PagePrinting;

        protected override void OnBeginPrint(PrintEventArgs e)
        {
            base.OnBeginPrint(e);
            m_nextRow = 0;
            m_page = 0;
        }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            base.OnPrintPage(e);
            m_page++;
            PagePrintingEventArgs printing = new PagePrintingEventArgs();
            PagePrinting?.Invoke(this, printing);
            if (printing.Cancel)
            {
                e.Cancel = true;
                return;
            }
            Rectangle area = e.MarginBounds;
            LogicalPageLayoutInfo info = DefaultLogicalPageLayoutInfo;
            Font font = Grid.Font;
            DrawSection(e.Graphics, info.PageHeader, info.PageHeaderAppearance, font, new Rectangle(area.X, area.Y, area.Width, Math.Max(info.PageHeaderHeight, font.Height)));
            int footerHeight = Math.Max(info.PageFooterHeight, string.IsNullOrEmpty(info.PageFooter ?? Footer.TextCenter) ? 0 : font.Height);
            DrawSection(e.Graphics, info.PageFooter ?? Footer.TextCenter, info.PageFooterAppearance, font, new Rectangle(area.X, area.Bottom - footerHeight, area.Width, footerHeight));

            UltraGridBand band = Grid.DisplayLayout.Bands[0];
            List<UltraGridColumn> columns = band.Columns.Where(c => !c.Hidden).OrderBy(c => c.Header.VisiblePosition >= 0 ? c.Header.VisiblePosition : 10000 + c.Index).ToList();
            float total = columns.Sum(c => (float)Math.Max(c.Width, 50));
            float[] widths = columns.Select(c => Math.Max(c.Width, 50) * area.Width / total).ToArray();
            int lineHeight = font.Height + 4;
            float y = area.Y + Math.Max(info.PageHeaderHeight, font.Height) + 4;
            float bottom = area.Bottom - footerHeight - lineHeight;
            using (Font bold = new Font(font, FontStyle.Bold))
                DrawLine(e.Graphics, columns.Select(c => c.Header.Caption).ToList(), columns, widths, bold, area.X, y);
            y += lineHeight;
            e.Graphics.DrawLine(Pens.Black, area.X, y - 2, area.Right, y - 2);

            List<UltraGridRow> rows = Grid.Rows.ToList();
            while (m_nextRow < rows.Count && y <= bottom)
            {
                UltraGridRow row = rows[m_nextRow++];
                DrawLine(e.Graphics, columns.Select(c => row.Cells[c].Text).ToList(), columns, widths, font, area.X, y);
                y += lineHeight;
            }
            if (m_nextRow < rows.Count)
            {
                e.HasMorePages = true;
                return;
            }
            if (!string.IsNullOrEmpty(band.SummaryFooterCaption) && y <= bottom)
            {
                e.Graphics.DrawString(band.SummaryFooterCaption, font, Brushes.Black, area.X, y);
                y += lineHeight;
            }
            foreach (IGrouping<int, SummarySettings> line in band.Summaries.GroupBy(s => band.Summaries.Where(o => o.SummaryPositionColumn == s.SummaryPositionColumn).ToList().IndexOf(s)))
            {
                List<string> texts = columns.Select(c => line.FirstOrDefault(s => s.SummaryPositionColumn == c)?.GetText(rows) ?? "").ToList();
                DrawLine(e.Graphics, texts, columns, widths, font, area.X, y);
                y += lineHeight;
            }
        }

        private static void DrawLine(Graphics graphics, List<string> texts, List<UltraGridColumn> columns, float[] widths, Font font, float x, float y)
        {
            for (int i = 0; i < columns.Count; i++)
            {
                HAlign align = columns[i].CellAppearance.TextHAlign;
                using (StringFormat format = new StringFormat { Trimming = StringTrimming.EllipsisCharacter, FormatFlags = StringFormatFlags.NoWrap, Alignment = align == HAlign.Right ? StringAlignment.Far : align == HAlign.Center ? StringAlignment.Center : StringAlignment.Near })
                    graphics.DrawString(texts[i], font, Brushes.Black, new RectangleF(x, y, widths[i], font.Height + 2), format);
                x += widths[i];
            }
        }

        private static void DrawSection(Graphics graphics, string text, AppearanceBase appearance, Font font, Rectangle bounds)
        {
            if (string.IsNullOrEmpty(text))
                return;
            Font sectionFont = appearance.FontData.Apply(font);
            using (StringFormat format = new StringFormat { Alignment = appearance.TextHAlign == HAlign.Center ? StringAlignment.Center : appearance.TextHAlign == HAlign.Right ? StringAlignment.Far : StringAlignment.Near })
                graphics.DrawString(text, sectionFont, Brushes.Black, bounds, format);
        }
    }
}
