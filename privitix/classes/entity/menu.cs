/*
 * Turns database rows into the menu's price list items and their additions. The DataTable
 * constructor fills ItemList in row order and SortedItemList keyed by item Id, and both share the
 * same item objects. AddMenuItemsToAdd then resolves each addition row against SortedItemList, so
 * it must run after that constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace privitix.classes.entity
{
    public class Menu
    {
        List<PriceListItem> _itemList = new List<PriceListItem>();
        List<PriceListItemAdds> _itemAdds = new List<PriceListItemAdds>();
        /// <summary>
        /// Stays null after the parameterless constructor; AddMenuItemsToAdd relies on it being
        /// filled.
        /// </summary>
        SortedList<int, PriceListItem> _sortedItemList;

        /// <summary>
        /// Liste mit Artikelzusätzen, wird als Basis für Eigenschaften letztendlich im Shop verwendet
        /// </summary>
        public List<PriceListItemAdds> ItemsToAdd
        {
            get { return _itemAdds; }
            set { _itemAdds = value; }
        }

        /// <summary>
        /// Die Liste aller Artikel mit Daten sortiert nach ID
        /// </summary>
        public SortedList<int, PriceListItem> SortedItemList
        {
            get
            {
                return _sortedItemList;
            }
            set
            {
                _sortedItemList = value;
            }
        }

        /// <summary>
        /// Liste aller Artikel aus der Datenbank
        /// </summary>
        public List<PriceListItem> ItemList
        {
            get { return _itemList; }
            // Setting ItemList does not touch SortedItemList, which is the list AddMenuItemsToAdd
            // uses for lookups.
            set { _itemList = value; }
        }

        /// <summary>
        /// Standardkonstruktor
        /// </summary>
        public Menu()
        {


        }
        /// <summary>
        /// Konstruktor der Menü anlegt aus übergebenen Datenbankdaten
        /// </summary>
        /// <param name="MenuData">Datentabelle mit aus der Datenbank ausgelesenen Menüdaten</param>
        public Menu(DataTable MenuData)
        {
            _sortedItemList = new SortedList<int, PriceListItem>();
            _itemList = new List<PriceListItem>();
            foreach (DataRow Item in MenuData.Rows)
            {
                PriceListItem pricelistitem = new PriceListItem();

                pricelistitem.Id = Convert.ToInt32(Item["ID_BuffetMenue"]);
                pricelistitem.Description = Item["MenueDesc"].ToString();
                pricelistitem.PrintDescription = Item["PrintMenueDesc"].ToString();
                pricelistitem.PLU = Convert.ToInt32(Item["MenueNr"]);
                pricelistitem.NetPrice = Convert.ToDecimal(Item["Price"]);
                pricelistitem.ID_Menue = Convert.ToInt32(Item["ID_Menue"]);
                // Flag columns count any nonzero value as true, except UseAreaPrinter, which is
                // true only for exactly 1.
                pricelistitem.Supporting = Convert.ToInt32(Item["Supporting"]) != 0;
                pricelistitem.Tax = Convert.ToDecimal(Item["Tax"]);
                pricelistitem.ID_BuffetCategory = Convert.ToInt32(Item["ID_BuffetCategory"]);
                pricelistitem.AddSupport = Convert.ToDecimal(Item["AddSupport"]);
                pricelistitem.SellType = Item["SellType"].ToString();
                // Nullable columns such as this one map DBNull to null instead of to a number.
                pricelistitem.Position = Convert.IsDBNull(Item["SortCode"]) ? null : (int?)Convert.ToInt32(Item["SortCode"]);
                pricelistitem.Printers = Item["Printers"].ToString();
                pricelistitem.UseAreaPrinter = Convert.ToInt32(Item["UseAreaPrinter"]) == 1;
                pricelistitem.BackColor = Item["BackColor"].ToString();
                pricelistitem.Columns = Convert.ToInt32(Item["Columns"]);
                pricelistitem.Rows = Convert.ToInt32(Item["Rows"]);
                pricelistitem.ProductionInfo = Item["ProductionInfo"].ToString();
                pricelistitem.DefaultCourseNr = Convert.IsDBNull(Item["DefaultCourseNr"]) ? null : (int?)Convert.ToInt32(Item["DefaultCourseNr"]);
                pricelistitem.SMSShortKey = Item["SMSShort"].ToString();
                pricelistitem.MinSideDish = Convert.ToInt32(Item["MinSideDish"]);
                pricelistitem.MaxSideDish = Convert.ToInt32(Item["MaxSideDish"]);
                pricelistitem.FavoritePosition = Convert.IsDBNull(Item["FavoritePos"]) ? null : (int?)Convert.ToInt32(Item["FavoritePos"]);
                pricelistitem.EAN = Item["EAN"].ToString();
                // An empty code is stored as null rather than as an empty string.
                pricelistitem.DispensingSystemCode = string.IsNullOrEmpty(Item["DispensingSystemCode"].ToString()) ? null : Item["DispensingSystemCode"].ToString();
                pricelistitem.BuffetCategorySorter = Item["BuffetCategorySorter"].ToString();
                pricelistitem.AggregationDesc = Item["AggregationDesc"].ToString();
                pricelistitem.PermitEnterText = Convert.ToInt32(Item["PermitEnterText"]) != 0;
                pricelistitem.PermitEnterPrice = Convert.ToInt32(Item["PermitEnterPrice"]) != 0;
                pricelistitem.ShowOnTill = Convert.ToInt32(Item["ShowOnTill"]) != 0;
                pricelistitem.EnterWeight = Convert.ToInt32(Item["EnterWeight"]) != 0;
                pricelistitem.Unit = Item["ID_Unit"].ToString();
                pricelistitem.AmountPerUnit = Convert.ToDecimal(Item["AmountPerUnit"]);
                // Starts from the database count; AddMenuItemsToAdd adds one for each resolved
                // addition on top of it.
                pricelistitem.AdditionCount = Convert.ToInt32(Item["AdditionCount"]);
                pricelistitem.ProductJson = Item["ProductJson"].ToString();

                // SortedList.Add throws ArgumentException on a duplicate Id, which aborts the
                // whole constructor.
                _sortedItemList.Add(pricelistitem.Id, pricelistitem);
                _itemList.Add(pricelistitem);
            }
        }
        /// <summary>
        /// Mit dieser Methode werden die Zusätze zu Artikeln mit der Datenbank ausgelesen
        /// </summary>
        /// <param name="MenuItemsToAdd">Die Datentabelle mit den ausgelesenen Daten</param>
        public void AddMenuItemsToAdd(DataTable MenuItemsToAdd)
        {
            // Replaces earlier additions, but the AdditionCount increments already made on the
            // items are not undone, so a second call counts each addition again.
            _itemAdds = new List<PriceListItemAdds>();

            foreach (DataRow Item in MenuItemsToAdd.Rows)
            {
                try
                {
                    PriceListItemAdds itemadd = new PriceListItemAdds();
                    PriceListItem pricelistitem1 = null;
                    PriceListItem pricelistitem2 = null;
                    // ID_BuffetMenueToAdd names the item being added and ID_BuffetMenue the item
                    // that receives it. A key that is not found leaves the out value null.
                    _sortedItemList.TryGetValue(Convert.ToInt32(Item["ID_BuffetMenueToAdd"]), out pricelistitem1);
                    _sortedItemList.TryGetValue(Convert.ToInt32(Item["ID_BuffetMenue"]), out pricelistitem2);
                    // Rows whose two items are not both known are skipped without a log entry.
                    // After the parameterless constructor the sorted list is null, so every row
                    // throws and is logged instead.
                    if (pricelistitem1 != null && pricelistitem2 != null)
                    {
                        itemadd.ID = Convert.ToInt32(Item["ID_BuffetMenueAddition"]);
                        itemadd.ID_BuffetMenue = Convert.ToInt32(Item["ID_BuffetMenue"]);
                        // Holds a reference to the shared item object, not a copy of it.
                        itemadd.ItemToAdd = pricelistitem1;
                        itemadd.NetPrice = Convert.ToDecimal(Item["NetPrice"]);
                        itemadd.Pieces = Convert.ToDecimal(Item["Pieces"]);
                        itemadd.AddCategory = Convert.ToInt32(Item["ID_AdditionCategory"]);
                        _itemAdds.Add(itemadd);
                        // Counts the addition on the receiving item.
                        pricelistitem2.AdditionCount++;
                    }
                }
                catch (Exception ex)
                {
                    // The catch is per row, so one bad row is logged and the remaining rows still
                    // load.
                    Log.LogError(ex.Message, "Menu.AddMenuItemsToAdd", true);
                }
            }
        }

    }
}
