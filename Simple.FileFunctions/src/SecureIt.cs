/*
 * Moves secrets between SecureString and Base64 text. EncryptString flattens a SecureString to
 * UTF-16 bytes, protects them with DPAPI under the current user plus the entropy bytes, and
 * Base64-encodes the result. DecryptString reverses those steps and rebuilds a read-only
 * SecureString through ToSecureString. Text can be decrypted only by the same Windows user with
 * the same entropy.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace Simple.FileFunctions
{

    public static class SecureIt
    {

        // include entropy so that dpapi cannot be attacked with a dictionary
        private static readonly byte[] entropy = Encoding.Unicode.GetBytes("ENTROPY_PLACEHOLDER");

        public static string EncryptString(this SecureString input)
        {
            if (input is null) return null;
            byte[] encryptedData = ProtectedData.Protect(
                Encoding.Unicode.GetBytes(input.ToInsecureString()),
                entropy,
                DataProtectionScope.CurrentUser
            );

            return Convert.ToBase64String(encryptedData);
        }
        public static SecureString DecryptString(this string encryptedData)
        {
            // Null or empty input returns null.
            if (string.IsNullOrEmpty(encryptedData))
            {
                return null;
            }

            try
            {
                byte[] decryptedData = ProtectedData.Unprotect(
                    Convert.FromBase64String(encryptedData),
                    entropy,
                    DataProtectionScope.CurrentUser
                );

                return Encoding.Unicode.GetString(decryptedData).ToSecureString();
            }
            catch
            {
                // Any failure, such as bad Base64 or another user's data, yields an empty
                // SecureString, not null.
                return new SecureString();
            }
        }

        public static SecureString ToSecureString(this IEnumerable<char> input)
        {
            if (input is null) return null;
            SecureString result = new SecureString();
            foreach (char c in input)
                result.AppendChar(c);
            result.MakeReadOnly();
            return result;
        }

        public static string ToInsecureString(this SecureString input)
        {
            if (input is null) return null;
            IntPtr ptr = Marshal.SecureStringToBSTR(input);
            try
            {
                return Marshal.PtrToStringBSTR(ptr);
            }
            finally
            {
                // The unmanaged copy is wiped and freed even if conversion throws.
                Marshal.ZeroFreeBSTR(ptr);
            }
        }
    }
}
