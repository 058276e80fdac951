using System;
using System.Diagnostics;
using System.Text;

namespace CommLibrary
{
    /// <summary>
    /// Conversions between fixed-length, zero-padded byte fields and strings.
    /// </summary>
    public static class UtilCover
    {
        /// <summary>
        /// The first len bytes as text in the system default encoding, cut at the first 0.
        /// </summary>
        public static string bytesToString(byte[] b, int len)
        {
            return BytesToString(b, len, false);
        }

        /// <summary>
        /// The first len bytes as text, cut at the first 0: UTF-8 when utf8 is true, else the
        /// system default encoding.
        /// </summary>
        public static string BytesToString(byte[] b, int len, bool utf8)
        {
            if (b == null)
            {
                return "";
            }
            len = Math.Min(len, b.Length);
            int end = Array.IndexOf(b, (byte)0, 0, len);
            if (end < 0)
            {
                end = len;
            }
            return (utf8 ? Encoding.UTF8 : Encoding.Default).GetString(b, 0, end);
        }

        public static string BytesToUTF8String(byte[] b, int len)
        {
            return BytesToString(b, len, true);
        }

        /// <summary>
        /// The text in the system default encoding, cut to at most maxLen bytes; null for null.
        /// </summary>
        public static byte[] stringToBytes(string s, int maxLen)
        {
            return s == null ? null : Cut(Encoding.Default.GetBytes(s), maxLen);
        }

        /// <summary>
        /// The text in UTF-8, cut to at most maxLen bytes; null for null.
        /// </summary>
        public static byte[] stringToUTF8Bytes(string s, int maxLen)
        {
            return s == null ? null : Cut(Encoding.UTF8.GetBytes(s), maxLen);
        }

        private static byte[] Cut(byte[] data, int maxLen)
        {
            if (data.Length > maxLen)
            {
                Array.Resize(ref data, Math.Max(maxLen, 0));
            }
            return data;
        }

        /// <summary>
        /// The string up to its first '\0'.
        /// </summary>
        public static string StringRemoveLine(string s)
        {
            int index = s.IndexOf('\0');
            return index < 0 ? s : s.Substring(0, index);
        }

        /// <summary>
        /// Debug dump of the bytes in hex.
        /// </summary>
        public static void printbytes(string prefix, byte[] data)
        {
            IPProces.printAryByte(prefix, data);
        }
    }

    public static class IPProces
    {
        /// <summary>
        /// Debug dump: the prefix, the length and the bytes in hyphen-separated hex.
        /// </summary>
        public static void printAryByte(string prefix, byte[] data)
        {
            if (data == null)
            {
                Debug.WriteLine(prefix + " data is null");
                return;
            }
            Debug.WriteLine(string.Format("{0} data length {1}  {2}", prefix, data.Length, BitConverter.ToString(data)));
        }
    }
}

namespace CommLibrary.Bean
{
    /// <summary>
    /// The program imports this namespace and uses none of its types; this marks it.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
