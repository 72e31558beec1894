using System;
using System.Reflection;

namespace ElbeRix.Framework
{
    /// <summary>
    /// The name shown to the user for a property, field or type instead of its code name.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public class FriendlyNameAttribute : Attribute
    {
        public FriendlyNameAttribute(string name)
        {
            this.Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// The friendly name the member carries, or null when it has none.
        /// </summary>
        public static string GetOrNull(MemberInfo member)
        {
            return (member?.GetCustomAttribute(typeof(FriendlyNameAttribute), true) as FriendlyNameAttribute)?.Name;
        }
    }
}
