/*
 * Turns stock-taking differences on a list of StockItem objects into correction cart lines. The
 * constructor copies only references, so changes to CorrectionAmount show on the caller's items
 * too. GetCorrectionFromOtherProduct offsets shortages against surpluses of related products in
 * the same calculation unit. GetCorrectionForProduct then books each remaining amount on its own
 * product and sets it to zero, so offsetting has to run first. Both refresh
 * DisplayCorrectionAmount, and SetBookingInformationTable afterwards fills pieces, text and price
 * per line from the database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;
using static privitix.classes.Billing;
using System.Security.Cryptography;

namespace privitix.classes.entity
{
    public class StockItemCorrection
    {
        public List<StockItem> StockItemsForCorrection { get; set; } = new List<StockItem> ( );
        public List<StockCartItem> CartItemList { get; set; } = new List<StockCartItem> ( );

        public StockItemCorrection(List<StockItem> CorrectionDataList)
        {

            foreach ( var item in CorrectionDataList )
            {
                this . StockItemsForCorrection . Add ( item );
            }

        }
        /// <summary>
        /// For counter items the shown value is Counter minus ValueBeforeCorrection. Otherwise it
        /// is (ValueBeforeCorrection − Amount) / Divisor rounded to a whole number: 20 and 12 with
        /// divisor 4 give 2. A null ValueBeforeCorrection or a zero divisor throws.
        /// </summary>
        public void SetCorrectionAmount()
        {
            foreach ( StockItem stockItem in this . StockItemsForCorrection )
            {
                if ( stockItem . HasCounter )
                {
                    stockItem . DisplayCorrectionAmount = ( stockItem . Counter - ( stockItem . ValueBeforeCorrection ) );
                }
                else
                {
                    stockItem . DisplayCorrectionAmount = ( Math . Round ( ( -stockItem . Amount + ( ( decimal ) stockItem . ValueBeforeCorrection ) ) / stockItem . Divisor ) );
                }
            }
        }
        
        public void GetCorrectionForProduct()
        {
            decimal num = 0;


            foreach ( StockItem _item in this . StockItemsForCorrection )
            {
                if ( _item . CorrectionAmount != null )

                    if ( !( _item . CorrectionAmount == 0 ) )
                    {

                        num = ( decimal ) _item . CorrectionAmount;


                        // The whole remaining amount goes into one Nachbuchen line; a null
                        // CorrectionItemId makes the cast throw.
                        StockCartItem stockCartItem = new StockCartItem ( ) {
                            SoldCategoryId = ( int ) Billing . SoldCategory . Nachbuchen ,
                            ID_Sell = ( int ) _item . CorrectionItemId ,
                            ProductId = _item . ProductId ,
                            ProductAmount = num ,
                            UserName = GlobalVars . Setting . DatabaseUser
                        };
                        // Subtracting the booked amount leaves CorrectionAmount at zero, so a
                        // repeated call adds no duplicate lines.
                        _item . CorrectionAmount -= num;
                        this . CartItemList . Add ( stockCartItem );
                    }

            }
            SetCorrectionAmount ( );

        }

        public void SetBookingInformationTable()
        {


            SqlDataReader rd;
            Int32 pieces = 0;
            foreach ( var _item in CartItemList )
            {
                // One query runs per cart line on the shared connection, and its reader is closed
                // before the next line's command runs.
                SqlCommand cmd = new SqlCommand ( GlobalVars . SQLCommand . StockCorrBookingInformationTable ( _item . ID_Sell , _item . ProductId ) , GlobalVars . DataBase . WBVSQLConnection );
                rd = cmd . ExecuteReader ( );
                // When several rows come back, each overwrites the line's values, so the last row
                // wins.
                while ( rd . Read ( ) )
                {
                    decimal productAmount = Convert . ToDecimal ( _item . ProductAmount );
                    decimal amount_Unit = Convert . ToDecimal ( rd [ "Amount_Unit" ] );
                    if ( amount_Unit == 0 )
                    {
                        amount_Unit = 1;
                    }

                    // Example: 7.5 at 0.5 per piece gives 15 pieces; 0.2 at 0.5 gives 0.4, which
                    // rounds to 0.
                    pieces = ( Int32 ) ( Math . Round ( productAmount / amount_Unit ) );
                    _item . Pieces = pieces;

                    _item . Description = rd [ "MenueDesc" ] . ToString ( );
                    // Booking lines and negative piece counts carry no price; all other lines take
                    // the menu item's gross price.
                    if ( _item . SoldCategoryId == ( Int32 ) SoldCategory . Booking ||
                        ( pieces < 0 ) )
                    {
                        _item . GrossPrice = 0;
                    }
                    else
                        _item . GrossPrice = Convert . ToDecimal ( rd [ "grossprice" ] );
                }
                rd . Close ( );
            }
            // Lines whose amount rounded to zero pieces are dropped here.
            CartItemList . RemoveAll ( q => q . Pieces == 0 );

        }

        public void GetCorrectionFromOtherProduct()
        {
            SqlDataReader rd;
            decimal iCorrAmount2 = 0;
            decimal num2 = 0;
            decimal num3 = 0;


            foreach ( StockItem _stockItemToCorr in this . StockItemsForCorrection )
            {
                // Every item needs a non-null CorrectionAmount here, because the cast throws
                // otherwise.
                iCorrAmount2 = ( Decimal ) _stockItemToCorr . CorrectionAmount;

                // Only shortages start a search; surpluses are consumed as partners.
                if ( iCorrAmount2 < 0 )
                {

                    Int32 iCheckProductId = 0;

                    SqlCommand _check = new SqlCommand ( GlobalVars . SQLCommand . CheckForMixProducts ( _stockItemToCorr . ProductId ) , GlobalVars . DataBase . WBVSQLConnection );
                    rd = _check . ExecuteReader ( );
                    while ( rd . Read ( ) )
                    {

                        iCheckProductId = Convert . ToInt32 ( rd [ "ID_Product" ] );


                        // Candidates are surpluses of the related product in the same CalcUnit,
                        // cheapest CorrectionPrice first. ToList fixes the set before the loop
                        // changes amounts.
                        foreach ( StockItem _item in this . StockItemsForCorrection.Where( q => q . ProductId == iCheckProductId && q . CorrectionAmount != null && q . CorrectionAmount > 0 && q.CalcUnit == _stockItemToCorr.CalcUnit).OrderBy(q => q.CorrectionPrice).ToList( ) )
                        
                        {
                            if ( Math . Sign ( iCorrAmount2 ) != Math . Sign ( Convert . ToDecimal ( _item . CorrectionAmount ) ) )
                            {

                                num2 = Convert . ToDecimal ( _item . CorrectionAmount );
                                // Takes the smaller of shortage and surplus: a shortage of −5 and
                                // a surplus of 3 give −3, leaving −2 and 0 after the updates
                                // below.
                                num3 = Math . Max ( iCorrAmount2 , -num2 );

                                // The pair of Gegenbuchen lines moves the amount between the two
                                // products: the short item gets num3, the other −num3.
                                StockCartItem stockCartItem3 = new StockCartItem ( ) {
                                    SoldCategoryId = ( int ) Billing . SoldCategory . Gegenbuchen ,
                                    ID_Sell = ( int ) _stockItemToCorr . CorrectionItemId ,
                                    ProductId = _stockItemToCorr . ProductId ,
                                    ProductAmount = num3 ,
                                    UserName = GlobalVars . Setting . DatabaseUser
                                };

                                StockCartItem stockCartItem2 = new StockCartItem ( ) {
                                    SoldCategoryId = ( int ) Billing . SoldCategory . Gegenbuchen ,
                                    ID_Sell = ( int ) _item . CorrectionItemId ,
                                    ProductId = _item . ProductId ,
                                    ProductAmount = -num3 ,
                                    UserName = GlobalVars . Setting . DatabaseUser
                                };
                                
                                _stockItemToCorr . CorrectionAmount -= num3;
                                this . CartItemList . Add ( stockCartItem3 );
                                this . CartItemList . Add ( stockCartItem2 );
                                _item . CorrectionAmount += num3;

                                iCorrAmount2 -= num3;
                                // Stops trying further candidates of this related product once the
                                // shortage is covered.
                                if ( iCorrAmount2 >= 0 )
                                {
                                    break;
                                }
                            }


                        }
                    }
                    rd . Close ( );

                }
            }
            SetCorrectionAmount ( );

        }

    }
}
