/*
 * Stand-in for the maker's kbr.Tools library: the mail sender's application name, the "да"/"нет"
 * text of a flag, and the file hash that the other stand-ins store and compare.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace kbr.Tools
{
    public static class MailSender
    {
        public static string ApplicationName { get; set; }
    }

    /// <summary>
    /// SHA-256 as Base64, of data or of a file, and the file's hash stored beside it.
    /// </summary>
    internal static class FileHash
    {
        internal const string Extension = ".sha256";

        internal static string Of(byte[] data)
        {
            using (var sha = SHA256.Create())
                return Convert.ToBase64String(sha.ComputeHash(data));
        }

        internal static string OfFile(string path)
        {
            return Of(File.ReadAllBytes(path));
        }

        /// <summary>
        /// The hash stored beside the file, or null when none is stored.
        /// </summary>
        internal static string Stored(string path)
        {
            return File.Exists(path + Extension) ? File.ReadAllText(path + Extension) : null;
        }

        internal static void Store(string path, string hash)
        {
            File.WriteAllText(path + Extension, hash);
        }
    }
}

namespace kbr.Tools.Extensions
{
    public static class BoolExtensions
    {
        public static string ToHumanString(this bool value)
        {
            return value ? "да" : "нет";
        }
    }
}
