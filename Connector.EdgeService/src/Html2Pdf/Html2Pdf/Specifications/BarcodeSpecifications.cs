/*
 * Holds the settings for one barcode, filled from a barcode element's attributes. Colors, font,
 * text size and style stay raw strings until the generator parses them; Value is the text to
 * encode.
 */
using ZXing;

namespace Connector.EdgeService.Html2Pdf.Html2Pdf.Specifications
{
	public class BarcodeSpecifications
	{
		public BarcodeFormat Format { get; set; }

		public int Width { get; set; }

		public int Height { get; set; }

		public int Margin { get; set; }

		public string ForegroundColorHex { get; set; } = string.Empty;

		public string BackgroundColorHex { get; set; } = string.Empty;

		public bool IncludeText { get; set; }

		public string TextFont { get; set; } = string.Empty;

		public string TextSize { get; set; } = string.Empty;

		public string FontStyle { get; set; } = string.Empty;

		public string Value { get; set; }
	}

}
