using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Engine.Model.Variables
{
    /// <summary>
    /// The members of a record or table whose shape comes from a named (declared) type: the
    /// members are those of the underlying contents, and Name is the type they derive from.
    /// </summary>
    public class DerivedComplexContents : IComplexContents
    {
        public DerivedComplexContents(string name, IComplexContents contents)
        {
            Name = name;
            Contents = contents;
        }

        public string Name { get; }

        public IComplexContents Contents { get; }

        public IMaybe<WorkflowVariable> TryGetMember(string name) => Contents.TryGetMember(name);
    }
}
