/*
 * Describes one product category, filled either by hand through the parameterless constructor or
 * from a buffet category DataRow, and can hold a tree of subcategories. AddSubcategories builds
 * that tree by querying the children of each node recursively. FlattenedCategoryList walks the
 * tree into a cached flat list, and SetImageUrl fills ImageUrl from a matching file in the
 * category image folder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace privitix.classes.entity
{
    public class ItemCategory
    {
        public int Id { get; set; }
        public int ParentId { get; set; }
        public string Description { get; set; }
        public int SortCode { get; set; }
        [JsonProperty("backColor")]
        public string HTMLBackColor { get; set; }
        public string Hierarchy { get; set; }
        public int ItemCount { get; set; } // Zählt die vorhandenen Artikel unter der Kat
        public int Columns { get; set; } = 1;
        public int Rows { get; set; } = 1;
        public int Position { get; set; } = 0;
        public int Level { get; set; } = 1;
        public bool Visible { get; set; } = true;
        public string Code { get; set; }
        [JsonIgnore]
        public string ImageFileName { get; set; }

        public string ImageUrl { get; set; }

        public List<ItemCategory> SubCategories { get; set; } = new List<ItemCategory>();

        

        public ItemCategory()
        { }

        public ItemCategory(DataRow ItemCategoryData)
        {
            Id = Convert.ToInt32(ItemCategoryData["ID_BuffetCategory"]);
            ParentId = Convert.ToInt32(ItemCategoryData["ID_ParentBuffetCategory"]);
            Description = ItemCategoryData["BuffetCategoryDesc"].ToString();
            HTMLBackColor = ItemCategoryData["BackColor"].ToString();
            Hierarchy = ItemCategoryData["HS"].ToString();
            // A DBNull value falls back to the menu size settings. A present value is unboxed
            // directly, so the column must hold an Int32.
            Columns = Convert.IsDBNull(ItemCategoryData["MenuColumns"]) ? GlobalVars.Setting.MenueColumns : (int)ItemCategoryData["MenuColumns"];
            Rows = Convert.IsDBNull(ItemCategoryData["MenuRows"]) ? GlobalVars.Setting.MenueRows : (int)ItemCategoryData["MenuRows"];
            ItemCount = Convert.ToInt32(ItemCategoryData["ItemCount"]);
            Level = Convert.ToInt32(ItemCategoryData["Level"]);
            Code = ItemCategoryData["BuffetCategoryCode"].ToString();
            ImageFileName = ItemCategoryData["ImageFileName"].ToString();

            // ImageUrl is only looked up for web touch use and when a file name is stored;
            // otherwise it stays null.
            if (GlobalVars.Setting.UseWebTouch && !string.IsNullOrEmpty(ImageFileName)) {
                SetImageUrl();
                
            }
        }
       
        public void AddSubcategories()
        {
            // Runs one query per category. Each child fetched here runs its own AddSubcategories,
            // so the tree is built depth-first.
            string SQLCommand = GlobalVars.SQLCommand.ChildBuffetCategories(GlobalVars.Setting.UserPOS, Id);
            DataTable ChildCatDT = GlobalVars.DataBase.ExecuteGetDataTable(SQLCommand, DataBase.DatabaseType.LocaleDatabase);
            foreach (DataRow ChildCategory in ChildCatDT.Rows)
            {
                // A hidden id drops the child together with its whole subtree, because that
                // child's children are never queried.
                if (!GlobalVars.Setting.HideBuffetCategoryList.Contains(Convert.ToInt32(ChildCategory["ID_BuffetCategory"])))
                {
                    ItemCategory ChildItemCategory = new ItemCategory(ChildCategory);
                    ChildItemCategory.AddSubcategories();
                    SubCategories.Add(ChildItemCategory);
                }
            }
            ChildCatDT.Dispose();
        }

        private List<ItemCategory> _flattenedCategoryList;

        public List<ItemCategory> FlattenedCategoryList()
        {
            // Built on the first call only, so subcategories added afterwards do not appear in the
            // cached list.
            if (_flattenedCategoryList == null)
            {
                _flattenedCategoryList = new List<ItemCategory>();

                // The category itself is left out. Its descendants follow in pre-order, with each
                // parent before its own children.
                foreach (ItemCategory subCategory in SubCategories)
                {
                    AddItemCategoryToFlattenedList(subCategory);
                }
            }
            return _flattenedCategoryList;
        }

        private void AddItemCategoryToFlattenedList(ItemCategory ItemCategorydata)
        {
            _flattenedCategoryList.Add(ItemCategorydata);

            foreach (ItemCategory subCategory in ItemCategorydata.SubCategories)
            {
                AddItemCategoryToFlattenedList(subCategory);
            }
        }

        /// <summary>
        /// Existence is checked on CategoryImageFolder, where the files are searched.
        /// A file named by the Id with any extension matches, so Id 1 matches "1.png" but not
        /// "12.png". With both a jpg and a png, the last one returned wins.
        /// </summary>
        private void SetImageUrl()
        {
            // With no folder set, or a folder that does not exist, ImageUrl keeps its previous
            // value.
            if (!String.IsNullOrEmpty(GlobalVars.Setting.CategoryImageFolder) && System.IO.Directory.Exists(GlobalVars.Setting.CategoryImageFolder))
            {
                string FilePath = GlobalVars.Setting.CategoryImageFolder;

                string[] files = System.IO.Directory.GetFiles(FilePath, Id + ".*", System.IO.SearchOption.TopDirectoryOnly);

                foreach (string file in files)
                {
                    System.IO.FileInfo fileInfo = new System.IO.FileInfo(file);
                    // The extension is lower-cased, so .PNG counts as well; .jpeg does not end in
                    // jpg and is passed over.
                    if (fileInfo.Extension.ToLower().EndsWith("jpg") || fileInfo.Extension.ToLower().EndsWith("png"))
                    {

                        ImageUrl = "https://webappimages.items/categories/" + fileInfo.Name;
                    }
                }
            }

        }
    }
}
