using System.Reflection;

namespace ElbeRix.Flow.Designer.Attributes
{
	public static class SharedMultilineAttributeHelper
	{
		public static bool GetPropertyValue(PropertyInfo propertyInfo)
		{
			// False when the attribute is absent.
			return ((propertyInfo.GetCustomAttribute(typeof(Communication.DC.SharedMultilineAttribute)) as Communication.DC.SharedMultilineAttribute)?.Multiline) ?? false;
		}
	}
}
