/*
 * Visitor over the type representation: each method handles one kind of type and receives that
 * kind's parts, with a caller-chosen context threaded through. Primitive kinds get only the
 * context, while composite kinds such as nullable, sequence, record, function, union and queryable
 * receive their component types.
 */
using Engine.Scripting2.Typing.Types;

namespace Engine.Scripting2.Typing;

public interface ITypeVisitor<TContext, T>
{
    T VisitAny(TContext context);
    T VisitUnknown(TContext context);
    T VisitNull(TContext context);
    T VisitVoid(TContext context);
    T VisitUnknownPrimitive(TContext context);
    T VisitText(TContext context);
    T VisitNumber(TContext context);
    T VisitBoolean(TContext context);
    T VisitDate(TContext context);
    T VisitBinary(TContext context);
    T VisitNullable(TContext context, Tau inner, Nullness nullness);
    T VisitSequence(TContext context, Tau elementType, bool isLazy);
    T VisitRecord(TContext context, IComplexContents contents);
    T VisitFunction(TContext context, IFunctionSignature signature);
    /// <summary>
    /// A reference carries its name, optional namespace and type arguments, together with the type
    /// and container environments needed to resolve it.
    /// </summary>
    T VisitReference(TContext context, string name, Maybe<TypeNamespace> module, IReadOnlyList<Tau> arguments, IEnvironment<TypeConstructor> universe, IEnvironment<ITypeContainer> modules);
    T VisitVariable(TContext context, string name, TypeVariableScope scope);
    T VisitQueryable(TContext context, Tau translator, Tau rowType);
    T VisitUnion(TContext context, IReadOnlyCollection<Tau> cases, Maybe<Tau> caseJoin);
    T VisitTextLiteral(TContext context, string value);
    T VisitBooleanLiteral(TContext context, bool value);
}
