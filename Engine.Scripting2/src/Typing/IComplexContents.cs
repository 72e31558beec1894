/*
 * Read-only view of a record type's members: type, default value, optionality and doc comment by
 * name, plus an upper bound for members and an open flag.
 */
using Engine.Scripting2.Syntax;

namespace Engine.Scripting2.Typing;

public interface IComplexContents
{
    Maybe<Tau> Member(string name);
    Maybe<Tau> MemberUpperBound { get; }
    Maybe<ISynExpr> MemberDefaultValue(string name);
    bool IsOptional(string name);
    IEnumerable<KeyValuePair<string, Tau>> Members { get; }
    bool IsOpen { get; }
    Maybe<string> MemberDocComment(string name);
}
