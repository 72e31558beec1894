using System;
using ElbeRix.Flow.Communication.DC.Administration;

namespace ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration
{

    /// <summary>
    /// A role of an application package's role tree, marked with the package it belongs to.
    /// </summary>
    [Serializable]
    public class SharedApplicationPackageRole : SharedRole
    {
        public Guid ApplicationPackageId { get; set; }
    }
}
