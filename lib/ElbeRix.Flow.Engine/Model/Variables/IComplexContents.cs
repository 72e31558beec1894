using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Engine.Model.Variables
{
    /// <summary>
    /// The members of a record or table variable.
    /// </summary>
    public interface IComplexContents
    {
        /// <summary>The member of that name, or none.</summary>
        IMaybe<WorkflowVariable> TryGetMember(string name);
    }
}
