/*
 * Finds where variables are used by running the full type checker over a program, expression or
 * text template and reading its hints. Each hint pairs a location with a named item whose type has
 * an origin. Results are filtered by the caller's origin predicate and, in the FindVariable
 * overloads, also by exact name. Template overloads delegate to the expression overloads once per
 * contained expression, so each expression is checked separately against the same environments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Typing;

/// <summary>
///     Finds all locations where variables are used in the given program.
/// </summary>
public static class VariableFinder
{
	public static IEnumerable<Location> FindVariables(this FlowProgram program, Predicate<Origin> originFilter,
		IEnvironment<Symbol> environment, IEnvironment<IModule<Symbol>> modules)
	{
		// Every call runs a complete type check, and the result is not cached between calls.
		var checkTypes = TypeChecker.Check(program, environment, modules, null, false);
		var hints = checkTypes.Hints;
		var filteredHints = hints.Where(h => originFilter(h.Item.Type.Origin));

		return filteredHints.Select(h => h.Location);
	}

	public static IEnumerable<Location> FindVariable(this FlowProgram program, string variableName,
		Predicate<Origin> originFilter, IEnvironment<Symbol> environment, IEnvironment<IModule<Symbol>> modules)
	{
		var checkTypes = TypeChecker.Check(program, environment, modules, null, false);
		var hints = checkTypes.Hints;
		// The name test uses string equality, which is ordinal and case-sensitive.
		var filteredHints = hints.Where(h => h.Item.Name == variableName && originFilter(h.Item.Type.Origin));

		return filteredHints.Select(h => h.Location);
	}

	public static IEnumerable<Location> FindVariables(this FlowExpression expression, Predicate<Origin> originFilter,
		IEnvironment<Symbol> environment, IEnvironment<IModule<Symbol>> modules)
	{
		// Expressions go through a different Check overload than programs, one that takes
		// RuntimeCapabilities.None.
		var checkTypes = TypeChecker.Check(expression, environment, modules, null, RuntimeCapabilities.None);
		var hints = checkTypes.Hints;
		var filteredHints = hints.Where(h => originFilter(h.Item.Type.Origin));

		return filteredHints.Select(h => h.Location);
	}

	public static IEnumerable<Location> FindVariable(this FlowExpression expression, string variableName,
		Predicate<Origin> originFilter, IEnvironment<Symbol> environment, IEnvironment<IModule<Symbol>> modules)
	{
		var checkTypes = TypeChecker.Check(expression, environment, modules, null, RuntimeCapabilities.None);
		var hints = checkTypes.Hints;
		var filteredHints = hints.Where(h => h.Item.Name == variableName && originFilter(h.Item.Type.Origin));

		return filteredHints.Select(h => h.Location);
	}

	public static IEnumerable<Location> FindVariable(this FlowTextTemplate template, string variableName,
		Predicate<Origin> originFilter, IEnvironment<Symbol> environment, IEnvironment<IModule<Symbol>> modules)
	{
		// SelectMany is deferred, so each expression's type check runs only when the result is
		// enumerated. Locations come out in AllExpressions order.
		return template.AllExpressions.SelectMany(expr =>
			expr.FindVariable(variableName, originFilter, environment, modules));
	}

	public static IEnumerable<Location> FindVariables(this FlowTextTemplate template, Predicate<Origin> originFilter,
		IEnvironment<Symbol> environment, IEnvironment<IModule<Symbol>> modules)
	{
		return template.AllExpressions.SelectMany(expr => expr.FindVariables(originFilter, environment, modules));
	}
}
