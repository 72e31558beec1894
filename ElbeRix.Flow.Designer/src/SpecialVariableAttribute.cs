/*
 * Attribute that can be placed only on properties and stores the variable names given to its
 * constructor; when called with no arguments, the list is empty.
 */
using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer
{
    [AttributeUsage(AttributeTargets.Property)]
    public class SpecialVariableAttribute:Attribute
    {
        public SpecialVariableAttribute(params string[] variableNames)
        {
            VariableNames = variableNames;
        }

        public IEnumerable<string> VariableNames
        {
            get; private set;
        }
    }
}
