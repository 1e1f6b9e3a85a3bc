using System;
using System.Diagnostics.CodeAnalysis;

namespace J2N.Text
{
    /// <summary>
    /// Throws the exceptions of the argument checks, so that the throw statements stay out of the
    /// small inlined members that call these methods.
    /// </summary>
    internal static class ThrowHelper
    {
        [DoesNotReturn]
        public static void ThrowArgumentNullException(ExceptionArgument argument)
        {
            throw new ArgumentNullException(argument.ToString());
        }

        [DoesNotReturn]
        public static void ThrowArgumentOutOfRangeException(ExceptionArgument argument)
        {
            throw new ArgumentOutOfRangeException(argument.ToString());
        }

        [DoesNotReturn]
        public static void ThrowArgumentOutOfRangeException()
        {
            throw new ArgumentOutOfRangeException();
        }
    }
}
