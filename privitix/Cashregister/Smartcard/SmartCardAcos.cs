using System.Text;
using PCSC.Iso7816;

namespace Cashregister.Smartcard
{
    /// <summary>
    /// Signaturkarte mit ACOS ID: Signatur-Anwendung DF 70, CIN in DF 71; die PIN geht als
    /// ASCII-Ziffern, mit 0x00 auf 8 Bytes aufgefüllt; der Hash wird vor der Signatur übergeben.
    /// </summary>
    internal class SmartCardAcos : CashRegisterSmartCard
    {
        private static readonly byte[] AID_SIG = { 0xA0, 0x00, 0x00, 0x01, 0x18, 0x45, 0x43 };
        private static readonly byte[] AID_DEC = { 0xA0, 0x00, 0x00, 0x01, 0x18, 0x45, 0x4E };
        private static readonly byte[] DF_SIG = { 0xDF, 0x70 };
        private static readonly byte[] DF_DEC = { 0xDF, 0x71 };
        private static readonly byte[] EF_C_CH_DS = { 0xC0, 0x02 };
        private static readonly byte[] EF_CIN_CSN = { 0xD0, 0x01 };
        // MSE SET für die Signatur: Schlüssel 0x88, Algorithmus 0x44 (ECDSA)
        private static readonly byte[] MSE_SIGNATURE = { 0x84, 0x01, 0x88, 0x80, 0x01, 0x44 };

        public SmartCardAcos(IsoReader isoReader)
            : base(isoReader, AID_DEC, AID_SIG)
        {
        }

        protected override byte[][] CertificatePath => new[] { MASTER_FILE, DF_SIG, EF_C_CH_DS };
        protected override byte[][] CinPath => new[] { MASTER_FILE, DF_DEC, EF_CIN_CSN };
        protected override int CinLength => 8;

        public override void prepareSignature()
        {
            SelectPath(new[] { MASTER_FILE, DF_SIG });
            Check(Send(IsoCase.Case3Short, 0x22, 0x41, 0xB6, MSE_SIGNATURE, 0));
        }

        public override byte[] signWithoutSelection(string pin, byte[] SHA256HASH)
        {
            byte[] formattedPin = new byte[8];
            Encoding.ASCII.GetBytes(pin, 0, pin.Length, formattedPin, 0);
            VerifyPin(formattedPin);
            Check(Send(IsoCase.Case3Short, 0x2A, 0x90, 0x81, SHA256HASH, 0));
            return Check(Send(IsoCase.Case2Short, 0x2A, 0x9E, 0x9A, null, 0)).GetData();
        }
    }
}
