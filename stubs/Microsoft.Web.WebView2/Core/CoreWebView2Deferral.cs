// Stand-in for Microsoft.Web.WebView2.Core (the Edge browser runtime exists on Windows only): the token a
// handler takes to finish a request later; no request waits on it here.
using System;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2Deferral : IDisposable
    {
        public bool IsCompleted { get; private set; }

        public void Complete() => IsCompleted = true;

        public void Dispose() => Complete();
    }
}
