using System;
using System.Linq;
using PCSC.Iso7816;

namespace Cashregister.Smartcard
{
    /// <summary>
    /// Wählt nach dem ATR der Karte im Leser die passende Signaturkarte für Registrierkassen.
    /// </summary>
    public static class CashRegisterSmartCardFactory
    {
        // Anfänge der ATRs: ACOS ID (zwei Ausgaben) und CardOS 5.3 (zwei Ausgaben)
        private static readonly string[] ATR_ACOS = { "3BBF11008131FE45455041", "3BBF11008131FE454D4341" };
        private static readonly string[] ATR_CARDOS = { "3BDF18008131FE588031B05202046405C903AC73B7B1D422", "3BDF18008131FE58803190" };

        /// <summary>
        /// Liefert die Karte im verbundenen Leser; eine unbekannte Karte oder eine Karte ohne die
        /// Registrierkassen-Anwendungen wirft eine NotSupportedException.
        /// </summary>
        public static ICashRegisterSmartCard createInstance(IsoReader isoReader)
        {
            if (isoReader == null)
                throw new ArgumentNullException(nameof(isoReader));

            string atr = CashRegisterSmartCard.ToHex(isoReader.CurrentContext.GetReaderStatus(isoReader.ReaderName).Atr);
            if (ATR_ACOS.Any(q => atr.StartsWith(q)))
                return new SmartCardAcos(isoReader);
            if (ATR_CARDOS.Any(q => atr.StartsWith(q)))
                return new SmartCardCardOS(isoReader);
            throw new NotSupportedException("Unbekannte Signaturkarte, ATR " + atr);
        }
    }
}
