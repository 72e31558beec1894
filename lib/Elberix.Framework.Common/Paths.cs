using System;
using System.IO;
using System.Reflection;

namespace Elberix.Framework.Common
{
    public static class Paths
    {
        /// <summary>
        /// The program's own folder in the user's application data: ElbeRix\&lt;program name&gt;.
        /// </summary>
        public static string ApplicationDataPath
        {
            get
            {
                var name = Assembly.GetEntryAssembly()?.GetName().Name ?? "ElbeRix";
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ElbeRix", name);
            }
        }
    }
}
