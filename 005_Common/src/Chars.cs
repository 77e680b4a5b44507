/*
 * String constants for common separators and whitespace characters.
 */
namespace Common;

public static class Chars
{
    public const string Tab = "\t";
    /// <summary>
    /// Always the CR LF pair, whatever platform the code runs on.
    /// </summary>
    public const string NewLine = "\r\n";
    public const string SemiColon = ";";
    public const string Underscore = "_";
    public const string NonBreakingSpace = "\u00A0";
}
