using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace J2N.Text
{
    /// <summary>
    /// Extensions for the <see cref="TextBuilder"/> class.
    /// </summary>
    public static class TextBuilderExtensions
    {
        /// <summary>
        /// Returns the <see cref="TextBuilder"/> as an <see cref="ICharSequence"/>. Note that
        /// the returned instance shares the buffer of the original instance, so any updates to the instance will also
        /// be observed on the returned instance.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <returns>An <see cref="ICharSequence"/> instance that wraps the buffer of the original instance.</returns>
        public static ICharSequence AsCharSequence(this TextBuilder text)
        {
            // A null builder yields a null buffer here rather than an exception from this method.
            // What the wrapper does with a null buffer is decided by its constructor. The wrapper
            // holds the builder's buffer object itself, so later changes made through the builder
            // are observed through the returned sequence without a new call.
            return new MutableTextBufferCharSequence(text?.buffer);
        }

        /// <summary>
        /// Returns an enumerator over the chunks of the provided <see cref="TextBuilder"/> instance.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <returns>A value type enumerator over the chunks of the text builder.</returns>
        public static TextBuilderChunkEnumerator GetChunks(this TextBuilder text)
        {
            // Unlike AsCharSequence and the AsMemory/AsSpan views, chunk enumeration does not
            // accept a null builder.
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // A fresh enumerator is built on every call, so two calls never share enumeration
            // state.
            return new TextBuilderChunkEnumerator(text.buffer);
        }

        /// <summary>
        /// Appends to this <see cref="TextBuilder"/> the text of <paramref name="value"/> using the <see cref="BooleanFormat.Default"/> format.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="value">The <see cref="bool"/> to append.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, bool value) where TBuilder : TextBuilder
        {
            // The null check comes first because every path below dereferences text.buffer. A null
            // builder therefore reports the text argument before any other argument is looked at.
            // Throwing through ThrowHelper keeps the throw statement out of this inlined body.
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // All work on value, including how true and false are spelled, happens in the buffer.
            // This method adds only the null check and the typed return.
            text.buffer.AppendInternal(value);

            // Debug.Assert runs only in DEBUG builds. It fires when TBuilder was inferred as a
            // base type, for example a TextBuilder-typed variable holding a subclass instance. The
            // method still works in that case, but the chained calls after it see the base type
            // instead of the concrete one. The interpolated message is only formatted when the
            // condition fails.
            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            // The same instance comes back typed as TBuilder, so a derived builder can chain
            // further calls, such as Append(true).Append(1), without casts.
            return text;
        }

        /// <summary>
        /// Appends to this <see cref="TextBuilder"/> the text of <paramref name="value"/> using the format given
        /// by <paramref name="format"/>.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="value">The <see cref="bool"/> to append.</param>
        /// <param name="format">The <see cref="BooleanFormat"/> to use for formatting the <see cref="bool"/> value.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, bool value, BooleanFormat format) where TBuilder : TextBuilder
        {
            // As in every extension here, a null builder fails before format is considered, so a
            // bad format is never reported for a null builder.
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // The format value is passed through untouched. How each BooleanFormat renders true
            // and false is decided by the buffer.
            text.buffer.AppendInternal(value, format);

            // In release builds this assertion is absent, so a base-typed TBuilder goes through
            // silently and only the static type of the return value differs.
            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }


        /// <summary>
        /// Inserts into this <see cref="TextBuilder"/> the text of <paramref name="value"/> using the <see cref="BooleanFormat.Default"/> format.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="index">The position in the <see cref="TextBuilder"/> to begin the insert.</param>
        /// <param name="value">The <see cref="bool"/> to insert.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than <see cref="StringBuilder.Length"/>.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, bool value) where TBuilder : TextBuilder
        {
            // The builder must be checked before index is used, since the insert position is
            // meaningless without a buffer to measure it against.
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // index is not validated here. The range rule in the exception documentation is
            // enforced, if at all, by the buffer's insert.
            text.buffer.InsertInternal(index, value);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Inserts into this <see cref="TextBuilder"/> the text of <paramref name="value"/> using the format given
        /// by <paramref name="format"/>.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="index">The position in the <see cref="TextBuilder"/> to begin the insert.</param>
        /// <param name="value">The <see cref="bool"/> to insert.</param>
        /// <param name="format">The <see cref="BooleanFormat"/> to use for formatting the <see cref="bool"/> value.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than <see cref="StringBuilder.Length"/>.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, bool value, BooleanFormat format) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // index, value and format are handed to the buffer in the same order as the
            // parameters. Keep that order if the buffer signature changes.
            text.buffer.InsertInternal(index, value, format);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends the line terminator string to the text builder.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder AppendLine<TBuilder>(this TBuilder text) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // With no argument beyond the builder, the null check is the only failure this method
            // raises itself. The line terminator that gets appended is chosen by the buffer.
            text.buffer.AppendLineInternal();

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends a copy of the specified string followed by the line terminator string to
        /// the text builder.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="value">The string to append.</param>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder AppendLine<TBuilder>(this TBuilder text, string? value) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // The signature allows a null value, and it is forwarded as it is. How a null string
            // is rendered before the terminator is up to the buffer.
            text.buffer.AppendLineInternal(value);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends a copy of the specified string followed by the line terminator string to
        /// the text builder.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="value">The span of chars to append.</param>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder AppendLine<TBuilder>(this TBuilder text, ReadOnlySpan<char> value) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // A span cannot be null, but an empty span is a valid argument and still goes to the
            // buffer, which appends the terminator.
            text.buffer.AppendLineInternal(value);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        #region AsMemory/AsSpan

        /// <summary>
        /// Creates a <see cref="ReadOnlyMemory{Char}"/> over the portion of the target string from index 0 to
        /// the end of the <see cref="TextBuilder"/>.
        /// </summary>
        /// <param name="text">The instance of <see cref="TextBuilder"/> from which to create the new
        /// linked <see cref="ReadOnlyMemory{Char}"/></param>
        /// <remarks>
        /// Changes to the contents of the <paramref name="text"/> may show unpredictable
        /// behavior when an existing <see cref="ReadOnlyMemory{Char}"/> is linked to it.
        /// Do not use this method to create a <see cref="ReadOnlyMemory{Char}"/> over a <see cref="TextBuilder"/>
        /// that may change. Use <see cref="object.ToString()"/> instead to create a copy of the memory.
        /// <para/>
        /// Do not use this method over a static instance of a <see cref="TextBuilder"/>, as it has
        /// potential for unpredictable behavior if modified after calling this method.
        /// Use the <see cref="StringBuilder"/> class for readonly content that may be modified after memory
        /// is linked to it.
        /// </remarks>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ReadOnlyMemory<char> AsMemory(this TextBuilder? text)
            => text is null
            ? default
            : new ReadOnlyMemory<char>(text.buffer.m_Chars, 0, text.Length);

        /// <summary>
        /// Creates a <see cref="ReadOnlyMemory{Char}"/> over the portion of the target string from
        /// index <paramref name="start"/> to the end of the <see cref="TextBuilder"/>.
        /// </summary>
        /// <param name="text">The instance of <see cref="TextBuilder"/> from which to create the new
        /// linked <see cref="ReadOnlyMemory{Char}"/></param>
        /// <param name="start">The zero-based character index at which to begin this slice.</param>
        /// <remarks>
        /// Changes to the contents of the <paramref name="text"/> may show unpredictable
        /// behavior when an existing <see cref="ReadOnlyMemory{Char}"/> is linked to it.
        /// Do not use this method to create a <see cref="ReadOnlyMemory{Char}"/> over a <see cref="TextBuilder"/>
        /// that may change. Use <see cref="object.ToString()"/> instead to create a copy of the memory.
        /// <para/>
        /// Do not use this method over a static instance of a <see cref="TextBuilder"/>, as it has
        /// potential for unpredictable behavior if modified after calling this method.
        /// Use the <see cref="StringBuilder"/> class for readonly content that may be modified after memory
        /// is linked to it.
        /// </remarks>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="start"/> is negative or greater than the length of this <see cref="TextBuilder"/>.
        /// </exception>
        public static ReadOnlyMemory<char> AsMemory(this TextBuilder? text, int start)
        {
            // A null builder is treated as an empty sequence of length 0. The only valid start is
            // 0, and the result is default, an empty memory with no array behind it.
            if (text is null)
            {
                // Any non-zero start, negative or positive, is out of range against the zero
                // length of a null builder.
                if (start != 0) ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.start);

                return default;
            }
            // The uint cast folds both range tests into one comparison, because a negative start
            // becomes 2147483648 or more and can never be ≤ Length. start equal to Length is
            // allowed and yields an empty memory. Example: Length 5, start 5 passes with a
            // resulting length of 0. Start 6 or -1 throws.
            if ((uint)start > (uint)text.Length) ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.start);

            // The ReadOnlyMemory constructor checks start and length only against the size of the
            // m_Chars array. That array can be longer than Length, so the check above is what
            // keeps characters past the logical end out of the view. Example: Length 5 in a
            // 16-char array with start 2 gives a 3-char memory, not a 14-char one.
            return new ReadOnlyMemory<char>(text.buffer.m_Chars, start, text.Length - start);
        }

        /// <summary>
        /// Creates a <see cref="ReadOnlyMemory{Char}"/> over the portion of the target string from
        /// index <paramref name="start"/> of length <paramref name="length"/>.
        /// </summary>
        /// <param name="text">The instance of <see cref="TextBuilder"/> from which to create the new
        /// linked <see cref="ReadOnlyMemory{Char}"/></param>
        /// <param name="start">The zero-based character index at which to begin this slice.</param>
        /// <param name="length">The length of this slice.</param>
        /// <remarks>
        /// Changes to the contents of the <paramref name="text"/> may show unpredictable
        /// behavior when an existing <see cref="ReadOnlyMemory{Char}"/> is linked to it.
        /// Do not use this method to create a <see cref="ReadOnlyMemory{Char}"/> over a <see cref="TextBuilder"/>
        /// that may change. Use <see cref="object.ToString()"/> instead to create a copy of the memory.
        /// <para/>
        /// Do not use this method over a static instance of a <see cref="TextBuilder"/>, as it has
        /// potential for unpredictable behavior if modified after calling this method.
        /// Use the <see cref="StringBuilder"/> class for readonly content that may be modified after memory
        /// is linked to it.
        /// </remarks>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="start"/> is negative or greater than the length of this <see cref="TextBuilder"/>.
        /// <para/>
        /// -or-
        /// <para/>
        /// <paramref name="length"/> is less than zero or <paramref name="start"/> + <paramref name="length"/> is
        /// greater than the length of this <see cref="TextBuilder"/>.
        /// </exception>
        public static ReadOnlyMemory<char> AsMemory(this TextBuilder? text, int start, int length)
        {
            // A null builder counts as an empty sequence, so only the pair (0, 0) yields a result,
            // the empty default memory.
            if (text is null)
            {
                // Both values must be zero. The exception names start even when only length is
                // non-zero.
                if (start != 0 || length != 0) ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.start);

                return default;
            }

            // IntPtr.Size is fixed for the running process, so every call takes the same branch.
            // Both branches accept exactly the same (start, length) pairs and raise the same
            // exception naming start, even when only length is out of range.
            if (IntPtr.Size == 8)
            {
                // On 64-bit processes both values are widened to ulong before they are added, so
                // the sum cannot wrap. The largest possible sum is 2 × 4294967295, far below the
                // ulong limit. A negative start or length becomes 2147483648 or more after the
                // uint cast, so it fails the same single comparison as an oversized value.
                // Example: Length 10, start 4, length 7 gives 11 > 10 and throws. Start -1 gives
                // 4294967295 + length and throws.
                if ((ulong)(uint)start + (ulong)(uint)length > (uint)text.Length)
                    ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.start);
            }
            else
            {
                // On 32-bit processes the check is split in two so that nothing is added and
                // nothing can overflow. The order of the two tests matters. start is first proven
                // to lie in 0..Length, and only then is Length - start computed, so that
                // difference is never negative. Example: Length 10, start 4, length 7: 4 ≤ 10
                // passes, then 7 > 6 throws. A negative length turns into at least 2147483648 as
                // uint and fails the second test.
                if ((uint)start > (uint)text.Length || (uint)length > (uint)(text.Length - start))
                    ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.start);
            }

            // As with the one-argument overload, the array-size check inside ReadOnlyMemory would
            // accept a slice running into unused capacity. Example: Length 5 in a 16-char array
            // with start 3 and length 10 fits the array but is rejected above. The view holds the
            // m_Chars array reference with the offset and length computed now. Later changes to
            // Length do not resize it.
            return new ReadOnlyMemory<char>(text.buffer.m_Chars, start, length);
        }

        /// <summary>
        /// Creates a <see cref="ReadOnlyMemory{Char}"/> over the portion of the target
        /// <see cref="TextBuilder"/> from the given <see cref="Index"/> (relative to the start
        /// of the <see cref="TextBuilder"/>) to the end of the <see cref="TextBuilder"/>.
        /// </summary>
        /// <param name="text">The instance of <see cref="TextBuilder"/> from which to create the new
        /// linked <see cref="ReadOnlyMemory{Char}"/></param>
        /// <param name="startIndex">The zero-based <see cref="Index"/> at which to begin this slice.</param>
        /// <remarks>
        /// Changes to the contents of the <paramref name="text"/> may show unpredictable
        /// behavior when an existing <see cref="ReadOnlyMemory{Char}"/> is linked to it.
        /// Do not use this method to create a <see cref="ReadOnlyMemory{Char}"/> over a <see cref="TextBuilder"/>
        /// that may change. Use <see cref="object.ToString()"/> instead to create a copy of the memory.
        /// <para/>
        /// Do not use this method over a static instance of a <see cref="TextBuilder"/>, as it has
        /// potential for unpredictable behavior if modified after calling this method.
        /// Use the <see cref="StringBuilder"/> class for readonly content that may be modified after memory
        /// is linked to it.
        /// </remarks>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="startIndex"/> is refers to a position that is not
        /// within the bounds of the <see cref="TextBuilder"/>.
        /// </exception>
        public static ReadOnlyMemory<char> AsMemory(this TextBuilder? text, Index startIndex)
        {
            // A null builder yields default only for Index.Start. Every other index is refused
            // before any offset is computed.
            if (text is null)
            {
                if (!startIndex.Equals(Index.Start)) ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

                return default;
            }

            // GetOffset only resolves the index against the current Length and validates nothing.
            // With Length 5, ^2 gives 3, ^7 gives -2, and a from-start 7 stays 7. The check on the
            // next line has to catch every bad result.
            int actualIndex = startIndex.GetOffset(text.Length);
            // The uint cast rejects a negative offset, which comes from a from-end index larger
            // than Length, and an offset past Length in one test. An offset equal to Length is
            // accepted and gives an empty memory. Example: Length 5 with ^7 gives -2, which is
            // 4294967294 as uint, so it throws.
            if ((uint)actualIndex > (uint)text.Length) ThrowHelper.ThrowArgumentOutOfRangeException();

            // After the check, Length - actualIndex is in 0..Length. With Length 5 and ^2, the
            // memory starts at offset 3 and holds 2 chars.
            return new ReadOnlyMemory<char>(text.buffer.m_Chars, actualIndex, text.Length - actualIndex);
        }

        /// <summary>
        /// Creates a <see cref="ReadOnlyMemory{Char}"/> over the portion of the target
        /// <see cref="TextBuilder"/> from the given <see cref="Index"/> (relative to the start of the <see cref="TextBuilder"/>)
        /// over the length given by the value of <paramref name="range"/>.
        /// </summary>
        /// <param name="text">The instance of <see cref="TextBuilder"/> from which to create the new
        /// linked <see cref="ReadOnlyMemory{Char}"/>></param>
        /// <param name="range">The <see cref="ValueTuple{Int32,Int32}.Item1"/> (offset) and <see cref="ValueTuple{Int32,Int32}.Item2"/>
        /// (length) of this slice of the <see cref="TextBuilder"/>.</param>
        /// <remarks>
        /// Changes to the contents of the <paramref name="text"/> may show unpredictable
        /// behavior when an existing <see cref="ReadOnlyMemory{Char}"/> is linked to it.
        /// Do not use this method to create a <see cref="ReadOnlyMemory{Char}"/> over a <see cref="TextBuilder"/>
        /// that may change. Use <see cref="object.ToString()"/> instead to create a copy of the memory.
        /// <para/>
        /// Do not use this method over a static instance of a <see cref="TextBuilder"/>, as it has
        /// potential for unpredictable behavior if modified after calling this method.
        /// Use the <see cref="StringBuilder"/> class for readonly content that may be modified after memory
        /// is linked to it.
        /// </remarks>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The beginning or end index of the range are not
        /// within the bounds of the <see cref="TextBuilder"/>.
        /// </exception>
        public static ReadOnlyMemory<char> AsMemory(this TextBuilder? text, Range range)
        {
            // Declared ahead and filled by tuple deconstruction after the null branch, so the null
            // path never calls GetOffsetAndLength with a length it does not have.
            int offset;
            int length;

            // A null builder is accepted only for a range whose two ends both equal Index.Start,
            // and then the empty default memory is returned.
            if (text is null)
            {
                if (!range.Start.Equals(Index.Start) || !range.End.Equals(Index.Start)) ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

                return default;
            }

            (offset, length) = range.GetOffsetAndLength(text.Length);

            // Range.GetOffsetAndLength already throws ArgumentOutOfRangeException when the end
            // lies past Length or before the start. That makes the returned pair safe to hand to
            // ReadOnlyMemory without a separate check. Example: Length 10 and 2..^3 gives offset
            // 2, length 5. The range 8..3 throws.
            return new ReadOnlyMemory<char>(text.buffer.m_Chars, offset, length);
        }

        /// <summary>
        /// Creates a <see cref="ReadOnlySpan{Char}"/> over the whole contents of the target
        /// <see cref="TextBuilder"/>.
        /// </summary>
        /// <param name="text">The instance of <see cref="TextBuilder"/> from which to create the new
        /// linked <see cref="ReadOnlySpan{Char}"/></param>
        /// <remarks>
        /// Changes to the contents of the <paramref name="text"/> may show unpredictable
        /// behavior when an existing <see cref="ReadOnlyMemory{Char}"/> is linked to it.
        /// Do not use this method to create a <see cref="ReadOnlyMemory{Char}"/> over a <see cref="TextBuilder"/>
        /// that may change. Use <see cref="object.ToString()"/> instead to create a copy of the memory.
        /// <para/>
        /// Do not use this method over a static instance of a <see cref="TextBuilder"/>, as it has
        /// potential for unpredictable behavior if modified after calling this method.
        /// Use the <see cref="StringBuilder"/> class for readonly content that may be modified after memory
        /// is linked to it.
        /// </remarks>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ReadOnlySpan<char> AsSpan(this TextBuilder? text)
            => text is null
            ? default
            : MemoryMarshal.CreateReadOnlySpan(ref MemoryMarshal.GetArrayDataReference(text.buffer.m_Chars), text.Length);

        /// <summary>
        /// Creates a <see cref="ReadOnlySpan{Char}"/> over the portion of the target
        /// <see cref="TextBuilder"/> from the given <paramref name="start"/> (relative to the start of the <see cref="TextBuilder"/>)
        /// to the end of the <see cref="TextBuilder"/>.
        /// </summary>
        /// <param name="text">The instance of <see cref="TextBuilder"/> from which to create the new
        /// linked <see cref="ReadOnlyMemory{Char}"/></param>
        /// <param name="start">The zero-based character index at which to begin this slice.</param>
        /// <remarks>
        /// Changes to the contents of the <paramref name="text"/> may show unpredictable
        /// behavior when an existing <see cref="ReadOnlyMemory{Char}"/> is linked to it.
        /// Do not use this method to create a <see cref="ReadOnlyMemory{Char}"/> over a <see cref="TextBuilder"/>
        /// that may change. Use <see cref="object.ToString()"/> instead to create a copy of the memory.
        /// <para/>
        /// Do not use this method over a static instance of a <see cref="TextBuilder"/>, as it has
        /// potential for unpredictable behavior if modified after calling this method.
        /// Use the <see cref="StringBuilder"/> class for readonly content that may be modified after memory
        /// is linked to it.
        /// </remarks>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The beginning index of the range is not
        /// within the bounds of the <see cref="TextBuilder"/>.
        /// </exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ReadOnlySpan<char> AsSpan(this TextBuilder? text, int start)
        {
            // Mirrors AsMemory(int): a null builder is an empty sequence, so start 0 gives the
            // default span and anything else throws.
            if (text is null)
            {
                if (start != 0) ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.start);

                return default;
            }

            // Same single unsigned comparison as in AsMemory(int): it rejects start < 0 and start
            // > Length together, and lets start == Length through to produce an empty span.
            if ((uint)start > (uint)text.Length) ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.start);

            // CreateReadOnlySpan does no bounds checking of its own, so the test above is the only
            // guard, and reading past Length would go unnoticed. The span also relies on Length
            // never exceeding the size of m_Chars. Unsafe.Add moves the reference forward by start
            // chars. The (nint)(uint) cast widens start without sign extension, which is correct
            // because start is known to be non-negative here. Example: Length 8, start 3 gives a
            // 5-char span beginning at m_Chars[3]. Start 8 gives an empty span whose reference is
            // never read.
            return MemoryMarshal.CreateReadOnlySpan(ref Unsafe.Add(ref MemoryMarshal.GetArrayDataReference(text.buffer.m_Chars), (nint)(uint)start), text.Length - start);
        }

        /// <summary>
        /// Creates a <see cref="ReadOnlySpan{Char}"/> over the portion of the target
        /// <see cref="TextBuilder"/> from the given <paramref name="start"/> (relative to the start of the <see cref="TextBuilder"/>)
        /// over the length given by <paramref name="length"/>.
        /// </summary>
        /// <param name="text">The instance of <see cref="TextBuilder"/> from which to create the new
        /// linked <see cref="ReadOnlyMemory{Char}"/></param>
        /// <param name="start">The zero-based character index at which to begin this slice.</param>
        /// <param name="length">The length of this slice.</param>
        /// <remarks>
        /// Changes to the contents of the <paramref name="text"/> may show unpredictable
        /// behavior when an existing <see cref="ReadOnlyMemory{Char}"/> is linked to it.
        /// Do not use this method to create a <see cref="ReadOnlyMemory{Char}"/> over a <see cref="TextBuilder"/>
        /// that may change. Use <see cref="object.ToString()"/> instead to create a copy of the memory.
        /// <para/>
        /// Do not use this method over a static instance of a <see cref="TextBuilder"/>, as it has
        /// potential for unpredictable behavior if modified after calling this method.
        /// Use the <see cref="StringBuilder"/> class for readonly content that may be modified after memory
        /// is linked to it.
        /// </remarks>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="start"/> is negative or greater than the length of this <see cref="TextBuilder"/>.
        /// <para/>
        /// -or-
        /// <para/>
        /// <paramref name="length"/> is less than zero or <paramref name="start"/> + <paramref name="length"/> is
        /// greater than the length of this <see cref="TextBuilder"/>.
        /// </exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ReadOnlySpan<char> AsSpan(this TextBuilder? text, int start, int length)
        {
            // A null builder gives the default empty span only for start 0 and length 0. The
            // exception names start even if only length is wrong.
            if (text is null)
            {
                if (start != 0 || length != 0) ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.start);

                return default;
            }

            // Same platform split as in AsMemory(int, int); the two branches accept the same
            // pairs. The 64-bit form needs one comparison because the ulong sum cannot wrap.
            if (IntPtr.Size == 8)
            {
                // Widening to ulong before adding means start 2147483647 with length 2147483647
                // sums to 4294967294 rather than wrapping. That still exceeds any Length, so it
                // throws.
                if ((ulong)(uint)start + (ulong)(uint)length > (uint)text.Length)
                    ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.start);
            }
            else
            {
                // start must be checked before Length - start is computed, so the difference can
                // never be negative. Example: Length 6 with start 7 fails the first test and never
                // reaches the subtraction.
                if ((uint)start > (uint)text.Length || (uint)length > (uint)(text.Length - start))
                    ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.start);
            }

            // Only the checks above stand between the caller's numbers and raw memory;
            // CreateReadOnlySpan trusts start and length as given. If either check is loosened, an
            // out-of-range pair silently exposes characters beyond Length or beyond the array.
            // Example: Length 8, start 2, length 4 covers m_Chars[2] through m_Chars[5].
            return MemoryMarshal.CreateReadOnlySpan(ref Unsafe.Add(ref MemoryMarshal.GetArrayDataReference(text.buffer.m_Chars), (nint)(uint)start), length);
        }

        /// <summary>
        /// Creates a <see cref="ReadOnlySpan{Char}"/> over the portion of the target
        /// <see cref="TextBuilder"/> from the given <see cref="Index"/> (relative to the start of the <see cref="TextBuilder"/>)
        /// to the end of the <see cref="TextBuilder"/>.
        /// </summary>
        /// <param name="text">The instance of <see cref="TextBuilder"/> from which to create the new
        /// linked <see cref="ReadOnlyMemory{Char}"/></param>
        /// <param name="startIndex">The zero-based <see cref="Index"/> at which to begin this slice.</param>
        /// <remarks>
        /// Changes to the contents of the <paramref name="text"/> may show unpredictable
        /// behavior when an existing <see cref="ReadOnlyMemory{Char}"/> is linked to it.
        /// Do not use this method to create a <see cref="ReadOnlyMemory{Char}"/> over a <see cref="TextBuilder"/>
        /// that may change. Use <see cref="object.ToString()"/> instead to create a copy of the memory.
        /// <para/>
        /// Do not use this method over a static instance of a <see cref="TextBuilder"/>, as it has
        /// potential for unpredictable behavior if modified after calling this method.
        /// Use the <see cref="StringBuilder"/> class for readonly content that may be modified after memory
        /// is linked to it.
        /// </remarks>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="startIndex"/> is not within the bounds of the <see cref="TextBuilder"/>.
        /// </exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ReadOnlySpan<char> AsSpan(this TextBuilder? text, Index startIndex)
        {
            // A null builder yields the default span only for Index.Start, and any other index
            // throws ArgumentOutOfRangeException naming startIndex.
            if (text is null)
            {
                if (!startIndex.Equals(Index.Start)) ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.startIndex);

                return default;
            }

            // A from-end index is measured from the current Length, not from the array size. With
            // Length 6 and an m_Chars array of 32, ^1 gives 5, not 31.
            int actualIndex = startIndex.GetOffset(text.Length);
            // The single unsigned test covers both a from-end index that reaches before position 0
            // and a from-start index past Length. The exception names startIndex.
            if ((uint)actualIndex > (uint)text.Length) ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.startIndex);

            // The bounds test above is the only guard before the unchecked span creation.
            // actualIndex is non-negative here, so the (nint)(uint) widening cannot turn it into a
            // huge native offset. Example: Length 6 with ^4 gives offset 2 and 4 chars.
            return MemoryMarshal.CreateReadOnlySpan(ref Unsafe.Add(ref MemoryMarshal.GetArrayDataReference(text.buffer.m_Chars), (nint)(uint)actualIndex), text.Length - actualIndex);
        }

        /// <summary>
        /// Creates a <see cref="ReadOnlySpan{Char}"/> over the portion of the target
        /// <see cref="TextBuilder"/> from the given <see cref="Index"/> (relative to the start of the <see cref="TextBuilder"/>)
        /// over the length given by the value of <paramref name="range"/>.
        /// </summary>
        /// <param name="text">The instance of <see cref="TextBuilder"/> from which to create the new
        /// linked <see cref="ReadOnlyMemory{Char}"/></param>
        /// <param name="range">The <see cref="ValueTuple{Int32,Int32}.Item1"/> (offset) and <see cref="ValueTuple{Int32,Int32}.Item2"/>
        /// (length) of this slice of the <see cref="TextBuilder"/>.</param>
        /// <remarks>
        /// Changes to the contents of the <paramref name="text"/> may show unpredictable
        /// behavior when an existing <see cref="ReadOnlyMemory{Char}"/> is linked to it.
        /// Do not use this method to create a <see cref="ReadOnlyMemory{Char}"/> over a <see cref="TextBuilder"/>
        /// that may change. Use <see cref="object.ToString()"/> instead to create a copy of the memory.
        /// <para/>
        /// Do not use this method over a static instance of a <see cref="TextBuilder"/>, as it has
        /// potential for unpredictable behavior if modified after calling this method.
        /// Use the <see cref="StringBuilder"/> class for readonly content that may be modified after memory
        /// is linked to it.
        /// </remarks>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The beginning or end index of the range are not
        /// within the bounds of the <see cref="TextBuilder"/>.
        /// </exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ReadOnlySpan<char> AsSpan(this TextBuilder? text, Range range)
        {
            // Declared before the null branch, so a null builder returns early without resolving
            // the range against any length.
            int offset;
            int length;

            // A null builder is accepted only for a range whose start and end both equal
            // Index.Start. The range is never resolved against a length in that case.
            if (text is null)
            {
                if (!range.Start.Equals(Index.Start) || !range.End.Equals(Index.Start)) ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

                return default;
            }

            (offset, length) = range.GetOffsetAndLength(text.Length);

            // offset and length come from GetOffsetAndLength, which has already verified offset +
            // length ≤ Length. That verification is what makes the unchecked span creation stay
            // inside the logical contents. Example: Length 10 and ^4.. gives offset 6, length 4.
            return MemoryMarshal.CreateReadOnlySpan(ref Unsafe.Add(ref MemoryMarshal.GetArrayDataReference(text.buffer.m_Chars), (nint)(uint)offset), length);
        }
        #endregion AsMemory/AsSpan

        #region Clear

        /// <summary>
        /// Clears the contents of this <see cref="TextBuilder"/>.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Clear<TBuilder>(this TBuilder text) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // The buffer field of the builder is not reassigned here. The clear acts on the
            // existing buffer object, the same object an AsCharSequence wrapper holds, so the
            // wrapper observes the cleared state.
            text.buffer.ClearInternal();

            // A Clear chained on a base-typed variable still clears the concrete instance. Only
            // the static type of the result is affected by this assertion.
            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        #endregion Clear

        #region InsertFromSelf

        /// <summary>
        /// Inserts into this <see cref="TextBuilder"/> the text from a part of this <see cref="TextBuilder"/>.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="index">The position in the <see cref="TextBuilder"/> to begin the insert.</param>
        /// <param name="range">The <see cref="ValueTuple{Int32,Int32}.Item1"/> (offset)
        /// and <see cref="ValueTuple{Int32,Int32}.Item2"/> (length) of the range of this
        /// <see cref="TextBuilder"/> to insert from.</param>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than <see cref="StringBuilder.Length"/>.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder InsertFromSelf<TBuilder>(this TBuilder text, int index, Range range)
            where TBuilder : TextBuilder
        {
            // Source and target are the same builder, so a single null check covers both.
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // Both index and range are positions in the builder's current contents. The range is
            // not resolved here, so a from-end part such as ^2 is measured by the buffer against
            // the length at that time.
            text.buffer.InsertFromSelfInternal(index, range);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Inserts into this <see cref="TextBuilder"/> the text from a part of this <see cref="TextBuilder"/>.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="index">The position in the <see cref="TextBuilder"/> to begin the insert.</param>
        /// <param name="startIndex">The index to start in this <see cref="TextBuilder"/>.</param>
        /// <param name="count">The number of characters to copy from this <see cref="TextBuilder"/>.</param>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than <see cref="StringBuilder.Length"/>.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="startIndex"/> + <paramref name="count"/> is greater than the value of <see cref="StringBuilder.Length"/>.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="startIndex"/> is less than zero.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="count"/> is less than zero or greater than <see cref="StringBuilder.Length"/> - <paramref name="startIndex"/>.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder InsertFromSelf<TBuilder>(this TBuilder text, int index, int startIndex, int count) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // startIndex and count describe the source text inside this builder, and index
            // describes the target. All three are passed unchecked to the buffer.
            text.buffer.InsertFromSelfInternal(index, startIndex, count);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        #endregion InsertFromSelf

        #region Reverse

        /// <summary>
        /// Reverses the sequential order of the characters in current instance.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Reverse<TBuilder>(this TBuilder text) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // This method has no arguments to check. An empty builder is still passed to the
            // buffer, and the call returns the same instance.
            text.buffer.ReverseInternal();

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        #endregion Reverse

        #region AppendFormat

        /// <summary>
        /// Appends a copy of the specified <see cref="string"/> object followed by
        /// a format item to the current <see cref="TextBuilder"/>. A parameter specifies
        /// the object to format and providing culture-specific formatting information.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="format">The formatting pattern.</param>
        /// <param name="arg0">An object that contains the value to format.</param>
        /// <returns>An object whose type matches the invoking type, containing the
        /// appended text.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendFormat<TBuilder>(this TBuilder text, [StringSyntax("CompositeFormat")] string format, object? arg0) where TBuilder : TextBuilder
        {
            // A null builder is reported before format is parsed, so a malformed format string is
            // never diagnosed for a null builder.
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // The AppendFormat overloads are internal, so only code in this assembly can reach
            // them. The StringSyntax tag on format only drives editor and analyzer checks of the
            // placeholders and adds no runtime validation.
            text.buffer.AppendFormatInternal(format, arg0);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends a copy of the specified <see cref="string"/> object followed by
        /// a format item to the current <see cref="TextBuilder"/>. A parameter specifies
        /// the object to format and providing culture-specific formatting information.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="format">The formatting pattern.</param>
        /// <param name="arg0">An object that contains the first value to format.</param>
        /// <param name="arg1">An object that contains the second value to format.</param>
        /// <returns>An object whose type matches the invoking type, containing the
        /// appended text.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendFormat<TBuilder>(this TBuilder text, [StringSyntax("CompositeFormat")] string format, object? arg0, object? arg1) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // Two loose arguments bind here rather than to a params overload, because a
            // fixed-arity candidate beats an expanded params form in C# overload resolution.
            text.buffer.AppendFormatInternal(format, arg0, arg1);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends a copy of the specified <see cref="string"/> object followed by
        /// a format item to the current <see cref="TextBuilder"/>. A parameter specifies
        /// the object to format and providing culture-specific formatting information.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="format">The formatting pattern.</param>
        /// <param name="arg0">An object that contains the first value to format.</param>
        /// <param name="arg1">An object that contains the second value to format.</param>
        /// <param name="arg2">An object that contains the third value to format.</param>
        /// <returns>An object whose type matches the invoking type, containing the
        /// appended text.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendFormat<TBuilder>(this TBuilder text, [StringSyntax("CompositeFormat")] string format, object? arg0, object? arg1, object? arg2) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // Three arguments is the largest fixed arity, and four or more go to a params
            // overload.
            text.buffer.AppendFormatInternal(format, arg0, arg1, arg2);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends a copy of the specified <see cref="string"/> object followed by
        /// a format item to the current <see cref="TextBuilder"/>. A parameter specifies
        /// the object to format and providing culture-specific formatting information.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="format">The formatting pattern.</param>
        /// <param name="args">A <see cref="T:object[]"/> containing one or more objects to format.</param>
        /// <returns>An object whose type matches the invoking type, containing the
        /// appended text.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendFormat<TBuilder>(this TBuilder text, [StringSyntax("CompositeFormat")] string format, params object?[] args) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // args is forwarded as the array object, so a null array reference reaches the buffer
            // unchanged.
            text.buffer.AppendFormatInternal(format, args);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends a copy of the specified <see cref="string"/> object followed by
        /// a format item to the current <see cref="TextBuilder"/>. A parameter specifies
        /// the object to format and providing culture-specific formatting information.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="format">The formatting pattern.</param>
        /// <param name="args">A <see cref="ReadOnlySpan{Object}">span slice</see> containing one or more objects to format.</param>
        /// <returns>An object whose type matches the invoking type, containing the
        /// appended text.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendFormat<TBuilder>(this TBuilder text, [StringSyntax("CompositeFormat")] string format, params ReadOnlySpan<object?> args) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // When both params object?[] and params ReadOnlySpan<object?> overloads exist, C#
            // prefers the span form for an expanded argument list. Four or more loose arguments
            // therefore land here rather than on the array overload.
            text.buffer.AppendFormatInternal(format, args);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends a copy of the specified <see cref="string"/> object followed by
        /// a format item to the current <see cref="TextBuilder"/>. A parameter specifies
        /// the object to format and providing culture-specific formatting information.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="provider">An object that supplies culture-specific formatting information.</param>
        /// <param name="format">The formatting pattern.</param>
        /// <param name="arg0">An object that contains the value to format.</param>
        /// <returns>An object whose type matches the invoking type, containing the
        /// appended text.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendFormat<TBuilder>(this TBuilder text, IFormatProvider? provider, [StringSyntax("CompositeFormat")] string format, object? arg0) where TBuilder : TextBuilder
        {
            // In the provider overloads, provider comes before format, unlike the plain overloads
            // where format is first. Keep that ordering when adding more overloads.
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // provider may be null and is forwarded unchanged. What a null provider means for
            // formatting is left to the buffer.
            text.buffer.AppendFormatInternal(provider, format, arg0);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends a copy of the specified <see cref="string"/> object followed by
        /// a format item to the current <see cref="TextBuilder"/>. A parameter specifies
        /// the object to format and providing culture-specific formatting information.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="provider">An object that supplies culture-specific formatting information.</param>
        /// <param name="format">The formatting pattern.</param>
        /// <param name="arg0">An object that contains the first value to format.</param>
        /// <param name="arg1">An object that contains the second value to format.</param>
        /// <returns>An object whose type matches the invoking type, containing the
        /// appended text.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendFormat<TBuilder>(this TBuilder text, IFormatProvider? provider, [StringSyntax("CompositeFormat")] string format, object? arg0, object? arg1) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // Same ordering as the other provider overloads: provider, then format, then the
            // arguments in order.
            text.buffer.AppendFormatInternal(provider, format, arg0, arg1);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends a copy of the specified <see cref="string"/> object followed by
        /// a format item to the current <see cref="TextBuilder"/>. A parameter specifies
        /// the object to format and providing culture-specific formatting information.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="provider">An object that supplies culture-specific formatting information.</param>
        /// <param name="format">The formatting pattern.</param>
        /// <param name="arg0">An object that contains the first value to format.</param>
        /// <param name="arg1">An object that contains the second value to format.</param>
        /// <param name="arg2">An object that contains the third value to format.</param>
        /// <returns>An object whose type matches the invoking type, containing the
        /// appended text.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendFormat<TBuilder>(this TBuilder text, IFormatProvider? provider, [StringSyntax("CompositeFormat")] string format, object? arg0, object? arg1, object? arg2) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // With a provider, three loose arguments still bind to this fixed-arity overload
            // before any params form is considered.
            text.buffer.AppendFormatInternal(provider, format, arg0, arg1, arg2);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends a copy of the specified <see cref="string"/> object followed by
        /// a format item to the current <see cref="TextBuilder"/>. A parameter specifies
        /// the object to format and providing culture-specific formatting information.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="provider">An object that supplies culture-specific formatting information.</param>
        /// <param name="format">The formatting pattern.</param>
        /// <param name="args">A <see cref="T:object[]"/> containing one or more objects to format.</param>
        /// <returns>An object whose type matches the invoking type, containing the
        /// appended text.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendFormat<TBuilder>(this TBuilder text, IFormatProvider? provider, [StringSyntax("CompositeFormat")] string format, params object?[] args) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // The args array may be null or may contain null elements. Both are forwarded as they
            // are.
            text.buffer.AppendFormatInternal(provider, format, args);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends a copy of the specified <see cref="string"/> object followed by
        /// a format item to the current <see cref="TextBuilder"/>. A parameter specifies
        /// the object to format and providing culture-specific formatting information.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="provider">An object that supplies culture-specific formatting information.</param>
        /// <param name="format">The formatting pattern.</param>
        /// <param name="args">A <see cref="ReadOnlySpan{Object}">span slice</see> containing one or more objects to format.</param>
        /// <returns>An object whose type matches the invoking type, containing the
        /// appended text.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendFormat<TBuilder>(this TBuilder text, IFormatProvider? provider, [StringSyntax("CompositeFormat")] string format, params ReadOnlySpan<object?> args) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // With a provider present, the span-based params form is the one chosen for four or
            // more loose arguments.
            text.buffer.AppendFormatInternal(provider, format, args);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        #endregion AppendFormat

        #region AppendJoin

        /// <summary>
        /// Appends all of the <paramref name="values"/> formatted using the <see cref="CultureInfo.CurrentCulture">current culture</see>,
        /// putting the specified separator <see cref="string"/> after each value except for the last one.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="separator">The separator to include between the <paramref name="values"/>.</param>
        /// <param name="values">The values to place between the separators.</param>
        /// <returns>
        /// An object whose type matches the invoking type with <paramref name="values"/> joined by the separator <see cref="string"/>.
        /// </returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendJoin<TBuilder>(this TBuilder text, string? separator, params object?[] values) where TBuilder : TextBuilder
        {
            // The null check on text comes before values is touched, so a null builder is reported
            // even when values is also null.
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // separator may be null, and values is forwarded as the array object. Whether a null
            // separator counts as empty is left to the buffer.
            text.buffer.AppendJoinInternal(separator, values);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends all of the <paramref name="values"/> formatted using the <see cref="CultureInfo.CurrentCulture">current culture</see>,
        /// putting the specified separator <see cref="string"/> after each value except for the last one.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="separator">The separator to include between the <paramref name="values"/>.</param>
        /// <param name="values">The values to place between the separators.</param>
        /// <returns>
        /// An object whose type matches the invoking type with <paramref name="values"/> joined by the separator <see cref="string"/>.
        /// </returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendJoin<TBuilder>(this TBuilder text, string? separator, params ReadOnlySpan<object?> values) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // For loose arguments, C# prefers this span-based params overload over the object?[]
            // one with the same separator type.
            text.buffer.AppendJoinInternal(separator, values);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends all of the <paramref name="values"/> formatted using the <see cref="CultureInfo.CurrentCulture">current culture</see>,
        /// putting the specified separator <see cref="string"/> after each value except for the last one.
        /// </summary>
        /// <typeparam name="T">The type of values to include in the list.</typeparam>
        /// <param name="text">The text builder instance.</param>
        /// <param name="separator">The separator to include between the <paramref name="values"/>.</param>
        /// <param name="values">The values to place between the separators.</param>
        /// <returns>
        /// An object whose type matches the invoking type with values joined by the separator <see cref="string"/>.
        /// </returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendJoin<TBuilder, T>(this TBuilder text, string? separator, IEnumerable<T?> values) where TBuilder : TextBuilder
        {
            // Both type arguments are inferred at the call site: TBuilder from the builder and T
            // from the element type of values.
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // T is passed explicitly because the buffer method's generic argument is the element
            // type, not TBuilder. The sequence is not enumerated here, so a lazy sequence first
            // runs inside the buffer call, and any exception it throws surfaces from there.
            text.buffer.AppendJoinInternal<T>(separator, values);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends all of the <paramref name="values"/> formatted using the <see cref="CultureInfo.CurrentCulture">current culture</see>,
        /// putting the specified separator <see cref="string"/> after each value except for the last one.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="separator">The separator to include between the <paramref name="values"/>.</param>
        /// <param name="values">The values to place between the separators.</param>
        /// <returns>
        /// An object whose type matches the invoking type with <paramref name="values"/> joined by the separator <see cref="string"/>.
        /// </returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendJoin<TBuilder>(this TBuilder text, string? separator, params string?[] values) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // A string array with the string separator binds here instead of to the object?[]
            // overload, because string?[] is the more specific parameter type.
            text.buffer.AppendJoinInternal(separator, values);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends all of the <paramref name="values"/> formatted using the <see cref="CultureInfo.CurrentCulture">current culture</see>,
        /// putting the specified separator <see cref="string"/> after each value except for the last one.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="separator">The separator to include between the <paramref name="values"/>.</param>
        /// <param name="values">The values to place between the separators.</param>
        /// <returns>
        /// An object whose type matches the invoking type with <paramref name="values"/> joined by the separator <see cref="string"/>.
        /// </returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendJoin<TBuilder>(this TBuilder text, string? separator, params ReadOnlySpan<string?> values) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // A string-typed argument list prefers this span overload over the string?[] array
            // form.
            text.buffer.AppendJoinInternal(separator, values);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends all of the <paramref name="values"/> formatted using the <see cref="CultureInfo.CurrentCulture">current culture</see>,
        /// putting the specified separator <see cref="char"/> after each value except for the last one.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="separator">The separator to include between the <paramref name="values"/>.</param>
        /// <param name="values">The values to place between the separators.</param>
        /// <returns>
        /// An object whose type matches the invoking type with <paramref name="values"/> joined by the separator <see cref="char"/>.
        /// </returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendJoin<TBuilder>(this TBuilder text, char separator, params object?[] values) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // A char separator selects this family. A one-char string as the separator goes to the
            // string overloads instead, even though the output could read the same.
            text.buffer.AppendJoinInternal(separator, values);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends all of the <paramref name="values"/> formatted using the <see cref="CultureInfo.CurrentCulture">current culture</see>,
        /// putting the specified separator <see cref="char"/> after each value except for the last one.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="separator">The separator to include between the <paramref name="values"/>.</param>
        /// <param name="values">The values to place between the separators.</param>
        /// <returns>
        /// An object whose type matches the invoking type with <paramref name="values"/> joined by the separator <see cref="char"/>.
        /// </returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendJoin<TBuilder>(this TBuilder text, char separator, params ReadOnlySpan<object?> values) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // The char separator and object arguments take the span-based params form when called
            // with loose arguments.
            text.buffer.AppendJoinInternal(separator, values);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends all of the <paramref name="values"/> formatted using the <see cref="CultureInfo.CurrentCulture">current culture</see>,
        /// putting the specified separator <see cref="char"/> after each value except for the last one.
        /// </summary>
        /// <typeparam name="T">The type of values to include in the list.</typeparam>
        /// <param name="text">The text builder instance.</param>
        /// <param name="separator">The separator to include between the <paramref name="values"/>.</param>
        /// <param name="values">The values to place between the separators.</param>
        /// <returns>
        /// An object whose type matches the invoking type with values joined by the separator <see cref="char"/>.
        /// </returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendJoin<TBuilder, T>(this TBuilder text, char separator, IEnumerable<T?> values) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // Like the string-separator variant, the sequence is handed over unenumerated, and T
            // is supplied explicitly.
            text.buffer.AppendJoinInternal<T>(separator, values);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends all of the <paramref name="values"/> formatted using the <see cref="CultureInfo.CurrentCulture">current culture</see>,
        /// putting the specified separator <see cref="char"/> after each value except for the last one.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="separator">The separator to include between the <paramref name="values"/>.</param>
        /// <param name="values">The values to place between the separators.</param>
        /// <returns>
        /// An object whose type matches the invoking type with <paramref name="values"/> joined by the separator <see cref="char"/>.
        /// </returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendJoin<TBuilder>(this TBuilder text, char separator, params string?[] values) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // char separator and string?[] values, chosen over object?[] for string arrays.
            text.buffer.AppendJoinInternal(separator, values);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends all of the <paramref name="values"/> formatted using the <see cref="CultureInfo.CurrentCulture">current culture</see>,
        /// putting the specified separator <see cref="char"/> after each value except for the last one.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="separator">The separator to include between the <paramref name="values"/>.</param>
        /// <param name="values">The values to place between the separators.</param>
        /// <returns>
        /// An object whose type matches the invoking type with <paramref name="values"/> joined by the separator <see cref="char"/>.
        /// </returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static TBuilder AppendJoin<TBuilder>(this TBuilder text, char separator, params ReadOnlySpan<string?> values) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // This is the span form preferred for loose string arguments with a char separator.
            text.buffer.AppendJoinInternal(separator, values);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }
        #endregion AppendJoin

        #region AppendUpper

        /// <summary>
        /// Appends the <paramref name="value"/> as upper-case text using the casing conventions of the specified <paramref name="culture"/>.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="value">The text to append, as upper-case.</param>
        /// <param name="culture">An object that supplies culture-specific casing rules.</param>
        /// <returns>An object whose type matches the invoking type, containing the
        /// appended text.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder AppendUpper<TBuilder>(this TBuilder text, string value, CultureInfo culture) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // Neither value nor culture is checked here. Casing follows the given culture. For
            // example, under tr-TR "i" upper-cases to "İ" (U+0130), while the invariant overloads
            // give "I".
            text.buffer.AppendUpperInternal(value, culture);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends the <paramref name="value"/> as upper-case text using the casing conventions of the specified <paramref name="culture"/>.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="value">The text to append, as upper-case.</param>
        /// <param name="culture">An object that supplies culture-specific casing rules.</param>
        /// <returns>An object whose type matches the invoking type, containing the
        /// appended text.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder AppendUpper<TBuilder>(this TBuilder text, ReadOnlySpan<char> value, CultureInfo culture) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // The span overload takes the same culture rules as the string one. An empty span is a
            // valid argument and is forwarded.
            text.buffer.AppendUpperInternal(value, culture);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends the <paramref name="value"/> as upper-case text using the casing conventions of the invariant culture.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="value">The text to append, as upper-case.</param>
        /// <returns>An object whose type matches the invoking type, containing the
        /// appended text.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder AppendUpperInvariant<TBuilder>(this TBuilder text, string value) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // Invariant casing gives the same result on every machine regardless of the current
            // culture. "i" always becomes "I" here, whereas culture-specific casing can produce a
            // different character.
            text.buffer.AppendUpperInvariantInternal(value);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends the <paramref name="value"/> as upper-case text using the casing conventions of the invariant culture.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="value">The text to append, as upper-case.</param>
        /// <returns>An object whose type matches the invoking type, containing the
        /// appended text.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder AppendUpperInvariant<TBuilder>(this TBuilder text, ReadOnlySpan<char> value) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // Invariant upper-casing of a span, forwarded without checks. The builder reference is
            // the only argument validated here.
            text.buffer.AppendUpperInvariantInternal(value);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }
        #endregion AppendUpper

        #region AppendLower

        /// <summary>
        /// Appends the <paramref name="value"/> as lower-case text using the casing conventions of the specified <paramref name="culture"/>.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="value">The text to append, as lower-case.</param>
        /// <param name="culture">An object that supplies culture-specific casing rules.</param>
        /// <returns>An object whose type matches the invoking type, containing the
        /// appended text.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder AppendLower<TBuilder>(this TBuilder text, string value, CultureInfo culture) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // Lower-casing follows the given culture. For example, under tr-TR "I" lower-cases to
            // "ı" (U+0131) rather than "i".
            text.buffer.AppendLowerInternal(value, culture);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends the <paramref name="value"/> as lower-case text using the casing conventions of the specified <paramref name="culture"/>.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="value">The text to append, as lower-case.</param>
        /// <param name="culture">An object that supplies culture-specific casing rules.</param>
        /// <returns>An object whose type matches the invoking type, containing the
        /// appended text.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder AppendLower<TBuilder>(this TBuilder text, ReadOnlySpan<char> value, CultureInfo culture) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // Same culture-dependent lower-casing as the string overload, applied to a span. value
            // and culture are forwarded unchecked.
            text.buffer.AppendLowerInternal(value, culture);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends the <paramref name="value"/> as lower-case text using the casing conventions of the invariant culture.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="value">The text to append, as lower-case.</param>
        /// <returns>An object whose type matches the invoking type, containing the
        /// appended text.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder AppendLowerInvariant<TBuilder>(this TBuilder text, string value) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // Invariant lower-casing turns "I" into "i" regardless of the machine's culture
            // settings.
            text.buffer.AppendLowerInvariantInternal(value);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends the <paramref name="value"/> as lower-case text using the casing conventions of the invariant culture.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="value">The text to append, as lower-case.</param>
        /// <returns>An object whose type matches the invoking type, containing the
        /// appended text.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder AppendLowerInvariant<TBuilder>(this TBuilder text, ReadOnlySpan<char> value) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // Invariant lower-casing of a span, with the builder as the only argument checked
            // here.
            text.buffer.AppendLowerInvariantInternal(value);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }
        #endregion AppendLower

        #region AppendCodePoint / InsertCodePoint

        /// <summary>
        /// Appends the <c>string</c> representation of a specified Unicode character
        /// mapped to the current <see cref="TextBuilder"/>.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="codePoint">A Unicode code point.</param>
        /// <returns>An object whose type matches the invoking type, containing the
        /// appended text.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder AppendCodePoint<TBuilder>(this TBuilder text, int codePoint) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // codePoint is an int so that code points above 0xFFFF fit. Such a code point takes
            // two chars, a surrogate pair, in the builder. Example: 0x1F600 is stored as 0xD83D
            // followed by 0xDE00, so Length grows by 2. Range checking of codePoint is left to the
            // buffer.
            text.buffer.AppendCodePointInternal(codePoint);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Inserts the <c>string</c> representation of a Unicode character into this <see cref="TextBuilder"/>.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="index">The position in the <see cref="TextBuilder"/> to begin the insert.</param>
        /// <param name="codePoint">A Unicode code point.</param>
        /// <returns>An object whose type matches the invoking type, containing the
        /// appended text.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder InsertCodePoint<TBuilder>(this TBuilder text, int index, int codePoint) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // index counts chars, not code points. Nothing here stops an insert position that
            // falls between the two halves of an existing surrogate pair.
            text.buffer.InsertCodePointInternal(index, codePoint);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }
        #endregion AppendCodePoint / InsertCodePoint

        #region Append..., Insert... (Closed)

        /// <summary>
        /// Appends a sbyte to this instance.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="value">The value to append.</param>
        /// <param name="format"> A standard or custom number format string that defines the format of <paramref name="value"/>.</param>
        /// <param name="provider">An object that supplies culture-specific formatting information.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        [CLSCompliant(false)]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, sbyte value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // format defaults to an empty span and provider to null, and both are forwarded as
            // given. An omitted format and an explicit empty one look the same to the buffer.
            // sbyte is not a CLS-compliant type, hence CLSCompliant(false); callers in languages
            // without sbyte use the other overloads.
            text.buffer.AppendInternal(value, format, provider);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends a byte to this instance.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="value">The value to append.</param>
        /// <param name="format"> A standard or custom number format string that defines the format of <paramref name="value"/>.</param>
        /// <param name="provider">An object that supplies culture-specific formatting information.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, byte value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // byte is CLS-compliant, so unlike the sbyte overload this one carries no
            // CLSCompliant(false).
            text.buffer.AppendInternal(value, format, provider);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends a short to this instance.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="value">The value to append.</param>
        /// <param name="format"> A standard or custom number format string that defines the format of <paramref name="value"/>.</param>
        /// <param name="provider">An object that supplies culture-specific formatting information.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, short value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // A short-typed variable binds here. A bare literal such as 5 goes to the int overload
            // instead, because an integer literal has type int.
            text.buffer.AppendInternal(value, format, provider);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends a int to this instance.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="value">The value to append.</param>
        /// <param name="format"> A standard or custom number format string that defines the format of <paramref name="value"/>.</param>
        /// <param name="provider">An object that supplies culture-specific formatting information.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, int value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // An unsuffixed integer literal binds to this overload, not to the short or long ones.
            text.buffer.AppendInternal(value, format, provider);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends a long to this instance.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="value">The value to append.</param>
        /// <param name="format"> A standard or custom number format string that defines the format of <paramref name="value"/>.</param>
        /// <param name="provider">An object that supplies culture-specific formatting information.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, long value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // A long variable or a literal with the L suffix is needed to reach this overload,
            // otherwise the int overload wins for values that fit in int.
            text.buffer.AppendInternal(value, format, provider);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends a float to this instance.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="value">The value to append.</param>
        /// <param name="format"> A standard or custom number format string that defines the format of <paramref name="value"/>.</param>
        /// <param name="provider">An object that supplies culture-specific formatting information.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, float value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // A literal needs the f suffix to bind here. An unsuffixed 1.5 is a double and goes to
            // the double overload.
            text.buffer.AppendInternal(value, format, provider);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends a double to this instance.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="value">The value to append.</param>
        /// <param name="format"> A standard or custom number format string that defines the format of <paramref name="value"/>.</param>
        /// <param name="provider">An object that supplies culture-specific formatting information.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, double value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // Unsuffixed real literals bind here. A float argument prefers the float overload,
            // since it is an exact match.
            text.buffer.AppendInternal(value, format, provider);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends a decimal to this instance.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="value">The value to append.</param>
        /// <param name="format"> A standard or custom number format string that defines the format of <paramref name="value"/>.</param>
        /// <param name="provider">An object that supplies culture-specific formatting information.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, decimal value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // double does not convert implicitly to decimal, so a double argument never lands
            // here. A literal needs the m suffix.
            text.buffer.AppendInternal(value, format, provider);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends a ushort to this instance.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="value">The value to append.</param>
        /// <param name="format"> A standard or custom number format string that defines the format of <paramref name="value"/>.</param>
        /// <param name="provider">An object that supplies culture-specific formatting information.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        [CLSCompliant(false)]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, ushort value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // A char argument would convert implicitly to ushort, but Append(char) is an exact
            // match and is chosen instead. Chars therefore never come through this overload.
            text.buffer.AppendInternal(value, format, provider);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends a uint to this instance.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="value">The value to append.</param>
        /// <param name="format"> A standard or custom number format string that defines the format of <paramref name="value"/>.</param>
        /// <param name="provider">An object that supplies culture-specific formatting information.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        [CLSCompliant(false)]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, uint value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // A uint variable or a literal with the u suffix reaches this overload. Like the other
            // unsigned overloads it is marked CLSCompliant(false).
            text.buffer.AppendInternal(value, format, provider);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends a ulong to this instance.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="value">The value to append.</param>
        /// <param name="format"> A standard or custom number format string that defines the format of <paramref name="value"/>.</param>
        /// <param name="provider">An object that supplies culture-specific formatting information.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        [CLSCompliant(false)]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, ulong value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // A ulong variable or a literal with the ul suffix binds here. Values above
            // long.MaxValue can only be appended through this overload.
            text.buffer.AppendInternal(value, format, provider);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Inserts the string representation of a specified sbyte
        /// into this instance at the specified character position.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="index">The position in this instance where insertion begins.</param>
        /// <param name="value">The value to insert.</param>
        /// <param name="format"> A standard or custom number format string that defines the format of <paramref name="value"/>.</param>
        /// <param name="provider">An object that supplies culture-specific formatting information.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than <see cref="StringBuilder.Length"/>.</exception>
        [CLSCompliant(false)]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, sbyte value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // index is forwarded unchecked. Only the builder reference is validated before the
            // buffer call. sbyte makes the overload non-CLS-compliant, as with Append.
            text.buffer.InsertInternal(index, value, format, provider);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Inserts the string representation of a specified byte
        /// into this instance at the specified character position.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="index">The position in this instance where insertion begins.</param>
        /// <param name="value">The value to insert.</param>
        /// <param name="format"> A standard or custom number format string that defines the format of <paramref name="value"/>.</param>
        /// <param name="provider">An object that supplies culture-specific formatting information.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than <see cref="StringBuilder.Length"/>.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, byte value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // format and provider default as in the Append overloads: an empty span and null.
            text.buffer.InsertInternal(index, value, format, provider);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Inserts the string representation of a specified short
        /// into this instance at the specified character position.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="index">The position in this instance where insertion begins.</param>
        /// <param name="value">The value to insert.</param>
        /// <param name="format"> A standard or custom number format string that defines the format of <paramref name="value"/>.</param>
        /// <param name="provider">An object that supplies culture-specific formatting information.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than <see cref="StringBuilder.Length"/>.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, short value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // Overload choice follows the Append family: a bare literal selects the int insert,
            // not this one.
            text.buffer.InsertInternal(index, value, format, provider);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Inserts the string representation of a specified int
        /// into this instance at the specified character position.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="index">The position in this instance where insertion begins.</param>
        /// <param name="value">The value to insert.</param>
        /// <param name="format"> A standard or custom number format string that defines the format of <paramref name="value"/>.</param>
        /// <param name="provider">An object that supplies culture-specific formatting information.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than <see cref="StringBuilder.Length"/>.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, int value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // Unsuffixed integer literals resolve to this insert overload.
            text.buffer.InsertInternal(index, value, format, provider);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Inserts the string representation of a specified long
        /// into this instance at the specified character position.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="index">The position in this instance where insertion begins.</param>
        /// <param name="value">The value to insert.</param>
        /// <param name="format"> A standard or custom number format string that defines the format of <paramref name="value"/>.</param>
        /// <param name="provider">An object that supplies culture-specific formatting information.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than <see cref="StringBuilder.Length"/>.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, long value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // Needs a long-typed value or the L suffix, otherwise the int insert is chosen.
            text.buffer.InsertInternal(index, value, format, provider);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Inserts the string representation of a specified float
        /// into this instance at the specified character position.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="index">The position in this instance where insertion begins.</param>
        /// <param name="value">The value to insert.</param>
        /// <param name="format"> A standard or custom number format string that defines the format of <paramref name="value"/>.</param>
        /// <param name="provider">An object that supplies culture-specific formatting information.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than <see cref="StringBuilder.Length"/>.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, float value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // A float-typed value or the f suffix selects this insert. Plain real literals go to
            // the double overload.
            text.buffer.InsertInternal(index, value, format, provider);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Inserts the string representation of a specified double
        /// into this instance at the specified character position.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="index">The position in this instance where insertion begins.</param>
        /// <param name="value">The value to insert.</param>
        /// <param name="format"> A standard or custom number format string that defines the format of <paramref name="value"/>.</param>
        /// <param name="provider">An object that supplies culture-specific formatting information.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than <see cref="StringBuilder.Length"/>.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, double value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // Plain real literals land here. How the number is spelled, including its decimal
            // separator, is decided by the buffer from format and provider.
            text.buffer.InsertInternal(index, value, format, provider);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Inserts the string representation of a specified decimal
        /// into this instance at the specified character position.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="index">The position in this instance where insertion begins.</param>
        /// <param name="value">The value to insert.</param>
        /// <param name="format"> A standard or custom number format string that defines the format of <paramref name="value"/>.</param>
        /// <param name="provider">An object that supplies culture-specific formatting information.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than <see cref="StringBuilder.Length"/>.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, decimal value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // Only decimal-typed values or m-suffixed literals reach this insert. There is no
            // implicit conversion from double.
            text.buffer.InsertInternal(index, value, format, provider);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Inserts the string representation of a specified ushort
        /// into this instance at the specified character position.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="index">The position in this instance where insertion begins.</param>
        /// <param name="value">The value to insert.</param>
        /// <param name="format"> A standard or custom number format string that defines the format of <paramref name="value"/>.</param>
        /// <param name="provider">An object that supplies culture-specific formatting information.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than <see cref="StringBuilder.Length"/>.</exception>
        [CLSCompliant(false)]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, ushort value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // As with Append, a char argument goes to Insert(int, char) rather than here, because
            // that overload is an exact match.
            text.buffer.InsertInternal(index, value, format, provider);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Inserts the string representation of a specified uint
        /// into this instance at the specified character position.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="index">The position in this instance where insertion begins.</param>
        /// <param name="value">The value to insert.</param>
        /// <param name="format"> A standard or custom number format string that defines the format of <paramref name="value"/>.</param>
        /// <param name="provider">An object that supplies culture-specific formatting information.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than <see cref="StringBuilder.Length"/>.</exception>
        [CLSCompliant(false)]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, uint value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // A uint-typed value or the u suffix is required. The overload is CLSCompliant(false).
            text.buffer.InsertInternal(index, value, format, provider);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Inserts the string representation of a specified ulong
        /// into this instance at the specified character position.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="index">The position in this instance where insertion begins.</param>
        /// <param name="value">The value to insert.</param>
        /// <param name="format"> A standard or custom number format string that defines the format of <paramref name="value"/>.</param>
        /// <param name="provider">An object that supplies culture-specific formatting information.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than <see cref="StringBuilder.Length"/>.</exception>
        [CLSCompliant(false)]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, ulong value, [StringSyntax(StringSyntaxAttribute.NumericFormat)] ReadOnlySpan<char> format = default, IFormatProvider? provider = null) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // A ulong-typed value or the ul suffix is required. This is the only insert path for
            // values above long.MaxValue.
            text.buffer.InsertInternal(index, value, format, provider);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }
        #endregion

        #region Delete, RemoveAt, Remove

        /// <summary>
        /// Removes the specified range of characters from this instance.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="startIndex">The zero-based position in this instance where removal begins.</param>
        /// <param name="count">The number of characters to remove.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="startIndex"/> is less than zero or greater than the length of this object.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="startIndex"/> + <paramref name="count"/> is greater than the length of this object.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Delete<TBuilder>(this TBuilder text, int startIndex, int count) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // count is a length, not an end index. Per the parameter docs, startIndex 2 with count
            // 3 covers positions 2, 3 and 4. Range checking is done by the buffer.
            text.buffer.DeleteInternal(startIndex, count);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Removes the character at the specified position in this instance.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="index">The zero-based position of the character to remove.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than the length of this object.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder RemoveAt<TBuilder>(this TBuilder text, int index) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // Validation of index against the current length is left to the buffer call. The
            // builder is the only argument checked here.
            text.buffer.RemoveAtInternal(index);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Removes the specified range of characters from this instance.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="startIndex">The zero-based position in this instance where removal begins.</param>
        /// <param name="length">The number of characters to remove.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="startIndex"/> is less than zero or greater than the length of this object.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="startIndex"/> + <paramref name="length"/> is greater than the length of this object.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Remove<TBuilder>(this TBuilder text, int startIndex, int length) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // This method has the same argument shape as Delete but uses a separate buffer entry
            // point. A change to one does not carry over to the other.
            text.buffer.RemoveInternal(startIndex, length);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }
        #endregion

        #region Append..., Insert... (New Overloads)

        /// <summary>
        /// Appends a character as many times as specified.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="value">The character.</param>
        /// <param name="repeatCount">The number of times to append <paramref name="value"/>.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="repeatCount"/> is less than zero.</exception>
        /// <exception cref="OutOfMemoryException">The capacity exceeds the maximum size of the <see cref="TextBuilder"/>.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, char value, int repeatCount) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // The text added is value written repeatCount times. For example, 'x' with repeatCount
            // 3 adds "xxx". The negative-count and capacity errors in the documentation come from
            // the buffer.
            text.buffer.AppendInternal(value, repeatCount);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends the string representation of a specified Unicode character mapped to a
        /// repeated number of times to this instance.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="codePoint">A Unicode code point to convert to a <see cref="string"/> and append.</param>
        /// <param name="repeatCount">The number of times to append <paramref name="codePoint"/>.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="repeatCount"/> is less than zero.</exception>
        /// <exception cref="OutOfMemoryException">The capacity exceeds the maximum size of the <see cref="TextBuilder"/>.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder AppendCodePoint<TBuilder>(this TBuilder text, int codePoint, int repeatCount) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // Each repetition of a code point above 0xFFFF adds two chars. For example, 0x1F600
            // repeated 3 times grows Length by 6, not 3.
            text.buffer.AppendCodePointInternal(codePoint, repeatCount);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Inserts a string repeated a specified number of times into this <see cref="TextBuilder"/>.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="index">The position in this instance where insertion begins.</param>
        /// <param name="value">The text to insert.</param>
        /// <param name="repeatCount">The number of times to insert the text.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="value"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than the length of this instance.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="repeatCount"/> is less than zero.</exception>
        /// <exception cref="OutOfMemoryException">The capacity exceeds the maximum size of the <see cref="TextBuilder"/>.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, string? value, int repeatCount) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // Per the summary, the string is inserted repeatCount times at one position. For
            // example, "ab" at index 1 of "XY" with repeatCount 2 gives "XababY". A null value is
            // passed through to the buffer.
            text.buffer.InsertInternal(index, value, repeatCount);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Inserts a sequence of characters into this <see cref="TextBuilder"/> a specified number of times.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="index">The position in this instance where insertion begins.</param>
        /// <param name="value">The characters to insert.</param>
        /// <param name="repeatCount">The number of times to insert <paramref name="value"/>.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than the length of this instance.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="repeatCount"/> is less than zero.</exception>
        /// <exception cref="OutOfMemoryException">The capacity exceeds the maximum size of the <see cref="TextBuilder"/>.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, ReadOnlySpan<char> value, int repeatCount) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // This is the span variant of the repeated insert. A span cannot be null, so only
            // index and repeatCount remain for the buffer to reject.
            text.buffer.InsertInternal(index, value, repeatCount);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }


        /// <summary>
        /// Inserts a string repeated a specified number of times into this <see cref="TextBuilder"/>.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="index">The position in this instance where insertion begins.</param>
        /// <param name="value">The text to insert.</param>
        /// <param name="repeatCount">The number of times to insert the text.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="value"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than the length of this instance.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="repeatCount"/> is less than zero.</exception>
        /// <exception cref="OutOfMemoryException">The capacity exceeds the maximum size of the <see cref="TextBuilder"/>.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, StringBuilder? value, int repeatCount) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // The StringBuilder argument may be null and is forwarded as it is, together with
            // index and repeatCount.
            text.buffer.InsertInternal(index, value, repeatCount);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }
        #endregion

        #region Replace

        /// <summary>
        /// Replaces all instances of one string with another in the current builder.
        /// </summary>
        /// <remarks>
        /// For a simple matching algorithm, use an alternative method such as
        /// <see cref="Replace{TBuilder}(TBuilder, char, char)"/>. For faster complex matching, convert
        /// the builder instance to a <see cref="string"/> prior to calling.
        /// </remarks>
        /// <param name="text">The text builder instance.</param>
        /// <param name="oldValue">The text to replace.</param>
        /// <param name="newValue">The text to replace <paramref name="oldValue"/> with.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="oldValue"/> is null.</exception>
        /// <exception cref="ArgumentException">The length of <paramref name="oldValue"/> is zero.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Replace<TBuilder>(this TBuilder text, string? oldValue, string? newValue) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // Per the documentation, a null or empty oldValue is an error, and those checks live
            // in the buffer. A null newValue is forwarded unchanged.
            text.buffer.ReplaceInternal(oldValue, newValue);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Replaces all instances of one span with another in the current builder.
        /// </summary>
        /// <remarks>
        /// For a simple matching algorithm, use an alternative method such as
        /// <see cref="Replace{TBuilder}(TBuilder, char, char)"/>. For faster complex matching, convert
        /// the builder instance to a <see cref="ReadOnlySpan{Char}"/> prior to calling.
        /// </remarks>
        /// <param name="text">The text builder instance.</param>
        /// <param name="oldValue">The text to replace.</param>
        /// <param name="newValue">The text to replace <paramref name="oldValue"/> with.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Replace<TBuilder>(this TBuilder text, ReadOnlySpan<char> oldValue, ReadOnlySpan<char> newValue) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // A span cannot be null, so the null case of the string overload does not arise here.
            // An empty oldValue span is still forwarded.
            text.buffer.ReplaceInternal(oldValue, newValue);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Replaces in a specified substring of this instance, all occurrences
        /// of a specified string with another specified string.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="oldValue">The string to replace.</param>
        /// <param name="newValue">The string to replace all occurrences of <paramref name="oldValue" /> with.</param>
        /// <param name="startIndex">The zero-based starting position of a range of characters in this instance.</param>
        /// <param name="count">The number of characters to examine within this instance.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="oldValue" /> is <see langword="null" />.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="startIndex" /> or <paramref name="count" /> or <c>( startIndex + count )</c> is not a valid position in the current instance.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// The length of <paramref name="oldValue" /> is zero.
        /// </exception>
        /// <exception cref="OutOfMemoryException">Out of memory.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Replace<TBuilder>(this TBuilder text, string? oldValue, string? newValue, int startIndex, int count) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // Only text inside startIndex..startIndex+count is examined. For example, with
            // startIndex 3 and count 3 on "abcabc", only the second "abc" is a candidate for
            // replacement.
            text.buffer.ReplaceInternal(oldValue, newValue, startIndex, count);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Replaces in a specified substring of this instance, all occurrences
        /// of a specified string with another specified string.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="oldValue">The string to replace.</param>
        /// <param name="newValue">The string to replace all occurrences of <paramref name="oldValue" /> with.</param>
        /// <param name="startIndex">The zero-based starting position of a range of characters in this instance.</param>
        /// <param name="count">The number of characters to examine within this instance.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="startIndex" /> or <paramref name="count" /> or <c>( startIndex + count )</c> is not a valid position in the current instance.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// The length of <paramref name="oldValue" /> is zero.
        /// </exception>
        /// <exception cref="OutOfMemoryException">Out of memory.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Replace<TBuilder>(this TBuilder text, ReadOnlySpan<char> oldValue, ReadOnlySpan<char> newValue, int startIndex, int count) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // This is the span form of the bounded replace. startIndex and count are validated by
            // the buffer, not here.
            text.buffer.ReplaceInternal(oldValue, newValue, startIndex, count);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Replaces all instances of one character with another in the current instance.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="oldChar">The character to replace.</param>
        /// <param name="newChar">The character to replace <paramref name="oldChar"/> with.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Replace<TBuilder>(this TBuilder text, char oldChar, char newChar) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // This is the overload the Replace(string, string) remarks point to for simple
            // matching, with one char swapped for another across the whole builder.
            text.buffer.ReplaceInternal(oldChar, newChar);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Replaces, within a substring of this instance, all occurrences of
        /// a specified character with another specified character.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="oldChar">The character to replace.</param>
        /// <param name="newChar">The character to replace <paramref name="oldChar" /> with.</param>
        /// <param name="startIndex">The zero-based starting position of a range of characters in this instance.</param>
        /// <param name="count">The number of characters to examine within this instance.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="startIndex" /> or <paramref name="count" /> or <c>( startIndex + count )</c> is not a valid position in the current instance.
        /// </exception>
        /// <exception cref="OutOfMemoryException">Out of memory.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Replace<TBuilder>(this TBuilder text, char oldChar, char newChar, int startIndex, int count) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // Characters outside startIndex..startIndex+count are left as they are, even when they
            // equal oldChar.
            text.buffer.ReplaceInternal(oldChar, newChar, startIndex, count);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Replaces all characters in a region within of this instance
        /// with the string equivalent of the characters in another region.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="startIndex">The zero-based index where replacement starts</param>
        /// <param name="count">The number of characters to replace.</param>
        /// <param name="newValue">The string to replace the <paramref name="count"/> instance with.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="startIndex" /> or <paramref name="count" /> or <c>( startIndex + count )</c> is not a valid position in the current instance.
        /// <para/>
        /// -or-
        /// <para/>
        /// <paramref name="startIndex" /> or <paramref name="count" /> or <c>( startIndex + count )</c> is not a valid position in <paramref name="newValue" />.
        /// </exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Replace<TBuilder>(this TBuilder text, int startIndex, int count, string? newValue) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // This replaces a region by position, not by match. For example, startIndex 2 and
            // count 3 on "abcdefg" with "XY" gives "abXYfg", so Length can shrink or grow.
            text.buffer.ReplaceInternal(startIndex, count, newValue);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Replaces all characters in a region within of this instance
        /// with the string equivalent of the characters in another region.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="startIndex">The zero-based index where replacement starts</param>
        /// <param name="count">The number of characters to replace.</param>
        /// <param name="newValue">The span of characters to replace the <paramref name="count"/> instance with.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="startIndex" /> or <paramref name="count" /> or <c>( startIndex + count )</c> is not a valid position in the current instance.
        /// </exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Replace<TBuilder>(this TBuilder text, int startIndex, int count, ReadOnlySpan<char> newValue) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // Same positional replacement as the string overload, with the new text supplied as a
            // span.
            text.buffer.ReplaceInternal(startIndex, count, newValue);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Replaces all characters in a region within of this instance
        /// with the string equivalent of the characters in another region.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="startIndex">The zero-based index where replacement starts</param>
        /// <param name="count">The number of characters to replace.</param>
        /// <param name="newValue">The string builder instance to replace the <paramref name="count"/> instance with.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="startIndex" /> or <paramref name="count" /> or <c>( startIndex + count )</c> is not a valid position in the current instance.
        /// <para/>
        /// -or-
        /// <para/>
        /// <paramref name="startIndex" /> or <paramref name="count" /> or <c>( startIndex + count )</c> is not a valid position in <paramref name="newValue" />.
        /// </exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Replace<TBuilder>(this TBuilder text, int startIndex, int count, StringBuilder? newValue) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // The new text comes from a StringBuilder, which may be null. It is forwarded to the
            // buffer as is.
            text.buffer.ReplaceInternal(startIndex, count, newValue);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        #endregion

        #region Append..., Insert... (Copied Overloads)

        /// <summary>
        /// Appends a character to this instance.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="value">The value to append.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, char value) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // This is the single-char append. Chars bind here rather than to the ushort or int
            // numeric overloads, because it is an exact match.
            text.buffer.AppendInternal(value);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends a range of characters to this instance.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="value">The characters to append.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, char[]? value) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // A null array is allowed by the signature and is forwarded unchanged.
            text.buffer.AppendInternal(value);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends a range of characters to this instance.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="value">The characters to append.</param>
        /// <param name="startIndex">The index into the value to start copying from.</param>
        /// <param name="charCount">The number of characters to copy.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, char[]? value, int startIndex, int charCount) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // startIndex and charCount index into value, not into the builder. Both are forwarded
            // unchecked.
            text.buffer.AppendInternal(value, startIndex, charCount);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends a range of characters to this instance.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="value">The characters to append.</param>
        /// <param name="valueCount">The number of characters to copy from the pointer.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [CLSCompliant(false)]
        public static unsafe TBuilder Append<TBuilder>(this TBuilder text, char* value, int valueCount) where TBuilder : TextBuilder
        {
            // Marked CLSCompliant(false) because a pointer parameter is not CLS-compliant, and
            // unsafe because it takes a char*.
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // The pointer is read for valueCount chars with no check here. The caller must keep
            // that memory valid for the whole call.
            text.buffer.AppendInternal(value, valueCount);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends a copy of the specified string to this instance.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="value">The string to append.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, string? value) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // A null string is allowed by the signature and is forwarded as it is.
            text.buffer.AppendInternal(value);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends a substring of a copy of the specified string to this instance.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="value">The string to append.</param>
        /// <param name="startIndex">The index into the value to start copying from.</param>
        /// <param name="count">The number of characters to copy.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, string? value, int startIndex, int count) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // startIndex and count index into value. The documented range rules are enforced by
            // the buffer.
            text.buffer.AppendInternal(value, startIndex, count);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends a span of a read-only-character-span copy to this instance.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="value">The span of characters to append.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, ReadOnlySpan<char> value) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // An empty span is a valid argument and is forwarded. The characters are read during
            // this call.
            text.buffer.AppendInternal(value);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends a span of a read-only-character-memory copy to this instance.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="value">The span of characters to append.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, ReadOnlyMemory<char> value) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // The memory is forwarded as a ReadOnlyMemory. Its Span is not taken here.
            text.buffer.AppendInternal(value);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends a copy of the specified string to this instance.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="value">The instance to append.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, StringBuilder? value) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // The StringBuilder may be null and is forwarded unchanged.
            text.buffer.AppendInternal(value);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Appends a copy of a substring of a specified string to this instance.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="value">The instance to append.</param>
        /// <param name="startIndex">The starting position of the substring within <paramref name="value"/>.</param>
        /// <param name="count">The number of characters in <paramref name="value"/> to append.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Append<TBuilder>(this TBuilder text, StringBuilder? value, int startIndex, int count) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // startIndex and count select a part of value. Bounds against value's length are
            // checked by the buffer.
            text.buffer.AppendInternal(value, startIndex, count);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Inserts into this instance the character representation of a character at the specified character position.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="index">The position in this instance where insertion begins.</param>
        /// <param name="value">The value to insert.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than the length of this instance.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, char value) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // This is the single-char insert. index is forwarded unchecked.
            text.buffer.InsertInternal(index, value);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Inserts the string representation of a specified array of characters into this instance
        /// at the specified character position.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="index">The index in this instance where insertion begins.</param>
        /// <param name="value">The char array to insert.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than the length of this instance.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, char[]? value) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // A null array is forwarded together with index. The insert position is validated by
            // the buffer.
            text.buffer.InsertInternal(index, value);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Inserts the string representation of a specified subarray of characters into this instance
        /// at the specified character position.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="index">The index in this instance where insertion begins.</param>
        /// <param name="value">A character array.</param>
        /// <param name="startIndex">The starting index within <paramref name="value"/>.</param>
        /// <param name="charCount">The number of characters to insert.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than the length of this instance.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="startIndex"/> is less than zero or greater than the length of <paramref name="value"/>.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="startIndex"/> + <paramref name="charCount"/> - 1 is
        /// greater than the length of <paramref name="value"/>.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, char[]? value, int startIndex, int charCount) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // Two different indexes are involved: index is in this builder, and
            // startIndex/charCount are in value.
            text.buffer.InsertInternal(index, value, startIndex, charCount);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Inserts the string representation of a specified subarray of characters into this instance
        /// at the specified character position.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="index">The index in this instance where insertion begins.</param>
        /// <param name="value">A character pointer.</param>
        /// <param name="valueCount">The number of characters to insert.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than the length of this instance.</exception>
        [CLSCompliant(false)]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static unsafe TBuilder Insert<TBuilder>(this TBuilder text, int index, char* value, int valueCount) where TBuilder : TextBuilder
        {
            // Marked CLSCompliant(false) because a pointer parameter is not CLS-compliant.
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // The pointer must stay valid for valueCount chars for the whole call, since nothing
            // here checks or pins it.
            text.buffer.InsertInternal(index, value, valueCount);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Inserts the specified string into this instance at the specified character position.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="index">The position in this instance where insertion begins.</param>
        /// <param name="value">The string to insert.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than the length of this instance.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, string? value) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // A null string is forwarded as it is, together with the insert position.
            text.buffer.InsertInternal(index, value);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Inserts the string representation of a specified substring into this instance at the specified
        /// character position.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="index">The position in this instance where insertion begins.</param>
        /// <param name="value">The string to insert.</param>
        /// <param name="startIndex">The starting index within <paramref name="value"/>.</param>
        /// <param name="count">The number of characters to insert.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than the length of this instance.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="startIndex"/> is less than zero or greater than the length of <paramref name="value"/>.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="count"/> is less than zero or <paramref name="startIndex"/> +
        /// <paramref name="count"/> is greater than the length of <paramref name="value"/>.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, string? value, int startIndex, int count) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // index positions the insert in this builder. startIndex and count select the part of
            // value to insert.
            text.buffer.InsertInternal(index, value, startIndex, count);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Inserts the string representation of a span of characters into this instance at the specified
        /// character position.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="index">The position in this instance where insertion begins.</param>
        /// <param name="value">The span of characters to insert.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than the length of this instance.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, ReadOnlySpan<char> value) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // An empty span is a valid argument and still reaches the buffer with its index.
            text.buffer.InsertInternal(index, value);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Inserts the string representation of the string builder instance into this instance at the specified
        /// character position.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="index">The position in this instance where insertion begins.</param>
        /// <param name="value">The string builder instance to insert.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than the length of this instance.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, StringBuilder? value) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // The StringBuilder may be null and is forwarded with the insert position.
            text.buffer.InsertInternal(index, value);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }

        /// <summary>
        /// Inserts the string representation of a string builder instance into this instance at the specified
        /// character position.
        /// </summary>
        /// <param name="text">The text builder instance.</param>
        /// <param name="index">The position in this instance where insertion begins.</param>
        /// <param name="value">The string instance of the builder instance to insert.</param>
        /// <param name="startIndex">The starting index within <paramref name="value"/>.</param>
        /// <param name="count">The number of characters to insert.</param>
        /// <typeparam name="TBuilder">The concrete type of the builder instance.</typeparam>
        /// <returns><see cref="TextBuilder"/> whose contents are of the concrete type of the builder instance on which the method was called.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or greater than the length of this instance.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="startIndex"/> is less than zero or greater than the length of <paramref name="value"/>.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="count"/> is less than zero or <paramref name="startIndex"/> +
        /// <paramref name="count"/> is greater than the length of <paramref name="value"/>.</exception>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TBuilder Insert<TBuilder>(this TBuilder text, int index, StringBuilder? value, int startIndex, int count) where TBuilder : TextBuilder
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);

            // startIndex and count refer to value, and index refers to this builder. All are
            // checked by the buffer.
            text.buffer.InsertInternal(index, value, startIndex, count);

            Debug.Assert(text.GetType() == typeof(TBuilder),
                $"Concrete type does not match! Expected {typeof(TBuilder).FullName}, got {text.GetType().FullName}");

            return text;
        }
        #endregion
    }
}
