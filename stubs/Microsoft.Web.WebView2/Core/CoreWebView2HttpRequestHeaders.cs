// Stand-in for Microsoft.Web.WebView2.Core (the Edge browser runtime exists on Windows only): the headers
// of a request the page would send.
using System;
using System.Collections.Generic;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2HttpRequestHeaders
    {
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public void SetHeader(string name, string value) => headers[name] = value;

        public string GetHeader(string name) => headers.TryGetValue(name, out var value) ? value : null;

        public bool Contains(string name) => headers.ContainsKey(name);
    }
}
