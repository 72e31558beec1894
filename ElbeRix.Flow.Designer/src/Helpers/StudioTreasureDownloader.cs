/*
 * Downloads a treasure from the runtime server into a local vault. Each call builds a remote
 * runtime server from the session's client and wraps it in an error translation bus. The call is
 * timed under DOWNLOAD_TREASURE, and the returned stream is copied into the vault. Any failure is
 * rethrown as StudioTreasureDownloadException, with the original exception kept as its inner
 * exception.
 */
using System;
using ElbeRix.Coding;
using ElbeRix.Flow.Communication;
using ElbeRix.Flow.Communication.Interfaces;
using ElbeRix.Flow.Client;
using ElbeRix.Flow.Client.Runtime;
using ElbeRix.Flow.Client.Runtime.Remote;
using ElbeRix.Framework.Diagnostic;

namespace ElbeRix.Flow.Designer.Helpers
{
    public class StudioTreasureDownloader : ITreasureDownloader
    {
        private readonly Guid _sittingKey;
        private readonly IFlowSession _flowSession;

        public StudioTreasureDownloader(IFlowSession flowSession)
        {
            _flowSession = flowSession;
            // The sitting key is read once here, so later downloads use the key the session had at
            // construction.
            _sittingKey = flowSession.SittingKey;
        }

        public void DownloadTreasure(Guid treasureId, Guid? processIdentity, LocalVault vault)
        {
            var remoteRuntimeServer = new RemoteRuntimeServer(_flowSession.FlowClient.CreateRemoteChannel(), _flowSession.FlowClient.Serializer);
            var bus = new ServerErrorTranslationBus<IRuntimeServer<Guid>>(remoteRuntimeServer, _flowSession.Translations);
            try
            {
                RootTimeMeasurement.Measure("DOWNLOAD_TREASURE", measurement =>
                {
                    bus.Call(
                        (runtimeServer, measure) => runtimeServer.GetTreasure(_sittingKey, treasureId, processIdentity, s => vault.WriteTreasureData(treasureId, s.CopyTo, true)), measurement
                    );
                });
            }
            catch (Exception ex)
            {
                throw new StudioTreasureDownloadException(ex);
            }
        }
    }

    public class StudioTreasureDownloadException : Exception
    {
        public StudioTreasureDownloadException(Exception innerException) :
            base("Failed to download the treasure", innerException)
        { }
    }
}
