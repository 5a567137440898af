using System;
using System.Runtime.InteropServices;
using System.Security;
using UtilitiesLib.Encryption;

namespace UtilitiesLib.Extensions
{
    /// <summary>
    /// Extension class that provies addional functionality to the <see cref="SecureString"/> type.
    /// </summary>
    public static class SecureStringExtensions
    {
        /// <summary>
        /// Determines if <paramref name="ss1"/> is equal to <paramref name="ss2"/>.
        /// </summary>
        /// <param name="ss1">This instance.</param>
        /// <param name="ss2">To compare to.</param>
        /// <returns>true or false based on the results.</returns>
        public static bool IsEqualTo(this SecureString ss1, SecureString ss2)
        {
            IntPtr bstr1 = IntPtr.Zero;
            IntPtr bstr2 = IntPtr.Zero;
            try
            {
                bstr1 = Marshal.SecureStringToBSTR(ss1);
                bstr2 = Marshal.SecureStringToBSTR(ss2);
                // The four bytes before a BSTR hold its length in bytes, not characters, so the
                // loop compares every byte of the string data.
                int length1 = Marshal.ReadInt32(bstr1, -4);
                int length2 = Marshal.ReadInt32(bstr2, -4);
                if (length1 == length2)
                {
                    for (int x = 0; x < length1; ++x)
                    {
                        byte b1 = Marshal.ReadByte(bstr1, x);
                        byte b2 = Marshal.ReadByte(bstr2, x);
                        // Early returns still pass through finally, so both buffers are zeroed and
                        // freed.
                        if (b1 != b2) return false;
                    }
                }
                else
                {
                    return false;
                }
                return true;
            }
            finally
            {
                // ZeroFreeBSTR clears the plaintext before freeing it. The IntPtr.Zero checks
                // cover a throw that happens before allocation.
                if (bstr2 != IntPtr.Zero) Marshal.ZeroFreeBSTR(bstr2);
                if (bstr1 != IntPtr.Zero) Marshal.ZeroFreeBSTR(bstr1);
            }
        }

        /// <summary>
        /// Converts this <see cref="SecureString"/> into a string.
        /// </summary>
        /// <param name="value">The SS to convert.</param>
        public static string SecureStringToString(this SecureString value)
        {
            // Null and empty both give an empty string.
            if (value == null || value.Length == 0)
                return "";

            IntPtr valuePtr = IntPtr.Zero;
            try
            {
                valuePtr = Marshal.SecureStringToGlobalAllocUnicode(value);
                // The result is an ordinary managed string outside SecureString protection, and it
                // stays in memory until collected.
                return Marshal.PtrToStringUni(valuePtr);
            }
            finally
            {
                // Clears the unmanaged copy before freeing it.
                Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
            }
        }

        /// <summary>
        /// Encrypts this <paramref name="currentText"/> given the <paramref name="passPhrase"/>
        /// using the supplied encryption.
        /// </summary>
        /// <param name="currentText">Text to encrypt.</param>
        /// <param name="passPhrase">The password used for encryption.</param>
        /// <param name="encryptionMethod">Encryption method to use.</param>
        /// <returns>The encrypted string or null.</returns>
        public static string Encrypt(this SecureString currentText, string passPhrase, EncryptionMethod encryptionMethod)
        {
            // Null or empty input gives null here, unlike the empty string from
            // SecureStringToString.
            if (currentText == null || currentText.Length == 0)
                return null;

            // The plaintext exists as a managed string for the length of this call.
            var decryptedValue = currentText.SecureStringToString();
            return EncryptionMethods.Encrypt(encryptionMethod, decryptedValue, passPhrase);
        }
    }
}
