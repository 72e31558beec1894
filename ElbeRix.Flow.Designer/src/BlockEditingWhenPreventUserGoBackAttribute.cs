using System;
using System.Linq;
using System.Reflection;

namespace ElbeRix.Flow.Designer
{
    /// <summary>
    /// Use this with bool properties in WorkflowProperties.
    /// 
    /// When the PreventUserGoBack property in WorkflowProperties
    /// is set to true, the the controls will be disabled if any of
    /// the properties has this attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class BlockEditingWhenPreventUserGoBackAttribute : Attribute
    {
        public BlockEditingWhenPreventUserGoBackAttribute()
        {
        }

        /// <summary>
        /// This is true only for bool properties carrying this attribute while PreventUserGoBack is
        /// set. Null properties count as not set. Non-bool properties are never blocked, even when
        /// they carry the attribute.
        /// </summary>
        public static bool ShouldPreventEditing(WorkflowProperties properties, PropertyInfo property)
        {
            if (property.PropertyType == typeof(bool))
            {
                if (property.GetCustomAttributes().Any(a => a is BlockEditingWhenPreventUserGoBackAttribute))
                {
                    return properties?.PreventUserGoBack ?? false;
                }
            }

            return false;
        }
    }
}
