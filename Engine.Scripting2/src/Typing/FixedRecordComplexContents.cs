/*
 * Record contents where every name is an optional member sharing one type, so it behaves like a
 * string-keyed map and lists no members.
 */
namespace Engine.Scripting2.Typing;
using System.Collections.Generic;
using Engine.Scripting2.Syntax;

internal class FixedRecordComplexContents : IComplexContents {
    public FixedRecordComplexContents(Tau memberType) {
        MemberType = memberType;
    }

    public Tau MemberType { get; }

    public Maybe<Tau> MemberUpperBound => MemberType;

    public IEnumerable<KeyValuePair<string, Tau>> Members => [];

    public bool IsOpen => true;

    public bool IsOptional(string name) {
        return true;
    }

    public Maybe<Tau> Member(string name) {
        // Any name gives MemberType, including names that were never set.
        return MemberType;
    }

    public Maybe<ISynExpr> MemberDefaultValue(string name) {
        return Maybe.None;
    }

    public Maybe<string> MemberDocComment(string name) {
        return Maybe.None;
    }
}
