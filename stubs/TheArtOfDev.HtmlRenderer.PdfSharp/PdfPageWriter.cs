// Part of the HtmlRenderer.PdfSharp stand-in: flows words and images left to right, line by line, within
// the page margins, and starts a new page when one is full.
using System;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace TheArtOfDev.HtmlRenderer.PdfSharp
{
    internal sealed class PdfPageWriter : IDisposable
    {
        private const string FontFamily = "Arial";
        private const double FontSize = 10;

        private readonly PdfDocument _document;
        private readonly XSize _pageSize;
        private readonly XRect _content;
        private readonly XFont _regular = new XFont(FontFamily, FontSize, XFontStyleEx.Regular);
        private readonly XFont _bold = new XFont(FontFamily, FontSize, XFontStyleEx.Bold);
        private XGraphics _gfx;
        private double _x;
        private double _y;
        private double _lineHeight;
        private bool _spacePending;

        internal PdfPageWriter(PdfDocument document, XSize pageSize, PdfGenerateConfig config)
        {
            _document = document;
            _pageSize = pageSize;
            _content = new XRect(config.MarginLeft, config.MarginTop,
                Math.Max(1, pageSize.Width - config.MarginLeft - config.MarginRight),
                Math.Max(1, pageSize.Height - config.MarginTop - config.MarginBottom));
            NewPage();
        }

        private bool AtLineStart => _x <= _content.Left;

        /// <summary>
        /// Puts a space before the next item unless that item starts a line.
        /// </summary>
        internal void Space()
        {
            _spacePending = true;
        }

        internal void Word(string word, bool bold)
        {
            var font = bold ? _bold : _regular;
            var space = _gfx.MeasureString(" ", font).Width;
            var left = Place(_gfx.MeasureString(word, font).Width, font.GetHeight(), space);
            _gfx.DrawString(word, font, XBrushes.Black, left, _y, XStringFormats.TopLeft);
        }

        /// <summary>
        /// Reserves a box of the given size in the flow and draws into it, if draw is given.
        /// </summary>
        internal void Box(double width, double height, Action<XGraphics, XRect> draw)
        {
            var left = Place(width, height, _gfx.MeasureString(" ", _regular).Width);
            draw?.Invoke(_gfx, new XRect(left, _y, width, height));
        }

        internal void LineBreak()
        {
            if (AtLineStart)
            {
                return;
            }

            _y += _lineHeight;
            _x = _content.Left;
            _lineHeight = 0;
            _spacePending = false;
        }

        /// <summary>
        /// Finds room for an item of the given size, wrapping to the next line or page where it does not
        /// fit, and returns its left edge; _y is then the top of its line.
        /// </summary>
        private double Place(double width, double height, double space)
        {
            if (!_spacePending)
            {
                space = 0;
            }

            if (!AtLineStart && _x + space + width > _content.Right)
            {
                LineBreak();
            }

            if (_y + Math.Max(_lineHeight, height) > _content.Bottom && _y > _content.Top)
            {
                NewPage();
            }

            var left = AtLineStart ? _x : _x + space;
            _x = left + width;
            _lineHeight = Math.Max(_lineHeight, height);
            _spacePending = false;
            return left;
        }

        private void NewPage()
        {
            _gfx?.Dispose();
            var page = _document.AddPage();
            page.Width = XUnit.FromPoint(_pageSize.Width);
            page.Height = XUnit.FromPoint(_pageSize.Height);
            _gfx = XGraphics.FromPdfPage(page);
            _x = _content.Left;
            _y = _content.Top;
            _lineHeight = 0;
            _spacePending = false;
        }

        public void Dispose()
        {
            _gfx?.Dispose();
            _gfx = null;
        }
    }
}
