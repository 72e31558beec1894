/*
 * Carries what publishing needs to know about one workflow version. It is filled either property
 * by property after the parameterless constructor, or all at once through the full constructor,
 * which copies each argument without checks. The lists start empty from their initializers, but
 * the full constructor runs after them and assigns its arguments as given.
 * CanBeStartedWithoutParameters reads StartParametersSchema on each access: blank or whitespace
 * gives true without parsing; otherwise XElement.Parse runs, so "<x/>" gives true, "<x><y/></x>"
 * gives false, and text that is not well-formed XML throws.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ElbeRix.Flow.Communication.DC.WorkflowAdministration
{

    /// <summary>
    /// Names a workflow version for publishing: the object (Identity) and the version, with what
    /// the server needs to know to list and start it.
    /// </summary>
    [Serializable]
    public class SharedDesignerWorkflowHeader
    {
        /// <summary>
        /// Leaves the four lists empty, the Guids as Guid.Empty, the strings and the input and
        /// output kinds null, and every flag false.
        /// </summary>
        public SharedDesignerWorkflowHeader()
        {
        }

        /// <summary>
        /// Four Guid and five bool parameters sit side by side, so swapping two of them still
        /// compiles but stores each value under the wrong property.
        /// </summary>
        public SharedDesignerWorkflowHeader(Guid identity, Guid version, Guid seedWorkflowVersion, string seedKeyName,
            List<string> rolesWhichCanStartWorkflow, bool hasSwimlanes, bool canBeStartedIndependently,
            List<Guid> suitcaseVersionIdentifiers, bool startsInOfflineLane, bool startsInMachineLane, string workflowName,
            string startParametersSchema, string outputVariablesSchema, SharedPredefinedWorkflowInput predefinedWorkflowInput,
            SharedWorkflowOutputType workflowOutputType, bool useSQLiteTables, Guid applicationPackageId,
            List<SharedConnectorInstance> runTimeConnectorInstances, List<SharedConnectorInstance> seedConnectorInstances)
        {
            // These assignments replace the initializers' empty lists, so a null list argument
            // leaves that property null.
            Identity = identity;
            Version = version;
            SeedWorkflowVersion = seedWorkflowVersion;
            SeedKeyName = seedKeyName;
            RolesWhichCanStartWorkflow = rolesWhichCanStartWorkflow;
            HasSwimlanes = hasSwimlanes;
            CanBeStartedIndependently = canBeStartedIndependently;
            SuitcaseVersionIdentifiers = suitcaseVersionIdentifiers;
            StartsInOfflineLane = startsInOfflineLane;
            StartsInMachineLane = startsInMachineLane;
            WorkflowName = workflowName;
            // An unparsable schema is accepted here and only makes CanBeStartedWithoutParameters
            // throw when it is read.
            StartParametersSchema = startParametersSchema;
            OutputVariablesSchema = outputVariablesSchema;
            PredefinedWorkflowInput = predefinedWorkflowInput;
            WorkflowOutputType = workflowOutputType;
            UseSQLiteTables = useSQLiteTables;
            ApplicationPackageId = applicationPackageId;
            RunTimeConnectorInstances = runTimeConnectorInstances;
            SeedConnectorInstances = seedConnectorInstances;
        }

        public Guid Identity { get; set; }

        public Guid Version { get; set; }

        public Guid SeedWorkflowVersion { get; set; }

        public string SeedKeyName { get; set; }

        public List<string> RolesWhichCanStartWorkflow { get; set; } = new List<string>();

        public bool HasSwimlanes { get; set; }

        public bool CanBeStartedIndependently { get; set; }

        public List<Guid> SuitcaseVersionIdentifiers { get; set; } = new List<Guid>();

        public bool StartsInOfflineLane { get; set; }

        public bool StartsInMachineLane { get; set; }

        public string WorkflowName { get; set; }

        /// <summary>
        /// The start parameters as a variable schema (an XML list of variables).
        /// </summary>
        public string StartParametersSchema { get; set; }

        /// <summary>
        /// The output variables as a variable schema (an XML list of variables).
        /// </summary>
        public string OutputVariablesSchema { get; set; }

        public SharedPredefinedWorkflowInput PredefinedWorkflowInput { get; set; }

        public SharedWorkflowOutputType WorkflowOutputType { get; set; }

        public bool UseSQLiteTables { get; set; }

        public Guid ApplicationPackageId { get; set; }

        public List<SharedConnectorInstance> RunTimeConnectorInstances { get; set; } = new List<SharedConnectorInstance>();

        public List<SharedConnectorInstance> SeedConnectorInstances { get; set; } = new List<SharedConnectorInstance>();

        /// <summary>
        /// True when the workflow takes no start parameters.
        /// </summary>
        public bool CanBeStartedWithoutParameters =>
            string.IsNullOrWhiteSpace(StartParametersSchema) || !XElement.Parse(StartParametersSchema).HasElements;
    }
}
