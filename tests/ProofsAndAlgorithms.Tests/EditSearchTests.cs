/*
 * Checks the editing and searching members of PooledTextBuilder on small strings whose results can
 * be traced by hand, then confirms that bad arguments throw and, where checked, leave the text as
 * it was. Search results are also compared with string's own IndexOf and LastIndexOf, and
 * culture-sensitive searches run under a culture set for the test and restored afterwards.
 */
using J2N.Text;
using System;
using System.Globalization;
using System.Text;
using Xunit;

namespace ProofsAndAlgorithms.Tests
{
    public class EditSearchTests
    {
        [Fact]
        public void RemovesText()
        {
            using var b = new PooledTextBuilder("abcdefgh");
            // Delete(2, 3) removes three chars from index 2 (cde), giving abfgh; Remove(0, 1) then
            // drops a, and RemoveAt drops the final h.
            b.Delete(2, 3).Remove(0, 1).RemoveAt(b.Length - 1);
            Assert.Equal("bfg", b.ToString());
            b.Remove(3, 0);
            Assert.Equal("bfg", b.ToString());

            Assert.Throws<ArgumentOutOfRangeException>(() => b.Remove(2, 2));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.Delete(-1, 1));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.Remove(0, -1));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.RemoveAt(3));
            Assert.Equal("bfg", b.ToString());
        }

        [Fact]
        public void ReplacesText()
        {
            using var b = new PooledTextBuilder("abcabcabc");
            b.Replace("abc", "X");
            Assert.Equal("XXX", b.ToString());
            b.Replace("X".AsSpan(), "long".AsSpan());
            Assert.Equal("longlonglong", b.ToString());
            b.Replace("long", null, 4, 4);
            Assert.Equal("longlong", b.ToString());
            b.Replace("g".AsSpan(), "G".AsSpan(), 0, 4);
            Assert.Equal("lonGlong", b.ToString());
            b.Replace('o', '0').Replace('n', 'N', 4, 4);
            Assert.Equal("l0nGl0Ng", b.ToString());
            // Replace(0, 4, ...) swaps the four chars l0nG for ab, a count of 0 inserts "-" at 2,
            // and b.Length, read after those calls, is 7, so the final g becomes xyz.
            b.Replace(0, 4, "ab").Replace(2, 0, "-".AsSpan()).Replace(b.Length - 1, 1, new StringBuilder("xyz"));
            Assert.Equal("ab-l0Nxyz", b.ToString());
            b.Replace(0, 3, (StringBuilder?)null);
            Assert.Equal("l0Nxyz", b.ToString());
        }

        [Fact]
        public void ReplaceOnlyMatchesInsideTheRange()
        {
            // A match that starts in the range but ends past it stays.
            using var b = new PooledTextBuilder("abcabc");
            // Start 1 with count 5: the match at 0 starts outside the range and stays, while the
            // one at 3 becomes Z.
            b.Replace("abc", "Z", 1, 5);
            Assert.Equal("abcZ", b.ToString());
            // Matches are found without overlap and the replacement is not searched again, so aaaa
            // has two matches and becomes aa, not a.
            b.Clear().Append("aaaa").Replace("aa", "a");
            Assert.Equal("aa", b.ToString());
        }

        [Fact]
        public void ReplaceRejectsBadArguments()
        {
            using var b = new PooledTextBuilder("abc");
            Assert.Throws<ArgumentNullException>(() => b.Replace((string?)null, "x"));
            Assert.Throws<ArgumentException>(() => b.Replace("", "x"));
            Assert.Throws<ArgumentException>(() => b.Replace(ReadOnlySpan<char>.Empty, "x".AsSpan()));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.Replace("a", "x", 2, 2));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.Replace('a', 'x', -1, 1));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.Replace(2, 2, "x"));
            Assert.Equal("abc", b.ToString());
        }

        [Fact]
        public void ReversesKeepingSurrogatePairs()
        {
            using var b = new PooledTextBuilder("ab\U0001F600c\U00010400");
            b.Reverse();
            Assert.Equal("\U00010400c\U0001F600ba", b.ToString());
            Assert.Equal("x", new PooledTextBuilder("x").Reverse().ToString());
        }

        [Fact]
        public void Searches()
        {
            using var b = new PooledTextBuilder("abcABCabc");
            Assert.Equal(2, b.IndexOf('c'));
            Assert.Equal(8, b.LastIndexOf('c'));
            Assert.Equal(0, b.IndexOf("abc"));
            Assert.Equal(6, b.IndexOf("abc".AsSpan(), 1));
            Assert.Equal(0, b.IndexOf("abc", StringComparison.OrdinalIgnoreCase));
            Assert.Equal(3, b.IndexOf("abc", 1, StringComparison.OrdinalIgnoreCase));
            Assert.Equal(-1, b.IndexOf("abd"));
            Assert.Equal(6, b.LastIndexOf("abc"));
            // Searching backward from 5, a match must start at or before 3; ABC at 3 differs in
            // case, so the answer is 0.
            Assert.Equal(0, b.LastIndexOf("abc".AsSpan(), 5));
            Assert.Equal(6, b.LastIndexOf("ABC", StringComparison.OrdinalIgnoreCase));
            // With ignore-case and startIndex 7, a match must end by index 7, which rules out 6
            // and leaves 3.
            Assert.Equal(3, b.LastIndexOf("abc", 7, StringComparison.OrdinalIgnoreCase));

            Assert.Throws<ArgumentNullException>(() => b.IndexOf((string)null!));
            Assert.Throws<ArgumentNullException>(() => b.LastIndexOf((string)null!, StringComparison.Ordinal));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.IndexOf("a", 10));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.LastIndexOf("a", -1));
        }

        [Fact]
        public void StartIndexFollowsStringRules()
        {
            const string text = "abcabc";
            using var b = new PooledTextBuilder(text);
            foreach (string value in new[] { "bc", "" })
            {
                // startIndex runs through Length itself, an index that string's methods accept;
                // both a non-empty and an empty value are compared at every start.
                for (int startIndex = 0; startIndex <= text.Length; startIndex++)
                {
                    Assert.Equal(text.IndexOf(value, startIndex, StringComparison.Ordinal), b.IndexOf(value, startIndex, StringComparison.Ordinal));
                    Assert.Equal(text.LastIndexOf(value, startIndex, StringComparison.Ordinal), b.LastIndexOf(value, startIndex, StringComparison.Ordinal));
                }
                Assert.Equal(text.LastIndexOf(value, StringComparison.Ordinal), b.LastIndexOf(value, StringComparison.Ordinal));
            }
            using var empty = new PooledTextBuilder();
            Assert.Equal("".LastIndexOf("a", -1, StringComparison.Ordinal), empty.LastIndexOf("a", -1, StringComparison.Ordinal));
            Assert.Equal("".LastIndexOf("", 0, StringComparison.Ordinal), empty.LastIndexOf("", 0, StringComparison.Ordinal));
        }

        [Fact]
        public void SearchesWithoutComparisonUseTheDefaultCulture()
        {
            // Under Czech collation "ch" is one letter, so a lone "c" is not found inside it.
            CultureInfo saved = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("cs-CZ");
                using var current = new PooledTextBuilder("xchx");
                using var invariant = new PooledTextBuilder("xchx") { UseInvariantDefaults = true };
                Assert.True(invariant.UseInvariantDefaults);
                // The current-culture search follows Czech collation and misses c, while
                // UseInvariantDefaults makes the same text find it at 1.
                Assert.Equal(-1, current.IndexOf("c"));
                Assert.Equal(1, invariant.IndexOf("c"));
                Assert.Equal(-1, current.LastIndexOf("c".AsSpan(), 3));
                Assert.Equal(1, invariant.LastIndexOf("c".AsSpan(), 3));
                // The char forms are ordinal.
                Assert.Equal(1, current.IndexOf('c'));
            }
            finally
            {
                CultureInfo.CurrentCulture = saved;
            }
        }

        [Fact]
        public void ReadsAndWalksCodePoints()
        {
            // Chars: a at 0, the surrogate pair for U+1F600 at 1 and 2, b at 3, and a lone high
            // surrogate at 4; Length is 5.
            using var b = new PooledTextBuilder("a\U0001F600b\uD800");
            Assert.Equal(0x1F600, b.CodePointAt(1));
            // A surrogate that does not start a valid pair is returned as its own value, as with
            // the low one at 2 and the lone one at 4.
            Assert.Equal(0xDE00, b.CodePointAt(2));
            Assert.Equal(0xD800, b.CodePointAt(4));
            // The pair ends at 2, so the code point before 3 is U+1F600; before 2 only the high
            // surrogate at 1 is seen.
            Assert.Equal(0x1F600, b.CodePointBefore(3));
            Assert.Equal(0xD83D, b.CodePointBefore(2));
            // The second argument is a count: (0, 5) gives a, the pair, b and the lone surrogate,
            // 4; (2, 3) covers chars 2 to 4, each counted alone, 3.
            Assert.Equal(4, b.CodePointCount(0, 5));
            Assert.Equal(3, b.CodePointCount(2, 3));
            // Offsets step whole code points: from 1 one step skips the pair to 3; from 4 two
            // steps back pass b and then the pair, landing on 1.
            Assert.Equal(3, b.OffsetByCodePoints(1, 1));
            Assert.Equal(4, b.OffsetByCodePoints(0, 3));
            Assert.Equal(1, b.OffsetByCodePoints(4, -2));
            Assert.Equal(5, b.OffsetByCodePoints(5, 0));

            Assert.Throws<ArgumentOutOfRangeException>(() => b.CodePointAt(5));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.CodePointBefore(0));
            // 3 plus 3 ends past Length 5; offsets fail for a start past Length or too few code
            // points, as with 5 steps from 0 or 2 back from 1.
            Assert.Throws<ArgumentOutOfRangeException>(() => b.CodePointCount(3, 3));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.OffsetByCodePoints(6, 0));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.OffsetByCodePoints(0, 5));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.OffsetByCodePoints(1, -2));
        }
    }
}
