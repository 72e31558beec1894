using System.Collections.Generic;

namespace ElbeRix.Flow.Engine.Runtime.Data
{
    /// <summary>
    /// Collects members one by one and builds a <see cref="RecordTrinket"/>.
    /// </summary>
    public class RecordTrinketBuilder
    {
        private readonly List<KeyValuePair<string, Trinket>> members = new List<KeyValuePair<string, Trinket>>();

        public RecordTrinketBuilder Add(string name, Trinket value)
        {
            members.Add(new KeyValuePair<string, Trinket>(name, value));
            return this;
        }

        public RecordTrinket ToTrinket() => new RecordTrinket(members);
    }
}
