/*
 * Record-typed lookups on a variable space: one only tests a name, the other fetches the record or
 * throws.
 */
using System;

namespace ElbeRix.Flow.Engine.Model.Variables
{
    public static partial class VariableSpaceExtensions
    {
        public static bool ContainsRecordVariable(this IVariableSpace variableSpace, string name)
        {
            // A missing name or a variable of another kind gives false; it never throws.
            return variableSpace.GetVariableOrNull(name) is RecordVariable;
        }

        public static RecordVariable GetRecordVariable(this IVariableSpace variableSpace, string name)
        {
            // A missing name throws KeyNotFoundException from GetVariable, and a variable that is
            // present but not a record throws InvalidOperationException.
            return variableSpace.GetVariable(name) as RecordVariable
                   ?? throw new InvalidOperationException("The variable '" + name + "' is not a record.");
        }
    }
}
