using System;

namespace ElbeRix.Flow.Engine.Model.Variables
{
    /// <summary>
    /// A variable holding a sequence of values, each shaped like the element variable.
    /// </summary>
    [Serializable]
    public class SequenceVariable : WorkflowVariable
    {
        public SequenceVariable(string name, WorkflowVariable element) : base(name)
        {
            Element = element;
        }

        public WorkflowVariable Element { get; }

        public override VariableType Type => VariableType.Sequence;

        public override WorkflowVariable CloneAndRename(string newName) => new SequenceVariable(newName, Element);
    }
}
