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

            Assert.Equal("#FF0000", button.CurrentColor);
            button.BackColor = "#00FF00";
            Assert.Equal("#FF0000", button.CurrentColor);
            button.CurrentColor = null;
            Assert.Equal("#00FF00", button.CurrentColor);
        }
    }
}
