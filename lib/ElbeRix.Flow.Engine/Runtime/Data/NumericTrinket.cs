using System;
using System.Globalization;

namespace ElbeRix.Flow.Engine.Runtime.Data
{
    /// <summary>
    /// A number, or "not a number" (an empty numeric value, e.g. a NULL number column).
    /// </summary>
    [Serializable]
    public class NumericTrinket : SimpleTrinket
    {
        public NumericTrinket(decimal value)
        {
            Value = value;
        }

        private NumericTrinket()
        {
            Value = null;
        }

        public static NumericTrinket NotANumber() => new NumericTrinket();

        public decimal? Value { get; }

        public bool IsNotANumber => Value == null;

        public override object ToNativeType() => Value;

        /// <summary>
        /// Invariant culture, without trailing zeros; not-a-number is shown as empty text.
        /// </summary>
        public override string ToString() => Value == null ? string.Empty : (Value.Value / 1.0000000000000000000000000000m).ToString(CultureInfo.InvariantCulture);

        public override bool Equals(object obj) => obj is NumericTrinket other && other.Value == Value;

        public override int GetHashCode() => Value.GetHashCode();
    }
}
