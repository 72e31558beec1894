using System;
using System.IO;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace ElbeRix.Flow.Client.Runtime
{
    /// <summary>
    /// The client's treasurer: new treasures go into the local vault (not yet uploaded); a
    /// treasure the vault lacks is downloaded into it first (for the given process) and then read
    /// from it.
    /// </summary>
    public class ClientTreasurer : ITreasurer
    {
        private readonly LocalVault vault;
        private readonly ITreasureDownloader downloader;
        private readonly Guid? processIdentity;

        public ClientTreasurer(LocalVault vault, ITreasureDownloader downloader, Guid? processIdentity)
        {
            this.vault = vault;
            this.downloader = downloader;
            this.processIdentity = processIdentity;
        }

        public Treasure SaveTreasure(Action<Stream> writer)
        {
            var identity = Guid.NewGuid();
            vault.WriteTreasureData(identity, writer, false);
            return new Treasure(identity, vault.GetLength(identity));
        }

        public Stream OpenTreasure(Treasure treasure)
        {
            if (!vault.Contains(treasure.Identity))
                downloader.DownloadTreasure(treasure.Identity, processIdentity, vault);
            return vault.OpenTreasureData(treasure.Identity);
        }
    }
}
