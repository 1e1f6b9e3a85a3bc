namespace J2N.Text
{
    /// <summary>
    /// A sequence whose elements can be copied into an array.
    /// </summary>
    /// <typeparam name="T">The type of the elements.</typeparam>
    public interface ICopyable<T>
    {
        /// <summary>
        /// Copies <paramref name="count"/> elements from <paramref name="sourceIndex"/> of this
        /// sequence into <paramref name="destination"/>, starting at <paramref name="destinationIndex"/>.
        /// </summary>
        void CopyTo(int sourceIndex, T[] destination, int destinationIndex, int count);
    }
}
