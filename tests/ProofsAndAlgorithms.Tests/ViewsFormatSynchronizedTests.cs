/*
 * Checks that a builder's char-sequence view follows later edits and that chunk enumeration,
 * composite formatting and join appends give the expected text. It also checks that the
 * synchronized builder matches a pooled builder given the same edits, and that it keeps every
 * append when several threads write at once. Each test builds its own builder, so no state is
 * shared between tests.
 */
using J2N.Text;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace ProofsAndAlgorithms.Tests
{
    public class ViewsFormatSynchronizedTests
    {
        [Fact]
        public void CharSequenceFollowsLaterEditsAndBuildsANewBuilder()
        {
            using var b = new PooledTextBuilder("abc");
            // The sequence is taken before the edits, yet the asserts see "Abcde", so it is a live
            // view of the builder rather than a snapshot.
            ICharSequence sequence = b.AsCharSequence();
            b.Append("de").Replace(0, 1, "A");
            Assert.Equal(5, sequence.Length);
            Assert.Equal('A', sequence[0]);
            Assert.Equal("Abcde", sequence.ToString());

            using var copy = new PooledTextBuilder(sequence);
            Assert.Equal("Abcde", copy.ToString());
            // Index 5 equals the length of "Abcde", which is one past the last valid index.
            Assert.Throws<ArgumentOutOfRangeException>(() => sequence[5]);
        }

        [Fact]
        public void CharSequenceOfANullBuilderIsEmpty()
        {
            // A null builder yields an empty sequence instead of throwing, and a null sequence
            // passed to the constructor gives an empty builder.
            ICharSequence sequence = ((TextBuilder)null!).AsCharSequence();
            Assert.Equal(0, sequence.Length);
            Assert.Equal("", sequence.ToString());
            Assert.Throws<ArgumentOutOfRangeException>(() => sequence[0]);
            using var b = new PooledTextBuilder((ICharSequence)null!);
            Assert.Equal("", b.ToString());
        }

        [Fact]
        public void EnumeratesChunks()
        {
            using var b = new PooledTextBuilder("chunked text");
            var rebuilt = new StringBuilder();
            foreach (ReadOnlyMemory<char> chunk in b.GetChunks())
                rebuilt.Append(chunk.Span);
            Assert.Equal("chunked text", rebuilt.ToString());
            // Unlike AsCharSequence, GetChunks on a null builder throws.
            Assert.Throws<ArgumentNullException>(() => ((TextBuilder)null!).GetChunks());
        }

        [Fact]
        public void AppendsCompositeFormats()
        {
            var invariant = CultureInfo.InvariantCulture;
            var german = new CultureInfo("de-DE");
            // With UseInvariantDefaults set, the overloads without a provider write 1.5 with a '.'
            // separator.
            using var b = new PooledTextBuilder { UseInvariantDefaults = true };
            // A null argument writes nothing, so "{0}{1}{2}" with 'x', null, 3 gives "x3", and
            // "{0}{3}" over 1..4 picks 1 and 4, giving "14".
            b.AppendFormat("{0}", 1.5).AppendFormat("|{0}{1}", "a", 2).AppendFormat("|{0}{1}{2}", 'x', null, 3)
                .AppendFormat("|{0}{3}", new object?[] { 1, 2, 3, 4 }).AppendFormat("|{0}{1}{2}{3}", 5, 6, 7, 8);
            Assert.Equal("1.5|a2|x3|14|5678", b.ToString());

            // German uses ',' for decimals and '.' for grouping, so {0:N1} of 1000.0 gives
            // "1.000,0", and the following 1 makes "1.000,01".
            b.Clear().AppendFormat(german, "{0}", 1.5).AppendFormat(german, "|{0:N1}{1}", 1000.0, 1)
                .AppendFormat(invariant, "|{0}{1}{2}", 1.5, 2, 3).AppendFormat(german, "|{1}", new object?[] { 0, 2.5 })
                .AppendFormat(null, "|{0}{1}{2}{3}", 0.5, 1, 2, 3);
            // The null provider in the last call still gives "0.5", which the asserted text shows.
            Assert.Equal("1,5|1.000,01|1.523|2,5|0.5123", b.ToString());

            // "{1}" refers to a second argument that was never passed, and "{0" has no closing
            // brace; both throw FormatException.
            Assert.Throws<FormatException>(() => b.AppendFormat("{1}", 0));
            Assert.Throws<FormatException>(() => b.AppendFormat("{0", 0));
            Assert.Throws<ArgumentNullException>(() => b.AppendFormat(null!, 0));
        }

        [Fact]
        public void AppendsJoins()
        {
            using var b = new PooledTextBuilder();
            // A null item adds nothing between its separators ("1, , x"), a null separator joins
            // with nothing ("ab"), and the empty array at the end adds nothing, so the text ends
            // with '|'.
            b.AppendJoin(", ", new object?[] { 1, null, "x" }).Append('|')
                .AppendJoin("-", 1, 2, 3).Append('|')
                .AppendJoin("+", new List<int> { 4, 5 }).Append('|')
                .AppendJoin(null, new[] { "a", "b" }).Append('|')
                .AppendJoin("/", "c", "d").Append('|')
                .AppendJoin(';', new object?[] { 6, 7 }).Append('|')
                .AppendJoin(';', 8, 9).Append('|')
                .AppendJoin(';', Enumerable.Range(1, 3)).Append('|')
                .AppendJoin(';', new[] { "e", null, "f" }).Append('|')
                .AppendJoin(';', "g", "h").Append('|')
                .AppendJoin(",", Array.Empty<string>());
            Assert.Equal("1, , x|1-2-3|4+5|ab|c/d|6;7|8;9|1;2;3|e;;f|g;h|", b.ToString());
            Assert.Throws<ArgumentNullException>(() => b.AppendJoin(",", (object?[])null!));
            // The explicit type arguments pick the generic char-separator overload for a null
            // sequence.
            Assert.Throws<ArgumentNullException>(() => b.AppendJoin<PooledTextBuilder, int>(',', null!));
        }

        [Fact]
        public unsafe void SynchronizedBuilderWorksAsItsTwin()
        {
            // The same chain runs on both builders, and the pooled result serves as the expected
            // value.
            var synchronized = new SynchronizedTextBuilder("ab") { UseInvariantDefaults = true };
            using var pooled = new PooledTextBuilder("ab") { UseInvariantDefaults = true };
            // fixed pins the literal so the pointer overload can read its two characters.
            fixed (char* pointer = "pt")
            {
                synchronized.Append(1.5).Append(true).Append('c', 2).Append(pointer, 2).Append("x".AsMemory())
                    .Insert(0, 7, "D2").Insert(1, new StringBuilder("sb"), 2).AppendCodePoint(0x1F600)
                    .InsertFromSelf(0, ^2..).AppendUpperInvariant("up").AppendLine("!")
                    .AppendFormat("{0}", 1.25).AppendJoin(',', 1, 2).Replace("cc", "C").Delete(0, 1).Reverse();
                pooled.Append(1.5).Append(true).Append('c', 2).Append(pointer, 2).Append("x".AsMemory())
                    .Insert(0, 7, "D2").Insert(1, new StringBuilder("sb"), 2).AppendCodePoint(0x1F600)
                    .InsertFromSelf(0, ^2..).AppendUpperInvariant("up").AppendLine("!")
                    .AppendFormat("{0}", 1.25).AppendJoin(',', 1, 2).Replace("cc", "C").Delete(0, 1).Reverse();
            }
            string expected = pooled.ToString();
            Assert.Equal(expected, synchronized.ToString());
            Assert.Equal(expected, synchronized.AsSpan().ToString());
            Assert.Equal(expected, synchronized.AsCharSequence().ToString());
            Assert.Equal(pooled.IndexOf("sb"), synchronized.IndexOf("sb"));
            Assert.Equal(pooled.LastIndexOf('1'), synchronized.LastIndexOf('1'));
            Assert.Equal(pooled.CodePointCount(0, pooled.Length), synchronized.CodePointCount(0, synchronized.Length));

            var chunks = new StringBuilder();
            foreach (ReadOnlyMemory<char> chunk in synchronized.GetChunks())
                chunks.Append(chunk.Span);
            Assert.Equal(expected, chunks.ToString());

            // 'z' is written through GetSpan and committed by Advance, then removed by shortening
            // Length, so the text returns to the expected value.
            synchronized.GetSpan(2)[0] = 'z';
            synchronized.Advance(1);
            synchronized.Length -= 1;
            Assert.Equal(expected, synchronized.ToString());
            // Length + 1 is past the end; an insert at Length itself would be allowed.
            Assert.Throws<ArgumentOutOfRangeException>(() => synchronized.Insert(synchronized.Length + 1, "x"));
            Assert.Throws<ArgumentNullException>(() => ((SynchronizedTextBuilder)null!).Append("x"));
            // Unlike the plain builder's extension, AsCharSequence on a null synchronized builder
            // throws.
            Assert.Throws<ArgumentNullException>(() => ((SynchronizedTextBuilder)null!).AsCharSequence());
        }

        [Fact]
        public void SynchronizedCharSequenceFollowsEdits()
        {
            using var source = new PooledTextBuilder("abc");
            // The builder is filled from another builder's view, and the view it returns follows
            // its own later appends.
            var synchronized = new SynchronizedTextBuilder(source.AsCharSequence());
            ICharSequence sequence = synchronized.AsCharSequence();
            synchronized.Append('d');
            Assert.Equal(4, sequence.Length);
            Assert.Equal('d', sequence[3]);
            Assert.Equal("abcd", sequence.ToString());
        }

        [Fact]
        public void SynchronizedBuilderLosesNoTextBetweenThreads()
        {
            const int Threads = 4, Appends = 50000;
            var synchronized = new SynchronizedTextBuilder(1);
            // The barrier starts all threads together so that their appends overlap as much as
            // possible.
            using var start = new Barrier(Threads);
            Thread[] threads = Enumerable.Range(0, Threads).Select(t => new Thread(() =>
            {
                // Each thread appends its own letter, so the count of each letter shows whether
                // any of that thread's appends were lost.
                char letter = (char)('a' + t);
                start.SignalAndWait();
                for (int i = 0; i < Appends; i++)
                    synchronized.Append(letter).Append(letter);
            })).ToArray();
            foreach (Thread thread in threads)
                thread.Start();
            foreach (Thread thread in threads)
                thread.Join();
            string text = synchronized.ToString();
            // 4 threads × 50000 iterations × 2 chars = 400000 chars, which is 100000 of each
            // letter.
            Assert.Equal(Threads * Appends * 2, text.Length);
            for (int t = 0; t < Threads; t++)
                Assert.Equal(Appends * 2, text.Count(c => c == (char)('a' + t)));
        }
    }
}
