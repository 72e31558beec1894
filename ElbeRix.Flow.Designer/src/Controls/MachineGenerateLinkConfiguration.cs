/*
 * Builds an RPC endpoint link for a machine workflow from the server URL, the rpc/json2 path and
 * the workflow's short GUID. With POST, the parameters go into a JSON-like body from
 * GenerateBodyInput. With any other method they are escaped into a query string. Empty users are
 * not supported.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;

#endregion

namespace ElbeRix.Flow.Designer.Controls
{
    public class MachineGenerateLinkConfiguration : GenerateLinkConfigurationBase
    {
        /// <summary>
        /// Only POST is tested by name, so every other Method value takes the query-string route.
        /// </summary>
        public static IEnumerable<string> SupportedMethods { get; } = new[] { "POST", "GET" };
        [Browsable(false)]
        public Guid ServerObjectIdentifier { get; set; }

        [UnlocalizedCategory("	Workflow")]
        [FriendlyName("Workflow Name")]
        [ReadOnly(true)]
        public string ServerObjectName { get; set; }



        [UnlocalizedCategory("Configuration")]
        [FriendlyName("Method")]
        public string Method { get; set; }

        [UnlocalizedCategory("Configuration")]
        [FriendlyName("Server Url")]
        public string ServerUrl { get; set; }

        [UnlocalizedCategory("Configuration")]
        [FriendlyName("Input")]
        public Dictionary<string, string> ParameterMappings { get; set; }

        public override string GenerateLink()
        {
            var cleanServerUrl = ServerUrl.TrimEnd('/');

            if (Method == "POST")
            {
                return $"{cleanServerUrl}/rpc/json2/{ServerObjectIdentifier.ToShortGuid()}";
            }

            return $"{cleanServerUrl}/rpc/json2/{ServerObjectIdentifier.ToShortGuid()}{GetQueryStrings()}";
        }

        public override bool HasBodyInput => Method == "POST";

        public override bool SupportEmptyUser => false;

        public override string GenerateBodyInput()
        {
            // Keys and values go in as they are, with the values in single quotes: mappings {a: x,
            // b: y} give { a: 'x', b: 'y' }.
            var keyValuePairs = ParameterMappings.Select(kvp => $"{kvp.Key}: '{kvp.Value}'").ToArray();
            var joins = String.Join(", ", keyValuePairs);

            return $"{{ {joins} }}";
        }

        private string GetQueryStrings()
        {
            // Returns empty for POST or when there are no mappings, so a lone '?' is never added.
            // Mappings {id: "a b"} give ?id=a%20b.
            if (Method == "POST" || !ParameterMappings.Any())
            {
                return string.Empty;
            }
            var queryStrings = ParameterMappings
                .Select(kvp => $"{Uri.EscapeDataString(kvp.Key)}={Uri.EscapeDataString(kvp.Value)}")
                .ToArray();

            var joins = string.Join("&", queryStrings);

            return $"?{joins}";
        }
    }
}
