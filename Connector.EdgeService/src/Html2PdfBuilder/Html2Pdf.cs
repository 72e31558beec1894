/*
 * Public entry points for PDF building. GeneratePdf copies the caller's layout settings and image
 * resolver into a task config and has Html2PdfExecutor render the HTML. MergePdfPages copies
 * chosen page ranges of two PDFs into one new document. Both return an in-memory stream positioned
 * at its start. PdfMetadata and PdfMergeRecord carry the caller's settings, with margins and
 * manual sizes as strings.
 */
using System;
using System.IO;
using Connector.EdgeService.Html2Pdf;
using Connector.EdgeService.Html2PdfBuilder.Html2Pdf;

namespace Connector.EdgeService.Html2PdfBuilder
{
    public static class Html2PdfConverter
    {
        public static Stream GeneratePdf(string html, string stylesheet, Func<string, Stream> imageResolver, PdfMetadata metadata)
        {
            var html2PdfTaskConfig = new Html2PdfTaskConfig
            {
                Html = html,
                Stylesheet = stylesheet,
                ImagesData = imageResolver,
                TaskConfigVersion = 2,
                PageSize = metadata.PageSize,
                PageOrientation = (PdfSharp.PageOrientation)(metadata.PageOrientation ?? PageOrientation.Portrait),
                MarginBottom = metadata.MarginBottom,
                MarginTop = metadata.MarginTop,
                MarginLeft = metadata.MarginLeft,
                MarginRight = metadata.MarginRight,
                ManualXSize = metadata.ManualXSize,
                ManualYSize = metadata.ManualYSize,
                ManualPageLayout = metadata.ManualPageLayout
            };
            return new Html2PdfExecutor(html2PdfTaskConfig).Execute();
        }

        /// <summary>
        /// Pages of the first record come before those of the second. The temporary document is
        /// disposed after saving, but the returned stream stays open for the caller.
        /// </summary>
        public static Stream MergePdfPages(PdfMergeRecord firstPdf, PdfMergeRecord secondPdf)
        {
            var stream = new MemoryStream();
            using (var pdfDocument = new PdfSharp.Pdf.PdfDocument())
            {
                Html2PdfExecutor.AddPdfPages(pdfDocument, firstPdf);
                Html2PdfExecutor.AddPdfPages(pdfDocument, secondPdf);
                pdfDocument.Save(stream);
            }
            // Rewound so the caller reads the merged PDF from its first byte.
            stream.Position = 0;
            return stream;
        }
    }

    public class PdfMetadata
    {
        public PdfSharp.PageSize PageSize { get; set; }

        public PageOrientation? PageOrientation { get; set; } = Connector.EdgeService.Html2Pdf.PageOrientation.Portrait;

        public string MarginTop { get; set; }

        public string MarginBottom { get; set; }

        public string MarginLeft { get; set; }

        public string MarginRight { get; set; }

        public string ManualXSize { get; set; } = string.Empty;

        public string ManualYSize { get; set; } = string.Empty;

        public bool ManualPageLayout { get; set; }
    }

    public class PdfMergeRecord
    {
        public Stream Data { get; set; }

        /// <summary>
        /// StartPage and EndPage are 1-based and truncated to int by AddPdfPages; UseAllPages
        /// ignores both.
        /// </summary>
        public decimal StartPage { get; set; }

        public decimal EndPage { get; set; }

        public bool UseAllPages { get; set; }
    }
}
