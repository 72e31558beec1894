/*
 * Property attribute carrying a settable data-set reference flag. IsPropertyDataSetReference
 * returns true only if some attached attribute of this type has the flag set to true, so an
 * attribute with the flag false does not count.
 */
using System.Linq;
using System.Reflection;

namespace ElbeRix.Flow.Designer
{
    [System.AttributeUsage(System.AttributeTargets.Property)]
    public class IsDataSetReferenceAttribute : System.Attribute
    {
        public IsDataSetReferenceAttribute(bool isDataSetReference)
        {
            IsDataSetReference = isDataSetReference;
        }

        public bool IsDataSetReference { get; set; }

        public static bool IsPropertyDataSetReference(PropertyInfo property)
        {
            return property.GetCustomAttributes(true).OfType<IsDataSetReferenceAttribute>()
                .Any(a => a.IsDataSetReference);
        }
    }
}
