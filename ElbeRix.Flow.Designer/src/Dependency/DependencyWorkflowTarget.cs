/*
 * Describes the workflow version that dependents should now reference: its server object id,
 * version id and container. Start parameters, output variables, type and the machine flag are read
 * from the container header on every access, never copied.
 */
using ElbeRix.Coding;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.Data;
using ElbeRix.Flow.Designer.Helpers;
using ElbeRix.Flow.Designer.StepConfiguration;
using System;


namespace ElbeRix.Flow.Designer.Dependency
{
	[Immutable]
	public class DependencyWorkflowTarget
	{
		public DependencyWorkflowTarget(Guid serverObjectId, Guid versionId, Container originalContainer)
		{
			this.ServerObjectId = serverObjectId;
			this.VersionId = versionId;
			this.OriginalContainer = originalContainer;
		}

		public Guid ServerObjectId { get; }

		public Guid VersionId { get; }

		public Container OriginalContainer { get; }

		public SerializableWorkflowVariableCollection StartParameters => this.OriginalContainer.Header.StartParameters;

		public SerializableWorkflowVariableCollection OutputVariableCollection => this.OriginalContainer.Header.OutputVariableCollection;
		public ServerObjectType Type => this.OriginalContainer.Header.Properties.Type;

		/// <summary>
		/// True only for the ReusableMachineWorkflow type. The value is passed to suitcase items
		/// when they are reconfigured.
		/// </summary>
		public bool IsMachineWorkflow => this.Type == ServerObjectType.ReusableMachineWorkflow;
	}
}
