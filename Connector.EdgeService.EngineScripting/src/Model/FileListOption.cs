/*
 * Gives the three filters that ListDirectories accepts through its listOption parameter.
 */
namespace Connector.EdgeService.EngineScripting.Sftp.Model
{
    public enum FileListOption
    {
        FilesOnly,
        DirectoriesOnly,
        All
    }
}
