/*
 * Enumerates the two page orientations, portrait and landscape.
 */
namespace Connector.EdgeService.Html2Pdf
{
    public enum PageOrientation
    {
        Portrait,
        Landscape
    }
}
