/*
 * String helpers used as extension methods.
 */
public static class StringExtensions
{
    /// <summary>
    /// "{0} of {1}".FormatWith(1, 3) gives "1 of 3".
    /// </summary>
    public static string FormatWith(this string format, params object[] args)
    {
        return string.Format(format, args);
    }
}
