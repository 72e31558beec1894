/*
 * REST call node: a fixed 42 by 42 image whose RestCallConfiguration is read from Tag, yielding
 * null when Tag holds another type or nothing.
 */
using System.Drawing;
using ElbeRix.Flow.Designer.StepConfiguration.Rest;

namespace ElbeRix.Flow.Designer.CanvasItems
{
    public sealed class RestCallItem : ImageItem
    {
        public RestCallItem()
        {
            Image = new MultiScaleImage("rest", 32);
            Size = new System.Drawing.SizeF(42, 42);
        }

        public RestCallConfiguration Configuration => Tag as RestCallConfiguration;
    }
}
