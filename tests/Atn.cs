using System;
using System.Linq;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AtnActionTranslator_Windows.Tests
{
    /// <summary>Builds the strings of an action file as the translator expects them.</summary>
    internal static class Atn
    {
        /// <summary>Big-endian character count (with the terminator), UTF-16BE text, terminator.</summary>
        public static byte[] Be(string text)
        {
            byte[] body = Encoding.BigEndianUnicode.GetBytes(text + "\0");
            return Concat(Int(body.Length / 2, true), body);
        }

        /// <summary>A txtu block: big-endian byte count, "txtu", little-endian byte count,
        /// little-endian character count, UTF-16LE text, terminator.</summary>
        public static byte[] Le(string text, int beCountError = 0)
        {
            byte[] body = Encoding.Unicode.GetBytes(text + "\0");
            int size = body.Length + 12;
            return Concat(Int(size + beCountError, true), Encoding.ASCII.GetBytes("txtu"), Int(size, false), Int(body.Length / 2, false), body);
        }

        public static byte[] Concat(params byte[][] parts)
        {
            return parts.SelectMany(p => p).ToArray();
        }

        private static byte[] Int(int n, bool bigEndian)
        {
            byte[] b = BitConverter.GetBytes(n);
            if (bigEndian == BitConverter.IsLittleEndian)
            {
                Array.Reverse(b);
            }
            return b;
        }
    }
}
