using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// A public variable of a workflow: its name and the variable path its value is read from.
    /// </summary>
    public class PublicPropertyTemplate
    {
        public PublicPropertyTemplate(string name, VariableUsage source)
        {
            Name = name;
            Source = source;
        }

        public string Name { get; }
        public VariableUsage Source { get; }
    }
}
