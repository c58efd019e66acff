/*
 * A static helper hashes text with the framework's MD5 implementation, disposes the hasher after
 * use, and builds the hex string byte by byte with a StringBuilder.
 */
using System.Text;

namespace SeldaDex._0.EngineLib
{
    public static class MD5
    {
        /// <summary>
        /// 取字符串（UTF-8）的32位小写MD5，null按空串处理
        /// </summary>
        public static string GetMd5String(string strText)
        {
            byte[] data = Encoding.UTF8.GetBytes(strText ?? "");
            // The full namespace is needed because this class is also named MD5 and would
            // otherwise be resolved instead.
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] hash = md5.ComputeHash(data);
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    // The format "x2" pads each byte to two digits, so 10 becomes "0a" and the
                    // length stays fixed.
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
