/*
 * Tests for RandomKey that build keys from a random grid walk and rebuild them from a fixed-length
 * descriptor string. A descriptor is comma-separated fields padded to a set length. The tests
 * cover the key's length, its characters, how a descriptor rebuilds the same key, and which walk
 * directions are refused. Several tests depend on random draws, so they repeat those draws or pin
 * the direction first.
 */
using System;
using Xunit;

namespace RandomKey.Tests
{
    public class RandomKeyTests
    {
        #region Helpers
        /// <summary>
        /// Both letter cases are listed, since built keys mix upper and lower case hex digits.
        /// </summary>
        private const string m_hexDigits = "0123456789abcdefABCDEF";

        /// <summary>
        /// A descriptor written by hand: the fields, then padding to 128 characters.
        /// </summary>
        private static string Descriptor( string fields )
        {
            // Pads with '0' to 128 characters. Because the fields end with a comma, the padding
            // becomes one extra field. A string already 128 or longer comes back unchanged.
            return fields.PadRight(128, '0');
        }
        #endregion

        #region Jobs
        [Fact]
        public void BuildKey_ReadsKeyOfRequestedLengthFromGrid()
        {
            RandomKey exact = new RandomKey(12, 128);
            exact.BuildKey();
            Assert.Equal(12, exact.Key.Length);
            Assert.All(exact.Key, c => Assert.Contains(c, m_hexDigits));

            // The upper bound is exclusive here: 5 and 7 give a length of 5 or 6.
            RandomKey ranged = new RandomKey(5, 7, 128);
            ranged.BuildKey();
            Assert.InRange(ranged.Key.Length, 5, 6);
        }

        [Fact]
        public void DefaultKeys_AllBuildAndRebuildFromTheirDescriptors()
        {
            bool diagonal = false;
            bool noRowIncrement = false;
            // The draws are random, so 2000 rounds give both a diagonal direction and one without
            // RowIncrement a chance to appear before the checks below.
            for (int i = 0; i < 2000; i++)
            {
                RandomKey key = new RandomKey();
                Assert.True(key.ReasonableDirection(), key.Direction.ToString());
                diagonal |= key.Direction.HasFlag(Directions.Diagonal);
                noRowIncrement |= !key.Direction.HasFlag(Directions.RowIncrement);
                key.BuildKey();
                // The default constructor gives keys of 8 to 15 characters.
                Assert.InRange(key.Key.Length, 8, 15);

                RandomKey rebuilt = new RandomKey();
                rebuilt.BuildKey(key.GetKeyDescriptor());
                Assert.Equal(key.Key, rebuilt.Key);
            }
            Assert.True(diagonal);
            Assert.True(noRowIncrement);
        }

        /// <summary>
        /// Each expected key is as long as the descriptor's first field; for example, "40,..."
        /// yields a 40-character key.
        /// </summary>
        [Theory]
        [InlineData("8,10,0,18,", "2A06dF9f")]
        [InlineData("5,0,2,17,", "83ED1")]
        [InlineData("5,0,31,40,", "D7AE0")]
        [InlineData("4,1,0,36,", "8E22")]
        [InlineData("4,9,30,74,", "5BE4")]
        [InlineData("3,0,0,69,", "EB5")]
        [InlineData("40,9,0,146,", "25277a837B554306847dAfDc285E455b2A06dF9f")]
        [InlineData("4,10,1,145,", "A2D1")]
        public void BuildKey_WalksTheGridInTheDescriptorsDirection( string fields, string expected )
        {
            RandomKey key = new RandomKey();
            key.BuildKey(Descriptor(fields));
            Assert.Equal(expected, key.Key);
        }

        [Fact]
        public void GetKeyDescriptor_WritesFieldsPaddedToStaticLength()
        {
            RandomKey key = new RandomKey(12, 128);
            key.Direction = Directions.Up | Directions.Vertical;
            key.BuildKey();
            string descriptor = key.GetKeyDescriptor();
            Assert.Equal(128, descriptor.Length);
            // Four written fields plus the trailing padding field split into 5 parts.
            string[] fields = descriptor.Split(',');
            Assert.Equal(5, fields.Length);
            Assert.Equal("12", fields[0]);
            Assert.Equal("36", fields[3]);
        }

        [Fact]
        public void BuildKey_FromDescriptorRebuildsTheSameKey()
        {
            RandomKey original = new RandomKey(10, 20, 128);
            original.Direction = Directions.Left | Directions.Down | Directions.Diagonal;
            original.BuildKey();

            // This key is built with other settings, so a match shows that the descriptor alone
            // restores both the key and the direction.
            RandomKey rebuilt = new RandomKey(4, 128);
            rebuilt.BuildKey(original.GetKeyDescriptor());
            Assert.Equal(original.Key, rebuilt.Key);
            Assert.Equal(original.Direction, rebuilt.Direction);
        }

        [Fact]
        public void EnumConversions_GiveMemberOrDefault()
        {
            RandomKey key = new RandomKey();
            Assert.Equal(Directions.Right, key.IntToEnum(2, Directions.None));
            Assert.Equal(Directions.Left, key.IntToEnum(3, Directions.Left));
            Assert.Equal(Directions.Vertical, key.StringToEnum("Vertical", Directions.None));
            // "Sideways" is not a member name, so the given default comes back.
            Assert.Equal(Directions.Left, key.StringToEnum("Sideways", Directions.Left));
        }
        #endregion

        #region Rules and Errors
        [Theory]
        [InlineData(Directions.Left | Directions.Right | Directions.Horizontal)]
        [InlineData(Directions.Up | Directions.Down | Directions.Vertical)]
        [InlineData(Directions.Left | Directions.Horizontal | Directions.Vertical)]
        [InlineData(Directions.Left | Directions.Diagonal)]
        [InlineData(Directions.Down)]
        public void UnwalkableDirection_IsRefusedAndBuildThrows( Directions direction )
        {
            RandomKey key = new RandomKey(8, 128);
            key.Direction = direction;
            Assert.False(key.ReasonableDirection());
            // Assert.Throws needs exactly Exception, so a derived exception type would fail this
            // test.
            Assert.Throws<Exception>(() => key.BuildKey());
        }

        [Fact]
        public void BuildKey_FromDescriptorOfOtherLengthLeavesKeyEmpty()
        {
            RandomKey key = new RandomKey();
            // A descriptor one character short of 128 is not read, and Key stays empty.
            key.BuildKey(Descriptor("8,10,0,18,").Substring(0, 127));
            Assert.Equal("", key.Key);
        }

        [Fact]
        public void GetKeyDescriptor_ThrowsWhenFieldsFillTheLength()
        {
            // Here the descriptor length is 10, too short for the fields, so writing the
            // descriptor throws.
            RandomKey key = new RandomKey(12, 10);
            key.BuildKey();
            Assert.Throws<Exception>(() => key.GetKeyDescriptor());
        }

        [Fact]
        public void BuildKey_ThrowsWhenMinIsAboveMax()
        {
            RandomKey key = new RandomKey(10, 5, 128);
            Assert.Throws<ArgumentOutOfRangeException>(() => key.BuildKey());
        }
        #endregion
    }
}
