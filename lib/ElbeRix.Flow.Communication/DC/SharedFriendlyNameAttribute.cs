using System;

namespace ElbeRix.Flow.Communication.DC
{

    /// <summary>
    /// The name a data contract's property is shown under.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class SharedFriendlyNameAttribute : Attribute
    {
        public SharedFriendlyNameAttribute(string name)
        {
            this.Name = name;
        }

        public string Name { get; }
    }
}
