namespace privitix.classes
{
    /// <summary>
    /// Bits von Billing.ZeroBillRequired: der Zustand des letzten signierten Belegs
    /// (ftState % 256, wie FiskalTrust.State) und die Anforderung eines Nullbelegs.
    /// </summary>
    [System.Flags]
    public enum ReceiptStates : long
    {
        OutOfOrder = (long)FiskalTrust.State.OutOfOrder,
        TemporaryError = (long)FiskalTrust.State.TemporaryError,
        PermanentFailure = (long)FiskalTrust.State.PermanentError,
        SubsequentSigning = (long)FiskalTrust.State.SubsequentEntryActive,
        /// <summary>
        /// Nullbeleg angefordert (vor CreateZeroBill(ReceiptCase.Null) gesetzt)
        /// </summary>
        Null = 0x40
    }
}
