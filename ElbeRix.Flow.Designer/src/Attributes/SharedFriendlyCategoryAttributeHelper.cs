/*
 * Returns the name from a SharedFriendlyCategoryAttribute on a property, or the property's own
 * name when that attribute is absent.
 */
using System.Reflection;

namespace ElbeRix.Flow.Designer.Attributes
{
	public static class SharedFriendlyCategoryAttributeHelper
	{
		public static string GetPropertyValue(PropertyInfo propertyInfo)
		{
			if (propertyInfo.GetCustomAttribute(typeof(Flow.Communication.DC.SharedFriendlyCategoryAttribute)) is Flow.Communication.DC.SharedFriendlyCategoryAttribute attr)
			{
				return attr.Name;
			}
			return propertyInfo.Name;
		}
	}
}
