/*
 * Presents another record's contents with one labelled member retyped, while optionality,
 * defaults, doc comments, openness and the member bound all come from the original.
 */
using System.Collections.Generic;
using System.Linq;
using Engine.Scripting2.Syntax;

namespace Engine.Scripting2.Typing;

internal class ModifiedComplexContents : IComplexContents
{
    public ModifiedComplexContents(IComplexContents original, string label, Tau newType)
    {
        _original = original;
        _label = label;
        _newType = newType;
    }

    public Maybe<Tau> MemberUpperBound => _original.MemberUpperBound;

    public bool IsOptional(string name) =>
        _original.IsOptional(name);

    public IEnumerable<KeyValuePair<string, Tau>> Members =>
        _original.Members.Select(p =>
            p.Key == _label
                ? new KeyValuePair<string, Tau>(p.Key, _newType)
                : p);

    public bool IsOpen => _original.IsOpen;

    public Maybe<string> MemberDocComment(string name) => _original.MemberDocComment(name);

    /// <summary>
    /// If the label is not among the original members, Member still answers the new type while
    /// Members does not list it.
    /// </summary>
    public Maybe<Tau> Member(string name) =>
        name == _label
            ? _newType
            : _original.Member(name);
    
    public Maybe<ISynExpr> MemberDefaultValue(string name) => _original.MemberDefaultValue(name);

    private readonly IComplexContents _original;
    private readonly string _label;
    private readonly Tau _newType;
}
