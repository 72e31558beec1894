// Stand-in for TheArtOfDev.HtmlRenderer.Core.CssData (HtmlRenderer): the callers pass none, so it has no members.
namespace TheArtOfDev.HtmlRenderer.Core
{
    /// <summary>
    /// Parsed style sheet that PdfGenerator.GeneratePdf accepts; this stand-in draws plain text and uses none.
    /// </summary>
    public sealed class CssData
    {
    }
}
