/*
 * Returns raw resource bytes for a given name.
 */
namespace ElbeRix.Flow.Designer.IconPicker
{
    public interface IResourceManager
    {
        byte[] GetData(string name);
    }
}
