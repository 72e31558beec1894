/*
 * Converts runtime values into script syntax expressions that would rebuild them. Primitives
 * become literals, timestamps become a Date call on an ISO 8601 string, and byte arrays become a
 * Base64Decode call. Storage entries and functions have no source form and give None. Record and
 * sequence visits receive their children already converted as pending tasks, await them in order,
 * and drop any child that gave None.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Runtime.Util;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Types;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime;

internal class ValueToExpressionVisitor : IValueVisitor<ValueTask<Maybe<ISynExpr>>>
{
    private ValueToExpressionVisitor()
    {
    }
    public static ValueToExpressionVisitor Instance { get; } = new();

    public ValueTask<Maybe<ISynExpr>> VisitNull() => SynExpr.NullLiteral().ToSome().ToValueTask();

    public ValueTask<Maybe<ISynExpr>> Visit(decimal numeric) => SynExpr.Number(numeric.Nonlocated()).ToSome().ToValueTask();

    public ValueTask<Maybe<ISynExpr>> Visit(string text) => SynExpr.Text(text.Nonlocated()).ToSome().ToValueTask();

    public ValueTask<Maybe<ISynExpr>> Visit(bool boolean) => SynExpr.Boolean(boolean.Nonlocated()).ToSome().ToValueTask();

    public ValueTask<Maybe<ISynExpr>> Visit(System.DateTimeOffset dateTime)
    {
        // ISO8601
        List<Located<ISynExpr>> arguments = [SynExpr.Text(dateTime.ToString("o").Nonlocated()).Nonlocated()];
        return SynExpr.FunctionCall(Identifier("Date"), arguments).ToSome().ToValueTask();
    }

    public ValueTask<Maybe<ISynExpr>> Visit(byte[] bytes)
    {
        var base64 = System.Convert.ToBase64String(bytes);
        List<Located<ISynExpr>> arguments = [SynExpr.Text(base64.Nonlocated()).Nonlocated()];
        // Bytes are inlined as base64 text, so large arrays produce equally large literals.
        return SynExpr.FunctionCall(Identifier("Base64Decode"), arguments).ToSome().ToValueTask();
    }

    public ValueTask<Maybe<ISynExpr>> Visit(IStorageReader storageReader, StorageEntryId entryId, int length)
    {
        // Storage entries can't be converted to source expressions
        return default(Maybe<ISynExpr>).ToValueTask();
    }

    public async ValueTask<Maybe<ISynExpr>> Visit(
        IEnumerable<KeyValuePair<string, ValueTask<Maybe<ISynExpr>>>> record)
    {
        var fieldsList = await record
            .ToAsyncEnumerable()
            .SelectAwaitWithoutCancellation(async pair =>
            {
                var valueMaybe = await pair.Value;
                return valueMaybe.Select(value => new SynRecordField(
                    pair.Key.Nonlocated(),
                    value.Nonlocated()));
            })
            .Choose(x => x)
            .Select(x => x.Nonlocated())
            .ToListAsync();

        return SynExpr.RecordLiteral(Maybe.None, fieldsList).ToSome<ISynExpr>();
    }

    public async ValueTask<Maybe<ISynExpr>> Visit(
        IAsyncEnumerable<ValueTask<Maybe<ISynExpr>>> sequence,
        Tau elementType)
    {
        var elements = await sequence
            .SelectAwaitWithoutCancellation(async x => await x)
            .Choose(x => x)
            .Select(x => x.Nonlocated())
            .ToListAsync();
        
        return SynExpr.ArrayLiteral(elements).ToSome<ISynExpr>();
    }

    public ValueTask<Maybe<ISynExpr>> Visit(IFunctionImplementation function)
    {
        // Functions can't be converted to source expressions
        return default(Maybe<ISynExpr>).ToValueTask();
    }

    private static Located<ISynExpr> Identifier(string name) => SynExpr.Identifier(name.Nonlocated()).Nonlocated();
}
