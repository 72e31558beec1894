/*
 * Models one localizable phrase: a name, a description and a message per language code, with its
 * ICU argument names collected once at construction. TryCreateMessageFromTemplate turns a flow
 * text template into a message with {name} placeholders and a usage function that prints a
 * matching call, and CreatePhraseName proposes a camelCase name for short messages.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Typing;
using System.Text;
using System.Text.RegularExpressions;

namespace Engine.Scripting2.I18N;

public class Phrase(
    string name,
    string description,
    IReadOnlyDictionary<string, string> message
)
{
    public string Name { get; } = name;
    public string Description { get; } = description;
    public IReadOnlyDictionary<string, string> Message { get; } = message;
    public IReadOnlyList<string> Arguments { get; } = ExtractArguments(message);

    /// <summary>
    /// An absent or empty entry for lang falls back to the '*' entry, and a missing '*' entry gives
    /// an empty string; GetMessageOrEmpty has no fallback.
    /// </summary>
    public string GetMessage(string lang) =>
        Message.GetOrNone(lang).Where(s => !string.IsNullOrEmpty(s)).OrElse(Message.GetOrNone(Phrasebook.DefaultLangCode)).Otherwise("");

    public string GetMessageOrEmpty(string lang) => Message.GetOrNone(lang).Otherwise("");

    public static bool TryCreateMessageFromTemplate(string template, out string message, out Func<string, string> usage)
    {
        FlowTextTemplate parsed = FlowTextTemplate.Parse(template);

        if (!parsed.AllExpressions.Any())
        {
            message = template;
            usage = name => name;
            return true;
        }

        StringBuilder sb = new();
        int nextArgId = 1;
        var usageArgs = new List<(string Name, string Signature)>();

        foreach (var segment in parsed.Segments)
        {
            if (segment.IsText(out string text))
            {
                sb.Append(text);
                continue;
            }

            if (segment.IsExpression(out FlowExpression expr))
            {
                // A derived name is used unless it was recorded earlier for different source text;
                // an identical repeat reuses it without a new usage entry, while a clash falls
                // through to a numbered name.
                if (GenerateExpressionName(expr.Node.Item).TryGetValue(out var exprName)
                    && !usageArgs.Any(a => a.Name == exprName && a.Signature != expr.Source))
                {
                    if (!usageArgs.Any(a => a.Name == exprName))
                        usageArgs.Add((exprName, expr.Source));

                    sb.Append($"{{{exprName}}}");
                    continue;
                }
                else
                {
                    // Numbering starts at arg1 and advances only here, so two unnamed expressions
                    // become {arg1} and {arg2}.
                    string argName = $"arg{nextArgId++}";
                    if (!usageArgs.Any(a => a.Name == argName))
                        usageArgs.Add((argName, expr.Source));

                    sb.Append($"{{{argName}}}");
                }
            }
        }

        message = sb.ToString();
        usage = name =>
        {
            // For a phrase named greet: one entry from user.name gives greet(user.name); entries
            // from user.name and n give greet({name: user.name, n: n}), the record shape
            // Phrasebook types for several arguments.
            if (usageArgs.Count == 1)
                return $"{name}({parsed.AllExpressions.First().Source})";

            var properties = string.Join(", ", usageArgs.Select(arg => arg.Name + ": " + arg.Signature));
            return $"{name}({{{properties}}})";
        };
        return true;
    }

    /// <summary>
    /// A lone identifier keeps its name, a member path such as user.name gives name, a one-argument
    /// call takes its argument's name, and any other expression is named only when exactly one
    /// identifier is found; otherwise none.
    /// </summary>
    private static Maybe<string> GenerateExpressionName(ISynExpr expression)
    {
        if (expression.IsSingleIdentifier(out var singleIdentifier))
            return singleIdentifier;

        if (expression.IsMemberPath(out var memberPath))
            return memberPath.AllNames.Last();

        if (expression.IsFunctionCall(out _, out var args) && args.Count == 1)
            return GenerateExpressionName(args[0].Item);

        var first2Identifiers = expression.AllIdentifiers().Take(2).ToArray();
        if (first2Identifiers.Length == 1)
            return first2Identifiers[0];

        return Maybe.None;
    }

    private const int MaxWordCountForAutoNaming = 5;
    private const int MaxLengthForAutoNaming = 40;

    public static Maybe<string> CreatePhraseName(string message)
    {
        if (string.IsNullOrWhiteSpace(message))
            return Maybe.None;

        // Placeholders are dropped before words are counted, so 'Hello {name}' is judged on Hello
        // alone.
        message = Regex.Replace(message, @"\{.*?}", "");
        string[] words = message
            .Split([' ', '\t', '\n'], StringSplitOptions.RemoveEmptyEntries)
            .Select(w => new string(w.Where(char.IsLetterOrDigit).ToArray()))
            .Where(w => !string.IsNullOrEmpty(w))
            .ToArray();

        if (words.Length == 0)
            return Maybe.None;

        if (words.Length > MaxWordCountForAutoNaming)
            return Maybe.None;

        if (words.Sum(w => w.Length) > MaxLengthForAutoNaming)
            return Maybe.None;

        // For 'Save all Files!' the words are Save, all and Files, giving the candidate
        // saveAllFiles.
        string candidate =
            words[0].ToLowerInvariant() +
            string.Concat(words.Skip(1).Select(w =>
                char.ToUpperInvariant(w[0]) + w.Substring(1).ToLowerInvariant()));

        if (ExpressionGrammar.IsValidIdentifier(candidate)) return candidate;

        return Maybe.None;
    }

    private static IReadOnlyList<string> ExtractArguments(IReadOnlyDictionary<string, string> message) =>
        [.. message.Values.SelectMany(ExtractArguments).Distinct()];

    private static IReadOnlyCollection<string> ExtractArguments(string message) =>
        IcuGrammar.ExtractArguments(message);
}
