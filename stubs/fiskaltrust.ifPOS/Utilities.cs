// Stand-in for the helper class of the fiskaltrust ifPOS interface (not served here):
// turns the machine-readable code of an Austrian RKSV receipt (QR code form) into its
// OCR form, in which the Base64 fields are written in Base32 (RFC 4648).
using System;
using System.Text;

namespace fiskaltrust.ifPOS
{
    public static class Utilities
    {
        // Fields of "_R1-AT1_Kasse_Beleg_Datum_Betrag x5_Umsatzzaehler_Zertifikat_SigVorher_Signatur":
        // the encrypted turnover counter, the chained signature and the signature are Base64.
        private static readonly int[] Base64Fields = { 10, 12, 13 };

        /// <summary>
        /// Returns the code with its Base64 fields in Base32; with urlSafe the Base32 padding "=" is left out.
        /// </summary>
        public static string AT_RKSV_Signature_ToBase32(string signature, bool urlSafe)
        {
            if (string.IsNullOrEmpty(signature))
                return signature;
            // the signature (last field) is Base64url and may itself hold "_"
            string[] fields = signature.Split(new[] { '_' }, 14);
            foreach (int i in Base64Fields)
            {
                if (i < fields.Length)
                    fields[i] = ToBase32(FromBase64(fields[i]), !urlSafe);
            }
            return string.Join("_", fields);
        }

        private static byte[] FromBase64(string text)
        {
            string s = text.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(s.PadRight(s.Length + (4 - s.Length % 4) % 4, '='));
        }

        private static string ToBase32(byte[] data, bool padding)
        {
            const string alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
            StringBuilder sb = new StringBuilder();
            int buffer = 0, bits = 0;
            foreach (byte b in data)
            {
                buffer = (buffer << 8) | b;
                bits += 8;
                while (bits >= 5)
                {
                    sb.Append(alphabet[(buffer >> (bits - 5)) & 31]);
                    bits -= 5;
                }
            }
            if (bits > 0)
                sb.Append(alphabet[(buffer << (5 - bits)) & 31]);
            while (padding && sb.Length % 8 != 0)
                sb.Append('=');
            return sb.ToString();
        }
    }
}
