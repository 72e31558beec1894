/*
 * Extension methods that turn record contents into name lookups and derive new contents from
 * existing ones. A lookup either binds one alias name to the whole record or exposes each member
 * by its own name. Derived contents can change the type of one member, change every member's type,
 * or be layered over other contents so that the added side takes priority.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace Engine.Scripting2.Typing;

public static class ComplexContentsExtensions
{
    public static IEnvironment<Tau> ToEnvironment(this IComplexContents contents,
        Maybe<string> alias,
        bool hideOptionals = true)
    {
        // With an alias, only that one name is bound, to the whole record; hideOptionals is used
        // only on the no-alias path, where each member is visible directly.
        if (alias.TryGetValue(out var s))
        {
            return new SingletonEnvironment<Tau>(s, Tau.Record(contents));
        }
        else
        {
            return new ComplexContentsEnvironment(contents, hideOptionals);
        }
    }

    public static IEnvironment<Symbol> ToEnvironment(
        this IComplexContents contents,
        Maybe<string> alias,
        Origin origin,
        bool hideOptionals = true)
    {
        if (alias.TryGetValue(out var s))
        {
            return new SingletonEnvironment<Symbol>(s, Tau.Record(contents).ToSymbol(origin));
        }
        else
        {
            // Each member's type becomes a Symbol at the given origin, carrying the member's doc
            // comment or "" when it has none.
            return new ComplexContentsEnvironment(contents, hideOptionals).Select((n, t)
                => t.ToSymbol(origin,
                    contents.MemberDocComment(n).Otherwise("")));
        }
    }

    public static IComplexContents MapMemberType(this IComplexContents contents, string label,
        Func<Tau, Tau> typeMapping)
    {
        // When label is not a member, typeMapping is never called and the same contents are
        // returned.
        if (contents.Member(label).TryGetValue(out var t))
        {
            return new ModifiedComplexContents(
                contents, label, typeMapping(t));
        }

        return contents;
    }

    public static IComplexContents MapMemberType(this IComplexContents contents,
        Func<string, Tau, Tau> typeMapping)
    {
        // Every member is rebuilt into a new dictionary, and IsOptional is passed as a method
        // group so optionality is kept. Default values, doc comments and the member upper bound
        // are dropped, because DictionaryComplexContents reports None for all of them.
        return new DictionaryComplexContents(
            contents.Members.ToDictionary(p => p.Key, p => typeMapping(p.Key, p.Value)),
            contents.IsOpen,
            contents.IsOptional);
    }

    public static IComplexContents ExtendWith(this IComplexContents self, IComplexContents other)
    {
        return new ExtendedComplexContents(self, other);
    }

    public static bool IsRequired(this IComplexContents self, string label)
    {
        return !self.IsOptional(label);
    }

    public static IComplexContents ExtendWith(this IComplexContents self,
        string label, Tau type)
    {
        // The new member goes on the right side, so it overrides any member of self with the same
        // label.
        return self.ExtendWith(new SingletonComplexContents(label, type));
    }

    public static IEnumerable<string> CommonLabels(this IComplexContents self,
        IComplexContents other)
    {
        // Intersect yields each shared label once, in the order of self's members.
        return self.Members.Select(p => p.Key)
            .Intersect(other.Members.Select(p => p.Key));
    }
}
