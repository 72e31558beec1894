/*
 * Packages a compiled workflow and publishes it through the presenter, and can first compile a
 * saved version that is not open in any editor. Publish packs the workflow and connector tasks
 * with the client context, takes the application package id from the version's server object, and
 * builds a SharedDesignerWorkflowHeader from the compilation result and the workflow header. That
 * header and the packages go to presenter.PublishAsync, wrapped in the progress service.
 * CompileAndPublishUnopenVersion loads and deserializes the version's content, attaches its items
 * to an offscreen canvas and compiles from the initial step. It then works out lane, role and
 * suitcase details and passes them to Publish.
 */
using ElbeRix.Flow.Designer.Compilation;
using ElbeRix.Flow.Designer.Data;
using ElbeRix.Flow.Designer.Dependency;
using ElbeRix.Flow.Designer.Interfaces;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Engine.Scripting;
using ElbeRix.Framework.Serialization;
using Elberix.Flow.Studio.Common;
using ElbeRix.Flow.Client;
using ElbeRix.Flow.Designer.CodeEditor;
using ElbeRix.Flow.Designer;
using ElbeRix.Flow.Designer.Canvas.CanvasProviders;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Flow.Designer.CanvasItems;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.Helpers
{
public class PublishHelper : BaseHelper, IPublishService
    {
        private readonly IApplicationPackageService applicationPackageService;
        private readonly IDependencyCalculator dependencyCalculator;

        /// <summary>
        /// The progress service and presenter go to the base class; the methods below reach them
        /// through its progressService and presenter members.
        /// </summary>
        public PublishHelper(
            IApplicationPackageService applicationPackageService,
            IProgressService progressService,
            CoreOperationBasePresenter presenter) : base(progressService, presenter)
        {

            this.applicationPackageService = applicationPackageService;
            this.dependencyCalculator = new DependencyCalculator(presenter, new WorkflowSerializerWrapper(), new CanvasItemDependencyCalculator());

        }

        /// <summary>
        /// Returns whatever PublishAsync reports; the packing and header building run before any
        /// progress is shown.
        /// </summary>
        public async Task<bool> Publish(
            Guid objectIdentifier,
            Guid versionIdentifier,
            WorkflowCompilationResult result,
            List<string> rolesWhichCanStartWorkflow,
            bool hasSwimlanes,
            bool canBeStartedIndependently,
            List<Guid> suitcaseVersionIdentifiers,
            bool startsInOfflineLane,
            bool startsInMachineLane,
            WorkflowHeader workflowHeader,
            bool reloadServerObjects)
        {

            var context = presenter.ClientContext;
            string workflowPackage = context.PackAndWrite(result.Workflow);
            string connectorTasksPackage = context.PackAndWrite(result.ConnectorTasks);

            // Stays Guid.Empty when the presenter has no server object for the version, so the
            // header then carries an empty package id.
            Guid applicationPackageId = Guid.Empty;
            var versionToPublish = presenter.GetServerObjectFromVersionIdentifier(versionIdentifier);
            if (versionToPublish != null)
            {
                applicationPackageId = versionToPublish.ApplicationPackageId;
            }

            // Start parameters and output variables are reduced to variable schemas. The seed
            // workflow version falls back to Guid.Empty when the compiler produced none.
            var header = new SharedDesignerWorkflowHeader(
                objectIdentifier,
                versionIdentifier,
                result.SeedWorkflowVersion ?? Guid.Empty,
                result.SeedKeyName,
                rolesWhichCanStartWorkflow,
                hasSwimlanes,
                canBeStartedIndependently,
                suitcaseVersionIdentifiers,
                startsInOfflineLane,
                startsInMachineLane,
                result.Workflow.WorkflowName,
                VariableSchema.Create(workflowHeader.StartParameters.WorkflowVariableCollection), // Ignore locality of the parameter (not for publish now)
                VariableSchema.Create(workflowHeader.OutputVariableCollection.WorkflowVariableCollection), // Ignore locality of the variable (not for publish now)
                workflowHeader.PredefinedWorkflowInput,
                workflowHeader.WorkflowOutputType,
                workflowHeader.UseSQLiteTables,
                applicationPackageId,
                result.RunTimeConnectorInstances.GetInstances(),
                result.SeedConnectorInstances.GetInstances());

            return await progressService.ExecuteWithProgress(
                presenter.PublishAsync(header, workflowPackage, connectorTasksPackage, reloadServerObjects));
        }

        /// <summary>
        /// Compiles a version that no editor has open, from its saved content, and publishes it
        /// like the editor does. False when the content does not compile or the publish fails.
        /// </summary>
        public async Task<bool> CompileAndPublishUnopenVersion(Guid objectIdentifier, Guid versionIdentifier, bool doPublish = true, bool reloadServerObjects = true)
        {
            // The saved content is fetched under progress and deserialized once; the header, lanes
            // and items all come from the same container.
            var data = await progressService.ExecuteWithProgress(presenter.GetVersionDataAsync(versionIdentifier));
            var container = ModelSerializer.DeserializeContainer(data);
            var workflowHeader = ModelSerializer.GetHeaderFromContainer(container);
            var swimlanes = ModelSerializer.DeserializeSwimlanes(container);
            // Materialized because the items are enumerated several times below: canvas binding,
            // initial step lookup and suitcase collection.
            var items = ModelSerializer.DeserializeItems(container).ToList();

            // The items get an offscreen canvas, as in the editor; machine workflows keep their
            // lanes hidden.
            var canvasProvider = new OffscreenCanvasProvider(swimlanes, items, null, workflowHeader.Properties.Type == ServerObjectType.MachineWorkflowType ? SwimlaneMode.Machine : SwimlaneMode.Online);
            // Each item must have its canvas provider before compiling, as it would in the editor.
            items.ForEach(i => i.SetCanvasProvider(canvasProvider));

            var initialStep = items.OfType<InitialStepItem>().FirstOrDefault();
            // Without an initial step there is no entry point, so the method reports failure
            // without compiling.
            if (initialStep == null)
            {
                return false;
            }

            WorkflowCompilationResult result;
            try
            {
                // Any exception from compilation becomes a false result instead of propagating.
                // Missing public variables become an empty sequence.
                result = WorkflowCompiler.CompileForRuntime(objectIdentifier, versionIdentifier, initialStep, new WorkflowItemsProvider(),
                    workflowHeader.PublicVariables ?? Enumerable.Empty<WorkflowConfiguration.PublicVariableDefinition>(), workflowHeader.OutputVariableNames);
            }
            catch (Exception)
            {
                return false;
            }

            // With doPublish false the method only checks that the version compiles.
            if (!doPublish)
            {
                return true;
            }

            // The lane of the initial step decides who can start the workflow and where it starts.
            var startLane = initialStep.ParentSwimlane;
            var type = workflowHeader.Properties.Type;
            // Only top-level types count; for example, a Fragment or ReusableWorkflow gives false,
            // while any type not in this list gives true.
            var canBeStartedIndependently = type != ServerObjectType.Fragment && type != ServerObjectType.SubWorkflow && type != ServerObjectType.GeneralSubworkflow
                                            && type != ServerObjectType.ReusableWorkflow && type != ServerObjectType.ReusableMachineWorkflow;

            // Without a lane on the initial step, the roles list is empty and both lane flags are
            // false. Suitcase versions are taken only from configured suitcases with a non-empty
            // version, without duplicates.
            return await Publish(objectIdentifier,
                versionIdentifier,
                result,
                startLane?.Roles?.ToList() ?? new List<string>(),
                swimlanes.Any(),
                canBeStartedIndependently,
                items.OfType<SuitcaseItem>().Where(i => i.Configuration != null && i.Configuration.VersionIdentifier != Guid.Empty).Select(i => i.Configuration.VersionIdentifier).Distinct().ToList(),
                startLane?.IsOfflineSwimlane() ?? false,
                startLane?.IsMachineSwimlane() ?? false,
                workflowHeader,
                reloadServerObjects);
        }

    }
}
