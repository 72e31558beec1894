/*
 * Rewrites serialized workflow data so that it fits a target application package or a new set of
 * version identifiers. The EnvironmentRemap overloads deserialize containers into canvas items and
 * swimlanes and pass them to EnvironmentRemapCore. That method first lets the user map connector
 * steps and then replace swimlane roles the package lacks, and the containers are serialized again
 * afterwards. RemappingFunc instead swaps old version identifiers for new ones in suitcase,
 * terminate and subworkflow steps and in dependency lists. Dialogs run through
 * ProgressService.Executer, and the connector step waits on a semaphore until its dialog has
 * finished.
 */
namespace ElbeRix.Flow.Designer.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using ElbeRix.Flow.Communication.DC;
    using ElbeRix.Flow.Communication.DC.Administration;
    using ElbeRix.Flow.Communication.DC.MenuConfiguration;
    using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
    using Canvas;
    using Canvas.CanvasProviders;
    using Canvas.Items;
    using Canvas.Swimlanes;
    using Canvas.Swimlanes.Phases;
    using CanvasItems;
    using Elberix.Flow.Studio.Common;
    using ElbeRix.Flow.Connector.Designer;
    using ElbeRix.Flow.Designer.Data;
    using ElbeRix.Flow.Designer.DataContainers;
    using ElbeRix.Flow.Designer.Forms;
    using ElbeRix.Flow.Designer.Forms.ConnectorsMapping;
    using ElbeRix.Flow.Designer.Model.Nodes;
    using ElbeRix.Flow.Designer.Presenter;
    using ElbeRix.Flow.Designer.Presenter.ApplicationPackage;
    using ElbeRix.Flow.Designer.Presenter.Helpers;
    using ElbeRix.Framework.Util;

    /// <summary>
    /// Holds the presenter, the role, package and progress services and the package presenter that
    /// the remapping steps use; it keeps no other state between calls.
    /// </summary>
    public class RemappingService
    {
        public RemappingService(CoreOperationBasePresenter presenter, RolesService userRolesService, ApplicationPackageService applicationPackageService, IProgressService progressService, ApplicationPackageConfigurationPresenter applicationPackagePresenter)
        {
            this.Presenter = presenter;
            this.UserRolesService = userRolesService;
            this.ApplicationPackageService = applicationPackageService;
            this.ProgressService = progressService;
            this.ApplicationPackagePresenter = applicationPackagePresenter;
        }

        public CoreOperationBasePresenter Presenter { get; }

        public RolesService UserRolesService { get; }

        public ApplicationPackageService ApplicationPackageService { get; }

        public IProgressService ProgressService { get; }

        public ApplicationPackageConfigurationPresenter ApplicationPackagePresenter { get; private set; }

        /// <summary>
        /// Runs the full package remap and keeps only the serialized workflow, dropping the
        /// connector mapping result.
        /// </summary>
        public async Task<string> SingleServerObjectEnvironmentRemap(string data, Guid applicationPackageIdentifier)
        {
            return (await this.EnvironmentRemap(data, applicationPackageIdentifier)).WorkflowContainerData;
        }

        /// <summary>
        /// Remaps the latest version of a tree node in place: it loads that version's data, remaps
        /// it for the package and saves it back. Failures are shown in a message box and not
        /// rethrown, so the returned task completes either way.
        /// </summary>
        public async Task RemapComponents(ServerObjectTreeNode nodeToMove, Guid applicationPackageId)
        {
            try
            {
                var version = this.Presenter.GetLatestVersionOrNull(nodeToMove.Identifier);
                // Without a version there is nothing to remap, so the user is told and nothing is
                // saved.
                if (version == null)
                {
                    MessageBox.Show("Can not find version for object", "Connectors mapping error", MessageBoxButtons.OK);
                    return;
                }

                var data = await this.Presenter.GetVersionDataAsync(version.VersionIdentifier);

                var remappedData = (await this.EnvironmentRemap(data, applicationPackageId))?.WorkflowContainerData;

                // The version identifier and both dependency lists are passed back unchanged, so
                // only the content of the version is replaced.
                await this.Presenter.SaveVersionContentAsync(nodeToMove.Identifier, version.VersionIdentifier, remappedData, version.VersionDependencies, version.DirectDependenciesOrNull, true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Connectors mapping error", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// The container that is serialized at the end is the same one the items and swimlanes were
        /// read from, and it is serialized only after the remap has run on them.
        /// </summary>
        public async Task<EnvironmentRemapResult> EnvironmentRemap(string data, Guid applicationPackageId)
        {
            try
            {
                var container = ModelSerializer.DeserializeContainer(data);
                var items = ModelSerializer.DeserializeItems(container);
                var swimlanes = ModelSerializer.DeserializeSwimlanes(container);

                var connectorMappingsResult = await this.EnvironmentRemapCore(items, swimlanes, applicationPackageId);

                var serializedData = ModelSerializer.SerializeContainer(container);

                return new EnvironmentRemapResult()
                {
                    WorkflowContainerData = serializedData,
                    ConnectorMappingsResult = connectorMappingsResult
                };
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Pools the items and swimlanes of every container, so the user sees one connector dialog
        /// and one roles dialog for the whole set. Guid.Empty is passed as the package id, and the
        /// connector mapping result is dropped.
        /// </summary>
        public async Task<IEnumerable<string>> EnvironmentRemap(IEnumerable<string> datas)
        {
            try
            {
                var containers = datas.Select(ModelSerializer.DeserializeContainer).ToList();
                // Not materialized, so items are only deserialized when MapConnectors enumerates
                // them, and only if a provider with configurations exists.
                var items = containers.SelectMany(ModelSerializer.DeserializeItems);
                var swimlanes = containers.SelectMany(ModelSerializer.DeserializeSwimlanes).ToList();

                await this.EnvironmentRemapCore(items, swimlanes, Guid.Empty);

                // Lazy: each container is serialized when the caller enumerates the result, in the
                // same order as the input strings.
                return containers.Select(ModelSerializer.SerializeContainer);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Connectors are mapped before roles, so a failure in the connector step ends the call
        /// before any roles dialog appears. The returned dictionary is the connector mapping
        /// result.
        /// </summary>
        public async Task<Dictionary<string, string>> EnvironmentRemapCore(IEnumerable<CanvasItem> items, List<Swimlane> swimlanes, Guid applicationPackageId)
        {
            try
            {
                var result = await this.MapConnectors(items, applicationPackageId);
                await this.MapRoles(swimlanes, applicationPackageId);

                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Builds new version data from an exported workflow by replacing every old version
        /// reference that has a mapping. Items are remapped in place and then serialized with the
        /// original header, swimlanes and phases.
        /// </summary>
        public SharedFlowServerVersionData RemappingFunc(List<IdentifierMapping> mappings, ExportInformation exportInformation, Guid currentVersionId)
        {
            var container = ModelSerializer.DeserializeContainer(exportInformation.WorkflowData);

            var header = ModelSerializer.GetHeaderFromContainer(container);
            var items = ModelSerializer.DeserializeItems(container).ToList();
            var swimlanes = ModelSerializer.DeserializeSwimlanes(container);
            var phases = ModelSerializer.DeserializeSwimLanePhases(container);

            // Items outside a swimlane take the canvas default: machine workflows machine, every
            // other type online.
            var canvasProvider = new OffscreenCanvasProvider(swimlanes, items, null, header.Properties.Type == ServerObjectType.MachineWorkflow ? SwimlaneMode.Machine : SwimlaneMode.Online);
            this.RemapItems(mappings, items, canvasProvider);

            // Each old dependency is looked up by OldVersion, and dependencies without a mapping
            // are dropped while order is kept. For example, dependencies [A, B] with only A mapped
            // to A2 give [A2].
            var dependencies = exportInformation.VersionDependencies.Select(depVer => mappings.FirstOrDefault(m => m.OldVersion == depVer)).Where(m => m != null).Select(m => m.NewVersion).ToList();
            // A null list of direct dependencies stays null rather than becoming empty.
            var directDependencies = exportInformation.DirectDependenciesOrNull?.Select(depVer => mappings.FirstOrDefault(m => m.OldVersion == depVer)).Where(m => m != null).Select(m => m.NewVersion).ToList();

            return new SharedFlowServerVersionData()
            {
                Data = ModelSerializer.SerializeCore(items, header, swimlanes, phases),
                VersionDependencies = dependencies,
                DirectDependenciesOrNull = directDependencies,
                VersionIdentifier = currentVersionId
            };
        }

        /// <summary>
        /// Replaces version references in place. The first mapping whose OldVersion matches is
        /// used, and items without a Configuration or without a match keep their values.
        /// </summary>
        private void RemapItems(List<IdentifierMapping> mappings, List<CanvasItem> items, OffscreenCanvasProvider offscreenCanvasProvider)
        {
            // Items know their canvas provider at this point so we need to update the canvas provider so the remapped suitcases can update their swimlanes/phase references.
            foreach (var canvasItem in items)
            {
                canvasItem.SetCanvasProvider(offscreenCanvasProvider);
            }

            foreach (var suitcase in items.OfType<SuitcaseItem>().Where(i => i.Configuration != null))
            {
                var mapping = mappings.FirstOrDefault(m => m.OldVersion == suitcase.Configuration.VersionIdentifier);
                if (mapping != null)
                {
                    suitcase.Configuration.VersionIdentifier = mapping.NewVersion;
                }
            }

            foreach (var terminateStep in items.OfType<TerminateTaskItem>().Where(i => i.Configuration != null))
            {
                var workflowMapping = mappings.FirstOrDefault(m => m.OldVersion == terminateStep.Configuration.LinkedVersionIdentifier);
                if (workflowMapping != null)
                {
                    terminateStep.Configuration.LinkedVersionIdentifier = workflowMapping.NewVersion;
                    // A terminate step links to a workflow as well as a version, so both the new
                    // version and the new object identifier are written.
                    terminateStep.Configuration.LinkedWorkflowIdentifier = workflowMapping.NewObject;
                }
            }

            foreach (var subworkflow in items.OfType<SubworkflowItem>().Where(i => i.Configuration != null))
            {
                // Each subworkflow gets its own provider built from a copy of the parent's
                // swimlanes and its own SwimlaneMode, and its items are remapped recursively, so
                // nesting of any depth is handled.
                var subOffscreenCanvasProvider = new OffscreenCanvasProvider(offscreenCanvasProvider.Swimlanes.ToList(), subworkflow.Configuration.Items, subworkflow.SwimlaneMode, null);
                this.RemapItems(mappings, subworkflow.Configuration.Items, subOffscreenCanvasProvider);
            }
        }

        /// <summary>
        /// Loads the menu configuration on the thread pool and returns without saving when there is
        /// no session or no menu. It then compares the menu's role names with the role paths
        /// available to the package and offers a remap dialog for the missing ones.
        /// </summary>
        public async Task MapRoles(Guid menuId, Guid applicationPackageId)
        {
            var menu = await Task.Run(() => this.Presenter.AdminSession?.MenuConfigurationSession?.GetMenuConfiguration(menuId));

            if (menu == null)
            {
                return;
            }

            var menuRoles = menu.RoleNames;
            // Role trees from all shared role domains of the package are merged into one list
            // before flattening.
            var roleTrees = (await this.UserRolesService.GetSharedRoleDomainsForMenu(applicationPackageId))
                .SelectMany(x => x.RoleTrees).ToList();

            var roles = this.GetFlattenRoles(roleTrees);

            // Except also removes duplicates: menu roles [A, B, A] with available paths [B] give
            // [A].
            var absentRoles = menuRoles.Except(roles.Select(r => r.Path))?.ToList();
            if (absentRoles.Any())
            {
                // The dialog is shown through the progress service's executer, which is also the
                // dialog's owner window.
                this.ProgressService.Executer.Invoke((Action)(() =>
                {
                    try
                    {
                        using (var remapRolesForm = new RemapRolesForm())
                        {
                            remapRolesForm.Bind(absentRoles, roles.Select(r => r.Path));
                            if (remapRolesForm.ShowDialog(this.ProgressService.Executer) == DialogResult.OK)
                            {
                                // Remap receives both the menu and its role list, and it only runs
                                // when the user confirms with OK.
                                remapRolesForm.Remap(menu, menuRoles);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Exception($"Roles mapping excpetion: {ex.Message}");
                    }
                }));
            }

            // The menu is saved whether or not the dialog ran or changed anything.
            await Task.Run(() => this.Presenter?.AdminSession?.MenuConfigurationSession.SaveConfiguration(menu));
        }

        /// <summary>
        /// Same check as the menu overload but for swimlanes: the roles used by all swimlanes are
        /// compared with the role paths of the package's shared role trees.
        /// </summary>
        private async Task MapRoles(List<Swimlane> swimlanes, Guid applicationPackageId)
        {
            var roleTrees = await this.UserRolesService.GetSharedRoleTreesByApplicationPackage(applicationPackageId);

            var roles = this.GetFlattenRoles(roleTrees);

            // Roles of all swimlanes are pooled and deduplicated by Except: swimlanes with [A, C]
            // and [C] against available [A] give [C].
            var absentRoles = swimlanes?.SelectMany(s => s.Roles)?.Except(roles.Select(r => r.Path))?.ToList();
            if (absentRoles.Any())
            {
                this.ProgressService.Executer.Invoke((Action)(() =>
                {
                    try
                    {
                        using (var remapRolesForm = new RemapRolesForm())
                        {
                            remapRolesForm.Bind(absentRoles, roles.Select(r => r.Path));
                            if (remapRolesForm.ShowDialog(this.ProgressService.Executer) == DialogResult.OK)
                            {
                                remapRolesForm.Remap(swimlanes);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Exception($"Roles mapping excpetion: {ex.Message}");
                    }
                }));
            }
        }

        /// <summary>
        /// Takes the roles of all trees and passes them through SelectLeafs with Children as the
        /// child selector. The paths of the result are what the role checks compare against.
        /// </summary>
        private List<SharedRole> GetFlattenRoles(List<SharedRoleTree> roleTrees)
        {
            return roleTrees.SelectMany(t => t.Roles).SelectLeafs(r => r.Children).ToList();
        }

        private SharedDesignerServerInfo GetServerInfo()
        {
            // Runs the server call on the thread pool and blocks the caller until the result
            // arrives.
            var serverInfo = Task.Run(() => this.Presenter.AdminSession.WorkflowAdminSession.GetServerInformation()).Result;
            return serverInfo;
        }

        /// <summary>
        /// Asks the user to map connector steps to the package's connector configurations. It
        /// returns an empty dictionary when there is no provider, no configurations or the dialog
        /// is skipped, and it wraps every failure in one exception.
        /// </summary>
        private async Task<Dictionary<string, string>> MapConnectors(IEnumerable<CanvasItem> items, Guid applicationPackageId)
        {
            try
            {
                var connectorProvider = this.ApplicationPackageService.GetConnectorProvider(applicationPackageId);

                if (connectorProvider == null)
                {
                    return new Dictionary<string, string>();
                }

                // Missing connectors are fetched before Configurations is read, so the checks
                // below see the provider's completed list.
                await connectorProvider.GetMissingConnectorsAsync();

                var configurations = connectorProvider.Configurations;

                if (configurations == null)
                {
                    return new Dictionary<string, string>();
                }

                if (!configurations.Any())
                {
                    return new Dictionary<string, string>();
                }

                // Only items directly in the enumerable are considered, namely image items whose
                // Tag carries a connector step configuration.
                var tasks = items.OfType<ImageItem>()
                    .Where(i => i.Tag is IConnectorStepConfiguration)
                    .ToList();

                var result = new Dictionary<string, string>();
                Exception mappingError = null;

                // Starts at zero, so WaitAsync below returns only after exactly one Release,
                // coming either from the dialog's finally block or from the else branch.
                var resetEvent = new SemaphoreSlim(0);

                if (tasks.Any())
                {
                    // An async lambda cast to Action runs as async void and hands control back at
                    // its first await, before the form closes. The semaphore is what makes this
                    // method wait for the dialog's outcome.
                    this.ProgressService.Executer.Invoke((Action)(async () =>
                    {
                        try
                        {
                            using (var connectorsMappingForm = await ConnectorsMappingFormFactory.GetWorkflowConnectorsMappingForm(tasks, connectorProvider))
                            {
                                // The cancel button reads Skip: declining leaves the result empty
                                // and the remap goes on without connector changes.
                                connectorsMappingForm.SetCancelText("Skip");

                                if (connectorsMappingForm.ShowDialog(this.ProgressService.Executer) == DialogResult.OK)
                                {
                                    result = connectorsMappingForm.ApplyMappings();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Kept and thrown after the wait below, so it reaches the surrounding
                            // catch of this method instead of the UI thread.
                            mappingError = new Exception("Connectors mapping failed: " + ex.Message);
                        }
                        finally
                        {
                            resetEvent.Release();
                        }
                    }));
                }
                else
                {
                    // With no connector steps there is no dialog, so the semaphore is released at
                    // once to let the wait finish.
                    resetEvent.Release();
                }

                await resetEvent.WaitAsync();

                if (mappingError != null)
                {
                    throw mappingError;
                }

                return result;
            }
            catch (Exception ex)
            {
                // Errors from the dialog, kept in mappingError, reach this point as well, so
                // callers always get this message with the cause as inner exception.
                throw new Exception("An error occured while mapping connectors.", ex);
            }
        }

        /// <summary>
        /// Lazily walks items depth-first. For a subworkflow it first yields the machine tasks
        /// found among its AllCanvasItems at any nesting depth, and it then yields the item itself
        /// if that item is a machine task.
        /// </summary>
        private static IEnumerable<MachineTaskItem> GetAllMachineTaskItems(IEnumerable<ImageItem> items)
        {
            foreach (var imageItem in items)
            {
                if (imageItem is SubworkflowItem subWorkflowStepItem)
                {
                    foreach (var machineTaskItem in GetAllMachineTaskItems(subWorkflowStepItem.AllCanvasItems.OfType<ImageItem>()))
                    {
                        yield return machineTaskItem;
                    }
                }

                if (imageItem is MachineTaskItem machineTaskStepItem)
                {
                    yield return machineTaskStepItem;
                }
            }
        }

    }
}
