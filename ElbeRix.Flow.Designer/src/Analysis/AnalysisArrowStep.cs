/*
 * Represents a canvas arrow as a step in the analysis model and keeps its source object in Tag. It
 * holds its outgoing AnalysisStepConnection list and exposes it as AllConnections. It reports no
 * used variables and throws if asked for a runtime instance.
 */
using System.Collections.Generic;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Step;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Framework;

namespace ElbeRix.Flow.Designer.Analysis
{
	internal class AnalysisArrowStep : WorkflowStep
	{
		public List<AnalysisStepConnection> Connections { get; } = new List<AnalysisStepConnection>();

		public AnalysisArrowStep(Workflow workflow, object tag)
			: base(workflow, new DataNode[0])
		{
			Tag = tag;
		}

		public override void Disconnect(Connection connection)
		{
			// A connection it does not hold, or one that is not an AnalysisStepConnection, leaves
			// the list unchanged without an error, unlike AnalysisStep.
			Connections.Remove(connection as AnalysisStepConnection);
		}

		public override IEnumerable<Connection> AllConnections
		{
			get
			{
				return Connections;
			}
		}

		public object Tag { get; }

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
