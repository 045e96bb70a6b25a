/*
 * Encrypts and decrypts strings and byte arrays with RijndaelManaged, using a key and IV held by
 * each instance. The string methods go through UTF-8 and Base64, so Encrypt(string) and
 * Decrypt(string) round-trip. Decrypt(byte[]) decodes the plaintext as UTF-8 text and then
 * re-encodes it. Its output matches the original bytes only when those bytes were valid UTF-8.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace SimpleCoverSheetShared
{
    public class EncryptionUtility
    {
        /// <summary>
        /// A 32-byte array, giving a 256-bit key, used by the parameterless constructor. Instances
        /// share this array by reference, not as a copy.
        /// </summary>
        private static byte[] m_defaultKey = new byte[]{
			0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
			0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
			0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
			0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};
        /// <summary>
        /// Sixteen bytes, matching Rijndael's default 128-bit block size.
        /// </summary>
        private static byte[] m_defaultIV = new byte[]{
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
			0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};

        private static Encoding m_encoding = new UTF8Encoding();

        private byte[] m_key;
        private byte[] m_IV;

        public EncryptionUtility() : this(m_defaultKey, m_defaultIV) { }

        /// <summary>
        /// The arrays are stored by reference. Their lengths are first checked when CreateEncryptor
        /// or CreateDecryptor runs.
        /// </summary>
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

        /// <summary>
        /// Uses RijndaelManaged's defaults of CBC mode and PKCS7 padding. FlushFinalBlock writes
        /// the padded last block before ToArray reads the buffer. For example, 5 input bytes
        /// produce 16 output bytes, and 16 input bytes produce 32.
        /// </summary>
        public byte[] Encrypt(byte[] data)
        {
            RijndaelManaged rijndael = new RijndaelManaged();
            using (ICryptoTransform encryptor = rijndael.CreateEncryptor(m_key, m_IV))
            {
                using (MemoryStream memory = new MemoryStream())
                {
                    using (CryptoStream crypto = new CryptoStream(memory, encryptor, CryptoStreamMode.Write))
                    {
                        crypto.Write(data, 0, data.Length);
                        crypto.FlushFinalBlock();

                        return memory.ToArray();
                    }
                }
            }
        }

        public string Decrypt(string encryptedData)
        {
            return DecryptInternal(Convert.FromBase64String(encryptedData));
        }

        public byte[] Decrypt(byte[] encryptedData)
        {
            return m_encoding.GetBytes(DecryptInternal(encryptedData));
        }

        /// <summary>
        /// Decrypts by reading the CryptoStream through a UTF-8 StreamReader until the end, so the
        /// result is always returned as text.
        /// </summary>
        private string DecryptInternal(byte[] encrypedData)
        {
            RijndaelManaged rijndael = new RijndaelManaged();
            using (ICryptoTransform decryptor = rijndael.CreateDecryptor(m_key, m_IV))
            {
                using (MemoryStream memory = new MemoryStream(encrypedData))
                {
                    using (CryptoStream crypto = new CryptoStream(memory, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader reader = new StreamReader(crypto, m_encoding))
                        {
                            return reader.ReadToEnd();
                        }
                    }
                }
            }
        }
    }
}
