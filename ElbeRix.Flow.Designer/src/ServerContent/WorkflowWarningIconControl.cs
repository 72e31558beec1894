/*
 * Marks server object nodes by the error value they carry. Nodes with an invalid backend state get
 * a warning icon, nodes with an invalid workflow definition range get an error icon, and all other
 * nodes get no icon.
 */
using System.Drawing;
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using ElbeRix.Flow.Designer.Model.Nodes;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.Presenter.Helpers;

namespace ElbeRix.Flow.Designer.ServerContent
{
    public class WorkflowWarningIconControl : NodeStateIcon
    {
        private readonly Image _warningIcon;
        private readonly Image _errorIcon;
        
        public WorkflowWarningIconControl()
        {
            _errorIcon = ImageManager.GetImage("Images.Icons", "error.png");
            _warningIcon = ImageManager.GetImage("Images.Icons", "warning.png");
        }

        protected override Image GetIcon(TreeNodeAdv node)
        {
            // Errors is compared for equality with each value, so only these two exact values
            // produce an icon.
            if (node.Tag is ServerObjectTreeNode tNode && tNode.Errors == ServerObjectVersionError.InvalidStateBackend)
            {
                return _warningIcon;
            }
            else if (node.Tag is ServerObjectTreeNode tNodeErr && tNodeErr.Errors == ServerObjectVersionError.InvalidWorkflowDefinitionRange)
            {
                return _errorIcon;
            }
            return null;
        }

        /// <summary>
        /// The tooltip text is fixed and does not depend on the node.
        /// </summary>
        public override string GetToolTip(TreeNodeAdv node)
        {
            return "Last commit contain errors.";
        }
    }
}
