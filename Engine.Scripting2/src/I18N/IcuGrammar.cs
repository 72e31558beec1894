using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.I18N;

/// <summary>
/// Utility methods for parsing ICU MessageFormat-style messages and extracting
/// the <c>{name}</c> argument references.
/// </summary>
internal static class IcuGrammar
{
    /// <summary>
    /// Returns the set of argument names referenced by ICU placeholders in
    /// <paramref name="message"/>.  Handles nested plural/select forms and
    /// filters out names that are not valid identifiers.
    /// </summary>
    public static ImmutableHashSet<string> ExtractArguments(string message)
    {
        var args = ImmutableHashSet.CreateBuilder<string>(StringComparer.Ordinal);

        // Only top-level brace pairs are visited here; placeholders nested inside plural or select
        // branches are reached through the recursion below.
        foreach (var argSpan in ArgumentSpans(message))
        {
            // Argument name is everything before the first comma (for plural/select forms)
            // or the whole span (for a plain {name} placeholder).
            var name = ArgName(argSpan);
            // Names that are not valid identifiers are dropped so they can never become record
            // fields or parameter names, for example a '#' inside a plural branch.
            if (name is not null && ExpressionGrammar.IsValidIdentifier(name))
                args.Add(name);

            // Recurse into sub-message spans for plural/select forms.
            foreach (var sub in SubMessages(argSpan))
            foreach (var nested in ExtractArguments(sub))
                args.Add(nested);
        }

        return args.ToImmutable();
    }

    /// <summary>
    /// Yields the content between each top-level <c>{</c>…<c>}</c> pair in
    /// <paramref name="message"/>, correctly handling nested braces.
    /// </summary>
    private static IEnumerable<string> ArgumentSpans(string message)
    {
        // An unmatched opening brace stops the scan entirely, so any text after it is never
        // searched. For "{a} {b" only "a" is yielded.
        int i = 0;
        while (i < message.Length)
        {
            int open = message.IndexOf('{', i);
            if (open == -1) yield break;

            int close = FindMatchingCloseBrace(message, open);
            if (close == -1) yield break;

            // The span excludes its own braces; for "{n, plural, one {x}}" it is "n, plural, one
            // {x}".
            yield return message[(open + 1)..close];
            i = close + 1;
        }
    }

    /// <summary>
    /// Yields the inner sub-message strings from a plural/select span, i.e. the
    /// content between nested top-level <c>{</c>…<c>}</c> pairs inside the span.
    /// </summary>
    private static IEnumerable<string> SubMessages(string argumentSpan)
    {
        // Same scan as ArgumentSpans, applied inside one span; for "n, plural, one {x} other {y}"
        // it yields "x" and "y".
        int i = 0;
        while (i < argumentSpan.Length)
        {
            int open = argumentSpan.IndexOf('{', i);
            if (open == -1) yield break;

            int close = FindMatchingCloseBrace(argumentSpan, open);
            if (close == -1) yield break;

            yield return argumentSpan[(open + 1)..close];
            i = close + 1;
        }
    }

    /// <summary>
    /// Extracts the argument name from an argument span.
    /// For a plain <c>{name}</c> span the whole span is the name.
    /// For a plural/select form <c>{name, plural, …}</c> the name is the text
    /// before the first comma.
    /// </summary>
    private static string? ArgName(string argSpan)
    {
        // A span without a comma is trimmed and returned whole, even if empty, and the identifier
        // check in the caller rejects it.
        int comma = argSpan.IndexOf(',');
        if (comma == -1)
            return argSpan.Trim();

        string name = argSpan[..comma].Trim();
        return name.Length > 0 ? name : null;
    }

    /// <summary>
    /// Returns the index of the <c>}</c> that closes the <c>{</c> at
    /// <paramref name="openBraceIndex"/>, correctly counting nested braces.
    /// Returns <c>-1</c> if no matching close brace is found.
    /// </summary>
    private static int FindMatchingCloseBrace(string message, int openBraceIndex)
    {
        // Counts raw braces only, with no handling of ICU apostrophe quoting, so a quoted brace
        // still changes the depth.
        int depth = 1;
        for (int i = openBraceIndex + 1; i < message.Length; i++)
        {
            if (message[i] == '{') depth++;
            else if (message[i] == '}')
            {
                depth--;
                if (depth == 0) return i;
            }
        }
        return -1;
    }
}
