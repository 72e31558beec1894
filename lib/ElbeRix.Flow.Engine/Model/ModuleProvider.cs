namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// A module of a compiled workflow, by name, with its serialized contents.
    /// </summary>
    public class ModuleProvider
    {
        public ModuleProvider(ModuleType type, string name, string contents)
        {
            Type = type;
            Name = name;
            Contents = contents;
        }

        public ModuleType Type { get; }
        public string Name { get; }
        public string Contents { get; }
    }
}
