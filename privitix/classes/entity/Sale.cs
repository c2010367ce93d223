/*
 * Holds one sale definition read from a database row: a fixed price or rebate values, a priority,
 * an optional code and an optional child sale. It also carries lists of schedules, items,
 * customers and rules, which the constructor leaves empty. CalcSaleBy tells SaleRule.MatchByItems
 * whether the sale is judged per item or over a whole order, invoice or table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace privitix.classes.entity
{
    public class Sale
    {
        public const string LOYALTY_MINVISITS = "Loyalty.Minvisits";
        public const string LOYALTY_VISITS = "Loyalty.Visits";

        public enum SaleCategory
        {
            Invoice =0,
            Order =1,
            Item =2,
            Table =3
        }
        public int Id { get; set; }
        public string SaleDesc { get; set; }
        public decimal? FixPrice { get; set; } = null;
        public decimal RebatePercentage { get; set; }
        public decimal RebateAbsoluteAmount { get; set; }
        public int Priority { get; set; }
        public int? RedeemsOpen { get; set; }
        public string Code { get; set; }
        public int? ChildId { get; set; }

        /// <summary>
        /// True for any non-empty Code. A row without a Code column leaves Code null, so HasCode is
        /// false.
        /// </summary>
        public bool HasCode
        {
            get
            {
                return !string.IsNullOrEmpty(Code);
            }
        }

        public string CustomerDesc { get; set; }
        public SaleCategory CalcSaleBy { get; set; } = SaleCategory.Item;
        public bool KeepUntilCleared { get; set; }

        public List<SaleSchedule> ScheduleList = new List<SaleSchedule>();
        public List<SaleItem> ItemList = new List<SaleItem>();
        public List<SaleCustomer> CustomerList = new List<SaleCustomer>();
        public List<SaleRule> RuleList = new List<SaleRule>();
        public Sale() { }

        public Sale(DataRow Data)
        {
            Id = Convert.ToInt32(Data["ID_Sale"]);
            SaleDesc = Data["SaleDesc"].ToString();
            if (Convert.IsDBNull(Data["FixPrice"]))
            {
                FixPrice = null;
            }
            else
            {
                FixPrice = Convert.ToDecimal(Data["FixPrice"]);
            }
            RebatePercentage = Convert.ToDecimal(Data["RebatePercentage"]);
            RebateAbsoluteAmount = Convert.ToDecimal(Data["RebateAbsoluteAmount"]);
            KeepUntilCleared = 1 == Convert.ToInt32(Data["KeepUntilCleared"]);
            Priority = Convert.ToInt32(Data["Priority"]);
            // ChildId stays null when ID_ChildSale is DBNull.
            if (!Convert.IsDBNull(Data["ID_ChildSale"]))
            {
                ChildId = Convert.ToInt32(Data["ID_ChildSale"]);
            }
            CustomerDesc = Data["CustomerDesc"].ToString();
            // The column value is unboxed straight to the enum, so it must be a boxed Int32. Any
            // other numeric type, such as a long, throws an InvalidCastException.
            CalcSaleBy = (SaleCategory)Data["ID_SaleTotalCategory"];
            // Code and RedeemsOpen are optional columns, checked for presence first, so rows
            // without them still load.
            if(Data.Table.Columns.Contains("Code"))
            {
                Code = Data["Code"].ToString();
            }
            if (Data.Table.Columns.Contains("RedeemsOpen"))
            {
                // A DBNull in RedeemsOpen leaves the property null.
                RedeemsOpen = Convert.IsDBNull(Data["RedeemsOpen"]) ? (int?)null : Convert.ToInt32(Data["RedeemsOpen"]);
            }
        }
    }
}
