using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace Milavo.Common.Helpers
{
    public static class Extensions
    {
        public static bool IsEmpty(this string str) => string.IsNullOrWhiteSpace(str);

        public static bool HasValue(this string str) => !str.IsEmpty();

        /// <summary>
        /// A value that is not a Guid gives Guid.Empty.
        /// </summary>
        public static Guid ToGuid(this string str) => Guid.TryParse(str, out var guid) ? guid : Guid.Empty;

        /// <summary>
        /// An empty or non-number string gives 0.
        /// </summary>
        public static int ToInt(this string str) => int.TryParse(str, out var value) ? value : 0;

        public static string MD5Hash(this string str)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(str ?? string.Empty)));
        }

        /// <summary>
        /// AES with a key derived from the given one; a random IV leads the cipher text, all in
        /// Base64.
        /// </summary>
        public static string Encrypt(this string plainText, string key)
        {
            using var aes = Aes.Create();
            aes.Key = aesKey(key);
            aes.GenerateIV();
            var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);
            return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
        }

        public static string Decrypt(this string cipherText, string key)
        {
            var data = Convert.FromBase64String(cipherText);
            using var aes = Aes.Create();
            aes.Key = aesKey(key);
            var iv = data.AsSpan(0, aes.BlockSize / 8);
            return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(iv.Length), iv));
        }

        private static byte[] aesKey(string key) => SHA256.HashData(Encoding.UTF8.GetBytes(key));

        public static double ToGigaBytes(this long bytes) => bytes / 1024d / 1024d / 1024d;

        public static bool IsIn<T>(this T value, params T[] values) => values.Contains(value);

        /// <summary>
        /// The named property (say "ShortName") of the member's [Display] attribute, or the
        /// member's name when it has none.
        /// </summary>
        public static string Display(this Enum value, string property)
        {
            var attribute = value.GetType().GetField(value.ToString())?.GetCustomAttribute<DisplayAttribute>();
            if (attribute == null)
                return value.ToString();
            return typeof(DisplayAttribute).GetProperty(property)?.GetValue(attribute)?.ToString();
        }
    }
}
