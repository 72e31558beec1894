/*
 * Uses Match to pick out either an expression segment or a text segment, and returns None when the
 * segment is the other kind.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax;

public static class TemplateSegmentSegmentExtensions
{
	public static Maybe<Located<ISynExpr>> ToExprSegment(this ITemplateSegment segment)
		=> segment.Match(
			e => e.ToSome(),
			_ => Maybe.None
		);

	public static Maybe<string> ToStringSegment(this ITemplateSegment segment)
		=> segment.Match(
			_ => Maybe.None,
			s => s.ToSome()
		);
}
