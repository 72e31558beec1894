using System.Drawing;

namespace ElbeRix.Controls.Designable
{
    /// <summary>
    /// The designs shared by the designer's buttons.
    /// </summary>
    public static class CommonDesigns
    {
        public static ControlDesign ButtonDesign { get; } = new ControlDesign
        {
            BorderSize = 0,
            BackColor = Color.FromArgb(10, 100, 244),
            HoverBackColor = Color.FromArgb(82, 144, 245),
            DownBackColor = Color.FromArgb(106, 160, 246),
            ForeColor = Color.White
        };

        public static ControlDesign CancelButtonDesign { get; } = new ControlDesign
        {
            BorderSize = 1,
            BorderColor = Color.FromArgb(10, 100, 244),
            BackColor = Color.White,
            HoverBackColor = Color.FromArgb(235, 242, 254),
            DownBackColor = Color.FromArgb(214, 228, 253),
            ForeColor = Color.FromArgb(10, 100, 244)
        };
    }
}
