namespace privitix.classes.interop
{
    /// <summary>
    /// Art des Dialogs, den die Seite mit openInvoicePaymentDialog(n) öffnet: Sammelrechnung über
    /// die offenen Tische oder Umsätze nach Zahlungsart.
    /// </summary>
    public enum InvoicePaymentDialog
    {
        GetOpeningTables,
        AverageSales
    }
}
