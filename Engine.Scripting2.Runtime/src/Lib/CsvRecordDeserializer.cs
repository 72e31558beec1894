/*
 * Turns CSV rows into script records shaped by a record type. Build first keeps each dataset
 * column that names a member of the type, using only the first occurrence, as a column cell. It
 * then adds constant cells for required members with no column, using an evaluated default
 * expression, null for nullable types, or the type's default. The label-to-position map and cell
 * array it produces are shared by every CreateRecord call, which fills values in the same order.
 */
using Engine.Scripting2.Runtime.Util;
using Engine.Scripting2.Typing;
using Engine.Scripting2.Syntax;

namespace Engine.Scripting2.Runtime.Lib;

internal sealed class CsvRecordDeserializer
{
    private readonly IReadOnlyDictionary<string, int> _positionMap;
    private readonly Cell[] _cells;

    private CsvRecordDeserializer(IReadOnlyDictionary<string, int> positionMap, Cell[] cells)
    {
        _positionMap = positionMap;

        _cells = cells;
    }

    public static async ValueTask<CsvRecordDeserializer> Build(CsvDataSet dataset, IComplexContents contents)
    {
        var labels = new List<string>();
        var cells = new List<Cell>();
        var seen = new HashSet<string>(StringComparer.Ordinal);

        foreach (var columnName in dataset.Columns)
        {
            // Repeated column names keep only their first occurrence, and columns that match no
            // member are dropped.
            if (seen.Contains(columnName) || !contents.Member(columnName).TryGetValue(out var memberType))
            {
                continue;
            }

            seen.Add(columnName);
            labels.Add(columnName);
            // Optional members keep the raw cell text, while required members are coerced to their
            // member type.
            cells.Add(Cell.FromColumn(dataset.IndexOfColumn(columnName), memberType, !contents.IsOptional(columnName)));
        }

        DisposalBag? disposalBag = null;
        EvalInterpreter? interpreter = null;
        try
        {
            foreach (var (label, type) in contents.Members)
            {
                // Members already filled from a column are skipped here, as are optional members
                // without a column, so those optional members are simply absent from the record.
                if (seen.Contains(label) || contents.IsOptional(label))
                {
                    continue;
                }

                Value defaultValue;
                if (contents.MemberDefaultValue(label).TryGetValue(out var defaultValueExpression))
                {
                    // The interpreter is created lazily, at most once, and shared by all default
                    // expressions. disposalBag is set only when the interpreter is created, so the
                    // finally block disposes only in that case.
                    interpreter ??= CreateDefaultValueInterpreter(out disposalBag);
                    defaultValue = await defaultValueExpression.Interpret(interpreter, EvalContext.Instance);
                }
                else if (type.IsNullable())
                {
                    defaultValue = Value.Null;
                }
                else if (!type.ToDefault().TryGetValue(out defaultValue))
                {
                    // A required, non-nullable member with no default expression and no type
                    // default gets no cell, so records built from this plan lack it.
                    continue;
                }

                seen.Add(label);
                labels.Add(label);
                // The default is converted to the member type, falling back to the unconverted
                // value if conversion fails. It is computed once per Build and reused for every
                // row.
                cells.Add(Cell.FromConstant(Coerce.ToType(defaultValue, type).Otherwise(defaultValue)));
            }
        }
        finally
        {
            disposalBag?.Dispose();
        }

        // Labels and cells were appended together, so position i in this map always refers to
        // cells[i].
        var positionMap = new Dictionary<string, int>(labels.Count, StringComparer.Ordinal);
        for (var i = 0; i < labels.Count; i++)
        {
            positionMap[labels[i]] = i;
        }

        return new CsvRecordDeserializer(positionMap, cells.ToArray());
    }

    public Value CreateRecord(CsvDataSet dataset, int row)
    {
        var values = new Value[_cells.Length];
        for (var i = 0; i < _cells.Length; i++)
        {
            values[i] = _cells[i].Create(dataset, row);
        }

        return Value.CreateRecord(new Record(new PositionalDictionary<string, Value>(values, _positionMap)));
    }

    /// <summary>
    /// The interpreter has empty value and module environments and default runtime options, so
    /// default expressions cannot see script variables or modules.
    /// </summary>
    private static EvalInterpreter CreateDefaultValueInterpreter(out DisposalBag disposalBag)
    {
        disposalBag = new DisposalBag();
        return new EvalInterpreter(
            EmptyEnvironment<Value>.Instance,
            Typing.BuiltInTypes.Instance,
            EmptyEnvironment<IModule<Value>>.Instance,
            RuntimeOptions.Default,
            disposalBag,
            ContextParams.NullContextParams.Instance,
            new CallDepthGuard(RuntimeOptions.Default.MaxCallDepth),
            CancellationToken.None);
    }

    /// <summary>
    /// A cell either reads a column (index 0 or higher) or returns a fixed constant (index -1).
    /// </summary>
    private readonly struct Cell
    {
        private readonly int _columnIndex;
        private readonly Tau? _type;
        private readonly bool _coerce;
        private readonly Value? _constant;

        private Cell(int columnIndex, Tau? type, bool coerce, Value? constant)
        {
            _columnIndex = columnIndex;
            _type = type;
            _coerce = coerce;
            _constant = constant;
        }

        public static Cell FromColumn(int columnIndex, Tau type, bool coerce) => new(columnIndex, type, coerce, null);

        public static Cell FromConstant(Value value) => new(-1, null, false, value);

        public Value Create(CsvDataSet dataset, int row)
        {
            if (_columnIndex < 0)
            {
                return _constant!;
            }

            var textValue = Value.CreateText(dataset[row, _columnIndex]);
            if (!_coerce)
            {
                return textValue;
            }

            // A failed coercion falls back to the text, so a required numeric column holding "abc"
            // yields the text "abc" rather than an error.
            return Coerce.ToType(textValue, _type!).Otherwise(textValue);
        }
    }
}
