/*
 * A template piece is either an embedded located expression or literal text, and Match calls the
 * one function matching its kind.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax.Programs;
using Engine.Scripting2.Syntax.Types;

namespace Engine.Scripting2.Syntax;

public interface ITemplateSegment
{
    T Match<T>(Func<Located<ISynExpr>, T> onExpression, Func<string, T> onText);
}
