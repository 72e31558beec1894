/*
 * A step of the analysis model that is never run: it keeps its outgoing AnalysisStepConnection
 * list, reports that list as AllConnections, declares no used variables and throws if an instance
 * is requested. Whether it clears the variable history is fixed when it is constructed.
 */
using System.Collections.Generic;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Runtime.Step;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Framework;

namespace ElbeRix.Flow.Designer.Analysis
{
	internal class AnalysisStep : WorkflowStep
	{
		public List<AnalysisStepConnection> Connections { get; } = new List<AnalysisStepConnection>();

		public AnalysisStep(Workflow workflow, bool clearHistory = false)
			: base(workflow, new DataNode[0])
		{
			// ClearsVariableHistory is get-only, so this constructor argument is its only source,
			// and the default is false.
			ClearsVariableHistory = clearHistory;
		}

		public override bool ClearsVariableHistory
		{
			get;
		}

		public override void Disconnect(Connection connection)
		{
			// Throws when the connection is not in the list, which includes any connection that is
			// not an AnalysisStepConnection, because the as cast then yields null.
			if (!this.Connections.Remove(connection as AnalysisStepConnection))
			{
				throw new ProgrammerSanityException("Non-existent connection");
			}
		}

		public override IEnumerable<Connection> AllConnections
		{
			get
			{
				return this.Connections;
			}
		}

		public override IEnumerable<string> GetNamesOfUsedVariables()
		{
			yield break;
		}

		protected override WorkflowStepInstance CreateInstance(ITrinketSpace trinkets, IExecutionContext runtimeContext)
		{
			throw new ProgrammerSanityException("You are not supposed to create instances of these.");
		}
	}
}
