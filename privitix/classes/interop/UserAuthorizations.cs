namespace privitix.classes.interop
{
    /// <summary>
    /// Rechte-Bits in Setting.UserAuthorization für die Tischaktionen, dieselben Bits wie
    /// GlobalVars.BinaryUserRight (frmOpenTables prüft sie als Zahlen).
    /// </summary>
    [System.Flags]
    public enum UserAuthorizations : long
    {
        TableCancel = (long)GlobalVars.BinaryUserRight.Storno,
        TableSplittingcancel = (long)GlobalVars.BinaryUserRight.FremdTischUmbuchenStornieren,
        TableSplitting = (long)GlobalVars.BinaryUserRight.FremdTischAbschliessen,
        TablePrint = (long)GlobalVars.BinaryUserRight.TischbonDrucken,
        RebookOrders = (long)GlobalVars.BinaryUserRight.Umbuchen
    }
}
