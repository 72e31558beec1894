/*
 * Stands in for a remote SFTP server. Remote files live in a path-to-bytes dictionary and folders
 * in a set that starts with the root, while file uploads and downloads read and write real local
 * files. Scripts reach it through the SFTP module that Playground builds, and tests read Files and
 * Directories afterwards to check the remote state. The batch and mask operations throw
 * NotSupportedException.
 */
using Connector.EdgeService.EngineScripting.Sftp;
using Connector.EdgeService.EngineScripting.Sftp.Model;

namespace Engine.Scripting2.Runtime.Tests;

/// <summary>
/// The remote side of the SFTP module for tests (the designer hands in PlaygroundSftp, whose part
/// does not build yet): remote files and folders kept in memory, the local side on disk.
/// </summary>
internal sealed class InMemorySftp : ISftp
{
    public Dictionary<string, byte[]> Files { get; } = new();
    public HashSet<string> Directories { get; } = new() { "/" };

    public bool DirectoryOrFileExists(string path) => Files.ContainsKey(path) || Directories.Contains(path);
    public void CreateDirectory(string path) => Directories.Add(path);
    public void DeleteDirectory(string path, bool recursive) => Directories.Remove(path);

    /// <summary>
    /// A file is listed when its path starts with the trimmed path plus a slash, at any depth:
    /// "/in" matches "/in/b.txt", and "/" matches every file. The name is the text after the last
    /// slash and the size is the stored byte count.
    /// </summary>
    public IList<FileDetail> ListDirectories(string path, string mask, bool caseSensitive, FileListOption listOption, bool recursive) =>
        Files.Keys.Where(f => f.StartsWith(path.TrimEnd('/') + "/"))
            .Select(f => new FileDetail { Name = f.Substring(f.LastIndexOf('/') + 1), Size = Files[f].Length })
            .ToList();

    public void UploadFile(string localFileName, string remoteFileName, FileTransferMode mode, long restartPosition) =>
        Files[remoteFileName] = File.ReadAllBytes(localFileName);

    public void UploadFiles(string localPath, string remotePath, string localMask, FileTransferMode transferMode, bool caseSensitive, bool recursive) =>
        throw new NotSupportedException();

    /// <summary>
    /// Copies from the stream's current position into a buffer, so the stored array no longer
    /// depends on the caller's stream.
    /// </summary>
    public void UploadStream(Stream localStream, string remotePath, FileTransferMode transferMode, long restartPosition)
    {
        using var copy = new MemoryStream();
        localStream.CopyTo(copy);
        Files[remotePath] = copy.ToArray();
    }

    public void DownloadFile(string remoteFileName, string localFileName, FileTransferMode mode, long restartPosition) =>
        File.WriteAllBytes(localFileName, Files[remoteFileName]);

    public void DownloadFiles(string remotePath, string remoteMask, string localPath, FileTransferMode transferMode, FileCopyMode copyMode, bool caseSensitive, bool recursive) =>
        throw new NotSupportedException();

    public byte[] DownloadStream(string path) => Files[path];
    public void DeleteFile(string path) => Files.Remove(path);
    public long GetFileSize(string path) => Files[path].Length;

    /// <summary>
    /// The old entry is read first, so a missing source throws KeyNotFoundException before anything
    /// changes.
    /// </summary>
    public void RenameFile(string oldPath, string newPath)
    {
        Files[newPath] = Files[oldPath];
        Files.Remove(oldPath);
    }

    public void CopyFile(string sourcePath, string destinationPath, bool overwriteIfExist) => Files[destinationPath] = Files[sourcePath];
    public void DeleteFiles(string path, string mask, bool caseSensitive, bool recursive) => throw new NotSupportedException();
}
