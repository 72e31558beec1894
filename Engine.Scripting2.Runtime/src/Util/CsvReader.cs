/*
 * Parses delimited text whose first line holds column names into a CsvDataSet of string rows.
 * Parse first turns every line-break form into '\r'. It then walks a TextParser cursor: the header
 * loop reads trimmed names up to the first line break, and the record loop reads one field per
 * column through ParseNextField. Malformed quoting or a wrong field count raises
 * ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Engine.Scripting2.Runtime.Util;

/// <summary>
/// Stores parsed rows as string arrays. Lookup by column name ignores case by searching an
/// upper-cased copy of the column list, which keeps the same indexes as the original.
/// </summary>
public class CsvDataSet
{
    private readonly List<string> _columns;
    private readonly List<string> _upperColumns;
    private readonly List<string[]> _data;

    public CsvDataSet(IEnumerable<string> columns)
    {
        _columns = columns.ToList();
        _upperColumns = _columns.Select(c => c.ToUpper()).ToList();
        _data = new List<string[]>();
    }

    public void AppendRecord(IEnumerable<string> values)
    {
        // Copies the values into a new array, which matters because Parse clears and refills one
        // list for every record.
        _data.Add(values.ToArray());
    }

    public string this[int row, string columnName] => _data[row][_upperColumns.IndexOf(columnName.ToUpper())];

    public int IndexOfColumn(string columnName)
    {
        return _upperColumns.IndexOf(columnName.ToUpper());
    }

    public string this[int row, int column] => _data[row][column];

    public IEnumerable<string> Columns => _columns;

    public int RowCount => _data.Count;
}

public class CsvReader
{
    private readonly char _delimiter;
    private readonly char _linebreak = '\r';
    private static readonly Regex _lineBreakNormalizer = new(@"\r\n|\n\r|\n|\r");

    public CsvReader(char delimiter)
    {
        _delimiter = delimiter;
    }

    public CsvDataSet Parse(string data)
    {
        if (string.IsNullOrEmpty(data))
        {
            throw new ArgumentException("Argument 'data' must not be null or empty");
        }

        data = NormalizeLinebreaks(data);
        TextParser parser = new TextParser(data);

        List<string> names = new List<string>();
        // Stops at the first line break or end of text, and skips the delimiter after each name so
        // the next name starts on its first character.
        while (!parser.IsPastEof(0) && parser.Peek() != _linebreak)
        {
            names.Add(ParseNextField(parser, _delimiter).Trim());
            if (parser.Peek() == _delimiter)
            {
                parser.MoveAhead();
            }
        }
        if (!names.Any())
        {
            throw new ArgumentException("The CSV data contains no fields.");
        }
        parser.MoveAhead();

        CsvDataSet result = new CsvDataSet(names);
        List<string> fields = new(names.Count);

        while (!parser.IsPastEof(0))
        {
            fields.Clear();
            // Blank lines, including a trailing one, hold no record when there are several columns;
            // with one column a blank line is an empty field, as the CSV writers write it.
            if (names.Count > 1 && parser.Peek() == _linebreak)
            {
                parser.MoveAhead();
                continue;
            }
            // Reads a fixed number of fields per record; a line with fewer or more fields is rejected.
            for (int i = 0; i < names.Count; i++)
            {
                fields.Add(ParseNextField(parser, _delimiter));
                bool isLastField = i == names.Count - 1;
                // Each field but the last must be followed by the delimiter, and the last by a
                // line break or end of text. With columns a,b,c the line "1,2,3,4" fails at the
                // third field because a delimiter follows it.
                if (isLastField ? parser.Peek() == _delimiter : parser.Peek() != _delimiter)
                {
                    throw new ArgumentException("Invalid CSV data");
                }
                parser.MoveAhead();
            }
            result.AppendRecord(fields);
        }
        return result;
    }

    /// <summary>
    /// A field that opens with a quote ends only at a quote followed by a delimiter, line break or
    /// end of text, so it can hold delimiters and line breaks, which come back as '\r'. A doubled
    /// quote yields one quote character. An unclosed quoted field throws at end of text.
    /// </summary>
    private string ParseNextField(TextParser parser, char delimiter)
    {
        StringBuilder fieldData = new StringBuilder();
        bool quoted = false;

        if (parser.Peek() == '"')
        {
            quoted = true;
            parser.MoveAhead();
        }

        while (true)
        {
            if (parser.Peek() == '\"' && parser.Peek(1) == '\"')
            {
                fieldData.Append('"');
                parser.MoveAhead(2);
                continue;
            }
            if (quoted && parser.Peek() == '\"' && IsAtRecordDelimiter(parser, 1, delimiter))
            {
                parser.MoveAhead(1);
                return fieldData.ToString();
            }
            if (parser.Peek() == '\"')
            {
                throw new ArgumentException("Invalid CSV data");
            }
            if (!quoted && IsAtRecordDelimiter(parser, 0, delimiter))
            {
                return fieldData.ToString();
            }
            if (parser.IsPastEof(0))
            {
                throw new ArgumentException("Invalid CSV data");
            }
            fieldData.Append(parser.Peek());
            parser.MoveAhead();
        }
    }

    private bool IsAtRecordDelimiter(TextParser parser, int ahead, char delimiter)
    {
        char c = parser.Peek(ahead);
        return c == delimiter || c == _linebreak || parser.IsPastEof(ahead);
    }

    private static string NormalizeLinebreaks(string input)
    {
        // The pairs \r\n and \n\r come before the single characters in the pattern, so each pair
        // becomes one '\r' rather than two.
        return _lineBreakNormalizer.Replace(input, "\r");
    }
}
