/*
 * Supplies a nested item list, and a title for given items.
 */
namespace ElbeRix.Flow.Designer.Canvas.Items
{

    public interface ISubItemsContainer
    {
        string GetTitle(CanvasItemList items);
        CanvasItemList GetItems();
    }

}
