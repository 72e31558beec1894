/*
 * Variable source with no variables, obtained through Instance because the constructor is private.
 * Each call returns a new empty array.
 */
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.Cloud
{
    public class EmptyVariableSource : IOrganizationVariableSource
    {
        private EmptyVariableSource()
        {
        }
        
        public IReadOnlyCollection<string> GetVariables()
        {
            return new string[0];
        }

        public static EmptyVariableSource Instance { get; private set; } = new EmptyVariableSource();
    }
}
