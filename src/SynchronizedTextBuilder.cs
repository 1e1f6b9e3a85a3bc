/*
 * Wraps a MutableTextBuffer so that one builder can be shared by several threads. Each constructor
 * creates the buffer and initializes it with the constructor's arguments. Most members then lock a
 * private object, forward their arguments unchanged to the buffer and return its result. A lock
 * covers only one call, so SyncRoot exposes the lock object for callers who need several calls to
 * act as one step. GetSpan, GetMemory and Advance forward without locking, and
 * UseInvariantDefaults is read and initialized without locking.
 */
using J2N.Buffers;
using System;
using System.Buffers;
using System.Runtime.CompilerServices;
using System.Text;

namespace J2N.Text
{
    // Note: We don't implement ICloneable since .NET doesn't consider StringBuilder to be cloneable.

    internal class SynchronizedTextBuilder : IBufferWriter<char>, ISpanCopyable<char>, ICopyable<char>
    {
        /// <summary>
        /// Assigned once, in whichever constructor runs, from CreateBuffer followed by the matching
        /// Initialize overload. Because the field is internal, other code in the assembly can reach
        /// it without syncRoot, so that code must do its own locking.
        /// </summary>
        internal readonly MutableTextBuffer buffer;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static MutableTextBuffer CreateBuffer()
        {
            // ClearExposedBuffers is set in the object initializer, so it is already in effect
            // when Initialize runs on the new buffer.
            return new MutableTextBuffer(UninitializedArrayAllocator<char>.Default) { ClearExposedBuffers = true };
        }

        /// <summary>
        /// Every locking member locks this object. Because it is private, outside code can lock it
        /// only through SyncRoot and never by accident through a reference to the builder.
        /// </summary>
        private readonly object syncRoot = new object();

        public SynchronizedTextBuilder()
        {
            this.buffer = CreateBuffer().Initialize();
        }

        public SynchronizedTextBuilder(int capacity)
        {
            this.buffer = CreateBuffer().Initialize(capacity);
        }

        public SynchronizedTextBuilder(string value)
        {
            this.buffer = CreateBuffer().Initialize(value);
        }

        public SynchronizedTextBuilder(string value, int capacity)
        {
            this.buffer = CreateBuffer().Initialize(value, capacity);
        }

        public SynchronizedTextBuilder(string value, int startIndex, int length, int capacity)
        {
            this.buffer = CreateBuffer().Initialize(value, startIndex, length, capacity);
        }

        public SynchronizedTextBuilder(int capacity, int maxCapacity)
        {
            this.buffer = CreateBuffer().Initialize(capacity, maxCapacity);
        }

        public SynchronizedTextBuilder(ReadOnlySpan<char> value)
        {
            this.buffer = CreateBuffer().Initialize(value);
        }

        public SynchronizedTextBuilder(ReadOnlySpan<char> value, int capacity)
        {
            this.buffer = CreateBuffer().Initialize(value, capacity);
        }

        public SynchronizedTextBuilder(StringBuilder value)
        {
            this.buffer = CreateBuffer().Initialize(value);
        }

        public SynchronizedTextBuilder(StringBuilder value, int capacity)
        {
            this.buffer = CreateBuffer().Initialize(value, capacity);
        }

        public SynchronizedTextBuilder(StringBuilder value, int startIndex, int length, int capacity)
        {
            this.buffer = CreateBuffer().Initialize(value, startIndex, length, capacity);
        }

        public SynchronizedTextBuilder(ICharSequence value)
        {
            this.buffer = CreateBuffer().Initialize(value);
        }

        /// <summary>
        /// Gets or initializes whether the underlying buffer uses invariant defaults.
        /// </summary>
        public bool UseInvariantDefaults
        {
            // Read without the lock. The init accessor writes the buffer's field directly and can
            // run only while the object is being created, before any other thread can hold a
            // reference to it.
            get => buffer.UseInvariantDefaults;
            init => buffer.useInvariantDefaults = value;
        }

        /// <summary>
        /// Hands out the object that every locking member locks on, so callers can group calls. For
        /// example, lock(SyncRoot) around reading Length and then calling ToString(Length - 3)
        /// keeps another thread from shortening the text between the two calls.
        /// </summary>
        public object SyncRoot
        {
            get => syncRoot;
        }

        public int Capacity
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                // The lock statement uses Monitor, which is re-entrant, so a caller that already
                // holds SyncRoot can still call this member and the other locking members without
                // deadlocking.
                lock (syncRoot)
                    return buffer.Capacity;
            }
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set
            {
                lock (syncRoot)
                    buffer.Capacity = value;
            }
        }

        public int MaxCapacity
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                lock (syncRoot)
                    return buffer.MaxCapacity;
            }
        }

        public int Length
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                // The value is only a snapshot. If Length returns 10, the text may no longer have
                // 10 chars by the time a later ToString(5, 5) runs, unless both calls sit inside
                // one lock on SyncRoot.
                lock (syncRoot)
                    return buffer.Length;
            }
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set
            {
                lock (syncRoot)
                    buffer.Length = value;
            }
        }

        /// <summary>
        /// Gives the indexer the metadata name Chars, the same name StringBuilder's indexer has,
        /// for languages that call indexers by name.
        /// </summary>
        [IndexerName("Chars")]
        public char this[int index]
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                lock (syncRoot)
                    return buffer[index];
            }
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set
            {
                lock (syncRoot)
                    buffer[index] = value;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int EnsureCapacity(int capacity)
        {
            lock (syncRoot)
                return buffer.EnsureCapacity(capacity);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TrimExcess()
        {
            lock (syncRoot)
                buffer.TrimExcess();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void CopyTo(int sourceIndex, char[] destination, int destinationIndex, int count)
        {
            // The lock is held for the whole copy, so all count chars taken from sourceIndex come
            // from one unchanging state of the text.
            lock (syncRoot)
                buffer.CopyTo(sourceIndex, destination, destinationIndex, count);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void CopyTo(int sourceIndex, Span<char> destination, int count)
        {
            lock (syncRoot)
                buffer.CopyTo(sourceIndex, destination, count);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override string ToString()
        {
            // Each ToString overload builds its string while holding the lock, so the result is a
            // consistent snapshot even if other threads append right afterwards.
            lock (syncRoot)
                return this.buffer.ToString();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public string ToString(int startIndex)
        {
            lock (syncRoot)
                return this.buffer.ToString(startIndex);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public string ToString(int startIndex, int length)
        {
            lock (syncRoot)
                return this.buffer.ToString(startIndex, length);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Span<char> GetSpan(int sizeHint = 0)
        {
            // Unlike the other members, GetSpan, GetMemory and Advance take no lock. A writer
            // fills the returned span and then calls Advance. To stop other threads from changing
            // the buffer between those steps, hold SyncRoot across GetSpan, the write and Advance.
            return buffer.GetSpan(sizeHint);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Memory<char> GetMemory(int sizeHint = 0)
        {
            return buffer.GetMemory(sizeHint);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Advance(int count)
        {
            // Per the IBufferWriter contract, this commits count chars of the span or memory
            // obtained last as written.
            buffer.Advance(count);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int CodePointAt(int index)
        {
            // A code point can take two chars when they form a surrogate pair. Holding the lock
            // for the whole call keeps another thread from replacing one half of the pair between
            // the two reads.
            lock (syncRoot)
                return buffer.CodePointAt(index);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int CodePointBefore(int index)
        {
            lock (syncRoot)
                return buffer.CodePointBefore(index);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int CodePointCount(int startIndex, int length)
        {
            lock (syncRoot)
                return buffer.CodePointCount(startIndex, length);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int OffsetByCodePoints(int index, int codePointOffset)
        {
            lock (syncRoot)
                return buffer.OffsetByCodePoints(index, codePointOffset);
        }

        #region IndexOf()

        /// <summary>
        /// Every IndexOf and LastIndexOf overload runs its whole search under the lock. The index
        /// it returns describes the text only at that moment, so to use it for a later read or
        /// edit, hold SyncRoot across both the search and that use.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int IndexOf(char value)
        {
            lock (syncRoot)
                return buffer.IndexOf(value);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int IndexOf(string value)
        {
            lock (syncRoot)
                return buffer.IndexOf(value);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int IndexOf(ReadOnlySpan<char> value)
        {
            lock (syncRoot)
                return buffer.IndexOf(value);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int IndexOf(string value, int startIndex)
        {
            lock (syncRoot)
                return buffer.IndexOf(value, startIndex);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int IndexOf(ReadOnlySpan<char> value, int startIndex)
        {
            lock (syncRoot)
                return buffer.IndexOf(value, startIndex);
        }

        /// <summary>
        /// comparisonType is passed straight to the buffer, so the buffer decides culture-sensitive
        /// or ordinal matching.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int IndexOf(string value, StringComparison comparisonType)
        {
            lock (syncRoot)
                return buffer.IndexOf(value, comparisonType);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int IndexOf(ReadOnlySpan<char> value, StringComparison comparisonType)
        {
            lock (syncRoot)
                return buffer.IndexOf(value, comparisonType);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int IndexOf(string value, int startIndex, StringComparison comparisonType)
        {
            lock (syncRoot)
                return buffer.IndexOf(value, startIndex, comparisonType);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int IndexOf(ReadOnlySpan<char> value, int startIndex, StringComparison comparisonType)
        {
            lock (syncRoot)
                return buffer.IndexOf(value, startIndex, comparisonType);
        }
        #endregion IndexOf()

        #region LastIndexOf()

        /// <summary>
        /// The LastIndexOf overloads mirror IndexOf one for one and forward every argument
        /// unchanged, including startIndex, whose meaning for a backward search comes from the
        /// buffer.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int LastIndexOf(char value)
        {
            lock (syncRoot)
                return buffer.LastIndexOf(value);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int LastIndexOf(string value)
        {
            lock (syncRoot)
                return buffer.LastIndexOf(value);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int LastIndexOf(ReadOnlySpan<char> value)
        {
            lock (syncRoot)
                return buffer.LastIndexOf(value);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int LastIndexOf(string value, int startIndex)
        {
            lock (syncRoot)
                return buffer.LastIndexOf(value, startIndex);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int LastIndexOf(ReadOnlySpan<char> value, int startIndex)
        {
            lock (syncRoot)
                return buffer.LastIndexOf(value, startIndex);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int LastIndexOf(string value, StringComparison comparisonType)
        {
            lock (syncRoot)
                return buffer.LastIndexOf(value, comparisonType);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int LastIndexOf(ReadOnlySpan<char> value, StringComparison comparisonType)
        {
            lock (syncRoot)
                return buffer.LastIndexOf(value, comparisonType);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int LastIndexOf(string value, int startIndex, StringComparison comparisonType)
        {
            lock (syncRoot)
                return buffer.LastIndexOf(value, startIndex, comparisonType);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int LastIndexOf(ReadOnlySpan<char> value, int startIndex, StringComparison comparisonType)
        {
            lock (syncRoot)
                return buffer.LastIndexOf(value, startIndex, comparisonType);
        }

        #endregion LastIndexOf()
    }
}
