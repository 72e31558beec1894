using System;
using System.Linq;
using System.Reflection;

namespace ElbeRix.Flow.Designer
{
    [AttributeUsage(AttributeTargets.Property)]
    public class EditAsTemplateStringAttribute : Attribute
    {
        /// <summary>
        /// Returns true only when the property's type is exactly string and the property carries
        /// this attribute; on a property of any other type the attribute is ignored.
        /// </summary>
        public static bool ShouldEditAsTemplateString(PropertyInfo property)
        {
            if (property.PropertyType == typeof(string) &&
                property.GetCustomAttributes().Any(a => a is EditAsTemplateStringAttribute))
            {
                return true;
            }
            return false;
        }
    }
}
