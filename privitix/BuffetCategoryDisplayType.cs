namespace privitix
{
    /// <summary>
    /// Werte von Setting.BuffetCategoryDisplayType (0 Standardgröße, 1 ausgeblendet, 2 geschmälert).
    /// </summary>
    public enum BuffetCategoryDisplayType
    {
        /// <summary>
        /// Geschmälert: Hauptleiste nur Ebene 1, die Ebenen ab 2 im aufklappenden Feld
        /// uctmCategoriesLevel3 (mit Schließen-Button)
        /// </summary>
        MultiplicationLevel = 2
    }
}
