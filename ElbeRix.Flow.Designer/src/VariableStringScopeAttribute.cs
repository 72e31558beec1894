/*
 * Property attribute that stores, as text, the name of another property that supplies a variable
 * scope.
 */
using System;

namespace ElbeRix.Flow.Designer
{
    [AttributeUsage(AttributeTargets.Property)]
    public class VariableStringScopeAttribute : Attribute
    {
        public VariableStringScopeAttribute(String scopePropertyName)
        {
            ScopePropertyName = scopePropertyName;
        }

        public String ScopePropertyName { get; private set; }
    }
}
