/*
 * Declares the smartcard operations a cash register uses: reading the certificate, its serial as
 * decimal or hex, and the CIN, plus signing SHA-256 hashes with a PIN and verifying signatures.
 */
using System.Security.Cryptography.X509Certificates;


namespace Cashregister.Smartcard
{
    public interface ICashRegisterSmartCard
    {
        string readCertificateSerialDecimal();
        string readCertificateSerialHex();
        X509Certificate2 readCertificate();
        void prepareSignature();
        byte[] sign(string pin,byte[] SHA256HASH);
        byte[] signWithoutSelection(string pin, byte[] SHA256HASH);
        bool verify(byte[] signature, byte[] signedData);
        string readCIN();


    }
}
