/*
 * Turns an argument array into a CommandLineDictionary by splitting each argument at its first
 * equals sign into a key and a value.
 */
using System;
using System.Globalization;

namespace SolroNor.CommandLine
{
    public static class Parser
    {
        public static CommandLineDictionary Parse(string[] args, bool caseSensitive)
        {
            var commandLine = new CommandLineDictionary();
            // A null array yields an empty dictionary rather than an error.
            if (args == null)
            {
                return commandLine;
            }
            foreach (string arg in args)
            {
                var key = "";
                var value = "";
                // Only the first '=' splits, so "a=b=c" gives key "a" and value "b=c"; with no '='
                // the value stays empty.
                int p = arg.IndexOf("=", StringComparison.Ordinal);
                if (p == -1)
                {
                    key = arg;
                }
                else
                {
                    key = arg.Substring(0, p);
                    if (arg.Length > p + 1) value = arg.Substring(p + 1, arg.Length - p - 1);
                }
                if (!caseSensitive)
                {
                    // Lowercasing with the invariant culture makes "Name" and "NAME" the same key,
                    // so they count as duplicates below.
                    key = key.ToLower(CultureInfo.InvariantCulture);
                }
                if (commandLine.ContainsKey(key))
                {
                    throw new ArgumentException(
                        "The command line argument '" + key +
                        "' was used multiple times. Please make sure that it is only specified once.");
                }
                commandLine.Add(key, value);
            }
            return commandLine;
        }
    }
}
