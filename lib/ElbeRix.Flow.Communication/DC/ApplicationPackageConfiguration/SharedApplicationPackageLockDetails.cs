using System;

namespace ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration
{

    /// <summary>
    /// A request to lock or unlock a package: with the user's key, or the master key.
    /// </summary>
    [Serializable]
    public class SharedApplicationPackageLockDetails
    {
        public bool LockStatus { get; set; }

        public bool MasterKey { get; set; }

        public string Key { get; set; }
    }
}
