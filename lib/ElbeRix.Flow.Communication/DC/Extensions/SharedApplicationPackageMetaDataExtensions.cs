using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;

namespace ElbeRix.Flow.Communication.DC.Extensions
{
    /// <summary>
    /// Named entries of an application package's meta data.
    /// </summary>
    public static partial class SharedApplicationPackageMetaDataExtensions
    {
        /// <summary>
        /// The entry stored under the key, or null when the package has none.
        /// </summary>
        public static string GetMetaDataValue(this SharedApplicationPackageMetaData metaData, string key)
        {
            string value = null;
            return metaData?.ApplicationMetaData != null && metaData.ApplicationMetaData.TryGetValue(key, out value) ? value : null;
        }
    }
}
