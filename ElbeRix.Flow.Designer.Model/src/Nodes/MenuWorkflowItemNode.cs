/*
 * Menu node for a workflow item, identified by its ItemIdentifier under the given category, with
 * an icon and a warning tooltip.
 */
using ElbeRix.Flow.Communication.DC.MenuConfiguration;
using System;

namespace ElbeRix.Flow.Designer.Model.Nodes
{
    public class MenuWorkflowItemNode : CategorizedIdentifiableTreeNode, IToolTipNode, IImageStringNode
    {
        public MenuWorkflowItemNode(SharedFlowMenuWorkflowItem workflowItem, Guid categoryIdentifier, string name, string imageString, string warningText, bool softWarning) : base(categoryIdentifier, workflowItem.ItemIdentifier, name)
        {
            // A null imageString becomes empty; this ImageString has no setter, unlike the inbox
            // node's.
            this.ImageString = imageString ?? string.Empty;
            this.ToolTip = warningText;
            this.SoftWarning = softWarning;
        }

        public string ImageString { get; }
        public string ToolTip { get; set; }
        public bool SoftWarning { get; set; }
    }
}
