// Part of the HtmlRenderer.PdfSharp stand-in: walks the parsed HTML in document order and hands its visible
// text and images to the page writer; block elements start new lines, CSS is not applied.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using PdfSharp.Drawing;
using TheArtOfDev.HtmlRenderer.Core.Entities;

namespace TheArtOfDev.HtmlRenderer.PdfSharp
{
    internal sealed class HtmlTextWalker
    {
        private static readonly HashSet<string> Hidden = new HashSet<string>
        {
            "head", "title", "style", "script", "noscript", "template"
        };

        private static readonly HashSet<string> Blocks = new HashSet<string>
        {
            "html", "body", "p", "div", "h1", "h2", "h3", "h4", "h5", "h6", "table", "thead", "tbody", "tfoot",
            "tr", "ul", "ol", "li", "dl", "dt", "dd", "blockquote", "pre", "hr", "center", "section", "article",
            "header", "footer", "address", "form"
        };

        /// <summary>
        /// Headings are only made bold here and keep the single font size the page writer uses,
        /// whereas HtmlRenderer makes them larger through its default style sheet.
        /// </summary>
        private static readonly HashSet<string> Bold = new HashSet<string>
        {
            "b", "strong", "th", "h1", "h2", "h3", "h4", "h5", "h6"
        };

        private static readonly Regex Whitespace = new Regex(@"\s+");
        private static readonly Regex LeadingNumber = new Regex(@"^\s*(\d+(\.\d+)?)");

        private readonly PdfPageWriter _writer;
        private readonly EventHandler<HtmlImageLoadEventArgs> _imageLoad;

        internal HtmlTextWalker(PdfPageWriter writer, EventHandler<HtmlImageLoadEventArgs> imageLoad)
        {
            _writer = writer;
            _imageLoad = imageLoad;
        }

        internal void Write(string html)
        {
            var document = new HtmlDocument();
            document.LoadHtml(html);
            Walk(document.DocumentNode, false);
        }

        private void Walk(HtmlNode node, bool bold)
        {
            switch (node.NodeType)
            {
                case HtmlNodeType.Text:
                    WriteText(HtmlEntity.DeEntitize(node.InnerText), bold);
                    return;
                case HtmlNodeType.Comment:
                    return;
                case HtmlNodeType.Element:
                    break;
                default:
                    WalkChildren(node, bold);
                    return;
            }

            var name = node.Name.ToLowerInvariant();
            if (Hidden.Contains(name))
            {
                return;
            }

            if (name == "br")
            {
                _writer.LineBreak();
                return;
            }

            if (name == "img")
            {
                WriteImage(node);
                return;
            }

            var block = Blocks.Contains(name);
            // Table cells are only set off by spaces, so each row runs on as words in one line,
            // whereas HtmlRenderer lays a table out as a grid of cells.
            var cell = name == "td" || name == "th";
            if (block)
            {
                _writer.LineBreak();
            }
            else if (cell)
            {
                _writer.Space();
            }

            WalkChildren(node, bold || Bold.Contains(name));

            if (block)
            {
                _writer.LineBreak();
            }
            else if (cell)
            {
                _writer.Space();
            }
        }

        private void WalkChildren(HtmlNode node, bool bold)
        {
            foreach (var child in node.ChildNodes)
            {
                Walk(child, bold);
            }
        }

        private void WriteText(string text, bool bold)
        {
            var words = Whitespace.Split(text);
            for (var i = 0; i < words.Length; i++)
            {
                // Split leaves an empty first or last entry where the text starts or ends with whitespace.
                if (i > 0)
                {
                    _writer.Space();
                }

                if (words[i].Length > 0)
                {
                    _writer.Word(words[i], bold);
                }
            }
        }

        /// <summary>
        /// Asks the imageLoad handler for the image and draws it at the tag's width and height (pixels taken as
        /// points, as HtmlRenderer.PdfSharp renders at 72 dpi), or at its own size where the tag gives none.
        /// An image that does not come keeps its given box empty.
        /// </summary>
        private void WriteImage(HtmlNode node)
        {
            var attributes = new Dictionary<string, string>();
            foreach (var attribute in node.Attributes)
            {
                attributes[attribute.Name.ToLowerInvariant()] = attribute.Value;
            }

            var width = ParseSize(attributes, "width");
            var height = ParseSize(attributes, "height");
            var drawn = false;

            void Draw(XImage image)
            {
                drawn = true;
                var w = width > 0 ? width : height > 0 ? image.PointWidth * height / image.PointHeight : image.PointWidth;
                var h = height > 0 ? height : width > 0 ? image.PointHeight * width / image.PointWidth : image.PointHeight;
                _writer.Box(w, h, (gfx, rect) => gfx.DrawImage(image, rect));
            }

            if (_imageLoad != null)
            {
                attributes.TryGetValue("src", out var src);
                try
                {
                    _imageLoad(null, new HtmlImageLoadEventArgs(src ?? string.Empty, attributes, Draw));
                }
                catch (Exception)
                {
                    // As in HtmlRenderer, a failing image handler costs only the image, not the document.
                }
            }

            if (!drawn && width > 0 && height > 0)
            {
                _writer.Box(width, height, null);
            }
        }

        private static double ParseSize(Dictionary<string, string> attributes, string name)
        {
            if (!attributes.TryGetValue(name, out var value) || value == null)
            {
                return 0;
            }

            var match = LeadingNumber.Match(value);
            return match.Success ? double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture) : 0;
        }
    }
}
