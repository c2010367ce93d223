// The till's database access (002 DataBase) on the SQL Server stand-in; runs under xvfb-run (GlobalVars builds
// WinForms controls).
using System;
using System.Data;
using System.Linq;
using privitix.classes;
using Xunit;

namespace Kassa.Tests
{
    /// <summary>
    /// Joins the "Till" collection, so xUnit shares the TillFixture with the other till tests and
    /// does not run them in parallel with these.
    /// </summary>
    [Collection("Till")]
    public class DataBaseTests
    {
        public DataBaseTests(TillFixture till) => till.Start();

        [Fact]
        public void Values_formatted_for_sql_come_back_unchanged()
        {
            var db = GlobalVars.DataBase;
            db.ExecuteNonQuery("CREATE TABLE tX (ID int, Amount decimal(18,2), D datetime, T nvarchar(50))");
            // SQLNumber, SQLDate and SQLText build the literals, and "O'Brien" includes an
            // apostrophe that the text literal has to carry; the reads below expect every value
            // back unchanged.
            db.ExecuteNonQuery("INSERT INTO tX VALUES (1, " + 12.5m.SQLNumber() + ", " + new DateTime(2024, 3, 1, 14, 5, 9).SQLDate() + ", " + "O'Brien".SQLText() + ")");
            // The async insert is waited on so that row 2 exists before the sum is taken: 12.50 +
            // 3.75 = 16.25.
            db.ExecuteNonQueryAsync("INSERT INTO tX VALUES (2, 3.75, GETDATE(), NULL)", DataBase.DatabaseType.LocaleDatabase).Wait();

            Assert.Equal(16.25m, Convert.ToDecimal(db.ExecuteScalar("SELECT SUM(Amount) FROM tX")));
            Assert.Equal(new DateTime(2024, 3, 1, 14, 5, 9), Convert.ToDateTime(db.ExecuteScalar("SELECT D FROM tX WHERE ID=1")));
            Assert.Equal("O'Brien", db.ExecuteScalar("SELECT T FROM tX WHERE ID=1"));
            // A NULL column comes back from ExecuteScalar as null, not as DBNull, or Assert.Null
            // would fail.
            Assert.Null(db.ExecuteScalar("SELECT T FROM tX WHERE ID=2"));
            // Two statements in one batch give two tables in the DataSet.
            Assert.Equal(2, db.ExecuteGetDataSet("SELECT * FROM tX; SELECT 1").Tables.Count);
        }

        [Fact]
        public void Rebates_of_the_setting_become_buttons_in_ten_thousandths()
        {
            // The setting "5;3:10;2.5" gives the buttons 0, 250 and 500 (0 %, 2.5 % and 5 % in
            // ten-thousandths), and the "3:10" entry gives no button here.
            GlobalVars.Setting.UpdateSettingInDatabase("EmployeeRebates", "5;3:10;2.5");
            GlobalVars.DataBase.LoadCustomerRebateList();
            // no customer: the 0 % button and the rebates for all customer groups
            Assert.Equal(new[] { 0, 250, 500 }, GlobalVars.DataBase.RebateButtons().Select(b => b.ID).ToArray());
        }
    }
}
