namespace privitix
{
    /// <summary>
    /// Kassenart nach Setting.LayoutID: die Küchendrucker-Kasse hat das Layout 4 (nur
    /// Kategorieleiste, Verkaufsliste ohne Gang-, Produktions- und Stückzahlspalten).
    /// </summary>
    public enum POSType
    {
        KITCHENPRINTER = 4
    }
}
