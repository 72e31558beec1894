using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Engine.Runtime.Data
{
    /// <summary>
    /// A value of a running workflow: text, number, boolean, date, binary data, record or table.
    /// </summary>
    [Serializable]
    public abstract class Trinket
    {
        /// <summary>
        /// The value as a plain .NET object (string, decimal, bool, DateTime, dictionaries, ...).
        /// </summary>
        public abstract object ToNativeType();

        /// <summary>
        /// Returns this trinket as T. Any simple value converts to text; other conversions are
        /// not possible and throw.
        /// </summary>
        public T Convert<T>() where T : Trinket
        {
            if (this is T same)
                return same;
            if (typeof(T) == typeof(StringTrinket) && this is SimpleTrinket)
                return (T)(Trinket)new StringTrinket(ToString());
            throw new InvalidCastException(string.Format("Cannot convert a {0} to a {1}.", GetType().Name, typeof(T).Name));
        }

        /// <summary>
        /// The stored binaries (treasures) this value holds, also those inside records.
        /// </summary>
        public IEnumerable<Treasure> FindTreasures()
        {
            switch (this)
            {
                case BinaryStreamTrinket binary when binary.Treasure != null:
                    return new[] { binary.Treasure };
                case RecordTrinket record:
                    return record.Members.Where(m => m.Value != null).SelectMany(m => m.Value.FindTreasures()).ToList();
                default:
                    return Enumerable.Empty<Treasure>();
            }
        }
    }
}
