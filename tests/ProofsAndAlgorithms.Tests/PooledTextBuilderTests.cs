/*
 * Checks the lower-level parts of PooledTextBuilder: constructors and Dispose, reading and copying
 * text, span and memory views, the GetSpan and Advance pair, and capacity control through
 * Capacity, EnsureCapacity, TrimExcess, Length and MaxCapacity. Each group pairs traced successes
 * with the exceptions raised for out-of-range or null arguments.
 */
using J2N.Text;
using System;
using System.Text;
using Xunit;

namespace ProofsAndAlgorithms.Tests
{
    public class PooledTextBuilderTests
    {
        [Fact]
        public void CreatesFromEachSourceAndDisposes()
        {
            using (var fromString = new PooledTextBuilder("hello"))
                Assert.Equal("hello", fromString.ToString());
            using (var fromSubstring = new PooledTextBuilder("hello world", 6, 5, 0))
                Assert.Equal("world", fromSubstring.ToString());
            using (var fromSpan = new PooledTextBuilder("span".AsSpan(), 100))
            {
                Assert.Equal("span", fromSpan.ToString());
                Assert.True(fromSpan.Capacity >= 100);
            }
            using (var fromBuilder = new PooledTextBuilder(new StringBuilder("abcdef"), 1, 3, 0))
                Assert.Equal("bcd", fromBuilder.ToString());
            using (var empty = new PooledTextBuilder(32))
            {
                Assert.Equal(0, empty.Length);
                Assert.True(empty.Capacity >= 32);
            }
            using (var bounded = new PooledTextBuilder(4, 10))
                Assert.Equal(10, bounded.MaxCapacity);
            // A null string gives an empty builder rather than an exception.
            using (var fromNull = new PooledTextBuilder((string)null!))
                Assert.Equal("", fromNull.ToString());
        }

        [Fact]
        public void ConstructorsRejectBadArguments()
        {
            // Start 3 plus count 3 ends past the five chars of hello; the StringBuilder form fails
            // the same way with 1 plus 2 on ab.
            Assert.Throws<ArgumentOutOfRangeException>(() => new PooledTextBuilder("hello", 3, 3, 0));
            Assert.Throws<ArgumentOutOfRangeException>(() => new PooledTextBuilder("hello", -1, 1, 0));
            Assert.Throws<ArgumentOutOfRangeException>(() => new PooledTextBuilder(new StringBuilder("ab"), 1, 2, 0));
            Assert.Throws<ArgumentOutOfRangeException>(() => new PooledTextBuilder(-1));
            // An initial capacity above the maximum, a maximum of 0 and a negative capacity are
            // each rejected.
            Assert.Throws<ArgumentOutOfRangeException>(() => new PooledTextBuilder(11, 10));
            Assert.Throws<ArgumentOutOfRangeException>(() => new PooledTextBuilder(0, 0));
            Assert.Throws<ArgumentOutOfRangeException>(() => new PooledTextBuilder("a", -1));
        }

        [Fact]
        public void ReadsTheText()
        {
            using var b = new PooledTextBuilder("abcdef");
            // ToString(2) runs from index 2 to the end, and ToString(1, 3) takes three chars from
            // index 1.
            Assert.Equal("cdef", b.ToString(2));
            Assert.Equal("bcd", b.ToString(1, 3));
            Assert.Equal('c', b[2]);
            b[2] = 'X';
            Assert.Equal("abXdef", b.ToString());

            char[] array = new char[5];
            // Three chars from index 1, bXd, land at array index 2, leaving the first two elements
            // at the default zero char.
            b.CopyTo(1, array, 2, 3);
            Assert.Equal("\0\0bXd", new string(array));
            Span<char> span = stackalloc char[2];
            b.CopyTo(4, span, 2);
            Assert.Equal("ef", span.ToString());

            Assert.Throws<ArgumentOutOfRangeException>(() => b.ToString(7));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.ToString(4, 3));
            Assert.Throws<ArgumentOutOfRangeException>(() => b[6]);
            Assert.Throws<ArgumentOutOfRangeException>(() => b[-1] = 'x');
            // Source start 4 plus 3 passes Length 6 and throws ArgumentOutOfRangeException, while
            // a destination too small for 2 chars at index 4 of five throws ArgumentException.
            Assert.Throws<ArgumentOutOfRangeException>(() => b.CopyTo(4, array, 0, 3));
            Assert.Throws<ArgumentNullException>(() => b.CopyTo(0, null!, 0, 1));
            Assert.Throws<ArgumentException>(() => b.CopyTo(0, array, 4, 2));
        }

        [Fact]
        public void ViewsTheTextAsSpanAndMemory()
        {
            using var b = new PooledTextBuilder("hello world");
            Assert.Equal("hello world", b.AsSpan().ToString());
            Assert.Equal("world", b.AsSpan(6).ToString());
            Assert.Equal("lo w", b.AsSpan(3, 4).ToString());
            // ^3 counts back from Length, so it starts at 8 of 11.
            Assert.Equal("rld", b.AsSpan(^3).ToString());
            Assert.Equal("ello", b.AsSpan(1..5).ToString());
            Assert.Equal("hello world", b.AsMemory().ToString());
            Assert.Equal("world", b.AsMemory(6).ToString());
            Assert.Equal("lo w", b.AsMemory(3, 4).ToString());
            Assert.Equal("rld", b.AsMemory(^3).ToString());
            Assert.Equal("ello", b.AsMemory(1..5).ToString());
            Assert.Equal("", b.AsSpan(11).ToString());

            // The view stops at Length, not at the end of the storage.
            Assert.Throws<ArgumentOutOfRangeException>(() => b.AsSpan(12));
            // 8 plus 4 is 12, one past Length 11; ^12 resolves to -1.
            Assert.Throws<ArgumentOutOfRangeException>(() => b.AsSpan(8, 4));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.AsSpan(^12));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.AsMemory(-1));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.AsMemory(8, 4));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.AsMemory(^12));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.AsMemory(5..12));
        }

        [Fact]
        public void ViewsOfANullBuilderAreEmptyOnlyAtTheStart()
        {
            TextBuilder? none = null;
            // These views can be called on a null TextBuilder, which makes them extension methods,
            // and they then act as empty text.
            Assert.True(none.AsSpan().IsEmpty);
            Assert.True(none.AsSpan(0).IsEmpty);
            Assert.True(none.AsSpan(0, 0).IsEmpty);
            Assert.True(none.AsSpan(Index.Start).IsEmpty);
            Assert.True(none.AsSpan(0..0).IsEmpty);
            Assert.True(none.AsMemory().IsEmpty);
            Assert.True(none.AsMemory(0, 0).IsEmpty);
            // Anything past index 0 of a null builder throws: ArgumentOutOfRangeException for
            // starts, counts and AsSpan with an Index, but ArgumentNullException for the Range
            // forms and AsMemory with an Index.
            Assert.Throws<ArgumentOutOfRangeException>(() => none.AsSpan(1));
            Assert.Throws<ArgumentOutOfRangeException>(() => none.AsSpan(0, 1));
            Assert.Throws<ArgumentOutOfRangeException>(() => none.AsSpan(^1));
            Assert.Throws<ArgumentNullException>(() => none.AsSpan(0..1));
            Assert.Throws<ArgumentOutOfRangeException>(() => none.AsMemory(1));
            Assert.Throws<ArgumentNullException>(() => none.AsMemory(^1));
            Assert.Throws<ArgumentNullException>(() => none.AsMemory(0..1));
        }

        [Fact]
        public void WritesThroughTheBufferWriter()
        {
            using var b = new PooledTextBuilder("ab");
            // GetSpan(3) returns room of at least three chars after the text; nothing counts as
            // text until Advance(3) moves Length.
            Span<char> span = b.GetSpan(3);
            Assert.True(span.Length >= 3);
            "cde".AsSpan().CopyTo(span);
            b.Advance(3);
            // GetMemory with no size still returns some room, and Advance(1) commits the one char
            // written through it, giving Length 6.
            Memory<char> memory = b.GetMemory();
            Assert.False(memory.IsEmpty);
            memory.Span[0] = 'f';
            b.Advance(1);
            Assert.Equal(6, b.Length);
            Assert.Equal("abcdef", b.ToString());

            Assert.Throws<ArgumentOutOfRangeException>(() => b.GetSpan(-1));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.Advance(-1));
            // Advancing by one more than the free room after Length throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => b.Advance(b.Capacity - b.Length + 1));
        }

        [Fact]
        public void ExposedSpaceIsCleared()
        {
            // Pooled arrays come back uncleared; what GetSpan hands out must not show old text.
            using var b = new PooledTextBuilder();
            // The x's are never committed with Advance, so Length stays 0 and the second GetSpan
            // starts at the same index they were written to.
            b.GetSpan(8).Fill('x');
            Assert.All(b.GetSpan(8).ToArray(), c => Assert.Equal('\0', c));
        }

        [Fact]
        public void ManagesRoom()
        {
            using var b = new PooledTextBuilder("abc");
            // EnsureCapacity returns the capacity it leaves, at least 200 here, and keeps the
            // text.
            Assert.True(b.EnsureCapacity(200) >= 200);
            Assert.Equal("abc", b.ToString());
            // TrimExcess shrinks the storage toward the length, below 200 for three chars.
            b.TrimExcess();
            Assert.True(b.Capacity < 200);
            Assert.Equal("abc", b.ToString());
            b.Capacity = 50;
            Assert.True(b.Capacity >= 50);

            // Raising Length pads with zero chars; lowering it cuts the text.
            b.Length = 5;
            Assert.Equal("abc\0\0", b.ToString());
            b.Length = 2;
            Assert.Equal("ab", b.ToString());
            b.Clear();
            Assert.Equal(0, b.Length);
            Assert.Equal("", b.ToString());

            Assert.Throws<ArgumentOutOfRangeException>(() => b.Length = -1);
            Assert.Throws<ArgumentOutOfRangeException>(() => b.EnsureCapacity(-1));
            b.Append("abc");
            // Capacity cannot go below the current Length, 3 after the append.
            Assert.Throws<ArgumentOutOfRangeException>(() => b.Capacity = 2);
        }

        [Fact]
        public void MaxCapacityRefusesGrowth()
        {
            using var b = new PooledTextBuilder(2, 5);
            // Growing from capacity 2 for five chars stops at MaxCapacity, so the capacity becomes
            // exactly 5.
            b.Append("abcde");
            Assert.Equal(5, b.Capacity);
            // With no room left under MaxCapacity, each kind of growth below throws, GetSpan with
            // no size included, and the text stays abcde.
            Assert.Throws<ArgumentOutOfRangeException>(() => b.Append('f'));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.Length = 6);
            Assert.Throws<ArgumentOutOfRangeException>(() => b.EnsureCapacity(6));
            Assert.Throws<ArgumentOutOfRangeException>(() => b.GetSpan());
            Assert.Equal("abcde", b.ToString());
        }
    }
}
