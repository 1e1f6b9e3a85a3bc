namespace J2N.Text
{
    /// <summary>
    /// A readable sequence of <see cref="char"/> values.
    /// </summary>
    public interface ICharSequence
    {
        /// <summary>
        /// Gets the number of chars in the sequence.
        /// </summary>
        int Length { get; }

        /// <summary>
        /// Gets the char at <paramref name="index"/>.
        /// </summary>
        /// <param name="index">The zero-based position of the char.</param>
        /// <exception cref="System.ArgumentOutOfRangeException"><paramref name="index"/> is less than zero or not less than <see cref="Length"/>.</exception>
        char this[int index] { get; }
    }
}
