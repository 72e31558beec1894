/*
 * Holds one record field: a located label and an optional located value expression, which may be
 * absent.
 */
namespace Engine.Scripting2.Syntax;

using Engine.Scripting2.Parsing;

public sealed class SynRecordField
{
    public SynRecordField(Located<string> label, Maybe<Located<ISynExpr>> value)
    {
        Label = label;
        ValueExpression = value;
    }

    public Located<string> Label { get; }

    public Maybe<Located<ISynExpr>> ValueExpression { get; }
}
