/*
 * Folds a type expression into a T: each method handles one syntactic form and receives its
 * children already interpreted as Located<T>, while embedded value expressions stay as ISynExpr.
 * WithTypeArguments yields an interpreter that knows the given type argument names.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax.Types;

public interface ITypeInterpreter<T>
{
    T TypeApplication(QualifiedTypeName firstPart, Maybe<Location> dot, Maybe<Located<string>> secondPart, IEnumerable<Located<T>> arguments);
    /// <summary>
    /// Each field carries its name, an optional type, an optional default value expression, an
    /// optional annotation location and an optional doc comment; size accompanies the fields as a
    /// separate count.
    /// </summary>
    T RecordTypeLiteral(IEnumerable<(Located<string> name, Maybe<Located<T>> typeExpr, Maybe<Located<ISynExpr>> defaultValue, Maybe<Location> annotation, Maybe<string> docComment)> fields, int size);
    T SequenceType(Located<T> element);
    T NullableType(Located<T> inner, Located<Unit> annotation);
    T Parenthesized(Located<T> inner);
    T Union(IEnumerable<Located<T>> cases);
    T FunctionType(IReadOnlyCollection<Located<string>> typeArgs, IEnumerable<Located<FunctionArgument<T>>> args, Located<T> returnType);
    T TextLiteral(Located<string> value);
    T BooleanLiteral(Located<bool> value);
    T ReturnType(Located<ISynExpr> funcExpr);
    T TypeOf(Located<ISynExpr> expr);
    T Extension(Located<T> left, Located<T> right);

    /// <summary>
    /// Returns an interpreter of the same result type, so nested function types can bring their own
    /// type arguments into scope.
    /// </summary>
    ITypeInterpreter<T> WithTypeArguments(IReadOnlyCollection<Located<string>> typeArguments);
}
