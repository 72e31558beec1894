/*
 * Declares the contract for remote file-system work: checking, creating and deleting directories
 * and files, listing entries as FileDetail records, and moving data up or down as single files,
 * masked batches, streams or byte arrays. The interface holds no state and sets no call order. The
 * enums in the Model namespace choose the listing filter, how transfers treat existing files, and
 * copy behaviour.
 */
using System.Collections.Generic;
using System.IO;
using Connector.EdgeService.EngineScripting.Sftp.Model;

namespace Connector.EdgeService.EngineScripting.Sftp
{
    public interface ISftp
    {
        bool DirectoryOrFileExists(string path);
        void CreateDirectory(string path);
        void DeleteDirectory(string path, bool recursive);

        System.Collections.Generic.IList<Model.FileDetail> ListDirectories(string path, string mask, bool caseSensitive, Model.FileListOption listOption, bool recursive);

        void UploadFile(string localFileName, string remoteFileName, FileTransferMode mode, long restartPosition);
        /// <summary>
        /// Unlike the single-file and stream transfers, the batch methods take a mask and a case
        /// flag instead of a restart offset.
        /// </summary>
        void UploadFiles(string localPath, string remotePath, string localMask, FileTransferMode transferMode, bool caseSensitive, bool recursive);
        void UploadStream(Stream localStream, string remotePath, FileTransferMode transferMode, long restartPosition);

        void DownloadFile(string remoteFileName, string localFileName, FileTransferMode mode, long restartPosition);
        void DownloadFiles(string remotePath, string remoteMask, string localPath, FileTransferMode transferMode, FileCopyMode copyMode, bool caseSensitive, bool recursive);
        byte[] DownloadStream(string path);

        void DeleteFile(string path);
        long GetFileSize(string path);
        void RenameFile(string oldPath, string newPath);
        void CopyFile(string sourcePath, string destinationPath, bool overwriteIfExist);
        void DeleteFiles(string path, string mask, bool caseSensitive, bool recursive);
    }
}
