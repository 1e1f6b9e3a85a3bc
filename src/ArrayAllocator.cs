namespace J2N.Buffers
{
    /// <summary>
    /// Hands out the arrays that a buffer stores its elements in, and takes them back when the
    /// buffer no longer needs them.
    /// </summary>
    /// <typeparam name="T">The type of the elements.</typeparam>
    internal abstract class ArrayAllocator<T>
    {
        /// <summary>
        /// Gets an array of at least <paramref name="minimumLength"/> elements. Its contents are
        /// undefined.
        /// </summary>
        public abstract T[] Rent(int minimumLength);

        /// <summary>
        /// Gives back an array that <see cref="Rent(int)"/> handed out. The caller uses it no more.
        /// </summary>
        public abstract void Return(T[] array);
    }
}
