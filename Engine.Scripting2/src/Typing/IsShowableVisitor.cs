/*
 * Answers, by visiting a type, whether its values count as showable: scalars, null, dates, text
 * and boolean literals, Any and unknown primitives say yes, while binary, functions, records,
 * sequences, queryables, variables, void and Unknown say no. Nullable types follow their inner
 * type, references are resolved and then checked, and unions need every case to pass. The single
 * stateless visitor is reached through Instance.
 */
using System.Collections.Generic;
using System.Linq;
using Engine.Scripting2.Typing.Types;

namespace Engine.Scripting2.Typing;

internal class IsShowableVisitor : ITypeVisitor<Unit, bool>
{
    private IsShowableVisitor()
    {
    }

    public bool VisitAny(Unit context)
        => true;

    public bool VisitBinary(Unit context)
        => false;

    public bool VisitBoolean(Unit context)
        => true;

    public bool VisitDate(Unit context)
        => true;

    public bool VisitFunction(Unit context, IFunctionSignature signature)
        => false;

    public bool VisitNull(Unit context)
        => true;

    public bool VisitNullable(Unit context, Tau inner, Nullness nullness)
        => inner.Accept(this, context);

    public bool VisitNumber(Unit context)
        => true;

    public bool VisitQueryable(Unit context, Tau translator, Tau rowType)
        => false;

    public bool VisitRecord(Unit context, IComplexContents contents)
        => false;

    /// <summary>
    /// A reference that TraverseReference cannot resolve yields false through SelectOrFalse.
    /// </summary>
    public bool VisitReference(Unit context, string name, Maybe<TypeNamespace> module, IReadOnlyList<Tau> arguments, IEnvironment<TypeConstructor> universe, IEnvironment<ITypeContainer> modules)
        => Tau.TraverseReference(name, module, arguments, universe, modules)
               .SelectOrFalse(t => t.Accept(this, context));

    public bool VisitSequence(Unit context, Tau elementType, bool isLazy)
        => false;

    public bool VisitText(Unit context)
        => true;

    public bool VisitTextLiteral(Unit context, string value)
        => true;

    /// <summary>
    /// An empty union passes, since All is true when there are no cases.
    /// </summary>
    public bool VisitUnion(Unit context, IReadOnlyCollection<Tau> cases, Maybe<Tau> caseJoin)
        => cases.All(c => c.Accept(this, Unit.Instance));

    public bool VisitUnknown(Unit context)
        => false;

    public bool VisitUnknownPrimitive(Unit context)
        => true;

    public bool VisitVariable(Unit context, string name, TypeVariableScope scope)
        => false;

    public bool VisitVoid(Unit context)
        => false;

    public bool VisitBooleanLiteral(Unit context, bool value)
        => true;

    public static ITypeVisitor<Unit, bool> Instance { get; } = new IsShowableVisitor();
}
