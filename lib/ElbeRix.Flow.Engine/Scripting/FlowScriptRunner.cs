using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;
using Engine.Scripting2;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Runtime;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Engine.Scripting
{
    /// <summary>
    /// Runs the scripts and expressions of a workflow with the script language's interpreter
    /// (Engine.Scripting2.Runtime): the run's values are the names they see, and what they give
    /// back is kept as a trinket. A script that does not parse or fails while it runs throws a
    /// FlowScriptException that tells where.
    /// </summary>
    public static class FlowScriptRunner
    {
        /// <summary>
        /// Runs a script (statements, "return" gives its result); null when it returns nothing.
        /// </summary>
        public static async Task<Trinket> RunAsync(string script, ITrinketSpace trinkets, CancellationToken cancellationToken)
        {
            var program = ExpressionParser.Instance.ParseProgram(script);
            ThrowOnParseErrors(script, program.ParseErrors);
            try
            {
                var result = await Evaluator.Run(program, new TrinketValueSource(trinkets), TrinketVisitor.Instance,
                    EmptyEnvironment<IModule<Value>>.Instance, RuntimeOptions.Default, cancellationToken);
                return result.TryGetValue(out var trinket) ? trinket : null;
            }
            catch (ScriptException e)
            {
                throw new FlowScriptException(script, e.LocatedMessage, e);
            }
        }

        public static async Task<Trinket> EvaluateAsync(string code, ITrinketSpace trinkets)
        {
            var expression = ExpressionParser.Instance.ParseExpression(code);
            ThrowOnParseErrors(code, expression.ParseErrors);
            try
            {
                return await Evaluator.Eval(expression, new TrinketValueSource(trinkets), TrinketVisitor.Instance,
                    EmptyEnvironment<IModule<Value>>.Instance, RuntimeOptions.Default);
            }
            catch (ScriptException e)
            {
                throw new FlowScriptException(code, e.LocatedMessage, e);
            }
        }

        /// <summary>
        /// Evaluates on a pool thread, so that a caller on the UI thread does not wait for itself.
        /// </summary>
        public static Trinket Evaluate(string code, ITrinketSpace trinkets)
        {
            return Task.Run(() => EvaluateAsync(code, trinkets)).GetAwaiter().GetResult();
        }

        /// <summary>
        /// A rule or filter: the expression must give true or false.
        /// </summary>
        public static async Task<bool> IsTrueAsync(FlowScriptExpression condition, ITrinketSpace trinkets)
        {
            return await EvaluateAsync(condition.Code, trinkets) is BooleanTrinket result
                ? result.Value
                : throw new InvalidCastException("The condition '" + condition.Code + "' gives no true or false.");
        }

        private static void ThrowOnParseErrors(string source, IReadOnlyCollection<ParseError> errors)
        {
            if (errors.Count > 0)
                throw new FlowScriptException(source, errors.First().Message, null);
        }

        /// <summary>
        /// The run's values, each made a script value when a script names it.
        /// </summary>
        private sealed class TrinketValueSource : IValueSource
        {
            private readonly ITrinketSpace trinkets;

            public TrinketValueSource(ITrinketSpace trinkets)
            {
                this.trinkets = trinkets;
            }

            public Maybe<Value> Get(string name, ValueFactory factory)
            {
                return trinkets.Contains(name) ? Maybe.Some(ToValue(trinkets.Read(name), factory)) : Maybe<Value>.None;
            }

            private static Value ToValue(Trinket trinket, ValueFactory factory)
            {
                switch (trinket)
                {
                    case StringTrinket text:
                        return factory.Text(text.Value);
                    case NumericTrinket number:
                        return number.Value.HasValue ? factory.Number(number.Value.Value) : factory.Null();
                    case BooleanTrinket boolean:
                        return factory.Boolean(boolean.Value);
                    case DateTimeTrinket date:
                        return factory.DateTime(new DateTimeOffset(date.Value));
                    case BinaryStreamTrinket binary:
                        return factory.Binary(binary.ReadAllBytes());
                    case RecordTrinket record:
                        return factory.Record(record.Members.ToDictionary(m => m.Key, m => ToValue(m.Value, factory)));
                    case TableTrinket table:
                        return factory.Sequence(table.Rows.Select(r => ToValue(r, factory)).ToList());
                    default:
                        return factory.Null();
                }
            }
        }

        /// <summary>
        /// A script value as a trinket: null as empty text, a list of records as a table.
        /// </summary>
        private sealed class TrinketVisitor : IValueVisitor<Trinket>
        {
            public static readonly TrinketVisitor Instance = new TrinketVisitor();

            public Trinket VisitNull() => SimpleTrinket.ConvertToTrinket(null);

            public Trinket Visit(decimal numeric) => new NumericTrinket(numeric);

            public Trinket Visit(string text) => new StringTrinket(text);

            public Trinket Visit(bool boolean) => new BooleanTrinket(boolean);

            public Trinket Visit(DateTimeOffset dateTime) => SimpleTrinket.ConvertToTrinket(dateTime);

            public Trinket Visit(byte[] bytes) => BinaryStreamTrinket.FromBytes(bytes);

            public Trinket Visit(IStorageReader storageReader, StorageEntryId entryId, int length) =>
                new BinaryStreamTrinket(() => storageReader.Read(entryId).GetAwaiter().GetResult());

            public Trinket Visit(IEnumerable<KeyValuePair<string, Trinket>> record) => new RecordTrinket(record);

            public Trinket Visit(IAsyncEnumerable<Trinket> sequence, Tau elementType)
            {
                var rows = sequence.ToListAsync().AsTask().GetAwaiter().GetResult();
                return new TableTrinket(new MemoryTableTrinketDataProvider(rows.Select(row =>
                    (row as RecordTrinket ?? throw new NotSupportedException("Only a list of records can be kept in a workflow variable.")).ToDictionary())));
            }

            public Trinket Visit(IFunctionImplementation function) =>
                throw new NotSupportedException("A function cannot be kept in a workflow variable.");
        }
    }
}
