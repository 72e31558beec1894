/*
 * Turns designer canvas items into runtime workflow steps for a compiled workflow. Convert picks
 * one private converter by the item's runtime type. Most converters build a step from the item's
 * Key, the target Workflow and the data sources, and fall back to empty defaults when the item has
 * no Configuration. Connector-backed machine and script items also register a ConnectorTask and a
 * connector instance in the WorkflowCompilationResult. User task items compile their attached
 * subworkflows and embed them into that same result, so the result is shared state that fills up
 * across calls. When an included workflow is compiled, entry items become PushStep and terminate
 * items become PopStep.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using Engine.Scripting2;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Extensions;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Designer.WorkflowConfiguration;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Model.Machine;
using ElbeRix.Flow.Engine.Model.Triggers;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Text;
using ElbeRix.Flow.Engine.Model.UI;
using ElbeRix.Flow.Engine.Rule;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Scripting;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using static ElbeRix.Flow.Designer.Util.DesignerLocalizedStringExtensions;

namespace ElbeRix.Flow.Designer.Compilation
{
    /// <summary>
    /// Stateless converter; everything it produces is either returned as a step or added to the
    /// WorkflowCompilationResult passed in.
    /// </summary>
    internal static class CanvasItemConverter
    {
        /// <summary>
        /// Tries the item types in the order written, and the first matching pattern wins.
        /// fragmentSuffix is only used by user task and machine items, and versionIdentifier only
        /// by the initial step. An item whose type matches none of the patterns ends in the
        /// exception at the bottom.
        /// </summary>
        public static WorkflowStep Convert(ConnectableItem item, WorkflowCompilationResult result, WorkflowItemsProvider itemsProvider, bool compilingIncludedWorkflow, string fragmentSuffix, Guid versionIdentifier, IEnumerable<DataNode> dataSources)
        {
            //One-to-one conversions
            if (item is InitialStepItem initialStepItem) return ConvertInitialStepItem(initialStepItem, result.Workflow, compilingIncludedWorkflow, versionIdentifier);
            // Passing null for the precompiled subworkflows means every subworkflow attached to
            // this user task is compiled again here.
            if (item is UserTaskItem userTaskItem) return ConvertUserTaskItem(userTaskItem, result, itemsProvider, fragmentSuffix, null, dataSources);
            if (item is IncludedWorkflowItem workflowItem) return ConvertComponentItem(workflowItem, result);
            if (item is AssignmentItem assignmentItem) return ConvertAssignmentItem(assignmentItem, result.Workflow, dataSources);
            // Only the item's Key reaches the decision step; the step gets no configuration from
            // the item.
            if (item is DecisionTaskItem decisionTaskItem) return ConvertDecisionTaskItem(result.Workflow, decisionTaskItem.Key, dataSources);
            // REST calls reuse the script task path with an empty module list, so their connector
            // command never contains module references.
            if (item is RestCallItem restCallItem) return ConvertRestCallItem(restCallItem, result, dataSources);
            if (item is AssertTaskItem assertTaskItem) return ConvertAssertTaskItem(assertTaskItem, result.Workflow, dataSources);
            if (item is MachineTaskItem machineTaskItem) return ConvertMachineTaskItem(machineTaskItem, result, fragmentSuffix, dataSources);
            if (item is TerminateTaskItem terminateTaskItem) return ConvertEndStepItem(terminateTaskItem, result.Workflow, compilingIncludedWorkflow, result.ReturnVariableNames);
            if (item is TableItem tableItem) return ConvertTableItem(tableItem, result.Workflow, dataSources);
            // Only script tasks receive the module items from the provider, which their ModuleRefs
            // are matched against.
            if (item is ScriptTaskItem scriptTaskItem) return ConvertScriptTaskItem(scriptTaskItem.Configuration, scriptTaskItem, result, dataSources, itemsProvider.GetModuleItems());
            if (item is CheckpointItem checkpointItem) return ConvertCheckpointItem(checkpointItem, result.Workflow, dataSources);
            if (item is SplitTaskItem splitTaskItem) return ConvertSplitTaskItem(result.Workflow, splitTaskItem.Key);
            if (item is JoinTaskItem joinTaskItem) return ConvertJoinTaskItem(joinTaskItem, result.Workflow);
            if (item is LogPointItem logPointItem) return ConvertLogPointItem(logPointItem, result.Workflow, dataSources);
            if (item is EventItem eventItem) return ConvertEventItem(eventItem, result.Workflow);

            // Reached for any ConnectableItem subtype without a branch above; the item's full type
            // name goes into the exception.
            throw ProgrammerSanityException.MissingMapping(item.GetType().FullName);
        }

        /// <summary>
        /// Entry point for user tasks that can reuse already compiled subworkflows.
        /// compilingIncludedWorkflow and versionIdentifier are accepted but not passed on.
        /// </summary>
        public static WorkflowStep ConvertUserStep(UserTaskItem item, WorkflowCompilationResult result, WorkflowItemsProvider itemsProvider, bool compilingIncludedWorkflow, string fragmentSuffix, Guid versionIdentifier, List<WorkflowCompilationResult> compiledSubworkflows, IEnumerable<DataNode> dataSources)
        {
            return ConvertUserTaskItem(item, result, itemsProvider, fragmentSuffix, compiledSubworkflows, dataSources);
        }

        /// <summary>
        /// Merges one subworkflow into the main result: its Workflow is embedded, and its connector
        /// tasks and runtime connector instances are included in the main collections. A non-null
        /// subworkflow argument is used as the compiled result as it is; otherwise the subworkflow
        /// is compiled here.
        /// </summary>
        private static void CompileSubworkflowItem(SubworkflowItem subworkflowItem, WorkflowCompilationResult result, WorkflowItemsProvider itemsProvider, string connectorIdSuffix, WorkflowCompilationResult subworkflow)
        {
            // Compilation needs every item to have a canvas. If any item lacks one, all items get
            // a shared offscreen canvas provider, built with no swimlanes and the subworkflow's
            // swimlane mode.
            if (subworkflowItem.Configuration.Items.Any(c => c.Canvas == null))
            {
                //Before compiling subworkflow, give subworkflow items a canvas.
                var offscreenCanvasProvider = new Designer.Canvas.CanvasProviders.OffscreenCanvasProvider(new List<Canvas.Swimlanes.Swimlane>(), subworkflowItem.Configuration.Items, subworkflowItem.SwimlaneMode, null);
                subworkflowItem.Configuration.Items.ForEach(i => i.SetCanvasProvider(offscreenCanvasProvider));
            }
            var subWorkflowStartStep = subworkflowItem.Configuration.Items.OfType<InitialStepItem>().FirstOrDefault();
            // Compilation starts from the first InitialStepItem found, so a subworkflow without
            // one is rejected before anything is merged.
            if (subWorkflowStartStep == null) throw new ProgrammerSanityException("Missing initial step in subworkflow");

            //Apply correct identity
            var mainVersionIdentifer = result.Workflow.MainVersion != Guid.Empty ? result.Workflow.MainVersion : result.Workflow.Version;
            // Same rule for the identity: a non-empty MainIdentity is passed through, otherwise
            // the workflow's own Identity is used.
            var mainIdentifier = result.Workflow.MainIdentity != Guid.Empty ? result.Workflow.MainIdentity : result.Workflow.Identity;
            //Transfer the gathered variables and connector tasks to the main step
            WorkflowCompilationResult subResult = subworkflow ?? WorkflowCompiler.CompileForRuntime(subworkflowItem.Configuration.SubworkflowIdentifier,
                                                                                                    subworkflowItem.Configuration.SubworkflowIdentifier,
                                                                                                    mainIdentifier,
                                                                                                    mainVersionIdentifer,
                                                                                                    subWorkflowStartStep,
                                                                                                    itemsProvider, Enumerable.Empty<PublicVariableDefinition>(),
                                                                                                    subworkflowItem.GetSubTaskItem(subworkflowItem.GetUserStepItem()).WorkflowOutputVariables,
                                                                                                    connectorIdSuffix);

            // When compiled here, the subworkflow's own identifier is passed in both identifier
            // positions, with no public variable definitions, the output variables of the linked
            // subtask item and the connector id suffix. The three merges below only add to the
            // main result; nothing already in it is removed.
            result.Workflow.EmbedWorkflow(subResult.Workflow);
            result.ConnectorTasks.Include(subResult.ConnectorTasks);
            result.RunTimeConnectorInstances.Include(subResult.RunTimeConnectorInstances);
        }

        /// <summary>
        /// Builds a connector-backed step and records its connector task and connector instance in
        /// the result. The task key is the item identity, the short form of the workflow version
        /// and a fresh random short guid, plus "-" and the suffix when one is given. For example,
        /// parts X, V and N with suffix s give "X-V-N-s".
        /// </summary>
        private static MachineStep ConvertMachineTaskItem(MachineTaskItem item, WorkflowCompilationResult result, string fragmentSuffix, IEnumerable<DataNode> dataSources)
        {
            var uniqueConnectorTaskIdentifier = item.Identity + "-" + result.Workflow.Version.ToShortGuid() + "-" + Guid.NewGuid().ToShortGuid();
            if (!string.IsNullOrEmpty(fragmentSuffix))
            {
                uniqueConnectorTaskIdentifier = uniqueConnectorTaskIdentifier + "-" + fragmentSuffix;
            }

            // The random part makes each key new per call; the check still keeps any task already
            // stored under the same key instead of adding a second one.
            if (!result.ConnectorTasks.ConnectorTasks.ContainsKey(uniqueConnectorTaskIdentifier))
            {
                // A missing configuration or ConnectorId raises InvalidDataException here. This
                // only happens when the task is actually added.
                result.ConnectorTasks.ConnectorTasks
                    .Add(uniqueConnectorTaskIdentifier,
                         new ConnectorTask(uniqueConnectorTaskIdentifier, item.Configuration?.CommandElement, item.Configuration?.ConnectorInstanceName, item.Configuration?.TargetVariableName,
                                           item.Configuration?.ConnectorId ?? throw new InvalidDataException("Connector ID missing.")));
            }

            // The instance is registered on every call, even when the task key already existed.
            result.RunTimeConnectorInstances.AddConnectorInstance(item.Configuration?.ConnectorInstanceName, item.Configuration?.ConnectorTypeName, item.Configuration?.ConnectorId);

            // Defaults used when configuration values are null: Guid.Empty connector, an empty
            // client message, no parameter templates, and reversible set to true. The module list
            // is always empty for machine tasks.
            return new MachineStep(result.Workflow,
                                   item.Key,
                                   item.Configuration?.ConnectorId ?? Guid.Empty,
                                   new List<Guid>(),
                                   uniqueConnectorTaskIdentifier,
                                   item.Configuration?.ConnectorInstanceName,
                                   item.Configuration?.ClientMessage?.ToLocalizedTemplateString() ?? LocalizedTemplateString.Empty,
                                   item.Configuration?.CachedParameterTemplates ?? new List<TaskParameterTemplate>(),
                                   item.Configuration?.IsReversible ?? true,
                                   item.Configuration?.TargetVariableName,
                                   item.Configuration?.OfflineScript,
                                   dataSources);
        }

        /// <summary>
        /// Produces the workflow's entry step. For an included workflow this is a PushStep carrying
        /// versionIdentifier; otherwise it is a UserEntryPoint restricted to the roles of the
        /// parent swimlane.
        /// </summary>
        private static WorkflowStep ConvertInitialStepItem(InitialStepItem item, Workflow workflow, bool compilingIncludedWorkflow, Guid versionIdentifier)
        {
            var roles = new List<string>();
            // Without a parent swimlane, or one without roles, the roles list stays empty.
            // Otherwise the swimlane's own list object is passed on.
            if (item.ParentSwimlane?.Roles != null)
            {
                roles = item.ParentSwimlane.Roles;
            }

            // The included-workflow check comes after the roles lookup but before anything uses
            // Configuration, so a push step never reads the item configuration.
            if (compilingIncludedWorkflow)
            {
                return new PushStep(workflow, versionIdentifier);
            }

            // Parsed before it is needed so it can serve as the fallback record type below. If
            // even "{}" fails to parse, compilation stops with an exception.
            var emptyRecord = TypeParser.Parse("{}")
                                        .Then(t => t.ToRecord())
                                        .Otherwise(() => throw new ProgrammerSanityException("Cannot parse en empty record type"));

            // The parameter type is parsed from ParameterTypeExpression, or "{}" when there is
            // none, and turned into a record. If parsing or the record conversion fails, the empty
            // record is used. The step is placed in the lane found by the parent swimlane's
            // identifier, or in the default lane when there is no swimlane.
            return new UserEntryPoint(workflow,
                                      item.Key,
                                      roles,
                                      TypeParser.Parse(item.Configuration.ParameterTypeExpression ?? "{}")
                                          .Then(t => t.ToRecord())
                                          .Otherwise(emptyRecord),
                                      false)
                .InLane(item.ParentSwimlane != null ? workflow.FindLane(item.ParentSwimlane.Identifier) : workflow.DefaultLane);
        }

        /// <summary>
        /// For an included workflow the terminate item becomes a PopStep that hands back the return
        /// variables; otherwise it becomes an EndStep. A null returnVariableNames is treated as an
        /// empty list in every branch.
        /// </summary>
        private static WorkflowStep ConvertEndStepItem(TerminateTaskItem item, Workflow workflow, bool compilingIncludedWorkflow, IEnumerable<string> returnVariableNames)
        {
            if (compilingIncludedWorkflow)
                return new PopStep(workflow, returnVariableNames ?? Enumerable.Empty<string>());

            // With no configuration the EndStep links to no other workflow: both link identifiers
            // are Guid.Empty and there are no start variable mappings.
            if (item.Configuration == null)
            {
                return new EndStep(workflow, item.Key, returnVariableNames ?? Enumerable.Empty<string>(), Guid.Empty, Guid.Empty, VariableMappingCollection.Empty());
            }

            // The configured EndStep carries the linked version and workflow identifiers and the
            // start variable mappings, falling back to an empty mapping collection when none are
            // set.
            return new EndStep(workflow, item.Key, returnVariableNames ?? Enumerable.Empty<string>(), item.Configuration.LinkedVersionIdentifier, item.Configuration.LinkedWorkflowIdentifier,
                               item.Configuration.LinkedStartVariableMappings?.VariableMappingCollection ?? VariableMappingCollection.Empty());
        }

        /// <summary>
        /// Converts the item's instructions into interaction templates with layout rows, compiles
        /// any attached subworkflows into the result, and then returns either a PinnedStep or a
        /// UserStep.
        /// </summary>
        private static WorkflowStep ConvertUserTaskItem(UserTaskItem item, WorkflowCompilationResult result, WorkflowItemsProvider itemsProvider, string connectorIdSubfix, List<WorkflowCompilationResult>? subworkflows, IEnumerable<DataNode> dataSources)
        {
            var instructions = item.Configuration?.Instructions ?? Enumerable.Empty<InstructionBase>();

            // Without a stored layout, each instruction index is given its own row built with
            // Monads.Yield, so n instructions fill rows 0 to n-1.
            var layoutRows = item.Configuration?.Layout ?? Enumerable.Range(0, instructions.Count()).Select(i => Monads.Yield(i));
            var allowReloading = item.Configuration?.AllowReloading ?? false;
            var preventUserBack = item.Configuration?.PreventUserBack ?? false;
            var allowAutoForward = item.Configuration?.AllowAutoForward ?? false;
            // The delay defaults to AutoForwardDelay.FiveSeconds and is stored in milliseconds.
            var autoForwardDelay = (item.Configuration?.AutoForwardDelay ?? AutoForwardDelay.FiveSeconds).ToMilliseconds();
            var autoForwardTemplate = new TemplateString(item.Configuration?.AutoForwardTemplate ?? string.Empty);
            var allowDependentControls = item.Configuration?.AllowDependentControls ?? false;
            // Each instruction's layout row is the index of the first row that contains its
            // position. For example, layout [[0,1],[2]] puts instruction 2 in row 1. The hide
            // condition is parsed as a template string for each instruction.
            var convertedInstructions = instructions.Select((instruction, i) => UserInstructionConverter.ConvertAndSetLayoutRow(instruction,
                                                                                                                                layoutRows.FirstIndexWhere(r => r.Contains(i)),
                                                                                                                                TemplateString.Parse(instruction.ConditionToHideTemplate)))
                                                    .ToArray();

            //Compile subworkflow
            foreach (var subWorkflow in item.InboundConnections.Select(c => c.Arrow).OfType<AssociationArrow>().Select(a => a.SinkItem).OfType<SubworkflowItem>())
            {
                // Use the sub workflow that was compiled previously and skip re-compilation.
                var subResult = subworkflows != null ? subworkflows.FirstOrDefault(x => x.SubworkflowId == subWorkflow.Configuration.SubworkflowIdentifier) : null;
                // The loop visits the sink items of inbound association arrows that are
                // subworkflows. A precompiled result with a matching SubworkflowIdentifier is
                // reused; with no match, or with null subworkflows, the subworkflow is compiled
                // inside CompileSubworkflowItem.
                CompileSubworkflowItem(subWorkflow, result, itemsProvider, connectorIdSubfix, subResult);
            }

            //Unwrap any sub task list items - they cannot be part of a layout, only as root items
            var finalInstructions = new List<InteractionItemTemplate>();
            // Running count of template positions removed so far by merging consecutive subtask
            // list templates.
            int unwrappedItems = 0;
            // Collapses each run of consecutive sub task list templates into one template.
            // unwrappedItems counts the positions removed so far, so later layout rows shift up by
            // that amount. Example: templates [A, S1(2 subtasks), S2(1 subtask), B] give [A, S(3
            // subtasks) at row 1, B at row 3 - 1 = 2].
            for (int i = 0; i < convertedInstructions.Length; i++)
            {
                // Only subtask list templates are merged; any other template ends a run.
                if (convertedInstructions[i] is SubTaskListItemTemplate)
                {
                    // Gathers the subtasks of every template in the run; the skip below uses the
                    // number of templates. The run always starts at the current
                    // index because of the Skip(i).
                    var run = convertedInstructions.Skip(i).TakeWhile(x => x is SubTaskListItemTemplate).Cast<SubTaskListItemTemplate>().ToList();
                    // All subtasks of the run are kept, in template order, inside one new
                    // template.
                    var subtasks = run.SelectMany(x => x.SubTaskTemplates).ToList();
                    // The number of templates in the run decides both the row shift and how far
                    // the loop index jumps.
                    var templateCount = run.Count;

                    // The merged template's row is computed from its array position i, not from
                    // the row assigned during conversion.
                    finalInstructions.Add(new SubTaskListItemTemplate(subtasks) { LayoutRow = i - unwrappedItems });
                    // The run replaces templateCount entries with one, so all later rows move up
                    // by templateCount - 1.
                    unwrappedItems += templateCount - 1;
                    // Together with the loop's i++, this moves the index to the first entry after
                    // the run. A run of one changes neither the index nor the shift.
                    i += templateCount - 1;
                }
                else
                {
                    // Ordinary templates keep their converted row, reduced by the number of
                    // entries merged away before them.
                    convertedInstructions[i].LayoutRow -= unwrappedItems;
                    finalInstructions.Add(convertedInstructions[i]);
                }
            }

            //Dynamic step attributes
            UserStepSouvenirTemplate? souvenir = null;

            // A pinned step only takes the instructions, icon name and background color index. The
            // reload, auto-forward, back-navigation and dependent-control settings read above are
            // not used for it.
            if (item.Configuration?.IsPinned == true)
            {
                return new PinnedStep(result.Workflow, item.Key, finalInstructions.ToArray(), item.IconStringName, item.BackgroundColorIndex, dataSources);
            }

            // souvenir is still null at this point, so user steps built here carry no souvenir
            // template.
            return new UserStep(result.Workflow,
                                item.Key,
                                dataSources,
                                allowReloading,
                                allowAutoForward,
                                autoForwardDelay,
                                autoForwardTemplate,
                                preventUserBack,
                                allowDependentControls,
                                souvenir,
                                finalInstructions.ToArray());
        }

        /// <summary>
        /// Component steps always get an empty set of data sources.
        /// </summary>
        private static ComponentStep ConvertComponentItem(IncludedWorkflowItem includedItem, WorkflowCompilationResult result)
        {
            // Without configuration the step has Guid.Empty as its component id, "{}" as its
            // parameters expression and "__" as its target variable name.
            if (includedItem.Configuration == null)
                return new ComponentStep(Guid.Empty, includedItem.Key, "{}", "__", result.Workflow, Enumerable.Empty<DataNode>());

            return new ComponentStep(includedItem.Configuration.ComponentId, includedItem.Key, includedItem.Configuration.ParametersExpression, includedItem.Configuration.TargetVariableName, result.Workflow, Enumerable.Empty<DataNode>());
        }

        /// <summary>
        /// The REST configuration is turned into a script through GetScript and handled like a
        /// script task. Whether it becomes a MachineStep or a ScriptStep depends on that
        /// configuration's ConnectorId.
        /// </summary>
        private static WorkflowStep ConvertRestCallItem(RestCallItem item, WorkflowCompilationResult result, IEnumerable<DataNode> dataSources)
        {
            return ConvertScriptTaskItem(item.Configuration.GetScript(),
                                         item,
                                         result,
                                         dataSources,
                                         new List<ModuleItem>());
        }

        /// <summary>
        /// Each configured assignment becomes its target variable paired with its expression as a
        /// template at the latest FlowScript version. The empty sequence passed to Monads.Return is
        /// the fallback when there is no configuration.
        /// </summary>
        private static AssignmentStep ConvertAssignmentItem(AssignmentItem item, Workflow workflow, IEnumerable<DataNode> dataSources)
        {
            return new(workflow,
                       item.Key,
                       Monads.Return(item.Configuration, c => c.Assignments.Select(a => new Assignment(a.TargetVariable, new TemplateString(a.Expression, FlowScriptContext.LatestVersion))), Enumerable.Empty<Assignment>()),
                       dataSources);
        }

        /// <summary>
        /// A configuration with a ConnectorId becomes a MachineStep sent to a connector instance
        /// named "backend" of type "Http.Rest". Otherwise the item becomes an inline ScriptStep
        /// with "" as the default script and "_" as the default target.
        /// </summary>
        private static WorkflowStep ConvertScriptTaskItem(ScriptTaskConfiguration configuration, ImageItem item, WorkflowCompilationResult result, IEnumerable<DataNode> dataSources, IReadOnlyList<ModuleItem> moduleItems)
        {
            if (configuration?.ConnectorId != null)
            {
                string connectorInstance = "backend";
                // Built the same way as machine task identifiers, but without any fragment suffix.
                var uniqueConnectorTaskIdentifier = item.Identity + "-" + result.Workflow.Version.ToShortGuid() + "-" + Guid.NewGuid().ToShortGuid();
                // Keeps the module items whose configuration name appears in ModuleRefs and turns
                // each into a name to id pair. Module items without configuration are skipped
                // first.
                var modules = moduleItems.Where(c => c.Configuration != null).Where(c => configuration?.ModuleRefs.Contains(c.Configuration.Name) ?? false).Select(c => new KeyValuePair<string, Guid>(c.Configuration.Name, c.Configuration.Id)).ToList();

                // Without modules the command is a script element wrapping the script as CDATA.
                // With modules, that script element goes inside a config element followed by one
                // moduleref element per module, carrying its id and name.
                XElement command = !modules.Any() ? new XElement("script", new XCData(configuration.Script)) : new XElement("config", new XElement("script", new XCData(configuration.Script)), modules.Select(kvp => new XElement("moduleref", new XAttribute("id", kvp.Value), new XAttribute("name", kvp.Key))));

                var connectorTask = new ConnectorTask(uniqueConnectorTaskIdentifier, command, connectorInstance, configuration.TargetVariableName, configuration.ConnectorId.Value);

                // Added without a ContainsKey check, unlike machine tasks; the fresh guid in the
                // key is what keeps entries apart.
                result.ConnectorTasks.ConnectorTasks.Add(uniqueConnectorTaskIdentifier, connectorTask);
                result.RunTimeConnectorInstances.AddConnectorInstance(connectorInstance, "Http.Rest", configuration?.ConnectorId);

                // The step receives the ids of the referenced modules. Its parameters are the
                // distinct names of the cached required variables, each bound to the template
                // "{name}"; for example, a, a and b give a → "{a}" and b → "{b}". The step is
                // reversible and has no offline script.
                return new MachineStep(result.Workflow,
                                       item.Key,
                                       configuration.ConnectorId.Value,
                                       [.. modules.Select(m => m.Value)],
                                       uniqueConnectorTaskIdentifier,
                                       connectorInstance,
                                       LocalizedTemplateString.Empty,
                                       (configuration.CachedRequiredVariables ?? WorkflowVariableCollection.Empty()).Select(v => v.Name).Distinct().Select(name => new TaskParameterTemplate(name, new TemplateString("{" + name + "}"))),
                                       true,
                                       configuration.TargetVariableName,
                                       null,
                                       dataSources);
            }

            return new ScriptStep(result.Workflow,
                                  item.Key,
                                  configuration?.Script ?? "",
                                  configuration?.TargetVariableName ?? "_",
                                  FlowScriptContext.LatestVersion,
                                  dataSources);
        }

        /// <summary>
        /// Decision steps are built from the workflow, the item's Key and the data sources only.
        /// </summary>
        private static DecisionStep ConvertDecisionTaskItem(Workflow workflow, Guid identity, IEnumerable<DataNode> dataSources)
        {
            return new DecisionStep(workflow, identity, dataSources);
        }

        /// <summary>
        /// A configured assertion pairs its localized error message with a RuleSet built from the
        /// rules' FlowScript expression. Without configuration it uses RuleSet.No and an empty
        /// message.
        /// </summary>
        private static AssertionStep ConvertAssertTaskItem(AssertTaskItem item, Workflow workflow, IEnumerable<DataNode> dataSources)
        {
            if (item.Configuration != null)
            {
                return new AssertionStep(item.Key, item.Configuration.ErrorMessage.ToLocalizedTemplateString(), new RuleSet(item.Configuration.Rules.ToFlowScriptExpression()), workflow, dataSources);
            }

            return new AssertionStep(item.Key, LocalizedTemplateString.Empty, RuleSet.No, workflow, dataSources);
        }

        /// <summary>
        /// A configured table becomes a TableStep from the configuration's ToTrinket result and its
        /// target. Without configuration an AssignmentStep with no assignments is returned instead.
        /// </summary>
        private static WorkflowStep ConvertTableItem(TableItem item, Workflow workflow, IEnumerable<DataNode> dataSources)
        {
            if (item.Configuration != null)
            {
                return new TableStep(workflow,
                                     item.Key,
                                     item.Configuration.ToTrinket(),
                                     item.Configuration.Target,
                                     dataSources);
            }

            return new AssignmentStep(workflow, item.Key, Enumerable.Empty<Assignment>(), dataSources);
        }

        private static WorkflowStep ConvertCheckpointItem(CheckpointItem item, Workflow workflow, IEnumerable<DataNode> dataSources)
        {
            // The null-conditional stops the whole Title or Text chain when Configuration is null,
            // so each value falls back to an empty localized template.
            return new CheckpointStep(workflow, item.Key, item.Configuration?.Title.ToLocalizedTemplateString() ?? LocalizedTemplateString.Empty, item.Configuration?.Text.ToLocalizedTemplateString() ?? LocalizedTemplateString.Empty, dataSources);
        }

        private static WorkflowStep ConvertJoinTaskItem(JoinTaskItem item, Workflow workflow)
        {
            // Join steps need nothing but the workflow and the item's Key.
            return new JoinStep(workflow, item.Key);
        }

        private static WorkflowStep ConvertLogPointItem(LogPointItem item, Workflow workflow, IEnumerable<DataNode> dataSources)
        {
            // The name is null when there is no configuration. Logged variables are the configured
            // variables' usages, with an empty sequence as the Monads.Return fallback.
            return new LogPointStep(workflow, item.Key, item.Configuration?.Name, Monads.Return(item.Configuration, c => c.Variables.Select(v => v.VariableUsage), Enumerable.Empty<VariableUsage>()), dataSources);
        }

        /// <summary>
        /// Without configuration the event item becomes an AssignmentStep with no assignments and
        /// no data sources. Otherwise it becomes an EventStep whose trigger depends on the
        /// configured event type.
        /// </summary>
        private static WorkflowStep ConvertEventItem(EventItem item, Workflow workflow)
        {
            if (item.Configuration == null)
            {
                return new AssignmentStep(workflow, item.Key, Enumerable.Empty<Assignment>(), Enumerable.Empty<DataNode>());
            }
            else
            {
                // A missing filter becomes an expression over the empty string.
                var filter = new FlowScriptExpression(item.Configuration.Filter ?? string.Empty);
                var config = ToEventTriggerConfiguration(item.Configuration, filter);
                return new EventStep(workflow, item.Key, config);
            }
        }

        /// <summary>
        /// Each supported event type pairs the target variable and the filter with its own trigger
        /// settings. Only Btle, Timer and Scanner are handled; any other type throws.
        /// </summary>
        private static EventTriggerConfiguration ToEventTriggerConfiguration(EventConfiguration configuration, FlowScriptExpression filter)
        {
            if (configuration.Type == EventConfigurationType.Btle)
            {
                return new EventTriggerConfiguration(configuration.TargetVariableName,
                                                     filter,
                                                     ConvertBtleConfiguration(configuration.BtleConfiguration));
            }
            else if (configuration.Type == EventConfigurationType.Timer)
            {
                return new EventTriggerConfiguration(configuration.TargetVariableName,
                                                     filter,
                                                     ConvertTimerConfiguration(configuration.TimerConfiguration));
            }
            else if (configuration.Type == EventConfigurationType.Scanner)
            {
                return new EventTriggerConfiguration(configuration.TargetVariableName,
                                                     filter,
                                                     ConvertScannerConfiguration(configuration.ScannerConfiguration));
            }
            else
            {
                throw new ProgrammerSanityException("Configuration of event trigger has not been implemented");
            }
        }

        /// <summary>
        /// Both UUID strings go through Guid.Parse, so a malformed value throws a FormatException.
        /// The nine lambdas given to Match pick the trigger data type for each case of DataType.
        /// </summary>
        private static BtleTriggerConfiguration ConvertBtleConfiguration(BtleEventConfiguration input)
        {
            return new BtleTriggerConfiguration(Guid.Parse(input.ServiceUuid),
                                                Guid.Parse(input.CharacteristicUuid),
                                                input.DataType.Match(() => BtleTriggerDataType.Arbitrary,
                                                                     () => BtleTriggerDataType.Boolean,
                                                                     () => BtleTriggerDataType.Integer,
                                                                     () => BtleTriggerDataType.String,
                                                                     () => BtleTriggerDataType.Refid_100,
                                                                     () => BtleTriggerDataType.Refid_50,
                                                                     () => BtleTriggerDataType.Refid_25,
                                                                     () => BtleTriggerDataType.Refid_2,
                                                                     () => BtleTriggerDataType.Time));
        }

        /// <summary>
        /// The stored span is parsed with TimeSpan.Parse, so "00:01:30" becomes 90000 milliseconds.
        /// A string that cannot be parsed throws.
        /// </summary>
        private static TimerTriggerConfiguration ConvertTimerConfiguration(TimerEventConfiguration input)
        {
            var parsedTimeSpan = TimeSpan.Parse(input.TimeSpan);
            var timeSpanMilliseconds = parsedTimeSpan.TotalMilliseconds;
            return new TimerTriggerConfiguration(timeSpanMilliseconds);
        }

        /// <summary>
        /// The scanner trigger is built without arguments and takes no settings from the input.
        /// </summary>
        private static ScannerTriggerConfiguration ConvertScannerConfiguration(ScannerEventConfiguration input)
        {
            return new ScannerTriggerConfiguration();
        }

        /// <summary>
        /// Split steps are built from the workflow and the item's Key only.
        /// </summary>
        private static WorkflowStep ConvertSplitTaskItem(Workflow workflow, Guid identity)
        {
            return new SplitStep(workflow, identity);
        }
    }
}
