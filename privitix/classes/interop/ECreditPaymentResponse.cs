namespace privitix.classes.interop
{
    /// <summary>
    /// Antwort des Zahlungsanbieters beim Start einer Zahlung (TransactionDetails von
    /// TransactionStateChanged): der QR-Code, den der Kunde scannt, als Base64-Bild.
    /// </summary>
    public class ECreditPaymentResponse
    {
        public string QrCodeBase64 { get; set; }
    }
}
