using System;
using System.Collections.Generic;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;

namespace privitix.classes
{
    /// <summary>
    /// Setzt Text mit Zeilenumbruch in ein Rechteck der PDF-Seite (wie XTextFormatter von PDFsharp)
    /// und sagt vorher mit PrepareDrawString, wie hoch der Text wird. Umbrochen wird an Leerzeichen
    /// und Zeilenwechseln; ein Wort, das breiter als das Rechteck ist, steht allein in seiner Zeile.
    /// </summary>
    public class XTextFormatterEx
    {
        private readonly XGraphics m_gfx;

        public XTextFormatterEx(XGraphics gfx)
        {
            m_gfx = gfx;
        }

        public XParagraphAlignment Alignment { get; set; } = XParagraphAlignment.Left;

        private List<string> BreakLines(string text, XFont font, double width)
        {
            List<string> lines = new List<string>();
            foreach (string paragraph in text.Replace("\r\n", "\n").Split('\n'))
            {
                string line = null;
                foreach (string word in paragraph.Split(' '))
                {
                    string candidate = line == null ? word : line + " " + word;
                    if (line != null && m_gfx.MeasureString(candidate, font).Width > width)
                    {
                        lines.Add(line);
                        line = word;
                    }
                    else
                        line = candidate;
                }
                lines.Add(line);
            }
            return lines;
        }

        /// <summary>
        /// neededHeight: die Höhe aller Zeilen; lastFittingChar: Index des letzten Zeichens (im Text mit
        /// "\n" als Zeilenwechsel), das noch in die Höhe des Rechtecks passt, -1 wenn keines passt.
        /// </summary>
        public void PrepareDrawString(string text, XFont font, XRect layoutRectangle, out int lastFittingChar, out double neededHeight)
        {
            double lineHeight = font.GetHeight();
            List<string> lines = BreakLines(text ?? "", font, layoutRectangle.Width);
            neededHeight = lines.Count * lineHeight;
            lastFittingChar = -1;
            for (int i = 0; i < lines.Count && (i + 1) * lineHeight <= layoutRectangle.Height; i++)
                lastFittingChar += lines[i].Length + (i == 0 ? 0 : 1);
        }

        /// <summary>
        /// Zeichnet die Zeilen, die in das Rechteck passen, oben beginnend; die waagrechte Lage
        /// bestimmt Alignment (Justify wie Left).
        /// </summary>
        public void DrawString(string text, XFont font, XBrush brush, XRect layoutRectangle, XStringFormat format)
        {
            double lineHeight = font.GetHeight();
            double y = layoutRectangle.Y;
            foreach (string line in BreakLines(text ?? "", font, layoutRectangle.Width))
            {
                if (y + lineHeight > layoutRectangle.Bottom + 0.01)
                    break;
                double x = layoutRectangle.X;
                double width = m_gfx.MeasureString(line, font).Width;
                if (Alignment == XParagraphAlignment.Center)
                    x += (layoutRectangle.Width - width) / 2;
                else if (Alignment == XParagraphAlignment.Right)
                    x += layoutRectangle.Width - width;
                m_gfx.DrawString(line, font, brush, x, y, XStringFormats.TopLeft);
                y += lineHeight;
            }
        }
    }
}
