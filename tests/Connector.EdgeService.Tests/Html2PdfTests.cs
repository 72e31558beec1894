/*
 * Renders small HTML pages to PDF, through both the task executor and the static converter, then
 * reopens the bytes with PdfSharp in import mode to check page count, size, orientation and
 * images. Each page wraps its body in Page. Metadata supplies A4 with 72-point margins on every
 * side, and the manual-size and error tests change one field of it at a time. The merge tests feed
 * GeneratePdf output straight back in as PdfMergeRecord data.
 */
using System;
using System.IO;
using Connector.EdgeService.Html2Pdf;
using Connector.EdgeService.Html2PdfBuilder;
using Connector.EdgeService.Html2PdfBuilder.Html2Pdf;
using PdfDocument = PdfSharp.Pdf.PdfDocument;
using PdfPage = PdfSharp.Pdf.PdfPage;
using PdfSharp.Pdf.IO;
using Xunit;

namespace Connector.EdgeService.Tests
{
    public class Html2PdfTests
    {
        /// <summary>
        /// {0} receives the body markup; the head is present because the converter rejects HTML
        /// without one, as a test below shows.
        /// </summary>
        private const string Page = "<html><head><title>t</title></head><body>{0}</body></html>";

        private static PdfDocument Read(Stream pdf) => PdfReader.Open(pdf, PdfDocumentOpenMode.Import);

        private static PdfMetadata Metadata(PageOrientation orientation = PageOrientation.Portrait) => new PdfMetadata
        {
            PageSize = PdfSharp.PageSize.A4,
            PageOrientation = orientation,
            MarginTop = "72", MarginBottom = "72", MarginLeft = "72", MarginRight = "72"
        };

        /// <summary>
        /// Counts entries in the page's /XObject resource dictionary, where embedded images are
        /// registered; a page with no such dictionary counts as zero.
        /// </summary>
        private static int ImageCount(PdfPage page)
        {
            var xObjects = page.Resources.Elements.GetDictionary("/XObject");
            return xObjects == null ? 0 : xObjects.Elements.Count;
        }

        [Fact]
        public void A_task_with_a_barcode_becomes_a_pdf_with_the_barcode_image()
        {
            var config = new Html2PdfTaskConfig
            {
                Html = string.Format(Page, "<p>Order 4711</p><barcode type=\"QR_CODE\" width=\"50\" height=\"50\">4711</barcode>"),
                PageSize = PdfSharp.PageSize.A5
            };

            // On an A5 page, the QR barcode tag must become exactly one image on the single page,
            // and the page width must match A5 to within 1 point.
            using (var pdf = Read(new Html2PdfExecutor(config).Execute()))
            {
                Assert.Equal(1, pdf.PageCount);
                Assert.Equal(PdfSharp.PageSizeConverter.ToSize(PdfSharp.PageSize.A5).Width, pdf.Pages[0].Width.Point, 1);
                Assert.Equal(1, ImageCount(pdf.Pages[0]));
                Assert.Equal("Elberix Flow (www.elberix.example)", pdf.Info.Creator);
            }
        }

        [Fact]
        public void Landscape_swaps_the_page_sides_and_pagebreak_tags_start_new_pages()
        {
            var html = string.Format(Page, "one<pagebreak></pagebreak>two<pagebreak></pagebreak>three");
            // Two pagebreak tags give three pages. Landscape A4 swaps 595 x 842 points to 842 wide
            // by 595 high, checked on the last page to zero decimal places.
            using (var pdf = Read(Html2PdfConverter.GeneratePdf(html, "p { color: red }", null, Metadata(PageOrientation.Landscape))))
            {
                Assert.Equal(3, pdf.PageCount);
                Assert.Equal(842, pdf.Pages[2].Width.Point, 0);
                Assert.Equal(595, pdf.Pages[2].Height.Point, 0);
            }
        }

        [Fact]
        public void A_manual_page_size_is_kept_upright_and_grows_to_hold_its_margins()
        {
            // Landscape is set, but the assertions show that a manual size is not swapped: 100 x
            // 300 stays taller than wide.
            var metadata = Metadata(PageOrientation.Landscape);
            metadata.ManualPageLayout = true;
            metadata.ManualXSize = "100";
            metadata.ManualYSize = "300";

            using (var pdf = Read(Html2PdfConverter.GeneratePdf(string.Format(Page, "label"), null, null, metadata)))
            {
                // X 100 is narrower than its margins 72+72, so the width becomes 72 + 144.
                Assert.Equal(216, pdf.Pages[0].Width.Point, 0);
                // 300 already exceeds the 144 points of top and bottom margin, so the height stays
                // as given.
                Assert.Equal(300, pdf.Pages[0].Height.Point, 0);
            }
        }

        [Fact]
        public void Invalid_settings_and_html_without_head_are_rejected()
        {
            // Both faults are collected into one message, joined by a comma and a space. A
            // whitespace-only manual X size counts as non-empty and is rejected.
            var metadata = Metadata();
            metadata.MarginTop = "ten";
            metadata.ManualXSize = " ";
            var error = Assert.Throws<InvalidOperationException>(() =>
                Html2PdfConverter.GeneratePdf(string.Format(Page, "x"), null, null, metadata));
            Assert.Equal("Margin Top must be an integer. Current value: ten, Manual X-size must be an integer or empty. Current value:  ", error.Message);

            error = Assert.Throws<InvalidOperationException>(() =>
                Html2PdfConverter.GeneratePdf("<html><body>no head</body></html>", null, null, Metadata()));
            Assert.Contains("missing <head>", error.Message);
        }

        [Fact]
        public void MergePdfPages_puts_the_first_pdf_before_the_chosen_pages_of_the_second()
        {
            // This gives two portrait pages and three landscape pages. StartPage 2 with EndPage 0
            // takes landscape pages 2 and 3, so 2 + 2 = 4 pages are merged. Index 1 is then the
            // last portrait page and index 2 the first landscape page taken.
            var portrait = Html2PdfConverter.GeneratePdf(string.Format(Page, "a<pagebreak/>b"), null, null, Metadata());
            var landscape = Html2PdfConverter.GeneratePdf(string.Format(Page, "1<pagebreak/>2<pagebreak/>3"), null, null, Metadata(PageOrientation.Landscape));

            using (var merged = Read(Html2PdfConverter.MergePdfPages(
                       new PdfMergeRecord { Data = portrait, UseAllPages = true },
                       new PdfMergeRecord { Data = landscape, StartPage = 2, EndPage = 0 })))
            {
                Assert.Equal(4, merged.PageCount);
                Assert.True(merged.Pages[1].Width.Point < merged.Pages[1].Height.Point);
                Assert.True(merged.Pages[2].Width.Point > merged.Pages[2].Height.Point);
            }
        }

        [Fact]
        public void A_page_range_that_ends_before_it_starts_adds_no_pages()
        {
            var pdf = Html2PdfConverter.GeneratePdf(string.Format(Page, "1<pagebreak/>2<pagebreak/>3"), null, null, Metadata());
            // StartPage 3 with EndPage 2 selects nothing, so only the single page of first
            // remains.
            var empty = new PdfMergeRecord { Data = pdf, StartPage = 3, EndPage = 2 };
            var first = new PdfMergeRecord { Data = Html2PdfConverter.GeneratePdf(string.Format(Page, "x"), null, null, Metadata()), UseAllPages = true };

            using (var merged = Read(Html2PdfConverter.MergePdfPages(first, empty)))
            {
                Assert.Equal(1, merged.PageCount);
            }
        }
    }
}
