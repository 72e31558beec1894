/*
 * Reads one column as an object: null for database NULL, the raw value for most columns, and a
 * decimal for Oracle Decimal columns even when GetDecimal cannot convert the value.
 */
using System.Data;
using Oracle.ManagedDataAccess.Client;

namespace ElbeRix.Flow.Connector.Database
{
    internal static class OracleReaderEx
    {
        public static object GetDecimalSafeValue(this IDataReader reader, int index)
        {
            // Only Oracle readers with a non-null Decimal column take this path; all other cases
            // fall through to the generic read below.
            if ((reader is OracleDataReader) && reader.GetFieldType(index).Name == "Decimal" && !reader.IsDBNull(index))
            {
                decimal value = default(decimal);
                try
                {
                    value = reader.GetDecimal(index);
                }
                catch (System.InvalidCastException)
                {
                    // The fallback reads the value as a double and parses its text with
                    // NumberStyles.Float, so an exponent form in that text is accepted.
                    value = decimal.Parse(reader.GetDouble(index).ToString(), System.Globalization.NumberStyles.Float);
                }
                return value;
            }

            return reader.IsDBNull(index) ? null : reader.GetValue(index);
        }
    }
}
