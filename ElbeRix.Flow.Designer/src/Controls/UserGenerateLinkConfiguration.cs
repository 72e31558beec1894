/*
 * Builds a web client execution link for a user workflow. It joins the cleaned client URL, a hash
 * route with the workflow GUID as 32 hex digits, the escaped public user, an optional executeOnly
 * segment, and a query of parameters. ParamList is virtual so subclasses can add items after the
 * escaped mappings and the auto-login flag.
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
    public class UserGenerateLinkConfiguration : GenerateLinkConfigurationBase
    {
        [Browsable(false)]
        public Guid ServerObjectIdentifier { get; set; }

        [UnlocalizedCategory("	Workflow")]
        [FriendlyName("Workflow Name")]
        [ReadOnly(true)]
        public string ServerObjectName { get; set; }


        [UnlocalizedCategory("Configuration")]
        [FriendlyName("Web Client Url")]
        public string WebClientUrl { get; set; }

        [UnlocalizedCategory("Configuration")]
        [FriendlyName("Execute Only")]
        public bool IsExecuteOnly { get; set; }

        [UnlocalizedCategory("Configuration")]
        [FriendlyName("Auto login")]
        public bool IsAutoLogin { get; set; }

        [UnlocalizedCategory("Configuration")]
        [FriendlyName("Public User")] public string PublicUser { get; set; }

        [UnlocalizedCategory("Configuration")]
        [FriendlyName("Parameters")]
        public Dictionary<string, string> ParameterMappings { get; set; }


        public override string GenerateLink()
        {
            return $"{CleaWebUrl()}/#execution/{ServerObjectIdentifier:N}/{Uri.EscapeDataString(PublicUser)}/{ExecuteOnlyPart()}?{ParameterString()}";
        }

        protected virtual List<string> ParamList()
        {
            // Each mapping is escaped as key=value in dictionary order, and ParameterMappings and
            // PublicUser must be non-null. The auto-login flag comes after the mappings.
            var parameters = ParameterMappings.Select(kvp => $"{Uri.EscapeDataString(kvp.Key)}={Uri.EscapeDataString(kvp.Value)}").ToList();
            if (IsAutoLogin) parameters.Add("autoLogin=true");
            return parameters;
        }

        private string ParameterString()
        {
            var parameters = ParamList().ToArray();
            return string.Join("&", parameters);
        }

        private string CleaWebUrl()
        {
            var webUrlTemp = WebClientUrl;
            // Everything from the first '#' on is cut off, so a URL that already holds a hash
            // route does not produce two routes.
            if (webUrlTemp.Contains('#'))
                webUrlTemp = webUrlTemp.Split(new char[] { '#' })[0];

            return webUrlTemp.TrimEnd('/');
        }

        private string ExecuteOnlyPart()
        {
            if (!IsExecuteOnly) return string.Empty;
            return "executeOnly";
        }
    }
}
