/*
 * Turns the task's HTML into a PDF stream. Execute validates the integer settings, then
 * CreatePdfFromHtml does the work. It picks a page size, expands legacy bracket tags and injects
 * the stylesheet into the head. It then swaps barcode elements for img tags backed by generated
 * bitmaps and renders the document, split at pagebreak elements when there are any. During
 * rendering the renderer calls OnImageLoad, which serves bitmaps from the list AddBarCodes filled
 * and resolves other images through the task's resolver, so barcodes must be added before
 * rendering. Rendered documents are saved and reopened in import mode so their pages can be copied
 * into another document. AddPdfPages is a static helper for merging.
 */
using Connector.EdgeService.Html2Pdf.Html2Pdf.Specifications;
using HtmlAgilityPack;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TheArtOfDev.HtmlRenderer.Core.Entities;
using TheArtOfDev.HtmlRenderer.PdfSharp;
using Document = PdfSharp.Pdf.PdfDocument;

namespace Connector.EdgeService.Html2PdfBuilder.Html2Pdf
{
    public class Html2PdfExecutor
    {
        private const string _Thorn = "&thorn;";
        private const int _RegexTimeout = 100;
        private readonly Html2PdfTaskConfig _taskConfig;
        /// <summary>
        /// Generated bitmaps keyed by a fresh GUID that is also written into each replacement img
        /// tag. AddBarCodes fills the list before rendering, and OnImageLoad reads it during
        /// rendering.
        /// </summary>
        private readonly List<KeyValuePair<string, Bitmap>> _barcodeImages = new List<KeyValuePair<string, Bitmap>>();

        public Html2PdfExecutor(Html2PdfTaskConfig taskConfig)
        {
            _taskConfig = taskConfig;
        }

        public Stream Execute()
        {
            var rootPdfDocument = new Document();

            // Validation runs before any rendering. A failure throws with the message the config
            // reports.
            if (!_taskConfig.ParseIntegerSettings(out var invalidSettingsMessage))
            {
                throw new System.InvalidOperationException(invalidSettingsMessage);
            }

            // Pages of the imported result are copied into a new document, which gets the creator
            // and producer entries before saving.
            foreach (var page in CreatePdfFromHtml().Pages)
            {
                rootPdfDocument.AddPage((PdfPage)page);
            }

            var stream = new MemoryStream();
            SetPdfInformation(ref rootPdfDocument);
            rootPdfDocument.Save(stream);
            // Rewound so the caller reads the PDF from its start.
            stream.Position = 0;

            return stream;
        }

        private Document CreatePdfFromHtml()
        {
            // A manual size is used only when the flag is set and both dimension strings are
            // non-empty; otherwise the named page size applies.
            var htmlIsManualPageSize = _taskConfig.ManualPageLayout &&
                                       !string.IsNullOrEmpty(_taskConfig.ManualXSize) &&
                                       !string.IsNullOrEmpty(_taskConfig.ManualYSize);

            var pdfConfig = new PdfGenerateConfig
            {
                PageOrientation = _taskConfig.PageOrientation,
                MarginTop = _taskConfig.MarginTopAsInt,
                MarginLeft = _taskConfig.MarginLeftAsInt,
                MarginRight = _taskConfig.MarginRightAsInt,
                MarginBottom = _taskConfig.MarginBottomAsInt
            };

            if (htmlIsManualPageSize)
            {
                //Preventing printed IDs composed of 1-pixel-wide lines; The document fails to open
                var x = _taskConfig.ManualXSizeAsInt > 71 ? _taskConfig.ManualXSizeAsInt : 72;
                // Each side is at least 72, so a requested 50 becomes 72 and a requested 300 stays
                // 300.
                var y = _taskConfig.ManualYSizeAsInt > 71 ? _taskConfig.ManualYSizeAsInt : 72;

                // The test uses the requested size, not the clamped one. When both margins
                // together exceed it, the side becomes 72 plus both margins. For example, width
                // 100 with margins 60 and 60 gives 192, leaving 72 between the margins.
                if (_taskConfig.ManualXSizeAsInt - (_taskConfig.MarginLeftAsInt + _taskConfig.MarginRightAsInt) < 0)
                {
                    x = 72 + _taskConfig.MarginLeftAsInt + _taskConfig.MarginRightAsInt;
                }

                if (_taskConfig.ManualYSizeAsInt - (_taskConfig.MarginTopAsInt + _taskConfig.MarginBottomAsInt) < 0)
                {
                    y = 72 + _taskConfig.MarginTopAsInt + _taskConfig.MarginBottomAsInt;
                }

                // Portrait is set so that x is taken as the page width and y as its height.
                pdfConfig.PageOrientation = PdfSharp.PageOrientation.Portrait;
                pdfConfig.ManualPageSize = new XSize(x, y);
            }
            else
            {
                pdfConfig.PageSize = _taskConfig.PageSize;
            }

            // Legacy tags are expanded on the raw HTML string before it is parsed, and the result
            // is stored back into the task config.
            _taskConfig.Html = ParseLegacyTags(_taskConfig);

            var htmlDoc = CreateBaseHtmlAndAddStylesheet();

            //Add Barcodes
            AddBarCodes(htmlDoc);

            // Barcodes are already replaced at this point, because rendering asks OnImageLoad for
            // their bitmaps.
            return AddPageBreaks(pdfConfig, htmlDoc);
        }

        private Document AddPageBreaks(PdfGenerateConfig pdfConfig, HtmlDocument htmlDoc)
        {
            // Requires a body directly under a top-level html element.
            var body = htmlDoc.DocumentNode.SelectSingleNode("html/body");
            var pageBreakNodes = body.Descendants()
                .Where(x => x.Name == "pagebreak")
                .ToArray();

            // Without page breaks the whole document renders once. Saving and reopening in import
            // mode lets Execute copy its pages into another document.
            if (!pageBreakNodes.Any())
            {
                var standardPdf = TheArtOfDev.HtmlRenderer.PdfSharp.PdfGenerator.GeneratePdf(
                    htmlDoc.DocumentNode.InnerHtml,
                    pdfConfig, null, null, OnImageLoad);

                using (var memoryStream = new MemoryStream())
                {
                    standardPdf.Save(memoryStream);
                    var notInvalidPdfDocument = PdfReader.Open(memoryStream, PdfDocumentOpenMode.Import);
                    SetPdfInformation(ref notInvalidPdfDocument);
                    
                    return notInvalidPdfDocument;
                }
            }


            // The markup of each pagebreak element inside the body's outer HTML becomes a closing
            // and opening body pair. So a body holding A, a break, then B becomes two bodies
            // holding A and B.
            var bodyHtml = pageBreakNodes.Aggregate(body.OuterHtml,
                (current, pageBreakNode) => current.Replace(pageBreakNode.OuterHtml, "</body><body>"));

            // Assigning InnerHtml reparses the document, so the split parts become separate
            // html/body nodes.
            htmlDoc.DocumentNode.InnerHtml = htmlDoc.DocumentNode.InnerHtml.Replace(body.OuterHtml, bodyHtml);

            var bodies = htmlDoc.DocumentNode.SelectNodes("html/body");

            //Remove page-breaked out of root HTML tag
            foreach (var b in bodies)
            {
                // Every body is cut out of the markup, leaving the head and any other content as a
                // shared frame. The body node objects in bodies are kept for the loop below.
                htmlDoc.DocumentNode.InnerHtml = htmlDoc.DocumentNode.InnerHtml.Replace(b.OuterHtml, "");
            }

            var newPdfDoc = new Document();

            var rootHtmlDocumentNodes = htmlDoc.DocumentNode;

            // Each body in turn is appended to the document node and rendered together with the
            // shared head and stylesheet. Its pages are imported into newPdfDoc, and then the body
            // is removed so the next render holds only the next body.
            foreach (var b in bodies)
            {
                rootHtmlDocumentNodes.ChildNodes.Add(b);

                var bodyPdfFile = TheArtOfDev.HtmlRenderer.PdfSharp.PdfGenerator.GeneratePdf(
                    rootHtmlDocumentNodes.OuterHtml,
                    pdfConfig, null, null, OnImageLoad);

                using (var memoryStream = new MemoryStream())
                {
                    bodyPdfFile.Save(memoryStream);

                    var notInvalidBodyPdfFile = PdfReader.Open(memoryStream, PdfDocumentOpenMode.Import);

                    foreach (var page in notInvalidBodyPdfFile.Pages)
                    {
                        newPdfDoc.AddPage(page);
                    }
                }

                rootHtmlDocumentNodes.ChildNodes.Remove(b);
            }
            
            SetPdfInformation(ref newPdfDoc);
            
            // The merged result is saved and reopened in import mode, like the single-body result,
            // so Execute can copy its pages.
            using (var memoryStream = new MemoryStream())
            {
                newPdfDoc.Save(memoryStream);
                return PdfReader.Open(memoryStream, PdfDocumentOpenMode.Import);
            }
        }

        private void AddBarCodes(HtmlDocument htmlDoc)
        {
            // Replacements are made on a string copy of the markup and written back once at the
            // end, so the node list stays tied to the unchanged tree while looping.
            var html = htmlDoc.DocumentNode.InnerHtml;
            var barCodes = htmlDoc.DocumentNode.Descendants().Where(x => x.Name == "barcode").ToList();

            foreach (var barCode in barCodes)
            {
                // Elements whose attributes fail to parse stay in the markup unchanged.
                if (TryParseBarcodeAttributes(barCode, out var attributes))
                {
                    //Quadruple both, because otherwise they are just too small
                    attributes.Width *= 4;
                    attributes.Height *= 4;

                    try
                    {
                        var generatedImg = GenerateBarcodeImage(attributes);

                        // Width divides back exactly: 50 becomes 200 and returns to 50. Height
                        // comes from the actual bitmap, so with height 30 requested as 120 and a
                        // 123-pixel image the tag gets ceil(30.75) = 31.
                        var returnWidth = attributes.Width / 4;
                        //round up height
                        var returnHeight = (int)System.Math.Ceiling(((double)generatedImg.Height) / 4);

                        // The GUID links the img tag to its bitmap in _barcodeImages; OnImageLoad
                        // reads the barcode attribute to find it.
                        var id = System.Guid.NewGuid().ToString();

                        _barcodeImages.Add(new KeyValuePair<string, Bitmap>(id, generatedImg));

                        var newNode = $"<img src=\"\" barcode=\"{id}\" width=\"{returnWidth}\" height=\"{returnHeight}\" alt=\"{attributes.Value}\">";
                        
                        html = html.Replace(barCode.OuterHtml, newNode);
                    }
                    catch (System.Exception)
                    {
                        // On any generation error the element still becomes an img, with an empty
                        // barcode id and the already quadrupled width and height.
                        var newNode = $"<img src=\"\" barcode=\"\" width=\"{attributes.Width}\" height=\"{attributes.Height}\" alt=\"{attributes.Value}\">";
                        
                        html = html.Replace(barCode.OuterHtml, newNode);
                    }
                }
            }

            // Assigning InnerHtml reparses the edited markup into the document.
            htmlDoc.DocumentNode.InnerHtml = html;
        }

        private static bool TryParseBarcodeAttributes(HtmlNode barcodeNode,
            out BarcodeSpecifications attributes)
        {
            attributes = new BarcodeSpecifications();

            // type must name a ZXing BarcodeFormat member, matched case-sensitively, e.g. QR_CODE.
            // A missing attribute or an unknown name rejects the element.
            if (!System.Enum.TryParse(barcodeNode.Attributes["type"]?.Value, out ZXing.BarcodeFormat barcodeFormat))
            {
                return false;
            }

            attributes.Format = barcodeFormat;

            // Margin defaults to 0 when the attribute is absent or not an integer.
            attributes.Margin = int.TryParse(barcodeNode.Attributes["margin"]?.Value ?? "0", out var margin)
                ? margin
                : 0;
            // width and height are required integers. If either is missing or non-numeric, the
            // element is rejected.
            if (!int.TryParse((barcodeNode.Attributes["width"]?.Value), out var width) ||
                !int.TryParse((barcodeNode.Attributes["height"]?.Value), out var height))
            {
                return false;
            }

            attributes.Width = width;
            attributes.Height = height;

            // Text is included only when includetext parses as a boolean true, e.g. "true" or
            // "True".
            attributes.IncludeText = bool.TryParse((barcodeNode.Attributes["includetext"]?.Value), out var includeText) &&
                                     includeText;

            // Black is the default text color. An empty background, font or style leaves the
            // generator's defaults. The textsize default "0" falls under the generator's 0.1
            // threshold, so the 10-point size stays.
            attributes.ForegroundColorHex = barcodeNode.Attributes["textcolor"]?.Value ?? "#000000";
            attributes.BackgroundColorHex = barcodeNode.Attributes["backgroundcolor"]?.Value ?? "";
            attributes.TextFont = barcodeNode.Attributes["textfont"]?.Value ?? "";
            attributes.TextSize = barcodeNode.Attributes["textsize"]?.Value ?? "0";
            attributes.FontStyle = barcodeNode.Attributes["fontstyle"]?.Value ?? "";

            // The encoded value is the element's inner text. Empty or whitespace-only text rejects
            // the element, even though the out object is already filled.
            attributes.Value = barcodeNode.InnerText;

            return !string.IsNullOrWhiteSpace(attributes.Value);
        }

        private static Bitmap GenerateBarcodeImage(BarcodeSpecifications attributes)
        {
            return new Html2PdfBarcodeGenerator(attributes).Generate(attributes.Value);
        }

        private HtmlDocument CreateBaseHtmlAndAddStylesheet()
        {
            var htmlDoc = _taskConfig.LoadHtmlDocument();

            var head = htmlDoc.DocumentNode.SelectSingleNode("//head");
            // Only a head somewhere in the document is required; without one the conversion stops
            // with an exception.
            if (head == null)
            {
                throw new System.InvalidOperationException("Invalid HTML content, missing <head> section");
            }

            // The head is copied into a new node that receives the stylesheet. That node is then
            // swapped in by replacing the old head's markup in the string.
            var newHead = HtmlNode.CreateNode("<head></head>");
            newHead.CopyFrom(head);
            if (!string.IsNullOrWhiteSpace(_taskConfig.Stylesheet))
            {
                //Some media queries seems to mess things up for the Html -> PDF renderer; 
                //this "hack" seem to make it work properly; not much else...
                var cleanCss = _taskConfig.Stylesheet.Trim();
                // Style tags inside the stylesheet are removed case-insensitively, and the whole
                // text is wrapped in one style element. Each regex gives up after _RegexTimeout
                // milliseconds.
                cleanCss = Regex.Replace(cleanCss, @"<style>", "", RegexOptions.IgnoreCase, System.TimeSpan.FromMilliseconds(_RegexTimeout));
                cleanCss = Regex.Replace(cleanCss, @"</style>", "", RegexOptions.IgnoreCase, System.TimeSpan.FromMilliseconds(_RegexTimeout));
                cleanCss = @"<style>" + cleanCss + @"</style>";

                var customCssNode = HtmlNode.CreateNode(cleanCss);

                newHead.ChildNodes.Add(customCssNode);
            }

            // The string replacement and InnerHtml assignment reparse the whole document with the
            // new head.
            htmlDoc.DocumentNode.InnerHtml = htmlDoc.DocumentNode.InnerHtml.Replace(head.OuterHtml, newHead.OuterHtml);

            return htmlDoc;
        }

        /// <summary>
        /// Sets the Creator field, and sets or adds the /Producer entry of the info dictionary, to
        /// the same fixed string. Execute and AddPageBreaks call it on the documents they produce.
        /// </summary>
        private static void SetPdfInformation(ref Document pdfDocument)
        {
            pdfDocument.Info.Creator = "Elberix Flow (www.elberix.example)";
            var dict = pdfDocument.Info.Elements;
            if (dict.ContainsKey("/Producer"))
            {
                dict.SetValue("/Producer", new PdfString("Elberix Flow (www.elberix.example)"));
                return;
            }

            dict.Add(new KeyValuePair<string, PdfItem>("/Producer", new PdfString("Elberix Flow (www.elberix.example)")));
        }

        private static string ParseLegacyTags(Html2PdfTaskConfig taskConfig)
        {
            var html = taskConfig.Html;

            // The marker switches legacy tags on for this run and is stripped. Without it, tags
            // are expanded only when the config already enables them.
            if (html.Contains("[_ENABLE_MAGIC_TAGS_]"))
            {
                taskConfig.EnableLegacyTags = true;
                html = html.Replace("[_ENABLE_MAGIC_TAGS_]", "");
            }

            if (!taskConfig.EnableLegacyTags)
            {
                return html;
            }

            // The input is trimmed only when legacy tags are processed.
            html = html.Trim();

            // Non specific CB functions
            html = html.Replace("[_CBL_]", "{")
                .Replace("[_CBR_]", "}");
            // Checked boxes become the thorn entity and unchecked ones the letter o. The cells
            // built below give these a Wingdings font.
            html = html.Replace("[_CB_CHECKED_]", _Thorn);
            html = html.Replace("[_CB_UNCHECKED_]", "o");

            // The regex passes work on a copy. If any pass throws an argument or timeout error,
            // none of their changes are kept, only the plain replacements above.
            var tempHtml = html;

            // CBLINE runs before the plain CB pass because each CBLINE tag contains a CB part that
            // the last pass would otherwise replace on its own. Without a Singleline option the
            // dot does not cross newlines, so a CBLINE tag and its text must sit on one line.
            try
            {
                //[_CBLINE_WIDTH_n]
                tempHtml = Regex.Replace(tempHtml, @"\[_CBLINE(_CB-WIDTH_(?<cb_width>[\d]{1,3}))?(_CB-SIZE_(?<cb_size>[\d]{1,3}))?(_FONT-SIZE_(?<font_size>[\d]{1,3}))?_\]\[_CB_\](?<cb_value>[\d]{1})\[_/CB_\](?<text>.*?)\[_/CBLINE_\]",
                    EvalCbLineTag, RegexOptions.IgnoreCase, System.TimeSpan.FromMilliseconds(_RegexTimeout));

                //[_TD_WIDTH_n]
                tempHtml = Regex.Replace(tempHtml, @"\[_TD(_CB-WIDTH_(?<cb_width>[\d]{1,3}))?(_CB-SIZE_(?<cb_size>[\d]{1,3}))?_\](?<cb_value>[\d]{1})\[_/TD_\]",
                    EvalCbTdTag, RegexOptions.IgnoreCase, System.TimeSpan.FromMilliseconds(_RegexTimeout));

                //[_CB_n]
                tempHtml = Regex.Replace(tempHtml, @"\[_CB_\](?<cb_value>[\d]{1})\[_/CB_\]",
                    EvalCbTag, RegexOptions.IgnoreCase, System.TimeSpan.FromMilliseconds(_RegexTimeout));

                html = tempHtml;
            }
            catch (System.ArgumentException)
            {
            }
            catch (RegexMatchTimeoutException)
            {
            }

            return html;
        }

        /// <summary>
        /// Digit 0 yields o and any other digit yields the thorn entity.
        /// </summary>
        private static string EvalCbTag(Match match)
        {
            var cbValueGroup = match.Groups["cb_value"];
            if (!cbValueGroup.Success)
            {
                return "[Malformed Magic Tag]: " + match.Value;
            }

            return cbValueGroup.Value == "0" ? "o" : _Thorn;
        }

        /// <summary>
        /// Builds one Wingdings table cell. For example, [_TD_CB-WIDTH_10_CB-SIZE_14_]1[_/TD_]
        /// gives the style width: 10%; font-size: 14px; around the thorn entity. Groups that are
        /// absent add nothing to the style.
        /// </summary>
        private static string EvalCbTdTag(Match match)
        {
            var cbValueGroup = match.Groups["cb_value"];
            if (!cbValueGroup.Success)
            {
                return "[Malformed Magic Tag]: " + match.Value;
            }

            var cbWidthGroup = match.Groups["cb_width"];
            var cbSizeGroup = match.Groups["cb_size"];
            var width = string.Empty;
            var size = string.Empty;

            if (cbWidthGroup.Success)
            {
                width = "width: " + cbWidthGroup.Value + "%; ";
            }

            if (cbSizeGroup.Success)
            {
                size = "font-size: " + cbSizeGroup.Value + "px; ";
            }

            var cb = cbValueGroup.Value == "0" ? "o" : _Thorn;

            return "<td style=\"font-family: Wingdings; " + width + size + "\">" + cb + "</td>";
        }

        /// <summary>
        /// Builds a one-row table with two cells: the Wingdings box cell and a text cell that takes
        /// the remaining width out of 100 percent.
        /// </summary>
        private static string EvalCbLineTag(Match match)
        {
            var cbValueGroup = match.Groups["cb_value"];
            if (!cbValueGroup.Success)
            {
                return "[Malformed Magic Tag]: " + match.Value;
            }

            var cbWidthGroup = match.Groups["cb_width"];
            var cbSizeGroup = match.Groups["cb_size"];
            var fontSizeGroup = match.Groups["font_size"];
            var textGroup = match.Groups["text"];

            var text = string.Empty;
            var width = string.Empty;
            var cbSize = string.Empty;
            var fontSize = string.Empty;
            var cb = cbValueGroup.Value == "0" ? "o" : _Thorn;

            // _RegexTimeout is 100 here. So CB-WIDTH_20 leaves 80% for the text cell, and no width
            // group leaves 100%.
            var textWidth = _RegexTimeout - (cbWidthGroup.Success ? int.Parse(cbWidthGroup.Value) : 0);

            if (textGroup.Success)
            {
                text = textGroup.Value;
            }

            if (cbWidthGroup.Success)
            {
                width = "width: " + cbWidthGroup.Value + "%; ";
            }

            if (cbSizeGroup.Success)
            {
                cbSize = "font-size: " + cbSizeGroup.Value + "px; ";
            }

            // FONT-SIZE styles the text cell, while CB-SIZE styles the box cell.
            if (fontSizeGroup.Success)
            {
                fontSize = "font-size: " + fontSizeGroup.Value + "px; ";
            }

            return "<table class=\"cb_table\">" +
                   "<tr class=\"cb_table_row\">" +
                   "<td class=\"cb_table_cb_col\" style=\"font-family: Wingdings; " + width + cbSize + "\">" +
                   cb + "</td>" +
                   "<td class=\"cb_table_txt_col\" style=\"width: " + textWidth +
                   "%; " + fontSize + "\">" + text +
                   "</td>" +
                   "</tr>" +
                   "</table>";
        }

        /// <summary>
        /// When an img carries a barcode attribute with a known id, the cached bitmap is handed
        /// back as PNG. Any other img has its src passed to the task's image resolver.
        /// </summary>
        private void OnImageLoad(object sender, HtmlImageLoadEventArgs e)
        {
            //Look for the image in the local barcode cache rather than in the source document
            if (e.Attributes.ContainsKey("barcode"))
            {
                if (!e.Attributes.TryGetValue("barcode", out string barcodeId))
                {
                    return;
                }

                // FirstOrDefault on a missing id gives a pair with a null bitmap, so unknown or
                // empty ids fall through to the resolver below.
                var bitmap = _barcodeImages.FirstOrDefault(x => x.Key == barcodeId).Value;

                if (bitmap != null)
                {
                    var memoryStream = new MemoryStream();
                    {
                        bitmap.Save(memoryStream, ImageFormat.Png);
                        memoryStream.Position = 0;
                        e.Callback(XImage.FromStream(memoryStream));
                    }
                    return;
                }
            }

            //Non-barcode images
            var imageData = _taskConfig.ImagesData.Invoke(e.Src);
            // A null result from the resolver means no callback is made for that image. Any image
            // Image.FromStream can read is re-encoded as PNG before it goes to PdfSharp.
            if (imageData != null)
            {
                var memoryStream = new MemoryStream();
                using (var image = Image.FromStream(imageData))
                {
                    image.Save(memoryStream, ImageFormat.Png);
                    memoryStream.Position = 0;
                    e.Callback(XImage.FromStream(memoryStream));
                }
            }
        }

        /// <summary>
        /// Appends a page range of the candidate PDF to rootPdf and returns that same document. A
        /// candidate with no pages adds nothing.
        /// </summary>
        public static Document AddPdfPages(Document rootPdf, PdfMergeRecord candidatePdf)
        {
            var candidateDocument = PdfReader.Open(candidatePdf.Data, PdfDocumentOpenMode.Import);

            if (candidateDocument is null || candidateDocument.PageCount == 0)
            {
                return rootPdf;
            }

            var numberOfPagesInread = candidateDocument.PageCount;

            //Only verify start page if it is set
            var startpage = candidatePdf.UseAllPages ? 1 : ResolvePageIndex((int) candidatePdf.StartPage, 1, numberOfPagesInread);

            // Pages are 1-based and decimals truncate. StartPage is clamped into 1..count, so 0
            // becomes 1 and 10 of 5 pages becomes 5. An EndPage below 1 or above the count means
            // the last page. A start after the end adds no pages.
            var endpage = candidatePdf.UseAllPages || candidatePdf.EndPage < 1 || candidatePdf.EndPage > numberOfPagesInread ? numberOfPagesInread : (int) candidatePdf.EndPage;

            for (var i = startpage; i <= endpage; i++)
            {
                // Page i sits at index i - 1. The candidate was opened in import mode so that its
                // pages can be added to another document.
                rootPdf.AddPage(candidateDocument.Pages[i - 1]);
            }

            return rootPdf;
        }
        
        /// <summary>
        /// Clamps value into the inclusive range min..max.
        /// </summary>
        private static int ResolvePageIndex(int value, int min, int max)
        {
            if (value < min)
            {
                return min;
            }

            if (value > max)
            {
                return max;
            }

            return value;
        }
    }
}
