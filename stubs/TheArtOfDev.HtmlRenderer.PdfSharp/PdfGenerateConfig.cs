// Stand-in for TheArtOfDev.HtmlRenderer.PdfSharp.PdfGenerateConfig (HtmlRenderer.PdfSharp): page size,
// orientation and margins of the generated PDF.
using PdfSharp;
using PdfSharp.Drawing;

namespace TheArtOfDev.HtmlRenderer.PdfSharp
{
    public sealed class PdfGenerateConfig
    {
        private int _marginTop;
        private int _marginBottom;
        private int _marginLeft;
        private int _marginRight;

        /// <summary>
        /// Standard page size, used when no ManualPageSize is set.
        /// </summary>
        public PageSize PageSize { get; set; }

        /// <summary>
        /// Page size in points; when set (non-zero) it is used instead of PageSize.
        /// </summary>
        public XSize ManualPageSize { get; set; }

        public PageOrientation PageOrientation { get; set; }

        // A negative margin is ignored and keeps the current value, as in HtmlRenderer.
        public int MarginTop
        {
            get => _marginTop;
            set { if (value > -1) _marginTop = value; }
        }

        public int MarginBottom
        {
            get => _marginBottom;
            set { if (value > -1) _marginBottom = value; }
        }

        public int MarginLeft
        {
            get => _marginLeft;
            set { if (value > -1) _marginLeft = value; }
        }

        public int MarginRight
        {
            get => _marginRight;
            set { if (value > -1) _marginRight = value; }
        }
    }
}
