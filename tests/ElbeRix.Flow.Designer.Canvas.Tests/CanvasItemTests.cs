/*
 * Exercises the designer canvas through TestCanvas. Items and arrows are added either directly
 * with Add or by simulated clicks and drags, and each test then checks the connection graph, the
 * selection, the canvas state or pixels of the rendered 600 by 400 bitmap. The mouse-driven arrow
 * tests first install the same ConnectableItemClick handler as the designer. Whether an arrow may
 * end on an item, or an item may be dropped into an arrow, then follows from the item subclasses
 * SingleInputBox and NoOutgoingBox.
 */
using System.Drawing;
using System.Linq;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.States;
using Xunit;

namespace ElbeRix.Flow.Designer.Canvas.Tests
{
    public class CanvasItemTests
    {
        /// <summary>
        /// An arrow being drawn may end on a clicked item only if that item accepts one more
        /// incoming connection of the pending arrow's kind.
        /// </summary>
        private static void AllowAsTheDesignerDoes(TestCanvas canvas)
        {
            canvas.ConnectableItemClick += (s, e) =>
                e.CanConnectArrow = e.Item.CanAddIncomingConnection<ArrowItem>(e.Arrow);
        }

        [Fact]
        public void ItemsAndArrowAreAddedConnectedAndDrawn()
        {
            using (var canvas = new TestCanvas())
            {
                // Boxes are 60 by 40, so a spans 50..110 by 50..90 and b spans 250..310 by 50..90.
                // At scale 1 with no offset, these are also screen pixels.
                var a = TestCanvas.Box(50, 50);
                var b = TestCanvas.Box(250, 50);
                canvas.Add(new CanvasItem[] { a, b });
                ArrowItem created = null;
                canvas.ArrowCreated += (s, e) => created = e.Arrow;
                // SinkItem is the start and TargetItem the end, which is why the arrow shows up
                // among a's outbound connections with b as a's next item.
                var arrow = new TestArrow { SinkItem = a, TargetItem = b };
                canvas.Add(arrow);

                Assert.Same(arrow, created);
                Assert.Equal(new[] { arrow }, a.OutboundConnections.Select(c => c.Arrow));
                Assert.Equal(new[] { b }, a.NextItems<ConnectableItem>());
                Assert.True(canvas.IsDirty);

                using (var bitmap = canvas.Draw())
                {
                    // The box outline is black, and so is the arrow between the boxes.
                    Assert.Equal(Color.Black.ToArgb(), bitmap.GetPixel(50, 70).ToArgb());
                    // x 180 lies in the gap between a's right edge at 110 and b's left edge at
                    // 250, at the boxes' middle height, so only the arrow can colour it.
                    Assert.NotEqual(Color.White.ToArgb(), bitmap.GetPixel(180, 70).ToArgb());
                    // y 150 is below both boxes, which end at y 90, so nothing is drawn there.
                    Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(180, 150).ToArgb());
                }
            }
        }

        [Fact]
        public void ItemIsSelectedAndMovedWithTheMouse()
        {
            using (var canvas = new TestCanvas())
            {
                var a = TestCanvas.Box(50, 50);
                canvas.Add(a);

                // The drag presses at (80,70) inside a and releases at (120,100). That offset of
                // (40,30) moves a from (50,50) to (90,80), so it now spans 90..150 by 80..120 and
                // covers the pixel checked below.
                canvas.Drag(new Point(80, 70), new Point(120, 100));

                Assert.Equal(new BoundedItem[] { a }, canvas.GetSelectedItems());
                Assert.Equal(new PointF(90, 80), a.Location);
                // After the button is released the canvas is back in no state, so no drag stays
                // pending.
                Assert.Equal(StateInformation.States.None, canvas.State);
                using (var bitmap = canvas.Draw())
                {
                    // A selected box is filled light blue.
                    Assert.Equal(Color.LightBlue.ToArgb(), bitmap.GetPixel(120, 100).ToArgb());
                }
            }
        }

        [Fact]
        public void ArrowIsDrawnFromOneItemToAnotherWithTheMouse()
        {
            using (var canvas = new TestCanvas())
            {
                var a = TestCanvas.Box(50, 50);
                var b = TestCanvas.Box(250, 50);
                canvas.Add(new CanvasItem[] { a, b });
                AllowAsTheDesignerDoes(canvas);
                ObjectCanvas.ArrowModifiedEventArgs modified = null;
                canvas.ArrowModified += (s, e) => modified = e;

                // The click on a comes before StartArrow, and the new arrow has a as its start;
                // the second click, inside b, gives the arrow its end.
                canvas.Click(new Point(80, 70));
                canvas.StartArrow<TestArrow>();
                Assert.True(canvas.IsAddingArrow);
                canvas.Click(new Point(280, 70));

                var arrow = canvas.Items.Arrows.Single();
                Assert.Same(a, arrow.SinkItem);
                Assert.Same(b, arrow.TargetItem);
                Assert.Same(b, modified.NewTargetItem);
                // With both ends set, no half-drawn arrow remains and the canvas leaves
                // arrow-adding mode.
                Assert.False(canvas.HasNonCompleteArrow);
                Assert.Equal(StateInformation.States.None, canvas.State);
            }
        }

        [Fact]
        public void ArrowIsNotConnectedToAnItemThatTakesNoMoreArrows()
        {
            using (var canvas = new TestCanvas())
            {
                var a = TestCanvas.Box(50, 50);
                var c = TestCanvas.Box(50, 200);
                // b takes only one incoming arrow, and c's arrow fills that place before the
                // mouse-drawn arrow from a reaches it.
                var b = new SingleInputBox { Location = new PointF(250, 50), Size = new SizeF(60, 40) };
                canvas.Add(new CanvasItem[] { a, b, c });
                canvas.Add(new TestArrow { SinkItem = c, TargetItem = b });
                AllowAsTheDesignerDoes(canvas);

                canvas.Click(new Point(80, 70));
                canvas.StartArrow<TestArrow>();
                canvas.Click(new Point(280, 70));

                // The refused arrow stays on the canvas, attached to a with no end, and the canvas
                // keeps waiting for another target.
                var pending = canvas.Items.Arrows.Single(x => x.SinkItem == a);
                Assert.Null(pending.TargetItem);
                Assert.True(canvas.IsAddingArrow);
                Assert.Single(b.InboundConnections);
            }
        }

        [Fact]
        public void ItemDroppedOnAnArrowIsOnlyInsertedWhenItTakesThatArrowBothWays()
        {
            using (var canvas = new TestCanvas())
            {
                var a = TestCanvas.Box(50, 50);
                var b = TestCanvas.Box(450, 50);
                var free = TestCanvas.Box(200, 250);
                var refusing = new NoOutgoingBox { Location = new PointF(350, 250), Size = new SizeF(60, 40) };
                canvas.Add(new CanvasItem[] { a, b, free, refusing });
                var arrow = new TestArrow { SinkItem = a, TargetItem = b };
                canvas.Add(arrow);

                // Dragging refusing from (380,270) to (250,72) moves it by (-130,-198) to
                // (220,52), across the a-to-b arrow. Since it takes no outgoing arrow, the arrow
                // keeps b as its end and refusing gets no connections.
                canvas.Drag(new Point(380, 270), new Point(250, 72));
                Assert.Same(b, arrow.TargetItem);
                Assert.Empty(refusing.Connections);

                // free moves by (20,-198) to the same place, (220,52). It takes the arrow both
                // ways, so the arrow now ends at free and a new connection leads on from free to
                // b.
                canvas.Drag(new Point(230, 270), new Point(250, 72));
                Assert.Same(free, arrow.TargetItem);
                Assert.Equal(new[] { b }, free.NextItems<ConnectableItem>());
            }
        }
    }
}
