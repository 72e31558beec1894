/*
 * Converts an internal type (Tau) back into a type-expression syntax tree, for example to print a
 * type. It is a stateless singleton visitor: each Visit method builds one node and calls Accept on
 * any inner types to convert them first. None of the nodes carry source positions, because every
 * wrapper is made with Located.Nonlocated. Primitive kinds become an unqualified named application
 * such as "number". Composite kinds wrap a child in parentheses when its precedence would
 * otherwise change how the result reads.
 */
using System.Collections.Generic;
using System.Linq;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax.Types;
using Engine.Scripting2.Typing.Types;

namespace Engine.Scripting2.Typing;

internal class TypeToTypeExpressionInterpreter : ITypeVisitor<Unit, TypeExpression>
{
	public static TypeToTypeExpressionInterpreter Instance { get; } = new();

	private TypeToTypeExpressionInterpreter()
	{
	}

	/// <summary>
	/// Tells ParenthesizeIfNeeded which side of an operator a child sits on, so equal-precedence
	/// nesting can be wrapped on one side only.
	/// </summary>
	private enum Side
	{
		Left,
		Right
	}

	private static TypeExpression ParenthesizeIfNeeded(TypeExpression expr, TypeExpressionPrecedence precedence,
		Side side)
	{
		// A child is wrapped when it binds more loosely than the parent, or equally on the left.
		// For example, a function type used as an argument has precedence equal to Function on the
		// Left and gets parentheses. The same type used as a return type is on the Right and stays
		// bare, so arrows group to the right.
		if (expr.Predecence < precedence || (expr.Predecence == precedence && side == Side.Left))
			return new ParenthesizedTypeExpression(Located.Nonlocated(expr));
		return expr;
	}

	private static TypeExpression Named(string name)
	{
		// Builds an unqualified name with no qualifier marker, no separate name location and an
		// empty type-argument list.
		return new TypeApplication(
			new QualifiedTypeName(Located.Nonlocated(name), Maybe.None),
			Maybe.None,
			Maybe.None,
			[]);
	}

	public TypeExpression VisitAny(Unit context)
	{
		return Named("any");
	}

	public TypeExpression VisitBinary(Unit context)
	{
		return Named("binary");
	}

	public TypeExpression VisitBoolean(Unit context)
	{
		return Named("boolean");
	}

	public TypeExpression VisitDate(Unit context)
	{
		return Named("datetime");
	}

	public TypeExpression VisitFunction(Unit context, IFunctionSignature signature)
	{
		var arguments = new List<Located<FunctionArgument<TypeExpression>>>();
		// Default values from ArgumentsWithDefaults are discarded. Argument names are kept when
		// present, and each argument type is treated as a left operand of the arrow.
		foreach (var (name, argumentType, _) in signature.ArgumentsWithDefaults())
		{
			var argExpr = ParenthesizeIfNeeded(argumentType.Accept(this, context), TypeExpressionPrecedence.Function,
				Side.Left);
			arguments.Add(Located.Nonlocated(new FunctionArgument<TypeExpression>(name.Select(Located.Nonlocated),
				Located.Nonlocated(argExpr))));
		}

		var returnExpr = ParenthesizeIfNeeded(signature.ReturnType.Accept(this, context),
			TypeExpressionPrecedence.Function, Side.Right);
		return new FunctionTypeExpression(
			signature.GenericArgumentNames.Select(a => Located.Nonlocated(a)).ToList(), arguments,
			Located.Nonlocated(returnExpr));
	}

	public TypeExpression VisitNull(Unit context)
	{
		return Named("null");
	}

	public TypeExpression VisitNullable(Unit context, Tau inner, Nullness nullness)
	{
		// The nullness parameter is not carried into the output. The inner type is wrapped if it
		// binds looser than Unary, and the second argument is only a marker wrapped around Unit.
		return new NullableTypeExpression(
			Located.Nonlocated(ParenthesizeIfNeeded(inner.Accept(this, context), TypeExpressionPrecedence.Unary,
				Side.Left)),
			Located.Nonlocated(Unit.Instance));
	}

	public TypeExpression VisitNumber(Unit context)
	{
		return Named("number");
	}

	public TypeExpression VisitRecord(Unit context, IComplexContents contents)
	{
		return new RecordTypeLiteral(contents.Members.Select(m =>
		{
			var name = Located.Nonlocated(m.Key);
			// Members typed as the unknown primitive get no type annotation. Their default value,
			// optional marker and doc comment are still copied.
			Maybe<Located<TypeExpression>> type = m.Value.IsUnknownPrimitive() ? Maybe.None :
				Located.Nonlocated(m.Value.Accept(this, context)).ToSome();
			var defaultValue = contents.MemberDefaultValue(m.Key);
			// An optional member is marked by an empty Location. A required member gets None.
			return new TypeField(name, type, defaultValue.Select(Located.Nonlocated),
				contents.IsOptional(m.Key) ? (Maybe<Location>)Location.Empty : Maybe.None,
				contents.MemberDocComment(m.Key));
		}).ToList());
	}

	private static QualifiedTypeName ToQualifiedTypeName(TypeNamespace ns)
	{
		// Recurses through Parent so that a nested namespace becomes a chain of qualified names.
		return new QualifiedTypeName(Located.Nonlocated(ns.Name),
			ns.Parent.Select(p => ToQualifiedTypeName(p)));
	}

	public TypeExpression VisitReference(Unit context, string name, Maybe<TypeNamespace> module,
		IReadOnlyList<Tau> arguments, IEnvironment<TypeConstructor> universe, IEnvironment<ITypeContainer> modules)
	{
		// With a module, the qualified name is built from the module namespace and the type's own
		// name goes into the separate name slot. Without one, the name alone is the qualified name
		// and both optional slots are None.
		var qualifiedName = module.Select(m => ToQualifiedTypeName(m))
			.Otherwise(new QualifiedTypeName(Located.Nonlocated(name), Maybe.None));
		// The qualifier marker is set only when a module is given.
		Maybe<Location> qualifier = module.Select(_ => Location.Empty);
		var nameLocation = module.Select(_ => name).Select(Located.Nonlocated);
		return new TypeApplication(qualifiedName, qualifier, nameLocation,
			arguments.Select(t => t.Accept(this, context)).Select(Located.Nonlocated).ToList());
	}

	public TypeExpression VisitSequence(Unit context, Tau elementType, bool isLazy)
	{
		// The element type is wrapped if it binds looser than Unary. The isLazy flag is not used
		// here.
		return new SequenceTypeExpression(
			Located.Nonlocated(ParenthesizeIfNeeded(elementType.Accept(this, context), TypeExpressionPrecedence.Unary,
				Side.Left)));
	}

	public TypeExpression VisitText(Unit context)
	{
		return Named("text");
	}

	public TypeExpression VisitUnknown(Unit context)
	{
		return Named("unknown");
	}

	public TypeExpression VisitUnknownPrimitive(Unit context)
	{
		return Named("primitive");
	}

	public TypeExpression VisitVariable(Unit context, string name, TypeVariableScope scope)
	{
		// Only the name is kept, so same-named variables from different scopes render identically.
		return Named(name);
	}

	public TypeExpression VisitVoid(Unit context)
	{
		return Named("nothing");
	}

	public TypeExpression VisitQueryable(Unit context, Tau translator, Tau rowType)
	{
		// Rendered as an application of the name "Queryable" whose two type arguments are the
		// translator and the row type, in that order.
		return new TypeApplication(
			new QualifiedTypeName(Located.Nonlocated("Queryable"), Maybe.None),
			Maybe.None, Maybe.None, [Located.Nonlocated(translator.Accept(this, context)),
				Located.Nonlocated(rowType.Accept(this, context))]);
	}

	public TypeExpression VisitUnion(Unit context, IReadOnlyCollection<Tau> cases, Maybe<Tau> caseJoin)
	{
		// Each case is treated as a left operand of Union, so a case with precedence Union or
		// lower is parenthesized.
		return new UnionTypeExpression(cases.Select(c => c.Accept(this, context)).Select(c =>
				ParenthesizeIfNeeded(c, TypeExpressionPrecedence.Union, Side.Left)).Select(Located.Nonlocated)
			.ToList());
	}

	public TypeExpression VisitTextLiteral(Unit context, string value)
	{
		return new TextLiteralTypeExpression(Located.Nonlocated(value));
	}

	public TypeExpression VisitBooleanLiteral(Unit context, bool value)
	{
		return new BooleanLiteralTypeExpression(Located.Nonlocated(value));
	}
}
