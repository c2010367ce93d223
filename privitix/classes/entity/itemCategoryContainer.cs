/*
 * Wraps a flat list of item categories together with the Id of the category being shown. It caches
 * level statistics and the view size derived from that list.
 */
using System.Collections.Generic;
using System.Linq;

namespace privitix.classes.entity
{
    public class ItemCategoryContainer
    {
        public int Id { get; set; }
        
        public List<ItemCategory> ItemCategoryList { get; set; }


        public int MaxLevel
        {
            get
            {
                // Each cached value starts at a sentinel meaning "not yet computed" and is worked
                // out on first read only, so later changes to ItemCategoryList or Id are not
                // reflected. On an empty list, Max throws InvalidOperationException.
                if (_maxLevel == int.MinValue)
                {
                    _maxLevel = ItemCategoryList.Max(c => c.Level);
                }

                return _maxLevel;
            }
        }
        /// <summary>
        /// Anzahl de Kategorien wo Level = 1 -2
        /// </summary>
        public int CategoriesWithMaxLevel2
        {
            get
            {
                if (_categoriesWithMaxLevel2 == int.MinValue)
                {
                    // Counts every level up to 2, including any level of 0 or below.
                    _categoriesWithMaxLevel2 = ItemCategoryList.Where(c => c.Level <= 2).Count();
                }

                return _categoriesWithMaxLevel2;
            }
        }

        public int CategoriesWitLevel3
        {
            get
            {
                if (_categoriesWithLevel3 == int.MinValue)
                {
                    _categoriesWithLevel3 = ItemCategoryList.Where(c => c.Level == 3).Count();
                }

                return _categoriesWithLevel3;
            }
        }

        public ItemCategory ThisItemCategory
        {
            // Not cached: the list is searched on every read, and First throws when no category
            // has this Id.
            get { return ItemCategoryList.First(c => c.Id == Id); }
        }

        public int ViewColumns
        {
            get
            {
                // short.MinValue marks the value as not yet read; it is then taken once from the
                // current category's Columns, and ViewRows does the same with Rows.
                if (_viewColumns == short.MinValue)
                {
                    _viewColumns = ThisItemCategory.Columns;
                }

                return _viewColumns;
            }
        }

        public int ViewRows
        {
            get
            {
                if (_viewRows == short.MinValue)
                {
                    _viewRows = ThisItemCategory.Rows;
                }

                return _viewRows;
            }
        }
        int _maxLevel = int.MinValue;
        int _categoriesWithMaxLevel2 = int.MinValue;
        int _categoriesWithLevel3 = int.MinValue;
        int _viewColumns = short.MinValue;
        int _viewRows = short.MinValue;

        public ItemCategoryContainer()
        {
            ItemCategoryList = new List<ItemCategory>();
        }

    }
}
