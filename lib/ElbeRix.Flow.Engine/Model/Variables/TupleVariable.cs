using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Engine.Model.Variables
{
    /// <summary>
    /// A variable holding a fixed number of unnamed values, one per item variable; lists of named
    /// variables leave it out.
    /// </summary>
    [Serializable]
    public class TupleVariable : WorkflowVariable
    {
        public TupleVariable(string name, IEnumerable<WorkflowVariable> items) : base(name)
        {
            Items = items.ToList();
        }

        public IReadOnlyList<WorkflowVariable> Items { get; }

        public override VariableType Type => VariableType.Unknown;

        public override WorkflowVariable CloneAndRename(string newName) => new TupleVariable(newName, Items);
    }
}
