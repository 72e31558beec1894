/*
 * Holds a connector configuration in a plain, settable form and converts it to and from the shared
 * configuration type. ToShared and FromShared copy the scalar fields and build new dictionaries
 * from the source's maps. Where a source map is null they use an empty one instead, so the result
 * of either conversion always has non-null dictionaries and never shares a dictionary instance
 * with its source.
 */
using System.Collections.Generic;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.Administration;

namespace ElbeRix.Flow.Designer.JsonHelpers {
	public class ConnectorConfigurationJson {
		public string Name { get; set; }
		public string Species { get; set; }
		
		public bool RequiresAuthentication { get; set; }
		public Dictionary<string, string> Configuration { get; set; }
		public Dictionary<string, string> ClientAuthDefinition { get; set; }

		public SharedClientAuthDefinitionType ClientAuthDefinitionType { get; set; }

		public SharedConnectorConfiguration ToShared() {
			return new SharedConnectorConfiguration {
				Name = Name,
				Species = Species,
				
				RequiresAuthentication = RequiresAuthentication,
				Configuration = new Dictionary<string, string>(Configuration ?? new Dictionary<string, string>()),
				ClientAuthDefinition = new Dictionary<string, string>(ClientAuthDefinition ?? new Dictionary<string, string>()),
				ClientAuthDefinitionType = ClientAuthDefinitionType,
			};
		}

		/// <summary>
		/// The argument itself must not be null; only its two dictionaries are checked for null.
		/// </summary>
		public static ConnectorConfigurationJson FromShared(SharedConnectorConfiguration sharedConnectorConfiguration) {
			return new ConnectorConfigurationJson {
				Name = sharedConnectorConfiguration.Name,
				Species = sharedConnectorConfiguration.Species,
				
				RequiresAuthentication = sharedConnectorConfiguration.RequiresAuthentication,
				Configuration = new Dictionary<string, string>(sharedConnectorConfiguration.Configuration ?? new Dictionary<string, string>()),
				ClientAuthDefinition = new Dictionary<string, string>(sharedConnectorConfiguration.ClientAuthDefinition ?? new Dictionary<string, string>()),
				ClientAuthDefinitionType = sharedConnectorConfiguration.ClientAuthDefinitionType,
			};
		}
	}
}
