using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace privitix.classes
{
    /// <summary>
    /// Verschlüsselung der geschützten Einstellungswerte (mit Passphrase) und des
    /// Umsatzzählers der Belegkette (AES-256 im Zählermodus mit dem Signaturschlüssel der Kasse).
    /// </summary>
    public static class UtilCrypt
    {
        #region Konstanten
        private const int KEY_SIZE = 32;
        private const int BLOCK_SIZE = 16;
        private const int SALT_SIZE = 16;
        private const int ITERATIONS = 10000;
        private const string BASE32_ALPHABET = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
        #endregion

        #region Einstellungswerte
        /// <summary>
        /// Verschlüsselt PlainText mit einem aus Passphrase abgeleiteten Schlüssel (AES-CBC).
        /// Ergebnis: Base64 von Salt, IV und Chiffretext.
        /// </summary>
        public static string Encrypt(string PlainText, string Passphrase)
        {
            byte[] salt = new byte[SALT_SIZE];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(salt);
            }

            using (Aes aes = Aes.Create())
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(Passphrase, salt, ITERATIONS))
            {
                aes.Key = derive.GetBytes(KEY_SIZE);
                aes.GenerateIV();
                using (MemoryStream ms = new MemoryStream())
                {
                    ms.Write(salt, 0, salt.Length);
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] plain = Encoding.UTF8.GetBytes(PlainText ?? string.Empty);
                        cs.Write(plain, 0, plain.Length);
                    }
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        /// <summary>
        /// Entschlüsselt einen Wert von Encrypt. Ein falscher Schlüssel oder kein verschlüsselter
        /// Text wirft eine Ausnahme.
        /// </summary>
        public static string Decrypt(string CipherText, string Passphrase)
        {
            byte[] data = Convert.FromBase64String(CipherText);
            if (data.Length < SALT_SIZE + BLOCK_SIZE)
                throw new CryptographicException("Text ist nicht verschlüsselt");

            byte[] salt = new byte[SALT_SIZE];
            byte[] iv = new byte[BLOCK_SIZE];
            Buffer.BlockCopy(data, 0, salt, 0, SALT_SIZE);
            Buffer.BlockCopy(data, SALT_SIZE, iv, 0, BLOCK_SIZE);

            using (Aes aes = Aes.Create())
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(Passphrase, salt, ITERATIONS))
            {
                aes.Key = derive.GetBytes(KEY_SIZE);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(data, SALT_SIZE + BLOCK_SIZE, data.Length - SALT_SIZE - BLOCK_SIZE);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }
        #endregion

        #region Belegkette
        /// <summary>
        /// IV für einen Beleg: die ersten 16 Bytes des SHA-256 aus Kassenidentifikationsnummer und
        /// Belegnummer.
        /// </summary>
        public static byte[] IVForInvoice(long InvoiceId)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(GlobalVars.Setting.PosIdentificationNr + InvoiceId.ToString()));
                byte[] iv = new byte[BLOCK_SIZE];
                Buffer.BlockCopy(hash, 0, iv, 0, BLOCK_SIZE);
                return iv;
            }
        }

        /// <summary>
        /// Verschlüsselt Text mit dem Signaturschlüssel der Kasse, Ergebnis Base64. Ohne IV wird
        /// mit einem Null-IV verschlüsselt.
        /// </summary>
        public static string EncryptText(string Text, byte[] IV = null)
        {
            return Convert.ToBase64String(EncryptCounterMode(Encoding.UTF8.GetBytes(Text ?? string.Empty), IV));
        }

        /// <summary>
        /// Wie EncryptText, aber Base32 kodiert (für den Beleg-Code).
        /// </summary>
        public static string EncryptTextBase32(string Text, byte[] IV = null)
        {
            return ToBase32(EncryptCounterMode(Encoding.UTF8.GetBytes(Text ?? string.Empty), IV));
        }

        /// <summary>
        /// AES-256 im Zählermodus: jeder Block des Textes wird mit der AES-Verschlüsselung des
        /// fortlaufend erhöhten IV verknüpft (XOR), die Länge bleibt gleich.
        /// </summary>
        private static byte[] EncryptCounterMode(byte[] Data, byte[] IV)
        {
            byte[] counter = new byte[BLOCK_SIZE];
            if (IV != null)
                Buffer.BlockCopy(IV, 0, counter, 0, Math.Min(IV.Length, BLOCK_SIZE));

            byte[] result = new byte[Data.Length];
            using (Aes aes = Aes.Create())
            {
                aes.Key = GlobalVars.Setting.SignatureKeyBytes;
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.None;
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    byte[] keyStream = new byte[BLOCK_SIZE];
                    for (int offset = 0; offset < Data.Length; offset += BLOCK_SIZE)
                    {
                        encryptor.TransformBlock(counter, 0, BLOCK_SIZE, keyStream, 0);
                        for (int i = 0; i < BLOCK_SIZE && offset + i < Data.Length; i++)
                            result[offset + i] = (byte)(Data[offset + i] ^ keyStream[i]);
                        // Zähler (big endian) um eins erhöhen
                        for (int i = BLOCK_SIZE - 1; i >= 0; i--)
                        {
                            if (++counter[i] != 0)
                                break;
                        }
                    }
                }
            }
            return result;
        }

        private static string ToBase32(byte[] Data)
        {
            StringBuilder sb = new StringBuilder();
            int buffer = 0;
            int bits = 0;
            foreach (byte b in Data)
            {
                buffer = (buffer << 8) | b;
                bits += 8;
                while (bits >= 5)
                {
                    sb.Append(BASE32_ALPHABET[(buffer >> (bits - 5)) & 31]);
                    bits -= 5;
                }
                buffer &= (1 << bits) - 1;
            }
            if (bits > 0)
                sb.Append(BASE32_ALPHABET[(buffer << (5 - bits)) & 31]);
            // Auffüllen auf ein Vielfaches von 8 Zeichen
            while (sb.Length % 8 != 0)
                sb.Append('=');
            return sb.ToString();
        }
        #endregion
    }
}
