using System;

namespace ElbeRix.Flow.Client.Runtime
{
    /// <summary>
    /// Fetches a treasure the local vault lacks from the server into the vault.
    /// </summary>
    public interface ITreasureDownloader
    {
        void DownloadTreasure(Guid treasureId, Guid? processIdentity, LocalVault vault);
    }
}
