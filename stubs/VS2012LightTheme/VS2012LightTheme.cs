// Replacement for DockPanelSuite's VS2012 light theme (package DockPanelSuite.ThemeVS2012, not served for
// net48), written on the served DockPanelSuite 3.1.1: the flat blue-on-grey look, with the tab strips,
// captions, auto-hide strip, splitters and drag indicators the DockPanel needs from a theme.
using System.Drawing;
using System.Drawing.Drawing2D;

namespace WeifenLuo.WinFormsUI.Docking
{
    /// <summary>
    /// The theme's controls paint from <see cref="ThemeBase.Skin"/>, so a subclass that changes the
    /// skin's colours in its constructor recolours tabs and captions.
    /// </summary>
    public class VS2012LightTheme : ThemeBase
    {
        public VS2012LightTheme()
        {
            ColorPalette = new DockPanelColorPalette(new VS2012LightPaletteFactory());
            Skin = CreateSkin();
            ShowAutoHideContentOnHover = false;

            Extender.DockPaneCaptionFactory = new VS2012Factories.DockPaneCaptionFactory();
            Extender.DockPaneStripFactory = new VS2012Factories.DockPaneStripFactory();
            Extender.AutoHideStripFactory = new VS2012Factories.AutoHideStripFactory();
            Extender.AutoHideWindowFactory = new VS2012Factories.AutoHideWindowFactory();
            Extender.DockWindowFactory = new VS2012Factories.DockWindowFactory();
            Extender.WindowSplitterControlFactory = new VS2012Factories.WindowSplitterControlFactory();
            Extender.DockPaneSplitterControlFactory = new VS2012Factories.DockPaneSplitterControlFactory();
            Extender.DockOutlineFactory = new VS2012Factories.DockOutlineFactory();
            Extender.DockIndicatorFactory = new VS2012Factories.DockIndicatorFactory();
            Extender.PaneIndicatorFactory = new VS2012Factories.PaneIndicatorFactory();
            Extender.PanelIndicatorFactory = new VS2012Factories.PanelIndicatorFactory();
        }

        private static DockPanelSkin CreateSkin()
        {
            var font = new Font(SystemFonts.MenuFont.FontFamily, 8.25f);
            var skin = new DockPanelSkin();

            var autoHide = skin.AutoHideStripSkin;
            SetGradient(autoHide.DockStripGradient, VS2012Colors.Border);
            autoHide.DockStripBackground.StartColor = VS2012Colors.Background;
            autoHide.DockStripBackground.EndColor = VS2012Colors.Background;
            SetTab(autoHide.TabGradient, VS2012Colors.Background, VS2012Colors.DarkText);
            autoHide.TextFont = font;

            var strip = skin.DockPaneStripSkin;
            strip.TextFont = font;

            var document = strip.DocumentGradient;
            SetGradient(document.DockStripGradient, VS2012Colors.Background);
            SetTab(document.ActiveTabGradient, VS2012Colors.Blue, Color.White);
            SetTab(document.InactiveTabGradient, VS2012Colors.Border, VS2012Colors.GreyText);
            SetTab(document.HoverTabGradient, VS2012Colors.HoverBlue, Color.White);

            var tool = strip.ToolWindowGradient;
            SetGradient(tool.DockStripGradient, VS2012Colors.Background);
            SetTab(tool.ActiveTabGradient, Color.White, VS2012Colors.ToolTabText);
            SetTab(tool.InactiveTabGradient, VS2012Colors.Background, VS2012Colors.DarkText);
            SetTab(tool.HoverTabGradient, VS2012Colors.Background, VS2012Colors.HoverBlue);
            SetTab(tool.ActiveCaptionGradient, VS2012Colors.Blue, Color.White);
            SetTab(tool.InactiveCaptionGradient, VS2012Colors.Background, VS2012Colors.DarkText);
            return skin;
        }

        private static void SetGradient(DockPanelGradient gradient, Color color)
        {
            gradient.StartColor = color;
            gradient.EndColor = color;
            gradient.LinearGradientMode = LinearGradientMode.Vertical;
        }

        private static void SetTab(TabGradient gradient, Color back, Color text)
        {
            SetGradient(gradient, back);
            gradient.TextColor = text;
        }
    }
}
