/*
 * Covers the canvas view layer: swimlanes stacked top to bottom and phases side by side, all
 * painted behind the items. It also tests adding and deleting lanes and phases, zooming around the
 * mouse and the monitoring overlay. Pixel checks use TestCanvas.Draw, which clears a 600 by 400
 * bitmap to white and renders at the current scale and offset.
 */
using System.Drawing;
using System.Linq;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Flow.Designer.Canvas.Swimlanes.Phases;
using Xunit;

namespace ElbeRix.Flow.Designer.Canvas.Tests
{
    public class CanvasViewTests
    {
        [Fact]
        public void SwimlanesAndPhasesAreDrawnBehindTheItems()
        {
            using (var canvas = new TestCanvas())
            {
                // Lanes and phases are drawn only with EnableSwimlanes set.
                canvas.EnableSwimlanes = true;
                canvas.SwimlaneContainer.AddSwimlane(new TopSwimlane(200, new SwimlaneButton { ConfigIcon = new Bitmap(16, 16) }, Color.LightYellow, SwimlaneMode.Online) { Name = "Clerk" });
                canvas.SwimlaneContainer.AddSwimlane(new BottomSwimlane(200, new SwimlaneButton { ConfigIcon = new Bitmap(16, 16) }, Color.LightGreen, SwimlaneMode.Online) { Name = "Manager" });
                canvas.SwimlanePhaseContainer.AddSwimlanePhase(new LeftSwimlanePhase(300) { Name = "Draft" });
                canvas.SwimlanePhaseContainer.AddSwimlanePhase(new RightSwimlanePhase(300) { Name = "Review" });
                var box = TestCanvas.Box(100, 80);
                canvas.Add(box);

                using (var bitmap = canvas.Draw())
                {
                    // The pixels are picked on either side of 200 vertically and of 300
                    // horizontally, the values the lanes and phases are built with.
                    Assert.Equal(Color.LightYellow.ToArgb(), bitmap.GetPixel(200, 150).ToArgb());
                    Assert.Equal(Color.LightGreen.ToArgb(), bitmap.GetPixel(200, 300).ToArgb());
                    // The second phase of a lane is shaded apart from the first.
                    Assert.NotEqual(Color.LightYellow.ToArgb(), bitmap.GetPixel(450, 150).ToArgb());
                    // (130,100) lies inside the box, which spans 100..160 by 80..120, and the box
                    // is painted over the yellow lane.
                    Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(130, 100).ToArgb());
                }
                // The box lies within the top lane, so that lane becomes its parent.
                Assert.Same(canvas.SwimlaneContainer.Swimlanes.First(), box.ParentSwimlane);
            }
        }

        [Fact]
        public void LanesAndStagesAreAddedToAnEmptyCanvas()
        {
            using (var canvas = new TestCanvas())
            {
                canvas.EnableSwimlanes = true;
                // The canvas is rendered once before the click that hits the add button.
                canvas.Draw().Dispose();

                // The add button at the bottom left splits the empty view in the middle.
                canvas.Click(new Point(8, 392));
                // 200 is half the view's 400-pixel height.
                Assert.Equal(200f, canvas.SwimlaneContainer.Swimlanes.OfType<BottomSwimlane>().Single().StartY);

                // Starting from no phases, one AddPhaseOnLeft call leaves two in the container.
                canvas.SwimlanePhaseContainer.AddPhaseOnLeft(new PointF(300, 100));
                Assert.Equal(2, canvas.SwimlanePhaseContainer.SwimlanesPhases.Count());
            }
        }

        [Fact]
        public void DeletingTheLastStageHandsItsRoomToTheStageBeforeIt()
        {
            using (var canvas = new TestCanvas())
            {
                canvas.EnableSwimlanes = true;
                canvas.SwimlaneContainer.AddSwimlane(new TopSwimlane(200, new SwimlaneButton { ConfigIcon = new Bitmap(16, 16) }, Color.LightYellow, SwimlaneMode.Online));
                canvas.SwimlaneContainer.AddSwimlane(new BottomSwimlane(200, new SwimlaneButton { ConfigIcon = new Bitmap(16, 16) }, Color.LightGreen, SwimlaneMode.Online));
                var first = new LeftSwimlanePhase(200);
                var last = new RightSwimlanePhase(400);
                canvas.SwimlanePhaseContainer.AddSwimlanePhase(first);
                canvas.SwimlanePhaseContainer.AddSwimlanePhase(new MidleSwimlanePhase(200, 400));
                canvas.SwimlanePhaseContainer.AddSwimlanePhase(last);

                // The three phases are Left with 200, a middle one from 200 to 400, and Right with
                // 400. Deleting last takes the middle phase out of the list, while last keeps its
                // place and now starts at x 200, taking over the range 200..400.
                canvas.SwimlanePhaseContainer.DeleteSwimlanePhase(last);

                Assert.Equal(new SwimlanePhase[] { first, last }, canvas.SwimlanePhaseContainer.SwimlanesPhases);
                Assert.Equal(200f, last.StartX);
            }
        }

        [Fact]
        public void ZoomKeepsThePointUnderTheMouseAndStopsAtItsBounds()
        {
            using (var canvas = new TestCanvas())
            {
                canvas.Add(TestCanvas.Box(50, 50));
                var mouse = new Point(200, 100);
                var before = canvas.WorkspacePointAtScreenPoint(mouse);

                // One ZoomIn goes from scale 1 to 1.5 and keeps workspace (200,100) under the
                // mouse. Workspace (50,50) lies 150 and 50 units left of and above that point.
                // Scaled by 1.5 those distances become 225 and 75 pixels, which places it at
                // screen (-25,25).
                canvas.ZoomIn(mouse);
                Assert.Equal(1.5f, canvas.ViewScale);
                Assert.Equal(before, canvas.WorkspacePointAtScreenPoint(mouse));
                Assert.Equal(new Point(-25, 25), canvas.ScreenPointAtWorkspacePoint(new PointF(50, 50)));

                // Five more steps at the first step's rate would pass 2.5, but the scale stops
                // there.
                for (var i = 0; i < 5; i++)
                    canvas.ZoomIn(mouse);
                Assert.Equal(2.5f, canvas.ViewScale);

                // Six steps down from 2.5 stop at 0.5, where the canvas reports navigation mode.
                // The point under the mouse is still the one from before any zoom.
                for (var i = 0; i < 6; i++)
                    canvas.ZoomOut(mouse);
                Assert.Equal(0.5f, canvas.ViewScale);
                Assert.True(canvas.InNavigationMode);
                Assert.Equal(before, canvas.WorkspacePointAtScreenPoint(mouse));
            }
        }

        [Fact]
        public void MonitoringOverlayDimsTheCanvasAndPointsDown()
        {
            using (var canvas = new TestCanvas())
            {
                canvas.Add(TestCanvas.Box(50, 50));
                Color corner, tip;
                canvas.ShowOverlay = true;
                using (var bitmap = canvas.Draw())
                {
                    corner = bitmap.GetPixel(5, 5);
                    // (300,397) is the middle of the bottom edge, three pixels above it, where the
                    // downward pointer sits.
                    tip = bitmap.GetPixel(300, 397);
                }

                // The corner is an even grey darker than white, so the overlay dims the view
                // without tinting it.
                Assert.True(corner.R < 255 && corner.R == corner.G && corner.G == corner.B);
                Assert.Equal(Color.FromArgb(0xdd, 0xee, 0xed).ToArgb(), tip.ToArgb());

                // Turning the overlay off restores the white corner on the next render.
                canvas.ShowOverlay = false;
                using (var bitmap = canvas.Draw())
                    Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(5, 5).ToArgb());
            }
        }
    }
}
