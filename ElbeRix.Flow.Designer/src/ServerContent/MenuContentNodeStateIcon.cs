/*
 * Supplies icons for menu content rows. Category rows get a 1-pixel transparent image, so they
 * keep an icon slot that shows nothing. Rows that expose an image string are rendered at 32
 * pixels. The rendered image is cached under that string, so each distinct string is rendered
 * once. All other rows use the base state icon.
 */
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using ElbeRix.Flow.Designer.IconPicker;
using ElbeRix.Flow.Designer.Model.Nodes;
using System.Collections.Generic;
using System.Drawing;

namespace ElbeRix.Flow.Designer.ServerContent
{
	/// <summary>
	/// Icon for menu content nodes
	/// </summary>
	public class MenuContentNodeStateIcon : NodeStateIcon
	{
		private readonly Image emptyImage;
		/// <summary>
		/// The cache is keyed by image string, so rows that share a string share one image. Entries
		/// stay for the lifetime of the control.
		/// </summary>
		private readonly Dictionary<string, Image> cachedImageStringIcons = new Dictionary<string, Image>();

		/// <summary>
		/// Constructor
		/// </summary>
		public MenuContentNodeStateIcon() : base()
		{
			this.emptyImage = MakeTransparent(new Bitmap(1, 1));
		}

		protected override Image GetIcon(TreeNodeAdv node)
		{
			// Categories has no icon
			if (node.Tag is MenuCategoryNode categoryNode)
			{
				return this.emptyImage;
			}

			if (node.Tag is IImageStringNode imageNode)
			{
				if (this.cachedImageStringIcons.ContainsKey(imageNode.ImageString))
				{
					return this.cachedImageStringIcons[imageNode.ImageString];
				}

				// This is a cache miss: the image is rendered, stored under its string, and
				// returned in the same expression.
				return this.cachedImageStringIcons[imageNode.ImageString] = IconComposition.IconPreviewRenderer.Render(imageNode.ImageString, 32);
			}

			return base.GetIcon(node);
		}
	}
}
