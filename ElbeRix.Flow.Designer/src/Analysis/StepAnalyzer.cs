/*
 * Reports which variables a workflow step yields, so analysis can follow data through a compiled
 * workflow. Arrow steps answer from the arrow configuration in their tag, end steps from their
 * result variable, and any other step is mapped back to its designer item, whose step
 * configuration computes the output against the given variable space, extended with the swimlane's
 * globals when the item sits in a swimlane. A step forwards variables from all incoming arms only
 * when it maps back to a join item.
 */
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Connector.Designer;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.Compilation;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Model.Analysis;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Designer.Analysis
{
	/// <summary>
	/// Is used for dead code elimination (DCE). It analyzes the possible outputs of a workflow step.
	/// </summary>
	class StepAnalyzer : ICanAnalyzeWorkflowSteps
	{
		private readonly IConnectorProvider connectorProvider;
		private readonly WorkflowCompilationResult compiled;
		private readonly IReadOnlyDictionary<Guid, IVariableSpace> swimlaneGlobals;
		private readonly IReadOnlyDictionary<Guid, Asset> _components;
		private readonly IEnvironment<IModule<Symbol>> modules;

		public StepAnalyzer(IConnectorProvider connectorProvider, WorkflowCompilationResult compiled, IReadOnlyDictionary<Guid, IVariableSpace> swimlaneGlobals, IEnvironment<IModule<Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components)
		{
			this.connectorProvider = connectorProvider;
			this.compiled = compiled;
			this.swimlaneGlobals = swimlaneGlobals;
			this.modules = modules;
			_components = components;
		}

		public IEnumerable<WorkflowVariable> TryGetOutput(WorkflowStep step, IVariableSpace variableSpace)
		{
			if (step is AnalysisArrowStep relArrow)
			{
				if (relArrow.Tag is IArrowConfiguration arrowConfig)
				{
					return arrowConfig.GetOutput(variableSpace);
				}

				return Enumerable.Empty<WorkflowVariable>();
			}

			// A null mapping is not an error here: it falls through the null-conditional chain
			// below to an empty result.
			var imageItem = compiled.GetReverseSourceMappingOrNull(step);

			if (step is AnalysisEndStep endStep && endStep.ResultVariable != null)
			{
				return new WorkflowVariable[] { endStep.ResultVariable };
			}

			if (imageItem?.ParentSwimlane != null)
			{
				// The indexer is used, not a lookup that can fail softly, so every swimlane
				// reached here needs an entry in swimlaneGlobals.
				variableSpace = variableSpace.Chain(swimlaneGlobals[imageItem.ParentSwimlane.Identifier]);
			}


			// A missing item or missing step configuration both give an empty sequence rather than
			// null.
			return imageItem?.GetStepConfigurationOrNull()?.GetOutput(imageItem, variableSpace, connectorProvider, modules, _components) ?? Enumerable.Empty<WorkflowVariable>();
		}

		public bool ForwardsVariablesFromAllArms(WorkflowStep step)
		{
			var imageItem = compiled.GetReverseSourceMappingOrNull(step);
			return imageItem is JoinTaskItem;
		}
	}
}
