/*
 * Result of an environment remap: the workflow container data plus connector mappings, which the
 * constructor sets to an empty dictionary.
 */
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.DataContainers
{
    public class EnvironmentRemapResult
    {
        public string WorkflowContainerData { get; set; }

        public Dictionary<string, string> ConnectorMappingsResult { get; set; }

        public EnvironmentRemapResult()
        {
            ConnectorMappingsResult = new Dictionary<string, string>();
        }
    }
}
