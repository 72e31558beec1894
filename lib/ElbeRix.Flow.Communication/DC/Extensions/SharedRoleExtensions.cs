/*
 * Copies role trees with an application package id attached, and flattens role trees into one
 * sequence. Both methods recurse through Children, and both treat a null sequence as empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;

namespace ElbeRix.Flow.Communication.DC.Extensions
{

    public static partial class SharedRoleExtensions
    {
        /// <summary>
        /// Copies of the roles and all their children, each marked with the package id.
        /// </summary>
        public static List<SharedApplicationPackageRole> ToSharedApplicationPackageRoles(this IEnumerable<SharedRole> roles, Guid applicationPackageId)
        {
            // Each child list goes through this same method with the same package id. A null
            // Children therefore becomes an empty list. The result is cast back to SharedRole
            // because Children holds the base type.
            return (roles ?? Enumerable.Empty<SharedRole>())
                .Select(r => new SharedApplicationPackageRole
                {
                    Path = r.Path,
                    DisplayName = r.DisplayName,
                    ApplicationPackageId = applicationPackageId,
                    Children = r.Children.ToSharedApplicationPackageRoles(applicationPackageId).Cast<SharedRole>().ToList()
                })
                .ToList();
        }

        /// <summary>
        /// The roles and, after each, all roles below it, top down.
        /// </summary>
        public static IEnumerable<T> GetFlattenRoles<T>(this IEnumerable<T> roles) where T : SharedRole
        {
            foreach (var role in roles ?? Enumerable.Empty<T>())
            {
                // A parent is yielded before its descendants, so a role A with child B, whose
                // child is C, gives the order A, B, C.
                yield return role;
                // OfType<T> skips any child that is not a T, and its whole subtree with it.
                foreach (var child in (role.Children ?? new List<SharedRole>()).OfType<T>().GetFlattenRoles())
                {
                    yield return child;
                }
            }
        }
    }
}
