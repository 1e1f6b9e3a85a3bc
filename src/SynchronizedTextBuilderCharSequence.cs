namespace J2N.Text
{
    /// <summary>
    /// A live <see cref="ICharSequence"/> view of a <see cref="SynchronizedTextBuilder"/>. Each read
    /// takes the builder's <see cref="SynchronizedTextBuilder.SyncRoot"/>.
    /// </summary>
    internal sealed class SynchronizedTextBuilderCharSequence : ICharSequence
    {
        private readonly SynchronizedTextBuilder text;

        /// <exception cref="System.ArgumentNullException"><paramref name="text"/> is <c>null</c>.</exception>
        public SynchronizedTextBuilderCharSequence(SynchronizedTextBuilder text)
        {
            if (text is null)
                ThrowHelper.ThrowArgumentNullException(ExceptionArgument.text);
            this.text = text;
        }

        public int Length
        {
            get
            {
                lock (text.SyncRoot)
                    return text.buffer.Length;
            }
        }

        /// <exception cref="System.ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or not less than <see cref="Length"/>.</exception>
        public char this[int index]
        {
            get
            {
                lock (text.SyncRoot)
                    return text.buffer[index];
            }
        }

        public override string ToString()
        {
            lock (text.SyncRoot)
                return text.buffer.ToString();
        }
    }
}
