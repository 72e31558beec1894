using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ElbeRix.Controls
{
    /// <summary>
    /// A panel filled with a linear gradient from GradientStartColor to GradientEndColor at
    /// GradientAngle, with a border line on the chosen sides.
    /// </summary>
    public class GradientFillPanel : Panel
    {
        [Flags]
        public enum BorderSidesEnum
        {
            None = 0,
            Top = 1,
            Bottom = 2,
            Left = 4,
            Right = 8,
            All = Top | Bottom | Left | Right
        }

        private Color gradientStartColor = Color.LightGray;
        private Color gradientEndColor = Color.Silver;
        private float gradientAngle = 90F;
        private Color borderColor = Color.Gray;
        private BorderSidesEnum borderSides = BorderSidesEnum.None;

        public GradientFillPanel()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        public Color GradientStartColor
        {
            get => gradientStartColor;
            set { gradientStartColor = value; Invalidate(); }
        }

        public Color GradientEndColor
        {
            get => gradientEndColor;
            set { gradientEndColor = value; Invalidate(); }
        }

        public float GradientAngle
        {
            get => gradientAngle;
            set { gradientAngle = value; Invalidate(); }
        }

        public Color BorderColor
        {
            get => borderColor;
            set { borderColor = value; Invalidate(); }
        }

        public BorderSidesEnum BorderSides
        {
            get => borderSides;
            set { borderSides = value; Invalidate(); }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            var rect = ClientRectangle;
            if (rect.Width <= 0 || rect.Height <= 0)
            {
                return;
            }

            using (var brush = new LinearGradientBrush(rect, gradientStartColor, gradientEndColor, gradientAngle))
            {
                e.Graphics.FillRectangle(brush, rect);
            }

            using (var pen = new Pen(borderColor))
            {
                if ((borderSides & BorderSidesEnum.Top) != 0) e.Graphics.DrawLine(pen, rect.Left, rect.Top, rect.Right - 1, rect.Top);
                if ((borderSides & BorderSidesEnum.Bottom) != 0) e.Graphics.DrawLine(pen, rect.Left, rect.Bottom - 1, rect.Right - 1, rect.Bottom - 1);
                if ((borderSides & BorderSidesEnum.Left) != 0) e.Graphics.DrawLine(pen, rect.Left, rect.Top, rect.Left, rect.Bottom - 1);
                if ((borderSides & BorderSidesEnum.Right) != 0) e.Graphics.DrawLine(pen, rect.Right - 1, rect.Top, rect.Right - 1, rect.Bottom - 1);
            }
        }
    }
}
