/*
 * Icon column for a node tree that shows a shrunken glasses bitmap only for nodes whose tagged
 * TreeNode passes ShowFunc; the column owns that bitmap and disposes it with itself.
 */
using Aga.Controls.Tree.NodeControls;
using ElbeRix.Flow.Designer.Model;
using System;
using System.Drawing;

namespace ElbeRix.Flow.Designer.Controls
{
  public class RoleAccessIconControl : NodeStateIcon
  {
    private Image icon;
    public RoleAccessIconControl()
      : base()
    {
      this.icon = new Bitmap(Properties.Resources.glasses, new Size(23, 9));
    }

    public Func<TreeNode, bool> ShowFunc { get; set; }

    protected override Image GetIcon(global::Aga.Controls.Tree.TreeNodeAdv node)
    {
      // A Tag that is not a TreeNode reaches ShowFunc as null, so ShowFunc must accept null.
      if(ShowFunc != null && ShowFunc(node.Tag as TreeNode))
      {
        return icon;
      }
      else
      {
        return null;
      }
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);

      if(disposing)
      {
        if(icon != null)
        {
          icon.Dispose();
          icon = null;
        }
      }
    }
  }
}
