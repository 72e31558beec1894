// Stand-in for TheArtOfDev.HtmlRenderer.Core.Entities.HtmlImageLoadEventArgs (HtmlRenderer): raised for each
// <img> so the caller can hand over the image to draw.
using System;
using System.Collections.Generic;
using PdfSharp.Drawing;

namespace TheArtOfDev.HtmlRenderer.Core.Entities
{
    public sealed class HtmlImageLoadEventArgs : EventArgs
    {
        private readonly Action<XImage> _callback;

        internal HtmlImageLoadEventArgs(string src, Dictionary<string, string> attributes, Action<XImage> callback)
        {
            Src = src;
            Attributes = attributes;
            _callback = callback;
        }

        /// <summary>
        /// The src attribute of the img tag.
        /// </summary>
        public string Src { get; }

        /// <summary>
        /// All attributes of the img tag, names in lower case.
        /// </summary>
        public Dictionary<string, string> Attributes { get; }

        /// <summary>
        /// Hands over the image to draw in place of the img tag.
        /// </summary>
        public void Callback(XImage image)
        {
            if (image != null)
            {
                _callback(image);
            }
        }
    }
}
