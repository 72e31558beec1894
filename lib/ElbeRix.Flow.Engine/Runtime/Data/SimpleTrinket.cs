using System;

namespace ElbeRix.Flow.Engine.Runtime.Data
{
    /// <summary>
    /// A single value: text, number, boolean or date.
    /// </summary>
    [Serializable]
    public abstract class SimpleTrinket : Trinket
    {
        /// <summary>
        /// Wraps a .NET value (as read from a database or a service) in the matching trinket.
        /// Null and DBNull become empty text; numbers become numeric trinkets; anything else is
        /// taken as its text.
        /// </summary>
        public static Trinket ConvertToTrinket(object value)
        {
            switch (value)
            {
                case null:
                case DBNull _:
                    return new StringTrinket(string.Empty);
                case Trinket trinket:
                    return trinket;
                case string s:
                    return new StringTrinket(s);
                case bool b:
                    return new BooleanTrinket(b);
                case DateTime d:
                    return new DateTimeTrinket(d);
                case DateTimeOffset dto:
                    return new DateTimeTrinket(dto.UtcDateTime);
                case byte _:
                case sbyte _:
                case short _:
                case ushort _:
                case int _:
                case uint _:
                case long _:
                case ulong _:
                case decimal _:
                    return new NumericTrinket(System.Convert.ToDecimal(value));
                case float f:
                    return float.IsNaN(f) || float.IsInfinity(f) ? NumericTrinket.NotANumber() : new NumericTrinket((decimal)f);
                case double dbl:
                    return double.IsNaN(dbl) || double.IsInfinity(dbl) ? NumericTrinket.NotANumber() : new NumericTrinket((decimal)dbl);
                default:
                    return new StringTrinket(System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
            }
        }
    }
}
