/*
 * Renders one barcode as a bitmap with ZXing. The constructor turns a BarcodeSpecifications into a
 * format, size, margin, colors and font. It falls back to black on lime green and 10-point Arial
 * regular for blank values, and for font values that do not parse. Generate then builds a ZXing
 * writer from these fields. Afterwards the lime green default is made transparent, so a barcode
 * with no background color shows whatever lies beneath it.
 */
using System.Drawing;
using Connector.EdgeService.Html2Pdf.Html2Pdf.Specifications;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;
using Font = System.Drawing.Font;

namespace Connector.EdgeService.Html2PdfBuilder.Html2Pdf
{
    public class Html2PdfBarcodeGenerator
    {
        private int Width { get; set; }

        private int Height { get; set; }

        private int Margin { get; set; }

        private BarcodeFormat Format { get; set; }

        private Color ForegroundColor { get; set; } = Color.Black;

        private Color BackgroundColor { get; set; } = Color.LimeGreen;

        private Font TextFont { get; set; } = new Font("Arial", 10, FontStyle.Regular);

        private bool IncludeText { get; set; } = true;

        public Html2PdfBarcodeGenerator(BarcodeSpecifications _barcodeSpecifications)
        {
            SpecificationInitialize(_barcodeSpecifications);
        }

        private void SpecificationInitialize(BarcodeSpecifications _barcodeSpecifications)
        {
            Margin = _barcodeSpecifications.Margin;
            Format = _barcodeSpecifications.Format;
            Width = _barcodeSpecifications.Width;
            Height = _barcodeSpecifications.Height;

            if (!string.IsNullOrWhiteSpace(_barcodeSpecifications.ForegroundColorHex))
            {
                // Whitespace and every leading # are stripped and exactly one # is put back, e.g.
                // " ##ff0000 " becomes "#ff0000". The normalized text is also written back into
                // the caller's specification object.
                _barcodeSpecifications.ForegroundColorHex =
                    "#" + _barcodeSpecifications.ForegroundColorHex.Trim().TrimStart('#');
                ForegroundColor = ColorTranslator.FromHtml(_barcodeSpecifications.ForegroundColorHex);
            }

            if (!string.IsNullOrWhiteSpace(_barcodeSpecifications.BackgroundColorHex))
            {
                _barcodeSpecifications.BackgroundColorHex =
                    "#" + _barcodeSpecifications.BackgroundColorHex.Trim().TrimStart('#');
                BackgroundColor = ColorTranslator.FromHtml(_barcodeSpecifications.BackgroundColorHex);
            }

            IncludeText = _barcodeSpecifications.IncludeText;

            // The font is rebuilt only when text will be drawn. Each part falls back to the
            // matching part of the Arial default.
            if (IncludeText)
            {
                var fontFamily = TryGetFontFamily(_barcodeSpecifications.TextFont) ?? TextFont.FontFamily;
                var size = TryGetFontSize(_barcodeSpecifications.TextSize, TextFont.Size);
                var currentStyle = TryGetFontStyle(_barcodeSpecifications.FontStyle, TextFont.Style);
                TextFont = new Font(fontFamily, size, currentStyle);
            }
        }

        /// <summary>
        /// FontConverter parses text such as "Arial, 12pt", but only the family is kept; size and
        /// style come from their own attributes.
        /// </summary>
        private static FontFamily TryGetFontFamily(string font)
        {
            if (string.IsNullOrWhiteSpace(font))
            {
                return null;
            }

            var fontConverter = new FontConverter();
            if (!(fontConverter.ConvertFromString(font) is Font outputFont))
            {
                return null;
            }

            return outputFont.FontFamily;
        }

        private static float TryGetFontSize(string size, float currentSize)
        {
            if (string.IsNullOrWhiteSpace(size))
            {
                return currentSize;
            }

            // Non-numeric text keeps the current size, and so do sizes whose absolute value is 0.1
            // or less, such as the "0" default set by the executor.
            return !float.TryParse(size, out var fontSize) || !(System.Math.Abs(fontSize) > 0.1f)
                ? currentSize
                : fontSize;
        }

        private static FontStyle TryGetFontStyle(string style, FontStyle currentStyle)
        {
            if (string.IsNullOrWhiteSpace(style))
            {
                return currentStyle;
            }

            // Accepts FontStyle member names, including combined ones like "Bold, Italic". Unknown
            // names keep the current style.
            return !System.Enum.TryParse(style, out FontStyle outputStyle) ? currentStyle : outputStyle;
        }

        public Bitmap Generate(string value)
        {
            return GenerateBarCodeSynchronously(value);
        }

        private Bitmap GenerateBarCodeSynchronously(string value)
        {
            // PureBarcode is true when text is off. When text is on, ZXing draws the value under
            // the bars in TextFont. Width, height and margin go straight to the encoder.
            var writer = new BarcodeWriter
            {
                Format = Format,
                Options = new EncodingOptions
                {
                    Height = Height,
                    Width = Width,
                    Margin = Margin,
                    PureBarcode = !IncludeText
                },
                Renderer = new BitmapRenderer
                {
                    Foreground = ForegroundColor,
                    Background = BackgroundColor,
                    TextFont = TextFont
                }
            };

            var bmp = writer.Write(value);

            // Applied after rendering, so the transparency carries into the PNG that the executor
            // saves from this bitmap.
            if (BackgroundColor == Color.LimeGreen)
            {
                bmp.MakeTransparent(BackgroundColor);
            }

            return bmp;
        }
    }
}
