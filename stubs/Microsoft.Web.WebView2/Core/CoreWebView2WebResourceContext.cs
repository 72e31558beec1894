// Stand-in for Microsoft.Web.WebView2.Core (the Edge browser runtime exists on Windows only): kinds of
// resource a request filter applies to.
namespace Microsoft.Web.WebView2.Core
{
    public enum CoreWebView2WebResourceContext
    {
        All,
        Document,
        Stylesheet,
        Image,
        Media,
        Font,
        Script,
        XmlHttpRequest,
        Fetch,
        TextTrack,
        EventSource,
        Websocket,
        Manifest,
        SignedExchange,
        Ping,
        CspViolationReport,
        Other
    }
}
