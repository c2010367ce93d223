/*
 * Holds a snapshot of current stock and derives from it the distinct stock places and product
 * categories for pick lists. GetStockItems loads the stock through
 * GlobalVars.DataBase.CurrentStock and then fills both lists from it, so they only show places and
 * categories that have stock items.
 */
using privitix.classes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace privitix.classes.entity
{
    public class OnStock
    {
        public List<StockItem> StockItems { get; set; } = new List<StockItem>();

        public List<ComboboxItem> StockPlaces { get; set; } = new List<ComboboxItem>();

        public List<ComboboxItem> Categories { get; set; } = new List<ComboboxItem>();

        public DateTime LastStockTakingDate { get; set; } = new DateTime(2000, 1, 1);
        public bool DayCloseCheck { get; set; }

        public StockItemCorrection stockItemCorrection { get; set; }

        public OnStock()
        {
        }

        public void GetStockItems(bool CheckForDayClose)
        {
            StockItems = GlobalVars.DataBase.CurrentStock(CheckForDayClose);
            GetStockPlaces();
            GetCategories();
        }

        public void GetStockPlaces()
        {
            int ItemCount = 0;

            // The list is not cleared, so a later call only appends ids not seen before. The first
            // description seen for an id is kept.
            foreach (StockItem stockItem in StockItems)
            {
                string[] temp = stockItem.StockPlaceDescription.Split('/');

                if (StockPlaces.Where(q => q.Value.ToString() == stockItem.StockPlaceId.ToString()).Count() == 0)
                {
                    ComboboxItem c = new ComboboxItem();
                    c.Value = stockItem.StockPlaceId;
                    c.Text = stockItem.StockPlaceDescription;
                    ItemCount++;
                    StockPlaces.Add(c);
                }
            }
        }

        public void GetCategories()
        {
            int ItemCount = 0;

            // Sorting by description first means categories are added in alphabetical order of
            // their descriptions.
            foreach (StockItem stockItem in StockItems.OrderBy(q => q.ProductCategoryDescription))
            {
                if (Categories.Where(q => q.Value.ToString() == stockItem.ProductCategoryId.ToString()).Count() == 0)
                {
                    ComboboxItem c = new ComboboxItem();
                    c.Value = stockItem.ProductCategoryId;
                    c.Text = stockItem.ProductCategoryDescription;
                    ItemCount++;
                    Categories.Add(c);
                }

            }
        }

    }


}
