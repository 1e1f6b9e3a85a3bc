/*
 * Builds text in a MutableTextBuffer whose arrays come from a PooledArrayAllocator, and reuses
 * TextBuilder for all text operations. Every constructor makes a fresh buffer through CreateBuffer
 * and runs the Initialize overload that matches its own arguments. It then passes the buffer that
 * call returns to the base constructor. Dispose passes disposal on to that same buffer, so a
 * builder should be disposed once the caller is finished with it.
 */
using J2N.Buffers;
using System;
using System.Buffers;
using System.Runtime.CompilerServices;
using System.Text;

namespace J2N.Text
{
    // Note: PooledTextBuilder is sealed because it implements IDisposable

    public sealed class PooledTextBuilder : TextBuilder, IBufferWriter<char>, ISpannable<char>, ISpanCopyable<char>, ICopyable<char>, IDisposable
    {
        /// <summary>
        /// The object initializer sets ClearExposedBuffers before any Initialize overload runs on
        /// the result, so the flag already applies while the starting text is loaded.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static MutableTextBuffer CreateBuffer()
        {
            return new MutableTextBuffer(PooledArrayAllocator<char>.Uncleared) { ClearExposedBuffers = true };
        }

        public PooledTextBuilder()
            : base(CreateBuffer().Initialize())
        {
        }

        public PooledTextBuilder(int capacity)
            : base(CreateBuffer().Initialize(capacity))
        { }

        public PooledTextBuilder(string value)
             : base(CreateBuffer().Initialize(value))
        { }

        public PooledTextBuilder(string value, int capacity)
            : base(CreateBuffer().Initialize(value, capacity))
        { }

        public PooledTextBuilder(string value, int startIndex, int length, int capacity)
            : base(CreateBuffer().Initialize(value, startIndex, length, capacity))
        { }

        public PooledTextBuilder(int capacity, int maxCapacity)
            : base(CreateBuffer().Initialize(capacity, maxCapacity))
        { }

        public PooledTextBuilder(ReadOnlySpan<char> value)
            : base(CreateBuffer().Initialize(value))
        { }

        public PooledTextBuilder(ReadOnlySpan<char> value, int capacity)
            : base(CreateBuffer().Initialize(value, capacity))
        { }

        public PooledTextBuilder(StringBuilder value)
             : base(CreateBuffer().Initialize(value))
        { }

        public PooledTextBuilder(StringBuilder value, int capacity)
            : base(CreateBuffer().Initialize(value, capacity))
        { }

        public PooledTextBuilder(StringBuilder value, int startIndex, int length, int capacity)
            : base(CreateBuffer().Initialize(value, startIndex, length, capacity))
        { }

        public PooledTextBuilder(ICharSequence value)
            : base(CreateBuffer().Initialize(value))
        { }

        /// <summary>
        /// The buffer field is the one the base constructor received from CreateBuffer, so this
        /// disposes exactly the buffer this builder created.
        /// </summary>
        public void Dispose()
        {
            this.buffer.Dispose();
        }
    }
}
