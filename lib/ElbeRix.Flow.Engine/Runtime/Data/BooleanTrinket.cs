/*
 * Holds an unchangeable bool whose equality and hash follow that value, so two trinkets holding
 * true are equal.
 */
using System;

namespace ElbeRix.Flow.Engine.Runtime.Data
{
    [Serializable]
    public class BooleanTrinket : SimpleTrinket
    {
        public BooleanTrinket(bool value)
        {
            Value = value;
        }

        public bool Value { get; }

        public override object ToNativeType() => Value;

        /// <summary>
        /// Workflow texts show booleans as "True" and "False".
        /// </summary>
        public override string ToString() => Value ? "True" : "False";

        /// <summary>
        /// Only another BooleanTrinket can match. Null, or another trinket kind, gives false.
        /// </summary>
        public override bool Equals(object obj) => obj is BooleanTrinket other && other.Value == Value;

        public override int GetHashCode() => Value.GetHashCode();
    }
}
