/*
 * Compressing 50 repeats of a JSON-like text that contains a non-ASCII character must give a
 * shorter blob that decompresses to exactly the same text.
 */
using System.Linq;
using AN.Serialization.Measurement;
using Xunit;

namespace AN.Serialization.Tests
{
    public class StringCompressionHelperTests
    {
        [Fact]
        public void CompressedStringIsRestored()
        {
            var text = string.Concat(Enumerable.Repeat("{\"Type\":\"AmxMeasurement\",\"Name\":\"Panel ä 7\"}", 50));

            var blob = StringCompressionHelper.Compress(text);

            Assert.True(blob.Length < text.Length);
            Assert.Equal(text, StringCompressionHelper.Decompress(blob));
        }
    }
}
