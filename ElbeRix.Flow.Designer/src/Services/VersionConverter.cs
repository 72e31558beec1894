/*
 * Copies the four version parts one by one between the framework assembly version type and the
 * shared communication type, in both directions.
 */
using Elberix.Framework.Common;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Framework;

namespace ElbeRix.Flow.Designer.Services
{
    public static class VersionConverter
    {
        public static SharedAssemblyVersion ToShared(NcAssemblyVersion assemblyVersion)
        {
            return new SharedAssemblyVersion { Major = assemblyVersion.Major, Minor = assemblyVersion.Minor, Build = assemblyVersion.Build, Revision = assemblyVersion.Revision };
        }

        /// <summary>
        /// Reverse of ToShared, copying the same four parts back.
        /// </summary>
        public static NcAssemblyVersion ToNc(SharedAssemblyVersion shared)
        {
            return new NcAssemblyVersion() { Major = shared.Major, Minor = shared.Minor, Build = shared.Build, Revision = shared.Revision };
        }
    }
}
