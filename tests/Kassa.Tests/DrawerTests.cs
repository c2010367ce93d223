using System;
using System.IO;
using drawer;
using Xunit;

namespace Kassa.Tests
{
    public class DrawerTests
    {
        // ucDrawer opens "COM" + ComPort; under Mono that name is a path relative to the current
        // directory, so a symlink COM47 there leads the control to the pseudo-terminal.
        [Fact]
        public void OpenDrawer_WritesOpenCommandToConfiguredPort()
        {
            using (var pty = new PtyPair(Path.GetFullPath("COM47")))
            using (var drawer = new ucDrawer { ComPort = 47, Setting = "19200,e,7,2" })
            {
                drawer.OpenDrawer();

                Assert.Equal("o", pty.Read(1));
                Assert.Equal(1, drawer.count);
            }
        }

        [Theory]
        [InlineData(46, "9600,n,8,1")] // no such port
        [InlineData(47, "9600,n")]     // malformed setting
        public void OpenDrawer_FailureIsReportedAndStillCounted(short comPort, string setting)
        {
            using (var drawer = new ucDrawer { ComPort = comPort, Setting = setting })
            {
                var ex = Assert.Throws<Exception>(() => drawer.OpenDrawer());

                Assert.StartsWith("Port ist bereits in Verwendung oder nicht vorhanden. ", ex.Message);
                Assert.Equal(1, drawer.count);
            }
        }

        [Fact]
        public void OpenDrawer_WithoutPortDoesNothing()
        {
            using (var drawer = new ucDrawer { ComPort = 0 })
            {
                drawer.OpenDrawer();

                Assert.Equal(0, drawer.count);
            }
        }
    }
}
