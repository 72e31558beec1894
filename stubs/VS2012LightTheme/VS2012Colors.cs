// Replacement for DockPanelSuite's VS2012 light theme (not served for net48): the colours of the light look.
using System.Drawing;

namespace WeifenLuo.WinFormsUI.Docking
{
    internal static class VS2012Colors
    {
        public static readonly Color Background = Color.FromArgb(239, 239, 242);
        public static readonly Color Border = Color.FromArgb(204, 206, 219);
        public static readonly Color Blue = Color.FromArgb(0, 122, 204);
        public static readonly Color HoverBlue = Color.FromArgb(28, 151, 234);
        public static readonly Color DarkText = Color.FromArgb(68, 68, 68);
        public static readonly Color GreyText = Color.FromArgb(109, 109, 109);
        public static readonly Color Text = Color.FromArgb(30, 30, 30);
        public static readonly Color ToolTabText = Color.FromArgb(14, 112, 192);
        public static readonly Color Grip = Color.FromArgb(153, 153, 153);
        public static readonly Color ButtonHover = Color.FromArgb(254, 254, 254);
        public static readonly Color Glyph = Color.FromArgb(113, 113, 113);
    }
}
