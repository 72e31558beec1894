/*
 * Tests whether a value equals any of the given values, using default equality.
 */
using System.Linq;

namespace Connector.EdgeService.Html2PdfBuilder
{
    public static class EnumExtensions
    {
        public static bool In<T>(this T x, params T[] values)
        {
            return values.Contains(x);
        }
    }
}
