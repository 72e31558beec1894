/*
 * Wraps workflow lookups and saves on the admin session in Task.Run, so the designer can check,
 * describe, open and save workflow versions by their version Guid without blocking the calling
 * thread. Most methods first resolve the server object that owns the version identifier, then the
 * version inside that object. A null at either step becomes false, a placeholder string or a null
 * result instead of an exception. AdminSession is inherited from CoreOperationBasePresenter.
 */
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.Extensions;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.Presenter.Helpers;
using System;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.Presenter
{
    public class SubTaskPresenter : CoreOperationBasePresenter
    {
        public SubTaskPresenter(AdminSession adminSession) : base(adminSession) { }

        /// <summary>
        /// True as soon as the owning server object is found; the version itself is not looked up
        /// here.
        /// </summary>
        public Task<bool> CheckIfServerObjectExistsAsync(Guid versionIdentifier)
        {
            return Task.Run(() => AdminSession.WorkflowAdminSession.GetServerObjectFromVersionIdentifier(versionIdentifier, false) != null);
        }

        public Task<string> ConvertToLongVersionDisplayNameAsync(Guid versionIdentifier)
        {
            return Task.Run(() =>
            {
                var serverObject = AdminSession.WorkflowAdminSession.GetServerObjectFromVersionIdentifier(versionIdentifier, false);

                // Each failed lookup returns the same placeholder text, so callers cannot tell a
                // missing object from a missing version.
                if (serverObject == null)
                    return "UNKNOWN SERVER OBJECT";

                // A missing version also yields the placeholder.
                var serverVersion = AdminSession.WorkflowAdminSession.GetServerVersionFromObject(serverObject, versionIdentifier, false);
                if (serverVersion == null)
                    return "UNKNOWN SERVER OBJECT";
                // Builds "name, check-in user, day and short month". For example, an object named
                // Invoice checked in by jdoe on the local date 5 March gives "Invoice, jdoe, 5
                // Mar".
                return $"{serverObject.MetaData.Name}, {serverVersion.CheckInUser}, {serverVersion.CheckInTimeLocal().ToString("d MMM")}";
            });
        }

        public Task<OpenObjectEventArgs> PrepareOpenVersionAsync(Guid versionIdentifier)
        {
            return Task.Run(() =>
            {
                var serverObject = AdminSession.WorkflowAdminSession.GetServerObjectFromVersionIdentifier(versionIdentifier, false);

                // A null result tells the caller there is nothing to open.
                if (serverObject == null)
                    return null;

                var versionObject = AdminSession.WorkflowAdminSession.GetServerVersionFromObject(serverObject, versionIdentifier, false);

                if (versionObject == null)
                    return null;

                // The data load starts as its own task and is not awaited, so the event args come
                // back at once. The caller receives the still-running task inside them.
                var dataLoadFunc = Task.Run(() => AdminSession.WorkflowAdminSession.GetWorkflowData(versionObject, false));
                return new OpenObjectEventArgs(serverObject.Identifier, versionObject.VersionIdentifier, serverObject.MetaData.Name, versionObject.VersionNumber, dataLoadFunc, false);
            });
        }

        public Task ReloadServerObjectsAsync()
        {
            return Task.Run(() =>
            {
                AdminSession.WorkflowAdminSession.ReloadServerObjects(false);
            });
        }

        public Task SaveServerObjectDataToVersionAsync(Guid id, string data)
        {
            return Task.Run(() =>
            {
                // The saved version always gets an empty dependency list, whatever dependencies it
                // had before.
                var serverVersionData = new SharedFlowServerVersionData
                {
                    VersionIdentifier = id,
                    Data = data,
                    VersionDependencies = new System.Collections.Generic.List<Guid>()
                };

                AdminSession.WorkflowAdminSession.SaveServerObjectDataToVersion(serverVersionData, false);
            });
        }


        /// <summary>
        /// Runs synchronously on the caller's thread. Unlike the async methods, it does not
        /// null-check the lookup before reading Identifier.
        /// </summary>
        public Guid GetServerObjectIdentifier(Guid versionIdentifier)
        {
            return AdminSession.WorkflowAdminSession.GetServerObjectFromVersionIdentifier(versionIdentifier, false).Identifier;
        }

        /// <summary>
        /// This presenter does not open object versions.
        /// </summary>
        protected override void PerformOpenObjectVersion(Guid objectIdentifier, Guid versionIdentifier, string name, int versionNumber, Task<string> dataLoadTask)
        {
            throw new ElbeRix.Framework.ProgrammerSanityException("SubTaskPresenter does not open object versions.");
        }
    }
}
