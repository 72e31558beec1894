using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Engine.Model.Variables
{
    public static partial class VariableSpaceExtensions
    {
        /// <summary>
        /// This space with the other one behind it: this space's variables hide the other's of
        /// the same name.
        /// </summary>
        public static IVariableSpace Chain(this IVariableSpace variableSpace, IVariableSpace fallback)
        {
            return new ChainedVariableSpace(variableSpace, fallback);
        }

        /// <summary>
        /// This space without the variables of the given names.
        /// </summary>
        public static IVariableSpace Exclude(this IVariableSpace variableSpace, IEnumerable<string> names)
        {
            return new ChainedVariableSpace(variableSpace, null, names);
        }

        public static bool ContainsSimpleVariable(this IVariableSpace variableSpace, string name)
        {
            return variableSpace.GetVariableOrNull(name)?.IsSimple() ?? false;
        }

        public static bool ContainsTableVariable(this IVariableSpace variableSpace, string name)
        {
            return variableSpace.GetVariableOrNull(name) is TableVariable;
        }

        public static TableVariable GetTableVariable(this IVariableSpace variableSpace, string name)
        {
            return variableSpace.GetVariable(name) as TableVariable
                   ?? throw new InvalidOperationException("The variable '" + name + "' is not a table.");
        }

        /// <summary>
        /// True when the path leads to a variable: the root is in the space and each further
        /// step names a member of a record (a table has no members to step into). A null usage
        /// never resolves. The second argument is accepted for callers that check usages whose
        /// types are not known yet; the path alone decides here.
        /// </summary>
        public static bool CanResolve(this IVariableSpace variableSpace, VariableUsage usage, bool allowMissingTypeArguments = false)
        {
            return usage != null && TryResolve(variableSpace, usage, out _);
        }

        /// <summary>
        /// The variable the path leads to; a path that does not resolve throws.
        /// </summary>
        public static WorkflowVariable Resolve(this IVariableSpace variableSpace, VariableUsage usage)
        {
            if (usage == null) throw new ArgumentNullException(nameof(usage));
            if (!TryResolve(variableSpace, usage, out var variable))
                throw new KeyNotFoundException("Cannot resolve variable " + usage);
            return variable;
        }

        public static T Resolve<T>(this IVariableSpace variableSpace, VariableUsage usage) where T : WorkflowVariable
        {
            var variable = Resolve(variableSpace, usage);
            return variable as T ?? throw new InvalidCastException("The variable " + usage + " is not a " + typeof(T).Name + ".");
        }

        private static bool TryResolve(IVariableSpace variableSpace, VariableUsage usage, out WorkflowVariable variable)
        {
            variable = variableSpace.GetVariableOrNull(usage.RootName);
            foreach (var member in usage.Path.Skip(1))
            {
                if (!(variable is RecordVariable record) || !record.Members.TryGetValue(member, out variable))
                {
                    variable = null;
                    return false;
                }
            }
            if (variable != null) variable.ReferenceCount++;
            return variable != null;
        }
    }
}
