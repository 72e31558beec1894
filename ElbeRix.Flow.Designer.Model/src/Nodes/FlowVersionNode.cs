/*
 * Represents one version of a server object as a leaf row, copying identifiers, number, state and
 * commit message from a SharedFlowServerObjectVersion at construction. The position flags and
 * sharing flags come from the caller, not from the version.
 */
using Aga.Controls.Tree;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using System;

namespace ElbeRix.Flow.Designer.Model.Nodes
{
    public class FlowVersionNode : Node, IToolTipNode
    {
        public FlowVersionNode(string text, SharedFlowServerObjectVersion version, bool isTop, bool isBottom, bool isCreatedByUser, bool isSharedVersion, bool isLatestShared) : base(text)
        {
            this.ObjectIdentifier = version.ServerObjectIdentifier;
            this.IsActive = version.IsActiveVersion;
            this.VersionNumber = version.VersionNumber;
            this.VersionIdentifier = version.VersionIdentifier;
            // Both flags derive from the one State value, so at most one of them is true; any
            // other state leaves both false.
            this.HasBeenPublished = version.State == ServerObjectVersionState.Published;
            this.IsAbandon = version.State == ServerObjectVersionState.Abandoned;
            this.IsTop = isTop;
            this.IsBottom = isBottom;
            this.IsCreatedByUser = isCreatedByUser;
            this.Comment = version.CommittMessageOrNull;
            this.IsShared = isSharedVersion;
            this.IsLatestShared = isLatestShared;
        }

        public Guid ObjectIdentifier { get; }
        public Guid VersionIdentifier { get; }
        public int VersionNumber { get; }
        public bool IsActive { get; }
        public bool IsAbandon { get; }
        public bool HasBeenPublished { get; }
        public override bool IsLeaf => true;
        public bool IsTop { get; }
        public bool IsBottom { get; }
        public bool IsCreatedByUser { get; }
        public string Comment { get; }

        /// <summary>
        /// The tooltip shows the version's commit message.
        /// </summary>
        public string ToolTip => Comment;

        /// <summary>
        /// Unlike the other properties, the two sharing flags stay settable after construction.
        /// </summary>
        public bool IsShared { get; set; }

        public bool IsLatestShared { get; set; }
    }
}
