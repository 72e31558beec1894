/*
 * Docking theme that starts from the VS2012 light look and, in its constructor, recolors some skin
 * entries: the auto-hide strip, the active tool-window tab text and caption, and the document tab
 * gradients.
 */
using System.Drawing;
using WeifenLuo.WinFormsUI.Docking;

namespace ElbeRix.Flow.Designer
{
    public class ElberixTheme : VS2012LightTheme
    {
        public ElberixTheme()
        {
            Color nvaRegularBlue = Color.FromArgb(0, 170, 229);
            Color nvaInactiveBlue = Color.FromArgb(10, 180, 239);
            Color lightBlue = Color.FromArgb(0, 170, 229);

            Skin.AutoHideStripSkin.DockStripGradient.StartColor = nvaRegularBlue;
            Skin.DockPaneStripSkin.ToolWindowGradient.ActiveTabGradient.TextColor = nvaRegularBlue;
            Skin.DockPaneStripSkin.ToolWindowGradient.ActiveCaptionGradient.StartColor = nvaRegularBlue;
            Skin.DockPaneStripSkin.DocumentGradient.ActiveTabGradient.StartColor = nvaRegularBlue;
            // lightBlue has the same value as nvaRegularBlue, so the active caption gradient
            // starts and ends on one color.
            Skin.DockPaneStripSkin.ToolWindowGradient.ActiveCaptionGradient.EndColor = lightBlue;
            Skin.DockPaneStripSkin.DocumentGradient.InactiveTabGradient.EndColor = nvaInactiveBlue;
        }
    }
}
