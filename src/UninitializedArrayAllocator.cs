using System;

namespace J2N.Buffers
{
    /// <summary>
    /// Allocates new arrays without zeroing them. Returned arrays are left to the garbage collector.
    /// </summary>
    /// <typeparam name="T">The type of the elements.</typeparam>
    internal sealed class UninitializedArrayAllocator<T> : ArrayAllocator<T>
    {
        public static UninitializedArrayAllocator<T> Default { get; } = new UninitializedArrayAllocator<T>();

        private UninitializedArrayAllocator() { }

        public override T[] Rent(int minimumLength) => GC.AllocateUninitializedArray<T>(minimumLength);

        public override void Return(T[] array)
        {
            // Nothing to give back: the array is not pooled, and the garbage collector reclaims it
            // once no reference to it remains.
        }
    }
}
