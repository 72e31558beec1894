/*
 * Shared record contents with no members, where every lookup gives None and no name is optional.
 */
namespace Engine.Scripting2.Typing;
using System.Collections.Generic;
using System.Linq;
using Engine.Scripting2.Syntax;

public class EmptyComplexContents : IComplexContents {
    public static IComplexContents Instance { get; } = new EmptyComplexContents();

    private EmptyComplexContents() { }

    public bool IsOptional(string name) {
        return false;
    }

    public Maybe<Tau> MemberUpperBound => Maybe.None;

    public IEnumerable<KeyValuePair<string, Tau>> Members => Enumerable.Empty<KeyValuePair<string, Tau>>();

    /// <summary>
    /// Reports open even with no members, so any ExtendedComplexContents that includes it is open
    /// too.
    /// </summary>
    public bool IsOpen => true;

    public Maybe<Tau> Member(string name) {
        return Maybe.None;
    }

    public Maybe<ISynExpr> MemberDefaultValue(string name) {
        return Maybe.None;
    }

    public Maybe<string> MemberDocComment(string name) {
        return Maybe.None;
    }
}
