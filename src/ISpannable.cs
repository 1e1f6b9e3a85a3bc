namespace J2N.Text
{
    /// <summary>
    /// Marks a type whose contents can be viewed as a span of <typeparamref name="T"/>, through the
    /// AsSpan and AsMemory extensions of that type.
    /// </summary>
    /// <typeparam name="T">The type of the elements.</typeparam>
    public interface ISpannable<T>
    {
    }
}
