using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Engine.Model.Variables
{
    /// <summary>
    /// A table; its members are the columns of each row.
    /// </summary>
    [Serializable]
    public class TableVariable : ComplexVariable
    {
        public TableVariable(string name, IEnumerable<WorkflowVariable> columns) : base(name, columns)
        {
        }

        public TableVariable(string name, IEnumerable<string> columnNames) : base(name, columnNames)
        {
        }

        public override VariableType Type => VariableType.Table;

        public override WorkflowVariable CloneAndRename(string newName) => new TableVariable(newName, Members.Values);
    }
}
