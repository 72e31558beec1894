/*
 * Holds an unchangeable DateTime as a simple trinket, with equality and hash based on that value.
 */
using System;
using System.Globalization;

namespace ElbeRix.Flow.Engine.Runtime.Data
{
    [Serializable]
    public class DateTimeTrinket : SimpleTrinket
    {
        public DateTimeTrinket(DateTime value)
        {
            Value = value;
        }

        public DateTime Value { get; }

        public override object ToNativeType() => Value;

        /// <summary>
        /// ISO 8601, the form workflow texts and services exchange dates in.
        /// </summary>
        public override string ToString() => Value.ToString("o", CultureInfo.InvariantCulture);

        /// <summary>
        /// DateTime equality compares ticks and ignores Kind. A UTC value and a local value with
        /// the same ticks are therefore equal, even though their "o" strings differ.
        /// </summary>
        public override bool Equals(object obj) => obj is DateTimeTrinket other && other.Value == Value;

        public override int GetHashCode() => Value.GetHashCode();
    }
}
