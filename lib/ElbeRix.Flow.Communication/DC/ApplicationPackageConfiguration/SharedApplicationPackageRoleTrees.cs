/*
 * Serializable record pairing one application package's id and name with its role trees.
 */
using System;
using System.Collections.Generic;
using ElbeRix.Flow.Communication.DC.Administration;

namespace ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration
{

    /// <summary>
    /// The role trees of one application package.
    /// </summary>
    [Serializable]
    public class SharedApplicationPackageRoleTrees
    {
        public Guid ApplicationPackageId { get; set; }

        public string ApplicationPackageName { get; set; }

        /// <summary>
        /// Starts empty rather than null, so callers can add trees straight away.
        /// </summary>
        public List<SharedRoleTree> SharedRoleTrees { get; set; } = new List<SharedRoleTree>();
    }
}
