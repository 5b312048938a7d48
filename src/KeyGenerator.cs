using System.Security.Cryptography;
using System.Text;

namespace Belsavia
{
    /// <summary>
    /// Builds the key that the maker's service recomputes on its side: the MD5 of the text's UTF-8
    /// bytes as 32 lowercase hex digits.
    /// </summary>
    class KeyGenerator
    {
        public string get_skey(string text)
        {
            StringBuilder skey = new StringBuilder();
            using (MD5 md5 = MD5.Create())
            {
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text)))
                {
                    skey.Append(b.ToString("x2"));
                }
            }
            return skey.ToString();
        }
    }
}
