using System.Buffers;

namespace J2N.Buffers
{
    /// <summary>
    /// Rents arrays from <see cref="ArrayPool{T}.Shared"/> and returns them to it.
    /// </summary>
    /// <typeparam name="T">The type of the elements.</typeparam>
    internal sealed class PooledArrayAllocator<T> : ArrayAllocator<T>
    {
        /// <summary>
        /// Returns arrays to the pool without clearing them, so a later renter may see old contents.
        /// </summary>
        public static PooledArrayAllocator<T> Uncleared { get; } = new PooledArrayAllocator<T>();

        private PooledArrayAllocator() { }

        public override T[] Rent(int minimumLength) => ArrayPool<T>.Shared.Rent(minimumLength);

        public override void Return(T[] array) => ArrayPool<T>.Shared.Return(array, clearArray: false);
    }
}
