/*
 * Checks the append and insert overloads of PooledTextBuilder by chaining calls on one builder and
 * comparing the whole text with an expected string, then checking which exception each bad count,
 * index, range or code point raises. Tests that depend on formatting culture set
 * CultureInfo.CurrentCulture and restore it in a finally block, so other tests keep the culture
 * they started with.
 */
using J2N.Text;
using System;
using System.Globalization;
using System.Text;
using Xunit;

namespace ProofsAndAlgorithms.Tests
{
    public class AppendInsertTests
    {
        [Fact]
        public unsafe void AppendsEveryKindChained()
        {
            using var b = new PooledTextBuilder();
            char[] array = { 'x', 'y', 'z' };
            // fixed pins the literal so its characters can be passed as a raw pointer;
            // Append(pointer, 3) reads exactly three chars from it.
            fixed (char* pointer = "ptr")
            {
                // Traced: True, False, c, three dashes, xyz, yz from index 1 count 2, ptr, str,
                // str again from "substring" at 3 for 3, span, mem, sb, then 12 from "0123" at 1
                // for 2; the three null appends add nothing and do not throw.
                b.Append(true).Append(false, BooleanFormat.Default).Append('c').Append('-', 3)
                    .Append(array).Append(array, 1, 2).Append(pointer, 3)
                    .Append("str").Append("substring", 3, 3).Append("span".AsSpan()).Append("mem".AsMemory())
                    .Append(new StringBuilder("sb")).Append(new StringBuilder("0123"), 1, 2)
                    .Append((string?)null).Append((char[]?)null).Append((StringBuilder?)null);
            }
            Assert.Equal("TrueFalsec---xyzyzptrstrstrspanmemsb12", b.ToString());
        }

        [Fact]
        public void AppendsNumbersWithFormatAndProvider()
        {
            var invariant = CultureInfo.InvariantCulture;
            // UseInvariantDefaults makes the overloads with no provider format with the invariant
            // culture, so the expected text does not depend on the machine's culture.
            using var b = new PooledTextBuilder { UseInvariantDefaults = true };
            b.Append((sbyte)-1).Append(' ').Append((byte)2).Append(' ').Append((short)-3).Append(' ')
                .Append(4).Append(' ').Append(5L).Append(' ').Append(1.5f).Append(' ').Append(2.25).Append(' ')
                .Append(3.5m).Append(' ').Append((ushort)6).Append(' ').Append(7u).Append(' ').Append(ulong.MaxValue);
            Assert.Equal("-1 2 -3 4 5 1.5 2.25 3.5 6 7 18446744073709551615", b.ToString());

            // An explicit provider wins over the invariant default, so 1.5 with de-DE gives 1,5;
            // X4 pads 255 to 00FF, and invariant P0 turns 0.5 into 50 with a space before the
            // percent sign.
            b.Clear().Append(255, "X4").Append(' ').Append(1234.5, "N1", invariant).Append(' ')
                .Append(1.5, provider: new CultureInfo("de-DE")).Append(' ').Append(0.5m, "P0", invariant);
            Assert.Equal("00FF 1,234.5 1,5 50 %", b.ToString());

            // A format longer than the first formatting attempt's room.
            b.Clear().Append(1, new string('0', 100));
            // A custom format of 100 zeros pads 1 to 100 digits: 99 zeros, then the 1.
            Assert.Equal(new string('0', 99) + "1", b.ToString());
            Assert.Throws<FormatException>(() => b.Append(1, "Q"));
        }

        [Fact]
        public void NumbersWithoutProviderFollowTheDefaultCulture()
        {
            CultureInfo saved = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                using var current = new PooledTextBuilder();
                using var invariant = new PooledTextBuilder { UseInvariantDefaults = true };
                // Without UseInvariantDefaults the builder formats with the current culture, whose
                // decimal separator is a comma in de-DE; Insert follows Append here.
                Assert.Equal("1,5", current.Append(1.5).ToString());
                Assert.Equal("1.5", invariant.Append(1.5).ToString());
                Assert.Equal("2,5", current.Clear().Insert(0, 2.5).ToString());
                Assert.Equal("2.5", invariant.Clear().Insert(0, 2.5).ToString());
            }
            finally
            {
                CultureInfo.CurrentCulture = saved;
            }
        }

        [Fact]
        public void AppendsLines()
        {
            string nl = Environment.NewLine;
            using var b = new PooledTextBuilder();
            // AppendLine() and AppendLine of a null string each add only Environment.NewLine,
            // which gives the two empty lines in the expected text.
            b.AppendLine("one").AppendLine().AppendLine("two".AsSpan()).AppendLine((string?)null);
            Assert.Equal("one" + nl + nl + "two" + nl + nl, b.ToString());
        }

        [Fact]
        public unsafe void InsertsEveryKindAtStartMiddleAndEnd()
        {
            using var b = new PooledTextBuilder("[]");
            // The receiver is evaluated before the argument, so b.Length is read after "mid" and
            // 'S' are in: it is 6, and 'E' goes at the end.
            b.Insert(1, "mid").Insert(0, 'S').Insert(b.Length, 'E');
            Assert.Equal("S[mid]E", b.ToString());

            b.Clear().Append("|");
            fixed (char* pointer = "pq")
                b.Insert(1, pointer, 2);
            // Each Insert at 0 goes before everything added so far, so the expected string reads
            // the inserts in reverse: 009 (D3 pads 9), 1.50 (F2), 7, 0, SB, sp, 23, y; ab lands
            // inside False at index 1, giving Fabalse, and the null StringBuilder with start 0 and
            // count 5 inserts nothing.
            b.Insert(0, true).Insert(0, false, BooleanFormat.Default).Insert(1, new[] { 'a', 'b' })
                .Insert(0, new[] { 'x', 'y', 'z' }, 1, 1).Insert(0, "0123", 2, 2).Insert(0, "sp".AsSpan())
                .Insert(0, new StringBuilder("SB")).Insert(0, new StringBuilder("0123"), 0, 1)
                .Insert(0, 7).Insert(0, 1.5, "F2", CultureInfo.InvariantCulture).Insert(0, (byte)9, "D3")
                .Insert(0, (string?)null).Insert(0, (StringBuilder?)null, 0, 5);
            Assert.Equal("0091.507" + "0SBsp23yFabalseTrue|pq", b.ToString());
        }

        [Fact]
        public void InsertsWithRepeatCounts()
        {
            using var b = new PooledTextBuilder("XY");
            b.Insert(1, "ab", 2);
            Assert.Equal("XababY", b.ToString());
            // After "---" goes in, b.Length is 9, so "!?" twice goes at the end; a null
            // StringBuilder with a count of 5 inserts nothing.
            b.Insert(0, "-".AsSpan(), 3).Insert(b.Length, new StringBuilder("!?"), 2).Insert(0, (StringBuilder?)null, 5);
            Assert.Equal("---XababY!?!?", b.ToString());
            b.Clear().Append('z', 4).Insert(2, "q", 0);
            Assert.Equal("zzzz", b.ToString());

            Assert.Throws<ArgumentOutOfRangeException>(() => b.Insert(0, "a", -1));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.Append('a', -1));
            // Unlike the null StringBuilder above, a null string with a repeat count throws
            // ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => b.Insert(0, (string?)null, 2));
            // Two chars times int.MaxValue cannot fit in an int length, and the builder reports
            // this as OutOfMemoryException.
            Assert.Throws<OutOfMemoryException>(() => b.Insert(0, "ab", int.MaxValue));
        }

        [Fact]
        public void RejectsBadIndexesAndRanges()
        {
            // Every call below fails on its arguments; the final assert checks that none of them
            // changed the text.
            using var b = new PooledTextBuilder("abc");
            Assert.Throws<ArgumentOutOfRangeException>(() => b.Insert(4, 'x'));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.Insert(-1, "x"));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.Insert(4, 1));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.Append("abc", 2, 2));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.Append(new[] { 'a' }, -1, 1));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.Append(new StringBuilder("ab"), 1, 2));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.Insert(0, new StringBuilder("ab"), 0, 3));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.Insert(4, (StringBuilder?)null));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.Insert(-1, (StringBuilder?)null, 2));
            Assert.Throws<ArgumentNullException>(() => b.Append((string?)null, 0, 1));
            Assert.Throws<ArgumentNullException>(() => b.Append((char[]?)null, 1, 0));
            Assert.Throws<ArgumentNullException>(() => b.Append((StringBuilder?)null, 0, 1));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.Append(true, (BooleanFormat)7));
            Assert.Equal("abc", b.ToString());
        }

        [Fact]
        public void InsertsFromSelf()
        {
            using var b = new PooledTextBuilder("abcdef");
            // The source range lies after the insert position, so it moves while the copy is made.
            b.InsertFromSelf(1, 3, 3);
            // "def" from index 3 goes in at index 1: a + def + bcdef.
            Assert.Equal("adefbcdef", b.ToString());
            b.InsertFromSelf(b.Length, ^3..);
            Assert.Equal("adefbcdefdef", b.ToString());

            // The text now has 12 chars, so start 10 with count 3 ends at 13 and is rejected; the
            // next two checks fail on an insert index of 13 and on a range ending at 13.
            Assert.Throws<ArgumentOutOfRangeException>(() => b.InsertFromSelf(0, 10, 3));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.InsertFromSelf(13, 0, 1));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.InsertFromSelf(0, ..13));
        }

        [Fact]
        public void AppendsAndInsertsCodePoints()
        {
            using var b = new PooledTextBuilder();
            // 'A' takes one char, 0x1F600 a surrogate pair, 0xE9 twice two chars and 0x10400 twice
            // four, so Length is 1 + 2 + 2 + 4 = 9.
            b.AppendCodePoint('A').AppendCodePoint(0x1F600).AppendCodePoint(0xE9, 2).AppendCodePoint(0x10400, 2);
            Assert.Equal("A\U0001F600éé\U00010400\U00010400", b.ToString());
            Assert.Equal(9, b.Length);
            // Insert indexes count chars, not code points: index 1 is right after 'A'.
            b.InsertCodePoint(1, 0x1F601).InsertCodePoint(0, 'z');
            Assert.Equal("zA\U0001F601\U0001F600éé\U00010400\U00010400", b.ToString());

            // 0x110000 is one past the highest Unicode code point, 0x10FFFF.
            Assert.Throws<ArgumentOutOfRangeException>(() => b.AppendCodePoint(0x110000));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.AppendCodePoint(-1, 1));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.AppendCodePoint('a', -1));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.InsertCodePoint(b.Length + 1, 'a'));
        }

        [Fact]
        public void AppendsUpperAndLowerCase()
        {
            var turkish = new CultureInfo("tr-TR");
            using var b = new PooledTextBuilder();
            b.AppendUpper("i", turkish).AppendUpper("i".AsSpan(), CultureInfo.InvariantCulture)
                .AppendUpperInvariant("ab").AppendUpperInvariant("c".AsSpan()).Append(' ')
                .AppendLower("I", turkish).AppendLower("I".AsSpan(), turkish)
                .AppendLowerInvariant("DE").AppendLowerInvariant("F".AsSpan());
            Assert.Equal("\u0130IABC \u0131\u0131def", b.ToString());
        }
    }
}
