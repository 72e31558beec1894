using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// A tree of roles. Where InheritChildren is set, a role stands for all the roles below it.
    /// </summary>
    [Serializable]
    public class SharedRoleTree
    {
        public SharedRoleTree()
        {
            this.Roles = new List<SharedRole>();
        }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public bool InheritChildren { get; set; }

        /// <summary>
        /// The roles at the top of the tree.
        /// </summary>
        public List<SharedRole> Roles { get; set; }

        /// <summary>
        /// The roles of this tree among the given ones that must be named: where children inherit,
        /// a chosen role already covers the chosen roles below it, so those are left out.
        /// </summary>
        public IEnumerable<SharedRole> GetExplicitRoles(IEnumerable<SharedRole> roles)
        {
            var paths = new HashSet<string>((roles ?? Enumerable.Empty<SharedRole>()).Where(r => r?.Path != null).Select(r => r.Path));
            return this.GetExplicitRoles(this.Roles, paths).ToList();
        }

        private IEnumerable<SharedRole> GetExplicitRoles(IEnumerable<SharedRole> level, HashSet<string> paths)
        {
            foreach (var role in level ?? Enumerable.Empty<SharedRole>())
            {
                var chosen = role.Path != null && paths.Contains(role.Path);
                if (chosen)
                {
                    yield return role;
                }

                if (chosen && this.InheritChildren)
                {
                    continue;
                }

                foreach (var child in this.GetExplicitRoles(role.Children, paths))
                {
                    yield return child;
                }
            }
        }

        /// <summary>
        /// True when the role with path nodePath is the role with path subTreeRootPath or lies below it.
        /// </summary>
        /// <summary>
        /// The given roles together with the roles they pass their access on to: in a tree that
        /// inherits to children, every role below a given one.
        /// </summary>
        public IEnumerable<SharedRole> GetInheritedRoles(IEnumerable<SharedRole> roles)
        {
            return this.GetInheritedRoles((roles ?? Enumerable.Empty<SharedRole>()).Where(r => r?.Path != null).Select(r => r.Path));
        }

        /// <summary>
        /// The roles of the given paths together with the roles they pass their access on to.
        /// </summary>
        public IEnumerable<SharedRole> GetInheritedRoles(IEnumerable<string> rolePaths)
        {
            var paths = new HashSet<string>((rolePaths ?? Enumerable.Empty<string>()).Where(p => p != null));
            return this.GetInheritedRoles(this.Roles, paths, false).ToList();
        }

        private IEnumerable<SharedRole> GetInheritedRoles(IEnumerable<SharedRole> level, HashSet<string> paths, bool inherited)
        {
            foreach (var role in level ?? Enumerable.Empty<SharedRole>())
            {
                var chosen = inherited || (role.Path != null && paths.Contains(role.Path));
                if (chosen)
                {
                    yield return role;
                }

                foreach (var child in this.GetInheritedRoles(role.Children, paths, chosen && this.InheritChildren))
                {
                    yield return child;
                }
            }
        }

        public bool IncludesNodeInSubTree(string subTreeRootPath, string nodePath)
        {
            var root = Find(this.Roles, subTreeRootPath);
            return root != null && (root.Path == nodePath || Find(root.Children, nodePath) != null);
        }

        private static SharedRole Find(IEnumerable<SharedRole> level, string path)
        {
            foreach (var role in level ?? Enumerable.Empty<SharedRole>())
            {
                if (role.Path == path)
                {
                    return role;
                }

                var found = Find(role.Children, path);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
    }
}
