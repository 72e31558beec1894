/*
 * Builds a link in a custom URI scheme that runs a workflow on the mobile client. The link carries
 * the workflow ID as 32 hex digits and the escaped parameter mappings.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Framework;

#endregion

namespace ElbeRix.Flow.Designer.Controls
{
    public class UserMobileClientLinkConfiguration : GenerateLinkConfigurationBase
    {
        [Browsable(false)]
        public Guid ServerObjectIdentifier { get; set; }

        [UnlocalizedCategory("	Workflow")]
        [FriendlyName("Workflow Name")]
        [ReadOnly(true)]
        public string ServerObjectName { get; set; }

        [UnlocalizedCategory("Configuration")]
        [FriendlyName("Parameters")]
        public Dictionary<string, string> ParameterMappings { get; set; }

        public override string GenerateLink()
        {
            var parameters = ParameterMappings.Select(kvp => $"{Uri.EscapeDataString(kvp.Key)}={Uri.EscapeDataString(kvp.Value)}");
            // The Select is lazy, so Any and Join each go through the mappings. The leading '&'
            // follows workflowID, and with no mappings nothing is added.
            var parametersString = (parameters.Any()) ? "&" + string.Join("&", parameters) : string.Empty;

            return $"ncflow://runworkflow?workflowID={ServerObjectIdentifier:N}{parametersString}";
        }
    }
}
