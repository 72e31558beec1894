/*
 * A 42-by-42 canvas icon that is always active, takes no arrows in or out and cannot be reversed;
 * its SuitcaseConfiguration lives in Tag. That configuration drives the tooltip and text search.
 * The action menu built here passes the menu's version events back to the canvas, which then
 * updates a version dependency or opens a version.
 */
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Designer.Tooltips;
using ElbeRix.Framework.Search;
using System;
using System.Drawing;

namespace ElbeRix.Flow.Designer.CanvasItems
{
	internal class SuitcaseItem : ImageItem
	{
		private static readonly MultiScaleImage DefaultImage = new MultiScaleImage("suitcase", 32);

		public SuitcaseItem()
		{
			this.Size = new SizeF(42.0f, 42.0f);
		}

		public override MultiScaleImage Image
		{
			get { return DefaultImage; }
		}

		public override bool AlwaysActive
		{
			get { return true; }
		}

        public override bool AcceptsOutgoingConnections(Type arrowType)
        {
            return false;
        }

        public override bool AcceptsMultipleOutgoingConnections(Type arrowType)
        {
            return false;
        }

        public override bool? IsReversible
        {
            get { return false; }
        }

        public override bool AcceptsIncomingConnections(Type arrowType)
        {
            return false;
        }

		public SuitcaseConfiguration Configuration
		{
			get { return this.Tag as SuitcaseConfiguration; }
			set { Tag = value; }
		}

		public override bool WantsToShowTooltip
		{
			// A tooltip is offered only when a configuration with tooltip text exists;
			// CreateTooltipRenderer reads Configuration.Tooltip without a null check, so it needs
			// a configuration to be set.
			get { return Configuration?.Tooltip != null; }
		}

		public override bool HasActionMenu
		{
			get { return false; }
		}

		public override ActionMenuConfiguration CreateActionMenuConfiguration(ObjectCanvas canvas)
		{
			var vc = new DependentVersionActionMenuConfiguration(canvas, Configuration);
			// The update handler passes the old and new version identifiers on to the canvas, and
			// the open handler passes the chosen identifier; both lambdas capture the canvas.
			vc.UpdateDependency += (s, versionArgs) => canvas.DoUpdateVersionDependency(versionArgs.OldVersionIdentifier, versionArgs.NewVersionIdentifier);
			vc.OpenVersion += (s, versionIdentifier) => canvas.OnOpenVersion(versionIdentifier);
			return vc;
		}

		public override ICanvasTooltipRenderer CreateTooltipRenderer()
		{
			return new TextTooltipRenderer(Configuration.Tooltip);
		}

		public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
		{
			// Search is handed to the configuration when one is set and falls back to the base
			// item search otherwise.
			if (Configuration != null) return Configuration.SearchForText(searchTerm, out matchingText);
			return base.SearchForText(searchTerm, out matchingText);
		}
	}
}
