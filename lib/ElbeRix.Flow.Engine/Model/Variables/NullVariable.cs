using System;

namespace ElbeRix.Flow.Engine.Model.Variables
{
    /// <summary>
    /// A variable that is declared by name but whose shape could not be worked out; it holds no
    /// members and is not simple.
    /// </summary>
    [Serializable]
    public class NullVariable : WorkflowVariable
    {
        public NullVariable(string name) : base(name)
        {
        }

        public override VariableType Type => VariableType.Unknown;

        public override WorkflowVariable CloneAndRename(string newName) => new NullVariable(newName);
    }
}
