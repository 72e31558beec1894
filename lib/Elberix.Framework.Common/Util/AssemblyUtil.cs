using System;
using ElbeRix.Framework;

namespace Elberix.Framework.Common.Util
{
    public static class AssemblyUtil
    {
        /// <summary>
        /// The version of the assembly that declares the type.
        /// </summary>
        public static NcAssemblyVersion GetAssemblyVersion(Type type)
        {
            return ElbeRix.Framework.Util.AssemblyUtil.GetAssemblyVersion(type);
        }

        /// <summary>
        /// Two versions work together when their major and minor parts are equal.
        /// </summary>
        public static bool AssemblyVersionsCompatible(NcAssemblyVersion first, NcAssemblyVersion second)
        {
            return first != null && second != null && first.Major == second.Major && first.Minor == second.Minor;
        }
    }
}
