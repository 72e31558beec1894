/*
 * One field of a record type literal: a label plus an optional type, default value, optional
 * marker location and doc comment, all read by RecordTypeLiteral.Interpret.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax.Types;

public sealed class TypeField
{
    public TypeField(Located<string> label, Maybe<Located<TypeExpression>> type, Maybe<Located<ISynExpr>> defaultValue, Maybe<Location> optionalMarker, Maybe<string> docComment)
    {
        Label = label;
        Type = type;
        DefaultValue = defaultValue;
        OptionalMarker = optionalMarker;
        DocComment = docComment;
    }

    /// <summary>
    /// A label.
    /// </summary>
    public Located<string> Label { get; }

    /// <summary>
    /// An optional type.
    /// </summary>
    public Maybe<Located<TypeExpression>> Type { get; }

    /// <summary>
    /// Each of these is optional on its own; nothing here ties the marker to the presence of a
    /// default value.
    /// </summary>
    public Maybe<Located<ISynExpr>> DefaultValue { get; }
    public Maybe<Location> OptionalMarker { get; }
    public Maybe<string> DocComment { get; }
}
