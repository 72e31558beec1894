/*
 * Holds short string keys, one per expression form such as identifiers, numbers, comparisons and
 * arrays, plus one prefix for function members.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Typing;
using Engine.Scripting2.Typing.Analysis;

namespace Engine.Scripting2.Translation;

/// <summary>
/// Every member is a public const string, so changing one only affects callers once they are
/// recompiled.
/// </summary>
public static class TranslationConst
{
    public const string IdenMember = "iden";
    public const string NumMember = "num";
    public const string ParenMember = "parens";
    public const string NullMember = "null";
    public const string TxtMember = "txt";
    public const string BoolMember = "bool";
    public const string EqMember = "eq";
    public const string GtMember = "gt";
    public const string GeMember = "ge";
    public const string LtMember = "lt";
    public const string LeMember = "le";
    public const string NEqMember = "neq";
    public const string ConjMember = "conj";
    public const string DisjMember = "disj";
    public const string LikeMember = "like";
    public const string InMember = "in";
    public const string NotInMember = "notin";
    public const string DotMember = "dot";
    public const string ArrMember = "arr";         // ARRAY constructor
    public const string RecMember = "rec";
    public const string FuncMemberPrefix = "func_";
}
