/*
 * Layout widths whose numeric values equal their column counts: 1, 2 or 4.
 */
namespace ElbeRix.Flow.Designer.Layout
{
    public enum LayoutSize
    {
        OneColumn = 1,
        TwoColumns = 2,
        FourColumns = 4
    }
}
