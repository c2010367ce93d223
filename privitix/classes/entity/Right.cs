namespace privitix.classes.entity
{
    /// <summary>
    /// Rechte-Bits in Setting.UserAuthorization, als Zahl für die Verknüpfung mit &amp;.
    /// </summary>
    public static class Right
    {
        /// <summary>
        /// Darf auf Tischen anderer Benutzer buchen, sieht daher alle Tische.
        /// </summary>
        public const long CanAccessAllTables = (long)GlobalVars.BinaryUserRight.FremdTischZubuchen;
    }
}
