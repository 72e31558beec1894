/*
 * Implements ISftp for the Playground so code written against the SFTP connector can be wired up
 * there, while every member throws NotImplementedException with the same message. No call reaches
 * a server, touches the local file system or returns a value; callers must expect the exception on
 * any operation, including existence checks and size queries.
 */
using Connector.EdgeService.EngineScripting.Sftp;
using Connector.EdgeService.EngineScripting.Sftp.Model;
using System;
using System.Collections.Generic;
using System.IO;

namespace ElbeRix.Flow.Designer.Connectors.Sftp
{
	/// <summary>
	/// Holds no state, so every instance behaves the same; it supplies only the interface shape.
	/// </summary>
	class PlaygroundSftp : ISftp
	{
		/// <summary>
		/// Throws instead of returning false, so a script cannot mistake the unsupported connector
		/// for a missing directory.
		/// </summary>
		public bool DirectoryExists(string path) => throw new NotImplementedException("SFTP connector does not support in Playground");
		public void CreateDirectory(string path) => throw new NotImplementedException("SFTP connector does not support in Playground");
		public void DeleteDirectory(string path, bool recursive) => throw new NotImplementedException("SFTP connector does not support in Playground");
		public IList<FileDetail> ListDirectories(string path, string mask, bool caseSensitive, FileListOption listOption, bool recursive) => throw new NotImplementedException("SFTP connector does not support in Playground");
		public void CopyFile(string sourcePath, string destinationPath, bool overwriteIfExist) => throw new NotImplementedException("SFTP connector does not support in Playground");
		public void DeleteFile(string path) => throw new NotImplementedException("SFTP connector does not support in Playground");
		public void DeleteFiles(string path, string mask, bool caseSensitive, bool recursive) => throw new NotImplementedException("SFTP connector does not support in Playground");
		public bool DirectoryOrFileExists(string path) => throw new NotImplementedException("SFTP connector does not support in Playground");
		public long GetFileSize(string path) => throw new NotImplementedException("SFTP connector does not support in Playground");
		public void RenameFile(string oldPath, string newPath) => throw new NotImplementedException("SFTP connector does not support in Playground");
		/// <summary>
		/// Mode and restart position are never read; the call fails before any local file is
		/// created.
		/// </summary>
		public void DownloadFile(string remoteFilename, string localFilename, FileTransferMode mode, long restartPosition) => throw new NotImplementedException("SFTP connector does not support in Playground");
		public void DownloadFiles(string remotePath, string remoteMask, string localPath, FileTransferMode transferMode, FileCopyMode copyMode, bool caseSensitive, bool recursive) => throw new NotImplementedException("SFTP connector does not support in Playground");
		public byte[] DownloadStream(string remoteFilename) => throw new NotImplementedException("SFTP connector does not support in Playground");
		public void UploadFile(string localFilename, string remoteFilename, FileTransferMode mode, long restartPosition) => throw new NotImplementedException("SFTP connector does not support in Playground");
		public void UploadFiles(string localPath, string remotePath, string localMask, FileTransferMode transferMode, bool caseSensitive, bool recursive) => throw new NotImplementedException("SFTP connector does not support in Playground");
		/// <summary>
		/// localStream is neither read nor disposed and stays the caller's to close.
		/// </summary>
		public void UploadStream(Stream localStream, string remotePath, FileTransferMode transferMode, long restartPosition) => throw new NotImplementedException("SFTP connector does not support in Playground");
	}
}
