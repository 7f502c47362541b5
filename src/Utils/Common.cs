/*
 * Hashes a string's UTF-8 bytes with SHA-1, always 20 bytes, and Base64-encodes bytes; such a hash
 * encodes to 28 characters.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace ZooKeeperAssistant.Utils
{
    public static class Common
    {
        public static byte[] Sha1(string text)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                return sha1.ComputeHash(Encoding.UTF8.GetBytes(text));
            }
        }

        public static string Base64(byte[] bytes)
        {
            return Convert.ToBase64String(bytes);
        }
    }
}
