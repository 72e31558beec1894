/*
 * Property attribute that marks a data-set column and names its data-set property.
 * IsDataSetColumnReference returns true only when at least one attached attribute of this type has
 * IsDataSetColumn set to true. The attributes are looked up with inherit set to true.
 */
using System.Linq;
using System.Reflection;

namespace ElbeRix.Flow.Designer
{
    [System.AttributeUsage(System.AttributeTargets.Property)]
    public class IsDataSetColumnAttribute : System.Attribute
    {
        public IsDataSetColumnAttribute(bool isDataSetReference, string dataSetPropertyName)
        {
            IsDataSetColumn = isDataSetReference;
            DataSetPropertyName = dataSetPropertyName;
        }

        public bool IsDataSetColumn { get; private set; }
        public string DataSetPropertyName { get; private set; }

        public static bool IsDataSetColumnReference(PropertyInfo property)
        {
            return property.GetCustomAttributes(true).OfType<IsDataSetColumnAttribute>()
                .Any(a => a.IsDataSetColumn);
        }
    }
}
