/*
 * Variants of an icon resource: normal, background and small.
 */
namespace ElbeRix.Flow.Designer.IconPicker
{
    public enum IconResourceVariation
    {
        Normal,
        Background,
        Small
    }
}
