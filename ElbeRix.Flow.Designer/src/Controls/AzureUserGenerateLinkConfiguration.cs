/*
 * Extends the user-workflow link with one more query flag: when UseAzure is set, useAzure=true
 * goes after the base mappings and auto-login flag.
 */
#region

using System.Collections.Generic;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Framework;

#endregion

namespace ElbeRix.Flow.Designer.Controls
{
    public class AzureUserGenerateLinkConfiguration : UserGenerateLinkConfiguration
    {
        protected override List<string> ParamList()
        {
            var result = base.ParamList();
            if (UseAzure) result.Add("useAzure=true");

            return result;
        }

        [UnlocalizedCategory("Configuration")]
        [FriendlyName("Use azure")]
        public bool UseAzure { get; set; }
    }
}
