/*
 * Reads by reflection whether a property carries the shared multiline attribute with its Multiline
 * flag set.
 */
using System.Reflection;

namespace ElbeRix.Flow.Designer.Attributes
{
	public static class SharedMultilineAttributeHelper
	{
		/// <summary>
		/// A present attribute whose Multiline is false also gives false.
		/// </summary>
		public static bool GetPropertyValue(PropertyInfo propertyInfo)
		{
			// False when the attribute is absent.
			return ((propertyInfo.GetCustomAttribute(typeof(Flow.Communication.DC.SharedMultilineAttribute)) as Flow.Communication.DC.SharedMultilineAttribute)?.Multiline) ?? false;
		}
	}
}
