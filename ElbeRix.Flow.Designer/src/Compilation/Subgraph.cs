/*
 * Holds the first and last workflow steps of a step range. The single-step constructor sets both
 * ends to the same step. Both ends are fixed after construction.
 */
using ElbeRix.Flow.Engine;
using ElbeRix.Flow.Engine.Model;

namespace ElbeRix.Flow.Designer.Compilation
{
	internal class Subgraph
	{
		public Subgraph(WorkflowStep single)
		{
			First = Last = single;
		}

		public Subgraph(WorkflowStep first, WorkflowStep last)
		{
			First = first;
			Last = last;
		}

		public WorkflowStep First { get; private set; }
		public WorkflowStep Last { get; private set; }
	}
}
