using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Engine.Model.Variables;
using Engine.Scripting2;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Designer.Scripting
{
    /// <summary>
    /// The workflow variables of a variable space as the symbols a script sees, each typed by
    /// <see cref="WorkflowVariableTypeExtensions.ToType"/>. Lookups go to the space on every
    /// call, so a space that changes is seen as it is now.
    /// </summary>
    public class VariableSpaceEnvironment : IEnvironment<Symbol>
    {
        private static readonly Origin WorkflowOrigin = new OuterOrigin("workflow");

        private readonly IVariableSpace variableSpace;

        public VariableSpaceEnvironment(IVariableSpace variableSpace, IEnvironment<IModule<Symbol>> emptyModules)
        {
            this.variableSpace = variableSpace;
            Modules = emptyModules;
        }

        /// <summary>
        /// The modules the scripts of this space can use.
        /// </summary>
        public IEnvironment<IModule<Symbol>> Modules { get; }

        public Maybe<Symbol> Get(string name)
        {
            var variable = variableSpace.GetVariableOrNull(name);
            return variable == null ? Maybe.None : Maybe.Some(variable.ToType().ToSymbol(WorkflowOrigin));
        }

        public IEnumerable<string> KnownNames()
        {
            return variableSpace.Select(v => v.Name).Distinct();
        }
    }
}
