using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.Controls
{
    /// <summary>
    /// Script functions the editor does not offer any more: the deprecated ones that the type
    /// checker reports (lastOrEmpty, firstOrEmpty), matched without regard to case as it does.
    /// </summary>
    public static class FunctionHiding
    {
        private static readonly HashSet<string> Hidden = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "lastOrEmpty",
            "firstOrEmpty"
        };

        public static bool IsHidden(string functionName) => functionName != null && Hidden.Contains(functionName);
    }
}
