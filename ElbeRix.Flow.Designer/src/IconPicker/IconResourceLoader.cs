using System.Linq;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.IconPicker
{
    /// <summary>
    /// Loads icon resources by icon resource name ("arrow-left-bg"). The resource file keys them by
    /// identifier-safe names ("arrow_left_bg", "_0" for "0", "_lock" for "lock"), so the name is
    /// tried as given first and then in that form.
    /// </summary>
    public class IconResourceLoader
    {
        private static readonly string[] ReservedNames = { "default", "lock" };

        private readonly IResourceManager _resourceManager;

        public IconResourceLoader(IResourceManager resourceManager)
        {
            _resourceManager = resourceManager;
        }

        public IMaybe<byte[]> Load(string resourceName)
        {
            if (string.IsNullOrEmpty(resourceName))
                return Actually.No<byte[]>();
            return Actually.IfNotNull(_resourceManager.GetData(resourceName) ?? _resourceManager.GetData(ToResourceKey(resourceName)));
        }

        private static string ToResourceKey(string resourceName)
        {
            var key = new string(resourceName.Select(c => char.IsLetterOrDigit(c) || c == '_' ? c : '_').ToArray());
            return char.IsDigit(key[0]) || ReservedNames.Contains(key) ? "_" + key : key;
        }
    }
}
