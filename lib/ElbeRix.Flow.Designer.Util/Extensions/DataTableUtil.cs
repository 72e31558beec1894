using System.Data;
using System.Linq;

namespace ElbeRix.Flow.Designer.Util.Extensions
{
    /// <summary>
    /// Turns rows of texts into a DataTable with text columns and back.
    /// </summary>
    public static class DataTableUtil
    {
        /// <summary>
        /// A table with one text column per name and one row per array; cells missing from a short
        /// row stay empty, cells beyond the columns are dropped.
        /// </summary>
        public static DataTable FromArrays(string[] columns, string[][] rows)
        {
            var table = new DataTable();
            foreach (var column in columns)
            {
                table.Columns.Add(column, typeof(string));
            }

            foreach (var row in rows ?? new string[0][])
            {
                var dataRow = table.NewRow();
                for (var i = 0; i < columns.Length && i < row.Length; i++)
                {
                    dataRow[i] = row[i];
                }
                table.Rows.Add(dataRow);
            }

            return table;
        }

        /// <summary>
        /// The rows' cells in the order of the given columns, read by column name; empty cells give
        /// empty texts.
        /// </summary>
        public static string[][] DataFromDataRows(string[] columns, DataRow[] rows)
        {
            return rows
                .Select(row => columns.Select(column => row.Table.Columns.Contains(column) && row[column] != System.DBNull.Value ? row[column]?.ToString() ?? string.Empty : string.Empty).ToArray())
                .ToArray();
        }
    }
}
