// Stand-in for Microsoft.Web.WebView2.WinForms.WebView2 (the Edge browser runtime exists on Windows only):
// a plain control that lets the code run. It shows no web page, only the address it was sent to.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.WinForms
{
    public class WebView2 : Control, ISupportInitialize
    {
        private double zoomFactor = 1d;
        private Color defaultBackgroundColor = Color.White;

        public WebView2()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        /// <summary>Null until <see cref="EnsureCoreWebView2Async"/> has completed.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CoreWebView2 CoreWebView2 { get; private set; }

        [DefaultValue(null)]
        public CoreWebView2CreationProperties CreationProperties { get; set; }

        [DefaultValue(false)]
        public bool AllowExternalDrop { get; set; }

        public Color DefaultBackgroundColor
        {
            get => defaultBackgroundColor;
            set
            {
                defaultBackgroundColor = value;
                Invalidate();
            }
        }

        [DefaultValue(1d)]
        public double ZoomFactor
        {
            get => zoomFactor;
            // This only repaints the notice, which ignores the factor; the real control zooms the
            // page.
            set
            {
                if (value <= 0)
                    throw new ArgumentOutOfRangeException(nameof(value));
                zoomFactor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Makes <see cref="CoreWebView2"/> ready, in <paramref name="environment"/> or one made from
        /// <see cref="CreationProperties"/>; a second call keeps the first one.
        /// </summary>
        public async Task EnsureCoreWebView2Async(CoreWebView2Environment environment = null)
        {
            if (CoreWebView2 != null)
                return;
            if (environment == null)
            {
                var props = CreationProperties;
                environment = await CoreWebView2Environment.CreateAsync(props?.BrowserExecutableFolder, props?.UserDataFolder,
                    new CoreWebView2EnvironmentOptions(props?.AdditionalBrowserArguments, props?.Language));
            }

            CoreWebView2 = new CoreWebView2(environment, Invalidate);
            Invalidate();
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>
        /// Where the real control shows the page in the browser, this paints the background colour
        /// and a grey notice, with CoreWebView2.Source once that exists; Navigate repaints through
        /// the callback that EnsureCoreWebView2Async hands in.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(defaultBackgroundColor);
            string text = CoreWebView2 == null
                ? "Web content is not available on this platform."
                : "Web content is not available on this platform.\r\n" + CoreWebView2.Source;
            var flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix;
            TextRenderer.DrawText(e.Graphics, text, Font, ClientRectangle, SystemColors.GrayText, flags);
            base.OnPaint(e);
        }
    }
}
