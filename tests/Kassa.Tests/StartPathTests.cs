// The till's start (002 Program.Main and InitApplicationAsync) up to the activation check, on the SQL Server and
// dataexchange stand-ins; runs under xvfb-run (GlobalVars builds WinForms controls).
using privitix.classes;
using Xunit;

namespace Kassa.Tests
{
    [Collection("Till")]
    public class StartPathTests
    {
        private readonly TillFixture m_till;

        public StartPathTests(TillFixture till) => m_till = till;

        [Fact]
        public void Start_builds_the_database_imports_the_settings_and_ends_at_the_activation_check()
        {
            Assert.True(m_till.Start().IsValid);
            Assert.True(GlobalVars.Setting.DBVersion >= 6037);
            Assert.True(GlobalVars.Setting.IsLoaded);
            Assert.Equal(1, GlobalVars.Setting.RestaurantId);
            Assert.Equal(1, m_till.PosNrAtStart); // the imported settings are in force at once, not from the next start
            Assert.True(GlobalVars.WebTransfer.IsConnected(true));
            // the stand-in, as the central service for a till not activated, answers false: the start ends here
            Assert.False(GlobalVars.WebTransfer.IsActive());
        }
    }
}
