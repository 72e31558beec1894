// Stand-in for Microsoft.Web.WebView2.Core (the Edge browser runtime exists on Windows only): the event
// data of a request matched by a filter.
namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2WebResourceRequestedEventArgs : System.EventArgs
    {
        internal CoreWebView2WebResourceRequestedEventArgs(CoreWebView2WebResourceRequest request, CoreWebView2WebResourceContext resourceContext)
        {
            Request = request;
            ResourceContext = resourceContext;
        }

        public CoreWebView2WebResourceRequest Request { get; }

        public CoreWebView2WebResourceContext ResourceContext { get; }

        /// <summary>No request is sent here, so nothing waits on the deferral; the handler may still take and close it.</summary>
        public CoreWebView2Deferral GetDeferral() => new CoreWebView2Deferral();
    }
}
