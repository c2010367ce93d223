/*
 * Holds the tax rate and ftChargeItemCase value for one country, read from a data row with
 * ID_Country, Tax and ftChargeItemCase columns.
 */
using System;
using System.Data;

namespace privitix.classes.entity
{
    public class CountryTax
    {
        private string _country;

        public string Country
        {
          get { return _country; }
            set { _country = value; }
        }

        private decimal _tax;

        public decimal Tax
        {
          get { return _tax; }
          set { _tax = value; }
        }

        private long _ftChargeItemCase;

        public long FTChargeItemCase
        {
            get { return _ftChargeItemCase; }
            set { _ftChargeItemCase = value; }
        }

        public CountryTax(DataRow CountryTaxData)
        {
            _country = CountryTaxData["ID_Country"].ToString();
            // Convert throws InvalidCastException on a DBNull Tax or ftChargeItemCase, so both
            // columns must hold values.
            _tax = Convert.ToDecimal(CountryTaxData["Tax"]);
            _ftChargeItemCase = Convert.ToInt64(CountryTaxData["ftChargeItemCase"]);

        }
    }
}
