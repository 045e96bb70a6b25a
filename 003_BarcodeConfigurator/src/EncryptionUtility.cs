/*
 * Encrypts and decrypts with Rijndael using one key and IV per instance, which default to shared
 * static arrays. The string overloads turn text into UTF-8 bytes and ciphertext into Base64, and
 * back again. Both Decrypt overloads go through DecryptInternal, which reads the plaintext as a
 * UTF-8 string, so Decrypt(byte[]) re-encodes that string into bytes.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace BarcodeConfigurator
{
    public class EncryptionUtility
    {
        private static UTF8Encoding m_encoding = new UTF8Encoding();

        // placeholder: supply the 32-byte default key
        private static byte[] m_defaultKey = new byte[32];

        // placeholder: supply the 16-byte default IV
        private static byte[] m_defaultIV = new byte[16];

        private byte[] m_key;
        private byte[] m_IV;

        public EncryptionUtility()
            : this(m_defaultKey, m_defaultIV)
        {
        }

        public EncryptionUtility(byte[] key, byte[] IV)
        {
            m_key = key;
            m_IV = IV;
        }

        public byte[] Key
        {
            get { return m_key; }
            set { m_key = value; }
        }

        public byte[] IV
        {
            get { return m_IV; }
            set { m_IV = value; }
        }

        public string Encrypt(string data)
        {
            return Convert.ToBase64String(Encrypt(m_encoding.GetBytes(data)));
        }

        public byte[] Encrypt(byte[] data)
        {
            byte[] encryptedData;
            // RijndaelManaged defaults to a 128-bit block, CBC mode and PKCS7 padding, so the
            // 16-byte IV matches the block size and a 32-byte key selects 256-bit keying.
            using (ICryptoTransform encryptor = (new RijndaelManaged()).CreateEncryptor(m_key, m_IV))
            {
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream encrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        encrypt.Write(data, 0, data.Length);
                        // FlushFinalBlock writes the padded last block; without it ToArray would
                        // lack that block. Example: 5 input bytes give 16 output bytes, and 16
                        // give 32.
                        encrypt.FlushFinalBlock();
                        encryptedData = msEncrypt.ToArray();
                    }
                }
            }
            return encryptedData;
        }

        public string Decrypt(string encryptedData)
        {
            // Text that is not valid Base64 throws FormatException before any decryption is tried.
            return DecryptInternal(Convert.FromBase64String(encryptedData));
        }

        public byte[] Decrypt(byte[] encryptedData)
        {
            return m_encoding.GetBytes(DecryptInternal(encryptedData));
        }

        private string DecryptInternal(byte[] encrypedData)
        {
            RijndaelManaged rijndael = new RijndaelManaged();
            string decryptedData;
            // Zero-length input returns an empty string without building a decryptor; data made
            // with another key or IV usually fails the padding check and throws
            // CryptographicException.
            if (encrypedData.Length != 0)
            {
                using (ICryptoTransform decryptor = rijndael.CreateDecryptor(m_key, m_IV))
                {
                    using (MemoryStream msDecrypt = new MemoryStream(encrypedData))
                    {
                        using (CryptoStream decrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {
                            using (StreamReader reader = new StreamReader(decrypt, m_encoding))
                                decryptedData = reader.ReadToEnd();
                        }
                    }
                }
            }
            else
            {
                decryptedData = "";
            }
            return decryptedData;
        }
    }
}
