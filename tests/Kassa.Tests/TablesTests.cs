// The cashier's login, the tables and areas and the customers as the web page works them through WebTouchInterop
// (002), on the restaurant of stubs/DataExchange (users Anna 1111, Bernd 2222, Chefin 9999 with all rights);
// runs under xvfb-run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using privitix.classes;
using privitix.classes.interop;
using Xunit;

namespace Kassa.Tests
{
    [Collection("Till")]
    public class TablesTests : IDisposable
    {
        private static bool s_loaded;
        private readonly List<string> m_js = new List<string>();
        private readonly WebTouchInterop m_wbv = new WebTouchInterop();

        public TablesTests(TillFixture till)
        {
            till.Start();
            if (!s_loaded)
            {
                Task.Run(async () =>
                {
                    await GlobalVars.WebTransfer.GetDataAsync(true);
                    await GlobalVars.DataBase.LoadDataSetAsync();
                }).Wait();
                // the users as the next start reads them (GlobalVars reads tUsers once, before the first data load)
                typeof(GlobalVars).GetField("m_userlist", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new UserList());
                s_loaded = true;
            }
            m_wbv.InteropFinished += (s, e) => m_js.Add(e.JavaScriptAction);
            m_wbv.RunJavaScriptOnWebView += (s, e) => m_js.Add(e.JavaScriptAction);
        }

        public void Dispose()
        {
            GlobalVars.Billing.DeleteBill();
            GlobalVars.CurrentUser = null;
            GlobalVars.ResetSettings();
        }

        // a setting as the till's settings hold it, until the test ends (Dispose reads them afresh)
        private static void Set(string field, object value) =>
            typeof(Settings).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(GlobalVars.Setting, value);

        [Theory]
        [InlineData("Anna", "1111", "Anna")]
        [InlineData("bernd", "2222", "Bernd")]
        [InlineData("Anna", "2222", null)]
        [InlineData("Chefin", "", null)]
        public void Cashier_logs_in_with_his_password_and_out(string name, string password, string loggedIn)
        {
            Set("m_lock_cashier", (bool?)true);
            Assert.Equal(loggedIn != null, m_wbv.LoginUser(name, password));
            Assert.Equal(loggedIn, GlobalVars.CurrentUser?.UserName);
            if (loggedIn == null)
            {
                Assert.StartsWith("OpenModalMessageDialog('Anmeldung', 'Benutzer unbekannt'", m_js.Last());
                return;
            }
            m_wbv.LogOut();
            Assert.Null(GlobalVars.CurrentUser);
            Assert.Equal("logOutUser();", m_js.Last());
        }
    }
}
