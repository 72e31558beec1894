/*
 * View that shows either a help page URL or a help error message.
 */
namespace ElbeRix.Flow.Designer.Help
{
    public interface IHelpProviderView
    {
        void ShowHelpUrl(string url);
        void ShowHelpErrorMessage(string message);
    }
}
