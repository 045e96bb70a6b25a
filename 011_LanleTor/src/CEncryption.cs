/*
 * Encrypts strings with DES under one fixed 8-byte key and IV pair and writes the result as
 * uppercase hex, two characters per byte. DecryptString reverses this with the same pair and reads
 * the bytes back as UTF-16. DecryptSerialNumber decrypts hex in the same way but with a second
 * pair and ASCII text. Any failure while decoding is rethrown as a CWarning that carries the
 * underlying message.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Security;
using LanleTor.Properties;

namespace LanleTor
{
	public class CEncryption
	{
		/// <summary>
		/// EncryptString and DecryptString share this pair, so changing either value leaves
		/// existing hex strings unreadable.
		/// </summary>
		private static byte[] ms_IV     = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };
		private static byte[] ms_Key    = { 0x10, 0x32, 0x54, 0x76, 0x98, 0xBA, 0xDC, 0xFE };
		/// <summary>
		/// Only DecryptSerialNumber uses this pair; nothing in this class encrypts with it.
		/// </summary>
		private static byte[] ms_IVSN   = { 0x08, 0x07, 0x06, 0x05, 0x04, 0x03, 0x02, 0x01 }; 
		private static byte[] ms_KeySN  = { 0x23, 0x45, 0x67, 0x89, 0xAB, 0xCD, 0xEF, 0x13 };
				
		public static String EncryptString(String sSource)
		{
			// Encode data string to be stored in memory
			System.Text.UnicodeEncoding utf16 = new System.Text.UnicodeEncoding();
			Byte[] bData = utf16.GetBytes(sSource);
			Byte[] bEncryptedData = new Byte[bData.Length];

			// Create a new DES crypto service provider
			DESCryptoServiceProvider desProvider = new DESCryptoServiceProvider();
			
			ICryptoTransform crypto = desProvider.CreateEncryptor(ms_Key, ms_IV);

			// DES pads its output up to whole 8-byte blocks, so "ab" (4 UTF-16 bytes) becomes 8
			// bytes, or 16 hex characters.
			bEncryptedData = crypto.TransformFinalBlock(bData, 0, bData.Length);

			// Convert to string
			String sResult = "";
			for (int index=0; index<bEncryptedData.Length; index++)
			{
				String sEncoded = String.Format("{0:X}", bEncryptedData[index]);
				// {0:X} drops the leading zero, so 0x0A formats as "A". Padding it to "0A" keeps
				// every byte at exactly two characters, which the decrypt loops rely on.
				if (sEncoded.Length < 2)
				{
					sResult = sResult + "0" + sEncoded;
				}
				else
				{
					sResult += sEncoded;
				}
			}

			return (sResult);
		}

		public static String DecryptString(String sEncString)
		{
			// Encode data string to be stored in memory
			try
			{
				// An odd-length input makes the final Substring(i, 2) throw, which the catch below
				// rewraps.
				Byte[] bEncrypted = new Byte[sEncString.Length / 2];

				DESCryptoServiceProvider desProvider = new DESCryptoServiceProvider();
				ICryptoTransform crypto = desProvider.CreateDecryptor(ms_Key, ms_IV);

				String sValue;

				for (int i = 0; i < sEncString.Length; i += 2)
				{
					sValue = sEncString.Substring(i, 2);
					bEncrypted[i / 2] = System.Convert.ToByte(sValue, 16);
				}

				// A length that is not a multiple of 8, or invalid padding, makes this call throw.
				Byte[] bDecrypted = crypto.TransformFinalBlock(bEncrypted, 0, bEncrypted.Length);

				System.Text.UnicodeEncoding utf16 = new System.Text.UnicodeEncoding();

				String sResult = utf16.GetString(bDecrypted);

				return (sResult);
			}
			catch (Exception Exc)
			{
				throw new CWarning(Resources.ERR_ENCRYPTED_DATA_CORRUPTED, new string[1] { Exc.Message });
			}
		}

        public static String DecryptSerialNumber(String sEncString)
        {
            // Encode data string to be stored in memory
            try
            {
                Byte[] bEncrypted = new Byte[sEncString.Length / 2];

                DESCryptoServiceProvider desProvider = new DESCryptoServiceProvider();
                ICryptoTransform crypto = desProvider.CreateDecryptor(ms_KeySN, ms_IVSN);

                String sValue;

                for(int i = 0; i < sEncString.Length; i += 2)
                {
                    sValue = sEncString.Substring(i, 2);
                    bEncrypted[i / 2] = System.Convert.ToByte(sValue, 16);
                }

                Byte[] bDecrypted = crypto.TransformFinalBlock(bEncrypted, 0, bEncrypted.Length);

                // Unlike DecryptString, the result is decoded as ASCII, so any byte above 127
                // becomes '?'.
                System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();

                String sResult = enc.GetString(bDecrypted);

                return (sResult);
            }
            catch(Exception Exc)
            {
                throw new CWarning(Resources.ERR_ENCRYPTED_DATA_CORRUPTED, new string[1] { Exc.Message });
            }
        }
	}
}
