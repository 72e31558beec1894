/*
 * Builds a CODE_128 barcode bitmap from a specification and checks it three ways: ZXing decodes it
 * back to the value, the corner pixel has the background colour, and the middle row holds the
 * foreground colour.
 */
using System.Drawing;
using System.Linq;
using Connector.EdgeService.Html2Pdf.Html2Pdf.Specifications;
using Connector.EdgeService.Html2PdfBuilder.Html2Pdf;
using Xunit;
using ZXing;

namespace Connector.EdgeService.Tests
{
    public class BarcodeTests
    {
        [Fact]
        public void The_generated_barcode_reads_back_as_its_value_in_the_given_colours()
        {
            // The foreground hex has a leading space, and the Navy check below still expects it to
            // be read as 000080.
            var spec = new BarcodeSpecifications
            {
                Format = BarcodeFormat.CODE_128, Width = 400, Height = 120, Margin = 10,
                ForegroundColorHex = " 000080", BackgroundColorHex = "ffffff", Value = "ELB-4711"
            };

            using (var bitmap = new Html2PdfBarcodeGenerator(spec).Generate(spec.Value))
            {
                Assert.Equal("ELB-4711", new BarcodeReader().Decode(bitmap)?.Text);
                // Pixel (0,0) lies inside the 10-pixel margin, so it must have the white
                // background.
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(0, 0).ToArgb());
                var middleRow = Enumerable.Range(0, bitmap.Width).Select(x => bitmap.GetPixel(x, bitmap.Height / 2).ToArgb());
                Assert.Contains(Color.Navy.ToArgb(), middleRow);
            }
        }
    }
}
