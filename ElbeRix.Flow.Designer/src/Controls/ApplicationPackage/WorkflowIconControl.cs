using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ElbeRix.Flow.Icons;

namespace ElbeRix.Flow.Designer.Controls
{
    /// <summary>
    /// Shows the icon that an ImageString names, over the control's back colour; EmptyImage stands
    /// in when the string names no icon. In OvalMode the back colour is an ellipse.
    /// </summary>
    public class WorkflowIconControl : PictureBox
    {
        private string imageString;

        public WorkflowIconControl()
        {
            SizeMode = PictureBoxSizeMode.CenterImage;
        }

        public Image EmptyImage { get; set; }

        public bool OvalMode { get; set; }

        public string ImageString
        {
            get => imageString;
            set
            {
                imageString = value;
                var size = Math.Max(Math.Min(Width, Height) * 2 / 3, 1);
                var empty = EmptyImage as Bitmap ?? new Bitmap(1, 1);
                Image = string.IsNullOrEmpty(value) ? EmptyImage : IconBuilderFactory.GetWorkflowItemIcon(value, empty, size);
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (!OvalMode)
            {
                base.OnPaintBackground(e);
                return;
            }

            using (var brush = new SolidBrush(Parent?.BackColor ?? SystemColors.Control))
                e.Graphics.FillRectangle(brush, ClientRectangle);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            using (var brush = new SolidBrush(BackColor))
                e.Graphics.FillEllipse(brush, 0, 0, Width - 1, Height - 1);
        }
    }
}
