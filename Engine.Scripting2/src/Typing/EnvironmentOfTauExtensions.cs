/*
 * Narrows a variable's type along a member path (root variable plus member labels), for example to
 * record what is known about nullness. The methods work for any entry type: unwrap pulls the Tau
 * out of an entry, and wrap builds the new entry from the changed Tau and the old entry. A change
 * is made by descending through record contents, rebuilding each level, and extending the
 * environment with the root variable bound to the rebuilt type.
 */
namespace Engine.Scripting2.Typing;
using System;

using System.Collections.Generic;
using System.Linq;
using Engine.Scripting2;
using Engine.Scripting2.Typing;


internal static class EnvironmentOfTauExtensions {
    /// <summary>
    /// Marks every step of the path as known not-null.
    /// </summary>
    public static IEnvironment<T> KnownNotNullPath<T>(
        this IEnvironment<T> env, MemberPath memberPath,
        Func<T, Tau> unwrap,
        Func<Tau, T, T> wrap) {
        return env.ChangeNullnessOfFullPath(memberPath, Nullness.KnownNotNull, unwrap, wrap);
    }

    /// <summary>
    /// Marks the leaf of the path as known null.
    /// </summary>
    public static IEnvironment<T> KnownNullLeaf<T>(this IEnvironment<T> env, MemberPath memberPath,
        Func<T, Tau> unwrap,
        Func<Tau, T, T> wrap) {
        return env.ChangeNullnessOfLeaf(memberPath, Nullness.KnownNull, unwrap, wrap);
    }

    //
    // Utility extension methods
    //

    public static IEnvironment<T> MapLeaf<T>(
        this IEnvironment<T> env,
        MemberPath memberPath,
        Func<Tau, Tau> mapping,
        Func<T, Tau> unwrap,
        Func<Tau, T, T> wrap) {
        // An unbound root leaves env unchanged. With no members, the mapping applies to the root's
        // own type. A non-record root with members also leaves env unchanged.
        if (env.Get(memberPath.RootVariable).TryGetValue(out var symbol)) {
            var type = unwrap(symbol);
            if (!memberPath.Members.Any()) {
                return env.Extend(memberPath.RootVariable, wrap(mapping(type), symbol));
            }

            if (type.IsRecord(out var contents)) {
                var modifiedMembers = MapLeaf(contents, memberPath.Members, mapping);
                return env.Extend(
                    memberPath.RootVariable,
                    wrap(Tau.Record(modifiedMembers), symbol));
            }
        }

        return env;
    }

    /// <summary>
    /// Walks the labels until the last one, which is the only member whose type is mapped. For
    /// ["a","b"], b inside a's record is mapped, and a is replaced with a record of the changed
    /// contents.
    /// </summary>
    private static IComplexContents MapLeaf(
        IComplexContents contents,
        IEnumerable<string> path,
        Func<Tau, Tau> mapping) {
        if (!path.Any()) {
            return contents;
        }

        var label = path.First();
        if (path.Count() == 1) {
            return contents.MapMemberType(label, mapping);
        }

        // Each intermediate member must have a record type, otherwise the contents come back
        // unchanged.
        if (contents.Member(label)
            .Then(t => t.ToRecord())
            .TryGetValue(out var childContents)) {
                // We need to map the label as well
                return contents.MapMemberType(
                    label,
                    _ => Tau.Record(MapLeaf(childContents, path.Skip(1), mapping)));
            }

        return contents;
    }

    private static IEnvironment<T> ChangeNullnessOfFullPath<T>(this IEnvironment<T> env,
            MemberPath memberPath,
            Nullness nullness,
            Func<T, Tau> unwrap,
            Func<Tau, T, T> wrap) {
        // The root's nullness is changed first, so it applies even when the path has no members.
        if (env.Get(memberPath.RootVariable).TryGetValue(out var symbol)) {
            var type = unwrap(symbol);
            type = type.ChangeNullness(nullness);
            if (type.IsRecord(out var contents)) {
                if (memberPath.Members.Any()) {
                    type = Tau.Record(ChangeMemberNullness(contents, memberPath.Members, nullness));
                }
            }

            return env.Extend(memberPath.RootVariable, wrap(type, symbol));
        }

        return env;
    }

    private static IEnvironment<T> ChangeNullnessOfLeaf<T>(this IEnvironment<T> env,
            MemberPath memberPath,
            Nullness nullness,
            Func<T, Tau> unwrap,
            Func<Tau, T, T> wrap) {
        // Only the last step changes, so the root and intermediate members keep their nullness.
        return env.MapLeaf(
            memberPath,
            t => t.ChangeNullness(nullness),
            unwrap,
            wrap);
    }

    /// <summary>
    /// Sets the nullness of each label along the path, from outer to inner. For ["a","b"], a is
    /// changed and then b inside a's record contents is changed.
    /// </summary>
    private static IComplexContents ChangeMemberNullness(IComplexContents contents,
                                                         IEnumerable<string> path,
                                                         Nullness nullness) {
        // An empty path yields null here and leaves the contents untouched.
        if (path.FirstOrDefault() is { } first) {
            contents = contents.MapMemberType(
                first,
                t => t.ChangeNullness(nullness));

            if (path.Skip(1).Any()) {
                // The member is read back after the first MapMemberType, so its record contents
                // come from the updated type.
                if (contents.Member(first)
                    .Then(m => m.ToRecord())
                    .TryGetValue(out var childContents)) {
                    contents = contents.MapMemberType(
                        first,
                        _ => Tau.Record(ChangeMemberNullness(childContents, path.Skip(1), nullness)));
                }
            }
        }

        return contents;
    }
}
