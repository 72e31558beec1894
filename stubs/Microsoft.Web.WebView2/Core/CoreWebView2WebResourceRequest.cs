// Stand-in for Microsoft.Web.WebView2.Core (the Edge browser runtime exists on Windows only): a request the
// page would send, open to changes by a WebResourceRequested handler.
namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2WebResourceRequest
    {
        internal CoreWebView2WebResourceRequest(string uri, string method)
        {
            Uri = uri;
            Method = method;
        }

        public string Uri { get; set; }

        public string Method { get; set; }

        public CoreWebView2HttpRequestHeaders Headers { get; } = new CoreWebView2HttpRequestHeaders();
    }
}
