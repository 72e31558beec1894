/*
 * Copies canvas items into a new CanvasItemList by serializing and then deserializing them, so the
 * result holds newly built item objects instead of the originals.
 */
using System.Collections.Generic;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.Canvas.Items;

namespace ElbeRix.Flow.Designer.Helpers
{
    internal static class CanvasItemListUtil
    {
        public static CanvasItemList Clone(IEnumerable<CanvasItem> items)
        {
            var newItems = new CanvasItemList();
            foreach (var item in ModelSerializer.DeserializeItems(ModelSerializer.SerializeItems(items)))
                newItems.Add(item);
            return newItems;
        }
    }
}
