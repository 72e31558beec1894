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

        /// <summary>
        /// The columns as a variable space (the names a row's expressions can use).
        /// </summary>
        public IVariableSpace ToVariableSubspace() => new WorkflowVariableCollection(Members.Values);

        /// <summary>
        /// The columns layered over the outer variables: a column hides an outer variable of the
        /// same name.
        /// </summary>
        public IVariableSpace ToVariableSubspace(IVariableSpace outer) => ToVariableSubspace().Chain(outer);

        /// <summary>
        /// One row of this table, as a record of the given name.
        /// </summary>
        public RecordVariable ToRowVariable(string name) => new RecordVariable(name, Members.Values);

        public override WorkflowVariable CloneAndRename(string newName) => new TableVariable(newName, Members.Values);
    }
}
