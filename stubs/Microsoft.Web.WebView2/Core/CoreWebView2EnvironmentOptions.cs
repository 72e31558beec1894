// Stand-in for Microsoft.Web.WebView2.Core (the Edge browser runtime exists on Windows only): the options
// a browser environment is created with; kept, nothing reads them here.
namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2EnvironmentOptions
    {
        public CoreWebView2EnvironmentOptions(string additionalBrowserArguments = null, string language = null, string targetCompatibleBrowserVersion = null, bool allowSingleSignOnUsingOSPrimaryAccount = false)
        {
            AdditionalBrowserArguments = additionalBrowserArguments;
            Language = language;
            TargetCompatibleBrowserVersion = targetCompatibleBrowserVersion;
            AllowSingleSignOnUsingOSPrimaryAccount = allowSingleSignOnUsingOSPrimaryAccount;
        }

        public string AdditionalBrowserArguments { get; set; }

        public string Language { get; set; }

        public string TargetCompatibleBrowserVersion { get; set; }

        public bool AllowSingleSignOnUsingOSPrimaryAccount { get; set; }
    }
}
