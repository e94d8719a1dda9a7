/*
 * Calls TranslateAtn.process on byte arrays made of fixed head bytes, encoded strings and fixed
 * tail bytes, and compares the whole result with the same layout rebuilt around the expected text,
 * so every count in front of a string must be rewritten.
 */
using System.Text;
using Xunit;

namespace AtnActionTranslator_Windows.Tests
{
    public class TranslateAtnTests
    {
        static readonly byte[] Head = Encoding.ASCII.GetBytes("\0\0\0\u0010Nm  ");
        static readonly byte[] Tail = { 0, 0, 0, 1 };

        static byte[] File(params byte[][] strings)
        {
            return Atn.Concat(Head, Atn.Concat(strings), Tail);
        }

        [Theory]
        [InlineData("pro h")]
        [InlineData("a much longer replacement text")]
        public void BigEndianStringGetsItsNewCharacterCount(string replacement)
        {
            byte[] result = TranslateAtn.process(File(Atn.Be("single post")), "single post", replacement, false);

            Assert.Equal(File(Atn.Be(replacement)), result);
        }

        [Fact]
        public void LittleEndianBlockGetsItsCharacterCountAndBothByteCounts()
        {
            // "pro single post" becomes "pro pro h"; the character count and both byte counts
            // shrink to match.
            byte[] result = TranslateAtn.process(File(Atn.Le("pro single post")), "single post", "pro h", false);

            Assert.Equal(File(Atn.Le("pro pro h")), result);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void LittleEndianStringThatStartsWithTheSearchTextIsReplaced(bool lenient)
        {
            byte[] result = TranslateAtn.process(File(Atn.Le("single post")), "single post", "pro h", lenient);

            Assert.Equal(File(Atn.Le("pro h")), result);
        }

        [Fact]
        public void StrictModeRefusesABlockWithAWrongByteCountThatLenientModeReplaces()
        {
            // The block's big-endian byte count is two too large: strict mode leaves that block
            // untouched but still replaces the string after it, lenient mode replaces both and
            // keeps the error of two.
            byte[] input = File(Atn.Le("pro single post", 2), Atn.Be("single post"));

            Assert.Equal(File(Atn.Le("pro single post", 2), Atn.Be("pro h")), TranslateAtn.process(input, "single post", "pro h", false));
            Assert.Equal(File(Atn.Le("pro pro h", 2), Atn.Be("pro h")), TranslateAtn.process(input, "single post", "pro h", true));
        }

        [Fact]
        public void TextOutsideAStringIsLeftAlone()
        {
            // Bare UTF-16BE text with no count before it is no string to the translator and stays
            // unchanged.
            byte[] input = Atn.Concat(Head, Encoding.BigEndianUnicode.GetBytes("single post"), Tail);

            Assert.Equal(input, TranslateAtn.process(input, "single post", "pro h", false));
        }
    }
}
