/*
 * Kinds of card layout items; Text is zero and is the default value.
 */
namespace ElbeRix.Flow.Designer.Layout.Card
{
    internal enum LayoutItemKind
    {
        Text = 0,
        Image,
        Icon,
        Chip
    }
}
