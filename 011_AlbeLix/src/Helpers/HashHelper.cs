using System.Security.Cryptography;
using System.Text;

namespace AlbeLix.Helpers
{
    /// <summary>
    /// Hashes for signing requests.
    /// </summary>
    public static class HashHelper
    {
        /// <summary>
        /// MD5 of the UTF-8 bytes of the text, as lower-case hex.
        /// </summary>
        public static string CreateMd5Utf8String(string text)
        {
            using var md5 = MD5.Create();
            var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
            var builder = new StringBuilder(hash.Length * 2);
            foreach (var b in hash)
                builder.Append(b.ToString("x2"));
            return builder.ToString();
        }
    }
}
