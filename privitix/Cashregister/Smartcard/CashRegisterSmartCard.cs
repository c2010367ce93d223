using System;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using PCSC.Iso7816;

namespace Cashregister.Smartcard
{
    /// <summary>
    /// Was beide Signaturkarten gleich machen: Dateien auswählen und lesen (Zertifikat, CIN), die
    /// Seriennummer des Zertifikats und die Prüfung einer Signatur mit dessen öffentlichem Schlüssel.
    /// Die Karten unterscheiden sich in den Dateien, im PIN-Format und im Ablauf der Signatur.
    /// </summary>
    internal abstract class CashRegisterSmartCard : ICashRegisterSmartCard
    {
        protected const int SW_OK = 0x9000;
        protected static readonly byte[] MASTER_FILE = { 0x3F, 0x00 };

        protected readonly IsoReader m_isoReader;

        /// <summary>
        /// Prüft, dass die Karte die Anwendungen applicationIds hat (SELECT by AID).
        /// </summary>
        protected CashRegisterSmartCard(IsoReader isoReader, params byte[][] applicationIds)
        {
            m_isoReader = isoReader;
            foreach (byte[] aid in applicationIds)
            {
                if (Send(IsoCase.Case3Short, 0xA4, 0x04, 0x00, aid, 0).StatusWord != SW_OK)
                    throw new NotSupportedException("Karte ohne Registrierkassen-Anwendung " + ToHex(aid));
            }
        }

        /// <summary>
        /// Pfad der Datei mit dem Signaturzertifikat (ab dem Master File).
        /// </summary>
        protected abstract byte[][] CertificatePath { get; }

        /// <summary>
        /// Pfad der Datei mit der CIN (Card Identification Number) und deren Länge (0 = ganze Datei).
        /// </summary>
        protected abstract byte[][] CinPath { get; }
        protected abstract int CinLength { get; }

        public abstract void prepareSignature();
        public abstract byte[] signWithoutSelection(string pin, byte[] SHA256HASH);

        public byte[] sign(string pin, byte[] SHA256HASH)
        {
            prepareSignature();
            return signWithoutSelection(pin, SHA256HASH);
        }

        public string readCIN()
        {
            SelectPath(CinPath);
            return ToHex(Check(Send(IsoCase.Case2Short, 0xB0, 0x00, 0x00, null, CinLength)).GetData());
        }

        public X509Certificate2 readCertificate()
        {
            SelectPath(CertificatePath);
            return new X509Certificate2(ReadDerFile());
        }

        /// <summary>
        /// Seriennummer des Zertifikats hexadezimal, ohne führende Nullen (z.B. "3D2A1F").
        /// </summary>
        public string readCertificateSerialHex()
        {
            return readCertificate().SerialNumber.TrimStart('0');
        }

        public string readCertificateSerialDecimal()
        {
            return BigInteger.Parse("0" + readCertificateSerialHex(), NumberStyles.HexNumber).ToString();
        }

        /// <summary>
        /// Prüft eine Signatur der Karte (ECDSA P-256, r und s aneinander) über signedData mit
        /// dem öffentlichen Schlüssel des Zertifikats.
        /// </summary>
        public bool verify(byte[] signature, byte[] signedData)
        {
            using (ECDsa key = readCertificate().GetECDsaPublicKey())
            {
                return key.VerifyData(signedData, signature, HashAlgorithmName.SHA256);
            }
        }

        protected void SelectPath(byte[][] path)
        {
            foreach (byte[] fileId in path)
                Check(Send(IsoCase.Case3Short, 0xA4, 0x00, 0x0C, fileId, 0));
        }

        /// <summary>
        /// VERIFY der Signatur-PIN (Referenz 0x81) im Format der Karte.
        /// </summary>
        protected void VerifyPin(byte[] formattedPin)
        {
            Check(Send(IsoCase.Case3Short, 0x20, 0x00, 0x81, formattedPin, 0));
        }

        /// <summary>
        /// Liest die ausgewählte Datei mit READ BINARY in Blöcken, bis die Länge erreicht ist, die
        /// der DER-Kopf im ersten Block angibt.
        /// </summary>
        private byte[] ReadDerFile()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                int total = int.MaxValue;
                while (ms.Length < total)
                {
                    int offset = (int)ms.Length;
                    byte[] data = Check(Send(IsoCase.Case2Short, 0xB0, (byte)(offset >> 8), (byte)offset, null, 0)).GetData();
                    if (data.Length == 0)
                        break;
                    ms.Write(data, 0, data.Length);
                    if (offset == 0)
                        total = DerLength(ms.ToArray());
                }
                byte[] file = ms.ToArray();
                if (file.Length < total)
                    throw new InvalidDataException("Zertifikat unvollständig gelesen");
                Array.Resize(ref file, total);
                return file;
            }
        }

        /// <summary>
        /// Gesamtlänge eines DER-Elements aus Tag und Längenbytes, z.B. 30 82 03 1A -> 4 + 0x31A.
        /// </summary>
        private static int DerLength(byte[] der)
        {
            if (der[1] < 0x80)
                return 2 + der[1];
            int count = der[1] & 0x7F;
            int length = 0;
            for (int i = 0; i < count; i++)
                length = (length << 8) | der[2 + i];
            return 2 + count + length;
        }

        protected Response Send(IsoCase isoCase, byte ins, byte p1, byte p2, byte[] data, int le)
        {
            CommandApdu apdu = m_isoReader.ConstructCommandApdu(isoCase);
            apdu.CLA = 0x00;
            apdu.INS = ins;
            apdu.P1 = p1;
            apdu.P2 = p2;
            if (data != null)
                apdu.Data = data;
            if (isoCase == IsoCase.Case2Short || isoCase == IsoCase.Case4Short)
                apdu.Le = le;
            return m_isoReader.Transmit(apdu);
        }

        protected static Response Check(Response response)
        {
            if (response.StatusWord != SW_OK)
                throw new InvalidOperationException("Signaturkarte antwortet " + response.StatusWord.ToString("X4"));
            return response;
        }

        internal static string ToHex(byte[] data)
        {
            return BitConverter.ToString(data).Replace("-", "");
        }
    }
}
