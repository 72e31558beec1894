/*
 * Property attribute naming the property that supplies grid columns. IsGridColumnReference checks
 * only whether the attribute is present, whatever ColumnsPropertyName holds.
 */
using System.Linq;
using System.Reflection;

namespace ElbeRix.Flow.Designer
{
    [System.AttributeUsage(System.AttributeTargets.Property)]
    public class IsGridColumnReferenceAttribute : System.Attribute
    {
        public IsGridColumnReferenceAttribute(string columnsPropertyName)
        {
            ColumnsPropertyName = columnsPropertyName;
        }

        public string ColumnsPropertyName { get; }

        public static bool IsGridColumnReference(PropertyInfo property)
        {
            return property.GetCustomAttributes(true).OfType<IsGridColumnReferenceAttribute>().Any();
        }
    }
}
