/*
 * Turns a type written as text into a Tau, with only built-in types in scope and no symbols or
 * type containers. Both methods return None unless the grammar consumes the whole input with no
 * parse errors, so any trailing unparsed text fails. The two methods differ only in how
 * type-checking errors are handled.
 */
using System.Linq;
using Engine.Scripting2.Syntax.Types;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Parsing
{
	public static class TypeParser
	{
		public static Maybe<Tau> Parse(string input)
		{
			ParseResult<TypeExpression> result = TypeLevelGrammar.TypeExpression(CharStream.FromSource(input), ParseGoal.Eof);
			if (result.TryGetValue(out Located<TypeExpression> expression, out CharStream rest, out System.Collections.Generic.IReadOnlyCollection<ParseError> errors)
				&& rest.Eof && !errors.Any())
			{
				// Type-checking diagnostics are discarded, so the result's Type is returned even
				// when the conversion reported errors.
				return expression.Item.ToTypeResult(EmptyEnvironment<Symbol>.Instance, BuiltInTypes.Instance, EmptyEnvironment<ITypeContainer>.Instance, NullDiagnostics.Instance).Type;
			}

			return Maybe.None;
		}

		public static Maybe<Tau> ParseStrict(string input)
		{
			ParseResult<TypeExpression> result = TypeLevelGrammar.TypeExpression(CharStream.FromSource(input), ParseGoal.Eof);
			if (result.TryGetValue(out Located<TypeExpression> expression, out CharStream rest, out System.Collections.Generic.IReadOnlyCollection<ParseError> errors)
				&& rest.Eof && !errors.Any())
			{
				DefaultDiagnostics diagnostics = new();
				TypeResult typeResult = expression.Item.ToTypeResult(EmptyEnvironment<Symbol>.Instance, BuiltInTypes.Instance, EmptyEnvironment<ITypeContainer>.Instance, diagnostics);
				// Any reported error makes this strict variant return None, even if a Type was
				// produced.
				if (diagnostics.Errors.Any())
				{
					return Maybe.None;
				}

				return typeResult.Type;
			}

			return Maybe.None;
		}
	}
}
