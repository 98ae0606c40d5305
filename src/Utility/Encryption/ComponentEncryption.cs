using System;
using System.Security.Cryptography;
using System.Text;

namespace TrackIt.Utility.Encryption
{
    /// <summary>
    /// Encrypts the secrets that the components keep in their configuration.
    /// </summary>
    public static class ComponentEncryption
    {
        private const string ComponentKeyPhrase = "Deployment component configuration key";

        /// <summary>
        /// Encrypts the text with AES-CBC under the component key.
        /// </summary>
        /// <param name="data">The text to encrypt.</param>
        /// <returns>Base64 of a random IV followed by the cipher text.</returns>
        public static string EncryptData(string data)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(ComponentKeyPhrase));
                byte[] cipherText = aes.EncryptCbc(Encoding.UTF8.GetBytes(data), aes.IV);
                byte[] result = new byte[aes.IV.Length + cipherText.Length];
                aes.IV.CopyTo(result, 0);
                cipherText.CopyTo(result, aes.IV.Length);
                return Convert.ToBase64String(result);
            }
        }
    }
}
