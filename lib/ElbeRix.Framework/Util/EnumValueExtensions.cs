using System;
using System.ComponentModel;
using System.Linq;

namespace ElbeRix.Framework.Util
{
    public static partial class EnumValueExtensions
    {
        /// <summary>
        /// The text of the value's [Description], or the value's name when it has none.
        /// </summary>
        public static string GetEnumValueDescription(this Enum value)
        {
            var name = value.ToString();
            var field = value.GetType().GetField(name);
            var description = field?.GetCustomAttributes(typeof(DescriptionAttribute), false)
                .OfType<DescriptionAttribute>()
                .FirstOrDefault();
            return description?.Description ?? name;
        }
    }
}
