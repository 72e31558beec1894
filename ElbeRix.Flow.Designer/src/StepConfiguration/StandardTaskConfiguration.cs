/*
 * Describes how the designer configures three kinds of workflow step and checks them:
 * connector-backed machine steps, module references and script tasks. A machine step keeps its
 * connector command as an XML element that is parsed lazily from a stored string, and the step's
 * swimlane decides which side is analysed: the online connector task, the offline fallback script,
 * or both. Each configuration exposes GetOutput to work out the variable a step produces and
 * FindProblems to yield blockers and warnings. Both methods also fill the configuration's
 * non-serialized caches as a side effect. SearchForText checks the same parts of a step in a fixed
 * priority order.
 */
using ElbeRix.Flow.Connector;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Connector.Designer;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.Compilation;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.Search;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Machine;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Scripting;
using ElbeRix.Framework.Extensions;
using ElbeRix.Framework.Search;
using ElbeRix.Framework.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Engine.Scripting2;
using Engine.Scripting2.Lib;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Designer.StepConfiguration
{
    /// <summary>
    /// The parsed command element and cached analysis results are non-serialized, so a serialized
    /// copy keeps only the command as a string and rebuilds the element on first access.
    /// </summary>
    [Serializable]
    public class MachineStepConfiguration : IStepConfiguration, IConnectorStepConfiguration
    {
        [NonSerialized]
        private WorkflowVariable _cachedOutputVariable;
        [NonSerialized]
        private List<TaskParameterTemplate> _cachedParameterTemplates;

        [NonSerialized]
        private XElement _commandElement;
        /// <summary>
        /// Persisted text form of the command element, kept in step by the CommandElement setter;
        /// its presence is what ConfiguredForOnline tests.
        /// </summary>
        private string _commandElementString;
        private string _connectorTypeName;

        public string IterationTableVariableName { get; set; }
        public bool IsIterating => false;

        public DesignerLocalizedString ClientMessage { get; set; }

        public string TargetVariableName { get; set; }
        public string OfflineScript { get; set; }
        public string ConnectorTypeName
        {
            get => this._connectorTypeName;
            set => this._connectorTypeName = value;
        }

        public bool? IsReversible
        {
            get
            {
                // A step without an online command counts as reversible; otherwise the command's
                // isReversible attribute decides, and a missing attribute gives null while text
                // that bool.Parse rejects throws.
                if (!ConfiguredForOnline) return true;
                var attribute = this.CommandElement?.Attribute("isReversible");
                return attribute == null ? default(bool?) : bool.Parse(attribute.Value);
            }
        }

        public bool? IsTrigger
        {
            get
            {
                var attribute = this.CommandElement?.Attribute("isTrigger");
                return attribute == null ? default(bool?) : bool.Parse(attribute.Value);
            }
        }

        public XElement CommandElement
        {
            get
            {
                // Returns the cached element if present, otherwise parses the stored string once
                // and caches the result; with neither it returns null.
                if (this._commandElement != null) return this._commandElement;
                if (this._commandElementString != null)
                    return this._commandElement = XElement.Parse(this._commandElementString);
                return null;
            }
            set
            {
                this._commandElement = value;
                // A null value clears only the cached element; the stored string is written only
                // for non-null values.
                if (value != null)
                    this._commandElementString = value.ToString();
            }
        }

        [XmlIgnore]
        public virtual string ConnectorInstanceName
        {
            get => this.CommandElement?.Attribute("connector")?.Value;
            set
            {
                // Only rewrites an existing connector attribute; without one, or without a
                // command, the assignment does nothing.
                if (this.CommandElement?.Attribute("connector") != null)
                    this.CommandElement.Attribute("connector").Value = value;
            }
        }

        [XmlIgnore]
        public Guid? ConnectorId
        {
            get
            {
                // Returns null both when the attribute is missing and when it is blank, and
                // Guid.Parse throws if the text is present but not a GUID.
                if (this.CommandElement?.Attribute("connectorId") == null) return null;
                if (!string.IsNullOrWhiteSpace(this.CommandElement?.Attribute("connectorId").Value))
                    return Guid.Parse(this.CommandElement?.Attribute("connectorId").Value);
                else
                    return default(Guid?);
            }
            set
            {
                if (this.CommandElement != null)
                {
                    // An existing attribute is overwritten, and null becomes an empty string;
                    // otherwise a new attribute is added to the cached element.
                    if (this.CommandElement.Attribute("connectorId") != null)
                        this.CommandElement.Attribute("connectorId").Value = value?.ToString() ?? "";
                    else
                        _commandElement.Add(new XAttribute("connectorId", value.ToString()));
                }
            }
        }

        [XmlIgnore]
        public string ConnectorServiceVersion
        {
            get
            {
                // A missing attribute or missing command reads as an empty string rather than
                // null.
                if (this.CommandElement?.Attribute("connectorVersion") == null)
                    return string.Empty;
                return this.CommandElement?.Attribute("connectorVersion")?.Value;
            }
            set
            {
                if (this.CommandElement != null)
                {
                    if (this.CommandElement.Attribute("connectorVersion") != null)
                        this.CommandElement.Attribute("connectorVersion").Value = value ?? string.Empty;
                    else
                        _commandElement.Add(new XAttribute("connectorVersion", value ?? string.Empty));
                }
            }
        }

        internal WorkflowVariable CachedOutputVariable
        {
            get => this._cachedOutputVariable;
            private set => this._cachedOutputVariable = value;
        }
        internal List<TaskParameterTemplate> CachedParameterTemplates
        {
            get => this._cachedParameterTemplates;
            private set => this._cachedParameterTemplates = value;
        }
        /// <summary>
        /// True whenever a command string has been stored, even if it has not been parsed yet.
        /// </summary>
        public virtual bool ConfiguredForOnline
        {
            get { return !string.IsNullOrEmpty(_commandElementString); }
        }

        /// <summary>
        /// Get the WorkflowVariables this step may produce, taking into account swimlanes and data source seeding.
        /// </summary>
        public WorkflowVariableCollection GetOutput(ImageItem step, IVariableSpace variableSpace, IConnectorProvider provider, IEnvironment<IModule<Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components)
        {
            // An invalid target name means the step produces nothing, so no connector lookup or
            // script evaluation happens.
            if (!WorkflowVariable.IsValidName(TargetVariableName)) return WorkflowVariableCollection.Empty();

            // Get connector (id-first with instance name fallback)
            IFlowConnector connector = this.ConnectorId.HasValue
                ? provider.GetConnectorByIdOrNull(this.ConnectorId.Value)
                : provider.GetConnectorByInstanceNameOrNull(this.ConnectorInstanceName);
            // When the id lookup fails, a connector found by instance name is accepted only if it
            // carries its own ConnectorId. For example, a step with a stale id still resolves
            // through its name to a connector with a non-null id, but a name match whose connector
            // has no id gives no connector.
            if (connector == null && this.ConnectorId.HasValue)
            {
                connector = provider.GetConnectorByInstanceNameOrNull(this.ConnectorInstanceName);
                if (connector?.ConnectorId == null)
                    connector = null;
            }

            // The online branch needs both a resolved connector and a swimlane that shows the
            // online side. Once taken, it returns here even if the task yields no variable, so the
            // offline script is never a fallback for it.
            if (connector != null && ShouldShowOnline(step))
            {
                // Online output
                WorkflowVariable onlineOut = Monads.Return(
                    Monads.Try(connector, c => c.ParseTask(this._commandElement.Elements().First())),
                    t => t.GetOutputVariable(this.TargetVariableName, variableSpace)
                );
                // The cache is overwritten even with null, so a failed online parse also clears an
                // earlier cached result.
                this.CachedOutputVariable = onlineOut;
                if (onlineOut != null)
                    return new WorkflowVariableCollection(onlineOut);

                return WorkflowVariableCollection.Empty();
            }

            // Offline output
            WorkflowVariable offlineOut = GetOfflineScriptOutputOrNull(variableSpace);
            // The offline script is evaluated before the swimlane check, so a script that throws
            // fails this call even on steps that hide the offline side.
            bool showOffline = ShouldShowOffline(step);
            if (offlineOut != null && showOffline)
            {
                this.CachedOutputVariable = offlineOut;
                return new WorkflowVariableCollection(offlineOut);
            }

            return WorkflowVariableCollection.Empty();
        }

        /// <summary>
        /// Offline is visible in every lane mode except Online, and never on an initial step seeded
        /// online from a data source.
        /// </summary>
        private static bool ShouldShowOffline(ImageItem step)
        {
            var mode = step.SwimlaneMode;
            return (mode != SwimlaneMode.Online) && !step.IsDataSourceToOnlineSeededInitialStep();
        }

        /// <summary>
        /// Online is visible in every lane mode except Offline, but the data-source seeded initial
        /// step forces it on. For example, that step in an Offline lane is treated as online only,
        /// because ShouldShowOffline returns false for it.
        /// </summary>
        private static bool ShouldShowOnline(ImageItem step)
        {
            var mode = step.SwimlaneMode;
            return (mode != SwimlaneMode.Offline) || step.IsDataSourceToOnlineSeededInitialStep();
        }

        private WorkflowVariable GetOfflineScriptOutputOrNull(IVariableSpace variableSpace)
        {
            // The returned variable is a renamed clone, so the step's output carries
            // TargetVariableName rather than whatever name the script's return value had.
            if (string.IsNullOrEmpty(OfflineScript)) return null;
            WorkflowVariable out0 = (new FlowScriptExpression(OfflineScript)).TryGetReturnVariableOrNull(variableSpace);
            if (out0 != null) out0 = out0.CloneAndRename(this.TargetVariableName);
            return out0;
        }

        public IEnumerable<WorkflowProblem> FindProblems(ImageItem step, IVariableSpace variableSpace,
            IConnectorProvider connectorProvider, IEnvironment<IModule<Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components, HashSet<string> suitcaseVariableNames, bool isSubworkflow = false)
        {

            // Client message template problems come first and are reported regardless of swimlane
            // or connector state.
            foreach (WorkflowProblem problem in TemplateStringAnalysis.FindProblems(ClientMessage, variableSpace, modules, null, step, true))
            {
                yield return problem;
            }

            WorkflowVariable onlineVariable = null;
            if (ConfiguredForOnline && ShouldShowOnline(step))
            {
                // Unlike GetOutput, the check resolves the connector by id only, so a step
                // configured without an id always gets the not-found blocker here.
                IFlowConnector connector = ConnectorId != null
                    ? connectorProvider.GetConnectorByIdOrNull(ConnectorId.Value)
                    : null;

                if (connector == null)
                {
                    yield return WorkflowProblem.Blocker("Connector " + ConnectorInstanceName + " not found.",
                        step);
                    // Ending the sequence here skips the offline script checks and the
                    // online/offline comparison as well.
                    yield break;
                }

                /* Check CommandDefinition - The definition of the command */
                IFlowConnectorTask task = null;
                Exception ex = null;
                // The parse happens outside an iterator yield, so the exception is captured in a
                // variable and reported afterwards as a blocker.
                try
                {
                    task = connector.ParseTask(_commandElement.Elements().First());
                }
                catch (Exception e)
                {
                    ex = e;
                }

                if (ex != null)
                {
                    yield return WorkflowProblem.Blocker(ex.Message, step);
                } else if (task != null)
                 {
                    // Analysis fills the parameter template cache as a side effect; it is left
                    // unchanged when parsing fails.
                    CachedParameterTemplates =
                        task.GetParameterTemplates(variableSpace).ToList();
                    onlineVariable = task.GetOutputVariable(TargetVariableName, variableSpace);

                    if (!string.IsNullOrEmpty(TargetVariableName) && suitcaseVariableNames.Contains(TargetVariableName))
                    {
                        yield return WorkflowProblem.Blocker(@$"Assigning output variable to '{TargetVariableName}' is not allowed as it is set by a local data resource", step);
                    }

                    // Connector errors keep their severity: blocking errors become blockers and
                    // all others become warnings.
                    foreach (var error in task.FindErrors(variableSpace))
                    {
                        if (error.IsBlocker)
                            yield return WorkflowProblem.Blocker(error.Text, step);
                        else
                            yield return WorkflowProblem.Warning(error.Text, step);
                    }
                }
            }
           
            WorkflowVariable offlineVariable = null;
            // The offline script is checked only when it exists and the swimlane shows the offline
            // side.
            if (!string.IsNullOrEmpty(OfflineScript) && ShouldShowOffline(step))
            {
                var syntaxProblems = Enumerable.Empty<WorkflowProblem>();
                if (global::Engine.Scripting2.Parsing.ExpressionParser.Instance.TryParse(
                        OfflineScript,
                        out global::Engine.Scripting2.FlowExpression expression))
                {
                    // The problems are materialised into a list because the sequence is enumerated
                    // twice, once to yield them and once by Any.
                    syntaxProblems = expression.FindExpressionProblems(variableSpace, modules, step).ToList();
                }

                // First report expression syntax or context problems
                foreach (var problem in syntaxProblems)
                {
                    yield return problem;
                }

                // Then report script execution errors
                if (syntaxProblems.Any() == false)
                {
                    string offlineScriptError = null;
                    try
                    {
                        offlineVariable = GetOfflineScriptOutputOrNull(variableSpace);
                    }
                    catch (Exception e)
                    {
                        offlineScriptError = e.Message;
                    }

                    if (offlineScriptError != null)
                    {
                        yield return WorkflowProblem.Blocker(offlineScriptError, step);
                    }
                }
            }

            // The comparison needs both sides to have produced a variable. It blocks when one side
            // is complex and the other simple, or when both are complex with different contents.
            // Two simple variables are never compared.
            if (offlineVariable != null && onlineVariable != null)
            {
                bool simpleOfflineComplexOnline = ((offlineVariable is ComplexVariable) && (onlineVariable is SimpleVariable));
                bool complexOfflineSimpleOnline = ((offlineVariable is SimpleVariable) && (onlineVariable is ComplexVariable));
                bool unequalContents = (offlineVariable is ComplexVariable) && (onlineVariable is ComplexVariable) && (!WorkflowVariable.AreComplexContentsEqual(onlineVariable as ComplexVariable, offlineVariable as ComplexVariable));
                if (simpleOfflineComplexOnline || complexOfflineSimpleOnline || unequalContents)
                {
                    yield return WorkflowProblem.Blocker("Mismatch in output between online/offline", step);
                }
            }
        }

        public bool SearchForText(MachineTaskItem step, SearchCondition searchTerm, IConnectorProvider connectorProvider, out SearchMatch matchingText)
        {
            // Sources are tried in a fixed order and the first match wins: connector task content,
            // connector type and instance name, offline script, client message, then target
            // variable name.
            if (ConfiguredForOnline && ShouldShowOnline(step))
            {
                // Here the lookup falls back to the instance name when no id is set, which differs
                // from FindProblems.
                if ((ConnectorId.HasValue
                        ? connectorProvider.GetConnectorByIdOrNull(ConnectorId.Value)
                        : connectorProvider.GetConnectorByInstanceNameOrNull(ConnectorInstanceName)) is not null and var connector)
                {
                    // A failed parse or search is swallowed so that searching continues with the
                    // remaining fields.
                    try
                    {
                        if (connector.ParseTask(CommandElement.Elements().First()).TrySearch(searchTerm, out matchingText))
                            return true;
                    }
                    catch
                    {
                    }
                }

                if (WorkflowSearch.TryMatchString(ConnectorTypeName, searchTerm, out matchingText) ||
                    WorkflowSearch.TryMatchString(ConnectorInstanceName, searchTerm, out matchingText))
                    return true;
            }

            if (ShouldShowOffline(step))
            {
                if (WorkflowSearch.TryMatchString(this.OfflineScript ?? string.Empty, searchTerm, out matchingText))
                    return true;
            }

            if (DesignerWorkflowSearch.TryMatchString(ClientMessage, searchTerm, out matchingText))
            {
                return true;
            }

            if (WorkflowSearch.TryMatchString(this.TargetVariableName, searchTerm, true, out matchingText))
                return true;

            // Reset because each failed TryMatchString call along the way may have assigned the
            // out parameter.
            matchingText = null;
            return false;
        }


    }

    /// <summary>
    /// References a module asset by its Id; Name is not used in the checks below.
    /// </summary>
    [Serializable]
    public class ModuleUsageConfiguration
    {
        public string Name { get; set; }

        public Guid Id { get; set; }

        /// <summary>
        /// A found asset is checked on three independent conditions, so one step can receive up to
        /// three blockers at once; a missing asset gives just the single not-found blocker.
        /// </summary>
        public IEnumerable<WorkflowProblem> FindProblems(ImageItem item, IReadOnlyDictionary<Guid, Asset> assets)
        {
            if (assets.TryGetValue(Id, out var module))
            {
                if (module.LatestCommittedVersionId == null)
                {
                    yield return WorkflowProblem.Blocker("Module is not committed", item);
                }

                if (!module.IsModule)
                {
                    yield return WorkflowProblem.Blocker("The asset is not a module.", item);
                }

                if (module.HasErrors)
                {
                    yield return WorkflowProblem.Blocker("The module was committed with errors.", item);
                }
            }
            else
            {
                yield return WorkflowProblem.Blocker("Module not found.", item);
            }
        }
    }


    [Serializable]
    public class ScannerEventConfiguration
    {
    }


    /// <summary>
    /// Defines a script step whose script produces the output variable and may use modules brought
    /// in by its configured connector.
    /// </summary>
    [Serializable]
    public class ScriptTaskConfiguration : IStepConfiguration, IConnectorStepConfiguration
    {
        private string script;
        private string target;

        [NonSerialized] private WorkflowVariableCollection cachedOutputVariables;
        [NonSerialized] private WorkflowVariableCollection cachedRequiredVariables;
        [NonSerialized] private FlowProgram program;
        /// <summary>
        /// Names of the modules the parsed program uses, rebuilt or cleared on each FindProblems
        /// run and reset whenever the script changes.
        /// </summary>
        public HashSet<string> ModuleRefs { get; set; } = new();

        public string Script
        {
            get => script;
            // Changing the script invalidates everything derived from it: both variable caches,
            // the parsed program and the module references.
            set
            {
                script = value;
                CachedOutputVariables = null;
                CachedRequiredVariables = null;
                program = null;
                ModuleRefs = new();
            }
        }

        public string TargetVariableName
        {
            get => target;
            // Only the output cache depends on the target name, so the required-variable cache and
            // parsed program survive a rename.
            set
            {
                target = value;
                CachedOutputVariables = null;
            }
        }

        public string ConnectorInstanceName { get; set; } = "";
        public Guid? ConnectorId { get; set; }

        /// <summary>
        /// Script steps default to this connector type until another is set.
        /// </summary>
        public string ConnectorTypeName { get; set; } = "Http.Rest";

        [XmlIgnore]
        public WorkflowVariableCollection CachedOutputVariables
        {
            get => cachedOutputVariables;
            set => cachedOutputVariables = value;
        }

        [XmlIgnore]
        public WorkflowVariableCollection CachedRequiredVariables
        {
            get => cachedRequiredVariables;
            set => cachedRequiredVariables = value;
        }

        private Maybe<FlowProgram> EnsureParsed()
        {
            // A null script gives no program; any other script is parsed again on every call, and
            // the field is overwritten with the new result.
            if (this.Script == null) return Maybe.None;
            program = global::Engine.Scripting2.Parsing.ExpressionParser.Instance.ParseProgram(Script);
            return program;
        }

        public IEnumerable<WorkflowProblem> FindProblems(ImageItem step, IVariableSpace variableSpace,
            IConnectorProvider connectorProvider, IEnvironment<IModule<Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components, HashSet<string> suitcaseVariableNames, bool isSubworkflow = false)
        {
            // The name check runs with the false flag passed to IsValidVariableName; it adds a
            // blocker, but the checks below still run.
            if (!WorkflowVariable.IsValidVariableName(this.TargetVariableName, false))
            {
                yield return WorkflowProblem.Blocker("Variable name is not valid", step);
            }

            if (!string.IsNullOrEmpty(this.TargetVariableName) && suitcaseVariableNames.Contains(this.TargetVariableName))
            {
                yield return WorkflowProblem.Blocker(@$"Assigning output variable to '{TargetVariableName}' is not allowed as it is set by a local data resource", step);
            }

            bool allowFileSystem = false;

            // The connector species changes how the script is checked. A FileSystem connector
            // allows file-system access, and an SFTP connector extends the module environment used
            // below with an SFTP module. The extension applies only to this call's modules value.
            if (ConnectorId is not null)
            {
                var connector = connectorProvider.Configurations.FirstOrDefault(c => c.ConnectorId == ConnectorId);
                if (connector == null)
                {
                    // A missing connector is reported, but the script is still analysed with the
                    // default permissions.
                    yield return WorkflowProblem.Blocker("Connector not found.",
                        step);
                }
                else if (connector.Species == "FileSystem")
                {
                    allowFileSystem = true;
                }
                else if (connector.Species == "SFTP")
                {
                    modules = modules.Extend("SFTP", new global::Connector.EdgeService.EngineScripting.Sftp.SftpModule(Globals.Instance.ModuleContext).Module);
                } 
            }

            if (this.EnsureParsed().TryGetValue(out var program))
            {
                // Module usage is recorded only for steps bound to a connector; without one the
                // set is emptied.
                if (this.ConnectorId is not null)
                {
                    this.ModuleRefs = program.GetUsedModules(modules.KnownNames()).ToHashSet();
                }
                else
                {
                    this.ModuleRefs.Clear();
                }

                // The program's problems are checked with the caller's modules merged in,
                // including any SFTP extension added above.
                foreach (var problem in program.FindProgramProblems(variableSpace,
                             mod => mod.Extend(modules),
                             allowFileSystem: allowFileSystem,
                             step: step))
                {
                    yield return problem;
                }
            }
            else
            {
                this.ModuleRefs.Clear();
            }
        }

        public WorkflowVariableCollection GetOutput(ImageItem step, IVariableSpace variableSpace, IConnectorProvider connectorProvider, IEnvironment<IModule<Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components)
        {
            if (this.EnsureParsed().TryGetValue(out var program))
            {
                // Required variables are the program's distinct identifiers that exist in the
                // variable space; identifiers naming anything else are dropped.
                CachedRequiredVariables = new WorkflowVariableCollection(
                    program.AllIdentifiers().Distinct().Where(variableSpace.ContainsVariable)
                        .Select(variableSpace.GetVariable));

                // Uses the caller's modules as given; the connector-based extension applied in
                // FindProblems is not part of this evaluation.
                var result = program.TryGetReturnValueOrNull(variableSpace, modules, true);
                // Output requires both a return value and a valid target name; otherwise the
                // output cache keeps its previous value and an empty collection is returned.
                if (result is not null && WorkflowVariable.IsValidName(this.TargetVariableName))
                {
                    return CachedOutputVariables =
                        new WorkflowVariableCollection(result.CloneAndRename(this.TargetVariableName));
                }
            }

            return WorkflowVariableCollection.Empty();
        }

        public bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            // The script is matched first, then the target name; the first hit ends the search.
            if (DesignerWorkflowSearch.TryMatchScript(this.Script ?? string.Empty, searchTerm, out matchingText) ||
                WorkflowSearch.TryMatchString(this.TargetVariableName, searchTerm, true, out matchingText))
                return true;

            matchingText = null;
            return false;
        }
    }
}
