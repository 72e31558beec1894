using System;
using ElbeRix.Framework;

namespace ElbeRix.Flow.Designer.Util
{
    public static partial class EnumFriendlyNameExtensions
    {
        /// <summary>
        /// The value's [FriendlyName], or the value's name when it has none.
        /// </summary>
        public static string GetFriendlyName(this Enum value)
        {
            var name = value.ToString();
            return FriendlyNameAttribute.GetOrNull(value.GetType().GetField(name)) ?? name;
        }
    }
}
