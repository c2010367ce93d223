/*
 * Tests the touchme controls: how a TouchButton keeps its current color, and how a uctouchme grid
 * places buttons from a table, raises Clicked and counts touches.
 */
using System;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using touchme;
using Xunit;

namespace Kassa.Tests
{
    public class TouchMeTests
    {
        [Fact]
        public void CurrentColor_TakesBackColorOnFirstReadAndAgainAfterReset()
        {
            var button = new TouchButton { BackColor = "#FF0000" };

            // The first read takes BackColor, so changing BackColor afterwards leaves CurrentColor
            // as it was until it is set to null.
            Assert.Equal("#FF0000", button.CurrentColor);
            button.BackColor = "#00FF00";
            Assert.Equal("#FF0000", button.CurrentColor);
            button.CurrentColor = null;
            Assert.Equal("#00FF00", button.CurrentColor);
        }

        [Fact]
        public void Grid_PlacesButtonsByPositionAndSpan_RaisesClickedWithIdAndTag_CountsTouches()
        {
            using (var grid = new uctouchme { Columns = 2, Rows = 2, Gap = 0, Size = new Size(200, 200), TouchCounter = true })
            {
                var table = new DataTable();
                foreach (var column in new[] { "ID", "Description", "Tag", "Position", "ImagePath", "BackColor", "LeaveColor", "Columns", "Rows" })
                    table.Columns.Add(column);
                table.Rows.Add(7, "A", "a", 0, "00000", "#FF0000", "#FF0000", 2, 1);
                table.Rows.Add(8, "B", "b", 3, "00000", "#00FF00", "#00FF00", 1, 1);
                grid.CreateButtons(table);
                ClickedEventArgs clicked = null;
                grid.Clicked += (s, e) => clicked = e;
                // OnClick is protected on Control, so reflection stands in for a real touch.
                MethodInfo onClick = typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance);

                // With 200x200, two columns, two rows and no gap, each cell is 100x100: position 0
                // spanning two columns gives (0,0,200,100), position 3 is row 1, column 1, giving
                // (100,100,100,100).
                Assert.Equal(new Rectangle(0, 0, 200, 100), grid.GetLabel(7).Bounds);
                Assert.Equal(new Rectangle(100, 100, 100, 100), grid.GetLabel(8).Bounds);
                Assert.Equal(Color.Red.ToArgb(), grid.GetLabel(7).BackColor.ToArgb());
                onClick.Invoke(grid.GetLabel(8), new object[] { EventArgs.Empty });
                onClick.Invoke(grid.GetLabel(8), new object[] { EventArgs.Empty });
                Assert.Equal(8, clicked.IDClicked);
                Assert.Equal("b", clicked.CurrentTag);
                // Two clicks give the count "2" in the label's first child; ClearCounter returns a
                // task, waited before checking "0".
                Assert.Equal("2", grid.GetLabel(8).Controls[0].Text);
                grid.ClearCounter().Wait();
                Assert.Equal("0", grid.GetLabel(8).Controls[0].Text);
            }
        }
    }
}
