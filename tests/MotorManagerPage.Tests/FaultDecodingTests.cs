/*
 * Checks two byte-level helpers. DecodeFaults turns a bit mask into fault names joined by "|" in
 * bit order. SplitByteArrayByDelimiter cuts a byte array at each two-byte delimiter. The cases pin
 * the edges: zero gives the no-fault text, and bits 15 and 20 are ignored. For splitting, a
 * leading delimiter yields an empty first segment and a trailing one yields none. Input shorter
 * than the delimiter is one segment, or none when empty.
 */
using System.Collections.Generic;
using System.Linq;
using MotorManagerPage.Converters;
using MotorManagerPage.ViewModels;
using Xunit;

namespace MotorManagerPage.Tests
{
    public class IdentifyFaultTypeHelperTests
    {
        [Fact]
        public void SetBitsAreNamedInBitOrder()
        {
            // 0b10101 sets bits 0, 2 and 4, so exactly three names are expected, lowest bit first,
            // with no separator at either end.
            Assert.Equal("过压|过流|油门丢失", IdentifyFaultTypeHelper.DecodeFaults(0b10101));
        }

        [Fact]
        public void NoBitGivesNoFault()
        {
            Assert.Equal("无故障", IdentifyFaultTypeHelper.DecodeFaults(0));
        }

        [Fact]
        public void BitsAbove14AreNotReported()
        {
            // Bit 14 is still named while bits 15 and 20 add nothing; bit 15 alone therefore
            // decodes exactly as a zero mask does.
            Assert.Equal("传感器故障", IdentifyFaultTypeHelper.DecodeFaults((1 << 14) | (1 << 15) | (1 << 20)));
            Assert.Equal("无故障", IdentifyFaultTypeHelper.DecodeFaults(1 << 15));
        }
    }

    public class SplitByteArrayByDelimiterTests
    {
        /// <summary>
        /// Every case cuts at this two-byte sequence; a match needs both bytes in this order.
        /// </summary>
        private static readonly byte[] Delimiter = { 0xF5, 0xA4 };

        private static List<byte[]> Split(params byte[] source)
        {
            return BlackBoxViewModel.SplitByteArrayByDelimiter(source, Delimiter);
        }

        [Fact]
        public void SegmentsLieBetweenDelimiters()
        {
            var segments = Split(1, 2, 0xF5, 0xA4, 3);
            Assert.Equal(new[] { new byte[] { 1, 2 }, new byte[] { 3 } }, segments);
        }

        [Fact]
        public void LeadingDelimiterGivesAnEmptyFirstSegment()
        {
            var segments = Split(0xF5, 0xA4, 7, 8);
            // The delimiter at index 0 closes a segment before any byte was read, so an empty
            // array comes first.
            Assert.Equal(new[] { new byte[0], new byte[] { 7, 8 } }, segments);
        }

        [Fact]
        public void TrailingDelimiterAddsNoEmptySegment()
        {
            // {1, F5, A4} ends right after the delimiter, which closes {1}; no empty segment
            // follows it.
            var segments = Split(1, 0xF5, 0xA4);
            Assert.Single(segments);
            Assert.Equal(new byte[] { 1 }, segments[0]);
        }

        [Fact]
        public void SourceShorterThanTheDelimiterIsOneSegment()
        {
            Assert.Equal(new[] { new byte[] { 0xF5 } }, Split(0xF5));
            // A single byte cannot hold the delimiter and comes back whole, while an empty source
            // gives an empty list rather than one empty segment.
            Assert.Empty(Split());
        }
    }
}
