/*
 * Resolves a display name for a property. The framework FriendlyNameAttribute is tried first, then
 * SharedFriendlyNameAttribute. If neither is present, the property's own name is returned.
 */
using System.Reflection;
using ElbeRix.Flow.Communication.DC;

namespace ElbeRix.Flow.Designer
{
    public static class FriendlyNameHelper
    {
        public static string GetFriendlyName(PropertyInfo property)
        {
            var attr = property.GetCustomAttribute(typeof(ElbeRix.Framework.FriendlyNameAttribute));
            if (attr != null)
            {
                return (attr as Framework.FriendlyNameAttribute).Name;
            }

            attr = property.GetCustomAttribute(typeof(SharedFriendlyNameAttribute));
            return attr != null
                ? (attr as SharedFriendlyNameAttribute).Name
                : property.Name;
        }
    }
}
