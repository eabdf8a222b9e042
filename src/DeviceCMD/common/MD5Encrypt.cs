using System.Security.Cryptography;
using System.Text;

namespace DeviceCMD.common
{
    public class MD5Encrypt
    {
        /// <summary>
        /// The MD5 digest of text's UTF-8 bytes, in lower-case hex.
        /// </summary>
        public static string Encrypt(string text)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLower();
        }
    }
}
