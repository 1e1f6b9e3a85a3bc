using System;

namespace J2N.Text
{
    /// <summary>
    /// A sequence whose elements can be copied into a <see cref="Span{T}"/>.
    /// </summary>
    /// <typeparam name="T">The type of the elements.</typeparam>
    public interface ISpanCopyable<T>
    {
        /// <summary>
        /// Copies <paramref name="count"/> elements from <paramref name="sourceIndex"/> of this
        /// sequence into <paramref name="destination"/>.
        /// </summary>
        void CopyTo(int sourceIndex, Span<T> destination, int count);
    }
}
