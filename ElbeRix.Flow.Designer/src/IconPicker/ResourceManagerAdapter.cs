using System.Resources;

namespace ElbeRix.Flow.Designer.IconPicker
{
    /// <summary>
    /// Reads byte array resources from a .NET resource manager; other or missing resources give null.
    /// </summary>
    public class ResourceManagerAdapter : IResourceManager
    {
        private readonly ResourceManager _resourceManager;

        public ResourceManagerAdapter(ResourceManager resourceManager)
        {
            _resourceManager = resourceManager;
        }

        public byte[] GetData(string name) => _resourceManager.GetObject(name) as byte[];
    }
}
