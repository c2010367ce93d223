using System.Collections.Generic;

namespace cardsandkeys
{
    /// <summary>
    /// Zahlungsanforderung an CoinwayPay (als JSON in camelCase gesendet).
    /// </summary>
    public class CoinwayPayPayment
    {
        public string WalletId { get; set; }
        public decimal Amount { get; set; }
        public string ReferenceId { get; set; }
        public string CryptoCurrency { get; set; }
        public string SuccessRedirectUrl { get; set; }
        public string FailRedirectUrl { get; set; }
        public string CancelRedirectUrl { get; set; }
    }

    /// <summary>
    /// Antwort auf die Zahlungsanforderung: die Seite, auf der der Kunde bezahlt, oder der Fehler.
    /// </summary>
    public class CoinwayPayPaymentResponse
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public string RedirectUrl { get; set; }
    }

    /// <summary>
    /// Antwort auf die Statusabfrage einer Zahlung.
    /// </summary>
    public class CoinwayPayStateResponse
    {
        public bool Success { get; set; }
        public string Id { get; set; }
        public CoinwayPayPaymentResult Result { get; set; }

        /// <summary>
        /// Ergebnis der Zahlung; ohne Ergebnis ein leerer Zustand (die Zahlung läuft noch).
        /// </summary>
        public CoinwayPayPaymentResult PaymentResult()
        {
            return Result ?? new CoinwayPayPaymentResult { State = string.Empty };
        }
    }

    /// <summary>
    /// Zustand einer Zahlung: Received, Cancelled, Timeout, InvalidAmount, ExceedDailyLimit, ExceedSessionLimit, ...
    /// </summary>
    public class CoinwayPayPaymentResult
    {
        public string State { get; set; }
    }

    /// <summary>
    /// Kurse der Kryptowährungen.
    /// </summary>
    public class CoinwayPayRates
    {
        public List<CoinwayPayRate> Items { get; set; } = new List<CoinwayPayRate>();
    }

    public class CoinwayPayRate
    {
        public string Source { get; set; }
        public string Target { get; set; }
        public decimal Rate { get; set; }
    }
}
