/*
 * Member-access node holding the container, a member name that may be absent, and the location of
 * the dot itself, all forwarded to the interpreter's Dot.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax;

internal sealed class SynDot
	: SynExpr
{
	public SynDot(
		Located<ISynExpr> container,
		Located<Maybe<string>> memberName,
		Located<Unit> dotCharacter
	)
	{
		Container = container;
		MemberName = memberName;
		DotCharacter = dotCharacter;
	}

	public Located<ISynExpr> Container { get; }
	public Located<Maybe<string>> MemberName { get; }
	public Located<Unit> DotCharacter { get; }

	public override T Interpret<T, TContext>(IInterpreter<T, TContext> interpreter, TContext context)
		=> interpreter.Dot(context, Container, MemberName, DotCharacter);

	/// <summary>
	/// Only the container is an expression child, so the member name and dot location pass into the
	/// new node untouched.
	/// </summary>
	public override async ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f)
	{
		return new SynDot(
			await f(Container),
			MemberName,
			DotCharacter
		);
	}
}
