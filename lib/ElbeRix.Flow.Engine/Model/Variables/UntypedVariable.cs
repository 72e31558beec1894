using System;

namespace ElbeRix.Flow.Engine.Model.Variables
{
    /// <summary>
    /// A variable whose value may be of any shape; nothing about it is checked at design time.
    /// </summary>
    [Serializable]
    public class UntypedVariable : WorkflowVariable
    {
        public UntypedVariable(string name) : base(name)
        {
        }

        public override VariableType Type => VariableType.Untyped;

        public override WorkflowVariable CloneAndRename(string newName) => new UntypedVariable(newName);
    }
}
