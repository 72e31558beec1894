/*
 * Reads the version of the assembly that declares a type and returns it as an NcAssemblyVersion.
 */
using System;

namespace ElbeRix.Framework.Util
{
    public static class AssemblyUtil
    {
        /// <summary>
        /// The version of the assembly that declares the type.
        /// </summary>
        public static NcAssemblyVersion GetAssemblyVersion(Type type)
        {
            var version = type.Assembly.GetName().Version ?? new Version(0, 0, 0, 0);
            return new NcAssemblyVersion
            {
                Major = version.Major,
                Minor = version.Minor,
                Build = Math.Max(version.Build, 0),
                Revision = Math.Max(version.Revision, 0)
            };
        }
    }
}
