using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Engine.Model.Variables
{
    [Serializable]
    public class RecordVariable : ComplexVariable
    {
        /// <summary>
        /// The members of a file record: the file name and the file's data.
        /// </summary>
        public const string FileRecordFilenameMember = "filename";
        public const string FileRecordDataMember = "data";

        /// <summary>
        /// The member of a seed record that holds its table.
        /// </summary>
        public const string SeedRecordTableMember = "table";

        public RecordVariable(string name, IEnumerable<WorkflowVariable> members) : base(name, members)
        {
        }

        public RecordVariable(string name, IEnumerable<string> memberNames) : base(name, memberNames)
        {
        }

        public override VariableType Type => VariableType.Record;

        public override WorkflowVariable CloneAndRename(string newName) => new RecordVariable(newName, Members.Values);
    }
}
