/*
 * Wraps a text value; equality and hashing go by the text alone.
 */
using System;

namespace ElbeRix.Flow.Engine.Runtime.Data
{
    [Serializable]
    public class StringTrinket : SimpleTrinket
    {
        public StringTrinket(string value)
        {
            // Null becomes empty text, so Value, Equals and GetHashCode never meet null.
            Value = value ?? string.Empty;
        }

        public string Value { get; }

        public override object ToNativeType() => Value;

        public override string ToString() => Value;

        public override bool Equals(object obj) => obj is StringTrinket other && other.Value == Value;

        public override int GetHashCode() => Value.GetHashCode();
    }
}
