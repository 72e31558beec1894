/*
 * Tree node icon for script variables that picks an icon by the wrapped trinket's kind.
 */
using System.Drawing;
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using ElbeRix.Flow.Designer.CodeEditor;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Flow.Icons;

namespace ElbeRix.Flow.Designer.Helpers
{
    internal class VariableNodeIcon : NodeIcon
    {
        protected override Image GetIcon(TreeNodeAdv node)
        {
            // Nodes whose tag is not a NamedTrinket, and trinkets of other kinds, fall back to the
            // base icon.
            if (!(node.Tag is NamedTrinket trinket))
                return base.GetIcon(node);

            if (trinket.Trinket is RecordTrinket)
                return ScriptEditorIcons.RecordIcon;

            if (trinket.Trinket is TableTrinket)
                return ScriptEditorIcons.TableIcon;
            
            if (trinket.Trinket is SimpleTrinket)
                return ScriptEditorIcons.VariableIcon;
            
            return base.GetIcon(node);
        }
    }

}
