using System;
using System.Globalization;

namespace ElbeRix.Framework.Serialization
{
    /// <summary>
    /// Turns values into display text in the client's culture.
    /// </summary>
    public class Formatter
    {
        public Formatter(CultureInfo culture)
        {
            Culture = culture;
        }

        public CultureInfo Culture { get; }

        public string Format(object value)
        {
            return value is IFormattable formattable ? formattable.ToString(null, Culture) : value?.ToString() ?? "";
        }
    }
}
