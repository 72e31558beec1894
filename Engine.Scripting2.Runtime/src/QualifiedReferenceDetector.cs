/*
 * Type interpreter answering whether a type expression contains a qualified reference. Answers
 * combine the children's results with logical or: a type application counts when it has a second
 * name part, its first part has a parent, or any argument counts. Return-type and type-of forms
 * always count, and text and boolean literals never do. The stateless Instance serves every call,
 * and WithTypeArguments returns it unchanged.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Types;

namespace Engine.Scripting2.Runtime;

internal sealed class QualifiedReferenceDetector : ITypeInterpreter<bool>
{
    public static readonly QualifiedReferenceDetector Instance = new();
    
    public static bool Contains(TypeExpression expression) => expression.Interpret(Instance);

    public bool TypeApplication(QualifiedTypeName firstPart, Maybe<Location> dot, Maybe<Located<string>> secondPart, 
        IEnumerable<Located<bool>> arguments) =>
        secondPart.IsSome || firstPart.Parent.IsSome || arguments.Any(a => a.Item);
    /// <summary>
    /// A record literal counts when the type of any of its fields does.
    /// </summary>
    public bool RecordTypeLiteral(IEnumerable<(Located<string> name, Maybe<Located<bool>> typeExpr, Maybe<Located<ISynExpr>> defaultValue, Maybe<Location> annotation, Maybe<string> docComment)> fields, int size) => fields.Any(f => f.typeExpr.TryGetValue(out var b) && b.Item);
    public bool SequenceType(Located<bool> element) => element.Item;
    /// <summary>
    /// Nullability adds nothing; the inner type decides.
    /// </summary>
    public bool NullableType(Located<bool> inner, Located<Unit> annotation) => inner.Item;
    public bool Parenthesized(Located<bool> inner) => inner.Item;
    public bool Union(IEnumerable<Located<bool>> cases) => cases.Any(c => c.Item);
    /// <summary>
    /// Type parameters of a function type are ignored; only its argument types and return type
    /// count.
    /// </summary>
    public bool FunctionType(IReadOnlyCollection<Located<string>> typeArgs, IEnumerable<Located<FunctionArgument<bool>>> args, Located<bool> returnType) => returnType.Item || args.Any(a => a.Item.Type.Item);
    public bool TextLiteral(Located<string> value) => false;
    public bool BooleanLiteral(Located<bool> value) => false;
    public bool ReturnType(Located<ISynExpr> funcExpr) => true;
    public bool TypeOf(Located<ISynExpr> expr) => true;
    
    public bool Extension(Located<bool> left, Located<bool> right) => left.Item || right.Item;
    public ITypeInterpreter<bool> WithTypeArguments(IReadOnlyCollection<Located<string>> typeArguments) => this;
}
