using System;

namespace J2N.Text
{
    /// <summary>
    /// Enumerates the chunks of a builder's text with <c>foreach</c>. The text is one array, so it
    /// comes as one chunk; the chunk is a view of the storage and is good until the next change.
    /// </summary>
    public struct TextBuilderChunkEnumerator
    {
        private readonly MutableTextBuffer buffer;
        private bool moved;

        internal TextBuilderChunkEnumerator(MutableTextBuffer buffer)
        {
            this.buffer = buffer;
            moved = false;
        }

        /// <summary>
        /// Returns this enumerator, so that <c>foreach</c> can take it.
        /// </summary>
        public TextBuilderChunkEnumerator GetEnumerator() => this;

        /// <summary>
        /// Moves to the one chunk; returns <c>false</c> after it.
        /// </summary>
        public bool MoveNext()
        {
            if (moved)
                return false;
            moved = true;
            return true;
        }

        /// <summary>
        /// Gets the chunk: the whole text.
        /// </summary>
        public ReadOnlyMemory<char> Current => new ReadOnlyMemory<char>(buffer.m_Chars, 0, buffer.Length);
    }
}
