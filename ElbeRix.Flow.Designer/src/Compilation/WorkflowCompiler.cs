/*
 * Turns a designer canvas, starting from its initial step item, into an engine Workflow for static
 * analysis, debugging or runtime execution. Each entry point first builds the workflow's lanes,
 * either from swimlanes or as one default lane with offline datasets. CompileSequenceGraph then
 * walks outbound connections depth-first, converting each item once via a history dictionary
 * shared across the walk, and wires the compiled steps with parallelity counts, decision rules,
 * user exits, split spawns and handover steps at swimlane boundaries. Items with data sources
 * become chained data graphs or DataNode trees, and an initial step with data sources or an inbox
 * configuration also produces an embedded seed workflow. User task items pull in their associated
 * subworkflows, compiled recursively into separate results, and everything accumulates in one
 * WorkflowCompilationResult that also maps canvas items to steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.Canvas.CanvasProviders;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Controls.WorkflowModel;
using ElbeRix.Flow.Designer.Extensions;
using ElbeRix.Flow.Designer.Rules;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Designer.WorkflowConfiguration;
using ElbeRix.Flow.Engine.Extensions;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Model.UI;
using ElbeRix.Flow.Engine.Rule;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Text;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Compilation
{
	internal static class WorkflowCompiler
	{
		/// <summary>
		/// Public analysis entry that always compiles as a top-level, non-included workflow, so
		/// initial and terminate items get their flag set to true in ConvertItemToAnalysisStep.
		/// </summary>
		public static WorkflowCompilationResult CompileForAnalysis(ImageItem initialStepItem,
			WorkflowItemsProvider itemsProvider,
			IEnumerable<string> returnVariableNames,
			bool compilingSubWorkflow = false)
		{
			return CompileForAnalysis(initialStepItem, itemsProvider, false, returnVariableNames, compilingSubWorkflow);
		}

		private static WorkflowCompilationResult CompileForAnalysis(ImageItem initialStepItem,
			WorkflowItemsProvider itemsProvider,
			bool compilingIncludedWorkflow,
			IEnumerable<string> returnVariableNames,
			bool compilingSubWorkflow = false)
		{
			// Lanes must exist before the graph is compiled, because CompileCanvasItem looks up
			// each swimlane item's lane by identifier in result.Workflow.
			Workflow workflow = new Workflow(CompileLanes(initialStepItem, itemsProvider));
			WorkflowCompilationResult result = new WorkflowCompilationResult(workflow,
				new ConnectorTaskCollection(),
				returnVariableNames ?? Enumerable.Empty<string>(),
				compilingSubWorkflow);

			// Analysis mode: forAnalysis is true, parallelity starts at 0, and there are no public
			// variables, no connector suffix, an empty version identifier and the debugger off.
			Subgraph graph = CompileSequenceGraph(initialStepItem,
				new Dictionary<ConnectableItem, Subgraph>(),
				result,
				true,
				0,
				itemsProvider,
				new List<PublicVariableDefinition>(),
				compilingIncludedWorkflow, string.Empty, Guid.Empty, false, Enumerable.Empty<WorkflowStep>());

			// The analysis entry point is a separate step placed in front of the first compiled
			// step; the compiled initial step itself is not used as the entry point.
			var analysisEntryPoint = new AnalysisEntryPoint(workflow);
			analysisEntryPoint.Connect(graph.First);
			workflow.AddEntryPoint(analysisEntryPoint);

			return result;
		}

		private static WorkflowCompilationResult CompileForDebug(ImageItem initialStepItem,
			WorkflowItemsProvider itemsProvider,
			bool compilingIncludedWorkflow,
			IEnumerable<string> returnVariableNames,
			Guid? subworkflowId = null)
		{
			// With a subworkflow id, the workflow gets a fresh identity and uses the subworkflow
			// id as its version identifier. Lanes are compiled without a provider, so a default
			// lane carries no offline datasets.
			Workflow workflow = subworkflowId.HasValue ? new Workflow(Guid.NewGuid(), subworkflowId.Value, CompileLanes(initialStepItem)) : new Workflow(CompileLanes(initialStepItem));
			WorkflowCompilationResult result = new WorkflowCompilationResult(workflow,
				new ConnectorTaskCollection(),
				returnVariableNames ?? Enumerable.Empty<string>(),
				subworkflowId.HasValue);
			// The cast requires initialStepItem to be an InitialStepItem; anything else throws
			// InvalidCastException.
			workflow.GlobalTypeSpace = ((InitialStepItem) initialStepItem).CachedGlobalTypeSpace;

			// Debug mode compiles with forAnalysis false and debugger true, which routes
			// conversion through ConvertItemForDebug so that user steps receive their compiled
			// subworkflows.
			Subgraph graph = CompileSequenceGraph(initialStepItem,
				new Dictionary<ConnectableItem, Subgraph>(),
				result,
				false,
				0,
				itemsProvider,
				new List<PublicVariableDefinition>(),
				compilingIncludedWorkflow, string.Empty, Guid.Empty, true, Enumerable.Empty<WorkflowStep>());

			// Unlike the runtime path, which uses graph.First itself as the entry point, here a
			// new UserEntryPoint is put in front of it.
			var userEntryPoint = new UserEntryPoint(workflow);
			userEntryPoint.Connect(graph.First);
			workflow.AddEntryPoint(userEntryPoint);

			return result;
		}

		/// <summary>
		/// Debugging the editor's workflow reuses the private runtime pipeline with debugger set to
		/// true. Its lanes are compiled without a provider, and no ModuleProviders are set.
		/// </summary>
		public static WorkflowCompilationResult CompileForDebug(Guid objectIdentifier,
			Guid versionIdentifier,
			WorkflowModelControl editor,
			WorkflowItemsProvider itemsProvider)
		{
			return CompileForRuntime(
				new Workflow(objectIdentifier, versionIdentifier, CompileLanes(editor.InitialStepItem)),
				editor.InitialStepItem, itemsProvider, editor.WorkflowHeader.PublicVariables ?? Enumerable.Empty<PublicVariableDefinition>(), false, string.Empty, editor.WorkflowHeader.OutputVariableNames, versionIdentifier, true);
		}

		public static WorkflowCompilationResult CompileForRuntime(Guid objectIdentifier,
			Guid versionIdentifier,
			WorkflowModelControl editor,
			WorkflowItemsProvider itemsProvider)
		{
			// Missing public variables are passed on as an empty sequence, because the runtime
			// path materializes them with ToArray.
			return CompileForRuntime(objectIdentifier, versionIdentifier, editor.InitialStepItem, itemsProvider, editor.WorkflowHeader.PublicVariables ?? Enumerable.Empty<PublicVariableDefinition>(), editor.WorkflowHeader.OutputVariableNames);
		}

		/// <summary>
		/// Variant for a workflow compiled in the context of a main workflow. The main identity and
		/// version are stored on the Workflow, and connectorIdSuffix is handed to every converted
		/// item.
		/// </summary>
		public static WorkflowCompilationResult CompileForRuntime(Guid objectIdentifier,
			Guid versionIdentifier,
			Guid mainIdentity,
			Guid mainVersionIdentifier,
			ImageItem initialStepItem,
			WorkflowItemsProvider itemsProvider,
			IEnumerable<PublicVariableDefinition> publicVariables,
			IEnumerable<string> returnVariableNames,
			string connectorIdSuffix)
		{
			return CompileForRuntime(
				new Workflow(objectIdentifier, versionIdentifier, mainIdentity, mainVersionIdentifier, CompileLanes(initialStepItem, itemsProvider)) { ModuleProviders = itemsProvider.GetModuleProviders() },
				initialStepItem, itemsProvider, publicVariables, false, connectorIdSuffix, returnVariableNames, versionIdentifier, false);
		}

		/// <summary>
		/// Plain runtime compile: lanes get offline datasets and module providers come from the
		/// items provider, with no connector suffix.
		/// </summary>
		public static WorkflowCompilationResult CompileForRuntime(Guid objectIdentifier,
			Guid versionIdentifier,
			ImageItem initialStepItem,
			WorkflowItemsProvider itemsProvider,
			IEnumerable<PublicVariableDefinition> publicVariables,
			IEnumerable<string> returnVariableNames)
		{
			return CompileForRuntime(
				new Workflow(objectIdentifier, versionIdentifier, CompileLanes(initialStepItem, itemsProvider)) { ModuleProviders = itemsProvider.GetModuleProviders() },
				initialStepItem, itemsProvider, publicVariables, false, string.Empty, returnVariableNames, versionIdentifier, false);
		}

		/// <summary>
		/// Variant that also carries the application name, the editor's go-back and pause
		/// restrictions and the shared languages. Those languages later name handover tasks, one
		/// entry per language.
		/// </summary>
		public static WorkflowCompilationResult CompileForRuntime(string applicationName,
			IEnumerable<Flow.Communication.DC.Administration.SharedLanguage> languages,
			Guid objectIdentifier,
			Guid versionIdentifier,
			WorkflowModelControl editor,
			WorkflowItemsProvider itemsProvider)
		{
			return CompileForRuntime(
				new Workflow(applicationName, editor.WorkflowHeader.Properties.PreventUserGoBack, editor.WorkflowHeader.Properties.PreventUserToPause, languages, objectIdentifier, versionIdentifier, CompileLanes(editor.InitialStepItem, itemsProvider))
				{
					ModuleProviders = itemsProvider.GetModuleProviders()
				},
				editor.InitialStepItem,
				itemsProvider,
				editor.WorkflowHeader.PublicVariables ?? Enumerable.Empty<PublicVariableDefinition>(),
				false,
				string.Empty,
				editor.WorkflowHeader.OutputVariableNames,
				versionIdentifier,
				false);
		}

		private static WorkflowCompilationResult CompileForRuntime(Workflow workflow,
			ImageItem initialStepItem,
			WorkflowItemsProvider itemsProvider,
			IEnumerable<PublicVariableDefinition> publicVariables,
			bool compilingIncludedWorkflow,
			string connectorIdSuffix,
			IEnumerable<string> returnVariableNames,
			Guid versionIdentifier,
			bool debugger)
		{
			// The result is never flagged as a subworkflow here, whichever overload called.
			WorkflowCompilationResult result = new WorkflowCompilationResult(workflow, new ConnectorTaskCollection(), returnVariableNames ?? Enumerable.Empty<string>(), false);

			// Materialized once because the definitions are both projected into PublicProperties
			// and passed down to the sequence compilation.
			var defs = publicVariables as PublicVariableDefinition[] ?? publicVariables.ToArray();
			// Each public variable becomes a property template whose source path is parsed into a
			// VariableUsage. Select is deferred, so parsing runs whenever PublicProperties is
			// enumerated.
			workflow.PublicProperties = defs.Select(v => new PublicPropertyTemplate(v.Name, VariableUsage.Parse(v.SourcePath)));
			workflow.GlobalTypeSpace = ((InitialStepItem) initialStepItem).CachedGlobalTypeSpace;

			Subgraph graph = CompileSequenceGraph(initialStepItem,
				new Dictionary<ConnectableItem, Subgraph>(),
				result,
				false,
				0,
				itemsProvider,
				defs,
				compilingIncludedWorkflow, connectorIdSuffix, versionIdentifier, debugger, null);

			// For a top-level workflow, the first compiled step must itself be a UserEntryPoint;
			// the cast throws otherwise.
			if (!compilingIncludedWorkflow)
			{
				workflow.AddEntryPoint((UserEntryPoint)graph.First);
			}

			return result;
		}

		#region Canvas item visitors

		/// <summary>
		/// With canvas swimlanes, one lane per swimlane is produced, lazily through Select.
		/// Otherwise a single lane in the initial step's mode is returned, and it receives offline
		/// datasets only when a provider is given.
		/// </summary>
		private static IEnumerable<Lane> CompileLanes(ImageItem step, WorkflowItemsProvider provider = null)
		{
			if (step.CanvasSwimlanes.Any())
				return step.CanvasSwimlanes.Select(CompileLane);

			Lane lane = new Lane(ConvertSwimlaneMode(step.SwimlaneMode));

			if (provider == null)
				return new Lane[]{lane};

			// If the seed default configuration lives in the workflow container, any lane may use
			// offline data (unless the lane opts out and prefers using connector seed config)
			// Therefore, create an "offline config" entry that is valid for all lanes, as long
			// as the referenced identity/version exists as a seed config
			foreach (SuitcaseConfiguration config in
				provider.GetSuitcaseItems()
					.Select(x => x.Configuration)
					.Where(x => x != null && x.VersionIdentifier != Guid.Empty && x.ComponentId.HasValue && !string.IsNullOrEmpty(x.OutputRecord)))
			{
				// The expiration passes through ConvertExpirationDateToMilliseconds, so a missing
				// value or the no_expiration type yields null.
				lane.AddOfflineDataset(new OfflineDataset(config.Name, config.ComponentId.Value, config.OutputRecord, config.ExpirationType, ConvertExpirationDateToMilliseconds(config.ExpirationTimeValue, config.ExpirationTimeUnit, config.ExpirationType), config.AllowExpiredData));
			}

			return new Lane[]{lane};
		}

		/// <summary>
		/// Only suitcases bounded by the swimlane that have a step configuration, a component id
		/// and a non-empty version identifier become offline datasets; unlike CompileLanes,
		/// OutputRecord is not checked here.
		/// </summary>
		private static Lane CompileLane(Swimlane swimlane)
		{
			var lane = new Lane(ConvertSwimlaneMode(swimlane.SwimlaneMode), swimlane.Identifier);

			// Walk over all suitcases in the lane
			foreach (var suitcaseItem in swimlane.BoundedItems.OfType<SuitcaseItem>().Where(i => i.HasStepConfiguration() && i.Configuration.ComponentId.HasValue && i.Configuration.VersionIdentifier != Guid.Empty))
			{
				lane.AddOfflineDataset(new OfflineDataset(suitcaseItem.Configuration.Name, suitcaseItem.Configuration.ComponentId.Value, suitcaseItem.Configuration.OutputRecord, suitcaseItem.Configuration.ExpirationType, ConvertExpirationDateToMilliseconds(suitcaseItem.Configuration.ExpirationTimeValue, suitcaseItem.Configuration.ExpirationTimeUnit, suitcaseItem.Configuration.ExpirationType), suitcaseItem.Configuration.AllowExpiredData));
			}

			return lane;
		}

		/// <summary>
		/// Maps designer swimlane modes one to one onto engine lane modes; any other mode throws
		/// NotImplementedException.
		/// </summary>
		private static LaneMode ConvertSwimlaneMode(SwimlaneMode mode)
		{
			switch(mode)
			{
				case SwimlaneMode.Machine:
					return LaneMode.Cloud;

				case SwimlaneMode.Offline:
					return LaneMode.Device;

				case SwimlaneMode.Online:
					return LaneMode.Any;

				case SwimlaneMode.Mixed:
					return LaneMode.Hybrid;

				default:
					throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Converts one item and, when it sits in a swimlane, assigns the lane with that swimlane's
		/// identifier; otherwise the step's Lane is left untouched. It then records the
		/// item-to-step mapping on result, so which result is passed decides where the mapping
		/// lands.
		/// </summary>
		private static WorkflowStep CompileCanvasItem(ImageItem item,
			WorkflowCompilationResult result,
			bool forAnalysis,
			WorkflowItemsProvider itemsProvider,
			bool compilingIncludedWorkflow,
			string connectorIdSuffix,
			Guid versionIdentifier, bool forDebug, IEnumerable<DataNode> dataNodes)
		{
			WorkflowStep target = ConvertCanvasItem(item, result, forAnalysis, itemsProvider, compilingIncludedWorkflow, connectorIdSuffix, versionIdentifier, forDebug, dataNodes);

			if (item.ParentSwimlane != null)
			{
				// FindLane is keyed by the swimlane identifier that CompileLane copied into the
				// lane.
				Lane lane = result.Workflow.FindLane(item.ParentSwimlane.Identifier);
				target.Lane = lane;
			}

			result.AddSourceMapping(item, target);

			return target;
		}

		/// <summary>
		/// Analysis takes precedence: when forAnalysis and forDebug are both true, the analysis
		/// conversion is used.
		/// </summary>
		private static WorkflowStep ConvertCanvasItem(ImageItem item,
			WorkflowCompilationResult result,
			bool forAnalysis,
			WorkflowItemsProvider itemsProvider,
			bool compilingIncludedWorkflow,
			string connectorIdSuffix,
			Guid versionIdentifier,
			bool forDebug,
			IEnumerable<DataNode> dataNodes)
		{
			if (forAnalysis)
				return ConvertItemToAnalysisStep(item, result, compilingIncludedWorkflow, itemsProvider);
			if (forDebug)
				return ConvertItemForDebug(item, result, compilingIncludedWorkflow, itemsProvider, connectorIdSuffix, versionIdentifier, dataNodes);
			else
				return CanvasItemConverter.Convert(item,
					result,
					itemsProvider,
					compilingIncludedWorkflow,
					connectorIdSuffix,
					versionIdentifier, dataNodes);
		}

		/// <summary>
		/// Produces AnalysisEndStep for terminate items and AnalysisStep for everything else. The
		/// boolean flag is true only for terminate or initial items when not compiling an included
		/// workflow.
		/// </summary>
		private static WorkflowStep ConvertItemToAnalysisStep(ImageItem item,
			WorkflowCompilationResult result,
			bool compilingIncludedWorkflow,
			WorkflowItemsProvider itemsProvider)
		{
			// User tasks still get their subworkflows compiled and registered on result, then fall
			// through to a plain AnalysisStep.
			if (item is UserTaskItem userTaskItem)
			{
				CompileSubworkflow(result, itemsProvider, userTaskItem, false);
			}

			if(item is TerminateTaskItem)
				return new AnalysisEndStep(result.Workflow, !compilingIncludedWorkflow);

			return new AnalysisStep(result.Workflow, item is InitialStepItem && !compilingIncludedWorkflow);
		}

		private static WorkflowStep ConvertItemForDebug(ImageItem item,
			WorkflowCompilationResult result,
			bool compilingIncludedWorkflow,
			WorkflowItemsProvider itemsProvider,
			string connectorIdSuffix,
			Guid versionIdentifier,
			IEnumerable<DataNode> dataNodes)
		{
			// In debug mode, user tasks are converted together with their compiled subworkflows;
			// every other item uses the runtime converter.
			if (item is UserTaskItem userTaskItem)
			{
				List<WorkflowCompilationResult> subworkflows = CompileSubworkflow(result, itemsProvider, userTaskItem, true);
				return CanvasItemConverter.ConvertUserStep(userTaskItem,
					result,
					itemsProvider,
					compilingIncludedWorkflow,
					connectorIdSuffix,
					versionIdentifier,
					subworkflows, dataNodes);
			}

			return CanvasItemConverter.Convert(item,
				result,
				itemsProvider,
				compilingIncludedWorkflow,
				connectorIdSuffix,
				versionIdentifier, dataNodes);
		}

		/// <summary>
		/// Finds subworkflows through association arrows that arrive at the user task, taking each
		/// arrow's sink item. Each one is compiled into its own result, registered on the parent
		/// result and returned in the order found.
		/// </summary>
		private static List<WorkflowCompilationResult> CompileSubworkflow(WorkflowCompilationResult result, WorkflowItemsProvider itemsProvider, UserTaskItem userTaskItem, bool forDebug)
		{
			var subworkflows = new List<WorkflowCompilationResult>();
			// Find all subworkflow items associated with this user step
			foreach (SubworkflowItem subworkflowItem in userTaskItem.InboundConnections
				.Select(c => c.Arrow)
				.OfType<AssociationArrow>()
				.Select(a => a.SinkItem)
				.OfType<SubworkflowItem>())
			{
				// This needs to happen for creating an offline subworkflow
				if (subworkflowItem.Configuration.Items.Any(c => c.Canvas == null))
				{
					// When any item lacks a canvas, a single offscreen provider with no swimlanes,
					// in the subworkflow's mode, is created and set on every item, including items
					// that already had a canvas.
					var subworkflowCanvasProvider = new OffscreenCanvasProvider(new List<Swimlane>(), subworkflowItem.Configuration.Items, subworkflowItem.SwimlaneMode, null);
					subworkflowItem.Configuration.Items.ForEach(i => i.SetCanvasProvider(subworkflowCanvasProvider));
				}
				ISubTaskItem subtaskItem = subworkflowItem.GetSubTaskItem(userTaskItem);
				// First throws InvalidOperationException if the subworkflow has no initial step
				// item.
				InitialStepItem subworkflowInitialStepItem = subworkflowItem.Configuration.Items.OfType<InitialStepItem>().First();

				// Debug compiles the subworkflow with its identifier as version; analysis compiles
				// it flagged as a subworkflow. Both use the subtask's output variables as return
				// variables, or an empty sequence when these are null.
				WorkflowCompilationResult subworkflowCompilationResult = forDebug
					        ? CompileForDebug(subworkflowInitialStepItem,
						        itemsProvider,
						        false,
						        subtaskItem.WorkflowOutputVariables ?? Enumerable.Empty<string>(),
						        subworkflowItem.Configuration.SubworkflowIdentifier)
					        : CompileForAnalysis(subworkflowInitialStepItem,
						        itemsProvider,
						        subtaskItem.WorkflowOutputVariables ?? Enumerable.Empty<string>(),
						        true);

				// Set after compilation because the analysis path takes no subworkflow id.
				subworkflowCompilationResult.SubworkflowId = subworkflowItem.Configuration.SubworkflowIdentifier;
				result.AddSubWorkflowCompilationResult(subworkflowItem, subworkflowCompilationResult);
				subworkflows.Add(subworkflowCompilationResult);
			}

			return subworkflows;
		}

		/// <summary>
		/// Depth-first search for a JoinTaskItem reachable through outbound connections.
		/// visitorResult memoizes each item, and null marks an item still being visited, so a loop
		/// back to it returns null, which counts as no join. Example: Split → A → Join gives true
		/// for Split and A; Split → A → Split with no join gives false.
		/// </summary>
		private static bool? LeadsToJoinStep(ImageItem item, Dictionary<ImageItem, bool?> visitorResult)
		{
			if (item == null)
			{
				// Connection targets that are not ImageItems arrive as null and never lead to a
				// join.
				return false;
			}

			if (visitorResult.ContainsKey(item))
			{
				return visitorResult[item];
			}

			bool result = item is JoinTaskItem;
			visitorResult.Add(item, null);
			if (!result)
			{
				foreach (ConnectableItem.Connection outboundConnection in item.OutboundConnections)
				{
					bool? r = LeadsToJoinStep(outboundConnection.TargetItem as ImageItem, visitorResult);
					if (r.HasValue && r.Value)
					{
						result = true;
						break;
					}
				}
			}
			// Replaces the in-progress null with the final answer so later lookups reuse it.
			visitorResult[item] = result;
			return result;
		}

		/// <summary>
		/// Converts an expiration amount in the given unit to whole milliseconds, or null when
		/// there is no amount or the type is no_expiration. Example: 1.5 Hours gives 1.5 ×
		/// 3,600,000 = 5,400,000; 2 Days gives 172,800,000; any other unit throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		private static long? ConvertExpirationDateToMilliseconds(double? expirationDate, ExpirationRecurrenceInterval expirationRecurrenceInterval, ExpirationDateInterval expirationDateInterval)
		{
			if (expirationDate == null || expirationDateInterval == ExpirationDateInterval.no_expiration)
			{
				return null;
			}

			double milliseconds;
			switch (expirationRecurrenceInterval)
			{
				case ExpirationRecurrenceInterval.Hours:
					milliseconds = 1 * 3600 * 1000.0;
					break;
				case ExpirationRecurrenceInterval.Days:
					milliseconds = 24 * 3600 * 1000.0;
					break;
				case ExpirationRecurrenceInterval.Weeks:
					milliseconds = 7 * 24 * 3600 * 1000.0;
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(expirationRecurrenceInterval), expirationRecurrenceInterval, null);
			}

			// Math.Round uses its default round-half-to-even rule before the value is cast to
			// long.
			return (long)Math.Round((expirationDate.Value * milliseconds));
		}

		/// <summary>
		/// Compiles one canvas item and, recursively, everything reachable from it, returning a
		/// subgraph whose First is its entry step. A repeat call for an item already in history
		/// returns the cached subgraph, so loops and merging paths reuse steps instead of
		/// duplicating them. incomingParallelity counts open split/join sections and is stamped on
		/// the connections made here.
		/// </summary>
		private static Subgraph CompileSequenceGraph(ImageItem canvasItem,
			Dictionary<ConnectableItem, Subgraph> history,
			WorkflowCompilationResult result,
			bool forAnalysis,
			int incomingParallelity,
			WorkflowItemsProvider itemsProvider,
			IEnumerable<PublicVariableDefinition> publicVariables,
			bool compilingIncludedWorkflow,
			string connectorIdSuffix,
			Guid versionIdentifier,
			bool debugger,
			IEnumerable<WorkflowStep> previousSteps)
		{
			#region Input validation

			if (canvasItem == null)
			{
				throw new ArgumentNullException("canvasItem");
			}

			if (history == null)
			{
				throw new ArgumentNullException("history");
			}

			#endregion

			// Stop, if we have reached an already visited item
			Subgraph visited;
			if (history.TryGetValue(canvasItem, out visited))
			{
				return visited;
			}

			int parallelity = incomingParallelity;

			Subgraph newResult;
			IncludedWorkflowSubgraph includedNewResult = null;

			// Materialized once because the definitions are passed to every recursive call.
			PublicVariableDefinition[] publicVariableDefinitions = publicVariables as PublicVariableDefinition[] ?? publicVariables.ToArray();
			// Data handling applies when the item has data sources, or when it is an initial step
			// whose configuration holds an inbox item configuration.
			if (canvasItem.DataSources().Any() || (canvasItem is InitialStepItem initialStepItem && initialStepItem.Configuration?.InboxItemConfiguration != null))
			{
				var item = canvasItem as InitialStepItem;
				// Outside analysis, such an initial step gets an embedded seed workflow built from
				// its data graph. The step itself is then compiled again as an ordinary single
				// step of the main workflow.
				if (item != null && !forAnalysis)
				{
					// Seed lane in Any mode, keyed by the initial step's swimlane identifier or by
					// a new Guid when it has none. It holds every suitcase configuration passing
					// the same filter that CompileLanes uses for the default lane.
					Lane CompileSeedLane()
					{
						var seedLane = new Lane(LaneMode.Any, item.ParentSwimlane?.Identifier ?? Guid.NewGuid());
						foreach (SuitcaseConfiguration config in
							itemsProvider.GetSuitcaseItems()
								.Select(x => x.Configuration)
								.Where(x => x != null && x.VersionIdentifier != Guid.Empty && x.ComponentId.HasValue && !string.IsNullOrEmpty(x.OutputRecord)))
						{
							seedLane.AddOfflineDataset(new OfflineDataset(config.Name, config.ComponentId.Value, config.OutputRecord, config.ExpirationType, ConvertExpirationDateToMilliseconds(config.ExpirationTimeValue, config.ExpirationTimeUnit, config.ExpirationType), config.AllowExpiredData));
						}
						return seedLane;
					}

					InitialStepConfiguration cfg = item.Configuration;

					// Only a parent swimlane with RunSeedsOffline set uses its own lane and
					// bounded suitcases instead of the seed lane.
					Lane lane = item.ParentSwimlane?.RunSeedsOffline == true ? CompileLane(item.ParentSwimlane) : CompileSeedLane();
					// The seed workflow takes the main workflow's identity and version both as its
					// own and as its main identity.
					var seedWorkflow = new Workflow(result.Workflow.Identity, result.Workflow.Version, result.Workflow.Identity, result.Workflow.Version, lane.Yield());
					// Missing inbox parts fall back to empty localized templates and empty
					// expressions; the item key usage is null when there is no inbox
					// configuration.
					seedWorkflow.InboxItemConfiguration = new ElbeRix.Flow.Engine.Model.InboxItemConfiguration(cfg.InboxItemConfiguration?.ItemKey.VariableUsage,
																						cfg.InboxItemConfiguration?.TitleTemplate?.ToLocalizedTemplateString() ?? LocalizedTemplateString.Empty,
																						cfg.InboxItemConfiguration?.DescriptionTemplate?.ToLocalizedTemplateString() ?? LocalizedTemplateString.Empty,
																						TemplateString.Parse(cfg.InboxItemConfiguration?.ImportanceExpression ?? string.Empty),
																						TemplateString.Parse(cfg.InboxItemConfiguration?.TimestampExpression ?? string.Empty));
					var seedResult = new WorkflowCompilationResult(seedWorkflow, new ConnectorTaskCollection(), Enumerable.Empty<string>(), false);

					// Compiles the initial step as the last step with its data sources chained in
					// front; source mappings from this pass go to seedResult, not to result.
					Subgraph subGraph = CompileDataGraph(item, seedResult, false, itemsProvider, 0, versionIdentifier, connectorIdSuffix, debugger);

					seedResult.Workflow.AddEntryPoint(new UserEntryPoint(seedResult.Workflow)).Connect(subGraph.First);

					var variables = Enumerable.Empty<string>();
					if (cfg.InboxItemConfiguration != null)
					{
						// Make the variables of the referenced record known (in case of updates)
						variables = new[] { RecordVariable.SeedRecordTableMember };
					}

					// The end step outputs the seed record member when an inbox is configured, and
					// nothing otherwise.
					var seedEndStep = new EndStep(seedResult.Workflow, variables, Guid.Empty, Guid.Empty, VariableMappingCollection.Empty());
					// With an inbox source table, the initial step's copy at the end of the seed
					// graph is replaced by an assignment into the seed record member, followed by
					// the end step. The interpolation wraps the usage in braces, so usage X
					// becomes "{X}". Without a source table, the end step replaces it directly.
					if(cfg.InboxItemConfiguration?.InboxSourceTable != null)
					{
						var assignStep = new AssignmentStep(seedResult.Workflow, new Assignment(RecordVariable.SeedRecordTableMember, $"{{{cfg.InboxItemConfiguration.InboxSourceTable.VariableUsage}}}"));
						assignStep.Connect(seedEndStep);
						subGraph.Last.Replace(assignStep);
					}
					else
					{
						subGraph.Last.Replace(seedEndStep);
					}

					// The seed workflow, its connector tasks and its runtime connector instances
					// are merged into the main result, together with its version and the item
					// key's text.
					result.Workflow.EmbedWorkflow(seedResult.Workflow);
					result.ConnectorTasks.Include(seedResult.ConnectorTasks);
					result.SeedConnectorInstances.Include(seedResult.RunTimeConnectorInstances);
					result.SeedWorkflowVersion = seedResult.Workflow.Version;
					result.SeedKeyName = cfg.InboxItemConfiguration?.ItemKey.VariableUsage.ToString();

					// The initial step is compiled a second time, now into the main result and
					// without data nodes.
					newResult = new Subgraph(CompileCanvasItem(item,
						result,
						false,
						itemsProvider,
						compilingIncludedWorkflow,
						connectorIdSuffix,
						versionIdentifier,
						debugger, Enumerable.Empty<DataNode>()));
				}
				else
				{
					// This is a data-collecting step that produces no steps; just process all its data sources
					if (forAnalysis)
					{
						// Analysis keeps the data sources as ordinary chained steps, so their
						// connections are part of the analysed paths.
						newResult = CompileDataGraph(canvasItem,
							result,
							forAnalysis,
							itemsProvider,
							parallelity,
							versionIdentifier,
							connectorIdSuffix,
							debugger);
					}
					else
					{
						// Outside analysis, the data sources travel inside the target step as
						// DataNode trees, so the subgraph is that single step.
						newResult = CompileDataGraphAsDataNodes(canvasItem, result, itemsProvider, versionIdentifier, connectorIdSuffix, debugger);
					}
				}
			}
			else
			{
				newResult = new Subgraph(CompileCanvasItem(canvasItem,
					result,
					forAnalysis,
					itemsProvider,
					compilingIncludedWorkflow,
					connectorIdSuffix,
					versionIdentifier, debugger, Enumerable.Empty<DataNode>()));
			}

			// Recorded before recursing into targets, so a loop that reaches this item again
			// returns this subgraph instead of recursing forever.
			history.Add(canvasItem, newResult);

			// A split opens a parallel section only if it can reach a join, and a join closes one.
			// Example: a split entered at 0 compiles its targets with 1, and the join on those
			// branches compiles its own successors with 0.
			if (canvasItem is SplitTaskItem)
			{
				bool? leadsToJoinStep = LeadsToJoinStep(canvasItem, new Dictionary<ImageItem, bool?>());
				if (leadsToJoinStep.HasValue && leadsToJoinStep.Value)
				{
					parallelity += 1;
				}
			}
			else if (canvasItem is JoinTaskItem)
			{
				parallelity -= 1;
			}

			// The sinks are the end steps of an included workflow, otherwise the last step of the subgraph
			WorkflowStep[] sinks = includedNewResult?.EndSteps.ToArray() ?? new[] { newResult.Last };
			// Targets that are not ImageItems are skipped. Each remaining target is compiled with
			// the updated parallelity and this item's sinks as previous steps, then paired with
			// the arrow that leads to it.
			CompiledConnection<ConnectableItem.Connection, WorkflowStep>[] targets = canvasItem.OutboundConnections.SelectWhere(c => c.Arrow.TargetItem is ImageItem, c =>
			{
				Subgraph p = CompileSequenceGraph((ImageItem)c.Arrow.TargetItem,
					history,
					result,
					forAnalysis,
					parallelity,
					itemsProvider,
					publicVariableDefinitions,
					compilingIncludedWorkflow,
					connectorIdSuffix, versionIdentifier,
					debugger, sinks);
				return new CompiledConnection<ConnectableItem.Connection, WorkflowStep>(c, p.First);
			}).ToArray();

			// Every sink is wired to the compiled targets according to the mode and the sink's
			// step type; when there are no targets, nothing is connected.
			foreach (WorkflowStep sink in sinks)
			{
				if (forAnalysis)
				{
					var analysisStep = sink.Cast<AnalysisStep>();
					foreach (var t in targets)
					{
						var connectionTarget = t.Compiled;
						// A tagged arrow gets its own AnalysisArrowStep between sink and target,
						// so the tag becomes a step on the path; both connections carry the same
						// parallelity.
						if (t.Connection.Arrow.Tag != null)
						{
							var arrowStep =
								new AnalysisArrowStep(result.Workflow, t.Connection.Arrow.Tag);
							arrowStep.Connections.Add(new AnalysisStepConnection(connectionTarget, parallelity));
							connectionTarget = arrowStep;
						}
						analysisStep.Connections.Add(new AnalysisStepConnection(connectionTarget, parallelity));
					}
				}
				else if (targets.Length == 1)
				{
					sink.ConnectSingleTarget(targets.First().Compiled, targets.First().Connection, parallelity);
				}
				else if (targets.Length > 1)
				{
					// Only decision, user and split steps may fan out; any other step with several
					// outgoing arrows stops compilation.
					if (!(sink is DecisionStep) && !(sink is UserStep) && !(sink is SplitStep))
					{
						throw new NotSupportedException($"Step '{sink.DesignerLabel}' is a single connection step but has more than one output");
					}

					if (sink is DecisionStep decisionStep)
					{
						foreach (CompiledConnection<ConnectableItem.Connection, WorkflowStep> t in targets)
						{
							// Arrows without a rule collection, or with an empty one, become
							// fallbacks; the others connect through a rule set built from their
							// flow script expression.
							if (!(t.Connection.Arrow.Tag is FlowRuleCollection rules) || rules.IsEmpty)
							{
								decisionStep.ConnectFallback(t.Compiled);
							}
							else
							{
								decisionStep.ConnectWithRules(new RuleSet(rules.ToFlowScriptExpression()),
									t.Compiled);
							}

						}
					}
					else if (sink is UserStep userStep)
					{
						// Exits are connected in ascending Priority, with untagged arrows counting
						// as 1. OrderBy is stable, so equal priorities keep arrow order. Example:
						// priorities 2, none and 0 connect as 0, none, 2.
						foreach (var t in targets.OrderBy(t => (t.Connection.Arrow.Tag as ElbeRix.Flow.Designer.StepConfiguration.User.UserStepExitConfiguration)?.Priority ?? 1))
						{
							var exitTag = t.Connection.Arrow.Tag as ElbeRix.Flow.Designer.StepConfiguration.User.UserStepExitConfiguration;
							userStep.Connect(t.Compiled,
								(exitTag?.Text).ToLocalizedTemplateString(),
								exitTag?.Condition,
								exitTag?.IsDefault ?? false,
								exitTag?.IsAlwaysEnabled ?? false);
						}
					}
					else if (sink is SplitStep splitStep)
					{
						// Connect the "continuation" connection of the split step
						Swimlane swimlane = canvasItem.ParentSwimlane;
						// The first target in the split's own lane continues the current flow.
						// Every other target is started as a separate spawn.
						CompiledConnection<ConnectableItem.Connection, WorkflowStep> continuation = targets.FirstOrDefault(t => t.Connection.TargetSwimlane == swimlane);
						// Every target except the continuation spawns; when no target lies in the
						// split's lane, continuation is null and all targets spawn.
						IEnumerable<CompiledConnection<ConnectableItem.Connection, WorkflowStep>> spawns = targets.Where(t => t != continuation);

						if (continuation != null)
						{
							splitStep.ContinuationConnectionOrNull = Connection.To(continuation.Compiled);
						}

						foreach (CompiledConnection<ConnectableItem.Connection, WorkflowStep> spawnTarget in spawns)
						{
							splitStep.ConnectSpawn(spawnTarget.Compiled);
						}
					}
				}

				// Targets in a different swimlane from this item get a handover step, but only
				// where the sink actually connects to that target.
				foreach (CompiledConnection<ConnectableItem.Connection, WorkflowStep> target in targets)
				{
					Swimlane targetSwimlane = target.Connection.Arrow.TargetItem.ParentSwimlane;
					if (targetSwimlane != canvasItem.ParentSwimlane)
					{
						// Handover
						// Check if sink was connected
						Connection targetStepConnection = sink.FindConnectionOrNull(target.Compiled);
						if (targetStepConnection != null)
						{
							// Generate appropriate text for swimlane switch
							var swimlaneSwitch = (SwimlaneSwitchConfiguration) target.Connection.Arrow.Cast<SequenceArrow>().SwimlaneSwitchConfigOrNull;
							// The default task name is "workflow name - target lane name" for each
							// workflow language, e.g. "Orders - Warehouse". When that gives no
							// languages, a single "en" entry with the same text is used.
							LocalizedTemplateString taskName = result.Workflow.Languages != null
								                                   ? LocalizedTemplateString.FromDictionary(
									                                   result.Workflow.Languages.ToDictionary(i => i,
										                                   i => new TemplateString(
											                                   result.Workflow.WorkflowName + " - " +
											                                   target.Connection.TargetSwimlane.Name)))
								                                   : LocalizedTemplateString.Empty;
							if (taskName.LanguageCount == 0)
							{
								taskName = LocalizedTemplateString.FromTemplateString("en",
									new TemplateString(result.Workflow.WorkflowName + " - " +
												        target.Connection.TargetSwimlane.Name));
							}

							// The switch configuration's task name wins unless it is null or
							// empty. Without a switch configuration, group notifications are off
							// and both overrides are null.
							var handover = new HandoverStep(result.Workflow,
								targetSwimlane.Roles ?? Enumerable.Empty<string>(),
								swimlaneSwitch?.SendGroupPushNotifications ?? false,
								swimlaneSwitch?.GroupPushNotification.ToLocalizedTemplateString(),
								swimlaneSwitch?.TaskName.ToLocalizedTemplateString().IfNullOrEmpty(taskName) ?? taskName,
								swimlaneSwitch?.UserOverrideExpression?.ToTemplateString(),
								swimlaneSwitch?.RoleOverrideExpression?.ToTemplateString());

							// Insert the newly created handover step after the current step
							if (!forAnalysis && !(sink is SplitStep))
							{
								// For runtime sinks that are not splits, the handover takes over
								// the original target, and the sink's connection is redirected to
								// a spawn split that runs the handover. Analysis and split sinks
								// instead get the handover inserted directly into the connection.
								handover.Connection = new Connection(targetStepConnection.Target);
								targetStepConnection.ReplaceTarget(SplitStep.CreateSpawnSplit(result.Workflow, handover));
							}
							else
							{
								targetStepConnection.Insert(handover);
							}
						}
					}
				}
			}

			return newResult;
		}

		/// <summary>
		/// Pairs an included workflow's subgraph with its end steps; when CompileSequenceGraph has
		/// one, those end steps serve as its sinks.
		/// </summary>
		private class IncludedWorkflowSubgraph
		{
			public Subgraph Subgraph { get; set; }
			public IEnumerable<WorkflowStep> EndSteps { get; set; }
		}

		private static IncludedWorkflowSubgraph IncludeWorkflowPathOrNull(IncludedWorkflowItem item,
			WorkflowCompilationResult result,
			WorkflowItemsProvider itemsProvider,
			IEnumerable<PublicVariableDefinition> publicVariables,
			bool analysis,
			int parallelity,
			bool debugger)
		{
			return null;
		}

		/// <summary>
		/// Builds a chain from the item's data sources into the item itself. Each source is
		/// compiled recursively, its last step is connected to the current first step, and first
		/// then moves upstream. Example: item C with sources A then B compiles to B's chain → A's
		/// chain → C, with C as Last.
		/// </summary>
		private static Subgraph CompileDataGraph(ImageItem canvasItem,
			WorkflowCompilationResult result,
			bool forAnalysis,
			WorkflowItemsProvider itemsProvider,
			int parallelity, Guid versionIdentifier, string connectorIdSuffix, bool debugger)
		{
			#region Input validation
			if (canvasItem == null)
			{
				throw new ArgumentNullException(nameof(canvasItem));
			}
			#endregion

			WorkflowStep last = CompileCanvasItem(canvasItem,
				result,
				forAnalysis,
				itemsProvider,
				false,
				connectorIdSuffix,
				versionIdentifier, debugger, Enumerable.Empty<DataNode>());

			WorkflowStep first = last;
			foreach (Designer.CanvasItems.ImageItem source in canvasItem.DataSources().Cast<Designer.CanvasItems.ImageItem>())
			{
				Subgraph subgraph = CompileDataGraph(source,
					result,
					forAnalysis,
					itemsProvider,
					parallelity, versionIdentifier, connectorIdSuffix, debugger);
				subgraph.Last.ConnectSingleTarget(first, null, parallelity);
				first = subgraph.First;
			}
			return new Subgraph(first, last);
		}

		/// <summary>
		/// Compiles the item as one step that carries its data sources as DataNodes. Select is
		/// deferred, so the sources are compiled only when the converter enumerates dataNodes, and
		/// again on each enumeration.
		/// </summary>
		private static Subgraph CompileDataGraphAsDataNodes(ImageItem canvasItem, WorkflowCompilationResult result, WorkflowItemsProvider itemsProvider, Guid versionIdentifier, string connectorIdSuffix, bool debugger)
		{
			IEnumerable<DataNode> dataNodes = canvasItem.DataSources().Cast<ImageItem>().Select(source => CompileDataNode(source, result, itemsProvider, connectorIdSuffix, versionIdentifier, debugger));
			WorkflowStep targetStep = CompileCanvasItem(canvasItem, result, false, itemsProvider, false, connectorIdSuffix, versionIdentifier, debugger, dataNodes);

			return new Subgraph(targetStep, targetStep);
		}

		/// <summary>
		/// Compiles a source item, with its own sources lazily nested as DataNodes, into a
		/// DataNode. The compiled step must be a SingleConnectionStep, or ProgrammerSanityException
		/// is thrown.
		/// </summary>
		private static DataNode CompileDataNode(ImageItem item, WorkflowCompilationResult result, WorkflowItemsProvider itemsProvider, string connectorIdSuffix, Guid versionIdentifier, bool forDebug)
		{
			IEnumerable<DataNode> dataSources = item.DataSources().Cast<ImageItem>().Select(source => CompileDataNode(source, result, itemsProvider, connectorIdSuffix, versionIdentifier, forDebug));
			WorkflowStep compiled = CompileCanvasItem(item, result, false, itemsProvider, false, connectorIdSuffix, versionIdentifier, forDebug, dataSources);

			if (!(compiled is SingleConnectionStep step))
			{
				throw new ProgrammerSanityException("Only single-connection steps can participate in data flows.");
			}

			return new DataNode(step);

		}

		#endregion
	}
}
