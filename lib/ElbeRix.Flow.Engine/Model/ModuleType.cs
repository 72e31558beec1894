namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// The kind of a module a workflow hands its scripts: a dictionary (phrasebook) of texts.
    /// </summary>
    public enum ModuleType
    {
        Dictionary
    }
}
