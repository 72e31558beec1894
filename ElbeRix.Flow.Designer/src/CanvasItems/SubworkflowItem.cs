/*
 * A 42-by-42 canvas icon whose configuration, kept in Tag, holds a list of nested canvas items.
 * Its members search, list and match those nested items, and listing and matching also descend
 * into any subworkflow items found inside, so a tree of subworkflows is handled as one. It accepts
 * no incoming arrows and at most one outgoing arrow, which must be an association arrow.
 */
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Helpers;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Framework.Search;
using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Framework;
using System.Drawing;

namespace ElbeRix.Flow.Designer.CanvasItems
{
	public class SubworkflowItem : ImageItem, ISubItemsContainer
	{
		private static readonly MultiScaleImage DefaultImage = new MultiScaleImage("subworkflow-active", 32);

		public SubworkflowItem()
		{
			this.Size = new SizeF(42.0f, 42.0f);
		}

		public override MultiScaleImage Image
		{
			get { return DefaultImage; }
		}

		public override bool AcceptsOutgoingConnections(Type arrowType)
		{
			return arrowType == typeof(AssociationArrow);
		}

		public override bool AcceptsMultipleOutgoingConnections(Type arrowType)
		{
			return false;
		}

        public override bool AcceptsIncomingConnections(Type arrowType)
		{
			return false;
		}

		public SubworkflowConfiguration Configuration
		{
			get { return this.Tag as SubworkflowConfiguration; }
			set { Tag = value; }
		}

        public IEnumerable<WorkflowSearchResult> GetSearchResult(SearchCondition text)
        {
            // Yields nothing when there is no configuration or no item list; only BoundedItem
            // entries are searched, and GetSearchResult is not called on nested subworkflows.
            if (Configuration?.Items == null) yield break;

            var boundedItems = Configuration.Items.OfType<BoundedItem>();
            foreach (var item in boundedItems)
            {
                if (item.SearchForText(text, out var searchMatch))
                {
                    yield return new WorkflowSearchResult(searchMatch, item);
                }
            }

        }

		public virtual IEnumerable<CanvasItem> AllCanvasItems
		{
			get
			{
				// The direct items come first, followed by everything under each nested
				// subworkflow through this same property: if A holds B and B holds C, the result
				// is A's items, then B's items, then C's items.
				if (Configuration == null) return Enumerable.Empty<CanvasItem>();
				return Configuration.Items.Concat(
					Configuration.Items.OfType<SubworkflowItem>().SelectMany(i => i.AllCanvasItems)
					);
			}
		}

        public string GetTitle(CanvasItemList items)
        {
            // The title is the text of the first label whose parent is this item, or an empty
            // string when there is no such label.
            var t = items.TextLabels.FirstOrDefault(l => l.ParentItem == this);
            if (null == t)
                return "";
            return t.Text;
        }

		public bool CanHighlightItem(CanvasItem item)
		{
			if (Configuration.Items.Contains(item)) return true;

			// Recurses through nested subworkflows, so an item at any depth counts.
			return Configuration.Items.OfType<SubworkflowItem>().Any(sub => sub.CanHighlightItem(item));
		}

        /// <summary>
        /// Returns a new list holding only the direct items, without the nested ones, or an empty
        /// list when there is no configuration.
        /// </summary>
        public CanvasItemList GetItems()
        {
            if (null == Configuration)
                return new CanvasItemList();

            var items = new CanvasItemList();
            foreach (var item in Configuration.Items)
                items.Add(item);
            return items;
        }

	}
}
