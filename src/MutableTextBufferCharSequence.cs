namespace J2N.Text
{
    /// <summary>
    /// A live <see cref="ICharSequence"/> view of a <see cref="TextBuilder"/>'s buffer: it holds the
    /// buffer itself, so later edits of the builder show through it. Without a buffer it is empty.
    /// </summary>
    internal sealed class MutableTextBufferCharSequence : ICharSequence
    {
        private readonly MutableTextBuffer? buffer;

        public MutableTextBufferCharSequence(MutableTextBuffer? buffer)
        {
            this.buffer = buffer;
        }

        public int Length => buffer?.Length ?? 0;

        /// <exception cref="System.ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or not less than <see cref="Length"/>.</exception>
        public char this[int index]
        {
            get
            {
                if (buffer is null)
                    ThrowHelper.ThrowArgumentOutOfRangeException(ExceptionArgument.index);
                return buffer[index];
            }
        }

        public override string ToString() => buffer?.ToString() ?? string.Empty;
    }
}
