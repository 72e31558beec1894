/*
 * Builds a web portal login link for a public user: the cleaned portal URL, a hash-route login
 * path with the escaped user name, and a query of optional flags. ParamList chooses which flags
 * appear and is virtual so subclasses can add more; ParameterString joins them with '&'.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Framework;

#endregion

namespace ElbeRix.Flow.Designer.Controls
{
    public class PortalGenerateLinkConfiguration : GenerateLinkConfigurationBase
    {
        [UnlocalizedCategory("Configuration")]
        [FriendlyName("Web Portal Url")]
        public string WebClientUrl { get; set; }

        [UnlocalizedCategory("Configuration")]
        [FriendlyName("Auto login")]
        public bool IsAutoLogin { get; set; }

        [UnlocalizedCategory("Configuration")]
        [FriendlyName("Use azure")]
        public bool UseAzure { get; set; }

        [UnlocalizedCategory("Configuration")]
        [FriendlyName("Public User")]
        public string PublicUser { get; set; }

        [UnlocalizedCategory("Configuration")]
        [FriendlyName("Tab Id")]
        public string TabId { get; set; }

        [UnlocalizedCategory("Configuration")]
        [FriendlyName("Global Variables")]
        public string GlobalVariables { get; set; }

        public override string GenerateLink()
        {
            // The '?' is always written, so with no flags the link ends in '?'.
            // Uri.EscapeDataString throws on null, so PublicUser must be set.
            return $"{CleaWebUrl()}/#/login/{Uri.EscapeDataString(PublicUser)}?{ParameterString()}";
        }

        private string CleaWebUrl()
        {
            var webUrlTemp = WebClientUrl;
            if (webUrlTemp.Contains('#'))
                webUrlTemp = webUrlTemp.Split(new char[] { '#' })[0];

            return webUrlTemp.TrimEnd('/');
        }

        private string ParameterString()
        {
            var parameters = ParamList().ToArray();
            return string.Join("&", parameters);
        }

        protected virtual List<string> ParamList()
        {
            var parameters = new List<string>();

            // The flags go in a fixed order: autoLogin, useAzure, global variables, then tabId.
            if (IsAutoLogin) parameters.Add("autoLogin=true");
            if (UseAzure) parameters.Add("useAzure=true");
            // GlobalVariables and TabId are added without escaping, so GlobalVariables is inserted
            // as a ready-made query fragment.
            if (!string.IsNullOrEmpty(GlobalVariables)) parameters.Add(GlobalVariables);
            if (!string.IsNullOrEmpty(TabId)) parameters.Add("tabId=" + TabId);

            return parameters;
        }
    }
}
