namespace ElbeRix.Flow.Engine.Runtime.Data
{
    /// <summary>
    /// A trinket together with the variable name it is kept under.
    /// </summary>
    public class NamedTrinket
    {
        public NamedTrinket(string name, Trinket trinket)
        {
            Name = name;
            Trinket = trinket;
        }

        public string Name { get; }

        public Trinket Trinket { get; }
    }
}
