/*
 * Validates a workflow being edited on the designer canvas and works out which variables are
 * visible at each canvas item. A static MakeAnalysis compiles the canvas into analysis workflows
 * and builds a VariableScopeAnalysis for the main result and, recursively, for every sub-result
 * and included mapping, storing them in one dictionary keyed by compilation result. Instance
 * methods find the analysis whose workflow owns a given compiled step. GetVariableSpace intersects
 * the spaces of all compiled steps that one item maps to, and FindProblems lazily runs a fixed
 * sequence of checkers, many of them spread over every nested result by FindSubProblems. With
 * dependency checking on, names reported through variable spaces are recorded per step for
 * GetRequiredRootVariables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.Extensions;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Connector.Designer;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.Compilation;
using ElbeRix.Flow.Designer.Controls.WorkflowModel;
using ElbeRix.Flow.Designer.Data;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Flow.Designer.WorkflowConfiguration;
using ElbeRix.Flow.Engine;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Extensions;
using ElbeRix.Flow.Engine.Model.Analysis;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;
using ElbeRix.Flow.Designer.Rules;
using Engine.Scripting2;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Designer.Analysis
{
    /// <summary>
    /// Instances come only from the MakeAnalysis factories, because the constructor needs the
    /// compiled workflow and the finished scope analyses. Everything except the per-step usage map
    /// is fixed after construction.
    /// </summary>
    class WorkflowAnalysis : ICanAnalyzeWorkflowStepVariableUsages
    {
        /// <summary>
        /// Globals that every analysis starts with, all typed as text and flagged as system
        /// variables. GetSystemVariables may add an "environment" record to these.
        /// </summary>
        private static readonly IReadOnlyList<WorkflowVariable> DefaultSystemVariables = new[]
            {
                SimpleVariable.Text("userId").MakeSystemVariable(), 
                SimpleVariable.Text("environmentType").MakeSystemVariable(), 
                SimpleVariable.Text("environmentName").MakeSystemVariable(), 
                SimpleVariable.Text("clientType").MakeSystemVariable()
            };
        /// <summary>
        /// When true, GetVariableSpace wraps its result so that names passed through it are stored
        /// in usedVariablesPerStep.
        /// </summary>
        private readonly bool performanceDependencyCheck;
        private readonly WorkflowCompilationResult compiled;
        /// <summary>
        /// One scope analysis per compilation result: the main result, every nested sub-result and
        /// every included mapping, filled recursively by MakeAnalysis and
        /// CreateVariableScopeAnalysis.
        /// </summary>
        private readonly Dictionary<WorkflowCompilationResult, VariableScopeAnalysis> scopeAnalysis;
        private readonly IConnectorProvider connectorProvider;
        private readonly ServerObjectType workflowType;
        private readonly List<PublicVariableDefinition> publicVariables;
        /// <summary>
        /// Filled only through SetVariableRequiredByStep. It stays empty unless
        /// performanceDependencyCheck is set and the returned variable spaces are actually queried.
        /// </summary>
        private readonly Dictionary<WorkflowStep, List<string>> usedVariablesPerStep = new Dictionary<WorkflowStep, List<string>>();
        private readonly WorkflowItemsProvider itemsProvider;
        private readonly string[] returnVariableNames;
        private readonly IVariableSpace globals;
        private readonly WorkflowHeader workflowHeader;
        /// <summary>
        /// Package components by Id. They are used to resolve included workflows and are passed to
        /// step configuration and module checks.
        /// </summary>
        private readonly IReadOnlyDictionary<Guid, Designer.Cloud.Asset> components;
        private readonly IEnvironment<IModule<Symbol>> modules;
        private readonly bool _isComponent;

        private WorkflowAnalysis(
            IConnectorProvider connectorProvider, 
            WorkflowCompilationResult compiled, 
            Dictionary<WorkflowCompilationResult, VariableScopeAnalysis> scopeAnalysis, 
            ServerObjectType type,
            IEnumerable<PublicVariableDefinition> publicVariables,
            WorkflowItemsProvider itemsProvider,
            IEnumerable<string> returnVariableNames,
            IVariableSpace globals,
            WorkflowHeader workflowHeader, 
            bool performanceDependencyCheck,
            IReadOnlyDictionary<Guid, Designer.Cloud.Asset> components,
            IEnvironment<IModule<Symbol>> modules,
            bool isComponent)
        {
            this.compiled = compiled;
            this.scopeAnalysis = scopeAnalysis;
            this.connectorProvider = connectorProvider;
            this.workflowType = type;
            // A null list of public variables becomes an empty list, so FindPublicPropertyProblems
            // can iterate without a null check.
            this.publicVariables = publicVariables?.ToList() ?? new List<PublicVariableDefinition>();
            this.itemsProvider = itemsProvider;
            // Copied to an array so the caller's sequence is enumerated only once, at
            // construction.
            this.returnVariableNames = returnVariableNames.ToArray();
            this.globals = globals;
            this.workflowHeader = workflowHeader;
            this.performanceDependencyCheck = performanceDependencyCheck;
            this.components = components;
            this.modules = modules;
            this._isComponent = isComponent;
        }

        #region Owner functions

        /// <summary>
        /// Suitcase items are yielded lazily: those on this editor's canvas first, then, for a
        /// sub-workflow editor, those of each enclosing editor in turn. A sub-workflow can
        /// therefore see the outer workflow's local data resources.
        /// </summary>
        public static IEnumerable<SuitcaseItem> GetSuitcases(WorkflowModelControl editor)
        {
            // Ends the recursion. It is reached at the top-level editor's missing parent, or when
            // the Parent cast to WorkflowModelControl gives null.
            if (editor == null)
                yield break;

            foreach (var canvasItem in editor.AllCanvasItems.OfType<SuitcaseItem>())
            {
                yield return canvasItem;
            }

            if (editor.IsSubworkflowEditor && editor is SubWorkflowModelControl swfEditor)
            {
                foreach (var outerSuitcase in GetSuitcases(swfEditor.Parent as WorkflowModelControl))
                {
                    yield return outerSuitcase;
                }
            }
        }

        /// <summary>
        /// Builds a fresh items provider from the editor's own suitcases and phrasebook, then
        /// delegates to the full factory with dependency checking off.
        /// </summary>
        public static WorkflowAnalysis MakeAnalysis(WorkflowModelControl editor)
        {
            var itemsProvider = new WorkflowItemsProvider();
            itemsProvider.SupplySuitcase(GetSuitcases(editor));
            itemsProvider.SupplyPhrasebook(editor.TranslationContainer.Phrasebook);
            // Reads everything else from the editor. A null swimlane list becomes empty, because
            // CreateSwimlaneGlobals calls ToDictionary on it.
            return MakeAnalysis(editor.InitialStepItem, editor.ConnectorProvider, editor.ComponentSource,
                editor.VariableSource, editor.Modules,
                editor.WorkflowHeader.Properties.Type, 
                editor.WorkflowHeader.PublicVariables,
                itemsProvider,
                 editor.ObjectCanvas.SwimlaneContainer.Swimlanes ?? Enumerable.Empty<Canvas.Swimlanes.Swimlane>(), 
                ModelSerializer.GetHeaderFromEditor(editor), editor.IsComponent,
                false,
                editor.IsSubworkflowEditor); 
         }

        /// <summary>
        /// Creates an analysis for the specified editor with the option to override the suitcase items.
        /// </summary>
        public static WorkflowAnalysis MakeAnalysis(WorkflowModelControl editor, WorkflowItemsProvider itemsProvider)
        {
            // Identical to the editor overload above except for the caller-supplied items
            // provider. A caller can thereby analyse the workflow with a different set of suitcase
            // items.
            return MakeAnalysis(editor.InitialStepItem, editor.ConnectorProvider, editor.ComponentSource,
                editor.VariableSource, editor.Modules,
                editor.WorkflowHeader.Properties.Type,
                editor.WorkflowHeader.PublicVariables,
                itemsProvider,
                editor.ObjectCanvas.SwimlaneContainer.Swimlanes ?? Enumerable.Empty<Canvas.Swimlanes.Swimlane>(),
                ModelSerializer.GetHeaderFromEditor(editor), editor.IsComponent,
                false,
                editor.IsSubworkflowEditor);
        }

        #endregion

        public IVariableSpace Globals => globals;

        /// <summary>
        /// Compilation happens here, and the resulting scope analyses must all exist before the
        /// constructor runs. Every later query reads the dictionary and never recompiles.
        /// </summary>
        public static WorkflowAnalysis MakeAnalysis(
            InitialStepItem initialStepItem, 
            IConnectorProvider connectorProvider, 
            Designer.Cloud.IPackageComponentSource componentSource, 
            Designer.Cloud.IOrganizationVariableSource variableSource,
            IEnvironment<IModule<Symbol>> modules,
            ServerObjectType type,
            IEnumerable<PublicVariableDefinition> publicVariables,
            WorkflowItemsProvider itemsProvider,
            IEnumerable<Canvas.Swimlanes.Swimlane> swimlanes,
            WorkflowHeader workflowHeader,
            bool isComponent,
            bool performanceDependencyCheck = false,
            bool isSubworkflow = false)
        {
            // A missing header means the workflow has no declared output variables. Those names
            // become the return variable names checked by FindUnresolvableReturnValues.
            var outputVariables = workflowHeader?.OutputVariableNames ?? Enumerable.Empty<string>().ToList();
            // Globals shared by every nested analysis: system variables from the organization
            // source plus the outputs of suitcases that have one.
            var globalsParam = CreateGlobals(variableSource.GetVariables(), itemsProvider.GetSuitcaseItems());
            var swimlaneGlobals = CreateSwimlaneGlobals(swimlanes);
            // ToDictionary throws if two components share an Id.
            var components = componentSource.GetComponents().ToDictionary(c => c.Id, c => c);
            // isSubworkflow is passed to the compiler as compilingSubWorkflow. The same flag is
            // read back later as compiled.IsSubWorkflow in FindSuitcaseProblems and in step
            // configuration checks.
            var compiled = WorkflowCompiler.CompileForAnalysis(
                initialStepItem, 
                itemsProvider, 
                outputVariables,
                compilingSubWorkflow: isSubworkflow);
            var scopeAnalysis = new Dictionary<WorkflowCompilationResult, VariableScopeAnalysis>();

            var workflowAnalys = VariableScopeAnalysis.Make(
                compiled.Workflow, 
                new StepAnalyzer(connectorProvider, compiled, swimlaneGlobals, modules, components), 
                globalsParam);

            scopeAnalysis.Add(compiled, workflowAnalys);
            // This is a side effect on the canvas item itself: it caches the complex variable
            // types known anywhere in the main workflow. Each nested initial step gets the same
            // treatment in CreateVariableScopeAnalysis.
            initialStepItem.CachedGlobalTypeSpace = workflowAnalys.Universe.OfType<ComplexVariable>().ToList();

            // Sub-results and included mappings are handled separately because they are separate
            // collections on the compilation result. Both recurse to any depth.
            CreateVariableScopeAnalysis(connectorProvider, componentSource, modules, compiled.SubResults,
                scopeAnalysis, globalsParam, swimlaneGlobals);
            CreateVariableScopeAnalysis(connectorProvider, componentSource, modules,
                compiled.IncludedMappings.Select(kvp => kvp.Value),
                scopeAnalysis, globalsParam, swimlaneGlobals);

            return new WorkflowAnalysis(connectorProvider, compiled, scopeAnalysis, 
                type, publicVariables, itemsProvider, outputVariables, 
                globalsParam, workflowHeader, performanceDependencyCheck, components, modules, isComponent
                );
        }

        /// <summary>
        /// Makes one scope analysis per result and then descends into that result's own sub-results
        /// and included mappings. Every nested result ends up in the shared dictionary, analysed
        /// against the same globals and swimlane globals.
        /// </summary>
        private static void CreateVariableScopeAnalysis(
            IConnectorProvider connectorProvider,
            Designer.Cloud.IPackageComponentSource componentSource,
            IEnvironment<IModule<Symbol>> modules,
            IEnumerable<WorkflowCompilationResult> workflowCompilationResults,
            Dictionary<WorkflowCompilationResult, VariableScopeAnalysis> scopeAnalysis,
            WorkflowVariableCollection globals, 
            IReadOnlyDictionary<Guid, IVariableSpace> swimlaneGlobals)
        {
            // Rebuilt on every call, recursive calls included, so every level sees the same
            // component map.
            var components = componentSource.GetComponents().ToDictionary(c => c.Id, c => c);
            foreach (var subResult in workflowCompilationResults)
            {
                var analysis = VariableScopeAnalysis.Make(
                    subResult.Workflow,
                    new StepAnalyzer(connectorProvider, subResult, swimlaneGlobals, modules, components),
                    globals);
                // First throws if a nested result has no initial step item. This code relies on
                // each compiled sub-workflow carrying exactly such an item to cache types on.
                var initialStepItem = subResult.CompiledImageItems.OfType<InitialStepItem>().First();
                initialStepItem.CachedGlobalTypeSpace = analysis.Universe.OfType<ComplexVariable>().ToList();
                // Dictionary.Add throws on a repeated key, so the same compilation result object
                // must not be reachable twice in the tree.
                scopeAnalysis.Add(subResult, analysis);

                CreateVariableScopeAnalysis(connectorProvider, componentSource, modules, subResult.SubResults, scopeAnalysis, globals, swimlaneGlobals);
                CreateVariableScopeAnalysis(connectorProvider, componentSource, modules,
                    subResult.IncludedMappings.Select(kvp => kvp.Value),
                    scopeAnalysis, globals, swimlaneGlobals);
            }
        }

        /// <summary>
        /// Answers which declared return variables of one sub-workflow actually exist in that
        /// sub-workflow's universe. Names that were never created are dropped silently.
        /// </summary>
        public WorkflowVariableCollection GetReturnVariableSpace(InitialStepItem fromWhichInitialStep)
        {
            // Only the main result's sub-results are searched, at any depth. Passing the main
            // workflow's initial step, or one inside an included mapping, reaches the exception
            // below.
            var result = FindSubResultForInit(compiled.SubResults, fromWhichInitialStep);

            if (result == null)
                throw new ProgrammerSanityException("Compilation result doesn't contain the requested subworkflow.");

            // The first step only serves to find the right scope analysis; the universe is the
            // same for every step of that workflow.
            var allVariables = GetScopeAnalysis(result.Workflow.AllSteps.First()).Universe;
            return new WorkflowVariableCollection(
                result.ReturnVariableNames.Where(allVariables.ContainsVariable)
                    .Select(allVariables.GetVariable));
            
        }

        /// <summary>
        /// One canvas item may compile into several steps. The intersection keeps only the
        /// variables visible at every one of them. For example, if one step sees a and b and
        /// another sees b and c, the item sees only b.
        /// </summary>
        public IVariableSpace GetVariableSpace(Designer.CanvasItems.ImageItem item)
        {
            var compiledSteps = compiled.GetSourceMappings(item).ToList();
            // Steps whose workflow has no scope analysis are skipped rather than shrinking the
            // intersection.
            var innerScopeVariables = WorkflowVariableCollection.Intersect(
                compiledSteps
                    .Select(s => new {Scope = GetScopeAnalysis(s), Step = s})
                    .Where(s => s.Scope != null)
                    .Select(s => s.Scope.GetVariableSpace(s.Step, compiled.Workflow))
                );
            // Suitcase outputs are chained after the scoped variables, so they are visible at
            // every item regardless of flow position.
            var systemVariables = itemsProvider.GetSuitcaseItems()
                .Where(i => i.Configuration?.HasOutput ?? false)
                .Select(i => i.Configuration.CreateOutput());
            var result = innerScopeVariables.Chain(new WorkflowVariableCollection(systemVariables));
            // The callback stores each reported name against every compiled step of the item, not
            // only the step that needed it.
            if (performanceDependencyCheck)
                return new ListeningVariableSpace(result, v =>
                    compiledSteps.ForEach(s => SetVariableRequiredByStep(s, v)));
            return result;
        }

        /// <summary>
        /// Breadth first at each level: the direct children are checked before any grandchild. The
        /// first result whose compiled items contain the initial step wins.
        /// </summary>
        private WorkflowCompilationResult FindSubResultForInit(IEnumerable<WorkflowCompilationResult> subResults, InitialStepItem fromWhichInitialStep)
        {
            var result = subResults.FirstOrDefault(r => r.CompiledImageItems.Contains(fromWhichInitialStep));
            if (result != null)
                return result;

            foreach (var subResult in subResults)
            {
                var innerResult = FindSubResultForInit(subResult.SubResults, fromWhichInitialStep);
                if (innerResult != null)
                    return innerResult;
            }

            return null;
        }

        /// <summary>
        /// The list is created on first use. Duplicate names are kept, so a variable reported twice
        /// for a step appears twice.
        /// </summary>
        private void SetVariableRequiredByStep(WorkflowStep step, string variableName)
        {
            if (!usedVariablesPerStep.ContainsKey(step))
                usedVariablesPerStep.Add(step, new List<string>());
            usedVariablesPerStep[step].Add(variableName);
        }

        public WorkflowProblemsReport CreateProblemsReport(IEnumerable<ModuleItem> modules)
        {
            // Materialises the lazy problem sequence once, so the report holds a fixed snapshot.
            return new WorkflowProblemsReport(FindProblems(modules).ToList(), this);
        }

        /// <summary>
        /// Universe of the main workflow only. Variables that exist only inside sub-workflows or
        /// included workflows are not part of it.
        /// </summary>
        public WorkflowVariableCollection DefaultUniverse => scopeAnalysis[compiled].Universe;

        /// <summary>
        /// Checkers run in the listed order and each one's problems are yielded before the next
        /// starts. Those wrapped in FindSubProblems cover every nested result and turn an exception
        /// into a single blocker. The others inspect only the main compiled result, and their
        /// exceptions propagate to the caller.
        /// </summary>
        public IEnumerable<WorkflowProblem> FindProblems(IEnumerable<ModuleItem> modules)
        {
            foreach (var problem in FindSubProblems(FindIncludedWorkflowProblems, compiled))
            {
                yield return problem;
            }
            foreach (var problem in FindSubProblems(FindEventStepConnectednessProblems, compiled))
            {
                yield return problem;
            }
            foreach (var problem in FindSubProblems(FindStepConfigurationProblems, compiled))
            {
                yield return problem;
            }
            foreach (var problem in FindSubProblems(FindOnlineOfflineProblems, compiled))
            {
                yield return problem;
            }
            foreach (var problem in FindSubProblems(FindUnresolvableReturnValues, compiled))
            {
                yield return problem;
            }
            foreach (var problem in FindSubProblems(FindUserStepExitProblems, compiled))
            {
                yield return problem;
            }
            foreach (var problem in FindSubProblems(FindUnspecifiedDecisions, compiled))
            {
                yield return problem;
            }
            foreach (var problem in FindSubProblems(FindDecisionStepProblems, compiled))
            {
                yield return problem;
            }
            // Skips the top level, so the main workflow may contain split and join steps while
            // every sub-workflow and included workflow may not.
            foreach (var problem in FindSubProblems(FindSubSplitAndJoinProblems, compiled, true))
            {
                yield return problem;
            }
            foreach (var problem in FindSplitStepProblems())
            {
                yield return problem;
            }
            foreach (var problem in FindJoinStepProblems())
            {
                yield return problem;
            }
            foreach (var problem in FindInvalidParallelities())
            {
                yield return problem;
            }
            foreach (var problem in FindModuleProblems(modules))
            {
                yield return problem;
            }
            foreach (var problem in FindSubProblems(FindUserStepProblems, compiled))
            {
                yield return problem;
            }
            foreach (var problem in FindSubProblems(FindMachineSwimlaneProblems, compiled))
            {
                yield return problem;
            }
            foreach (var problem in FindSubProblems(FindMachineWorkflowProblems, compiled))
            {
                yield return problem;
            }
            // For a workflow whose own type is SubWorkflow, its top level is not checked for
            // missing end steps, but every nested result still is.
            foreach (var problem in FindSubProblems(FindMissingEndProblems, compiled, workflowType == ServerObjectType.SubWorkflow))
            {
                yield return problem;
            }
            foreach (var problem in FindLinkedWorkflowErrors())
            {
                yield return problem;
            }
            foreach (var problem in FindPublicPropertyProblems())
            {
                yield return problem;
            }
            // Suitcases are forbidden when this is a component or was compiled as a sub-workflow.
            // The flag only adds that blocker; the other suitcase checks still run.
            foreach (var problem in FindSuitcaseProblems(this._isComponent || compiled.IsSubWorkflow))
            {
                yield return problem;
            }

            foreach (var workflowHeaderError in FindWorkflowHeaderProblems())
            {
                yield return workflowHeaderError;
            }

            foreach (var problem in FindSingleConnectionStepProblems())
            {
                yield return problem;
            }
            foreach (var problem in FindSwimlaneSwitchProblems(compiled))
            {
                yield return problem;
            }
            foreach (var problem in FindInvalidSwimlaneCrossings(compiled))
            {
                yield return problem;
            }
            // The component flag decides whether any more than one lane is an error, rather than
            // only repeated lane modes.
            foreach (var problem in FindMultipleMainSwimlaneProblems(compiled, this._isComponent))
            {
                yield return problem;
            }
        }

        /// <summary>
        /// For each event item, every item reached downstream through data arrows that also takes
        /// part in a sequence flow must be a user task. A data flow from an event into a machine
        /// step that sits on the main path is therefore a blocker.
        /// </summary>
        private IEnumerable<WorkflowProblem> FindEventStepConnectednessProblems(WorkflowCompilationResult compilationResult)
        {
            foreach (var eventItem in compilationResult.CompiledImageItems.OfType<EventItem>())
            {
                if(eventItem.GetAllDownstreamItems<DataArrow>()
                           .Where(item=>item.ConnectedArrows.OfType<SequenceArrow>().Any())
                           .Any(t => !(t is UserTaskItem)))
                    yield return WorkflowProblem.Blocker("Event items can only participate in data flows that terminate in a User Step.", eventItem);
                // Events must be sources: any inbound connection at all, of whatever arrow type,
                // is reported.
                if (eventItem.InboundConnections.Any())
                    yield return WorkflowProblem.Blocker("Event items cannot have any incoming arrows.", eventItem);
            }
        }

        private IEnumerable<WorkflowProblem> FindLinkedWorkflowErrors()
        {
            // Only terminate items with a configuration are considered, and only at the top level
            // of the main result.
            var terminates = compiled.CompiledImageItems
                .OfType<TerminateTaskItem>()
                .Where(t => t.Configuration != null);
            foreach (var t in terminates)
            {
                var problem = VersionMismatchProblemOrNull(t, t.Configuration.LinkedVersionIdentifier);
                if (problem != null)
                    yield return problem;
            }
        }

        /// <summary>
        /// Linear search that matches a step to the analysis whose compiled workflow is the step's
        /// workflow. It returns null for a step from a workflow that was never analysed, and
        /// GetVariableSpace filters that case out.
        /// </summary>
        private VariableScopeAnalysis GetScopeAnalysis(WorkflowStep s)
        {
            foreach (var pair in scopeAnalysis)
            {
                if (pair.Key.Workflow == s.Workflow)
                    return pair.Value;
            }

            return null;
        }

        private static IReadOnlyDictionary<Guid, IVariableSpace> CreateSwimlaneGlobals(
            IEnumerable<Canvas.Swimlanes.Swimlane> swimlanes)
        {
            // Keys by lane identifier, so two lanes with the same identifier make ToDictionary
            // throw.
            return swimlanes.ToDictionary(s => s.Identifier, CreateSwimlaneGlobals);
        }

        private static IVariableSpace CreateSwimlaneGlobals(Canvas.Swimlanes.Swimlane lane)
        {
            return new WorkflowVariableCollection();
        }

        /// <summary>
        /// With no organization variable names only the four defaults are returned. With names
        /// "region" and "tier", a fifth system variable "environment" is added: a record with text
        /// fields region and tier.
        /// </summary>
        private static IEnumerable<WorkflowVariable> GetSystemVariables(IReadOnlyCollection<string> systemVariableNames)=>
            systemVariableNames.Any() ? 
                DefaultSystemVariables
                .And(new RecordVariable("environment", systemVariableNames.Select(SimpleVariable.Text))
                .MakeSystemVariable()) : DefaultSystemVariables;

        private static WorkflowVariableCollection CreateGlobals(IReadOnlyCollection<string> systemVariableNames, IEnumerable<SuitcaseItem> suitcases)
        {
            var internalSystemVariables = GetSystemVariables(systemVariableNames);

            var suitcaseVariables = suitcases
                .Where(i => i.Configuration?.HasOutput ?? false)
                .Select(i => i.Configuration.CreateOutput());

            // System variables come before suitcase outputs and the sequence is de-duplicated by
            // name. A suitcase output can therefore collide by name with a system variable or with
            // another suitcase.
            return new WorkflowVariableCollection(internalSystemVariables
                .Concat(suitcaseVariables)
                .Distinct(v => v.Name));
        }

        private static IEnumerable<string> MakeValidUniqueKeys(IEnumerable<string> list)
        {
            return list
                .OrderBy(x => x, StringComparer.InvariantCulture)
                .Select(WorkflowVariable.NormalizeName)
                .MakeUnique();
        }

        private static WorkflowVariable PropertyToVariable(SharedCustomProperty property)
        {
            switch (property.Type)
            {
                case SharedCustomPropertyType.String:
                    return new SimpleVariable(property.Name, SimpleType.Text, false)
                    {
                        IsSystemVariable = true
                    };
                case SharedCustomPropertyType.StringTable:
                    return new TableVariable(property.Name, property.ColumnArray())
                    {
                        IsSystemVariable = true
                    };
                default:
                    throw new ApplicationException("Should not happen.");
            }
        }

        /// <summary>
        /// Checks local data resources (suitcase items) in three steps: duplicate components,
        /// per-suitcase rules, and duplicate output record names. The distinct suitcase sequence is
        /// lazy and is enumerated once for each step.
        /// </summary>
        private IEnumerable<WorkflowProblem> FindSuitcaseProblems(bool isComponentOrSubworkflow)
        {
            var suitcases = itemsProvider.GetSuitcaseItems().Distinct();
            var names = new List<string>();
            // Every suitcase in a group that shares a component id is reported. Two suitcases
            // using the same component yield two blockers, one per item.
            foreach (var suitcase in suitcases.Where(suitcase => suitcase.Configuration != null).GroupBy(suitcase => suitcase.Configuration.ComponentId).Where(componentId => componentId.Count() > 1).SelectMany(suitcase => suitcase))
            {
                yield return
                    WorkflowProblem.Blocker(
                        "Cannot use the same component as another local data resource.", suitcase);
            }

            foreach (var suitcase in suitcases)
            {
                if (isComponentOrSubworkflow)
                {
                    yield return
                        WorkflowProblem.Blocker("Cannot use a local data resource in a component asset or sub workflows.",
                            suitcase);
                }

                if (suitcase.Configuration != null)
                {
                    var problem = VersionMismatchProblemOrNull(suitcase, suitcase.Configuration.VersionIdentifier);
                    if (problem != null)
                        yield return problem;

                    // Suitcase configurations are checked with an empty module environment and an
                    // empty set of suitcase names, unlike step configurations, which get the real
                    // modules and suitcase outputs.
                    foreach (var p in suitcase.Configuration.FindProblems(suitcase, GetVariableSpace(suitcase), connectorProvider, EmptyEnvironment<IModule<Symbol>>.Instance, components, new HashSet<string>()))
                    {
                        yield return p;
                    }

                    // Collected only for configured suitcases, so unconfigured ones cannot trigger
                    // the duplicate check below.
                    names.Add(suitcase.Configuration.OutputRecord);
                }
            }

            // Each repeated name is reported once. For example, the names a, b, a give a single
            // blocker for a.
            var duplicates = names.Where(n => names.Count(n2 => n2 == n) > 1).Distinct();
            foreach (var outputRecord in duplicates)
            {
                yield return
                    WorkflowProblem.Blocker("More than one local data resource creates variable " + outputRecord + ".",
                        null);
            }
        }


        /// <summary>
        /// The checks are exclusive and ordered: a missing source wins even when the name is empty
        /// too, and resolvability is checked only when both are present.
        /// </summary>
        private IEnumerable<WorkflowProblem> FindPublicPropertyProblems()
        {
            foreach (var publicProp in publicVariables)
            {
                if (publicProp.SourcePath == null)
                    yield return
                        WorkflowProblem.Blocker($"Public property '{publicProp.Name}' has no source.", null, publicProp.Name);
                else if (string.IsNullOrEmpty(publicProp.Name))
                {
                    yield return WorkflowProblem.Blocker("Public property has no name.", null);
                }
                else if (!VariableUsage.Parse(publicProp.SourcePath).CanResolveVariable(scopeAnalysis[compiled].Universe))
                    yield return WorkflowProblem.Warning("Public property " + publicProp.Name + " refers to a variable which is never created.", null);
            }
        }

        /// <summary>
        /// Any item with no outbound connection that is not a terminate item is a dead end. Two
        /// steps left unconnected at the bottom of a flow give two blockers.
        /// </summary>
        private static IEnumerable<WorkflowProblem> FindMissingEndProblems(WorkflowCompilationResult workflowCompilationResult)
        {
            return workflowCompilationResult.CompiledImageItems.Where(i =>
                !i.OutboundConnections.Any() &&
                !(i is TerminateTaskItem)).Select(
                s => WorkflowProblem.Blocker("Missing end step", s));
        }

        private IEnumerable<WorkflowProblem> FindMachineWorkflowProblems(WorkflowCompilationResult workflowCompilationResult)
        {
            // Only the declared type of the analysed workflow matters. Through FindSubProblems, a
            // user task in any nested result of a machine workflow is reported.
            if (workflowType != ServerObjectType.MachineWorkflow)
                return Enumerable.Empty<WorkflowProblem>();

            return workflowCompilationResult.CompiledImageItems.OfType<UserTaskItem>().Select(
                    s => WorkflowProblem.Blocker("Machine workflow cannot contain user task items.", s));
        }

        /// <summary>
        /// Only included workflow items that have a configuration and whose component id is found
        /// in components are checked. Missing configurations are reported by
        /// FindStepConfigurationProblems instead. The lazy items sequence is enumerated once for
        /// each of the three passes below.
        /// </summary>
        private IEnumerable<WorkflowProblem> FindIncludedWorkflowProblems(WorkflowCompilationResult workflowCompilationResult)
        {
            var items = workflowCompilationResult.CompiledImageItems
                            .OfType<IncludedWorkflowItem>()
                            .Where(c => c.Configuration != null)
                            .Choose(iwi => components.GetOrNone(iwi.Configuration.ComponentId).Select(comp => new {iwi, comp}));

            foreach (var callable in items)
            { 
                // Check for incompatible datatypes between components
                var incompatibilities = ComponentValidator
                    .FindBrokenComponents(
                        callable.comp,
                        components,
                        EqualityAnalyzer);

                foreach (var inc in incompatibilities)
                {
                    // The end of the incompatibility decides the wording: Input means the consumer
                    // passes wrong data, otherwise the consumer expects a different output.
                    if (inc.End == IncompabilityEnd.Input)
                        yield return WorkflowProblem.Blocker(
                            $"Component '{inc.ConsumingComponentName}' passes incompatible input to component '{inc.ConsumedComponentName}'.", 
                            callable.iwi);
                    else
                        yield return WorkflowProblem.Blocker(
                            $"Component '{inc.ConsumingComponentName}' expects other output from '{inc.ConsumedComponentName}'.",
                            callable.iwi);
                }
            }

            foreach (var callable in items)
            {
                // Check for components that were committed with errors
                var erroneousRef = ComponentValidator
                    .ForAllComponents<IMaybe<Designer.Cloud.Asset>>(callable.comp, components,
                        c => Actually.Yes(c).Where(a => a.HasErrors))
                    .Choose(c => c);

                foreach (var erroneousComponent in erroneousRef)
                {
                    yield return WorkflowProblem.Blocker(
                       $"Component '{erroneousComponent.Name}' was comitted with errors.", callable.iwi);
                }
            }

            foreach (var callable in items)
            {
                // Check for components whose direct dependencies are not available
                var missingRef = ComponentValidator
                    .ForAllComponents<IMaybe<Designer.Cloud.Asset>>(callable.comp, components,
                        c => Actually.Yes(c).Where(a => a.Components
                            .Where(d => !d.UsedIndirectly)
                            .Any(d => !components.ContainsKey(d.ComponentId))))
                    .Choose(c => c);
                foreach (var incompatibleIdentifier in missingRef)
                {
                    yield return WorkflowProblem.Blocker(
                        $"Component '{incompatibleIdentifier.Name}' is missing some of its dependencies.", callable.iwi);
                }
            }
        }

        /// <summary>
        /// Based on the ParentSwimlane's IsMachineSwimlane; items outside any lane are never
        /// reported. User tasks and join tasks each get their own message.
        /// </summary>
        private static IEnumerable<WorkflowProblem> FindMachineSwimlaneProblems(WorkflowCompilationResult workflowCompilationResult)
        {
            return workflowCompilationResult.CompiledImageItems.OfType<UserTaskItem>()
                .Where(user => user.ParentSwimlane != null && user.ParentSwimlane.IsMachineSwimlane())
                .Select(s => WorkflowProblem.Blocker("Queue swimlanes cannot contain user task items.", s))
                .Concat(workflowCompilationResult.CompiledImageItems.OfType<JoinTaskItem>()
                    .Where(join => join.ParentSwimlane != null && join.ParentSwimlane.IsMachineSwimlane())
                    .Select(s => WorkflowProblem.Blocker("Queue swimlanes cannot contain join task items.", s)));
        }

        private IEnumerable<WorkflowProblem> FindStepConfigurationProblems(WorkflowCompilationResult workflowCompilationResult)
        {
            // Only machine steps and included workflows are required to have a configuration here.
            // Other item kinds are checked only if they already have one.
            var missingConfigurations = workflowCompilationResult.CompiledImageItems
                .Where(i => (i is MachineTaskItem machine && machine.Configuration == null)
                            || (i is IncludedWorkflowItem included && included.Configuration == null))
                .Select(i => WorkflowProblem.Blocker("Missing configuration.", i));

            // Output record names of configured suitcases, handed to every step configuration
            // check.
            var suitcaseVariables = itemsProvider.GetSuitcaseItems()
                .Where(c => c.Configuration != null)
                .Select(c => c.Configuration.OutputRecord)
                .ToHashSet();

            // Each configured item is checked against the variable space at that item, so the
            // check sees only the variables in scope there.
            var configurationProblems = workflowCompilationResult.CompiledImageItems
                .Where(i => i.HasStepConfiguration())
                .SelectMany(i => i.GetStepConfigurationOrNull().FindProblems(i, GetVariableSpace(i), connectorProvider,
                    modules, components, suitcaseVariables, workflowCompilationResult.IsSubWorkflow));

            return missingConfigurations.Concat(configurationProblems);
        }

        private IEnumerable<WorkflowProblem> FindSubSplitAndJoinProblems(WorkflowCompilationResult workflowCompilationResult)
        {
            // At most one blocker per compilation result, pointing at the first split or join item
            // found.
            var splitOrJoin = workflowCompilationResult.CompiledImageItems
                .FirstOrDefault(item => item is SplitTaskItem || item is JoinTaskItem);
            if (splitOrJoin != null)
                yield return WorkflowProblem.Blocker("Subworkflow cannot contain split or join step items.", splitOrJoin);
        }

        /// <summary>
        /// Parses both type expressions and type-checks them. It returns the result of left's
        /// Satisfies on right, with the extra flag set to true, so the argument order matters.
        /// </summary>
        private bool EqualityAnalyzer(string left, string right)
        {
            var leftType = TypeChecker.Check(ExpressionParser.Instance.ParseType(left)).Type;
            var rightType = TypeChecker.Check(ExpressionParser.Instance.ParseType(right)).Type;

            return leftType.Satisfies(rightType, true);
        }

        /// <summary>
        /// Runs a checker on a result and recursively on its sub-results and included mappings.
        /// skipFirstLevel applies only to the starting result, because recursive calls use the
        /// default.
        /// </summary>
        private IEnumerable<WorkflowProblem> FindSubProblems(Func<WorkflowCompilationResult, IEnumerable<WorkflowProblem>> problemFinderFunc, WorkflowCompilationResult start, bool skipFirstLevel = false)
        {
            List<WorkflowProblem> retval;
            try
            {
                retval = skipFirstLevel ? new List<WorkflowProblem>() : problemFinderFunc(start).ToList();
                foreach (var sub in start.SubResults)
                {
                    // Problems from sub-workflows are added unchanged, with no included item
                    // attached.
                    retval.AddRange(FindSubProblems(problemFinderFunc, sub));
                }
                foreach (var kvp in start.IncludedMappings)
                {
                    foreach (var problem in FindSubProblems(problemFinderFunc, kvp.Value))
                    {
                        // Problems from an included workflow are attached to the item that
                        // includes it, so the designer can point at that item on the outer canvas.
                        problem.AttachToIncludedWorkflowItem(kvp.Key);
                        retval.Add(problem);
                    }
                }
                // A second pass attaches any collected problem whose image item is a source
                // mapping of an included workflow. This can reach problems gathered from earlier
                // levels too.
                foreach (var kvp in start.IncludedMappings)
                {
                    foreach (var problem in retval.Where(p => p.ImageItemOrNull != null && kvp.Value.ContainsSourceMappings(p.ImageItemOrNull)))
                    {
                        problem.AttachToIncludedWorkflowItem(kvp.Key);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception at this level, nested levels included, replaces all problems
                // collected so far with one blocker carrying the exception message. A nested level
                // that throws produces its own single blocker and keeps the outer results.
                retval = new List<WorkflowProblem>{WorkflowProblem.Blocker(ex.Message, null)};
            }

            return retval;
        }
        
        /// <summary>
        /// Without a header there is nothing to validate. Both the predefined input and the output
        /// type are validated against the same output variable collection, which may be null.
        /// </summary>
        private IEnumerable<WorkflowProblem> FindWorkflowHeaderProblems()
        {
            if (workflowHeader != null)
            {
                foreach (var error in workflowHeader.PredefinedWorkflowInput
                    .OutputVariableCollectionErrors(
                         workflowHeader.OutputVariableCollection?.WorkflowVariableCollection))
                {
                    yield return WorkflowProblem.Blocker(error, null);
                }

                foreach (var error in workflowHeader.WorkflowOutputType
                    .OutputVariableCollectionErrors(
                         workflowHeader.OutputVariableCollection?.WorkflowVariableCollection))
                {
                    yield return WorkflowProblem.Blocker(error, null);
                }
            }
        }

        private static IEnumerable<WorkflowProblem> FindOnlineOfflineProblems(WorkflowCompilationResult workflowCompilationResult)
        {
            // Find included workflows in offline swimlanes that contains machine steps
            foreach (var invalidWorkflow in workflowCompilationResult.IncludedMappings
                .Where(kvp => kvp.Key is IncludedWorkflowItem && kvp.Key.ParentSwimlane != null)
                .Where(kvp => kvp.Key.ParentSwimlane.SwimlaneMode == Canvas.Swimlanes.SwimlaneMode.Offline || kvp.Key.ParentSwimlane.SwimlaneMode == Canvas.Swimlanes.SwimlaneMode.Mixed)
                .Where(kvp => kvp.Value.CompiledImageItems.OfType<MachineTaskItem>().Any()))
            {
                yield return WorkflowProblem.Blocker("Included workflows in offline swimlanes can't have machine steps.", invalidWorkflow.Key);
            }
        }

        private WorkflowProblem VersionMismatchProblemOrNull(ImageItem item, Guid versionIdentifier)
        {
            return null;
        }

        private IEnumerable<WorkflowProblem> FindSingleConnectionStepProblems()
        {
            // Main result only, top level. Split, decision and user steps may fan out and are
            // skipped.
            foreach (var item in compiled.CompiledImageItems)
            {
                if (item is SplitTaskItem || item is DecisionTaskItem || item is UserTaskItem)
                    continue;

                // Only sequence arrows count; data arrows leaving a step never trigger this
                // warning.
                if (item.OutboundConnections.Count(c => c.Arrow is SequenceArrow) > 1)
                    yield return
                        WorkflowProblem.Warning(
                            $"Step '{item.TextLabelItemText}' is a single connection step but has more than one output",
                            item);
            }
        }

        /// <summary>
        /// A return variable must exist at every end step. A name missing at two end steps is
        /// reported twice, once for each.
        /// </summary>
        private IEnumerable<WorkflowProblem> FindUnresolvableReturnValues(WorkflowCompilationResult workflowCompilationResult)
        {
            var result = new List<string>();
            foreach (var step in workflowCompilationResult.Workflow.AllSteps.Where(s => s is AnalysisEndStep))
            {
                // Looks up the analysis by compilation result directly, so the result must have
                // been registered by MakeAnalysis.
                var variableSpace = scopeAnalysis[workflowCompilationResult].GetVariableSpace(step, workflowCompilationResult.Workflow);
                result.AddRange(workflowCompilationResult.ReturnVariableNames.Where(r => !variableSpace.ContainsVariable(r)));
            }

            return result.Select(v => WorkflowProblem.Blocker("The output variable '" + v + "' is not available at all end branches of the workflow.", null));
        }

        /// <summary>
        /// Each offending inbound sequence arrow produces its own blocker, attached to the item the
        /// arrow enters.
        /// </summary>
        private IEnumerable<WorkflowProblem> FindInvalidSwimlaneCrossings(WorkflowCompilationResult workflowCompilationResult)
        {
            return workflowCompilationResult.CompiledImageItems
                .Select(i => new {Item = i})
                .SelectMany(i => i.Item.InboundConnections
                    .Select(c => c.Arrow)
                    .OfType<SequenceArrow>()
                    .Where(IsCrossingFromQueueLane)
                    .Select(c => WorkflowProblem.Blocker("Switching swimlanes from a queue lane is not allowed.", i.Item)));
        }

        /// <summary>
        /// Returns false when both ends have no lane, or when the arrow starts outside any lane.
        /// </summary>
        private bool IsCrossingFromQueueLane(SequenceArrow arrow)
        {
            // An arrow where both ends sit outside any lane is never a crossing.
            if (arrow.SinkItem.ParentSwimlane == null && arrow.TargetItem.ParentSwimlane == null)
            {
                return false;
            }

            // The arrow's sink item must be in a Machine-mode lane and the target's lane must
            // differ. A sink in a machine lane A with a target in lane B, or outside any lane,
            // gives true.
            return arrow.SinkItem.ParentSwimlane?.SwimlaneMode == Canvas.Swimlanes.SwimlaneMode.Machine &&
                   arrow.SinkItem.ParentSwimlane != arrow.TargetItem.ParentSwimlane;
        }

        /// <summary>
        /// Reads the lanes of the compiled workflow, not the canvas swimlanes, and applies only to
        /// the main result.
        /// </summary>
        private IEnumerable<WorkflowProblem> FindMultipleMainSwimlaneProblems(WorkflowCompilationResult workflowCompilationResult, bool isComponent)
        {
            var lanes = workflowCompilationResult.Workflow.Lanes;

            // For a component, more than one lane of any mode gives a single blocker and stops, so
            // the per-mode checks do not add more.
            if (isComponent && lanes.Count() > 1)
            {
                yield return WorkflowProblem.Blocker("Swimlanes are not supported inside components.", null);
                yield break;
            }

            if (lanes.Count(x => x.Mode == LaneMode.Main) > 1)
                yield return WorkflowProblem.Blocker("Multiple main swimlanes are not allowed.", null);

            if (lanes.Count(x => x.Mode == LaneMode.Queue) > 1)
                yield return WorkflowProblem.Blocker("Multiple main swimlanes are not allowed.", null);

            // Any Offline lane is reported, even a single one.
            if (lanes.Count(x => x.Mode == LaneMode.Offline) > 0)
                yield return WorkflowProblem.Blocker("Offline swimlanes are not supported, use main swimlane instead.", null);
        }

        /// <summary>
        /// Every exit configuration on a user task's outbound arrows is checked against the
        /// variable space at the user task, which is computed once per task.
        /// </summary>
        private IEnumerable<WorkflowProblem> FindUserStepExitProblems(WorkflowCompilationResult workflowCompilationResult)
        {
            return workflowCompilationResult.CompiledImageItems.OfType<UserTaskItem>()
                .Select(u => new {u, space = GetVariableSpace(u)})
                .SelectMany(u => u.u.OutboundConnections
                    .Select(c => c.Arrow.Tag)
                    .OfType<UserStepExitConfiguration>()
                    .SelectMany(c => c.FindProblems(u.space, u.u, modules))
                );
        }

        /// <summary>
        /// A swimlane switch configuration is checked with the variable space of the item the arrow
        /// enters, not the item it leaves.
        /// </summary>
        private IEnumerable<WorkflowProblem> FindSwimlaneSwitchProblems(WorkflowCompilationResult workflowCompilationResult)
        {
            return workflowCompilationResult.CompiledImageItems
                .Select(i => new { Item = i, VariableSpace = GetVariableSpace(i) })
                .SelectMany(i => i.Item.InboundConnections
                                                    .Select(c => c.Arrow)
                                                    .OfType<SequenceArrow>()
                                                    .Where(c => c.SwimlaneSwitchConfigOrNull != null)
                                                    .Select(c => c.SwimlaneSwitchConfigOrNull)
                                                    .SelectMany(c => c.FindProblems(i.Item, i.VariableSpace, modules)));
        }

        private static IEnumerable<WorkflowProblem> FindUnspecifiedDecisions(WorkflowCompilationResult workflowCompilationResult)
        {
            foreach (var decisionItem in workflowCompilationResult.CompiledImageItems.OfType<DecisionTaskItem>())
            {
                // Counts routes without conditions: an arrow whose tag is not a FlowRuleCollection
                // counts the same as an empty collection. For example, routes tagged with rules,
                // an empty collection and nothing give a count of 2, which is a blocker.
                var ruleCount =
                    decisionItem.OutboundConnections.Select(outcon => outcon.Arrow)
                       .OfType<SequenceArrow>()
                       .Select(sa => sa.Tag)
                       .Count(t => (t as FlowRuleCollection)?.IsEmpty ?? true);


                if (ruleCount >= 2)
                {
                    yield return
                        WorkflowProblem.Blocker("There can only be one outgoing route with no conditions defined", decisionItem);
                }
            }
        }

        private IEnumerable<WorkflowProblem> FindModuleProblems(IEnumerable<ModuleItem> moduleItems)
        {
            // Modules come from the caller rather than the compiled workflow, so they are checked
            // once and not per nested result.
            return moduleItems.SelectMany(m => m.Configuration.FindProblems(m, components));
        }

        private static IEnumerable<WorkflowProblem> FindUserStepProblems(WorkflowCompilationResult workflowCompilationResult)
        {
            var userTasks = workflowCompilationResult.CompiledImageItems.OfType<UserTaskItem>();
            foreach (var userTask in userTasks)
            {
                // Exits without an exit configuration count as priority 1. An exit with priority 1
                // plus an untagged arrow therefore counts as a clash.
                var prios = userTask.OutboundConnections
                 .Select(c => c.Arrow.Tag as UserStepExitConfiguration)
                 .Select(c => c?.Priority ?? 1)
                 .ToArray();

                // More than one exit marked as default is a blocker.
                if (userTask.OutboundConnections
                    .Select(c => c.Arrow.Tag)
                    .OfType<UserStepExitConfiguration>()
                    .Count(c => c != null && c.IsDefault) > 1)
                {
                    yield return WorkflowProblem.Blocker(
                                    "User step has several exits marked as 'Default'. Only one default exit is allowed!",
                                    userTask);
                }

                // Duplicate priorities are only a warning and are reported once per user step.
                if (prios.Any(p => prios.Count(x => x == p) > 1))
                    yield return WorkflowProblem.Warning("User step has several exits with same priority.", userTask);
            }
        }

        private IEnumerable<WorkflowProblem> FindDecisionStepProblems(WorkflowCompilationResult workflowCompilationResult)
        {
            // Each rule collection on a decision's outbound arrows is checked against the variable
            // space at the decision item.
            return workflowCompilationResult.CompiledImageItems.OfType<DecisionTaskItem>()
                .Select(d => new { d, space = GetVariableSpace(d) })
                .SelectMany(d => d.d.OutboundConnections
                    .Select(c => c.Arrow.Tag)
                    .OfType<FlowRuleCollection>()
                    .SelectMany(c => c.FindProblems(d.space, modules, d.d))
                );
        }

        private IEnumerable<WorkflowProblem> FindInvalidParallelities()
        {
            // Main compiled workflow only. Every incoming analysis connection of a step must share
            // the first one's parallelity, so connections with parallelities A, A, B give one
            // blocker.
            foreach (var backboneStep in compiled.Workflow.AllSteps.OfType<AnalysisStep>())
            {
                var connections =  backboneStep.IncomingConnections()
                    .OfType<AnalysisStepConnection>().ToArray();
                if (connections.Length > 1 && connections.Any(c => c.Parallelity != connections[0].Parallelity))
                {
                    yield return
                        WorkflowProblem.Blocker("All incoming arrows do not have the same parallelity.",
                            compiled.GetReverseSourceMappingOrNull(backboneStep));
                }
            }
        }

        /// <summary>
        /// Main result only; sub-workflow split and join items are already rejected by
        /// FindSubSplitAndJoinProblems.
        /// </summary>
        private IEnumerable<WorkflowProblem> FindSplitStepProblems()
        {
            return compiled.CompiledImageItems.OfType<SplitTaskItem>().SelectMany(FindSplitStepProblems);
        }

        private IEnumerable<WorkflowProblem> FindJoinStepProblems()
        {
            return compiled.CompiledImageItems.OfType<JoinTaskItem>().SelectMany(FindJoinStepProblems);
        }

        private static IEnumerable<WorkflowProblem> FindSplitStepProblems(SplitTaskItem item)
        {
            // A split may send at most one arrow into its own lane; the other branches must go to
            // different lanes.
            if (item.OutboundConnections.Count(c => c.TargetSwimlane == item.ParentSwimlane) > 1)
                yield return WorkflowProblem.Blocker(
                    "A split item cannot have two outgoing arrows targeting its own swimlane.", item);
        }

        private static IEnumerable<WorkflowProblem> FindJoinStepProblems(JoinTaskItem item)
        {
            // Exactly one inbound arrow from the join's own lane is required; zero and two both
            // fail.
            if (item.InboundConnections.Count(c => c.SourceSwimlane == item.ParentSwimlane) != 1)
                yield return
                    WorkflowProblem.Blocker(
                        "A join item must have one incoming arrow from the same swimlane.", item);
        }

        /// <summary>
        /// Returns the internal list itself, not a copy. It is empty unless GetVariableSpace ran
        /// with dependency checking on and its result was queried for this step.
        /// </summary>
        public IEnumerable<string> GetRequiredRootVariables(WorkflowStep step)
        {
            if (usedVariablesPerStep.ContainsKey(step))
            {
                return usedVariablesPerStep[step];
            }
            return Enumerable.Empty<string>();
        }
    }
}
