/*
 * Holds one add-on item for a buffet menu entry together with its net price, piece count and
 * category. The gross price is computed on each read from ItemToAdd's tax and the configured
 * number of decimal places.
 */
using System;
using privitix.classes;

namespace privitix.classes.entity
{
    public class PriceListItemAdds
    {
        private int _id;
        private int _idBuffetMenue;
        private PriceListItem _itemToAdd;
        private int _addCategory;
        private decimal _netPrice;
        private decimal _pieces;

        public decimal Pieces
        {
            get
            {
                return _pieces;
            }

            set
            {
                _pieces = value;
            }
        }

        public decimal NetPrice
        {
            get
            {
                return _netPrice;
            }

            set
            {
                _netPrice = value;
            }
        }

        /// <summary>
        /// Net price plus ItemToAdd's tax percentage, rounded to GlobalVars.Setting.DecimalPlaces.
        /// It is not stored, and ItemToAdd must be set before this is read.
        /// </summary>
        public decimal GrossPrice
        {
            get
            {
                return Math.Round(_netPrice * (1 + _itemToAdd.Tax / 100), GlobalVars.Setting.DecimalPlaces);
            }
        }

        public int AddCategory
        {
            get
            {
                return _addCategory;
            }

            set
            {
                _addCategory = value;
            }
        }

        public PriceListItem ItemToAdd
        {
            get
            {
                return _itemToAdd;
            }

            set
            {
                _itemToAdd = value;
            }
        }
        public int ID_BuffetMenue { get => _idBuffetMenue; set => _idBuffetMenue = value; }
        public int ID { get => _id; set => _id = value; }
    }
}
