/*
 * Property attribute that records a variable name and a source property name. Both are set once in
 * the constructor and are read-only afterwards because their setters are private.
 */
using System;

namespace ElbeRix.Flow.Designer
{
    [AttributeUsage(AttributeTargets.Property)]
    public class HasDataSetReferenceAttribute : Attribute
    {
        public HasDataSetReferenceAttribute(string variableName, string sourcePropertyName)
        {
            VariableName = variableName;
            SourcePropertyName = sourcePropertyName;
        }

        public string VariableName { get; private set; }
        public string SourcePropertyName { get; private set; }
    }
}
