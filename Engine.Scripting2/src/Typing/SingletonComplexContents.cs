/*
 * Describes closed record contents that hold exactly one member, given by the constructor's name
 * and type; that member is never optional and has no default value or doc comment, and no upper
 * bound is set for other members.
 */
namespace Engine.Scripting2.Typing;

public class SingletonComplexContents : IComplexContents
{
    readonly string _name;
    readonly Tau _type;
    public SingletonComplexContents(string name, Tau type)
    {
        _name = name;
        _type = type;
        IsOpen = false;
    }
    public bool IsOptional(string name) => false;

    public Maybe<Tau> MemberUpperBound => Maybe.None;

    public IEnumerable<KeyValuePair<string, Tau>> Members
    {
        get
        {
            yield return new KeyValuePair<string, Tau>(_name, _type);
        }
    }

    public bool IsOpen { get; }

    public Maybe<Tau> Member(string name)
    {
        // Lookup is an exact string comparison, so any other name, including a case variant, gets
        // None.
        if (name != _name)
            return Maybe.None;
        return _type;
    }

    public Maybe<Syntax.ISynExpr> MemberDefaultValue(string name) => default;
    public Maybe<string> MemberDocComment(string name) => Maybe.None;
}
