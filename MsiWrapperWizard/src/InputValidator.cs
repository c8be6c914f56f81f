/*
 * Provides static checks for wizard input; each returns true on success and otherwise false with a
 * message in errorMessage, which stays null when the check passes.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

internal sealed partial class InputValidator
{
    public static bool ValidateInputFile(string value, out string errorMessage)
    {
        errorMessage = null;
        if (string.IsNullOrWhiteSpace(value))
        {
            // The blank, missing-file and wrong-extension messages are all formatted with the same
            // argument.
            errorMessage = string.Format(Strings.Get(-917737736), Strings.Get(-917737828));
            return false;
        }
        if (!File.Exists(value))
        {
            errorMessage = string.Format(Strings.Get(-917737898), Strings.Get(-917737828));
            return false;
        }
        // Path.GetExtension keeps the dot and is lowercased first, so the extension check ignores
        // case; a path with no extension gives an empty string and fails.
        if (!new string[4]
        {
            Strings.Get(-917737966),
            Strings.Get(-917737939),
            Strings.Get(-917737928),
            Strings.Get(-917737933)
        }.Contains(Path.GetExtension(value).ToLower()))
        {
            errorMessage = string.Format(Strings.Get(-917737522), Strings.Get(-917737828));
            return false;
        }
        return true;
    }

    public static bool ValidateMatchesPattern(string value, out string errorMessage)
    {
        errorMessage = null;
        Regex regex = new Regex(Strings.Get(-917737488), RegexOptions.IgnoreCase);
        // A null value makes IsMatch throw ArgumentNullException rather than fail the check.
        if (!regex.IsMatch(value))
        {
            errorMessage = Strings.Get(-917737653);
            return false;
        }
        return true;
    }

    public static bool ValidateVersionNumbers(string value, out string errorMessage)
    {
        errorMessage = null;
        Regex regex = new Regex(Strings.Get(-917737692), RegexOptions.IgnoreCase);
        if (regex.IsMatch(value))
        {
            Match match = regex.Match(value);
            int major = int.Parse(match.Groups[Strings.Get(-917739343)].Value);
            int minor = int.Parse(match.Groups[Strings.Get(-917739443)].Value);
            int build = int.Parse(match.Groups[Strings.Get(-917739431)].Value);
            int revision = int.Parse(match.Groups[Strings.Get(-917739435)].Value);
            // Each of the four captured parts must lie between 0 and 65535. A value that matches
            // the pattern but has a part of 70000 still fails, with the same message as a
            // non-match.
            if (major >= 0 && major <= 65535 && minor >= 0 && minor <= 65535 && build >= 0 && build <= 65535 && revision >= 0 && revision <= 65535)
            {
                return true;
            }
        }
        errorMessage = Strings.Get(-917739421);
        return false;
    }

    public static bool ValidateNonEmptyValue(string value, out string errorMessage)
    {
        errorMessage = null;
        if (!string.IsNullOrWhiteSpace(value))
        {
            return true;
        }
        errorMessage = Strings.Get(-917739056);
        return false;
    }

    /// <summary>
    /// Uses the same blank test as ValidateNonEmptyValue and differs only in the message it
    /// returns.
    /// </summary>
    public static bool ValidateNonEmptyText(string value, out string errorMessage)
    {
        errorMessage = null;
        if (!string.IsNullOrWhiteSpace(value))
        {
            return true;
        }
        errorMessage = Strings.Get(-917739020);
        return false;
    }
}
