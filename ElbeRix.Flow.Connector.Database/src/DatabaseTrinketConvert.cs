/*
 * Converts a raw field value and its column type into a Trinket. DBNull-typed columns become an
 * empty string, null numeric values become not-a-number, and everything else goes to
 * SimpleTrinket.ConvertToTrinket.
 */
using System;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace ElbeRix.Flow.Connector.Database
{
    internal static class DatabaseTrinketConvert
    {
        public static Trinket GetTrinket(object source, Type type)
        {
            // Decided by the column type, not the value, so any source in a DBNull-typed column
            // gives an empty string.
            if (type == typeof(DBNull))
                return new StringTrinket("");

            if (type.IsNumericType() && (source == null || source is DBNull))
                return NumericTrinket.NotANumber();

            return SimpleTrinket.ConvertToTrinket(source);
        }

        /// <summary>
        /// Nullable types such as int? report TypeCode.Object, so they are not counted as numeric
        /// here.
        /// </summary>
        private static bool IsNumericType(this Type t)
        {
            switch (Type.GetTypeCode(t))
            {
                case TypeCode.Byte:
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.SByte:
                case TypeCode.Single:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                    return true;
                default:
                    return false;
            }
        }
    }
}
