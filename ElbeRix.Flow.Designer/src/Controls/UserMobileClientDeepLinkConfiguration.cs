/*
 * Builds a mobile client deep link: a fixed https address with the workflow ID as 32 hex digits,
 * followed by the escaped parameter mappings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Framework;

namespace ElbeRix.Flow.Designer.Controls
{
    public class UserMobileClientDeepLinkConfiguration : GenerateLinkConfigurationBase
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
            // The parameters start with '&' because workflowID already opened the query, and
            // nothing is added when there are no mappings. {a: "x y"} adds &a=x%20y.
            var parametersString = (parameters.Any()) ? "&" + string.Join("&", parameters) : string.Empty;

            return $"https://home.example/workflow?workflowID={ServerObjectIdentifier:N}{parametersString}";
        }
    }
}
