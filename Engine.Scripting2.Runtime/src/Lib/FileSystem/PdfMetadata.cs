/*
 * Settings holder for PDF page layout: optional orientation, page size, a manual-layout flag, and
 * margins and manual sizes kept as text that defaults to empty rather than null.
 */
namespace Engine.Scripting2.Runtime.Lib.FileSystem;

public class PdfMetadata
{
    public PageOrientation? PageOrientation { get; set; }
    public PageSize PageSize { get; set; }
    public bool ManualPageLayout { get; set; }
    public string MarginTop { get; set; } = string.Empty;
    public string MarginBottom { get; set; } = string.Empty;
    public string MarginLeft { get; set; } = string.Empty;
    public string MarginRight { get; set; } = string.Empty;
    public string ManualXSize { get; set; } = string.Empty;
    public string ManualYSize { get; set; } = string.Empty;
}
