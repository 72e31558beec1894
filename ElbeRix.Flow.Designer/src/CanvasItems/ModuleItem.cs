/*
 * Module node on the canvas: a 42 by 42 icon that takes no connections and whose label cannot be
 * edited. Setting AssetColor rebuilds the icon through GetIcon, which recolors the SVG path with
 * ID "bg". The tooltip shows the commit time relative to today followed by the quoted commit
 * message.
 */
using System;
using System.Drawing;
using System.Linq;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.Extensions;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Designer.Tooltips;
using Svg;

namespace ElbeRix.Flow.Designer.CanvasItems
{
    public class ModuleItem : ImageItem
    {
        public Font Font { get; private set; }

        private Color _color = Color.Gray;
        public static readonly Pen BorderPen = new Pen(new SolidBrush(Color.FromArgb(0xFF, 0xE6, 0xE6, 0xE6)));
        public static readonly Pen HoverBorderPen = new Pen(new SolidBrush(Color.White));

        public ModuleItem()
        {
            Size = new SizeF(42, 42);
            Image = new MultiScaleImage("module", 32);
        }

        public override bool AllowLabelEdit => false;

        public override bool AcceptsIncomingConnections(Type arrowType)
        {
            return false;
        }

        public override bool AcceptsOutgoingConnections(Type arrowType)
        {
            return false;
        }

        public static MultiScaleImage GetIcon(Color color)
        {
            return new MultiScaleImage("module", 32, d => ChangeModuleIconColor(d, color), color.ToString());
        }

        public Color AssetColor
        {
            get => _color;
            set
            {
                _color = value;
                // Each assignment builds a new icon, so Image always matches the latest color.
                Image = GetIcon(value);
            }
        }

        public string CommitMessage { get; set; }
        public DateTimeOffset CommitTimestamp { get; set; }
       
        public override ICanvasTooltipRenderer CreateTooltipRenderer()
        {
            // The result reads as the relative day and time, a colon, then the message in double
            // quotes; a null message concatenates as empty quotes.
            return new TextTooltipRenderer(CommitTimestamp.ToRelativeDayAndTimeString(System.Globalization.CultureInfo.CurrentCulture) + ": \"" + CommitMessage + "\"");
        }

        public static SvgDocument ChangeModuleIconColor(SvgDocument svgDocument, Color color)
        {
            // Only direct child paths of the document are searched for the one with ID "bg".
            var path = svgDocument.Children.OfType<SvgPath>().First(p => p.ID == "bg");
            if (path != null)
            {
                path.Fill = new SvgColourServer(color);
            }

            // The same document instance is restyled in place and returned, after its style
            // changes are flushed.
            svgDocument.FlushStyles(true);
            return svgDocument;
        }

        public override bool WantsToShowTooltip => true;

        public ModuleUsageConfiguration Configuration
        {
            get { return Tag as ModuleUsageConfiguration; }
            set { Tag = value; }
        }
    }
}
