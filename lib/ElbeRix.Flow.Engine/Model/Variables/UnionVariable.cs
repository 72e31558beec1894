using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Engine.Model.Variables
{
    /// <summary>
    /// A variable holding a value of one of several alternatives. Its join type is the kind all
    /// alternatives share; alternatives of different kinds (or none) join to Any.
    /// </summary>
    [Serializable]
    public class UnionVariable : WorkflowVariable
    {
        public UnionVariable(string name, IEnumerable<WorkflowVariable> alternatives) : base(name)
        {
            Alternatives = alternatives.ToList();
        }

        public IReadOnlyList<WorkflowVariable> Alternatives { get; }

        public VariableType JoinType
        {
            get
            {
                var types = Alternatives.Select(a => a.Type).Distinct().ToList();
                return types.Count == 1 ? types[0] : VariableType.Any;
            }
        }

        public override VariableType Type => VariableType.Union;

        public override WorkflowVariable CloneAndRename(string newName) => new UnionVariable(newName, Alternatives);
    }
}
