/*
 * A dotted access path: a root variable followed by member names, so root "a" with members "b" and
 * "c" prints as a.b.c.
 */
using System.Collections.Generic;
using System.Linq;

namespace Engine.Scripting2.Typing;

public class MemberPath
{
    public MemberPath(string root, IEnumerable<string>? members = null)
    {
        RootVariable = root;
        Members = members ?? Enumerable.Empty<string>();
    }

    public IEnumerable<string> AllNames => RootVariable.Yield().Concat(Members);

    /// <summary>
    /// Builds a new path with the same root; this one is left as it is.
    /// </summary>
    public MemberPath Append(string member) =>
        new(RootVariable, Members.And(member));
    
    public string RootVariable { get; }
    public IEnumerable<string> Members { get; }
    public override string ToString() => string.Join(".", RootVariable.Yield().Concat(Members));
}
