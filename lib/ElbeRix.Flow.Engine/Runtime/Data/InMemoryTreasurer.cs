/*
 * Keeps each saved piece of data as a byte array under a new GUID and hands out read-only streams
 * over it. Nothing is ever removed.
 */
using System;
using System.Collections.Concurrent;
using System.IO;

namespace ElbeRix.Flow.Engine.Runtime.Data
{
    /// <summary>
    /// A treasurer that keeps all data in memory, for one session.
    /// </summary>
    public class InMemoryTreasurer : ITreasurer
    {
        private readonly ConcurrentDictionary<Guid, byte[]> treasures = new ConcurrentDictionary<Guid, byte[]>();

        public Treasure SaveTreasure(Action<Stream> writer)
        {
            using (var stream = new MemoryStream())
            {
                writer(stream);
                // The writer's output is copied into an array, and the treasure records that
                // array's length.
                var data = stream.ToArray();
                var treasure = new Treasure(Guid.NewGuid(), data.LongLength);
                // Each save gets a fresh key, so saving the same content twice stores it twice.
                treasures[treasure.Identity] = data;
                return treasure;
            }
        }

        public Stream OpenTreasure(Treasure treasure)
        {
            // An identity this instance never issued throws InvalidOperationException.
            if (!treasures.TryGetValue(treasure.Identity, out var data))
                throw new InvalidOperationException("Unknown treasure " + treasure.Identity);
            // Each call gives a new, non-writable stream starting at the beginning of the stored
            // array.
            return new MemoryStream(data, false);
        }
    }
}
