/*
 * Holds one merge input's data and a page range; both bounds at zero select every page.
 */
namespace Engine.Scripting2.Runtime.Lib.FileSystem;

public class PdfMergeContext
{
    public required Value Data { get; set; }
    public decimal StartPage { get; set; } = 0;
    public decimal EndPage { get; set; } = 0;

    public bool UseAllPages => StartPage == 0 && EndPage == 0;
    /// <summary>
    /// Start 3 with end 0 passes, and start 5 with end 2 fails.
    /// </summary>
    public bool IsValidPageRange => StartPage <= EndPage || StartPage > 0 && EndPage == 0 || UseAllPages;
}
