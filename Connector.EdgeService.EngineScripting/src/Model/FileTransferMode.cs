/*
 * Holds the five transfer choices taken by every upload and download method except DownloadStream.
 */
namespace Connector.EdgeService.EngineScripting.Sftp.Model
{
    public enum FileTransferMode
    {
        Overwrite,
        Skip,
        AppendToEnd,
        Resume,
        OverwriteIfDifferentSize
    }
}
