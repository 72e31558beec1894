// Replacement for DockPanelSuite's VS2012 light theme (not served for net48): fills the library's colour
// palette (read by ThemeBase.ApplyTo and the tool strip renderer) with the light colours.
using System.Drawing;

namespace WeifenLuo.WinFormsUI.Docking
{
    internal sealed class VS2012LightPaletteFactory : IPaletteFactory
    {
        public void Initialize(DockPanelColorPalette palette)
        {
            palette.MainWindowActive.Background = VS2012Colors.Background;

            palette.AutoHideStripDefault.Background = VS2012Colors.Background;
            palette.AutoHideStripDefault.Border = VS2012Colors.Border;
            palette.AutoHideStripDefault.Text = VS2012Colors.DarkText;
            palette.AutoHideStripHovered.Background = VS2012Colors.Background;
            palette.AutoHideStripHovered.Border = VS2012Colors.HoverBlue;
            palette.AutoHideStripHovered.Text = VS2012Colors.HoverBlue;

            SetTab(palette.TabSelectedActive, VS2012Colors.Blue, Color.White);
            SetTab(palette.TabSelectedInactive, VS2012Colors.Border, VS2012Colors.GreyText);
            SetTab(palette.TabUnselectedHovered, VS2012Colors.HoverBlue, Color.White);
            palette.TabUnselected.Background = VS2012Colors.Background;
            palette.TabUnselected.Text = VS2012Colors.Text;

            palette.ToolWindowCaptionActive.Background = VS2012Colors.Blue;
            palette.ToolWindowCaptionActive.Text = Color.White;
            palette.ToolWindowCaptionActive.Button = Color.White;
            palette.ToolWindowCaptionActive.Grip = Color.FromArgb(89, 168, 222);
            palette.ToolWindowCaptionInactive.Background = VS2012Colors.Background;
            palette.ToolWindowCaptionInactive.Text = VS2012Colors.DarkText;
            palette.ToolWindowCaptionInactive.Button = VS2012Colors.Text;
            palette.ToolWindowCaptionInactive.Grip = VS2012Colors.Grip;

            palette.ToolWindowTabSelectedActive.Background = Color.White;
            palette.ToolWindowTabSelectedActive.Text = VS2012Colors.ToolTabText;
            palette.ToolWindowTabSelectedInactive.Background = Color.White;
            palette.ToolWindowTabSelectedInactive.Text = VS2012Colors.ToolTabText;
            palette.ToolWindowTabUnselected.Background = VS2012Colors.Background;
            palette.ToolWindowTabUnselected.Text = VS2012Colors.DarkText;
            palette.ToolWindowTabUnselectedHovered.Background = VS2012Colors.Background;
            palette.ToolWindowTabUnselectedHovered.Text = VS2012Colors.HoverBlue;
            palette.ToolWindowBorder = VS2012Colors.Border;
            palette.ToolWindowSeparator = VS2012Colors.Border;

            palette.DockTarget.Background = Color.FromArgb(245, 245, 245);
            palette.DockTarget.Border = VS2012Colors.Border;
            palette.DockTarget.ButtonBackground = Color.FromArgb(245, 245, 245);
            palette.DockTarget.ButtonBorder = VS2012Colors.Border;
            palette.DockTarget.GlyphArrow = VS2012Colors.Blue;
            palette.DockTarget.GlyphBackground = Color.White;
            palette.DockTarget.GlyphBorder = VS2012Colors.Blue;
        }

        private static void SetTab(TabPalette tab, Color back, Color text)
        {
            tab.Background = back;
            tab.Text = text;
            tab.Button = text;
        }
    }
}
