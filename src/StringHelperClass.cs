using System.Text;

namespace AtnActionTranslator_Windows
{
    /// <summary>
    /// Encodes strings to bytes for the searches in TranslateAtn; no byte-order mark is written.
    /// </summary>
    internal static class StringHelperClass
    {
        public static byte[] GetBytes(string source, Encoding encoding)
        {
            return encoding.GetBytes(source);
        }

        public static byte[] GetBytes(string source, string encodingName)
        {
            return GetBytes(source, Encoding.GetEncoding(encodingName));
        }
    }
}
