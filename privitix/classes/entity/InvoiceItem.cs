/*
 * Describes an invoice line from a data row and derives unit and net prices from its gross total,
 * tax rate, pieces and optional weight. Rounding is set by global settings.
 */
using System;
using System.Data;

namespace privitix.classes.entity
{
    public class InvoiceItem
    {
        public decimal Pieces { get; set; }
        

        public String Description { get; set; }

        [Grid(Hidden = true)] 
        public decimal NetPrice
        {
            get
            {
                // Rounded to the same decimal places as GrossPrice, so gross 11.90 at 19% gives 10.00.
                return Math.Round(GrossPrice / (1 + (Tax / 100)), GlobalVars.Setting.CalculateNetTotal ? 4 : GlobalVars.Setting.DecimalPlaces);
            }
            
        }
        [Grid(Hidden = true)]
        public decimal GrossPrice
        {
            get
            {
                if (GlobalVars.Setting.CalculateNetTotal)
                {
                    // The unit gross price is the total divided by pieces and then by weight;
                    // 23.80 for 2 pieces is 11.90, and with weight 0.5 it is 23.80. A Pieces or
                    // Weight of 0 throws DivideByZeroException. Four decimal places are kept when
                    // CalculateNetTotal is on.
                    return Math.Round(GrossTotal / Pieces / (!Weight.HasValue ? 1 : Weight.Value), 4);
                }
                else
                {
                    return Math.Round(GrossTotal / Pieces / (!Weight.HasValue ? 1 : Weight.Value), GlobalVars.Setting.DecimalPlaces);
                }
            }
        }
        public decimal Tax { get; set; }

        [Grid(Hidden = false, Caption = "€", Format = "#,##0.00")]
        public decimal GrossTotal { get; set; }

        [Grid(Hidden = true)]
        public decimal NetTotal
        {
            get
            {
                // Unlike NetPrice, this value is not rounded: 23.80 at 19% tax gives 20.00.
                return GrossTotal / (1 + (Tax / 100));
            }
            
        }
        [Grid(Hidden = true)]
        public decimal? Weight { get; set; }

        public InvoiceItem() { }

        public InvoiceItem(DataRow Data)
        {
            Description = Data["MenueDesc"].ToString();
            Tax = Convert.ToDecimal(Data["Tax"]);
            GrossTotal = Convert.ToDecimal(Data["spprice"]);
            Pieces = Convert.ToDecimal(Data["Pieces"]);

            // Weight stays null when the column is null, and GrossPrice then treats it as 1.
            if (!Convert.IsDBNull(Data["Weight"]))
            {
                Weight = Convert.ToDecimal(Data["Weight"]);
            }       
        }

    }
}
