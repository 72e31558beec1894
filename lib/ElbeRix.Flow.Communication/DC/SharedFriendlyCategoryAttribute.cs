using System;

namespace ElbeRix.Flow.Communication.DC
{

    /// <summary>
    /// The category a data contract's property is shown under.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class SharedFriendlyCategoryAttribute : Attribute
    {
        public SharedFriendlyCategoryAttribute(string name)
        {
            this.Name = name;
        }

        public string Name { get; }
    }
}
