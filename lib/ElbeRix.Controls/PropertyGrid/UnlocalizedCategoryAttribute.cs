using System.ComponentModel;

namespace ElbeRix.Controls.PropertyGrid
{
    /// <summary>
    /// A property grid category whose name is shown as written, without a resource lookup.
    /// </summary>
    public class UnlocalizedCategoryAttribute : CategoryAttribute
    {
        public UnlocalizedCategoryAttribute(string category) : base(category)
        {
        }

        protected override string GetLocalizedString(string value)
        {
            return value;
        }
    }
}
