/*
 * Exposes SFTP operations to scripts as a module whose behaviour is written as script source text,
 * not as C# logic. The class gives its base a module name and a source string. That source
 * declares option and result types and binds each host operation through a typed provide call
 * keyed by a string. It then wraps each binding in a public function that forwards its arguments
 * unchanged. The C# side keeps no state beyond the context handed to the base, and the script
 * depends on host implementations registered under the provide keys.
 */
using Engine.Scripting2.Lib;

namespace Connector.EdgeService.EngineScripting.Sftp
{
    /// <summary>
    /// Derives from the scripting library's in-language module base and supplies only a name and a
    /// source string. Adding or changing an operation here means editing the script text returned
    /// by Source.
    /// </summary>
    public class SftpModule : InLanguageModule
    {
        /// <summary>
        /// Name returns this constant, so the constant and the override cannot drift apart. Code
        /// elsewhere that refers to the module through ModuleName stays in step if the value
        /// changes.
        /// </summary>
        public const string ModuleName = "SFTP";

        /// <summary>
        /// Takes only the context and passes it straight to the base. The class declares no fields
        /// of its own to set up.
        /// </summary>
        public SftpModule(ModuleContext context)
            : base(context)
        {
        }

        /// <summary>
        /// Returns ModuleName, which makes the constant the single place where the module's name is
        /// set.
        /// </summary>
        protected override string Name => ModuleName;

        /// <summary>
        /// Returns a verbatim string literal built into the code, so every get yields the same text
        /// and nothing is assembled at run time.
        /// </summary>
        protected override string Source
        {
            get
            {
                // In the script, every options parameter defaults to an empty record, and each
                // optional field declares its own default. For example, uploadFile('a.txt',
                // 'b.txt') passes an UploadOptions whose declared defaults are fileTransferMode
                // 'Overwrite' and restartPosition -1. Each public function only forwards to its
                // private provide binding. The string key must match the name the host registers,
                // and the type argument gives the signature that host function is called with. The
                // private let bindings keep raw host functions out of the module's public surface.
                // The type aliases limit string options to the listed values, such as 'FilesOnly',
                // 'DirectoriesOnly' or 'All' for include.
                return @"

            type FileTransferModes = 'Overwrite' | 'Skip' | 'AppendToEnd' | 'Resume' | 'OverwriteIfDifferentSize';
            type FileCopyMode = 'Copy' | 'CopyAndDeleteImmediate' | 'CopyAndDeleteOnCompletion';
            type FileListOption = 'FilesOnly' | 'DirectoriesOnly' | 'All';

            type UploadOptions = {
                optional fileTransferMode: FileTransferModes = 'Overwrite',
                optional restartPosition: number = -1
            }

            type UploadMultipleOptions = {
                optional fileTransferMode: FileTransferModes = 'Overwrite',
                optional caseSensitive: boolean = false,
                optional recursive: boolean = false
            }

            type DownloadOptions = {
                optional fileTransferMode: FileTransferModes = 'Overwrite',
                optional restartPosition: number = -1
            }

            type DownloadMultipleOptions = {
                optional fileTransferMode: FileTransferModes = 'Overwrite',
                optional fileCopyMode: FileCopyMode = 'Copy',
                optional caseSensitive: boolean = false,
                optional recursive: boolean = false
            }

            type RecursiveOptions = {
                optional recursive: boolean = false
            }

            type ListOptions = {
                optional caseSensitive: boolean = false,
                optional recursive: boolean = false,
                optional include: FileListOption = 'FilesOnly'
            }

            type FileDetails = {
                Name: text,
                Size: number,
                IsDirectory: boolean,
                LastAccessTime: datetime,
                LastModifiedTime: datetime,
                CreationTime: datetime
            }

            type OverwriteIfExistsOptions = {
                optional overwriteIfExist: boolean = true
            }

            type DeleteFilesOptions = {
                optional caseSensitive: boolean = false,
                optional recursive: boolean = false
            }


            private let _directoryExists    = provide<text -> boolean>('directoryExists');
            private let _createDirectory    = provide<text -> null>('createDirectory');
            private let _deleteDirectory    = provide<(path: text, options: RecursiveOptions) -> null>('deleteDirectory');
            private let _listDirectories    = provide<(path: text, mask: text, options: ListOptions) -> FileDetails*>('listDirectories');

            private let _uploadFile         = provide<(localFileName: text, remoteFileName: text, options: UploadOptions) -> null>('uploadFile');
            private let _uploadFiles        = provide<(localPath: text, remotePath: text, localMask: text, options: UploadMultipleOptions) -> null>('uploadFiles');
            private let _uploadStream       = provide<(localStream: binary, remotePath: text, options: UploadOptions) -> null>('uploadStream');

            private let _downloadFile       = provide<(remoteFileName : text, localFileName: text, options: DownloadOptions) -> null>('downloadFile');
            private let _downloadFiles      = provide<(remotePath: text, remoteMask: text, localPath: text, options: DownloadMultipleOptions) -> null>('downloadFiles');
            private let _downloadStream     = provide<(remoteFileName: text) -> binary>('downloadStream');

            private let _fileExists         = provide<text -> boolean>('fileExists');
            private let _deleteFile         = provide<text -> null>('deleteFile');
            private let _getFileSize        = provide<text -> number>('getFileSize');
            private let _renameFile         = provide<(oldPath: text, newPath: text) -> null>('renameFile');
            private let _copyFile           = provide<(remoteSourcePath: text, remoteDestinationPath: text, options: OverwriteIfExistsOptions) -> null>('copyFile');
            private let _deleteFiles        = provide<(remotePath: text, mask: text, options: DeleteFilesOptions) -> null>('deleteFiles');


            function directoryExists(path: text): boolean {
                return _directoryExists(path);
            }

            function createDirectory(path: text): null {
                return _createDirectory(path);
            }

            function deleteDirectory(path: text, options: RecursiveOptions = {}): null {
                return _deleteDirectory(path, options);
            }

           function listDirectories(path: text, mask: text, options: ListOptions = {}): FileDetails* {
                return _listDirectories(path, mask, options);
            }

            function uploadFile(localFileName: text, remoteFileName: text, options: UploadOptions = {}): null {
                return _uploadFile(localFileName, remoteFileName, options);
            }

            function uploadFiles(localPath: text, remotePath: text, localMask: text, options: UploadMultipleOptions = {}): null {
                return _uploadFiles(localPath, remotePath, localMask, options);
            }

            function uploadStream(localStream: binary, remotePath: text, options: UploadOptions = {}): null {
                return _uploadStream(localStream, remotePath, options);
            }

            function downloadFile(remoteFileName: text, localFileName: text, options: DownloadOptions = {}): null {
                return _downloadFile(remoteFileName, localFileName, options);
            }

            function downloadFiles(remotePath: text, remoteMask: text, localPath: text, options: DownloadMultipleOptions = {}): null {
                return _downloadFiles(remotePath, remoteMask, localPath, options);
            }

            function downloadStream(remoteFileName: text): binary {
                return _downloadStream(remoteFileName);
            }

            function fileExists(remotePath: text): boolean {
                return _fileExists(remotePath);
            }

            function deleteFile(remotePath: text): null {
                return _deleteFile(remotePath);
            }

            function getFileSize(remotePath: text): number {
                return _getFileSize(remotePath);
            }

            function renameFile(oldPath: text, newPath: text): null {
                return _renameFile(oldPath, newPath);
            }

            function copyFile(remoteSourcePath: text, remoteDestinationPath: text, options: OverwriteIfExistsOptions = {}): null {
                return _copyFile(remoteSourcePath, remoteDestinationPath, options);
            }

            function deleteFiles(remotePath: text, remoteMask: text, options: DeleteFilesOptions = {}): null {
                return _deleteFiles(remotePath, remoteMask, options);
            }
        ";
            }
        }
    }
}
