using System;
using System.Linq;
using Newtonsoft.Json;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    public static partial class SharedCustomPropertyExtensions
    {
        private const char ColumnSeparator = ',';

        /// <summary>
        /// The column names; none when Columns is empty.
        /// </summary>
        public static string[] ColumnArray(this SharedCustomProperty property)
        {
            return string.IsNullOrEmpty(property?.Columns)
                ? new string[0]
                : property.Columns.Split(ColumnSeparator).Select(c => c.Trim()).Where(c => c.Length > 0).ToArray();
        }

        public static void SetColumns(this SharedCustomProperty property, string[] columns)
        {
            property.Columns = columns == null || columns.Length == 0 ? null : string.Join(ColumnSeparator.ToString(), columns);
        }

        /// <summary>
        /// The table rows held in Value, one array of cells per row; none when Value is empty.
        /// </summary>
        public static string[][] ValueAs2DStrings(this SharedCustomProperty property)
        {
            if (string.IsNullOrEmpty(property?.Value))
                return new string[0][];
            return JsonConvert.DeserializeObject<string[][]>(property.Value) ?? new string[0][];
        }

        public static void SetValueFrom2DStrings(this SharedCustomProperty property, string[][] rows)
        {
            property.Value = rows == null ? null : JsonConvert.SerializeObject(rows);
        }
    }
}
