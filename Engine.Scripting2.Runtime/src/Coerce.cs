/*
 * Converts script runtime values to text, numbers, booleans and date-times under loose rules, and
 * to a given type through a type-coercion visitor. Each target has a pair of methods. The As
 * method tries the value's kinds in a fixed order and reports success with an out value. The To
 * method wraps that result in Maybe and gives None on failure. Null becomes empty text, zero or
 * false, but never a date-time.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime;

public static class Coerce
{
    /// <summary>
    /// The round-trip format, so date-times become ISO 8601 text that keeps the offset and full
    /// precision.
    /// </summary>
    private const string StringFormat = "o";

    public static Maybe<Value> ToType(Value value, Tau type)
    {
        return type.Accept(TypeCoercionVisitor.Instance, value);
    }

    public static Maybe<string> ToText(Value value)
    {
        return AsText(value, out var text) ? text : Maybe.None;
    }

    public static bool AsText(this Value value, [NotNullWhen(true)] out string? text)
    {
        if (value.IsText(out text))
            return true;

        if (value.IsNull())
        {
            text = "";
            return true;
        }

        if (value.IsNumber(out var number))
        {
            // Current culture may write a comma as the decimal separator, and ParseToNumber turns
            // commas back into dots, so such text reads back as the same number.
            text = number.ToString(CultureInfo.CurrentCulture);
            return true;
        }

        if (value.IsBoolean(out var boolean))
        {
            text = boolean.ToString(CultureInfo.CurrentCulture);
            return true;
        }

        if (value.IsDateTime(out var dateTime))
        {
            text = dateTime.ToString(StringFormat);
            return true;
        }

        return false;
    }

    public static Maybe<decimal> ToNumber(Value value)
    {
        return AsNumber(value, out var number) ? number : Maybe.None;
    }

    public static bool AsNumber(this Value value, out decimal number)
    {
        if (value.IsNumber(out number))
            return true;

        if (value.IsNull())
        {
            number = default;
            return true;
        }

        // Text that does not parse falls past the boolean check, so the method returns false.
        if (value.IsText(out var text) && ParseToNumber(text, out number))
            return true;

        if (value.IsBoolean(out var boolean))
        {
            number = boolean ? 1 : 0;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Commas become dots and the Unicode minus becomes a hyphen before invariant parsing, so "1,5"
    /// gives 1.5 and "−2" gives -2. Float style allows "1e3" but not thousands separators, so
    /// "1,000" reads as 1.
    /// </summary>
    private static bool ParseToNumber(string text, out decimal number) =>
        decimal.TryParse(
            text.Replace(',', '.').Replace('−', '-'),
            NumberStyles.Float,
            CultureInfo.InvariantCulture,
            out number);

    public static Maybe<bool> ToBoolean(Value value)
    {
        return AsBoolean(value, out var boolean) ? boolean : Maybe.None;
    }

    public static bool AsBoolean(this Value value, out bool boolean)
    {
        if (value == Value.True)
        {
            boolean = true;
            return true;
        }

        if (value == Value.False)
        {
            boolean = false;
            return true;
        }

        if (value.IsBoolean(out boolean))
            return true;

        if (value.IsNull())
        {
            boolean = false;
            return true;
        }

        // Any text succeeds here; its truth comes from ConvertToBoolean.
        if (value.IsText(out var text))
        {
            boolean = ConvertToBoolean(text);
            return true;
        }

        if (value.IsNumber(out var number))
        {
            // Any nonzero number is true, including 0.5 or -1.
            boolean = number != 0;
            return true;
        }

        boolean = false;
        return false;
    }

    /// <summary>
    /// Empty text is false. One-character text is false only for "0", and "no" or "false" in any
    /// case are false. All other text, such as "off" or "0.0", is true.
    /// </summary>
    private static bool ConvertToBoolean(string text) =>
        !string.IsNullOrEmpty(text) &&
        text.Length switch
        {
            1    => text[0] != '0',
            2    => !text.Equals("no", StringComparison.OrdinalIgnoreCase),
            5    => !text.Equals("false", StringComparison.OrdinalIgnoreCase),
            _    => true,
        };

    public static Maybe<DateTimeOffset> ToDateTime(Value value)
    {
        return AsDateTime(value, out var dateTime) ? dateTime : Maybe.None;
    }

    public static bool AsDateTime(this Value value, out DateTimeOffset dateTime)
    {
        // Unlike the other conversions, null fails here and leaves the default date.
        if (value.IsNull())
        {
            dateTime = default;
            return false;
        }
        
        if (value.IsDateTime(out dateTime))
            return true;

        // This TryParse overload uses the current culture, so the text formats it accepts depend
        // on it.
        if (value.IsText(out var text) && DateTimeOffset.TryParse(text, out dateTime))
            return true;

        return false;
    }
}
