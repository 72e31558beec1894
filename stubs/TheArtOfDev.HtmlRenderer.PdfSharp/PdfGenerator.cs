// Stand-in for TheArtOfDev.HtmlRenderer.PdfSharp.PdfGenerator (HtmlRenderer.PdfSharp): no CSS layout; it puts
// the HTML's text and images on PDF pages in document order through PDFsharp.
using System;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using TheArtOfDev.HtmlRenderer.Core;
using TheArtOfDev.HtmlRenderer.Core.Entities;

namespace TheArtOfDev.HtmlRenderer.PdfSharp
{
    public static class PdfGenerator
    {
        /// <summary>
        /// Renders the HTML into a new PDF document with pages as the config gives; text that does not fit
        /// flows onto further pages. imageLoad is raised for each img tag.
        /// </summary>
        public static PdfDocument GeneratePdf(string html, PdfGenerateConfig config, CssData cssData = null,
            EventHandler<HtmlStylesheetLoadEventArgs> stylesheetLoad = null,
            EventHandler<HtmlImageLoadEventArgs> imageLoad = null)
        {
            DejaVuFontResolver.Register();

            var pageSize = config.ManualPageSize.Width > 0 && config.ManualPageSize.Height > 0
                ? config.ManualPageSize
                : PageSizeConverter.ToSize(config.PageSize == PageSize.Undefined ? PageSize.A4 : config.PageSize);
            if (config.PageOrientation == PageOrientation.Landscape)
            {
                pageSize = new XSize(pageSize.Height, pageSize.Width);
            }

            var document = new PdfDocument();
            using (var writer = new PdfPageWriter(document, pageSize, config))
            {
                new HtmlTextWalker(writer, imageLoad).Write(html ?? string.Empty);
            }

            return document;
        }
    }
}
