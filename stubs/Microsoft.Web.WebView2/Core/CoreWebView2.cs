// Stand-in for Microsoft.Web.WebView2.Core.CoreWebView2 (the Edge browser runtime exists on Windows only).
// No page is loaded: Navigate records the address, runs the document request through the request
// filters and their WebResourceRequested handlers, and the control shows the address in place of the page.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2
    {
        private readonly List<KeyValuePair<Regex, CoreWebView2WebResourceContext>> filters = new List<KeyValuePair<Regex, CoreWebView2WebResourceContext>>();
        private readonly Action sourceChanged;

        internal CoreWebView2(CoreWebView2Environment environment, Action sourceChanged)
        {
            Environment = environment;
            this.sourceChanged = sourceChanged;
        }

        public event EventHandler<CoreWebView2WebResourceRequestedEventArgs> WebResourceRequested;

        public CoreWebView2Environment Environment { get; }

        /// <summary>The address last navigated to; "about:blank" before the first navigation.</summary>
        public string Source { get; private set; } = "about:blank";

        /// <summary>
        /// Requests whose address matches <paramref name="uri"/> ('*' matches any run of characters)
        /// and whose kind matches <paramref name="resourceContext"/> raise <see cref="WebResourceRequested"/>.
        /// </summary>
        public void AddWebResourceRequestedFilter(string uri, CoreWebView2WebResourceContext resourceContext)
        {
            var pattern = "^" + Regex.Escape(uri ?? "*").Replace("\\*", ".*") + "$";
            filters.Add(new KeyValuePair<Regex, CoreWebView2WebResourceContext>(new Regex(pattern, RegexOptions.IgnoreCase), resourceContext));
        }

        public void Navigate(string uri)
        {
            if (!Uri.TryCreate(uri, UriKind.Absolute, out _))
                throw new ArgumentException("The address is not an absolute URI: " + uri, nameof(uri));
            Source = uri;
            RaiseIfFiltered(new CoreWebView2WebResourceRequest(uri, "GET"), CoreWebView2WebResourceContext.Document);
            sourceChanged?.Invoke();
        }

        private void RaiseIfFiltered(CoreWebView2WebResourceRequest request, CoreWebView2WebResourceContext context)
        {
            foreach (var filter in filters)
            {
                if ((filter.Value == CoreWebView2WebResourceContext.All || filter.Value == context) && filter.Key.IsMatch(request.Uri))
                {
                    WebResourceRequested?.Invoke(this, new CoreWebView2WebResourceRequestedEventArgs(request, context));
                    return;
                }
            }
        }
    }
}
