/*
 * Recognises simple select-list fields and splits them into a column identifier, an optional
 * aggregation function name and the field's alias.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;

namespace Engine.Scripting2.Typing;

public class SelectionExpression
{
    public SelectionExpression(string identifier, Maybe<string> aggregation, Maybe<string> alias)
    {
        Identifier = identifier;
        Aggregation = aggregation;
        Alias = alias;
    }

    public string Identifier { get; }
    public Maybe<string> Aggregation { get; }
    public Maybe<string> Alias { get; }

    /// <summary>
    /// Accepts three shapes: parent.col when parent equals parentAlias, a bare col, or fn(col) with
    /// a single identifier argument; with alias "t", "t.price" gives price and "sum(price)" gives
    /// price with aggregation sum. Anything else gives None.
    /// </summary>
    public static Maybe<SelectionExpression> TryCreate(SynFieldWithAlias field, Maybe<string> parentAlias)
    {
        if (field.Expression.IsDot(out var lhs, out var rhs)
            && lhs.Item.IsSingleIdentifier(out var leftIdent)
            && parentAlias.TryGetValue(out var parentAliasValue)
            && parentAliasValue == leftIdent)
            return new SelectionExpression(rhs.Item, Maybe.None, field.Alias);

        if (field.Expression.IsSingleIdentifier(out var ident))
            return new SelectionExpression(ident, Maybe.None, field.Alias);

        if (field.Expression is SynFunctionCall call &&
            call.Arguments.Count == 1 &&
            call.Arguments[0].Item.IsSingleIdentifier(out ident) &&
            call.FunctionExpr.Item.IsSingleIdentifier(out var aggregation))
        {
            return new SelectionExpression(ident, aggregation, field.Alias);
        }

        return Maybe.None;
    }
}
