// Stand-in for Microsoft.Web.WebView2.WinForms (the Edge browser runtime exists on Windows only): the
// settings a WebView2 control would create its environment from when none is handed in.
namespace Microsoft.Web.WebView2.WinForms
{
    public class CoreWebView2CreationProperties
    {
        public string BrowserExecutableFolder { get; set; }

        public string UserDataFolder { get; set; }

        public string Language { get; set; }

        public string AdditionalBrowserArguments { get; set; }
    }
}
