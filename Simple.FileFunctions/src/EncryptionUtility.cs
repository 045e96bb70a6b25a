/*
 * Offers two unrelated ways to scramble data. Instances wrap RijndaelManaged with a key and IV
 * held in fields. The string overloads turn UTF-8 text into bytes, encrypt them and return Base64,
 * and decrypt back through Base64 and a UTF-8 reader; the byte overloads work on raw arrays. The
 * static CryptData, reached through EncryptString and DecryptString with the fixed CryptKey,
 * instead derives two tables from a passphrase, then XORs and shifts each UTF-16 byte, returning
 * Base64 when encrypting.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Security.Principal;
using System.Linq;

namespace Simple.FileFunctions
{
    public class EncryptionUtility
    {
        /// <summary>
        /// Shared by Encrypt(string) and DecryptInternal so both sides use the same text encoding.
        /// </summary>
        private static UTF8Encoding m_encoding = new UTF8Encoding();
        // placeholder: supply the real 32 byte key
        private static byte[] m_defaultKey = new byte[32];
        // placeholder: supply the real 16 byte IV
        private static byte[] m_defaultIV = new byte[16];
 
        private byte[] m_key;
        private byte[] m_IV;

        // lower bound of the shifted byte range
        private const int LOWER_BYTE_VALUE = 48;
        // upper bound
        private const int UPPER_BYTE_VALUE = 150;

        // data crypting/uncrypting functions
        static string CryptKey = "CRYPT_KEY_PLACEHOLDER";

        /// <summary>
        /// The parameterless constructor shares the static default arrays by reference, so writing
        /// into the array returned by Key or IV changes them for every default-built instance.
        /// </summary>
        public EncryptionUtility() : this(m_defaultKey, m_defaultIV)
        {
        }

        /// <summary>
        /// The arrays are stored, not copied. The key length sets the cipher strength, and the IV
        /// must match the 16-byte block RijndaelManaged uses by default.
        /// </summary>
        public EncryptionUtility(byte[] key, byte[] IV)
        {
            m_key = key;
            m_IV = IV;
        }

        public byte[] Key
        {
            get
            {
                return m_key;
            }
            set
            {
                m_key = value;
            }
        }

        public byte[] IV
        {
            get
            {
                return m_IV;
            }
            set
            {
                m_IV = value;
            }
        }
        
        public string Encrypt(string data)
        {
            return Convert.ToBase64String(Encrypt(m_encoding.GetBytes(data)));
        }

        public byte[] Encrypt(byte[] data)
        {
            byte[] encryptedData = null;

            using (ICryptoTransform encryptor = (new RijndaelManaged()).CreateEncryptor(m_key, m_IV))
            {
                using (MemoryStream m = new MemoryStream())
                {
                    using (CryptoStream c = new CryptoStream(m,
                        encryptor, CryptoStreamMode.Write))
                    {
                        c.Write(data, 0, data.Length);
                        // FlushFinalBlock writes the padded last block before the buffer is read;
                        // reading m earlier would miss it.
                        c.FlushFinalBlock();
                        encryptedData = m.ToArray();
                    }
                }
            }
            return encryptedData;
        }                        

        public string Decrypt(string encryptedData)
        {
            // The Base64 text is decoded, then the plaintext is read back as UTF-8, mirroring
            // Encrypt(string).
            return DecryptInternal(Convert.FromBase64String(encryptedData));
        }
        
        public byte[] Decrypt(byte[] encryptedData)
        {
            using (ICryptoTransform decryptor = (new RijndaelManaged()).CreateDecryptor(m_key, m_IV))
            {
                using (MemoryStream m = new MemoryStream(encryptedData))
                {
                    using (CryptoStream c = new CryptoStream(m, decryptor, CryptoStreamMode.Read))
                    {
                        using (MemoryStream output = new MemoryStream())
                        {
                            // Copying through the CryptoStream removes the padding, so the result
                            // has the plaintext's length.
                            c.CopyTo(output);
                            return output.ToArray();
                        }
                    }
                }
            }
        }

        private string DecryptInternal(byte[] encrypedData)
        {
            string plain = null;
            using (ICryptoTransform decryptor = (new RijndaelManaged()).CreateDecryptor(m_key, m_IV))
            {
                using (MemoryStream m = new MemoryStream(encrypedData))
                {
                    using (CryptoStream c = new CryptoStream(m, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader reader = new StreamReader(c, m_encoding))
                        {
                            plain = reader.ReadToEnd();
                        }
                    }
                }
            }
            return plain;
        }


        /// <summary>
        /// Because Data is passed by ref, a Base64 input is replaced in the caller's variable by
        /// its decoded text.
        /// </summary>
        public static string DecryptString(ref string CryptString)
        {
            return CryptData(CryptKey, ref CryptString, false);
        }

        /// <summary>
        /// Encrypt text string
        /// </summary>
        /// <param name="TextString">String to encrypt</param>
        /// <returns></returns>
        public static string EncryptString(ref string TextString)
        {
            return CryptData(CryptKey, ref TextString, true);
        }

        /// <summary>
        /// Encrypt or decrypt data string based on passed in key
        /// </summary>
        /// <param name="Key">Passphrase</param>
        /// <param name="Data">Data to be encrypted or decrypted</param>
        /// <param name="pblnEncrypt">True to encrypt, false to decrypt</param>
        /// <returns>Encrypted or decrypted string</returns>
        public static string CryptData(string Key, ref string Data, bool pblnEncrypt)
        {
            int i;
            int j;
            int k;

            byte[] DataArray;
            byte[] KeyArray;
            byte[] CalcArray;
            int KeyVal = 0;

            if (string.IsNullOrEmpty(Data))
                return string.Empty;
            // Only when decrypting, and only if Data passes IsBase64String, is it first decoded
            // from Base64 into a UTF-16 string; this undoes the Base64 that encryption returns.
            if (!pblnEncrypt && (Data.IsBase64String()))
                Data = Encoding.Unicode.GetString(Convert.FromBase64String(Data));
            // convert Data and Key to be encrypted/decrypted
            // to byte arrays and establish maximum Key range
            DataArray = Encoding.Unicode.GetBytes(Data);
            // Two tables come from the key. CalcArray holds half of each key byte, and KeyArray
            // holds half the sum of each byte and the rounded mean of all bytes, both rounded to
            // even. For key bytes 65 and 67 the mean is 66, CalcArray is 32 and 34, and KeyArray
            // is 66 and 66.
            k = Key.Length - 1;
            KeyArray = Encoding.Default.GetBytes(Key);
            CalcArray = new byte[k + 1];

            // create beginning offset by finding average of first key,
            // then translate individual key characters into reasonable amounts
            // for added randomness
            for (i = 0; i <= k; i++)
            {
                CalcArray[i] = Convert.ToByte(Math.Round((KeyArray[i] * 0.5), MidpointRounding.ToEven));
                KeyVal += KeyArray[i];
            }
            KeyVal = (int)Math.Round(Convert.ToDouble(KeyVal) / Convert.ToDouble(k + 1));
            for (i = 0; i <= k; i++)
            {
                KeyArray[i] = Convert.ToByte(Math.Round(((KeyArray[i] + KeyVal) * 0.5), MidpointRounding.ToEven));
            }

            // walk the Key character by character through the data    
            for (i = 0; i <= DataArray.GetUpperBound(0); i++)
            {
                // The key repeats over the data: position i uses key byte i modulo the key length.
                j = i % (k + 1);
                int DataVal = DataArray[i];

                // xor the byte against the key character
                if (pblnEncrypt)
                {
                    DataVal = (DataVal ^ KeyArray[j]);
                }
                // Only values from 48 to 150 are shifted, and the shift wraps round that range.
                // Encrypting 140 with offset 30 gives 170, wrapped to 67; decrypting 67 gives 37,
                // wrapped back to 140. Values outside the range pass unchanged, and decryption
                // undoes XOR and shift in reverse order.
                if ((DataVal >= LOWER_BYTE_VALUE) & (DataVal <= UPPER_BYTE_VALUE))
                {
                    // center the byte against the appropriate offset
                    if (pblnEncrypt)
                    {
                        DataVal = (DataVal + CalcArray[j]);
                    }
                    else
                    {
                        DataVal = (DataVal - CalcArray[j]);
                    }

                    if (DataVal > UPPER_BYTE_VALUE)
                    {
                        DataVal = (DataVal - UPPER_BYTE_VALUE) + LOWER_BYTE_VALUE - 1;

                    }
                    else if (DataVal < LOWER_BYTE_VALUE)
                    {
                        DataVal = (DataVal + UPPER_BYTE_VALUE) - LOWER_BYTE_VALUE + 1;
                    }
                }
                if (!pblnEncrypt)
                {
                    //decryption xor must be done on the centered data
                    DataVal = (DataVal ^ KeyArray[j]);
                }
                DataArray[i] = Convert.ToByte(DataVal);
            }
            // Encryption returns Base64, which the decrypt path detects and decodes; decryption
            // returns the bytes read as UTF-16 text.
            if (pblnEncrypt)
            {
                return Convert.ToBase64String(DataArray);
            }
            return Encoding.Unicode.GetString(DataArray);
        }

    }
}
