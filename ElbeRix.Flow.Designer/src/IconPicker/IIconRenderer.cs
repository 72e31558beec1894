/*
 * Renders icon data of the input type into an image provider.
 */
namespace ElbeRix.Flow.Designer.IconPicker
{
    public interface IIconRenderer<in TInput>
    {
        ImageProvider GetImageProvider(TInput data);
    }
}
