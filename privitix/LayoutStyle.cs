namespace privitix
{
    /// <summary>
    /// Aufteilung des Kassenbildschirms nach Setting.LayoutID (die Nummern von GlobalVars.Layout;
    /// 5 ist das Kiosk-Layout, Setting.IsKioskLayout).
    /// </summary>
    public enum LayoutStyle
    {
        /// <summary>
        /// Classic: Menü, Kategorien, Verkauf und Zahlung nebeneinander
        /// </summary>
        simple = 0,
        /// <summary>
        /// Right: ohne Menüspalte, die Artikel rechts neben den Kategorien
        /// </summary>
        withoutTMMenu = 1,
        /// <summary>
        /// Modern: Kategorien zweispaltig, Zahlung unter dem Verkauf
        /// </summary>
        withTMMenuAndCategoriesBottomSellPayment = 2,
        /// <summary>
        /// SmallCategory: Kategorien in Breite der Zahlungsspalte über dem Verkauf
        /// </summary>
        withTMMenuAndCategoriesTopSellBottomPayment = 3,
        /// <summary>
        /// Portrait: nur eine Kategorieleiste oben, Verkauf über die ganze Breite
        /// </summary>
        categoriesOnly = 4
    }
}
