/*
 * Represents one condition of a sale, read from a database row with optional min and max limits
 * and an occurrence count. MatchByItems tests the rule against cart items. For order, invoice and
 * table sales it compares the cart's summed total or pieces with the limits. For item sales it
 * marks each unclaimed item that falls outside them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace privitix.classes.entity
{
    public class SaleRule
    {
        public enum TotalCategory
        {
            Total = 0,
            Pieces = 1,
            ValidFromTo = 21,
            LoyaltyCard = 31,
        }
        public int Id { get; set; }
        public int SaleId { get; set; }
        public TotalCategory TotalBy { get; set; } = TotalCategory.Total;
        /// <summary>
        /// These defaults leave the range open, and a DBNull MinAmount or MaxAmount keeps them.
        /// </summary>
        public decimal MinAmount { get; set; } = decimal.MinValue;
        public decimal MaxAmount { get; set; } = decimal.MaxValue;
        /// <summary>
        /// Stays 0 when the MaxOccurrence column is DBNull.
        /// </summary>
        public int MaxOccurence { get; set; }

        public SaleRule() { }

        public SaleRule(DataRow Data)
        {
            SaleId = Convert.ToInt32(Data["ID_Sale"]);
            Id = Convert.ToInt32(Data["ID_SaleRule"]);
            TotalBy = (TotalCategory)Convert.ToInt32(Data["ID_SaleRuleCategory"]);
            if (!Convert.IsDBNull(Data["MinAmount"]))
            {
                MinAmount = Convert.ToDecimal(Data["MinAmount"]);
            }
            if (!Convert.IsDBNull(Data["MaxAmount"]))
            {
                MaxAmount = Convert.ToDecimal(Data["MaxAmount"]);
            }
            if(!Convert.IsDBNull(Data["MaxOccurrence"]))
            {
                MaxOccurence = Convert.ToInt32(Data["MaxOccurrence"]);
            }
        }

        public bool MatchByItems(Sale.SaleCategory CalcSaleBy, List<CartItem>ItemList)
        {
            // Whole-cart case: LoyaltyCard and ValidFromTo rules pass without checking amounts.
            // Example: a Total rule with MinAmount 50 and items of 30 and 25 sums to 55 and
            // passes.
            if(CalcSaleBy == Sale.SaleCategory.Order || CalcSaleBy ==Sale.SaleCategory.Invoice || CalcSaleBy==Sale.SaleCategory.Table)
            {
                if(TotalBy == TotalCategory.LoyaltyCard)
                {
                    return true;
                }
                if(TotalBy == TotalCategory.ValidFromTo)
                {
                    return true;
                }
                decimal _total;
                if(TotalBy == TotalCategory.Total)
                {
                    _total = ItemList.Sum(q => q.Total);
                }
                else if(TotalBy == TotalCategory.Pieces)
                {
                    _total = ItemList.Sum(q => q.Pieces);
                }
                else
                {
                    return false;
                }
                if(_total>= MinAmount && _total <= MaxAmount)
                {
                    return true;
                }
            }
            else if(CalcSaleBy == Sale.SaleCategory.Item)
            {
                if (TotalBy == TotalCategory.LoyaltyCard)
                {
                    return true;
                }
                // Per-item case: only items with no SaleId are examined. Items within the limits,
                // and any item under a ValidFromTo rule, are left untouched. Others get SaleId
                // int.MinValue, which excludes them from this null check on later calls.
                foreach(CartItem _item in ItemList)
                {
                    if (_item.SaleId == null)
                    {
                        if (TotalBy == TotalCategory.Total && _item.Total >= MinAmount && _item.Total<=MaxAmount)
                        {
                        }
                        else if (TotalBy == TotalCategory.Pieces && _item.Pieces >= MinAmount && _item.Pieces <= MaxAmount)
                        {
                        }
                        else if(TotalBy == TotalCategory.ValidFromTo)
                        {
                            
                        }
                        else
                        {
                            _item.SaleId = int.MinValue;
                        }
                    }
                }
                // Returns true even when every item was marked.
                return true;
            }
            return false;
        }
    }
}
