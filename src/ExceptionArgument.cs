namespace J2N.Text
{
    /// <summary>
    /// The names of the arguments that <see cref="ThrowHelper"/> reports. Each member is spelled
    /// as the parameter it stands for, so its name is the parameter name in the exception.
    /// </summary>
    internal enum ExceptionArgument
    {
        text,
        start,
        startIndex,
        index,
        value,
        capacity,
        maxCapacity,
        count,
        valueCount,
        repeatCount,
        sizeHint,
        destination,
        codePoint,
        codePointOffset,
        oldValue,
        format,
    }
}
