/*
 * Opens a window containing a WebView2 control, navigates to the start URL, and completes with the
 * first request whose URI begins with the end URL. A TaskCompletionSource takes whichever outcome
 * comes first: that request as Success, a closed window as UserCancel, or a cancelled token as
 * Timeout. TrySetResult ignores every later outcome.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using IdentityModel.OidcClient.Browser;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;

namespace ElbeRix.Flow.Designer.Hub
{
    /// <summary>
    /// The OIDC client's browser: a window with an embedded web view that shows the login page and
    /// ends when the login server redirects to the end URL. Closing the window cancels the sign-in.
    /// </summary>
    public class WinFormsWebView : IBrowser
    {
        private readonly string _title;
        private readonly int _width;
        private readonly int _height;

        public WinFormsWebView(string title, int width, int height)
        {
            _title = title;
            _width = width;
            _height = height;
        }

        public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
        {
            using (var form = new Form { Text = _title, Width = _width, Height = _height, StartPosition = FormStartPosition.CenterScreen })
            using (var webView = new WebView2 { Dock = DockStyle.Fill })
            {
                var result = new TaskCompletionSource<BrowserResult>();
                form.Controls.Add(webView);
                form.FormClosed += (s, e) => result.TrySetResult(new BrowserResult { ResultType = BrowserResultType.UserCancel });
                // The registration is disposed when the method returns, so a later cancellation no
                // longer reaches the result.
                using (cancellationToken.Register(() => result.TrySetResult(new BrowserResult { ResultType = BrowserResultType.Timeout })))
                {
                    form.Show();
                    // CoreWebView2 is null until this await completes, which is why the filter and
                    // the handler are attached only afterwards.
                    await webView.EnsureCoreWebView2Async();
                    // WebResourceRequested fires only for URIs that match a registered filter. The
                    // trailing wildcard lets the redirect through along with its query string.
                    webView.CoreWebView2.AddWebResourceRequestedFilter(options.EndUrl + "*", CoreWebView2WebResourceContext.All);
                    webView.CoreWebView2.WebResourceRequested += (s, e) =>
                    {
                        if (e.Request.Uri.StartsWith(options.EndUrl, StringComparison.OrdinalIgnoreCase))
                            result.TrySetResult(new BrowserResult { ResultType = BrowserResultType.Success, Response = e.Request.Uri });
                    };
                    webView.CoreWebView2.Navigate(options.StartUrl);
                    // Leaving the using blocks disposes the web view and the form, which also
                    // closes the window after a success.
                    return await result.Task;
                }
            }
        }
    }
}
