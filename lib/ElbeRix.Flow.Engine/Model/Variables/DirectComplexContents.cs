using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Engine.Model.Variables
{
    /// <summary>
    /// The members of a record or a table row, given directly as workflow variables.
    /// </summary>
    public class DirectComplexContents : IComplexContents
    {
        public DirectComplexContents(IEnumerable<WorkflowVariable> members)
        {
            Members = members.ToList();
        }

        public IReadOnlyList<WorkflowVariable> Members { get; }

        public ElbeRix.Framework.Util.IMaybe<WorkflowVariable> TryGetMember(string name)
        {
            var member = Members.FirstOrDefault(m => m.Name == name);
            return member == null ? ElbeRix.Framework.Util.Actually.No<WorkflowVariable>() : ElbeRix.Framework.Util.Actually.Yes(member);
        }
    }
}
