/*
 * Answers version-state questions for the designer from the session's ServerObjects collection. A
 * version id is first mapped to the server object whose Versions contain it, and that version's
 * state and number are then compared with the object's other versions. When the version is not
 * found, lookups return null, false or Guid.Empty rather than throwing. GetLatestVersionIdentifier
 * is the exception: it works from an object id and throws when the server has no latest version.
 * Opening object versions is not supported here.
 */
using System;
using System.Linq;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;

namespace ElbeRix.Flow.Designer.Presenter
{
    public class RemoteOperationPresenter : CoreOperationBasePresenter
    {
        public RemoteOperationPresenter(AdminSession session) : base(session)
        {
        }

        /// <summary>
        /// Returns null when no server object holds this version. A checked-out version counts as
        /// latest. If some other version is checked out, the answer is false; otherwise the version
        /// is latest only when its number is the highest. For example, with versions 1, 2 and 3
        /// committed, 3 gives true and 2 gives false, and if version 4 is checked out, 3 gives
        /// false.
        /// </summary>
        public bool? IsVersionLatest(Guid versionIdentifier)
        {
            var serverObject = GetServerObjectFromVersionFastOrNull(versionIdentifier);
            if (serverObject == null)
            {
                return null;
            }

            // First cannot miss here, because the server object was chosen for containing this
            // version id.
            var currentVersion = serverObject.Versions.First(v => v.VersionIdentifier == versionIdentifier);
            if (currentVersion.State == ServerObjectVersionState.CheckedOut)
                return true;
            
            if (serverObject.Versions.Any(v => v.State == ServerObjectVersionState.CheckedOut)) 
                return false; // NOTE: We have a checked out version that is not on the desginer and the work ish not accessable ...
            
            return currentVersion.VersionNumber == serverObject.Versions.Max(v => v.VersionNumber);    
        }

        /// <summary>
        /// True when the id appears in any version of any server object in the session's
        /// collection.
        /// </summary>
        public bool IsVersionAccessible(Guid versionIdentifier)
        {            
            return GetServerObjectFromVersionFastOrNull(versionIdentifier) != null;
        }

        /// <summary>
        /// Null means the version is unknown. Otherwise "committed" means any state other than
        /// CheckedOut.
        /// </summary>
        public bool? IsVersionCommitted(Guid versionIdentifier)
        {
            var serverObject = GetServerObjectFromVersionFastOrNull(versionIdentifier);
            if (serverObject == null)
                return null;

            return serverObject.Versions.First(v => v.VersionIdentifier == versionIdentifier).State != ServerObjectVersionState.CheckedOut;
        }

        /// <summary>
        /// Guid.Empty signals "not found", so callers must compare against it rather than wait for
        /// an exception.
        /// </summary>
        public Guid GetServerObjectIdentifierFromVersionFast(Guid versionIdentifier)
        {
            var serverObject = this.GetServerObjectFromVersionFastOrNull(versionIdentifier);
            if (serverObject == null)
            {
                return Guid.Empty;
            }

            return serverObject.Identifier;
        }

        /// <summary>
        /// Asks WorkflowAdminSession directly by object id instead of scanning ServerObjects, and
        /// turns a null reply into InvalidOperationException.
        /// </summary>
        public Guid GetLatestVersionIdentifier(Guid objectIdentifier)
        {
            var latest = this.AdminSession.WorkflowAdminSession.GetLatestVersionOrNull(objectIdentifier);
            if (latest == null)
            {
                throw new InvalidOperationException("Missing version!");
            }
            return latest.VersionIdentifier;
        }        

        /// <summary>
        /// Scans every server object and its versions, returning the first object that contains the
        /// id, or null. Every lookup here that starts from a version id goes through this scan.
        /// </summary>
        SharedFlowServerObject GetServerObjectFromVersionFastOrNull(Guid versionIdentifier)
        {
            return this.AdminSession.WorkflowAdminSession.ServerObjects.FirstOrDefault(x => x.Versions.Any(v => v.VersionIdentifier == versionIdentifier));            
        }

        protected override void PerformOpenObjectVersion(Guid objectIdentifier, Guid versionIdentifier, string name, int versionNumber, System.Threading.Tasks.Task<string> dataLoadTask)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Resolves the version to its object id, then fetches the object again with
        /// GetServerObjectOrNull to read its application metadata. A missing object or a missing
        /// ForceCommitMessage key gives false.
        /// </summary>
        public bool IsForceCommitMessage(Guid versionIdentifier)
        {
            var versionServerObject = GetServerObjectFromVersionFastOrNull(versionIdentifier);
            if (versionServerObject == null)
            {
                return false;
            }
            var idServerObject = versionServerObject.Identifier;
            var serverObject = this.AdminSession.WorkflowAdminSession.GetServerObjectOrNull(idServerObject);
            if (serverObject == null || !serverObject.MetaData.ApplicationMetaData.ContainsKey("ForceCommitMessage"))
            {
                return false;
            }
            // bool.Parse accepts only "True" or "False" (any case, with surrounding whitespace
            // allowed) and throws FormatException for any other stored text, such as "yes".
            return bool.Parse(serverObject.MetaData.ApplicationMetaData["ForceCommitMessage"]);
        }
    }
}
