/*
 * Runs the designer's subscription, import, export and duplicate commands, wrapping presenter
 * calls in the progress service and reporting results in message boxes. The constructor creates
 * one application-package presenter and hands it to the roles, package and remapping services, so
 * all of them share it. The remapping service's delegates are then passed into the presenter's
 * import and duplicate calls. Import picks its handler from the file extension. Single-object,
 * menu and package exports write to a GUID-named file under a default folder when one is
 * configured and return that path; otherwise they ask the user for a file and return null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows.Forms;
using Aga.Controls.Tree;
using ElbeRix.Framework.DependencyInjection;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.Controls.WorkflowModel;
using ElbeRix.Flow.Designer.Forms;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Designer.Presenter.ApplicationPackage;
using ElbeRix.Flow.Designer.Presenter.Helpers;
using ElbeRix.Flow.Designer.Services;
using ElbeRix.Flow.Designer.Services.ApplicationPackage;
using Elberix.Flow.Studio.Common;
using ElbeRix.Framework.Util;
using ElbeRix.Coding.FeatureFlags;
using ElbeRix.Flow.Communication.DC.MenuConfiguration;

namespace ElbeRix.Flow.Designer.Helpers
{
    public sealed class ExportImportHelper : BaseHelper, IDisposable
    {
        /// <summary>
        /// When non-null, the single-object, menu and package exports skip their save dialogs and
        /// write to a new file named by a GUID in "N" format under this folder. It is also passed
        /// to the import file picker.
        /// </summary>
        private readonly string defaultExportPath;
        private readonly RolesService userRolesService;
        private ApplicationPackageConfigurationPresenter ApplicationPackagePresenter { get; }
        public ApplicationPackageImportService ApplicationPackageImportService { get; }
        public ApplicationPackageService ApplicationPackageService { get; }
        public RemappingService RemappingService { get; }

        /// <summary>
        /// The order of steps matters. The application-package presenter must exist before the
        /// roles and package services that take it, and RemappingService needs both of those
        /// already built. It uses presenter and progressService as the base constructor set them.
        /// Feature flags are read once, here, for the package service.
        /// </summary>
        public ExportImportHelper(IProgressService progressService, CoreOperationBasePresenter presenter, string defaultExportPath = null) : base(progressService, presenter)
        {
            this.defaultExportPath = defaultExportPath;
            ApplicationPackagePresenter = new ApplicationPackageConfigurationPresenter();
            userRolesService = new RolesService(progressService, ApplicationPackagePresenter);
            ApplicationPackageImportService = new ApplicationPackageImportService(progressService);
            ApplicationPackageService = new ApplicationPackageService(progressService, ApplicationPackagePresenter,
                FeatureSet.Local.GetFeatureFlags());
            RemappingService = new RemappingService(this.presenter, userRolesService, ApplicationPackageService, this.progressService,
                ApplicationPackagePresenter);
        }

        /// <summary>
        /// Runs the checks one after another, and each failure shows an error and returns before
        /// the next. The order is: dialog confirmed, URL valid, not distributed from this server,
        /// client version supported, shared versions available. Only then is the subscription added
        /// with a callback that publishes the added versions.
        /// </summary>
        internal async Task PromptSubscribe(Node targetNodeOrNull, Action finishAction)
        {
            using (var dialog = new AddSubscriptionForm())
            {
                // A cancelled dialog ends the command with no message.
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;

                if (!presenter.IsValidSubscriptionUrl(dialog.SubscriptionLink))
                {
                    MessageBox.Show("Invalid subscription url.", "Error", MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    return;
                }

                if (presenter.IsDistributedFromMyOwnServer(dialog.SubscriptionLink))
                {
                    MessageBox.Show("The item already exists on this server.", "Error", MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    return;
                }

                // The version comes from the assembly holding this class, and only Major.Minor
                // appear in the error text.
                var version = AssemblyUtil.GetAssemblyVersion(this.GetType());
                if (!await progressService.ExecuteWithProgress(presenter.IsVersionForSubscriptionSupportedAsync(dialog.SubscriptionLink, version)))
                {
                    MessageBox.Show($"Elberix Flow version {version.Major}.{version.Minor} is not supported for this subscription.", "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                
                if (!await progressService.ExecuteWithProgress(presenter
                    .IsVersionsAvailableForSubscriptionUrlAsync(dialog.SubscriptionLink)))
                {
                    MessageBox.Show("No shared versions.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // The callback gets a dictionary whose key and value pairs are passed straight to
                // CompileAndPublishUnopenVersion. A false result from AddFromSubscriptionLinkAsync
                // itself leads to "Could not add subscription" below.
                if (!await progressService.ExecuteWithProgress(presenter
                    .AddFromSubscriptionLinkAsync(dialog.SubscriptionLink, targetNodeOrNull, async dic =>
                    {
                        var publishHelper = new PublishHelper(ApplicationPackageService, progressService, presenter);
                        var publishFailure = false;
                        // A failed publish does not stop the loop, so every version gets its
                        // attempt and a single flag records whether any failed.
                        foreach (var versionPair in dic)
                        {
                            if (!await publishHelper.CompileAndPublishUnopenVersion(versionPair.Key, versionPair.Value, true))
                            {
                                publishFailure = true;
                            }
                        }
                        // Server objects are reloaded whether or not publishing failed, before any
                        // result message is shown.
                        await progressService.ExecuteWithProgress(presenter.ReloadOnlyServerObjects());
                        // The result message and finishAction run through
                        // progressService.Executer. finishAction runs only when every publish
                        // succeeded; a partial failure still reports that the subscription was
                        // added.
                        progressService.Executer.Invoke((Action)delegate
                        {
                            if (!publishFailure)
                            {
                                MessageBox.Show("Subscription added.", "Done", MessageBoxButtons.OK,
                                    MessageBoxIcon.Information);
                                finishAction();
                            }
                            else
                            {
                                MessageBox.Show("Subscription added. Unable to compile subscribed workflow.", "Error", MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                            }
                        });
                    }
                    )))
                {
                    MessageBox.Show("Could not add subscription.", "Error", MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Updates the node's subscription, then compiles and publishes every publishable version
        /// found under that single node, passing true for both flags. Unlike PromptSubscribe, it
        /// does not reload and it shows messages directly. finishedAction runs only if every
        /// publish succeeded. A false result from the update itself gives "Couldn't update
        /// subscription".
        /// </summary>
        internal async Task UpdateSubscription(SubscriptionTreeNode node, Action finishedAction)
        {
            if (!await progressService
                .ExecuteWithProgress(presenter.UpdateSubscriptionToLatestVersionAsync(node,
                    async () =>
                    {
                        var publishHelper = new PublishHelper(ApplicationPackageService, progressService, presenter);
                        var publishFailure = false;
                        foreach (var versionIdentifiers in presenter.GetPublishableObjectVersionIdentifiers(new List<Node> { node }))
                        {
                            if (!await publishHelper.CompileAndPublishUnopenVersion(versionIdentifiers.Item1, versionIdentifiers.Item2, true, true))
                            {
                                publishFailure = true;
                            }
                        }
                        if (!publishFailure)
                        {
                            MessageBox.Show("Subscription updated.", "Subscription", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            finishedAction();
                        }
                        else
                        {
                            MessageBox.Show("Couldn't publish all items.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    })))
            {
                MessageBox.Show("Couldn't update subscription.", "Error", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// A null path from the picker means the user cancelled, so the method returns silently.
        /// </summary>
        public async Task PromptImport(Node targetNodeOrNull)
        {
            string importFilePathOrNull = FileService.GetImportFilePathOrNull(defaultExportPath);
            if (importFilePathOrNull == null)
                return;

            try
            {
                // Each getter returns null unless the extension matches, so the ?? chain picks the
                // first handler whose extension fits, compared case-insensitively. For example,
                // "Sales.WAP" falls through the .flow and .mflow checks and reaches the package
                // import.
                Task<bool> importContentTask =
                    GetImportSingleServerObjectTaskOrNull(targetNodeOrNull, importFilePathOrNull) ??
                    GetImportSingleServerMenuTaskOrNull(targetNodeOrNull, importFilePathOrNull) ??
                    GetImportPackageTaskOrNull(targetNodeOrNull, importFilePathOrNull) ??
                    GetImportApplicationPackageTaskOrNull(targetNodeOrNull, importFilePathOrNull);

                // An unknown extension, or .apppkg with the business-applications feature off,
                // ends here with no message.
                if (importContentTask == null) return;

                // The task was already started by its getter; this only awaits it under the
                // progress display and reports its boolean result.
                if (await progressService.ExecuteWithProgress(importContentTask))
                    MessageBox.Show("Import done.", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
                else
                    MessageBox.Show("Import failed.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex) when (ex is SerializationException || ex is InvalidOperationException)
            {
                MessageBox.Show("Invalid file format, version 5.10.x and later is supported.", "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                // Any other exception is logged with full detail and its message is shown to the
                // user.
                Logger.Log("Import failed: {0}", ex);
                MessageBox.Show("Import failed: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public Task<bool> GetImportSingleServerObjectTaskOrNull(Node targetNodeOrNull, string importFilePath)
        {
            if (!importFilePath.EndsWith(".flow", StringComparison.InvariantCultureIgnoreCase))
                return null;

            // Passes the single-object environment remap delegate, the same one DuplicateWorkflow
            // uses.
            return presenter.ImportSingleServerObjectVersionAsync(importFilePath, targetNodeOrNull, RemappingService.SingleServerObjectEnvironmentRemap);
        }

        private Task<bool> GetImportSingleServerMenuTaskOrNull(Node targetNodeOrNull, string importFilePath)
        {
            if (!importFilePath.EndsWith(".mflow", StringComparison.InvariantCultureIgnoreCase))
                return null;

            // Menu imports are remapped only through role mapping.
            return presenter.ImportSingleServerMenuAsync(importFilePath, targetNodeOrNull, RemappingService.MapRoles);
        }

        private Task<bool> GetImportPackageTaskOrNull(Node targetNodeOrNull, string importFilePath)
        {
            // Package imports take two delegates: the general remapping function and the
            // environment remap.
            return importFilePath.EndsWith(".wap", StringComparison.InvariantCultureIgnoreCase)
                 ? presenter.ImportPackageAsync(importFilePath, targetNodeOrNull, RemappingService.RemappingFunc, RemappingService.EnvironmentRemap)
                 : null;
        }

        public Task<bool> GetImportApplicationPackageTaskOrNull(Node targetNodeOrNull, string importFilePath)
        {
            // The target folder falls back to Guid.Empty when the target is null or is not a
            // server folder. This is computed before the extension check, and only a folder node's
            // identifier is used.
            var folder = (targetNodeOrNull as ServerFolderTreeNode)?.Identifier ?? Guid.Empty;
            // The feature flag is read at call time here. With the flag off, .apppkg files are
            // treated like any unrecognised extension.
            if (!importFilePath.EndsWith(".apppkg", StringComparison.InvariantCultureIgnoreCase)
                || !FeatureSet.Local.HasFeature(FlowFeature.BusinessApplications))
                return null;

            return ApplicationPackageImportService.GetImportApplicationPackageTaskOrNull(importFilePath, folder);
        }

        /// <summary>
        /// Exports one application package to "&lt;chosen folder&gt;\&lt;node text&gt;.apppkg". A
        /// null folder node is a no-op. Any exception, including one from creating the file, is
        /// shown in a plain message box.
        /// </summary>
        public async Task ExportApplicationPackage(ServerApplicationPackageFolderTreeNode applicationPackageFolder)
        {
            if (applicationPackageFolder == null) return;

            try
            {
                var folderDialog = new FolderBrowserDialog();

                if (folderDialog.ShowDialog() == DialogResult.OK)
                {
                    bool? result = false;
                    // File.Create replaces an existing file of the same name. The exporter hands a
                    // stream to the callback, which copies it into this file while the file is
                    // still open.
                    using (var package = File.Create($"{folderDialog.SelectedPath}\\{applicationPackageFolder.Text}.apppkg"))
                    {
                        result = await ApplicationPackagePresenter?.ExportPackage(applicationPackageFolder.ApplicationPackageIdentifier, stream => {
                            stream.CopyTo(package);
                        });
                    }

                    // Success is shown only for a true result. False or null ends with no message.
                    if (result == true)
                        MessageBox.Show("Application package successfully exported!", "Application package");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Application package export", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// With a default export path, returns the generated .wap path on success and null on
        /// failure. The dialog branch always returns null, whatever the outcome.
        /// </summary>
        public async Task<string> ExportPackage(List<Node> nodes)
        {
            if (defaultExportPath != null)
            {
                string fullPath = Path.Combine(defaultExportPath, Guid.NewGuid().ToString("N") + ".wap");
                if (!await progressService.ExecuteWithProgress(presenter.ExportServerNodesToPackageAsync(fullPath, nodes)))
                {
                    MessageBox.Show("Export failed.", "Done", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return null;
                }
                return fullPath;
            }
            
            using (var dialog = new SaveFileDialog())
            {
                string nameFromFolder = null;

                // Only a selection of exactly one server folder names the file after that folder.
                // For example, the folder "Invoices" suggests "Invoices.wap", and any other
                // selection suggests "Workflows.wap". The folder is looked up by identifier in the
                // session's ServerFolders; First throws if it is missing, and nothing here catches
                // that.
                if (nodes.Count == 1 && nodes[0] is ServerFolderTreeNode)
                {
                    nameFromFolder = presenter.AdminSession.WorkflowAdminSession.ServerFolders
                        .First(f => f.Identifier == ((ServerFolderTreeNode)nodes[0]).Identifier).Name;
                }

                dialog.Filter = "Workflow Archive files (*.wap)|*.wap";
                dialog.RestoreDirectory = true;
                dialog.FileName = (nameFromFolder ?? "Workflows") + ".wap";
                dialog.Title = "Export";
                dialog.OverwritePrompt = true;

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    if (await progressService.ExecuteWithProgress(presenter.ExportServerNodesToPackageAsync(dialog.FileName, nodes)))
                        MessageBox.Show("Export done.", "Done", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    else
                        MessageBox.Show("Export failed.", "Done", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }

            return null;
        }

        /// <summary>
        /// Shared by the server-node and editor overloads. It returns the generated path only in
        /// default-path mode; otherwise it returns null. Exceptions from exportAction in either
        /// branch are caught and shown, so the caller then gets null.
        /// </summary>
        private async Task<string> ExportSingleObject(string name, Func<string, Task> exportAction)
        {
            try
            {
                if (defaultExportPath != null)
                {
                    string fullPath = Path.Combine(defaultExportPath, Guid.NewGuid().ToString("N") + ".flow");
                    await exportAction(fullPath);
                    return fullPath;
                }
                using (var dialog = new SaveFileDialog())
                {
                    // The dialog suggests the object name with a .flow extension, or
                    // "WorkFlow.flow" when the name is empty.
                    SetupSaveFileDialog(dialog, name, "Flow files (*.flow)|*.flow", "flow", "Export");

                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        await exportAction(dialog.FileName);
                        MessageBox.Show("Export done.", "Done", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Could not export workflow.\n " + ex.Message,
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return null;
        }

        /// <summary>
        /// Works the same way as the single-object export but with the .mflow extension and filter.
        /// It is used only by the menu overload below.
        /// </summary>
        private async Task<string> ExportSingleMenu(string name, Func<string, Task> exportAction)
        {
            try
            {
                if (defaultExportPath != null)
                {
                    string fullPath = Path.Combine(defaultExportPath, Guid.NewGuid().ToString("N") + ".mflow");
                    await exportAction(fullPath);
                    return fullPath;
                }
                using (var dialog = new SaveFileDialog())
                {
                    SetupSaveFileDialog(dialog, name, "Flow menu (*.mflow)|*.mflow", "mflow", "Export");

                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        await exportAction(dialog.FileName);
                        MessageBox.Show("Export done.", "Done", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Could not export workflow.\n " + ex.Message,
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return null;
        }

        public async Task<string> ExportSingleObject(ServerObjectTreeNode serverObjectTreeNode)
        {
            // The lookup runs outside the shared helper's try block, so an identifier missing from
            // the session's ServerObjects throws to the caller.
            var serverObject = presenter.AdminSession.WorkflowAdminSession.ServerObjects.First(x => x.Identifier == serverObjectTreeNode.Identifier);
            // Exports the node's latest version to whatever path the helper chooses, in either
            // default-path or dialog mode.
            Func<string, Task> exportAction = s => progressService.ExecuteWithProgress(presenter.ExportLatestServerObjectVersionToFileAsync(s, serverObjectTreeNode));
            return await ExportSingleObject(serverObject.MetaData.Name, exportAction);
        }

        /// <summary>
        /// Always shows a save dialog, ignoring the default export path. It has no catch, so lookup
        /// and write errors reach the caller.
        /// </summary>
        public async Task ExportSingleObjectWithDependencies(ServerObjectTreeNode serverObjectTreeNode)
        {
            var serverObject = presenter.AdminSession.WorkflowAdminSession.ServerObjects.First(x => x.Identifier == serverObjectTreeNode.Identifier);
            // Picks the version with the highest number whose state is neither Deleted nor
            // Outdated. For example, with versions 3 (Deleted), 2 (Outdated) and 1 (any other
            // state), version 1 is chosen. First throws when no version qualifies.
            var serverObjectVersion = serverObject.Versions.OrderByDescending(x => x.VersionNumber).First(x => x.State != ServerObjectVersionState.Deleted && x.State != ServerObjectVersionState.Outdated);
            using (var dialog = new SaveFileDialog())
            {
                dialog.Filter = "Workflow Archive files (*.wap)|*.wap";
                dialog.RestoreDirectory = true;
                dialog.FileName = serverObject.MetaData.Name + ".wap";
                dialog.Title = "Export";
                dialog.OverwritePrompt = true;

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // The file is opened with FileMode.Create, which truncates it, before the
                    // package bytes are built. The whole package is held in memory and written in
                    // one call.
                    using (var fs = File.Open(dialog.FileName, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        // A null subscription link is passed, so the package carries none.
                        var exportBytes = await progressService.ExecuteWithProgress(ExportVersionWithDependencies(serverObjectVersion.VersionIdentifier, null));
                        await progressService.ExecuteWithProgress(fs.WriteAsync(exportBytes, 0, exportBytes.Length));
                    }
                    MessageBox.Show("Export done.", "Done", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        public async Task<string> ExportSingleMenu(ServerMenuTreeNode serverMenuTreeNode)
        {
            // Menus are looked up in MenuConfigurationSession, not in WorkflowAdminSession.
            var serverMenu = presenter.AdminSession.MenuConfigurationSession.MenuConfigurations.First(x => x.Identifier == serverMenuTreeNode.Identifier);
            Func<string, Task> exportAction = s => progressService.ExecuteWithProgress(
                presenter.ExportServerMenuToFile(s, serverMenu)
            );
            return await ExportSingleMenu(serverMenu.Name, exportAction);
        }

        public async Task ExportSingleObject(WorkflowModelControl editor)
        {
            var tag = (WorkflowEditorTag)editor.Tag;

            // The exported workflow data comes from the editor's canvas at call time and is
            // serialized once, before any dialog or file path is chosen.
            string data = ModelSerializer.SerializeCanvas(editor);

            // An app opened from the cloud has no admin session (no presenter): its file is the
            // same ExportInformation, written from the editor's tag and header.
            Func<string, Task> exportAction = presenter == null
                ? s => progressService.ExecuteWithProgress(Task.Run(() =>
                {
                    // Runs on a thread-pool task, and FileMode.Create overwrites any existing file
                    // at the chosen path.
                    using (var fs = File.Open(s, FileMode.Create, FileAccess.Write, FileShare.None))
                        ElbeRix.Framework.DotNet.XmlSerializerFactory<ExportInformation>.Serialize(fs, new ExportInformation
                        {
                            Name = tag.Name, Type = editor.WorkflowHeader.Properties.Type, VersionIdentifier = tag.VersionIdentifier, WorkflowData = data
                        });
                }))
                : s => progressService.ExecuteWithProgress(
                presenter.ExportServerObjectVersionToFileAsync(s, tag.Identifier, tag.VersionIdentifier, data)
            );

            await ExportSingleObject(tag.Name, exportAction);
        }

        /// <summary>
        /// Returns true when any object that a selected menu depends on is not itself among the
        /// selected objects. For example, a menu using objects A and B with only A selected gives
        /// true.
        /// </summary>
        public bool ContainsDeadObjectDependenciesFromMenus(List<Node> nodes)
        {
            var objectIdentifiers = presenter.GetServerObjectsFromNodes(nodes).Select(x => x.Identifier);
            var menuObjectDependencies = presenter.GetMenuObjectDependencies(presenter.GetServerMenusFromNodes(nodes));
            return menuObjectDependencies.Any(d => !objectIdentifiers.Contains(d));
        }

        /// <summary>
        /// Any single dependency outside the exportable versions of the selection makes this true.
        /// </summary>
        public async Task<bool> ContainsDeadVersionDependencies(List<Node> nodes)
        {
            return (await GetDeadVersionDependencies(nodes)).Any();
        }

        /// <summary>
        /// Resolves the dependencies of the selection's exportable versions and keeps only those
        /// outside that set. For example, selected {v1} with dependencies {v1, v2} yields {v2}. The
        /// filter is lazy and runs each time the result is enumerated.
        /// </summary>
        public async Task<IEnumerable<Guid>> GetDeadVersionDependencies(List<Node> nodes)
        {
            var versions = presenter.GetExportableObjectVersionIdentifiers(nodes);
            return (await presenter.GetAllVersionDependenciesAsync(versions)).Where(x => !versions.Contains(x));
        }

        /// <summary>
        /// Collects the version and its dependencies, writes them as a package into a memory
        /// stream, and returns the bytes. The subscription link, which may be null, is passed
        /// through to the package export.
        /// </summary>
        public async Task<byte[]> ExportVersionWithDependencies(Guid versionIdentifier, string subscriptionLinkOrNull)
        {
            var versionsToExport = await presenter.GetAllVersionDependenciesAsync(new[] { versionIdentifier });
            using (var fs = new MemoryStream())
            {
                await presenter.ExportVersionsToPackageAsync(fs, versionsToExport, subscriptionLinkOrNull);
                fs.Seek(0, SeekOrigin.Begin);
                return fs.ToArray();
            }
        }

        /// <summary>
        /// An empty or null name falls back to "WorkFlow". For example, the name "Order" with the
        /// extension "flow" gives "Order.flow". OverwritePrompt is left as the dialog already has
        /// it.
        /// </summary>
        public static void SetupSaveFileDialog(SaveFileDialog dialog, string name, string filter, string extension, string title)
        {
            dialog.Filter = filter;
            dialog.RestoreDirectory = true;

            if (!string.IsNullOrEmpty(name))
            {
                dialog.FileName = name + "." + extension;
            }
            else
            {
                dialog.FileName = "WorkFlow." + extension;
            }
            dialog.Title = title;
        }

        public async Task DuplicateWorkflow(Node selectedNode)
        {
            try
            {
                // A non-server-object node throws here, and the catch below turns that into an
                // error message instead of letting it leave the method.
                if (!(selectedNode is ServerObjectTreeNode))
                    throw new ArgumentException("Only server objects can be duplicated.");

                // Duplication is refused while the workflow has uncommitted versions.
                if (presenter.ContainsUncommittedVersions(new List<Node> { selectedNode }))
                {
                    MessageBox.Show("Workflow has uncommitted version.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

               // Uses the same environment remap as importing a single .flow file.
               await progressService.ExecuteWithProgress(presenter.DuplicateNode(selectedNode, RemappingService.SingleServerObjectEnvironmentRemap));
            }
            catch (Exception ex)
            {
                MessageBox.Show("Could not duplicate workflow.\n " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Only the roles service is unregistered from the current session. No other service built
        /// in the constructor is touched here.
        /// </summary>
        public void Dispose()
        {
            if (userRolesService != null)
            {
                SessionHandler.Current.UnregisterSessionDependentObject(userRolesService);
            }
        }
    }
}
