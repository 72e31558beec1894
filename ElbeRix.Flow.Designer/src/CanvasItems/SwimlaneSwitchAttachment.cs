/*
 * Draws a small, fixed-size marker where a sequence arrow crosses a swimlane splitter. The marker
 * is shaded from the splitter's lane at the top to the lane below it at the bottom, with a
 * settings icon centred on top. The constructor looks up both lanes once, so the colours follow
 * the lanes found when the marker was created. The marker cannot be dragged.
 */
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using PdfSharp.Drawing;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace ElbeRix.Flow.Designer.CanvasItems
{
	internal class SwimlaneSwitchAttachment : ArrowAttachmentItem
	{
		private static readonly MultiScaleImage settingsImage = new MultiScaleImage("icon-lane-settings", 12);
		private readonly Swimlane firstSwimlane;
		private readonly Swimlane secondSwimlane;

		protected override SizeF Size
		{
			get { return new SizeF(16, 16); }
		}

		protected IntersectionT<SwimlaneSplitter> Intersection { get; set; }

		public override bool Draggable
		{
			get { return false; }
		}

		public SwimlaneSwitchAttachment(SequenceArrow arrow, IntersectionT<SwimlaneSplitter> intersection)
			: base(arrow)
		{
			this.Intersection = intersection;
			this.Positioning = AttachmentPositioning.Absolute;
            // The marker sits at the crossing point found for the splitter.
            this.Position = Intersection.IntersectionPoint;
            this.firstSwimlane = intersection.IntersectedObject.Swimlane;
			// The second lane is the one the canvas swimlane container reports as lower than the
			// splitter's lane.
			this.secondSwimlane = this.Arrow.Canvas.SwimlaneContainer.LowerSwimlane(intersection.IntersectedObject.Swimlane);
		}

		public override void Render(Graphics g, RenderState state, bool renderAsImage)
		{
			// Machine lanes are shaded light gray instead of with their own back colour.
			var firstColor = firstSwimlane.IsMachineSwimlane() ? Color.LightGray : firstSwimlane.BackColor;
			var secondColor = secondSwimlane.IsMachineSwimlane() ? Color.LightGray : secondSwimlane.BackColor;
			Image image = settingsImage.GetImage(this.Arrow.Canvas.ViewScale);
			// The box grows to the icon's size when the bounds are smaller than the icon, so the
			// icon always fits inside.
			var b = new RectangleF(Bounds.X, Bounds.Y, Math.Max(settingsImage.Width, Bounds.Width),
					Math.Max(settingsImage.Height, Bounds.Height));
			g.FillRectangle(new LinearGradientBrush(b, firstColor, secondColor, 90f), b);
			// Centres the icon with a one-pixel shift: for a box 16 wide and an icon 10 wide, the
			// left offset is (16 - 10 + 2) / 2 = 4 rather than 3.
			g.DrawImageNoScaleTransform(image, b.Left + (b.Width - settingsImage.Width + 2) / 2,
										b.Top + (b.Height - settingsImage.Height + 2) / 2);
			// The border is black while hovered and gray otherwise.
			g.DrawRoundRectangle(state == RenderState.Hover ? Pens.Black : Pens.Gray, b.Location.X, b.Location.Y, b.Width,
								 b.Height, 1f);
		}

		public override void RenderAsPdf(XGraphics g, RenderState state, bool printFriendly)
		{

		}

		// The canvas navigator draws only arrows and images; attachments leave no miniature.
		public override void RenderAsMiniature(Graphics g, float scale)
		{
		}
	}
}
