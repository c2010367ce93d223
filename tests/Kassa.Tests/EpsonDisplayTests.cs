/*
 * Checks that ucepsondisplay writes converted text to its serial port, using a PtyPair that reads
 * the bytes written through the COM48 link. A sent line has its umlauts expanded, is cut or padded
 * to LineChars with PadRight, and is returned, kept as LastLine and counted in TransmitCount.
 * ClearDisplay sends a form feed and resets both the line and the counter.
 */
using System.IO;
using epsondisplay;
using Xunit;

namespace Kassa.Tests
{
    public class EpsonDisplayTests
    {
        // Like ucDrawer, the display opens "COM" + ComPort: a symlink COM48 in the current
        // directory leads it to the pseudo-terminal.
        private static ucepsondisplay NewDisplay() => new ucepsondisplay { ComPort = 48, WaitMS = 0 };

        [Theory]
        [InlineData("Bier", 6, '*', "Bier**")]
        [InlineData("Schnitzel mit Pommes", 8, '*', "Schnitze")]
        [InlineData("Grüße", 10, '-', "Gruesse---")]
        [InlineData("Äpfel", 5, '*', "Aepfe")] // umlauts expand before the line is cut
        public void TransmitLine_SendsConvertedLinePaddedToWidth(string line, int width, char pad, string expected)
        {
            using (var pty = new PtyPair(Path.GetFullPath("COM48")))
            using (var display = NewDisplay())
            {
                display.LineChars = width;
                display.PadRight = pad;

                Assert.Equal(expected, display.TransmitLine(line));
                // Exactly width characters are read, because the padded or cut line is always that
                // long.
                Assert.Equal(expected, pty.Read(width));
                Assert.Equal(expected, display.LastLine);
                Assert.Equal(1, display.TransmitCount);
            }
        }

        [Fact]
        public void ClearDisplay_SendsFormFeedAndResetsCounterAndLastLine()
        {
            using (var pty = new PtyPair(Path.GetFullPath("COM48")))
            using (var display = NewDisplay())
            {
                display.TransmitLine("Summe 12,50");
                display.ClearDisplay();

                // With the defaults, "Summe 12,50" (11 characters) is padded with nine '*' to 20,
                // and the form feed makes 21 characters.
                Assert.Equal("Summe 12,50*********\f", pty.Read(21));
                Assert.Equal(0, display.TransmitCount);
                Assert.Equal("", display.LastLine);
            }
        }

        [Fact]
        public void TransmitLine_WithoutPortSendsNothing()
        {
            using (var display = new ucepsondisplay { ComPort = 0 })
            {
                // Without a port the method returns the text "no serial port" instead of the line
                // and counts nothing, so no PtyPair is needed.
                Assert.Equal("no serial port", display.TransmitLine("Bier"));
                Assert.Equal(0, display.TransmitCount);
            }
        }
    }
}
