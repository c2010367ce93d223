using PCSC.Iso7816;

namespace Cashregister.Smartcard
{
    /// <summary>
    /// Signaturkarte mit CardOS 5.3: Signatur-Anwendung DF 01, CIN im Master File; die PIN geht
    /// als ISO-9564-Format-2-Block; der Hash wird mit dem Signaturbefehl übergeben.
    /// </summary>
    internal class SmartCardCardOS : CashRegisterSmartCard
    {
        private static readonly byte[] AID_SIG = { 0xD0, 0x40, 0x00, 0x00, 0x22, 0x00, 0x01 };
        private static readonly byte[] DF_SIG = { 0xDF, 0x01 };
        private static readonly byte[] EF_C_CH_DS = { 0xC0, 0x00 };
        private static readonly byte[] EF_CIN_CSN = { 0xD0, 0x01 };

        public SmartCardCardOS(IsoReader isoReader)
            : base(isoReader, AID_SIG)
        {
        }

        protected override byte[][] CertificatePath => new[] { MASTER_FILE, DF_SIG, EF_C_CH_DS };
        protected override byte[][] CinPath => new[] { MASTER_FILE, EF_CIN_CSN };
        protected override int CinLength => 0;

        public override void prepareSignature()
        {
            SelectPath(new[] { MASTER_FILE, DF_SIG });
        }

        public override byte[] signWithoutSelection(string pin, byte[] SHA256HASH)
        {
            VerifyPin(Format2Pin(pin));
            return Check(Send(IsoCase.Case4Short, 0x2A, 0x9E, 0x9A, SHA256HASH, 64)).GetData();
        }

        /// <summary>
        /// Format-2-PIN-Block: Nibble 2, Nibble PIN-Länge, die Ziffern, Rest mit F aufgefüllt;
        /// z.B. "123456" -> 26 12 34 56 FF FF FF FF.
        /// </summary>
        private static byte[] Format2Pin(string pin)
        {
            byte[] block = { 0x20, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
            block[0] |= (byte)pin.Length;
            for (int i = 0; i < pin.Length; i++)
            {
                int digit = pin[i] - '0';
                int index = 1 + i / 2;
                block[index] = (i % 2 == 0) ? (byte)((digit << 4) | 0x0F) : (byte)((block[index] & 0xF0) | digit);
            }
            return block;
        }
    }
}
