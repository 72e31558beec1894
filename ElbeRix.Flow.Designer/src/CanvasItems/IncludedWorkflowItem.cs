/*
 * Canvas item for an embedded component: a 42×42 item showing the "component" icon, recoloured
 * whenever ComponentColor is set. It connects only through SequenceArrow, both incoming and
 * outgoing, with at most one outgoing arrow. It is not reversible, has no action menu and
 * disallows label editing. Its tooltip shows the commit time as relative day text followed by the
 * quoted commit message.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.Extensions;
using ElbeRix.Flow.Designer.Properties;
using ElbeRix.Flow.Designer.Tooltips;
using Svg;

namespace ElbeRix.Flow.Designer.CanvasItems
{
    internal class IncludedWorkflowItem : ImageItem
    {
	    private static readonly MultiScaleImage DefaultImage = new MultiScaleImage("included-workflow-item", 32);
        private static readonly MultiScaleImage ComponentImage = new MultiScaleImage("component", 32);
        private static readonly MultiScaleImage MachineImage = new MultiScaleImage("included-machine-item", 32);


        public IncludedWorkflowItem()
            : base()
        {
            Size = new SizeF(42, 42);
            Image = ComponentImage;
        }

		public static MultiScaleImage GetIcon(Color color)
        {
            // Each call builds a new component image whose SVG passes through
            // ChangeComponentIconColor with the given colour.
            return new MultiScaleImage("component", 32, d => ChangeComponentIconColor(d, color), color.ToString());
        }

        public static SvgDocument ChangeComponentIconColor(SvgDocument svgDocument, Color color)
        {
            // Takes the first top-level path whose ID is "bg"; First throws when no such path
            // exists.
            var p = svgDocument.Children.OfType<SvgPath>().First(path => path.ID == "bg");
            if (p != null)
            {
                p.Fill = new SvgColourServer(color);
            }

            // Styles are flushed after the fill change and before the document is returned.
            svgDocument.FlushStyles(true);

            return svgDocument;
        }

        /// <summary>
        /// The overriding auto-property has its own backing storage, separate from the base class
        /// property.
        /// </summary>
        public override MultiScaleImage Image { get; set; }
     

       
        public override bool AcceptsOutgoingConnections(Type arrowType)
        {
            return arrowType == typeof(SequenceArrow);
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
            return arrowType == typeof(SequenceArrow);
        }

        public StepConfiguration.ComponentUsageConfiguration Configuration
        {
            get { return Tag as StepConfiguration.ComponentUsageConfiguration; }
            set { this.Tag = value;  }
        }

        public override bool WantsToShowTooltip
        {
            get
            {
                return true;
            }
        }

        public override bool HasActionMenu => false;

        public override ActionMenuConfiguration CreateActionMenuConfiguration(ObjectCanvas canvas)
        {
            return null;
        }

        public string CommitMessage { get; set; }

        public DateTimeOffset CommitTimestamp { get; set; }

        /// <summary>
        /// Defaults to Gray, but the constructor's uncoloured ComponentImage stays in place until
        /// ComponentColor is assigned.
        /// </summary>
        Color _componentColor = Color.Gray;
        public Color ComponentColor { 
            get => _componentColor;
            set {
                _componentColor = value;
                // Every assignment rebuilds the icon, even when the colour is unchanged.
                Image = GetIcon(value);
            } 
        }

        public override bool AllowLabelEdit => false;

        public override ICanvasTooltipRenderer CreateTooltipRenderer()
        {
            // Produces text of the form <relative day and time>: "<commit message>", using the
            // current culture.
            var labelText = CommitTimestamp.ToRelativeDayAndTimeString(CultureInfo.CurrentCulture, false) + ": \"" + CommitMessage + "\"";
            return new TextTooltipRenderer(labelText);
        }

        public override bool SearchForText(Framework.Search.SearchCondition searchTerm, out Framework.Search.SearchMatch matchingText)
        {
            return base.SearchForText(searchTerm, out matchingText);
        }
    }
}
