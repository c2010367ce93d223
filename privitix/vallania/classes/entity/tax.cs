/*
 * Splits gross amounts into net and tax for one rate and sums gross amounts per rate.
 */
using System;
using System.Collections.Generic;
namespace vallania.classes.entity
{
    public class Tax
    {
        public Tax ( decimal taxVal, decimal grossAmount )
        {
            this . TaxValue = taxVal;
            this . GrossAmount = grossAmount;
        }
        public decimal TaxValue { get; set; }
        public decimal GrossAmount { get; set; }
        /// <summary>
        /// TaxValue is a fraction: gross 12.00 at 0.20 gives net 10.00 and tax 2.00, and the tax
        /// absorbs any rounding remainder.
        /// </summary>
        public decimal NetAmount { get { return Math . Round ( GrossAmount / ( 1 + TaxValue ) , 2 ); } }
        public decimal TaxAmount { get { return GrossAmount - NetAmount; } }
    }

    public class TaxList
    {
        List<Tax> m_taxlist = new List<Tax> ( );
        public TaxList()
        { }

        public void AddTax ( Tax TaxToAdd )
        {
            Tax cTax = m_taxlist . Find ( _tax => _tax . TaxValue == TaxToAdd . TaxValue );
            if ( cTax != null )
            {
                // Adds to the Tax object stored first for this rate, changing that caller's
                // instance; net and tax follow from the new gross.
                cTax . GrossAmount += TaxToAdd . GrossAmount;
            }
            else
            {
                m_taxlist . Add ( TaxToAdd );
            }
        }
        public List<Tax> GetList ( )
        {
            // Returns the internal list itself, not a copy.
            return m_taxlist;
        }

    }
}
