/*
 * Tests exporting the designer canvas: RenderAsPdf to a file, ToImage, and the DrawSvg extension
 * on XGraphics. Exported PDFs are read back with PdfSharp. FormContent collects the decompressed
 * streams of every form XObject, where the assertions expect the drawing to be, so PDF operators
 * can be searched for as text. The export shows a message box when it finishes, so
 * ExportClosingMessages closes every open form on a timer while the export call blocks.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Canvas.Extensions;
using ElbeRix.Flow.Designer.Canvas.Items;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Svg;
using Xunit;

namespace ElbeRix.Flow.Designer.Canvas.Tests
{
    public class CanvasExportTests
    {
        /// <summary>
        /// An item that draws its SVG icon into the PDF, as the designer's image items do.
        /// </summary>
        private class SvgIconBox : ConnectableItem
        {
            /// <summary>
            /// The 10 by 10 red SVG is drawn into the item's Bounds.
            /// </summary>
            public override void RenderAsPdf(XGraphics g, RenderState state, bool printFriendly)
            {
                var svg = SvgDocument.FromSvg<SvgDocument>(
                    "<svg xmlns='http://www.w3.org/2000/svg' width='10' height='10'><rect x='0' y='0' width='10' height='10' fill='#ff0000'/></svg>");
                g.DrawSvg(svg, Bounds, XGraphicsExtensions.SvgOptions.None);
            }
        }

        /// <summary>
        /// Runs the export, closing the "completed" message box it shows once it is up.
        /// </summary>
        private static void ExportClosingMessages(ObjectCanvas canvas, string file)
        {
            // The Windows Forms timer ticks on the UI thread while the message box's modal loop
            // pumps messages. Every 300 ms it closes every open form, not only the message box.
            using (var timer = new Timer { Interval = 300 })
            {
                timer.Tick += (s, e) =>
                {
                    // ToList copies OpenForms first, because closing a form changes the collection
                    // while it is being enumerated.
                    foreach (var form in Application.OpenForms.Cast<Form>().ToList())
                        form.Close();
                };
                timer.Start();
                canvas.RenderAsPdf(file, true);
            }
        }

        private static string FormContent(string file)
        {
            var document = PdfReader.Open(file, PdfDocumentOpenMode.Import);
            // The streams are decoded as ASCII and joined, so content from several form XObjects
            // can be searched at once.
            return string.Concat(document.Internals.GetAllObjects().OfType<PdfDictionary>()
                .Where(d => d.Stream != null && d.Elements.GetName("/Subtype") == "/Form")
                .Select(d => Encoding.ASCII.GetString(d.Stream.UnfilteredValue)));
        }

        [Fact]
        public void DrawingIsExportedToAPdfPageSizedToTheItems()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
            try
            {
                using (var canvas = new TestCanvas())
                {
                    // Both boxes are 60 by 40. They span x from 50 to 310 and y from 50 to 190, an
                    // extent of 260 by 140.
                    var a = TestCanvas.Box(50, 50);
                    var b = TestCanvas.Box(250, 150);
                    canvas.Add(new CanvasItem[] { a, b });
                    canvas.Add(new TestArrow { SinkItem = a, TargetItem = b });

                    ExportClosingMessages(canvas, file);
                }

                var document = PdfReader.Open(file, PdfDocumentOpenMode.Import);
                // Adding 24 on each side gives 260 + 48 = 308 points by 140 + 48 = 188 points.
                Assert.Equal(1, document.PageCount);
                // 50..310 by 50..190, with 24 units of padding on each side.
                Assert.Equal(308, (int)document.Pages[0].Width.Point);
                Assert.Equal(188, (int)document.Pages[0].Height.Point);
                // " re" is the PDF rectangle operator, so at least one box outline reached the
                // drawing.
                Assert.Contains(" re", FormContent(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void SvgIconOfAnItemIsDrawnIntoTheExportedPdf()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
            try
            {
                using (var canvas = new TestCanvas())
                {
                    canvas.Add(new SvgIconBox { Location = new PointF(50, 50), Size = new SizeF(40, 40) });
                    ExportClosingMessages(canvas, file);
                }

                // The red fill of the SVG shape is in the drawing.
                Assert.Contains("1 0 0 rg", FormContent(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void EmptyCanvasIsExportedAsABlankPictureAndKeepsItsView()
        {
            using (var canvas = new TestCanvas())
            {
                // The scale is set to 2 to check that the export leaves the caller's view
                // untouched.
                canvas.ViewScale = 2F;

                var images = canvas.ToImage("Empty");

                // Just the blank margin, and the view is as it was.
                Assert.Single(images);
                Assert.Equal(124, images[0].Image.Width);
                Assert.Equal(2F, canvas.ViewScale);
            }
        }

        [Fact]
        public void ShapesInsideAnSvgGroupAreDrawnWithTheGroupsTransform()
        {
            var svg = SvgDocument.FromSvg<SvgDocument>(
                "<svg xmlns='http://www.w3.org/2000/svg' width='10' height='10'><g transform='translate(3,4)'><rect x='0' y='0' width='5' height='5' fill='#ff0000'/></g></svg>");
            var document = new PdfDocument();
            var page = document.AddPage();
            // This draws onto a fresh page directly, so the page's own content stream is read
            // instead of form XObjects.
            using (var g = XGraphics.FromPdfPage(page))
                g.DrawSvg(svg, new RectangleF(0, 0, 10, 10), XGraphicsExtensions.SvgOptions.None);
            var content = Encoding.ASCII.GetString(page.Contents.CreateSingleContent().Stream.UnfilteredValue);

            // The red rectangle is filled while the group's translation is still in force: no
            // graphics state is restored (Q) between the two.
            var translation = content.IndexOf("1 0 0 1 3 4 cm");
            var redFill = content.IndexOf("1 0 0 rg");
            // On failure the whole content stream is shown, so the operator order can be
            // inspected.
            Assert.True(translation >= 0 && redFill > translation, content);
            Assert.DoesNotContain("Q", content.Substring(translation, redFill - translation));
        }
    }
}
