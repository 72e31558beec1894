/*
 * Carries one exported server object: its name, type, version identifier, dependencies, workflow
 * data, public properties, predefined input, output type and application metadata. All members are
 * plain settable properties with no validation, so the lists stay null unless the code filling
 * them sets them.
 */
using System;
using System.Collections.Generic;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;

namespace ElbeRix.Flow.Designer.Presenter
{
	public class ExportInformation
	{
		public string															Name { get; set; }
		public List<ApplicationMetaDataEntry>						ApplicationMetaData { get; set; }
		public List<SharedPublicPropertyDescription>			PublicProperties { get; set; }
		public Guid																VersionIdentifier { get; set; }
		public List<Guid>														VersionDependencies { get; set; }
		public string															WorkflowData { get; set; }
		public ServerObjectType											Type { get; set; }
		public SharedPredefinedWorkflowInput					PredefinedWorkflowInput { get; set; }
		public SharedWorkflowOutputType							WorkflowOutputType { get; set; }
		public List<Guid>														DirectDependenciesOrNull { get; set; }

		/// <summary>
		/// Metadata is kept as a list of key/value pairs rather than a dictionary, so this type
		/// does nothing to prevent duplicate keys.
		/// </summary>
		public class ApplicationMetaDataEntry
		{
			public string Key { get; set; }
			public string Value { get; set; }
		}
	}
}
