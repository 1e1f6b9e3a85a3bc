using J2N.Buffers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;

namespace J2N.Text
{
    /// <summary>
    /// The storage and the editing logic behind <see cref="TextBuilder"/> and
    /// <see cref="SynchronizedTextBuilder"/>: one char array from an allocator, of which the first
    /// <see cref="Length"/> chars are the text. The argument rules follow StringBuilder's. It takes
    /// no lock; a caller that shares it locks around it.
    /// </summary>
    internal sealed class MutableTextBuffer : IDisposable
    {
        /// <summary>
        /// The capacity that StringBuilder starts with when none is given.
        /// </summary>
        private const int DefaultCapacity = 16;

        private readonly ArrayAllocator<char> allocator;

        /// <summary>
        /// The storage. Only the first <see cref="length"/> chars hold text; the rest is whatever the
        /// allocator left there.
        /// </summary>
        internal char[] m_Chars = Array.Empty<char>();

        private int length;
        private int maxCapacity = int.MaxValue;

        /// <summary>
        /// Set once, while the owning builder is created; see <see cref="UseInvariantDefaults"/>.
        /// </summary>
        internal bool useInvariantDefaults;

        public MutableTextBuffer(ArrayAllocator<char> allocator)
        {
            this.allocator = allocator;
        }

        /// <summary>
        /// Whether <see cref="GetSpan(int)"/> and <see cref="GetMemory(int)"/> clear the space they
        /// hand out, which the allocator may have left holding old contents.
        /// </summary>
        public bool ClearExposedBuffers { get; init; }

        /// <summary>
        /// Whether the members without a culture, provider or comparison use the invariant culture
        /// rather than the current culture.
        /// </summary>
        public bool UseInvariantDefaults => useInvariantDefaults;

        private CultureInfo DefaultCulture => useInvariantDefaults ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture;

        private StringComparison DefaultComparison => useInvariantDefaults ? StringComparison.InvariantCulture : StringComparison.CurrentCulture;

        #region Initialize

        public MutableTextBuffer Initialize() => Initialize(DefaultCapacity, int.MaxValue);

        public MutableTextBuffer Initialize(int capacity) => Initialize(capacity, int.MaxValue);

        /// <exception cref="ArgumentOutOfRangeException"><paramref name="maxCapacity"/> is less than one, or
        /// <paramref name="capacity"/> is less than zero or greater than <paramref name="maxCapacity"/>.</exception>
        public MutableTextBuffer Initialize(int capacity, int maxCapacity)
        {
            if (maxCapacity < 1)
                ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.maxCapacity);
            if (capacity < 0 || capacity > maxCapacity)
                ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.capacity);

            // As in StringBuilder, a capacity of zero means the default one.
            if (capacity == 0)
                capacity = Math.Min(DefaultCapacity, maxCapacity);
            this.maxCapacity = maxCapacity;
            m_Chars = allocator.Rent(capacity);
            length = 0;
            return this;
        }

        /// <summary>
        /// A <c>null</c> <paramref name="value"/> gives an empty buffer, as StringBuilder's
        /// constructors do.
        /// </summary>
        public MutableTextBuffer Initialize(string value) => Initialize(value.AsSpan(), DefaultCapacity);

        public MutableTextBuffer Initialize(string value, int capacity) => Initialize(value.AsSpan(), capacity);

        /// <exception cref="ArgumentOutOfRangeException"><paramref name="startIndex"/>, <paramref name="length"/> or
        /// <paramref name="capacity"/> is less than zero, or the range is not within <paramref name="value"/>.</exception>
        public MutableTextBuffer Initialize(string value, int startIndex, int length, int capacity)
        {
            value ??= string.Empty;
            CheckRange(value.Length, startIndex, length);
            return Initialize(value.AsSpan(startIndex, length), capacity);
        }

        public MutableTextBuffer Initialize(ReadOnlySpan<char> value) => Initialize(value, DefaultCapacity);

        /// <exception cref="ArgumentOutOfRangeException"><paramref name="capacity"/> is less than zero.</exception>
        public MutableTextBuffer Initialize(ReadOnlySpan<char> value, int capacity)
        {
            if (capacity < 0)
                ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.capacity);
            Initialize(Math.Max(capacity, value.Length));
            AppendInternal(value);
            return this;
        }

        public MutableTextBuffer Initialize(StringBuilder value) => Initialize(value, DefaultCapacity);

        public MutableTextBuffer Initialize(StringBuilder value, int capacity) => Initialize(value, 0, value?.Length ?? 0, capacity);

        /// <exception cref="ArgumentOutOfRangeException"><paramref name="startIndex"/>, <paramref name="length"/> or
        /// <paramref name="capacity"/> is less than zero, or the range is not within <paramref name="value"/>.</exception>
        public MutableTextBuffer Initialize(StringBuilder value, int startIndex, int length, int capacity)
        {
            CheckRange(value?.Length ?? 0, startIndex, length);
            if (capacity < 0)
                ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.capacity);
            Initialize(Math.Max(capacity, length));
            InsertInternal(0, value, startIndex, length);
            return this;
        }

        /// <summary>
        /// Copies the text of <paramref name="value"/>; a <c>null</c> one gives an empty buffer.
        /// </summary>
        public MutableTextBuffer Initialize(ICharSequence value)
        {
            int count = value?.Length ?? 0;
            Initialize(Math.Max(DefaultCapacity, count));
            Span<char> destination = MakeRoom(0, count);
            for (int i = 0; i < count; i++)
                destination[i] = value![i];
            return this;
        }

        #endregion Initialize

        #region Storage

        /// <summary>
        /// Gets or sets the number of chars the buffer holds without growing. The allocator may
        /// hand out more than was asked, but never more than <see cref="MaxCapacity"/> counts.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">The value is less than <see cref="Length"/> or greater than <see cref="MaxCapacity"/>.</exception>
        public int Capacity
        {
            get => Math.Min(m_Chars.Length, maxCapacity);
            set
            {
                if (value < length || value > maxCapacity)
                    ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.value);
                if (value != m_Chars.Length)
                    Reallocate(value);
            }
        }

        public int MaxCapacity => maxCapacity;

        /// <summary>
        /// Gets or sets the length of the text. A shorter one drops the chars past it; a longer one
        /// pads with <c>'\0'</c>.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">The value is less than zero or greater than <see cref="MaxCapacity"/>.</exception>
        public int Length
        {
            get => length;
            set
            {
                if (value < 0)
                    ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.value);
                if (value > length)
                    MakeRoom(length, value - length).Clear();
                else
                    length = value;
            }
        }

        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or not less than <see cref="Length"/>.</exception>
        public char this[int index]
        {
            get
            {
                if ((uint)index >= (uint)length)
                    ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.index);
                return m_Chars[index];
            }
            set
            {
                if ((uint)index >= (uint)length)
                    ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.index);
                m_Chars[index] = value;
            }
        }

        /// <exception cref="ArgumentOutOfRangeException"><paramref name="capacity"/> is less than zero or greater than <see cref="MaxCapacity"/>.</exception>
        public int EnsureCapacity(int capacity)
        {
            if (capacity < 0 || capacity > maxCapacity)
                ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.capacity);
            if (capacity > m_Chars.Length)
                Reallocate(capacity);
            return Capacity;
        }

        /// <summary>
        /// Moves the text into the smallest array the allocator gives for <see cref="Length"/> chars.
        /// </summary>
        public void TrimExcess() => Reallocate(length);

        public void ClearInternal() => length = 0;

        /// <summary>
        /// Gives the array back to the allocator. The buffer is not used after this.
        /// </summary>
        public void Dispose()
        {
            char[] chars = m_Chars;
            m_Chars = Array.Empty<char>();
            length = 0;
            allocator.Return(chars);
        }

        /// <summary>
        /// Makes room for <paramref name="count"/> more chars, growing the array to at least twice
        /// its size where it must grow.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">The text would pass <see cref="MaxCapacity"/>.</exception>
        private void EnsureRoom(int count)
        {
            if (count > maxCapacity - length)
                ThrowHelper.ThrowArgumentOutOfRangeException();
            int required = length + count;
            if (required > m_Chars.Length)
                Reallocate(Math.Max(required, (int)Math.Min((uint)m_Chars.Length * 2, (uint)Math.Min(maxCapacity, Array.MaxLength))));
        }

        private void Reallocate(int capacity)
        {
            char[] chars = m_Chars;
            m_Chars = allocator.Rent(capacity);
            chars.AsSpan(0, length).CopyTo(m_Chars);
            allocator.Return(chars);
        }

        /// <summary>
        /// Opens a gap of <paramref name="count"/> chars at <paramref name="index"/>, moving the
        /// text after it, and returns the gap for the caller to fill.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than
        /// <see cref="Length"/>, or the text would pass <see cref="MaxCapacity"/>.</exception>
        private Span<char> MakeRoom(int index, int count)
        {
            if ((uint)index > (uint)length)
                ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.index);
            EnsureRoom(count);
            m_Chars.AsSpan(index, length - index).CopyTo(m_Chars.AsSpan(index + count));
            length += count;
            return m_Chars.AsSpan(index, count);
        }

        /// <summary>
        /// Checks StringBuilder's rules for a range of <paramref name="count"/> chars from
        /// <paramref name="startIndex"/> in a text of <paramref name="textLength"/> chars.
        /// </summary>
        private static void CheckRange(int textLength, int startIndex, int count)
        {
            if ((uint)startIndex > (uint)textLength)
                ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.startIndex);
            if ((uint)count > (uint)(textLength - startIndex))
                ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.count);
        }

        #endregion Storage

        #region Read

        /// <exception cref="ArgumentNullException"><paramref name="destination"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentOutOfRangeException">The source range is not within the text, or
        /// <paramref name="destinationIndex"/> is not within <paramref name="destination"/>.</exception>
        /// <exception cref="ArgumentException"><paramref name="destination"/> has no room for <paramref name="count"/> chars.</exception>
        public void CopyTo(int sourceIndex, char[] destination, int destinationIndex, int count)
        {
            if (destination is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.destination);
            CopyTo(sourceIndex, destination.AsSpan(destinationIndex), count);
        }

        /// <exception cref="ArgumentOutOfRangeException">The source range is not within the text.</exception>
        /// <exception cref="ArgumentException"><paramref name="destination"/> is shorter than <paramref name="count"/>.</exception>
        public void CopyTo(int sourceIndex, Span<char> destination, int count)
        {
            CheckRange(length, sourceIndex, count);
            m_Chars.AsSpan(sourceIndex, count).CopyTo(destination);
        }

        public override string ToString() => new string(m_Chars, 0, length);

        /// <exception cref="ArgumentOutOfRangeException"><paramref name="startIndex"/> is less than zero or greater than <see cref="Length"/>.</exception>
        public string ToString(int startIndex)
        {
            if ((uint)startIndex > (uint)length)
                ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.startIndex);
            return new string(m_Chars, startIndex, length - startIndex);
        }

        /// <exception cref="ArgumentOutOfRangeException">The range is not within the text.</exception>
        public string ToString(int startIndex, int length)
        {
            CheckRange(this.length, startIndex, length);
            return new string(m_Chars, startIndex, length);
        }

        #endregion Read

        #region IBufferWriter<char>

        public Span<char> GetSpan(int sizeHint = 0) => GetMemory(sizeHint).Span;

        /// <summary>
        /// Returns the free space after the text: at least <paramref name="sizeHint"/> chars and at
        /// least one, cleared first where <see cref="ClearExposedBuffers"/> is set.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="sizeHint"/> is negative, or the room passes <see cref="MaxCapacity"/>.</exception>
        public Memory<char> GetMemory(int sizeHint = 0)
        {
            if (sizeHint < 0)
                ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.sizeHint);
            EnsureRoom(Math.Max(sizeHint, 1));
            Memory<char> memory = m_Chars.AsMemory(length, Capacity - length);
            if (ClearExposedBuffers)
                memory.Span.Clear();
            return memory;
        }

        /// <exception cref="ArgumentOutOfRangeException"><paramref name="count"/> is negative or passes <see cref="Capacity"/>.</exception>
        public void Advance(int count)
        {
            if ((uint)count > (uint)(Capacity - length))
                ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.count);
            length += count;
        }

        #endregion IBufferWriter<char>

        #region Append

        public void AppendInternal(bool value) => AppendInternal(value, BooleanFormat.Default);

        /// <exception cref="ArgumentOutOfRangeException"><paramref name="format"/> is not a <see cref="BooleanFormat"/> value.</exception>
        public void AppendInternal(bool value, BooleanFormat format) => InsertInternal(length, value, format);

        public void AppendInternal(char value) => MakeRoom(length, 1)[0] = value;

        /// <exception cref="ArgumentOutOfRangeException"><paramref name="repeatCount"/> is less than zero.</exception>
        public void AppendInternal(char value, int repeatCount)
        {
            if (repeatCount < 0)
                ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.repeatCount);
            MakeRoom(length, repeatCount).Fill(value);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void AppendInternal(char[]? value) => InsertInternal(length, value.AsSpan());

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void AppendInternal(char[]? value, int startIndex, int charCount) => InsertInternal(length, value, startIndex, charCount);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public unsafe void AppendInternal(char* value, int valueCount) => InsertInternal(length, value, valueCount);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void AppendInternal(string? value) => InsertInternal(length, value.AsSpan());

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void AppendInternal(string? value, int startIndex, int count) => InsertInternal(length, value, startIndex, count);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void AppendInternal(ReadOnlySpan<char> value) => InsertInternal(length, value);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void AppendInternal(ReadOnlyMemory<char> value) => InsertInternal(length, value.Span);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void AppendInternal(StringBuilder? value) => InsertInternal(length, value, 0, value?.Length ?? 0);

        /// <exception cref="ArgumentNullException"><paramref name="value"/> is <c>null</c> and the range is not empty.</exception>
        /// <exception cref="ArgumentOutOfRangeException">The range is not within <paramref name="value"/>.</exception>
        public void AppendInternal(StringBuilder? value, int startIndex, int count)
        {
            if (value is null && (startIndex != 0 || count != 0))
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.value);
            InsertInternal(length, value, startIndex, count);
        }

        /// <summary>
        /// Appends <paramref name="value"/> as its <see cref="ISpanFormattable.TryFormat"/> writes
        /// it; a <c>null</c> <paramref name="provider"/> means the default culture.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void AppendInternal<T>(T value, ReadOnlySpan<char> format, IFormatProvider? provider) where T : ISpanFormattable
            => InsertInternal(length, value, format, provider);

        public void AppendLineInternal() => AppendInternal(Environment.NewLine);

        public void AppendLineInternal(string? value) => AppendLineInternal(value.AsSpan());

        public void AppendLineInternal(ReadOnlySpan<char> value)
        {
            AppendInternal(value);
            AppendInternal(Environment.NewLine);
        }

        /// <exception cref="ArgumentOutOfRangeException"><paramref name="codePoint"/> is not a valid code point.</exception>
        public void AppendCodePointInternal(int codePoint) => InsertCodePointInternal(length, codePoint);

        /// <exception cref="ArgumentOutOfRangeException"><paramref name="codePoint"/> is not a valid code point, or
        /// <paramref name="repeatCount"/> is less than zero.</exception>
        public void AppendCodePointInternal(int codePoint, int repeatCount)
        {
            Span<char> chars = stackalloc char[2];
            InsertInternal(length, chars.Slice(0, ToChars(codePoint, chars)), repeatCount);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void AppendUpperInternal(string? value, CultureInfo? culture) => AppendUpperInternal(value.AsSpan(), culture);

        /// <summary>
        /// Appends <paramref name="value"/> upper-cased by <paramref name="culture"/>, or by the
        /// default culture where it is <c>null</c>.
        /// </summary>
        public void AppendUpperInternal(ReadOnlySpan<char> value, CultureInfo? culture)
            => value.ToUpper(MakeRoom(length, value.Length), culture ?? DefaultCulture);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void AppendUpperInvariantInternal(string? value) => AppendUpperInternal(value.AsSpan(), CultureInfo.InvariantCulture);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void AppendUpperInvariantInternal(ReadOnlySpan<char> value) => AppendUpperInternal(value, CultureInfo.InvariantCulture);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void AppendLowerInternal(string? value, CultureInfo? culture) => AppendLowerInternal(value.AsSpan(), culture);

        /// <summary>
        /// Appends <paramref name="value"/> lower-cased by <paramref name="culture"/>, or by the
        /// default culture where it is <c>null</c>.
        /// </summary>
        public void AppendLowerInternal(ReadOnlySpan<char> value, CultureInfo? culture)
            => value.ToLower(MakeRoom(length, value.Length), culture ?? DefaultCulture);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void AppendLowerInvariantInternal(string? value) => AppendLowerInternal(value.AsSpan(), CultureInfo.InvariantCulture);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void AppendLowerInvariantInternal(ReadOnlySpan<char> value) => AppendLowerInternal(value, CultureInfo.InvariantCulture);

        #endregion Append

        #region Insert

        /// <summary>
        /// Each insert checks <paramref name="index"/> against <see cref="Length"/>: less than zero
        /// or greater throws <see cref="ArgumentOutOfRangeException"/>.
        /// </summary>
        public void InsertInternal(int index, bool value) => InsertInternal(index, value, BooleanFormat.Default);

        public void InsertInternal(int index, bool value, BooleanFormat format)
        {
            if (format != BooleanFormat.Default)
                ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.format);
            InsertInternal(index, value ? bool.TrueString : bool.FalseString);
        }

        public void InsertInternal(int index, char value) => MakeRoom(index, 1)[0] = value;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void InsertInternal(int index, char[]? value) => InsertInternal(index, value.AsSpan());

        /// <exception cref="ArgumentNullException"><paramref name="value"/> is <c>null</c> and the range is not empty.</exception>
        /// <exception cref="ArgumentOutOfRangeException">The range is not within <paramref name="value"/>.</exception>
        public void InsertInternal(int index, char[]? value, int startIndex, int charCount)
        {
            if (value is null && (startIndex != 0 || charCount != 0))
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.value);
            CheckRange(value?.Length ?? 0, startIndex, charCount);
            InsertInternal(index, value.AsSpan(startIndex, charCount));
        }

        /// <exception cref="ArgumentOutOfRangeException"><paramref name="valueCount"/> is less than zero.</exception>
        public unsafe void InsertInternal(int index, char* value, int valueCount)
        {
            if (valueCount < 0)
                ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.valueCount);
            InsertInternal(index, new ReadOnlySpan<char>(value, valueCount));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void InsertInternal(int index, string? value) => InsertInternal(index, value.AsSpan());

        /// <exception cref="ArgumentNullException"><paramref name="value"/> is <c>null</c> and the range is not empty.</exception>
        /// <exception cref="ArgumentOutOfRangeException">The range is not within <paramref name="value"/>.</exception>
        public void InsertInternal(int index, string? value, int startIndex, int count)
        {
            if (value is null && (startIndex != 0 || count != 0))
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.value);
            CheckRange(value?.Length ?? 0, startIndex, count);
            InsertInternal(index, value.AsSpan(startIndex, count));
        }

        public void InsertInternal(int index, ReadOnlySpan<char> value) => value.CopyTo(MakeRoom(index, value.Length));

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void InsertInternal(int index, StringBuilder? value) => InsertInternal(index, value, 0, value?.Length ?? 0);

        /// <summary>
        /// A <c>null</c> <paramref name="value"/> inserts nothing; <paramref name="index"/> is checked still.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than
        /// <see cref="Length"/>, or the range is not within <paramref name="value"/>.</exception>
        public void InsertInternal(int index, StringBuilder? value, int startIndex, int count)
        {
            if ((uint)index > (uint)length)
                ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.index);
            if (value is null)
                return;
            CheckRange(value.Length, startIndex, count);
            value.CopyTo(startIndex, MakeRoom(index, count), count);
        }

        /// <exception cref="ArgumentNullException"><paramref name="value"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="repeatCount"/> is less than zero.</exception>
        public void InsertInternal(int index, string? value, int repeatCount)
        {
            if (value is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.value);
            InsertInternal(index, value.AsSpan(), repeatCount);
        }

        /// <exception cref="ArgumentOutOfRangeException"><paramref name="repeatCount"/> is less than zero.</exception>
        /// <exception cref="OutOfMemoryException">The repeated text is longer than any text can be.</exception>
        public void InsertInternal(int index, ReadOnlySpan<char> value, int repeatCount)
        {
            if (repeatCount < 0)
                ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.repeatCount);
            long count = (long)value.Length * repeatCount;
            if (count > int.MaxValue)
                throw new OutOfMemoryException();
            Span<char> destination = MakeRoom(index, (int)count);
            for (int i = 0; i < repeatCount; i++)
                value.CopyTo(destination.Slice(i * value.Length));
        }

        /// <summary>
        /// A <c>null</c> <paramref name="value"/> inserts nothing; <paramref name="index"/> is checked still.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than <see cref="Length"/>.</exception>
        public void InsertInternal(int index, StringBuilder? value, int repeatCount)
        {
            if ((uint)index > (uint)length)
                ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.index);
            if (value is not null)
                InsertInternal(index, value.ToString().AsSpan(), repeatCount);
        }

        /// <summary>
        /// Inserts <paramref name="value"/> as its <see cref="ISpanFormattable.TryFormat"/> writes
        /// it; a <c>null</c> <paramref name="provider"/> means the default culture.
        /// </summary>
        public void InsertInternal<T>(int index, T value, ReadOnlySpan<char> format, IFormatProvider? provider) where T : ISpanFormattable
        {
            Span<char> chars = stackalloc char[64];
            int charsWritten;
            while (!value.TryFormat(chars, out charsWritten, format, provider ?? DefaultCulture))
                chars = new char[chars.Length * 2];
            InsertInternal(index, chars.Slice(0, charsWritten));
        }

        /// <summary>
        /// Inserts a copy of part of this text, read before the text moves.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="range"/> is not within the text.</exception>
        public void InsertFromSelfInternal(int index, Range range)
        {
            (int startIndex, int count) = range.GetOffsetAndLength(length);
            InsertFromSelfInternal(index, startIndex, count);
        }

        /// <exception cref="ArgumentOutOfRangeException">The range is not within the text.</exception>
        public void InsertFromSelfInternal(int index, int startIndex, int count)
            => InsertInternal(index, ToString(startIndex, count));

        /// <exception cref="ArgumentOutOfRangeException"><paramref name="codePoint"/> is not a valid code point.</exception>
        public void InsertCodePointInternal(int index, int codePoint)
        {
            Span<char> chars = stackalloc char[2];
            InsertInternal(index, chars.Slice(0, ToChars(codePoint, chars)));
        }

        /// <summary>
        /// Writes <paramref name="codePoint"/> as UTF-16: one char, or a surrogate pair above
        /// U+FFFF. Returns the number of chars written.
        /// </summary>
        private static int ToChars(int codePoint, Span<char> destination)
        {
            if ((uint)codePoint > 0x10FFFF)
                ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.codePoint);
            if (codePoint < 0x10000)
            {
                destination[0] = (char)codePoint;
                return 1;
            }
            destination[0] = (char)(((codePoint - 0x10000) >> 10) + 0xD800);
            destination[1] = (char)((codePoint & 0x3FF) + 0xDC00);
            return 2;
        }

        #endregion Insert

        #region AppendFormat

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void AppendFormatInternal(string format, object? arg0) => AppendFormatInternal(null, format, arg0);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void AppendFormatInternal(string format, object? arg0, object? arg1) => AppendFormatInternal(null, format, arg0, arg1);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void AppendFormatInternal(string format, object? arg0, object? arg1, object? arg2) => AppendFormatInternal(null, format, arg0, arg1, arg2);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void AppendFormatInternal(string format, object?[] args) => AppendFormatInternal(null, format, args);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void AppendFormatInternal(string format, ReadOnlySpan<object?> args) => AppendFormatInternal(null, format, args);

        /// <summary>
        /// Appends <paramref name="format"/> with its items filled as string.Format fills them; a
        /// <c>null</c> <paramref name="provider"/> means the default culture.
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="format"/> is <c>null</c>.</exception>
        /// <exception cref="FormatException"><paramref name="format"/> is not a valid composite format.</exception>
        public void AppendFormatInternal(IFormatProvider? provider, string format, object? arg0)
            => AppendInternal(string.Format(provider ?? DefaultCulture, format, arg0));

        public void AppendFormatInternal(IFormatProvider? provider, string format, object? arg0, object? arg1)
            => AppendInternal(string.Format(provider ?? DefaultCulture, format, arg0, arg1));

        public void AppendFormatInternal(IFormatProvider? provider, string format, object? arg0, object? arg1, object? arg2)
            => AppendInternal(string.Format(provider ?? DefaultCulture, format, arg0, arg1, arg2));

        public void AppendFormatInternal(IFormatProvider? provider, string format, object?[] args)
            => AppendInternal(string.Format(provider ?? DefaultCulture, format, args));

        public void AppendFormatInternal(IFormatProvider? provider, string format, ReadOnlySpan<object?> args)
            => AppendInternal(string.Format(provider ?? DefaultCulture, format, args));

        #endregion AppendFormat

        #region AppendJoin

        /// <summary>
        /// Appends <paramref name="values"/> with the separator between them, as
        /// StringBuilder.AppendJoin does; a <c>null</c> value adds nothing but its separator.
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="values"/> is <c>null</c>.</exception>
        public void AppendJoinInternal(string? separator, object?[] values) => AppendInternal(string.Join(separator, values));

        public void AppendJoinInternal(string? separator, ReadOnlySpan<object?> values) => AppendInternal(string.Join(separator, values));

        public void AppendJoinInternal<T>(string? separator, IEnumerable<T?> values) => AppendInternal(string.Join(separator, values));

        public void AppendJoinInternal(string? separator, string?[] values) => AppendInternal(string.Join(separator, values));

        public void AppendJoinInternal(string? separator, ReadOnlySpan<string?> values) => AppendInternal(string.Join(separator, values));

        public void AppendJoinInternal(char separator, object?[] values) => AppendInternal(string.Join(separator, values));

        public void AppendJoinInternal(char separator, ReadOnlySpan<object?> values) => AppendInternal(string.Join(separator, values));

        public void AppendJoinInternal<T>(char separator, IEnumerable<T?> values) => AppendInternal(string.Join(separator, values));

        public void AppendJoinInternal(char separator, string?[] values) => AppendInternal(string.Join(separator, values));

        public void AppendJoinInternal(char separator, ReadOnlySpan<string?> values) => AppendInternal(string.Join(separator, values));

        #endregion AppendJoin

        #region Remove

        /// <exception cref="ArgumentOutOfRangeException"><paramref name="startIndex"/> or <paramref name="count"/> is
        /// less than zero, or <paramref name="startIndex"/> + <paramref name="count"/> is greater than <see cref="Length"/>.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void DeleteInternal(int startIndex, int count) => RemoveInternal(startIndex, count);

        /// <exception cref="ArgumentOutOfRangeException"><paramref name="startIndex"/> or <paramref name="length"/> is
        /// less than zero, or <paramref name="startIndex"/> + <paramref name="length"/> is greater than <see cref="Length"/>.</exception>
        public void RemoveInternal(int startIndex, int length)
        {
            CheckRange(this.length, startIndex, length);
            m_Chars.AsSpan(startIndex + length, this.length - startIndex - length).CopyTo(m_Chars.AsSpan(startIndex));
            this.length -= length;
        }

        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or not less than <see cref="Length"/>.</exception>
        public void RemoveAtInternal(int index)
        {
            if ((uint)index >= (uint)length)
                ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.index);
            RemoveInternal(index, 1);
        }

        #endregion Remove

        #region Replace

        /// <exception cref="ArgumentNullException"><paramref name="oldValue"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException"><paramref name="oldValue"/> is empty.</exception>
        public void ReplaceInternal(string? oldValue, string? newValue) => ReplaceInternal(oldValue, newValue, 0, length);

        /// <exception cref="ArgumentException"><paramref name="oldValue"/> is empty.</exception>
        public void ReplaceInternal(ReadOnlySpan<char> oldValue, ReadOnlySpan<char> newValue) => ReplaceInternal(oldValue, newValue, 0, length);

        /// <exception cref="ArgumentNullException"><paramref name="oldValue"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException"><paramref name="oldValue"/> is empty.</exception>
        /// <exception cref="ArgumentOutOfRangeException">The range is not within the text.</exception>
        public void ReplaceInternal(string? oldValue, string? newValue, int startIndex, int count)
        {
            if (oldValue is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.oldValue);
            ReplaceInternal(oldValue.AsSpan(), newValue.AsSpan(), startIndex, count);
        }

        /// <summary>
        /// Replaces, ordinally, every <paramref name="oldValue"/> that lies wholly in the range.
        /// </summary>
        /// <exception cref="ArgumentException"><paramref name="oldValue"/> is empty.</exception>
        /// <exception cref="ArgumentOutOfRangeException">The range is not within the text.</exception>
        public void ReplaceInternal(ReadOnlySpan<char> oldValue, ReadOnlySpan<char> newValue, int startIndex, int count)
        {
            CheckRange(length, startIndex, count);
            if (oldValue.IsEmpty)
                throw new ArgumentException("The value cannot be an empty string.", nameof(oldValue));
            int end = startIndex + count;
            int found;
            while ((found = m_Chars.AsSpan(startIndex, end - startIndex).IndexOf(oldValue)) >= 0)
            {
                startIndex += found;
                newValue.CopyTo(ReplaceRange(startIndex, oldValue.Length, newValue.Length));
                startIndex += newValue.Length;
                end += newValue.Length - oldValue.Length;
            }
        }

        public void ReplaceInternal(char oldChar, char newChar) => ReplaceInternal(oldChar, newChar, 0, length);

        /// <exception cref="ArgumentOutOfRangeException">The range is not within the text.</exception>
        public void ReplaceInternal(char oldChar, char newChar, int startIndex, int count)
        {
            CheckRange(length, startIndex, count);
            m_Chars.AsSpan(startIndex, count).Replace(oldChar, newChar);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void ReplaceInternal(int startIndex, int count, string? newValue) => ReplaceInternal(startIndex, count, newValue.AsSpan());

        /// <summary>
        /// Replaces the <paramref name="count"/> chars from <paramref name="startIndex"/> with <paramref name="newValue"/>.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">The range is not within the text.</exception>
        public void ReplaceInternal(int startIndex, int count, ReadOnlySpan<char> newValue)
            => newValue.CopyTo(ReplaceRange(startIndex, count, newValue.Length));

        /// <summary>
        /// A <c>null</c> <paramref name="newValue"/> removes the range.
        /// </summary>
        public void ReplaceInternal(int startIndex, int count, StringBuilder? newValue)
        {
            int newLength = newValue?.Length ?? 0;
            Span<char> destination = ReplaceRange(startIndex, count, newLength);
            newValue?.CopyTo(0, destination, newLength);
        }

        /// <summary>
        /// Turns the <paramref name="count"/> chars from <paramref name="startIndex"/> into
        /// <paramref name="newLength"/> chars, moving the text after them, and returns those for
        /// the caller to fill.
        /// </summary>
        private Span<char> ReplaceRange(int startIndex, int count, int newLength)
        {
            CheckRange(length, startIndex, count);
            if (newLength > count)
                MakeRoom(startIndex + count, newLength - count);
            else if (newLength < count)
                RemoveInternal(startIndex + newLength, count - newLength);
            return m_Chars.AsSpan(startIndex, newLength);
        }

        /// <summary>
        /// Reverses the text; a surrogate pair stays a pair, high half first.
        /// </summary>
        public void ReverseInternal()
        {
            Span<char> text = m_Chars.AsSpan(0, length);
            text.Reverse();
            for (int i = 0; i < text.Length - 1; i++)
            {
                if (char.IsLowSurrogate(text[i]) && char.IsHighSurrogate(text[i + 1]))
                {
                    (text[i], text[i + 1]) = (text[i + 1], text[i]);
                    i++;
                }
            }
        }

        #endregion Replace

        #region Code points

        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or not less than <see cref="Length"/>.</exception>
        public int CodePointAt(int index)
        {
            if ((uint)index >= (uint)length)
                ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.index);
            char high = m_Chars[index];
            if (char.IsHighSurrogate(high) && index + 1 < length && char.IsLowSurrogate(m_Chars[index + 1]))
                return char.ConvertToUtf32(high, m_Chars[index + 1]);
            return high;
        }

        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than one or greater than <see cref="Length"/>.</exception>
        public int CodePointBefore(int index)
        {
            if (index < 1 || index > length)
                ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.index);
            char low = m_Chars[index - 1];
            if (char.IsLowSurrogate(low) && index > 1 && char.IsHighSurrogate(m_Chars[index - 2]))
                return char.ConvertToUtf32(m_Chars[index - 2], low);
            return low;
        }

        /// <exception cref="ArgumentOutOfRangeException">The range is not within the text.</exception>
        public int CodePointCount(int startIndex, int length)
        {
            CheckRange(this.length, startIndex, length);
            int end = startIndex + length;
            int count = length;
            for (int i = startIndex; i < end - 1; i++)
            {
                if (char.IsHighSurrogate(m_Chars[i]) && char.IsLowSurrogate(m_Chars[i + 1]))
                {
                    count--;
                    i++;
                }
            }
            return count;
        }

        /// <summary>
        /// Walks <paramref name="codePointOffset"/> code points from <paramref name="index"/>,
        /// stepping over a surrogate pair as one.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than
        /// <see cref="Length"/>, or the walk passes the start or the end of the text.</exception>
        public int OffsetByCodePoints(int index, int codePointOffset)
        {
            if ((uint)index > (uint)length)
                ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.index);
            for (; codePointOffset > 0; codePointOffset--)
            {
                if (index >= length)
                    ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.codePointOffset);
                index += index + 1 < length && char.IsHighSurrogate(m_Chars[index]) && char.IsLowSurrogate(m_Chars[index + 1]) ? 2 : 1;
            }
            for (; codePointOffset < 0; codePointOffset++)
            {
                if (index <= 0)
                    ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.codePointOffset);
                index -= index > 1 && char.IsLowSurrogate(m_Chars[index - 1]) && char.IsHighSurrogate(m_Chars[index - 2]) ? 2 : 1;
            }
            return index;
        }

        #endregion Code points

        #region IndexOf, LastIndexOf

        public int IndexOf(char value) => m_Chars.AsSpan(0, length).IndexOf(value);

        /// <exception cref="ArgumentNullException"><paramref name="value"/> is <c>null</c>.</exception>
        public int IndexOf(string value) => IndexOf(value, 0, DefaultComparison);

        public int IndexOf(ReadOnlySpan<char> value) => IndexOf(value, 0, DefaultComparison);

        public int IndexOf(string value, int startIndex) => IndexOf(value, startIndex, DefaultComparison);

        public int IndexOf(ReadOnlySpan<char> value, int startIndex) => IndexOf(value, startIndex, DefaultComparison);

        public int IndexOf(string value, StringComparison comparisonType) => IndexOf(value, 0, comparisonType);

        public int IndexOf(ReadOnlySpan<char> value, StringComparison comparisonType) => IndexOf(value, 0, comparisonType);

        /// <exception cref="ArgumentNullException"><paramref name="value"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="startIndex"/> is less than zero or greater than <see cref="Length"/>.</exception>
        public int IndexOf(string value, int startIndex, StringComparison comparisonType)
        {
            if (value is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.value);
            return IndexOf(value.AsSpan(), startIndex, comparisonType);
        }

        /// <summary>
        /// Searches from <paramref name="startIndex"/> to the end of the text.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="startIndex"/> is less than zero or greater than <see cref="Length"/>.</exception>
        public int IndexOf(ReadOnlySpan<char> value, int startIndex, StringComparison comparisonType)
        {
            if ((uint)startIndex > (uint)length)
                ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.startIndex);
            int found = m_Chars.AsSpan(startIndex, length - startIndex).IndexOf(value, comparisonType);
            return found < 0 ? found : startIndex + found;
        }

        public int LastIndexOf(char value) => m_Chars.AsSpan(0, length).LastIndexOf(value);

        /// <exception cref="ArgumentNullException"><paramref name="value"/> is <c>null</c>.</exception>
        public int LastIndexOf(string value) => LastIndexOf(value, length, DefaultComparison);

        public int LastIndexOf(ReadOnlySpan<char> value) => LastIndexOf(value, length, DefaultComparison);

        public int LastIndexOf(string value, int startIndex) => LastIndexOf(value, startIndex, DefaultComparison);

        public int LastIndexOf(ReadOnlySpan<char> value, int startIndex) => LastIndexOf(value, startIndex, DefaultComparison);

        public int LastIndexOf(string value, StringComparison comparisonType) => LastIndexOf(value, length, comparisonType);

        public int LastIndexOf(ReadOnlySpan<char> value, StringComparison comparisonType) => LastIndexOf(value, length, comparisonType);

        /// <exception cref="ArgumentNullException"><paramref name="value"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="startIndex"/> is less than zero or greater than <see cref="Length"/>.</exception>
        public int LastIndexOf(string value, int startIndex, StringComparison comparisonType)
        {
            if (value is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.value);
            return LastIndexOf(value.AsSpan(), startIndex, comparisonType);
        }

        /// <summary>
        /// Searches backward from <paramref name="startIndex"/>, by string's rules: a match ends at
        /// or before <paramref name="startIndex"/>, a start index of <see cref="Length"/> searches
        /// the whole text, and an empty text also takes -1.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="startIndex"/> is less than zero or greater than <see cref="Length"/>.</exception>
        public int LastIndexOf(ReadOnlySpan<char> value, int startIndex, StringComparison comparisonType)
        {
            if ((uint)startIndex > (uint)length && !(startIndex == -1 && length == 0))
                ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.startIndex);
            return m_Chars.AsSpan(0, Math.Min(startIndex + 1, length)).LastIndexOf(value, comparisonType);
        }

        #endregion IndexOf, LastIndexOf
    }
}
