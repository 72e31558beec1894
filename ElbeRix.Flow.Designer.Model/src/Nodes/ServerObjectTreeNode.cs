/*
 * A leaf node for a typed server object. Its lock, save time, error and schedule details are
 * refreshed by calling Update with the server's model and the current login.
 */
using Aga.Controls.Tree;
using ElbeRix.Flow.Communication.DC.Extensions;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using System;
using System.Linq;

namespace ElbeRix.Flow.Designer.Model.Nodes
{
    public class ServerObjectTreeNode : FolderContentTreeNode
    {
        public ServerObjectTreeNode(ServerObjectType type, Guid folderIdentifier, Guid identifier, string name)
            : base(folderIdentifier, identifier, name)
        {
            this.Type = type;
        }

        public ServerObjectType Type { get; }

        public string LockedByUserOrNull { get; private set; }

        public DateTime LastSaved { get; private set; }

        public bool LockedByCurrentUser { get; private set; }

        public ServerObjectVersionError Errors { get; set; }

        public override bool IsLeaf => true;

        public bool Scheduled { get; private set; }

        public bool Update(SharedFlowServerObject model, string login, ServerObjectVersionError errors)
        {
            // This compares the editors before overwriting them, and it is case-sensitive: a
            // change from 'UserA' to 'usera' returns true, even though the lock check below treats
            // the two as the same user.
            var reset = this.LockedByUserOrNull != model.CurrentEditor;
            this.LockedByUserOrNull = model.CurrentEditor;
            // Uses the first version's check-in time; with no versions LastSaved becomes
            // DateTime.MinValue.
            this.LastSaved = model.Versions.Any() ? model.Versions.First().CheckInTimeLocal() : DateTime.MinValue;
            this.LockedByCurrentUser = login.Equals(model.CurrentEditor,
                StringComparison.InvariantCultureIgnoreCase);
            this.Errors = errors;
            this.Scheduled = model.Scheduled;
            return reset;
        }
    }
}
