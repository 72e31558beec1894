using System;
using System.Drawing;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.Canvas.Items;

namespace ElbeRix.Flow.Designer.Canvas.Tests
{
    /// <summary>
    /// The canvas set up as the workflow editor sets it up, with the mouse handlers reachable.
    /// </summary>
    internal class TestCanvas : ObjectCanvas
    {
        public TestCanvas()
        {
            Size = new Size(600, 400);
            ViewScale = 1F;
            ViewLeft = 0F;
            ViewTop = 0F;
            IsRevisionAware = true;
            BackColor = Color.White;
        }

        public void Click(Point p, MouseButtons button = MouseButtons.Left)
        {
            OnMouseDown(new MouseEventArgs(button, 1, p.X, p.Y, 0));
            OnMouseUp(new MouseEventArgs(button, 1, p.X, p.Y, 0));
        }

        public void Drag(Point from, Point to)
        {
            // The pointer comes over the item before the button goes down, as a real mouse does.
            OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, from.X, from.Y, 0));
            OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0));
            OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, (from.X + to.X) / 2, (from.Y + to.Y) / 2, 0));
            OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, to.X, to.Y, 0));
            OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, to.X, to.Y, 0));
        }

        public Bitmap Draw(bool renderAsImage = false)
        {
            var bitmap = new Bitmap(Width, Height);
            using (var g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                Render(g, ViewScale, ViewLeft, ViewTop, renderAsImage);
            }
            return bitmap;
        }

        public static ConnectableItem Box(float x, float y)
        {
            return new ConnectableItem { Location = new PointF(x, y), Size = new SizeF(60, 40) };
        }
    }

    /// <summary>
    /// A plain arrow kind, as the designer's sequence arrow.
    /// </summary>
    internal class TestArrow : ArrowItem
    {
        private readonly Pen pen = new Pen(Color.Black, 2);

        public override Pen Pen => pen;

        public override bool CanConnectToType<T>() => true;
    }

    /// <summary>
    /// A box that takes at most one arrow in.
    /// </summary>
    internal class SingleInputBox : ConnectableItem
    {
        public override bool AcceptsMultipleIncomingConnections(Type arrowType) => false;
    }
}

namespace ElbeRix.Flow.Designer.Canvas.Tests
{
    /// <summary>
    /// A box no arrow may leave, as an end step.
    /// </summary>
    internal class NoOutgoingBox : ElbeRix.Flow.Designer.Canvas.Items.ConnectableItem
    {
        public override bool AcceptsOutgoingConnections(System.Type arrowType) => false;
    }
}
