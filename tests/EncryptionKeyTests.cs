/*
 * Checks that a key of four comma-separated hex parts prints back unchanged, case included, and
 * that bad keys throw.
 */
using System;
using rage.Types;
using Xunit;

namespace Tests
{
    public class EncryptionKeyTests
    {
        [Fact]
        public void FourHexPartsRoundTrip()
        {
            Assert.Equal("1a,2B,0,ffffffff", new EncryptionKey("1a,2B,0,ffffffff").ToString());
        }

        [Theory]
        [InlineData("1,2,3")]
        [InlineData("1,2,3,xyz")]
        public void BadKeysThrow(string key)
        {
            // Assert.Throws matches the exact type, so the key must throw System.Exception itself,
            // not a subclass.
            Assert.Throws<Exception>(() => new EncryptionKey(key));
        }
    }
}
