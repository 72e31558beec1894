/*
 * Syntax node for a record type literal. Interpret turns each field, in order, into a tuple of
 * label, interpreted type, default value, optional marker and doc comment. It then hands the list
 * and the field count to RecordTypeLiteral.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax.Types;

internal sealed class RecordTypeLiteral : TypeExpression
{
    public RecordTypeLiteral(IReadOnlyList<TypeField> fields)
    {
        Fields = fields;
    }

    public IReadOnlyList<TypeField> Fields { get; }

    internal override TypeExpressionPrecedence Predecence => TypeExpressionPrecedence.Term;

    public override T Interpret<T>(ITypeInterpreter<T> interpreter)
    {
        var result = new List<(Located<string>, Maybe<Located<T>>, Maybe<Located<ISynExpr>>, Maybe<Location>, Maybe<string>)>(this.Fields.Count);

        for (int i = 0; i < this.Fields.Count; i++)
        {
            var field = this.Fields[i];

            result.Add((
                field.Label, 
                InterpretType(field.Type, interpreter),
                field.DefaultValue,
                field.OptionalMarker,
                field.DocComment));
        }

        return interpreter.RecordTypeLiteral(result, this.Fields.Count);
    }

    /// <summary>
    /// A field with no type annotation returns default for the type slot instead of calling the
    /// interpreter.
    /// </summary>
    private static Maybe<Located<T>> InterpretType<T>(Maybe<Located<TypeExpression>> type, ITypeInterpreter<T> interpreter)
    {
        if (type.TryGetValue(out var value))
        {
            return value.Replace(value.Item.Interpret(interpreter));
        }

        return default;
    }
}
