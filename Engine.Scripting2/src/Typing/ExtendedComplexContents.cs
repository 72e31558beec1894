/*
 * Layers Right over Left. Right's members are listed first, followed by Left members whose names
 * Right lacks. Lookups for a name go to Right whenever Right has that member. The contents are
 * open if either side is, and the upper bound comes from Right alone.
 */
namespace Engine.Scripting2.Typing;
using System.Collections.Generic;
using Engine.Scripting2.Syntax;
using System.Linq;

internal class ExtendedComplexContents : IComplexContents {
    public ExtendedComplexContents(
        IComplexContents left,
        IComplexContents right) {
        Left = left;
        Right = right;
    }

    public IEnumerable<KeyValuePair<string, Tau>> Members {
        get {
            return
                Right.Members.Concat(
                Left.Members.Where(
                    m => Right.Member(m.Key).IsNone));
        }
    }

    public bool IsOpen => Left.IsOpen || Right.IsOpen;

    public IComplexContents Left { get; }

    public IComplexContents Right { get; }

    public Maybe<Tau> MemberUpperBound => Right.MemberUpperBound;

    public bool IsOptional(string name) {
        // Optionality follows the side that supplies the type, so a required Left member
        // overridden by an optional Right member is optional.
        return Right.Member(name).IsSome
            ? Right.IsOptional(name)
            : Left.IsOptional(name);
    }

    public Maybe<Tau> Member(string name) {
        return Right.Member(name).OrElse(Left.Member(name));
    }

    public Maybe<string> MemberDocComment(string name) {
        // Unlike optionality, the doc comment falls back to Left when Right has the member but no
        // doc comment.
        return Right.MemberDocComment(name).OrElse(Left.MemberDocComment(name));
    }

    public Maybe<ISynExpr> MemberDefaultValue(string name) {
        // Like optionality, the default value follows whichever side supplies the member's type.
        return Right.Member(name).IsSome
            ? Right.MemberDefaultValue(name)
            : Left.MemberDefaultValue(name);
    }
}
