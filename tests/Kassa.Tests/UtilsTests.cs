using System;
using privitix.classes;
using Xunit;

namespace Kassa.Tests
{
    public class UtilsTests
    {
        [Theory]
        [InlineData("O'Brien", "'O''Brien'")]
        [InlineData(null, "NULL")]
        public void SQLText_quotes_for_the_given_sql(string value, string expected)
        {
            Assert.Equal(expected, value.SQLText());
        }

        [Fact]
        public void SQLNumber_and_SQLDate_do_not_follow_the_culture()
        {
            var old = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-AT");
            try
            {
                Assert.Equal("12.5", 12.5m.SQLNumber());
                Assert.Equal("'2024-03-01T14:05:09.250'", new DateTime(2024, 3, 1, 14, 5, 9, 250).SQLDate());
            }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = old; }
        }

        [Fact]
        public void Encrypted_setting_needs_its_passphrase()
        {
            string cipher = UtilCrypt.Encrypt("geheim", "pass");
            Assert.Equal("geheim", UtilCrypt.Decrypt(cipher, "pass"));
            // a wrong key mostly breaks the padding; where the padding happens to fit, the text is still not given back
            string wrong;
            try { wrong = UtilCrypt.Decrypt(cipher, "other"); }
            catch (System.Security.Cryptography.CryptographicException) { wrong = null; }
            Assert.NotEqual("geheim", wrong);
        }

        [Theory]
        [InlineData(20, 10)] // the subsidy is capped at two days of 5
        [InlineData(8, 2)]   // the total less the own share of 2 x 3
        [InlineData(4, 0)]   // a total below the own share leaves nothing
        public void Monthly_support_pays_what_is_left_after_the_own_share_up_to_its_cap(double total, double expected)
        {
            Assert.Equal(expected, new privitix.MonthlySupport().CalculateSupportAmount(2, total, 5, 3));
        }
    }
}
