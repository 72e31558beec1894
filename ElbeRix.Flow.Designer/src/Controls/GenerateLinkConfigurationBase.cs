/*
 * Gives link configurations their defaults. Subclasses must build the link. Unless a subclass
 * overrides them, there is no body input, empty users are allowed, and asking for a body throws.
 */
#region

using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Framework;

#endregion

namespace ElbeRix.Flow.Designer.Controls
{
    public abstract class GenerateLinkConfigurationBase : IGenerateLinkConfiguration
    {
        public abstract string GenerateLink();

        public virtual bool HasBodyInput => false;

        public virtual bool SupportEmptyUser => true;

        public virtual string GenerateBodyInput()
        {
            throw new ProgrammerSanityException("Not supported for user workflows.");
        }
    }
}
