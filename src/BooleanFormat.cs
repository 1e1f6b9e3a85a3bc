namespace J2N.Text
{
    /// <summary>
    /// Specifies how a <see cref="bool"/> is written as text.
    /// </summary>
    public enum BooleanFormat
    {
        /// <summary>
        /// The text that <see cref="bool.ToString()"/> gives: <c>True</c> or <c>False</c>.
        /// </summary>
        Default = 0,
    }
}
