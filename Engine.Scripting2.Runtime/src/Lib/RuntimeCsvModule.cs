/*
 * Exposes CSV reading and writing to scripts as function values, each built by wrapping a private
 * implementation with the supplied signature. Reading parses the text and turns each row into a
 * record shaped by the record type inside the signature's sequence return type. Writing takes the
 * record type from the value itself and emits a header of member names. It then writes one line
 * per record, quoting fields where needed.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Engine.Scripting2.Lib.Modules.Csv;
using Engine.Scripting2.Runtime.Values;
using Engine.Scripting2.Runtime.Util;
using Engine.Scripting2.Typing;
using System.Linq;
using System.Text;

namespace Engine.Scripting2.Runtime.Lib;

class RuntimeCsvModule : ICsvModuleImplementation<Value>
{
    private static async ValueTask<Value> DeserializeImpl(
        Value textValue, 
        Value delimiterValue, 
        IFunctionSignature signature)
    {
        string text = textValue.ToText().Otherwise("");
        string delimiter = delimiterValue.ToText().Otherwise(",");
        // The return type must be a sequence of records, because the record's members decide how
        // row fields are turned into values.
        if (!signature.ReturnType.IsSequence(out Tau? tau) ||
            !tau.IsRecord(out IComplexContents? contents))
        {
            throw new ArgumentException("Only record types are supported by CSV deserialization.");
        }
        if (delimiter.Length == 0)
        {
            throw new ArgumentException("No delimiter specified.");
        }
        // Only the first character of the delimiter is used, so ";;" parses with ';'. The empty
        // check above keeps delimiter[0] from throwing.
        CsvReader reader = new(delimiter[0]);
        CsvDataSet dataSet = reader.Parse(text);

        // The deserializer is built once for the whole data set and then reused for each row
        // index.
        CsvRecordDeserializer deserializer = await CsvRecordDeserializer.Build(
            dataSet, 
            contents);

        List<Value> values = new(dataSet.RowCount);
        for (int i = 0; i < dataSet.RowCount; i++)
        {
            values.Add(deserializer.CreateRecord(dataSet, i));
        }
        return Value.CreateSequence(new Sequence(values, tau));
    }

    private static async ValueTask<Value> SerializeImpl(Value value, Value delimiterValue)
    {
        // A value that is not a sequence gives no rows. Elements that are not records are skipped
        // by Choose in the loop below.
        IAsyncEnumerable<Value> rows = value.ToSequence().Select(x => x.Rows()).Otherwise(
            AsyncEnumerable.ToAsyncEnumerable(Enumerable.Empty<Value>())!);

        string delimiter = delimiterValue.ToText().Otherwise(",");
        Tau tau = await value.ToType();
        if (!tau.IsSequence(out Tau? elementTau) ||
            !elementTau.IsRecord(out IComplexContents? contents))
        {
            return Value.CreateText("");
        }

        IEnumerable<string> names = contents.Members.Select(x => x.Key);
        string[] xs = names.ToArray();
        if (xs.Length == 0)
        {
            return Value.CreateText("");
        }

        var sb = new StringBuilder();
        sb.AppendLine(string.Join(delimiter, xs.Select(x => ToCsvFieldText(x, delimiter))));
        await foreach (Record row in rows.Choose(x => x.ToRecord()))
        {
            // A missing member or a value that cannot be converted becomes an empty field, so
            // every line keeps the header's column count.
            sb.Append(row.Member(xs[0]).Then(x => ToCsvFieldText(x, delimiter)).Otherwise(""));
            for (int i = 1; i < xs.Length; i++)
            {
                sb.Append(delimiter);
                sb.Append(row.Member(xs[i]).Then(x => ToCsvFieldText(x, delimiter)).Otherwise(""));
            }
            sb.Append(Environment.NewLine);
        }
        return Value.CreateText(sb.ToString());
    }

    private static Maybe<string> ToCsvFieldText(Value v, string delimiter)
    {
        if (!v.IsText(out string? s))
        {
            // Non-text values are converted without quoting.
            return Coerce.ToText(v);
        }
        return ToCsvFieldText(s, delimiter);
    }

    private static string ToCsvFieldText(string text, string delimiter)
    {
        if (!ShouldEscapeText(text, delimiter))
        {
            return text;
        }
        // Quotes are doubled inside a quoted field: with a comma delimiter, a"b becomes "a""b".
        return '"' + text.Replace("\"", "\"\"") + '"';
    }

    private static bool ShouldEscapeText(string s, string delimiter)
    {
        // A multi-character delimiter is matched as a whole substring.
        return s.Contains(delimiter) || s.Contains('\r') || s.Contains('\n') || s.Contains('"');
    }

    public Value Deserialize(IFunctionSignature signature)
    {
        return new FunctionValue(
            HostedLibraryImplementer.Implement(
                DeserializeImpl, 
                signature));
    }

    public Value Serialize(IFunctionSignature signature)
    {
        return new FunctionValue(
            HostedLibraryImplementer.Implement(
                SerializeImpl, 
                signature));
    }
}
