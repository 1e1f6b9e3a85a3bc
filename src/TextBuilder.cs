using System;
using System.Buffers;
using System.Runtime.CompilerServices;

namespace J2N.Text
{
    /// <summary>
    /// The base of the text builders: a mutable sequence of chars. Its editing members are the
    /// extension methods in <see cref="TextBuilderExtensions"/>.
    /// </summary>
    public abstract class TextBuilder : IBufferWriter<char>, ISpannable<char>, ISpanCopyable<char>, ICopyable<char>
    {
        /// <summary>
        /// Holds the text. Every member and extension reads and writes through it, without a lock.
        /// </summary>
        internal readonly MutableTextBuffer buffer;

        private protected TextBuilder(MutableTextBuffer buffer)
        {
            this.buffer = buffer;
        }

        /// <summary>
        /// Gets or initializes whether the members without a culture or provider argument use the
        /// invariant culture instead of the current culture.
        /// </summary>
        public bool UseInvariantDefaults
        {
            get => buffer.UseInvariantDefaults;
            // Set only while the object is created, before anything else reads it.
            init => buffer.useInvariantDefaults = value;
        }

        /// <summary>
        /// Gets or sets the number of chars that the builder holds before it grows.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">The value is less than <see cref="Length"/> or greater than <see cref="MaxCapacity"/>.</exception>
        public int Capacity
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => buffer.Capacity;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set => buffer.Capacity = value;
        }

        /// <summary>
        /// Gets the greatest <see cref="Length"/> that the builder accepts.
        /// </summary>
        public int MaxCapacity
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => buffer.MaxCapacity;
        }

        /// <summary>
        /// Gets or sets the number of chars in the builder. A shorter length drops the chars past
        /// it; a longer one pads with <c>'\0'</c>.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">The value is less than zero or greater than <see cref="MaxCapacity"/>.</exception>
        public int Length
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => buffer.Length;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set => buffer.Length = value;
        }

        /// <summary>
        /// Gets or sets the char at <paramref name="index"/>. Named Chars, as StringBuilder's is.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or not less than <see cref="Length"/>.</exception>
        [IndexerName("Chars")]
        public char this[int index]
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => buffer[index];
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set => buffer[index] = value;
        }

        /// <summary>
        /// Makes the capacity at least <paramref name="capacity"/> and returns the new capacity.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="capacity"/> is less than zero or greater than <see cref="MaxCapacity"/>.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int EnsureCapacity(int capacity) => buffer.EnsureCapacity(capacity);

        /// <summary>
        /// Shrinks the storage to about <see cref="Length"/> chars.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TrimExcess() => buffer.TrimExcess();

        /// <summary>
        /// Copies <paramref name="count"/> chars from <paramref name="sourceIndex"/> into
        /// <paramref name="destination"/> at <paramref name="destinationIndex"/>.
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="destination"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentOutOfRangeException">The source range is not within the builder, or <paramref name="destinationIndex"/> is not within <paramref name="destination"/>.</exception>
        /// <exception cref="ArgumentException"><paramref name="destination"/> has no room for <paramref name="count"/> chars.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void CopyTo(int sourceIndex, char[] destination, int destinationIndex, int count)
            => buffer.CopyTo(sourceIndex, destination, destinationIndex, count);

        /// <summary>
        /// Copies <paramref name="count"/> chars from <paramref name="sourceIndex"/> into <paramref name="destination"/>.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">The source range is not within the builder.</exception>
        /// <exception cref="ArgumentException"><paramref name="destination"/> is shorter than <paramref name="count"/>.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void CopyTo(int sourceIndex, Span<char> destination, int count)
            => buffer.CopyTo(sourceIndex, destination, count);

        /// <summary>
        /// Returns the text of the builder.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override string ToString() => buffer.ToString();

        /// <summary>
        /// Returns the text from <paramref name="startIndex"/> to the end.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="startIndex"/> is less than zero or greater than <see cref="Length"/>.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public string ToString(int startIndex) => buffer.ToString(startIndex);

        /// <summary>
        /// Returns <paramref name="length"/> chars of the text from <paramref name="startIndex"/>.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">The range is not within the builder.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public string ToString(int startIndex, int length) => buffer.ToString(startIndex, length);

        /// <summary>
        /// Returns the free space after the text, at least <paramref name="sizeHint"/> chars and at
        /// least one. It stays valid until the next <see cref="Advance(int)"/> or change.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="sizeHint"/> is negative, or the room passes <see cref="MaxCapacity"/>.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Span<char> GetSpan(int sizeHint = 0) => buffer.GetSpan(sizeHint);

        /// <summary>
        /// Returns the free space after the text as memory, by the rules of <see cref="GetSpan(int)"/>.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Memory<char> GetMemory(int sizeHint = 0) => buffer.GetMemory(sizeHint);

        /// <summary>
        /// Adds to <see cref="Length"/> the <paramref name="count"/> chars written into the space
        /// that <see cref="GetSpan(int)"/> or <see cref="GetMemory(int)"/> gave.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="count"/> is negative or passes <see cref="Capacity"/>.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Advance(int count) => buffer.Advance(count);

        /// <summary>
        /// Returns the code point at <paramref name="index"/>; a surrogate pair there is read as one.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or not less than <see cref="Length"/>.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int CodePointAt(int index) => buffer.CodePointAt(index);

        /// <summary>
        /// Returns the code point that ends just before <paramref name="index"/>.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than one or greater than <see cref="Length"/>.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int CodePointBefore(int index) => buffer.CodePointBefore(index);

        /// <summary>
        /// Returns the number of code points in <paramref name="length"/> chars from
        /// <paramref name="startIndex"/>, counting each surrogate pair once.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">The range is not within the builder.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int CodePointCount(int startIndex, int length) => buffer.CodePointCount(startIndex, length);

        /// <summary>
        /// Returns the index that lies <paramref name="codePointOffset"/> code points from
        /// <paramref name="index"/>, forward or backward.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is not within the builder, or the walk passes its start or end.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int OffsetByCodePoints(int index, int codePointOffset) => buffer.OffsetByCodePoints(index, codePointOffset);

        #region IndexOf()

        /// <summary>
        /// Returns the index of the first <paramref name="value"/>, or -1. Chars compare ordinally.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int IndexOf(char value) => buffer.IndexOf(value);

        /// <summary>
        /// Returns the index of the first <paramref name="value"/>, or -1. The forms without a
        /// <see cref="StringComparison"/> compare by the current culture, or by the invariant culture
        /// where <see cref="UseInvariantDefaults"/> is set; a start index follows string's rules.
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="value"/> is <c>null</c>.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int IndexOf(string value) => buffer.IndexOf(value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int IndexOf(ReadOnlySpan<char> value) => buffer.IndexOf(value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int IndexOf(string value, int startIndex) => buffer.IndexOf(value, startIndex);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int IndexOf(ReadOnlySpan<char> value, int startIndex) => buffer.IndexOf(value, startIndex);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int IndexOf(string value, StringComparison comparisonType) => buffer.IndexOf(value, comparisonType);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int IndexOf(ReadOnlySpan<char> value, StringComparison comparisonType) => buffer.IndexOf(value, comparisonType);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int IndexOf(string value, int startIndex, StringComparison comparisonType) => buffer.IndexOf(value, startIndex, comparisonType);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int IndexOf(ReadOnlySpan<char> value, int startIndex, StringComparison comparisonType) => buffer.IndexOf(value, startIndex, comparisonType);

        #endregion IndexOf()

        #region LastIndexOf()

        /// <summary>
        /// Returns the index of the last <paramref name="value"/>, or -1, searching backward from
        /// the end or from a start index by string's rules. Comparison as in <see cref="IndexOf(string)"/>.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int LastIndexOf(char value) => buffer.LastIndexOf(value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int LastIndexOf(string value) => buffer.LastIndexOf(value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int LastIndexOf(ReadOnlySpan<char> value) => buffer.LastIndexOf(value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int LastIndexOf(string value, int startIndex) => buffer.LastIndexOf(value, startIndex);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int LastIndexOf(ReadOnlySpan<char> value, int startIndex) => buffer.LastIndexOf(value, startIndex);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int LastIndexOf(string value, StringComparison comparisonType) => buffer.LastIndexOf(value, comparisonType);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int LastIndexOf(ReadOnlySpan<char> value, StringComparison comparisonType) => buffer.LastIndexOf(value, comparisonType);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int LastIndexOf(string value, int startIndex, StringComparison comparisonType) => buffer.LastIndexOf(value, startIndex, comparisonType);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int LastIndexOf(ReadOnlySpan<char> value, int startIndex, StringComparison comparisonType) => buffer.LastIndexOf(value, startIndex, comparisonType);

        #endregion LastIndexOf()
    }
}
