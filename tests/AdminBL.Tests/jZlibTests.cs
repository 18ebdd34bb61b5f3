using LORVETRO.AdminBL;
using Xunit;

namespace AdminBL.Tests
{
    public class jZlibTests
    {
        [Fact]
        public void CompressAndUncompress_EncodeSixBitsPerCharacter()
        {
            Assert.Equal("TWFu", jZlib.CompressDataJZLib("Man"));
            Assert.Equal("Man", jZlib.UnCompressDataJZLib("TWFu"));
            Assert.Equal("admin123", jZlib.UnCompressDataJZLib(jZlib.CompressDataJZLib("admin123")).TrimEnd('\0'));
            // A short final group is padded with 'A', which decodes to a NUL character.
            Assert.Equal("TWEA", jZlib.CompressDataJZLib("Ma"));
            Assert.Equal("Ma\0", jZlib.UnCompressDataJZLib("TWEA"));
        }
    }
}
