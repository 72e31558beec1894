/*
 * Rebuilds a type with its refinements widened. A boolean literal becomes plain boolean and a
 * nullable's nullness becomes Unknown. A record has each member type passed through Unrefine.
 * Every other kind, text literals included, is rebuilt from its own parts unchanged. Records are
 * the only case that processes child types; nullable, sequence, union, function and queryable keep
 * their inner types as given.
 */
using System.Collections.Generic;
using Engine.Scripting2.Typing.Types;

namespace Engine.Scripting2.Typing;

internal class UnrefinementVisitor : ITypeVisitor<Unit, Tau>
{
	public static UnrefinementVisitor Instance { get; } = new();

	private UnrefinementVisitor()
	{
	}

	public Tau VisitAny(Unit context)
	{
		return Tau.Any;
	}

	public Tau VisitBinary(Unit context)
	{
		return Tau.Binary;
	}

	public Tau VisitBoolean(Unit context)
	{
		return Tau.Boolean;
	}

	public Tau VisitBooleanLiteral(Unit context, bool value)
	{
		// The literal value is dropped, leaving only the boolean type.
		return Tau.Boolean;
	}

	public Tau VisitDate(Unit context)
	{
		return Tau.DateTime;
	}

	public Tau VisitFunction(Unit context, IFunctionSignature signature)
	{
		return Tau.Function(signature);
	}

	public Tau VisitNull(Unit context)
	{
		return Tau.Null;
	}

	public Tau VisitNullable(Unit context, Tau inner, Nullness nullness)
	{
		// Only the nullness is reset. The inner type is passed through untouched rather than
		// visited.
		return Tau.Nullable(inner, Nullness.Unknown);
	}

	public Tau VisitNumber(Unit context)
	{
		return Tau.Number;
	}

	public Tau VisitQueryable(Unit context, Tau translator, Tau rowType)
	{
		return Tau.Queryable(translator, rowType);
	}

	public Tau VisitRecord(Unit context, IComplexContents contents)
	{
		// Each member type goes through Unrefine, so a record field typed as a boolean literal
		// ends up as boolean.
		return Tau.Record(contents.MapMemberType((_, t) => t.Unrefine()));
	}

	public Tau VisitReference(Unit context, string name, Maybe<TypeNamespace> module, IReadOnlyList<Tau> arguments,
		IEnvironment<TypeConstructor> universe, IEnvironment<ITypeContainer> modules)
	{
		return Tau.Reference(name, module, arguments, universe, modules);
	}

	public Tau VisitSequence(Unit context, Tau elementType, bool isLazy)
	{
		// Laziness is preserved by choosing the matching constructor.
		if (!isLazy)
			return Tau.MaterializedSequence(elementType);
		return Tau.LazySequence(elementType);
	}

	public Tau VisitText(Unit context)
	{
		return Tau.Text;
	}

	public Tau VisitTextLiteral(Unit context, string value)
	{
		return Tau.TextLiteral(value);
	}

	public Tau VisitUnion(Unit context, IReadOnlyCollection<Tau> cases, Maybe<Tau> caseJoin)
	{
		return Tau.Union(cases, caseJoin);
	}

	public Tau VisitUnknown(Unit context)
	{
		return Tau.Unknown;
	}

	public Tau VisitUnknownPrimitive(Unit context)
	{
		return Tau.UnknownPrimitive;
	}

	public Tau VisitVariable(Unit context, string name, TypeVariableScope scope)
	{
		return Tau.TypeVariable(name, scope);
	}

	public Tau VisitVoid(Unit context)
	{
		return Tau.Nothing;
	}
}
