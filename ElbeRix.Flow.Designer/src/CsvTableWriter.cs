/*
 * Turns a DataTable into CSV text: one header line of column names, then one line per row, with
 * fields joined by the delimiter given to the constructor. Each header name and cell value passes
 * through ParseField, which quotes and escapes a value only when it needs it.
 */
namespace ElbeRix.Flow.Designer
{
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Text;

  public class CsvTableWriter
  {
    private readonly char delimeter;

    public CsvTableWriter(char delimeter)
    {
      this.delimeter = delimeter;
    }

    public string CreateCsvText(DataTable dataTable)
    {
      // Only a table with no rows reaches this throw, so output with just a header line is never
      // produced.
      if (dataTable.Rows.Count < 1)
      {
        throw new ArgumentException("Argument 'dataTable' must not be null or empty");
      }

      StringBuilder builder = new StringBuilder();
      List<string> values = new List<string>();
      foreach (DataColumn column in dataTable.Columns)
      {
        values.Add(this.ParseField(column.ColumnName));
      }
      // AppendLine ends each line with Environment.NewLine, including the last one.
      builder.AppendLine(string.Join(this.delimeter.ToString(), values));
      foreach (DataRow row in dataTable.Rows)
      {
        values.Clear();
        foreach (DataColumn column in dataTable.Columns)
        {
          // Cells are looked up by column name and turned into text with ToString, so a DBNull
          // cell becomes an empty field.
          string val = this.ParseField(row[column.ColumnName].ToString());
          values.Add(val);
        }
        builder.AppendLine(string.Join(this.delimeter.ToString(), values));
      }
      return builder.ToString();
    }

    /// <summary>
    /// Escapes the values as well as adding surrounding quotation marks
    /// If there is any characters that need escaping 
    /// </summary>
    private string ParseField(string field)
    {
      // A field holding the delimiter, a quote, CR or LF is quoted. For example, with delimiter
      // ',' the value a,"b becomes "a,""b".
      if (field.Contains(delimeter.ToString())
           || field.Contains("\"")
           || field.Contains("\r")
           || field.Contains("\n"))
      {
        //Enclose the value in quotes and escape existing quotes
        var builder = new StringBuilder();
        builder.Append("\"");

        foreach (char c in field)
        {
          builder.Append(c);
          // Each quote is written once above and then once more here, which doubles it.
          if (c == '"')
          {
            builder.Append("\"");
          }
        }

        builder.Append("\"");
        return builder.ToString();
      }
      return field;
    }
  }
}
