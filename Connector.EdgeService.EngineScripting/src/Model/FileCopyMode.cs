/*
 * Lists the three copy choices that DownloadFiles takes as its copyMode argument.
 */
namespace Connector.EdgeService.EngineScripting.Sftp.Model
{
    public enum FileCopyMode
    {
        Copy,
        CopyAndDeleteImmediate,
        CopyAndDeleteOnCompletion
    }
}
