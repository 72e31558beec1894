using System;
using System.IO;

namespace ElbeRix.Flow.Engine.Runtime.Data
{
    /// <summary>
    /// Keeps binary data (files, images, blobs) outside the trinkets that refer to it.
    /// </summary>
    public interface ITreasurer
    {
        /// <summary>
        /// Stores what the writer writes into the given stream and returns its handle.
        /// </summary>
        Treasure SaveTreasure(Action<Stream> writer);

        /// <summary>
        /// Opens the stored data for reading; the caller disposes the stream.
        /// </summary>
        Stream OpenTreasure(Treasure treasure);
    }
}
