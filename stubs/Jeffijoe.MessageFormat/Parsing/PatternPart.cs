// Replacement for Jeffijoe.MessageFormat (not served here): the kinds of piece a parsed message holds.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Jeffijoe.MessageFormat.Parsing
{
    internal abstract class PatternPart
    {
        public abstract void Render(StringBuilder output, IReadOnlyDictionary<string, object> args, string hash);

        protected static object Lookup(IReadOnlyDictionary<string, object> args, string name)
        {
            if (!args.TryGetValue(name, out var value))
                throw new VariableNotFoundException(name);
            return value;
        }

        protected static string ToText(object value)
        {
            if (value == null)
                return string.Empty;
            if (value is IFormattable formattable)
                return formattable.ToString(null, CultureInfo.CurrentCulture);
            return value.ToString();
        }
    }

    internal sealed class TextPart : PatternPart
    {
        private readonly string text;

        public TextPart(string text)
        {
            this.text = text;
        }

        public override void Render(StringBuilder output, IReadOnlyDictionary<string, object> args, string hash) => output.Append(text);
    }

    /// <summary>A '#' in a plural case; outside one it stays a '#'.</summary>
    internal sealed class HashPart : PatternPart
    {
        public override void Render(StringBuilder output, IReadOnlyDictionary<string, object> args, string hash) => output.Append(hash ?? "#");
    }

    /// <summary>"{name}": the argument's value as text.</summary>
    internal sealed class ArgumentPart : PatternPart
    {
        private readonly string name;

        public ArgumentPart(string name)
        {
            this.name = name;
        }

        public override void Render(StringBuilder output, IReadOnlyDictionary<string, object> args, string hash) => output.Append(ToText(Lookup(args, name)));
    }

    /// <summary>
    /// "{name, plural, offset:N =0 {...} one {...} other {...}}": an exact "=value" case is matched
    /// against the argument itself; otherwise the English category of (value - offset) is taken:
    /// "zero" for 0 where such a case exists, "one" for 1, else "other".
    /// </summary>
    internal sealed class PluralPart : PatternPart
    {
        private readonly string name;
        private readonly decimal offset;
        private readonly IReadOnlyList<KeyValuePair<string, Pattern>> cases;

        public PluralPart(string name, decimal offset, IReadOnlyList<KeyValuePair<string, Pattern>> cases)
        {
            this.name = name;
            this.offset = offset;
            this.cases = cases;
        }

        public override void Render(StringBuilder output, IReadOnlyDictionary<string, object> args, string hash)
        {
            var value = Lookup(args, name);
            decimal number;
            try
            {
                // The number is read as a decimal here, while the library's pluralizers take a
                // double.
                number = value is string s
                    ? decimal.Parse(s, NumberStyles.Number, CultureInfo.InvariantCulture)
                    : Convert.ToDecimal(value ?? 0m, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                throw new FormatException("The plural argument '" + name + "' is no number: " + ToText(value), ex);
            }

            decimal shown = number - offset;
            var chosen = Exact(number) ?? Case(Category(shown)) ?? Case("other")
                ?? throw new FormatException("The plural of '" + name + "' has no case for " + ToText(number) + " and no 'other' case");
            chosen.Render(output, args, ToText(shown));
        }

        private Pattern Exact(decimal number)
        {
            foreach (var c in cases)
            {
                if (c.Key.StartsWith("=", StringComparison.Ordinal)
                    && decimal.TryParse(c.Key.Substring(1), NumberStyles.Number, CultureInfo.InvariantCulture, out var exact)
                    && exact == number)
                    return c.Value;
            }

            return null;
        }

        /// <summary>
        /// Only these English rules exist here, whatever the culture, where the library picks a
        /// pluralizer by locale.
        /// </summary>
        private string Category(decimal number)
        {
            if (number == 0 && Case("zero") != null)
                return "zero";
            return number == 1 ? "one" : "other";
        }

        private Pattern Case(string key)
        {
            foreach (var c in cases)
            {
                if (c.Key == key)
                    return c.Value;
            }

            return null;
        }
    }

    /// <summary>"{name, select, a {...} b {...} other {...}}": the case named by the argument's text, else "other".</summary>
    internal sealed class SelectPart : PatternPart
    {
        private readonly string name;
        private readonly IReadOnlyList<KeyValuePair<string, Pattern>> cases;

        public SelectPart(string name, IReadOnlyList<KeyValuePair<string, Pattern>> cases)
        {
            this.name = name;
            this.cases = cases;
        }

        public override void Render(StringBuilder output, IReadOnlyDictionary<string, object> args, string hash)
        {
            var value = Lookup(args, name);
            string key = value is bool b ? (b ? "true" : "false") : ToText(value);
            Pattern chosen = null, other = null;
            foreach (var c in cases)
            {
                if (c.Key == key)
                    chosen = c.Value;
                if (c.Key == "other")
                    other = c.Value;
            }

            chosen = chosen ?? other ?? throw new FormatException("The select of '" + name + "' has no case '" + key + "' and no 'other' case");
            chosen.Render(output, args, hash);
        }
    }
}
