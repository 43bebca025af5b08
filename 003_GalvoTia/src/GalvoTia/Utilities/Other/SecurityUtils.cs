using System.Security.Cryptography;
using System.Text;

namespace GalvoTia.Utilities.Other
{
    public static class SecurityUtils
    {
        /// <summary>
        /// The SHA-1 of the text's UTF-8 bytes, as lower-case hex.
        /// </summary>
        public static string Sha1Encode(string text)
        {
            StringBuilder hex = new StringBuilder();
            using (SHA1 sha1 = SHA1.Create())
            {
                foreach (byte b in sha1.ComputeHash(Encoding.UTF8.GetBytes(text)))
                    hex.Append(b.ToString("x2"));
            }
            return hex.ToString();
        }
    }
}
