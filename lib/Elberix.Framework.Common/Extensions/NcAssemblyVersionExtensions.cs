/*
 * Converts the framework's assembly version into a System.Version with the same major, minor,
 * build and revision parts.
 */
using System;
using ElbeRix.Framework;

namespace Elberix.Framework.Common.Extensions
{
    public static partial class NcAssemblyVersionExtensions
    {
        public static Version ToVersion(this NcAssemblyVersion version)
        {
            return new Version(version.Major, version.Minor, version.Build, version.Revision);
        }
    }
}
