// Stand-in for TheArtOfDev.HtmlRenderer.Core.Entities.HtmlStylesheetLoadEventArgs (HtmlRenderer): the callers
// pass no stylesheet handler, so it has no members.
using System;

namespace TheArtOfDev.HtmlRenderer.Core.Entities
{
    /// <summary>
    /// Argument of the stylesheet-load handler that PdfGenerator.GeneratePdf accepts; never raised here.
    /// </summary>
    public sealed class HtmlStylesheetLoadEventArgs : EventArgs
    {
    }
}
