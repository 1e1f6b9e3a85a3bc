using System;
using System.Buffers;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;

namespace J2N.Text
{
    /// <summary>
    /// Implements thread-safe (synchronized) extensions for <see cref="SynchronizedTextBuilder"/>.
    /// <para/>
    /// All methods obtain a lock on <see cref="SynchronizedTextBuilder.SyncRoot"/>
    /// before modifying the instance.
    /// </summary>
    internal static class SynchronizedTextBuilderExtensions
    {
        /// <summary>
        /// text is passed to the constructor as given; this method does no null check of its own.
        /// </summary>
        public static SynchronizedTextBuilderCharSequence AsCharSequence(this SynchronizedTextBuilder text)
            => new SynchronizedTextBuilderCharSequence(text);

        public static TextBuilderChunkEnumerator GetChunks(this SynchronizedTextBuilder text)
        {
            // This is the only argument check here. The enumerator receives the inner buffer, not
            // the synchronized wrapper.
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // The enumerator is built directly over text.buffer without taking SyncRoot. The lock
            // is not held while the caller enumerates.
            return new TextBuilderChunkEnumerator(text.buffer);
        }

        #region Append Member

        /// <summary>
        /// These wrappers are only a check, a lock and one call, which is why inlining is
        /// requested.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, bool value) where TBuilder : SynchronizedTextBuilder
        {
            // The null check must come before the lock: lock (text.SyncRoot) would dereference
            // null and raise NullReferenceException instead of the documented
            // ArgumentNullException. Every editing method below follows the same order.
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // SyncRoot is held for the whole edit, so this call cannot overlap any other editing
            // call in this class on the same builder.
            lock (text.SyncRoot)
            {
                text.buffer.AppendInternal(value);
                // Leaving the lock block by return, or by an exception from AppendInternal, always
                // releases SyncRoot. Returning text as TBuilder lets chained calls keep the
                // caller's derived type.
                return text;
            }
        }

        /// <summary>
        /// <b>[Available in J2N only]</b> Appends the character representation of <paramref name="value"/>
        /// to this instance.
        /// </summary>
        /// <typeparam name="TBuilder">The type of <paramref name="text"/>.</typeparam>
        /// <param name="text">The text builder (required).</param>
        /// <param name="value">The value to append.</param>
        /// <param name="format">A <see cref="BooleanFormat"/> value indicating the desired format to use.</param>
        /// <returns>A reference to <paramref name="text"/> after the append operation has completed.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="text"/> is <c>null</c>.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, bool value, BooleanFormat format) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // format only selects the text produced for value. The write itself happens under
                // the same lock as the other overload.
                text.buffer.AppendInternal(value, format);
                return text;
            }
        }
        #endregion

        #region Insert Member

        /// <summary>
        /// Inserts a string representation of a Boolean value in this instance at the 
        /// specified character position.
        /// </summary>
        /// <typeparam name="TBuilder">The type of <paramref name="text"/>.</typeparam>
        /// <param name="text">The text builder (required).</param>
        /// <param name="index">The position in this instance where <paramref name="value"/> is to be inserted.</param>
        /// <param name="value">The Boolean value to insert.</param>
        /// <returns>A reference to this instance after the insert operation has completed.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="text"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is
        /// negative or greater than the length of this instance.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, bool value) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // index is not validated here. Range checks and the documented
                // ArgumentOutOfRangeException come from InsertInternal, which runs while SyncRoot
                // is held.
                text.buffer.InsertInternal(index, value);
                return text;
            }
        }

        /// <summary>
        /// <b>[Available in J2N only]</b> Inserts a string representation of a Boolean value in this instance at the 
        /// specified character position.
        /// </summary>
        /// <typeparam name="TBuilder">The type of <paramref name="text"/>.</typeparam>
        /// <param name="text">The text builder (required).</param>
        /// <param name="index">The position in this instance where <paramref name="value"/> is to be inserted.</param>
        /// <param name="value">The Boolean value to insert.</param>
        /// <param name="format">A <see cref="BooleanFormat"/> value indicating the desired format to use.</param>
        /// <returns>A reference to this instance after the insert operation has completed.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="text"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is
        /// negative or greater than the length of this instance.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, bool value, BooleanFormat format) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // The index is checked by InsertInternal against the Length seen inside the lock,
                // so no other editing call can change it between the check and the insert.
                text.buffer.InsertInternal(index, value, format);
                return text;
            }
        }
        #endregion

        #region AppendLine Member

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder AppendLine<TBuilder>(this TBuilder text) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // Appending the terminator is a single locked edit, so it cannot be split from
                // neighbouring edits made by other calls in this class.
                text.buffer.AppendLineInternal();
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder AppendLine<TBuilder>(this TBuilder text, string? value) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // value is nullable and is passed on as is. Whatever AppendLineInternal does for
                // null happens under the lock.
                text.buffer.AppendLineInternal(value);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder AppendLine<TBuilder>(this TBuilder text, ReadOnlySpan<char> value) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // The span is consumed before the lock is released. Because a span cannot outlive
                // the call, nothing from value is kept afterwards.
                text.buffer.AppendLineInternal(value);
                return text;
            }
        }
        #endregion

        #region AsMemory Member

        /// <summary>
        /// Gets the underlying data of the <see cref="SynchronizedTextBuilder"/>.
        /// </summary>
        /// <param name="text">The text builder (required).</param>
        /// <returns>A <see cref="ReadOnlyMemory{Char}"/>.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ReadOnlyMemory<char> AsMemory(this SynchronizedTextBuilder text)
        {
            // Unlike the editing methods, a null builder does not throw here and yields an empty
            // view.
            if (text is null)
                return default;
            // No lock on SyncRoot is taken. The view wraps m_Chars directly without copying and is
            // limited to the first Length chars.
            return new ReadOnlyMemory<char>(text.buffer.m_Chars, 0, text.Length);
        }

        /// <summary>
        /// Gets the underlying data of the <see cref="SynchronizedTextBuilder"/> as the range
        /// starting at <paramref name="start"/> to the end of the buffer.
        /// </summary>
        /// <param name="text">The text builder (required).</param>
        /// <param name="start">The starting index.</param>
        /// <returns>A <see cref="ReadOnlyMemory{Char}"/>.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="start"/> is out of range.</exception>
        public static ReadOnlyMemory<char> AsMemory(this SynchronizedTextBuilder text, int start)
        {
            if (text is null)
            {
                // A null builder is treated as empty text: only start 0 is in range, and it
                // returns default.
                if (start != 0)
                    ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.start);
                return default;
            }

            // The unsigned cast rejects negative starts in one compare: start = -1 becomes
            // 4294967295, which is greater than any Length. start == Length is allowed and yields
            // an empty view.
            if ((uint)start > (uint)text.Length)
                ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.start);

            // The count is whatever remains after start. With Length 10 and start 4, the view
            // covers the 6 chars at positions 4 through 9.
            return new ReadOnlyMemory<char>(text.buffer.m_Chars, start, text.Length - start);
        }

        /// <summary>
        /// Gets the underlying buffer of the <see cref="SynchronizedTextBuilder"/> as the range starting
        /// at <paramref name="start"/> and continuing for <paramref name="length"/> chars.
        /// </summary>
        /// <param name="text">The text builder (required).</param>
        /// <param name="start">The starting index.</param>
        /// <param name="length">The length of the buffer.</param>
        /// <returns>A <see cref="ReadOnlyMemory{Char}"/>.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="start"/> or <paramref name="length"/> is out of range.</exception>
        public static ReadOnlyMemory<char> AsMemory(this SynchronizedTextBuilder text, int start, int length)
        {
            if (text is null)
            {
                // With a null builder, only (0, 0) describes a valid slice of empty text. Anything
                // else throws, and the exception always names start, even when only length is
                // nonzero.
                if (start != 0 || length != 0)
                    ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.start);
                return default;
            }

            // This is the same two-branch bounds test as in AsSpan(int, int). Widening to ulong on
            // 64-bit stops start + length from wrapping past the check. On 32-bit, start is tested
            // against Length before Length - start is computed, so the subtraction never goes
            // negative. Either way, any negative start or length fails, because its uint form is
            // at least 2147483648.
            if (IntPtr.Size == 8)
            {
                // See https://github.com/dotnet/runtime/issues/94380
                if ((ulong)(uint)start + (ulong)(uint)length > (uint)text.Length)
                    ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.start);
            }
            else
            {
                // If the indices, when combined, overflow or exceed the available length, throw
                if (unchecked((uint)start > (uint)text.Length || (uint)length > (uint)(text.Length - start)))
                    ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.start);
            }

            // As in the span overload, this is reached only when start + length <= Length. The
            // memory wraps m_Chars itself and does not copy it.
            return new ReadOnlyMemory<char>(text.buffer.m_Chars, start, length);
        }

        /// <summary>
        /// Gets the underlying buffer of the <see cref="SynchronizedTextBuilder"/> as the range
        /// starting at the specified <see cref="Index"/> to the end of the buffer.
        /// </summary>
        /// <param name="text">The text builder (required).</param>
        /// <param name="startIndex">The starting position as an <see cref="Index"/> type.</param>
        /// <returns>A <see cref="ReadOnlyMemory{Char}"/>.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="text"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="startIndex"/> is out of range.</exception>
        public static ReadOnlyMemory<char> AsMemory(this SynchronizedTextBuilder text, Index startIndex)
        {
            if (text is null)
            {
                // A null builder with Index.Start returns an empty view. Any other index throws
                // ArgumentNullException naming text, not an out-of-range error.
                if (!startIndex.Equals(Index.Start))
                    ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);
                return default;
            }

            // A from-end index is resolved against the current Length. With Length 10, ^2 gives 8,
            // while ^11 gives -1, which the following unsigned check rejects.
            int offset = startIndex.GetOffset(text.Length);
            // The offset cast to uint catches both a negative offset (from ^n with n > Length) and
            // one beyond Length. An offset equal to Length gives an empty view.
            if ((uint)offset > (uint)text.Length)
                ThrowHelper.ThrowArgumentOutOfRangeException();

            return new ReadOnlyMemory<char>(text.buffer.m_Chars, offset, text.Length - offset);
        }

        /// <summary>
        /// Gets the underlying buffer of the <see cref="SynchronizedTextBuilder"/> as the <paramref name="range"/>
        /// within the value.
        /// </summary>
        /// <param name="text">The value (required).</param>
        /// <param name="range">The range as a <see cref="Range"/> type.</param>
        /// <returns>A <see cref="ReadOnlyMemory{Char}"/>.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="text"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="range"/> is out of range.</exception>
        public static ReadOnlyMemory<char> AsMemory(this SynchronizedTextBuilder text, Range range)
        {
            // Both are declared ahead of the null branch only so the tuple deconstruction below
            // can assign them.
            int start, length;
            if (text is null)
            {
                // A null builder is accepted only when both ends of range equal Index.Start, which
                // is 0..0. Any other range, including one with a from-end end, throws
                // ArgumentNullException naming text.
                if (!range.Start.Equals(Index.Start) || !range.End.Equals(Index.Start))
                    ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);
                return default;
            }

            (start, length) = range.GetOffsetAndLength(text.Length);
            // GetOffsetAndLength throws ArgumentOutOfRangeException for a range that falls outside
            // Length or whose end precedes its start, so no separate check is done here. With
            // Length 10, 2..^3 gives start 2 and length 5.
            return new ReadOnlyMemory<char>(text.buffer.m_Chars, start, length);
        }
        #endregion

        #region AsSpan Member

        /// <summary>
        /// Gets the underlying data of the <see cref="SynchronizedTextBuilder"/> as a <see cref="ReadOnlySpan{Char}"/>.
        /// </summary>
        /// <param name="text">The builder (required).</param>
        /// <returns>A <see cref="ReadOnlySpan{Char}"/>.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ReadOnlySpan<char> AsSpan(this SynchronizedTextBuilder text)
        {
            // A null builder yields the default, empty span rather than an exception.
            if (text is null)
                return default;

            // This reads m_Chars and Length without taking SyncRoot. The span refers to the
            // builder's own array rather than a copy.
            return new ReadOnlySpan<char>(text.buffer.m_Chars, 0, text.Length);
        }

        /// <summary>
        /// Gets the underlying data of the <see cref="SynchronizedTextBuilder"/> as a <see cref="ReadOnlySpan{Char}"/>
        /// beginning at the specified <paramref name="start"/> to the end of the buffer.
        /// </summary>
        /// <param name="text">The builder (required).</param>
        /// <param name="start">The starting char position.</param>
        /// <returns>A <see cref="ReadOnlySpan{Char}"/>.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="start"/> is out of range.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ReadOnlySpan<char> AsSpan(this SynchronizedTextBuilder text, int start)
        {
            if (text is null)
            {
                // A null builder acts as an empty one, so start 0 returns default and any other
                // start is out of range.
                if (start != 0)
                    ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.start);
                return default;
            }

            // The unsigned compare covers both start < 0 and start > Length. start equal to Length
            // is accepted and produces an empty span.
            if ((uint)start > (uint)text.Length)
                ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.start);

            // The span runs from start to Length. With Length 10 and start 4, it holds 6 chars.
            return new ReadOnlySpan<char>(text.buffer.m_Chars, start, text.Length - start);
        }

        /// <summary>
        /// Gets the underlying data of the <see cref="SynchronizedTextBuilder"/>
        /// as a <see cref="ReadOnlySpan{Char}"/> beginning at the specified
        /// <paramref name="start"/> and continues for <paramref name="length"/> chars.
        /// </summary>
        /// <param name="text">The builder (required).</param>
        /// <param name="start">The starting char position.</param>
        /// <param name="length">The length of the buffer.</param>
        /// <returns>A <see cref="ReadOnlySpan{Char}"/>.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="start"/> or <paramref name="length"/> is out of range.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ReadOnlySpan<char> AsSpan(this SynchronizedTextBuilder text, int start, int length)
        {
            if (text is null)
            {
                // A null builder counts as empty, so only start 0 and length 0 are accepted. A
                // nonzero length is also reported against start.
                if (start != 0 || length != 0)
                    ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.start);
                return default;
            }

            // On 64-bit, start and length are widened through uint to ulong before adding, so the
            // sum cannot wrap. For example, start = -1 becomes 4294967295, and with length = 1 the
            // sum is 4294967296, which exceeds any Length. A 32-bit add would wrap that to 0 and
            // pass. The 32-bit branch checks start first, so Length - start is never negative,
            // then compares length with the room left: with Length 5, start 3 and length 3 it
            // throws because 3 > 2.
            if (IntPtr.Size == 8)
            {
                // See https://github.com/dotnet/runtime/issues/94380
                if ((ulong)(uint)start + (ulong)(uint)length > (uint)text.Length)
                    ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.start);
            }
            else
            {
                // If the indices, when combined, overflow or exceed the available length, throw
                if (unchecked((uint)start > (uint)text.Length || (uint)length > (uint)(text.Length - start)))
                    ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.start);
            }

            // This is reached only when start + length <= Length, so the span never exposes
            // characters at or past Length, whatever the size of m_Chars. A zero length with start
            // == Length is allowed and gives an empty span.
            return new ReadOnlySpan<char>(text.buffer.m_Chars, start, length);
        }

        /// <summary>
        /// Gets the underlying data of the <see cref="SynchronizedTextBuilder"/> as the
        /// range starting at the specified <see cref="Index"/> to the end of the buffer.
        /// </summary>
        /// <param name="text">The text builder (required).</param>
        /// <param name="startIndex">The starting position as an <see cref="Index"/> type.</param>
        /// <returns>A <see cref="ReadOnlySpan{Char}"/>.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="startIndex"/> is out of range.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ReadOnlySpan<char> AsSpan(this SynchronizedTextBuilder text, Index startIndex)
        {
            if (text is null)
            {
                // A null builder with Index.Start gives an empty span. Any other index throws
                // ArgumentOutOfRangeException for startIndex.
                if (!startIndex.Equals(Index.Start))
                    ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.startIndex);
                return default;
            }

            // GetOffset does no validation of its own. With Length 10, ^2 resolves to 8 and ^12
            // resolves to -2, so the range test below is required.
            int offset = startIndex.GetOffset(text.Length);
            // As above, the single unsigned compare rejects negative offsets and those past
            // Length, and it still allows offset == Length for an empty span.
            if ((uint)offset > (uint)text.Length)
                ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.startIndex);

            return new ReadOnlySpan<char>(text.buffer.m_Chars, offset, text.Length - offset);
        }

        /// <summary>
        /// Gets the underlying data of the <see cref="SynchronizedTextBuilder"/> as the <paramref name="range"/>
        /// within the value.
        /// </summary>
        /// <param name="text">The builder (required).</param>
        /// <param name="range">The range as a <see cref="Range"/> type.</param>
        /// <returns>A <see cref="ReadOnlySpan{Char}"/>.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="text"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="range"/> is out of range.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ReadOnlySpan<char> AsSpan(this SynchronizedTextBuilder text, Range range)
        {
            // Both are declared early so the deconstruction after the null branch can fill them in
            // one statement.
            int start, length;
            if (text is null)
            {
                // With a null builder, only a range whose start and end both equal Index.Start
                // returns the empty default span. Every other range throws ArgumentNullException
                // for text.
                if (!range.Start.Equals(Index.Start) || !range.End.Equals(Index.Start))
                    ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);
                return default;
            }

            (start, length) = range.GetOffsetAndLength(text.Length);
            // Range validation happens inside GetOffsetAndLength. With Length 10, 2..^3 resolves
            // to start 2 and length 5, and 5.. resolves to start 5 and length 5.
            return new ReadOnlySpan<char>(text.buffer.m_Chars, start, length);
        }
        #endregion

        #region Clear Member

        /// <summary>
        /// Clears all characters in this instance.
        /// </summary>
        /// <typeparam name="TBuilder">The type of <paramref name="text"/>.</typeparam>
        /// <param name="text">The builder (required).</param>
        /// <returns>A reference to this instance after the clear operation has completed.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="text"/> is <c>null</c>.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Clear<TBuilder>(this TBuilder text) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // Clearing holds SyncRoot like every other edit, so no other locked call observes
                // a partly cleared buffer.
                text.buffer.ClearInternal();
                return text;
            }
        }
        #endregion

        #region InsertFromSelf Member

        /// <summary>
        /// <b>[Available in J2N only]</b> Inserts all or part of this instance
        /// into itself at the specified character position.
        /// </summary>
        /// <typeparam name="TBuilder">The type of <paramref name="text"/>.</typeparam>
        /// <param name="text">The builder (required).</param>
        /// <param name="index">The position in this instance where <paramref name="range"/>
        /// are to be inserted.</param>
        /// <param name="range">The part of this instance to insert.</param>
        /// <returns>A reference to this instance after the insert operation has completed.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="text"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="index"/> is negative or greater than the
        /// length of this instance, or <paramref name="range"/>
        /// is out of range.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder InsertFromSelf<TBuilder>(this TBuilder text, int index, Range range) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // The source range and the insertion point are both resolved against the same
                // contents while the lock is held, so no other call can change Length between
                // reading the range and inserting it.
                text.buffer.InsertFromSelfInternal(index, range);
                return text;
            }
        }

        /// <summary>
        /// <b>[Available in J2N only]</b> Inserts all or part of this instance
        /// into itself at the specified character position.
        /// </summary>
        /// <typeparam name="TBuilder">The type of <paramref name="text"/>.</typeparam>
        /// <param name="text">The builder (required).</param>
        /// <param name="index">The position in this instance where the <paramref name="startIndex"/>
        /// and <paramref name="count"/> are to be inserted.</param>
        /// <param name="startIndex">The starting position in this instance.</param>
        /// <param name="count">The number of characters to insert.</param>
        /// <returns>A reference to this instance after the insert operation has completed.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="text"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="index"/>, <paramref name="startIndex"/>, or
        /// <paramref name="count"/> is
        /// negative, or <paramref name="index"/> is greater than the
        /// length of this instance, or <paramref name="startIndex"/>
        /// is greater than the length of this instance.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder InsertFromSelf<TBuilder>(this TBuilder text, int index, int startIndex, int count) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // startIndex, count and index are all validated by InsertFromSelfInternal against
                // one consistent Length, because the lock is taken before that call.
                text.buffer.InsertFromSelfInternal(index, startIndex, count);
                return text;
            }
        }
        #endregion

        #region Reverse Member

        /// <summary>
        /// Reverses the sequence of characters in this instance.
        /// </summary>
        /// <typeparam name="TBuilder">The type of <paramref name="text"/>.</typeparam>
        /// <param name="text">The builder (required).</param>
        /// <returns>A reference to this instance after the reverse operation has completed.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="text"/> is <c>null</c>.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Reverse<TBuilder>(this TBuilder text) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // The whole buffer is reversed under one lock, so no other editing call in this
                // class runs while it is half reversed.
                text.buffer.ReverseInternal();
                return text;
            }
        }
        #endregion

        #region AppendFormat Member

        /// <summary>
        /// The AppendFormat overloads are internal rather than public, but they lock the same way
        /// as the public editing methods.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendFormat<TBuilder>(this TBuilder text, [StringSyntax(StringSyntaxAttribute.CompositeFormat)] string format, object? arg0) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // AppendFormatInternal runs while SyncRoot is held, so whatever it does to format
                // arg0, including any calls on the argument object, happens under the lock.
                text.buffer.AppendFormatInternal(format, arg0);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendFormat<TBuilder>(this TBuilder text, [StringSyntax(StringSyntaxAttribute.CompositeFormat)] string format, object? arg0, object? arg1) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // Both arguments are formatted and appended within one lock, so their text is
                // never separated by another call's edit.
                text.buffer.AppendFormatInternal(format, arg0, arg1);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendFormat<TBuilder>(this TBuilder text, [StringSyntax(StringSyntaxAttribute.CompositeFormat)] string format, object? arg0, object? arg1, object? arg2) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // All three placeholders are filled within one lock hold.
                text.buffer.AppendFormatInternal(format, arg0, arg1, arg2);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendFormat<TBuilder>(this TBuilder text, [StringSyntax(StringSyntaxAttribute.CompositeFormat)] string format, params object?[] args) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // args is passed on unchanged. How null or empty arrays are handled is up to
                // AppendFormatInternal, which runs inside the lock.
                text.buffer.AppendFormatInternal(format, args);
                return text;
            }
        }

        /// <summary>
        /// Under C# params-collection rules, a call site with loose arguments binds to this
        /// ReadOnlySpan overload in preference to the array one, so no array is allocated for it.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendFormat<TBuilder>(this TBuilder text, [StringSyntax(StringSyntaxAttribute.CompositeFormat)] string format, params ReadOnlySpan<object?> args) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // The span of arguments is read entirely during this locked call and is not kept
                // afterwards.
                text.buffer.AppendFormatInternal(format, args);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendFormat<TBuilder>(this TBuilder text, IFormatProvider? provider, [StringSyntax(StringSyntaxAttribute.CompositeFormat)] string format, object? arg0) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // provider is passed on as given. A null provider is left to AppendFormatInternal
                // to interpret.
                text.buffer.AppendFormatInternal(provider, format, arg0);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendFormat<TBuilder>(this TBuilder text, IFormatProvider? provider, [StringSyntax(StringSyntaxAttribute.CompositeFormat)] string format, object? arg0, object? arg1) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // The provider overloads mirror the ones without a provider and use the same lock.
                text.buffer.AppendFormatInternal(provider, format, arg0, arg1);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendFormat<TBuilder>(this TBuilder text, IFormatProvider? provider, [StringSyntax(StringSyntaxAttribute.CompositeFormat)] string format, object? arg0, object? arg1, object? arg2) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // All three arguments are formatted with provider in one locked call.
                text.buffer.AppendFormatInternal(provider, format, arg0, arg1, arg2);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendFormat<TBuilder>(this TBuilder text, IFormatProvider? provider, [StringSyntax(StringSyntaxAttribute.CompositeFormat)] string format, params object?[] args) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // args may hold any number of arguments. All of them are formatted within a single
                // lock hold.
                text.buffer.AppendFormatInternal(provider, format, args);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendFormat<TBuilder>(this TBuilder text, IFormatProvider? provider, [StringSyntax(StringSyntaxAttribute.CompositeFormat)] string format, params ReadOnlySpan<object?> args) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // This is the span variant with a provider; the argument span is used only during
                // the call.
                text.buffer.AppendFormatInternal(provider, format, args);
                return text;
            }
        }
        #endregion

        #region AppendJoin Member

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendJoin<TBuilder>(this TBuilder text, string? separator, params object?[] values) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // The separator and every value are appended in one locked pass, so another call's
                // output never lands between joined items.
                text.buffer.AppendJoinInternal(separator, values);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendJoin<TBuilder>(this TBuilder text, string? separator, params ReadOnlySpan<object?> values) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // A call site with loose arguments prefers this span overload, so no params array
                // is allocated.
                text.buffer.AppendJoinInternal(separator, values);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendJoin<TBuilder, T>(this TBuilder text, string? separator, IEnumerable<T> values) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // Any enumeration of values by AppendJoinInternal happens while SyncRoot is held,
                // so the lock stays taken for as long as the sequence takes to produce its items.
                text.buffer.AppendJoinInternal<T>(separator, values);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendJoin<TBuilder>(this TBuilder text, string? separator, params string?[] values) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // separator may be null and values may contain nulls. Both are passed on
                // unchanged.
                text.buffer.AppendJoinInternal(separator, values);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendJoin<TBuilder>(this TBuilder text, string? separator, params ReadOnlySpan<string?> values) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // The string span is read completely before the lock is released.
                text.buffer.AppendJoinInternal(separator, values);
                return text;
            }
        }
        #endregion

        #region AppendJoin Member (Char Separator)

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendJoin<TBuilder>(this TBuilder text, char separator, params object?[] values) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // This overload joins with a single char separator and keeps the same single-lock
                // rule as the string-separator overloads.
                text.buffer.AppendJoinInternal(separator, values);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendJoin<TBuilder>(this TBuilder text, char separator, params ReadOnlySpan<object?> values) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // This is the char-separator span variant; the values are read only during this
                // call.
                text.buffer.AppendJoinInternal(separator, values);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendJoin<TBuilder, T>(this TBuilder text, char separator, IEnumerable<T> values) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // As with the string separator, the enumeration of values happens inside the lock.
                text.buffer.AppendJoinInternal<T>(separator, values);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendJoin<TBuilder>(this TBuilder text, char separator, params string?[] values) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // The char separator is written between items, and the whole join is a single
                // edit.
                text.buffer.AppendJoinInternal(separator, values);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendJoin<TBuilder>(this TBuilder text, char separator, params ReadOnlySpan<string?> values) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // The span of strings is joined with a char separator in one locked call.
                text.buffer.AppendJoinInternal(separator, values);
                return text;
            }
        }
        #endregion

        #region AppendUpper Member

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder AppendUpper<TBuilder>(this TBuilder text, string? value, CultureInfo? culture) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // culture is nullable and passed through. Case conversion and appending are one
                // locked edit.
                text.buffer.AppendUpperInternal(value, culture);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder AppendUpper<TBuilder>(this TBuilder text, ReadOnlySpan<char> value, CultureInfo? culture) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // The span is case-converted and appended while SyncRoot is held.
                text.buffer.AppendUpperInternal(value, culture);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder AppendUpperInvariant<TBuilder>(this TBuilder text, string? value) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // The invariant variant takes no culture, so its result does not depend on any
                // culture setting.
                text.buffer.AppendUpperInvariantInternal(value);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder AppendUpperInvariant<TBuilder>(this TBuilder text, ReadOnlySpan<char> value) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // This is the invariant case conversion of a span, done as one locked edit.
                text.buffer.AppendUpperInvariantInternal(value);
                return text;
            }
        }
        #endregion

        #region AppendLower Member

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder AppendLower<TBuilder>(this TBuilder text, string? value, CultureInfo? culture) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // culture is passed through as given; null handling belongs to
                // AppendLowerInternal.
                text.buffer.AppendLowerInternal(value, culture);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder AppendLower<TBuilder>(this TBuilder text, ReadOnlySpan<char> value, CultureInfo? culture) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // Lower-casing the span and appending it happen under one lock hold.
                text.buffer.AppendLowerInternal(value, culture);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder AppendLowerInvariant<TBuilder>(this TBuilder text, string? value) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // The invariant lower-case variant uses no culture argument.
                text.buffer.AppendLowerInvariantInternal(value);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder AppendLowerInvariant<TBuilder>(this TBuilder text, ReadOnlySpan<char> value) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // Invariant lower-casing of a span is done as a single locked edit.
                text.buffer.AppendLowerInvariantInternal(value);
                return text;
            }
        }
        #endregion

        #region AppendCodePoint, InsertCodePoint

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder AppendCodePoint<TBuilder>(this TBuilder text, int codePoint) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // The buffer holds UTF-16 chars, so a code point above 0xFFFF adds two chars and
                // Length grows by 2. Validation of codePoint happens inside
                // AppendCodePointInternal.
                text.buffer.AppendCodePointInternal(codePoint);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder InsertCodePoint<TBuilder>(this TBuilder text, int index, int codePoint) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // index is a char position, not a code-point count. Inserting a code point above
                // 0xFFFF shifts the following text by two chars.
                text.buffer.InsertCodePointInternal(index, codePoint);
                return text;
            }
        }
        #endregion

        #region ISpanFormattable Equivalent Append/Insert Member

        /// <summary>
        /// [CLSCompliant(false)] is required because sbyte is not a CLS-compliant type. format
        /// defaults to an empty span and provider to null, and both are passed on unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [CLSCompliant(false)]
        public static TBuilder Append<TBuilder>(this TBuilder text, sbyte value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // Formatting and appending happen inside one lock, so the formatted digits are
                // never split by another call.
                text.buffer.AppendInternal(value, format, provider);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, byte value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                text.buffer.AppendInternal(value, format, provider);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, short value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                text.buffer.AppendInternal(value, format, provider);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, int value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                text.buffer.AppendInternal(value, format, provider);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, long value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                text.buffer.AppendInternal(value, format, provider);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, float value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                text.buffer.AppendInternal(value, format, provider);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, double value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // An empty format and a null provider are passed through to AppendInternal
                // unchanged.
                text.buffer.AppendInternal(value, format, provider);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, decimal value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                text.buffer.AppendInternal(value, format, provider);
                return text;
            }
        }

        /// <summary>
        /// ushort is not CLS-compliant, so this overload has to be marked CLSCompliant(false).
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [CLSCompliant(false)]
        public static TBuilder Append<TBuilder>(this TBuilder text, ushort value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                text.buffer.AppendInternal(value, format, provider);
                return text;
            }
        }

        /// <summary>
        /// uint is not CLS-compliant, hence CLSCompliant(false).
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [CLSCompliant(false)]
        public static TBuilder Append<TBuilder>(this TBuilder text, uint value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                text.buffer.AppendInternal(value, format, provider);
                return text;
            }
        }

        /// <summary>
        /// ulong is not CLS-compliant, hence CLSCompliant(false).
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [CLSCompliant(false)]
        public static TBuilder Append<TBuilder>(this TBuilder text, ulong value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                text.buffer.AppendInternal(value, format, provider);
                return text;
            }
        }
        /// <summary>
        /// This is marked CLSCompliant(false) because of the sbyte parameter. index is checked
        /// inside InsertInternal under the lock.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [CLSCompliant(false)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, sbyte value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                text.buffer.InsertInternal(index, value, format, provider);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, byte value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                text.buffer.InsertInternal(index, value, format, provider);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, short value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                text.buffer.InsertInternal(index, value, format, provider);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, int value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // The value is formatted and inserted at index as one locked edit. index is
                // validated inside InsertInternal.
                text.buffer.InsertInternal(index, value, format, provider);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, long value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                text.buffer.InsertInternal(index, value, format, provider);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, float value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                text.buffer.InsertInternal(index, value, format, provider);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, double value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                text.buffer.InsertInternal(index, value, format, provider);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, decimal value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                text.buffer.InsertInternal(index, value, format, provider);
                return text;
            }
        }

        /// <summary>
        /// The ushort parameter makes this overload non-CLS-compliant.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [CLSCompliant(false)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, ushort value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                text.buffer.InsertInternal(index, value, format, provider);
                return text;
            }
        }

        /// <summary>
        /// The uint parameter makes this overload non-CLS-compliant.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [CLSCompliant(false)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, uint value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                text.buffer.InsertInternal(index, value, format, provider);
                return text;
            }
        }

        /// <summary>
        /// The ulong parameter makes this overload non-CLS-compliant.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [CLSCompliant(false)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, ulong value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                text.buffer.InsertInternal(index, value, format, provider);
                return text;
            }
        }
        #endregion

        #region Delete Member

        /// <summary>
        /// Removes the specified range of characters in this instance.
        /// </summary>
        /// <typeparam name="TBuilder">The type of <paramref name="text"/>.</typeparam>
        /// <param name="text">The builder (required).</param>
        /// <param name="startIndex">The zero-based position in this instance where removal begins.</param>
        /// <param name="count">The number of characters to remove.</param>
        /// <returns>A reference to this instance after the delete operation has completed.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="text"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <para><paramref name="startIndex"/> or count is negative.</para>
        /// <para>-or-</para>
        /// <para><paramref name="startIndex"/> is greater than or equal to the length of this instance.</para>
        /// <para>-or-</para>
        /// <para><paramref name="startIndex"/> + <paramref name="count"/> is greater than the length of this instance</para>
        /// </exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Delete<TBuilder>(this TBuilder text, int startIndex, int count) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // startIndex and count are validated by DeleteInternal against the Length read
                // inside the lock, so a concurrent locked edit cannot shrink the buffer between
                // the check and the removal.
                text.buffer.DeleteInternal(startIndex, count);
                return text;
            }
        }

        /// <summary>
        /// Removes the character at the specified position in this instance.
        /// </summary>
        /// <typeparam name="TBuilder">The type of <paramref name="text"/>.</typeparam>
        /// <param name="text">The builder (required).</param>
        /// <param name="index">The position of the character to remove.</param>
        /// <returns>A reference to this instance after the delete operation has completed.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="text"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is
        /// negative or greater than the length of this instance.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder RemoveAt<TBuilder>(this TBuilder text, int index) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // index is checked by RemoveAtInternal. Holding the lock keeps Length fixed
                // between that check and the removal.
                text.buffer.RemoveAtInternal(index);
                return text;
            }
        }

        /// <summary>
        /// Removes the specified range of characters in this instance.
        /// </summary>
        /// <typeparam name="TBuilder">The type of <paramref name="text"/>.</typeparam>
        /// <param name="text">The builder (required).</param>
        /// <param name="startIndex">The zero-based position in this instance where removal begins.</param>
        /// <param name="length">The number of characters to remove.</param>
        /// <returns>A reference to this instance after the delete operation has completed.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="text"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <para><paramref name="startIndex"/> or count is negative.</para>
        /// <para>-or-</para>
        /// <para><paramref name="startIndex"/> is greater than or equal to the length of this instance.</para>
        /// <para>-or-</para>
        /// <para><paramref name="startIndex"/> + <paramref name="length"/> is greater than the length of this instance</para>
        /// </exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Remove<TBuilder>(this TBuilder text,int startIndex, int length) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // startIndex and length are validated inside RemoveInternal while SyncRoot is
                // held.
                text.buffer.RemoveInternal(startIndex, length);
                return text;
            }
        }
        #endregion

        #region Append/Insert/Replace-Specific Class Member

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, char value, int repeatCount) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // repeatCount is passed through. Its validation and the resulting growth of Length
                // come from AppendInternal.
                text.buffer.AppendInternal(value, repeatCount);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder AppendCodePoint<TBuilder>(this TBuilder text, int codePoint, int repeatCount) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // Each repeat of a code point above 0xFFFF adds two chars, so a repeatCount of 3
                // grows Length by 6.
                text.buffer.AppendCodePointInternal(codePoint, repeatCount);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, string? value, int repeatCount) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // The whole repeated insert is one edit, so no other call's text can appear
                // between the copies.
                text.buffer.InsertInternal(index, value, repeatCount);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, ReadOnlySpan<char> value, int repeatCount) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // The span is copied repeatCount times during this call and is not kept
                // afterwards.
                text.buffer.InsertInternal(index, value, repeatCount);
                return text;
            }
        }

        /// <summary>
        /// <b>[Available in J2N only]</b> Inserts the specified <see cref="StringBuilder"/> instance this instance at the
        /// specified character position.
        /// </summary>
        /// <typeparam name="TBuilder">The type of <paramref name="text"/>.</typeparam>
        /// <param name="text">The builder (required).</param>
        /// <param name="index">The position in this instance where <paramref name="value"/> is to be inserted.</param>
        /// <param name="value">The <see cref="StringBuilder"/> value to insert.
        /// If value is <c>null</c>, the method returns this instance unchanged.</param>
        /// <param name="repeatCount">The number of times to repeat <paramref name="value"/>.</param>
        /// <returns>A reference to this instance after the insert operation has completed.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="text"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is
        /// negative or greater than the length of this instance.</exception>
        /// <exception cref="OutOfMemoryException">Out of memory.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, StringBuilder? value, int repeatCount) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // A null value leaves the builder unchanged, as documented. A 2-char value with
                // repeatCount 3 inserts 6 chars. Only this builder's SyncRoot is held while value
                // is read.
                text.buffer.InsertInternal(index, value, repeatCount);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Replace<TBuilder>(this TBuilder text, string oldValue, string? newValue) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // Every occurrence is replaced within a single lock hold, so no other editing call
                // runs between matches.
                text.buffer.ReplaceInternal(oldValue, newValue);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Replace<TBuilder>(this TBuilder text, ReadOnlySpan<char> oldValue, ReadOnlySpan<char> newValue) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // Both spans are read during this call only, and the replacement is one locked
                // edit.
                text.buffer.ReplaceInternal(oldValue, newValue);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Replace<TBuilder>(this TBuilder text, string oldValue, string? newValue, int startIndex, int count) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // startIndex and count limit the search window. They are checked inside
                // ReplaceInternal against the Length seen under the lock.
                text.buffer.ReplaceInternal(oldValue, newValue, startIndex, count);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Replace<TBuilder>(this TBuilder text, ReadOnlySpan<char> oldValue, ReadOnlySpan<char> newValue, int startIndex, int count) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // This is the span variant with a search window, validated inside the lock.
                text.buffer.ReplaceInternal(oldValue, newValue, startIndex, count);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Replace<TBuilder>(this TBuilder text, char oldChar, char newChar) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // All matching chars are swapped in one locked pass.
                text.buffer.ReplaceInternal(oldChar, newChar);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Replace<TBuilder>(this TBuilder text, char oldChar, char newChar, int startIndex, int count) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // Only chars inside the window from startIndex through count are examined. The
                // bounds are checked inside ReplaceInternal.
                text.buffer.ReplaceInternal(oldChar, newChar, startIndex, count);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Replace<TBuilder>(this TBuilder text, int startIndex, int count, string? newValue) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // newValue may be null. The bounds of startIndex and count are checked by
                // ReplaceInternal while the lock is held.
                text.buffer.ReplaceInternal(startIndex, count, newValue);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Replace<TBuilder>(this TBuilder text, int startIndex, int count, ReadOnlySpan<char> newValue) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // newValue is a span, used only while this call runs.
                text.buffer.ReplaceInternal(startIndex, count, newValue);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Replace<TBuilder>(this TBuilder text, int startIndex, int count, StringBuilder? newValue) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // Only this builder's SyncRoot is held. newValue is read without any lock of its
                // own, so callers must not edit it concurrently.
                text.buffer.ReplaceInternal(startIndex, count, newValue);
                return text;
            }
        }
        #endregion

        #region Append/Insert Overloads for each type

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, char value) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                text.buffer.AppendInternal(value);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, char[]? value) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                text.buffer.AppendInternal(value);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, char[] value, int startIndex, int charCount) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // startIndex and charCount refer to positions in value, and are checked inside
                // AppendInternal.
                text.buffer.AppendInternal(value, startIndex, charCount);
                return text;
            }
        }

        /// <summary>
        /// Pointer parameters are not CLS-compliant. value must point to at least valueCount
        /// readable chars for the whole call, because the lock guards only the builder and not that
        /// memory.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [CLSCompliant(false)]
        public unsafe static TBuilder Append<TBuilder>(this TBuilder text, char* value, int valueCount) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // The chars behind value are read while SyncRoot is held. Keeping them alive and
                // unchanged is the caller's duty.
                text.buffer.AppendInternal(value, valueCount);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, string? value) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // A null value is passed on as is, and AppendInternal decides what it appends.
                text.buffer.AppendInternal(value);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, string? value, int startIndex, int count) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // startIndex and count index into value, not into this builder.
                text.buffer.AppendInternal(value, startIndex, count);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, ReadOnlySpan<char> value) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                text.buffer.AppendInternal(value);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, ReadOnlyMemory<char> value) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // The memory's contents are copied into the builder within the locked call.
                text.buffer.AppendInternal(value);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, StringBuilder? value) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // value is read without taking any lock on it, so callers must keep it unchanged
                // while this runs.
                text.buffer.AppendInternal(value);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, StringBuilder? value, int startIndex, int count) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // startIndex and count address chars inside value. Only this builder is locked.
                text.buffer.AppendInternal(value, startIndex, count);
                return text;
            }
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, char value) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                text.buffer.InsertInternal(index, value);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, char[]? value) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // value may be null and is passed on unchanged. index is validated inside
                // InsertInternal.
                text.buffer.InsertInternal(index, value);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, char[]? value, int startIndex, int charCount) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // startIndex and charCount refer to value, while index refers to this builder. All
                // three are checked inside InsertInternal.
                text.buffer.InsertInternal(index, value, startIndex, charCount);
                return text;
            }
        }

        /// <summary>
        /// This is not CLS-compliant because of the pointer. value must stay valid for valueCount
        /// chars until this call returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [CLSCompliant(false)]
        public static unsafe TBuilder Insert<TBuilder>(this TBuilder text, int index, char* value, int valueCount) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // The lock protects only the builder; the memory behind value is not covered by
                // it.
                text.buffer.InsertInternal(index, value, valueCount);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, string? value) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // index is validated against the Length read under the lock.
                text.buffer.InsertInternal(index, value);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, string? value, int startIndex, int count) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // startIndex and count select chars from value, which are then inserted at index
                // as one edit.
                text.buffer.InsertInternal(index, value, startIndex, count);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, ReadOnlySpan<char> value) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // The span is consumed during this call, and the insert is a single locked edit.
                text.buffer.InsertInternal(index, value);
                return text;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, StringBuilder? value) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // Only this builder's SyncRoot is taken. value is read unlocked, so its contents
                // must not change during the call.
                text.buffer.InsertInternal(index, value);
                return text;
            }
        }

        /// <summary>
        /// <b>[Available in J2N only]</b> Inserts a portion of the specified <see cref="StringBuilder"/> instance
        /// into this instance at the specified character position.
        /// </summary>
        /// <typeparam name="TBuilder">The type of <paramref name="text"/>.</typeparam>
        /// <param name="text">The builder (required).</param>
        /// <param name="index">The position in this instance where <paramref name="value"/> is to be inserted.</param>
        /// <param name="value">A <see cref="StringBuilder"/> with the characters to insert. If value is <c>null</c>, the method returns this instance unchanged.</param>
        /// <param name="startIndex">The starting index within value</param>
        /// <param name="count">The number of characters from <paramref name="value"/> to insert</param>
        /// <returns>A reference to this instance after the insert operation has completed.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="text"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <para><paramref name="index"/>, <paramref name="count"/>, or <paramref name="startIndex"/> is negative.</para>
        /// <para>-or-</para>
        /// <para><paramref name="index"/> is greater than the length of this instance.</para></exception>
        /// <exception cref="OutOfMemoryException">Out of memory.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, StringBuilder? value, int startIndex, int count) where TBuilder : SynchronizedTextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            lock (text.SyncRoot)
            {
                // A null value returns this builder unchanged, as documented. value is read
                // without a lock of its own, while this builder's lock is held throughout.
                text.buffer.InsertInternal(index, value, startIndex, count);
                return text;
            }
        }
        #endregion
    }
}
