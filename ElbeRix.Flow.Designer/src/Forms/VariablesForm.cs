/*
 * Shows, in a tree, the workflow variables in scope at one canvas item, and lets the user copy a
 * variable's name from a right-click menu. Bind must be called after construction. It runs a
 * workflow analysis on the editor, takes the variable space at the item and adds the top-level
 * nodes. Record and table nodes get a placeholder child so they show an expand glyph, and
 * BeforeExpand swaps that placeholder for real member nodes on first expansion. Each real node
 * carries a NodeInfo tag, which the owner-draw handler reads to paint a type suffix and any
 * derived-type label after the node text.
 */
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ElbeRix.Flow.Engine.Model.Variables;
using wfe = ElbeRix.Flow.Engine;
using ElbeRix.Flow.Designer.Controls.WorkflowModel;
using System.Linq;
using Engine.Scripting2;
using ElbeRix.Flow.Designer.CodeEditor;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Icons;
using Engine.Scripting2.Typing.Types;

namespace ElbeRix.Flow.Designer.Forms
{
    public partial class VariablesForm : Form
    {
        private WorkflowAnalysis analysis;
        private ImageItem item;
        private WorkflowModelControl workflowEditor;
        /// <summary>
        /// Tag of the placeholder child put under record and table nodes; BeforeExpand compares the
        /// first child's tag to it to tell that members are not loaded yet.
        /// </summary>
        private const string DUMMY_TAG = "DELETE ME";

        public VariablesForm()
        {
            InitializeComponent();
            if (!DesignMode)
            {
                variableTreeView.ImageList = new ImageList();
                variableTreeView.ImageList.Images.Add(ScriptEditorIcons.VariableIcon);
                variableTreeView.ImageList.Images.Add(ScriptEditorIcons.RecordIcon);
                variableTreeView.ImageList.Images.Add(ScriptEditorIcons.TableIcon);
                variableTreeView.ImageList.Images.Add(ScriptEditorIcons.UntypedIcon);
                variableTreeView.ImageList.Images.Add(ScriptEditorIcons.SequenceIcon);

                variableTreeView.NodeMouseClick += VariableTreeView_NodeMouseClick;
                variableTreeView.BeforeExpand += VariableTreeView_BeforeExpand;
                // OwnerDrawText makes VariableTreeView_DrawNode paint only the label text, while
                // the control still draws the lines, glyphs and images.
                variableTreeView.DrawMode = TreeViewDrawMode.OwnerDrawText;
                variableTreeView.DrawNode += VariableTreeView_DrawNode;
            }
        }

        /// <summary>
        /// Record and table variables are drawn without the ": type" suffix; every other kind gets
        /// it when its rendered type name is not empty.
        /// </summary>
        private bool ShouldDisplayType(WorkflowVariable variable)
        {
            return !(variable is RecordVariable) && !(variable is TableVariable);
        }

        private void VariableTreeView_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            if (e.Node == variableTreeView.SelectedNode)
            {
                TextRenderer.DrawText(e.Graphics, e.Node.Text, variableTreeView.Font, e.Bounds, Color.White);
            }
            else
            {
                TextRenderer.DrawText(e.Graphics, e.Node.Text, variableTreeView.Font, e.Bounds, Color.Black);
            }
            // The suffix goes just right of the node's bounds: the rectangle is shifted by its own
            // width, then narrowed to the measured text. For bounds at X=40 with width 50, the
            // suffix starts at X=90.
            if (e.Node.Tag is NodeInfo info && ShouldDisplayType(info.Variable) && !string.IsNullOrEmpty(info.TypeName))
            {
                string typeText = ": " + info.TypeName;
                Rectangle r = e.Bounds;
                r.Offset(r.Width, 0);
                r.Width = TextRenderer.MeasureText(typeText, e.Node.NodeFont).Width;
                TextRenderer.DrawText(e.Graphics, typeText, e.Node.NodeFont, r, Color.Gray);
            }
            // For a complex variable with derived contents, the type icon is drawn right after the
            // text bounds and centred vertically, then the derived type's name in light gray 2
            // pixels after the icon.
            if (e.Node.Tag is NodeInfo info2
                && info2.Variable is ComplexVariable complex
                && complex.ComplexContents.IsDerived())
            {
                Image derivedIcon = ScriptEditorIcons.TypeIcon;
                e.Graphics.DrawImageUnscaled(derivedIcon, e.Bounds.Right, e.Bounds.Top + (e.Bounds.Height / 2) - (derivedIcon.Height / 2));
                string typeText = complex.ComplexContents.AsDerived().Name;
                Rectangle r = e.Bounds;
                r.Offset(r.Width + derivedIcon.Width + 2, 0);
                r.Width = TextRenderer.MeasureText(typeText, e.Node.NodeFont).Width;
                TextRenderer.DrawText(e.Graphics, typeText, e.Node.NodeFont, r, Color.LightGray);
            }
        }

        private void VariableTreeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // Members are built lazily. Only a node still holding the placeholder is cleared and
            // refilled from its members, so later expansions change nothing. The cast relies on
            // placeholders being added only under record or table variables that are
            // ComplexVariable.
            if (DUMMY_TAG.Equals(e.Node.FirstNode.Tag as string))
            {
                e.Node.Nodes.Clear();
                var cv = (e.Node.Tag as NodeInfo).Variable as ComplexVariable;
                AddChildNodes(e.Node.Nodes, cv.Members.Values);
            }
        }

        private void VariableTreeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Selecting the node before the menu opens lets the menu handlers find the
                // right-clicked node through SelectedNode.
                variableTreeView.SelectedNode = e.Node;
                treeContextMenuStrip.Show(variableTreeView.PointToScreen(e.Location));
            }
        }

        public void Bind(WorkflowModelControl workflowEditor, ImageItem item)
        {
            Text = $"Variables at \"{item.TextLabelItemText}\"";
            // The window icon is made from a 16-pixel rendering of the item's image.
            Icon = Icon.FromHandle(((Bitmap)item.Image.GetImageWithSpecifiedSize(16)).GetHicon());
            this.item = item;
            this.workflowEditor = workflowEditor;

            analysis = WorkflowAnalysis.MakeAnalysis(workflowEditor);

            // Two filtered passes put user variables above system variables, and each group keeps
            // its order from the variable space.
            var variables = analysis.GetVariableSpace(item);
            AddChildNodes(variableTreeView.Nodes, variables.Where(v => !v.IsSystemVariable));
            AddChildNodes(variableTreeView.Nodes, variables.Where(v => v.IsSystemVariable));
        }

        /// <summary>
        /// Maps a variable kind to an index in the image list built in the constructor. Unknown,
        /// Simple and any unlisted kind use the plain variable icon; Union and Untyped use the
        /// untyped icon.
        /// </summary>
        private int ImageIndex(WorkflowVariable.VariableType type)
        {
            switch (type)
            {
                case WorkflowVariable.VariableType.Unknown: return 0;
                case WorkflowVariable.VariableType.Simple: return 0;
                case WorkflowVariable.VariableType.Record: return 1;
                case WorkflowVariable.VariableType.Table: return 2;
                case WorkflowVariable.VariableType.Union: return 3;
                case WorkflowVariable.VariableType.Untyped: return 3;
                default: return 0;
            }
        }

        private void AddChildNodes(TreeNodeCollection nodes, IEnumerable<WorkflowVariable> variables)
        {
            foreach (WorkflowVariable v in variables)
            {
                TreeNode node = new TreeNode(v.Name) { Tag = new NodeInfo(v) };
                node.ImageIndex = node.SelectedImageIndex = ImageIndex(v.Type);
                if (v is RecordVariable)
                {
                    node.Nodes.Add(new TreeNode() { Tag = DUMMY_TAG });
                }
                else if (v is TableVariable)
                {
                    node.Nodes.Add(new TreeNode() { Tag = DUMMY_TAG });
                }
                else if (v is UnionVariable uv)
                {
                    // A union shows the icon of its join type instead of its own kind, so a union
                    // whose join type is Record gets index 1.
                    node.ImageIndex = node.SelectedImageIndex = ImageIndex(uv.JoinType);
                }
                nodes.Add(node);
            }
        }

        /// <summary>
        /// A child node's text is prefixed with its parent's text and a dot. Only one parent level
        /// is used, so a field two levels down copies as "Inner.Field".
        /// </summary>
        private void copyNameToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode input = variableTreeView.SelectedNode;
            if (input != null)
            {
                if (input.Parent == null)
                {
                    Clipboard.SetText(input.Text);
                }
                else
                {
                    Clipboard.SetText(input.Parent.Text + "." + input.Text);
                }
            }
        }

        private void selectSourceItemToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void copyAsExpressionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode input = variableTreeView.SelectedNode;
            if (input == null)
                return;
        }

        /// <summary>
        /// Tag for each real tree node. It holds the variable and its display type name, which is
        /// computed once here and not on every paint.
        /// </summary>
        private class NodeInfo
        {
            public NodeInfo(WorkflowVariable variable)
            {
                Variable = variable;
                TypeName = RenderTypeName(variable);
            }

            /// <summary>
            /// The declared type name is used, qualified by its module when one is present.
            /// Otherwise simple variables use their converted type's name, and any other variable
            /// gets an empty string, which DrawNode treats as having no suffix.
            /// </summary>
            private static string RenderTypeName(WorkflowVariable variable)
            {
                if (variable.TypeName != null)
                    return RenderTypeName(variable.TypeName, variable.Module);
                else if (variable.IsSimple())
                    return variable.ToType().Name;
                else
                    return string.Empty;
            }

            /// <summary>
            /// A type "Order" in module "Sales", whose parent namespace is "Core", renders as
            /// "Core.Sales.Order"; with no module it stays "Order".
            /// </summary>
            private static string RenderTypeName(string typeName, Maybe<TypeNamespace> module)
            {
                return module.Select(m => RenderModule(m) + "." + typeName)
                    .Otherwise(typeName);
            }

            /// <summary>
            /// Recurses up the Parent chain until a namespace has no parent, joining the names with
            /// dots from the outermost one inward.
            /// </summary>
            private static string RenderModule(TypeNamespace module)
            {
                return module.Parent.Select(p => RenderModule(p) + "." + module.Name)
                    .Otherwise(module.Name);
            }

            public WorkflowVariable Variable { get; }

            public string TypeName { get; }
        }
    }
}
