using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Controls.Designable
{
    /// <summary>
    /// A flat button that takes its colours, font and border from its <see cref="Design"/>;
    /// a disabled button is drawn greyed.
    /// </summary>
    public class DesignableButton : Button, IDesignableControl
    {
        private ControlDesign design;

        public DesignableButton()
        {
            FlatStyle = FlatStyle.Flat;
        }

        public ControlDesign Design
        {
            get => design;
            set
            {
                design = value;
                ApplyDesign();
            }
        }

        protected override void OnEnabledChanged(System.EventArgs e)
        {
            base.OnEnabledChanged(e);
            ApplyDesign();
        }

        private void ApplyDesign()
        {
            if (design == null)
                return;

            FlatStyle = FlatStyle.Flat;
            if (design.Font != null)
                Font = design.Font;
            if (!design.ForeColor.IsEmpty)
                ForeColor = Enabled ? design.ForeColor : SystemColors.GrayText;
            if (!design.BackColor.IsEmpty)
            {
                BackColor = design.BackColor;
                UseVisualStyleBackColor = false;
            }
            FlatAppearance.BorderSize = design.BorderSize;
            if (!design.BorderColor.IsEmpty)
                FlatAppearance.BorderColor = design.BorderColor;
            FlatAppearance.MouseOverBackColor = design.HoverBackColor.IsEmpty ? Color.Empty : design.HoverBackColor;
            FlatAppearance.MouseDownBackColor = design.DownBackColor.IsEmpty ? Color.Empty : design.DownBackColor;
            Invalidate();
        }
    }
}
