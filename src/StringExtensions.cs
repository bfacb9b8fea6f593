/*
 * Looks up a string's translation. Without a manager, the original string is returned untrimmed.
 */
using System;

public static class StringExtensions
{
    public static string translate(this string str)
    {
        if (LocalizationManager.instance != null)
        {
            // Only spaces and newlines are trimmed, so " play\n" becomes "play" while tabs are
            // kept.
            return LocalizationManager.instance.GetLocalizedValue(str.Trim(' ', '\n'));
        }
        return str;
    }
}
