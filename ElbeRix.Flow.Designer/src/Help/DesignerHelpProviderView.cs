/*
 * Shows designer help by passing a help address to Process.Start, and shows help errors in a modal
 * error box captioned with HELP_TITLE.
 */
using System.Diagnostics;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Help
{
	public class DesignerHelpProviderView : IHelpProviderView
	{
        private const string HELP_TITLE = "Help";

        public void ShowHelpUrl(string url)
        {
            Process.Start(url);
        }

        public void ShowHelpErrorMessage(string message)
        {
            MessageBox.Show(message, HELP_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
