/*
 * Closed record contents built up by Add calls, keeping each label's type and optional flag in a
 * dictionary; it reports no default values or doc comments, and its member bound stays None until
 * SetMemberUpperBound is called.
 */
using System.Collections.Generic;
using System.Linq;
using Engine.Scripting2.Syntax;

namespace Engine.Scripting2.Typing;

internal class MutableComplexContents : IComplexContents        
{
    private readonly Dictionary<string, (Tau Type, bool Optional)> _contents = new();
    public Maybe<Tau> MemberUpperBound { get; private set; } = Maybe.None;

    public void Add(string label, Tau type, bool optional)
    {
        // Dictionary.Add throws on a repeated label, so each label can be added only once.
        _contents.Add(label, (type, optional));
    }

    public void SetMemberUpperBound(Maybe<Tau> upperBound)
    {
        MemberUpperBound = upperBound;
    }

    public IEnumerable<KeyValuePair<string, Tau>> Members =>
        _contents.Select(p => new KeyValuePair<string, Tau>(p.Key, p.Value.Type));

    public bool IsOpen => false;

    public bool IsOptional(string name) =>
        _contents.TryGetValue(name, out var x) && x.Optional;

    public Maybe<Tau> Member(string name) =>
        _contents.TryGetValue(name, out var x)
            ? x.Type
            : Maybe.None;

    public Maybe<ISynExpr> MemberDefaultValue(string name) => Maybe.None;
    public Maybe<string> MemberDocComment(string name) => Maybe.None;
}
