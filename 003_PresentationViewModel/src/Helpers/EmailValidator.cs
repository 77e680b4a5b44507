/*
 * Checks an e-mail address with one regular expression; Regex.IsMatch throws ArgumentNullException
 * on null.
 */
using System.Text.RegularExpressions;

namespace Presentation.ViewModel.Helpers;

public static class EmailValidator
{
    /// <summary>
    /// The pattern needs an alphanumeric first character, an @, dot-separated domain labels, and a
    /// final label of two or more letters.
    /// </summary>
    private const string EmailPattern = @"^[a-zA-Z0-9][a-zA-Z0-9._%+-]*@[a-zA-Z0-9-]+(?:\.[a-zA-Z0-9-]+)*\.[a-zA-Z]{2,}$";

    public static bool IsValid(string email)
    {
        return Regex.IsMatch(email, EmailPattern);
    }
}
