namespace Renrenex.Shared;

public static class StringExtentions
{
    /// <summary>
    /// The first <paramref name="length"/> characters of the text, or the whole text when it is shorter.
    /// </summary>
    public static string TakeFirst(this string text, int length) => text?.Length > length ? text[..length] : text;
}
