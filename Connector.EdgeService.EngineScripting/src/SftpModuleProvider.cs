/*
 * Exposes an SFTP client to the scripting engine. Provide maps a function name to a delegate. Each
 * delegate reads the script's arguments by position, checks the required text arguments, reads
 * optional settings from a trailing record where the function has one, and forwards them to the
 * injected ISftp. Required text goes through ToText().Otherwise(string.Empty) and then
 * ValidateParameter, so an empty result stops the call with a FunctionException before ISftp is
 * reached. Missing options fall back to the constants at the end of the class. Results come back
 * as engine Values: Null for actions, or a Boolean, Number, Binary or Sequence of records.
 */
using Connector.EdgeService.EngineScripting.Sftp.Model;
using Engine.Scripting2.Runtime;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Connector.EdgeService.EngineScripting.Sftp
{
    /// <summary>
    /// Holds no state besides the ISftp it is given, and none of the delegates it hands out ever
    /// reads the call context passed by the engine.
    /// </summary>
    public class SftpModuleProvider
    {
        /// <summary>
        /// The client is stored as given, with no null check here, so a null client only fails when
        /// a function first uses it.
        /// </summary>
        public SftpModuleProvider(ISftp sftp)
        {
            Sftp = sftp;
        }

        /// <summary>
        /// Provides the right function
        /// </summary>
        /// <param name="name">The name of the requested function.</param>
        /// <returns>A delegate which can be executed in order to perform the function.</returns>
        public Func<IReadOnlyCollection<Value>, IFunctionCallContext, ValueTask<Value>> Provide(string name)
        {
            // Names are matched exactly and case-sensitively, and an unknown name throws
            // InvalidOperationException at lookup rather than at call time. directoryExists and
            // fileExists both map to DirectoryOrFileExists, so the result does not tell a script
            // which kind of entry matched.
            switch (name)
            {
                case "directoryExists":
                    return (args, context) => DirectoryOrFileExists(args);
                case "createDirectory":
                    return (args, context) => CreateDirectory(args);
                case "deleteDirectory":
                    return (args, context) => DeleteDirectory(args);
                case "listDirectories":
                    return (args, context) => ListDirectories(args);
                case "uploadFile":
                    return (args, context) => UploadFile(args);
                case "uploadFiles":
                    return (args, context) => UploadFiles(args);
                case "uploadStream":
                    return (args, context) => UploadStream(args);
                case "downloadFile":
                    return (args, context) => DownloadFile(args);
                case "downloadFiles":
                    return (args, context) => DownloadFiles(args);
                case "downloadStream":
                    return (args, context) => DownloadStream(args);
                case "fileExists":
                    return (args, context) => DirectoryOrFileExists(args);
                case "deleteFile":
                    return (args, context) => DeleteFile(args);
                case "getFileSize":
                    return (args, context) => GetFileSize(args);
                case "renameFile":
                    return (args, context) => RenameFile(args);
                case "copyFile":
                    return (args, context) => CopyFile(args);
                case "deleteFiles":
                    return (args, context) => DeleteFiles(args);
                default:
                    throw new InvalidOperationException($"Unable to provide function '{name}'");
            }
        }

        #region Private methods

        /// <summary>
        /// Checks if there is a directory or file specified at <param name="args">args</param>
        /// first parameter
        /// </summary>
        /// <returns>A bool verifying if exists directory</returns>
        private ValueTask<Value> DirectoryOrFileExists(IReadOnlyCollection<Value> args)
        {
            // First throws InvalidOperationException when the script passes no arguments, and any
            // extra arguments are ignored.
            var path = args.First().ToText().Otherwise(string.Empty);
            ValidateParameter(path, nameof(path));
            return new ValueTask<Value>(Value.CreateBoolean(Sftp.DirectoryOrFileExists(path)));
        }

        /// <summary>
        /// Creates a new directory
        /// </summary>
        private ValueTask<Value> CreateDirectory(IReadOnlyCollection<Value> args)
        {
            var path = args.First().ToText().Otherwise(string.Empty);
            ValidateParameter(path, nameof(path));
            Sftp.CreateDirectory(path);
            return new ValueTask<Value>(Value.Null);
        }

        /// <summary>
        /// Delete directory specified
        /// </summary>
        /// <param name="args">Parameters passed to the function</param>
        private ValueTask<Value> DeleteDirectory(IReadOnlyCollection<Value> args)
        {
            // Positions are path then options record. Indexing list[1] throws
            // ArgumentOutOfRangeException when only one argument is given, so the options slot
            // must be present even when it holds no record.
            var list = args.ToList();
            var path = list[0].ToText().Otherwise(string.Empty);
            ValidateParameter(path, nameof(path));
            // The result of IsRecord is not checked. The Resolve helpers treat a null record as no
            // options, so in that case recursive stays false.
            list[1].IsRecord(out var optionalParameters);
            var recursive = ResolveBoolOptions(optionalParameters, RecursiveOptionKey);
            Sftp.DeleteDirectory(path, recursive);
            return new ValueTask<Value>(Value.Null);
        }

        /// <summary>
        /// List all the directory contents and returns a list of <see cref="FileDetail"/>.
        /// </summary>
        private ValueTask<Value> ListDirectories(IReadOnlyCollection<Value> args)
        {
            var list = args.ToList();

            // Positions are directory, mask, then options record.
            var directory = list[0].ToText().Otherwise(string.Empty);
            ValidateParameter(directory, "path");

            var mask = list[1].ToText().Otherwise(string.Empty);
            ValidateParameter(directory, nameof(mask));

            list[2].IsRecord(out var optionalParameters);
            var caseSensitive = ResolveBoolOptions(optionalParameters, CaseSensitiveKey);
            // The include option defaults to the name of FileListOption.FilesOnly. Parsing ignores
            // case, so "filesonly" is accepted, while text naming no member makes Enum.Parse throw
            // ArgumentException.
            var includeOption = ResolveTextOption(optionalParameters, FileListOptionKey, FileListOption.FilesOnly.ToString());
            var fileListOption = (FileListOption)Enum.Parse(typeof(FileListOption), includeOption, true);
            var recursive = ResolveBoolOptions(optionalParameters, RecursiveOptionKey);

            var contents = Sftp.ListDirectories(directory, mask, caseSensitive, fileListOption, recursive);
            var factory = ValueFactory.Instance;

            // Each entry becomes a record with six fixed keys. For example, a 1024-byte file gives
            // Name, Size 1024, IsDirectory false and its three timestamps, and the sequence keeps
            // the order in which ISftp returned the entries.
            var convertedToEngineFiles = contents.Select(file => new Dictionary<string, Value>
            {
                { "Name", factory.Text(file.Name) },
                { "Size", factory.Number(file.Size) },
                { "IsDirectory", factory.Boolean(file.IsDirectory) },
                { "LastAccessTime", factory.DateTime(file.LastAccessTime) },
                { "LastModifiedTime", factory.DateTime(file.LastModifiedTime) },
                { "CreationTime", factory.DateTime(file.CreationTime) }
            })
            .Select(rec => factory.Record(rec))
            .ToList();

            return new ValueTask<Value>(factory.Sequence(convertedToEngineFiles));
        }

        /// <summary>
        /// Upload a localFileName to remoteFileName with FileTransferMode = Ascii or Image and Binary
        /// </summary>
        private ValueTask<Value> UploadFile(IReadOnlyCollection<Value> args)
        {
            var list = args.ToList();

            // Order here is local then remote, the reverse of DownloadFile.
            var localFileName = list[0].ToText().Otherwise(string.Empty);
            ValidateParameter(localFileName, nameof(localFileName));

            var remoteFileName = list[1].ToText().Otherwise(string.Empty);
            ValidateParameter(remoteFileName, nameof(remoteFileName));

            list[2].IsRecord(out var optionalParameters);
            var fileTransferModeOption = ResolveTextOption(optionalParameters, FileTransferModeKey, FileTransferModeDefaultValue);
            // Parsing ignores case. Text that names no FileTransferMode member throws
            // ArgumentException before any transfer starts.
            var fileTransferMode = (FileTransferMode)Enum.Parse(typeof(FileTransferMode), fileTransferModeOption, true);
            // restartPosition falls back to -1 when absent, and a supplied number is cast to long
            // before being passed on.
            var restartPosition = ResolveNumberOption(optionalParameters, RestartPositionKey, RestartPositionDefaultValue);

            Sftp.UploadFile(localFileName, remoteFileName, fileTransferMode, restartPosition);

            return new ValueTask<Value>(Value.Null);
        }

        /// <summary>
        /// Upload one or more files
        /// </summary>
        private ValueTask<Value> UploadFiles(IReadOnlyCollection<Value> args)
        {
            var list = args.ToList();

            // Positions are local directory, remote directory, local mask, then options record.
            // All three texts must be non-empty, so a script has to give a mask explicitly.
            var localPath = list[0].ToText().Otherwise(string.Empty);
            ValidateParameter(localPath, nameof(localPath));

            var remotePath = list[1].ToText().Otherwise(string.Empty);
            ValidateParameter(remotePath, nameof(remotePath));

            var localMask = list[2].ToText().Otherwise(string.Empty);
            ValidateParameter(localMask, nameof(localMask));

            list[3].IsRecord(out var optionalParameters);
            var fileTransferModeOption = ResolveTextOption(optionalParameters, FileTransferModeKey, FileTransferModeDefaultValue);
            var fileTransferMode = (FileTransferMode)Enum.Parse(typeof(FileTransferMode), fileTransferModeOption, true);
            var caseSensitive = ResolveBoolOptions(optionalParameters, CaseSensitiveKey);
            var recursive = ResolveBoolOptions(optionalParameters, RecursiveOptionKey);            

            Sftp.UploadFiles(localPath, remotePath, localMask, fileTransferMode, caseSensitive, recursive);

            return new ValueTask<Value>(Value.Null);
        }

        /// <summary>
        /// Upload a stream to a remote path with manual filename for storing
        /// </summary>
        private async ValueTask<Value> UploadStream(IReadOnlyCollection<Value> args)
        {
            // The input is buffered here in full, and the buffer is disposed when the method ends,
            // after ISftp.UploadStream has returned.
            using var memoryStream = new MemoryStream();
            {
                var list = args.ToList();

                Binary binary = default;
                // Only a binary value is accepted, and the null check below covers a binary slot
                // that holds no instance.
                if (!(list[0].IsBinary(out binary)))
                {
                    throw new FunctionException("Unsupported content type. Only binary is supported.");
                }

                if (binary is null)
                {
                    throw new FunctionException("Stream can not be empty.");
                }

                // Read is awaited, which is why this is the only async method here. The whole
                // content is copied into memory before the remote path is even checked.
                var inputStream = await binary.Read();
                inputStream.CopyTo(memoryStream);
                // The rewind is required because CopyTo leaves the buffer at its end, and ISftp
                // would otherwise start reading from there.
                memoryStream.Position = 0;

                var remotePath = list[1].ToText().Otherwise(string.Empty);
                ValidateParameter(remotePath, nameof(remotePath));

                list[2].IsRecord(out var optionalParameters);
                var fileTransferModeOption = ResolveTextOption(optionalParameters, FileTransferModeKey, FileTransferModeDefaultValue);
                var fileTransferMode = (FileTransferMode)Enum.Parse(typeof(FileTransferMode), fileTransferModeOption, true);
                var restartPosition = ResolveNumberOption(optionalParameters, RestartPositionKey, RestartPositionDefaultValue);

                Sftp.UploadStream(memoryStream, remotePath, fileTransferMode, restartPosition);

                return Value.Null;
            }
        }

        /// <summary>
        /// Download a remote file to local location path
        /// </summary>
        private ValueTask<Value> DownloadFile(IReadOnlyCollection<Value> args)
        {
            var list = args.ToList();

            // Remote source comes first, local target second, then the options record.
            var remoteFileName = list[0].ToText().Otherwise(string.Empty);
            ValidateParameter(remoteFileName, nameof(remoteFileName));

            var localFileName = list[1].ToText().Otherwise(string.Empty);
            ValidateParameter(localFileName, nameof(localFileName));

            list[2].IsRecord(out var optionalParameters);
            var fileTransferModeOption = ResolveTextOption(optionalParameters, FileTransferModeKey, FileTransferModeDefaultValue);
            var fileTransferMode = (FileTransferMode)Enum.Parse(typeof(FileTransferMode), fileTransferModeOption, true);
            var restartPosition = ResolveNumberOption(optionalParameters, RestartPositionKey, RestartPositionDefaultValue);

            Sftp.DownloadFile(remoteFileName, localFileName, fileTransferMode, restartPosition);

            return new ValueTask<Value>(Value.Null);
        }

        /// <summary>
        /// Download a file in remote (using wildcard identifier) to local location path 
        /// </summary>
        private ValueTask<Value> DownloadFiles(IReadOnlyCollection<Value> args)
        {
            var list = args.ToList();

            // Positions are remote directory, remote mask, local directory, then options record.
            var remotePath = list[0].ToText().Otherwise(string.Empty);
            ValidateParameter(remotePath, nameof(remotePath));

            var remoteMask = list[1].ToText().Otherwise(string.Empty);
            ValidateParameter(remoteMask, nameof(remoteMask));

            var localPath = list[2].ToText().Otherwise(string.Empty);
            ValidateParameter(localPath, nameof(localPath));

            list[3].IsRecord(out var optionalParameters);
            var fileTransferModeOption = ResolveTextOption(optionalParameters, FileTransferModeKey, FileTransferModeDefaultValue);
            var fileTransferMode = (FileTransferMode)Enum.Parse(typeof(FileTransferMode), fileTransferModeOption, true);
            // The default is built with nameof(FileCopyMode.Copy), so the fallback text always
            // parses to an existing member.
            var fileCopyModeOption = ResolveTextOption(optionalParameters, FileCopyModeKey, FileCopyModeDefaultValue);
            var fileCopyMode = (FileCopyMode)Enum.Parse(typeof(FileCopyMode), fileCopyModeOption, true);
            var caseSensitive = ResolveBoolOptions(optionalParameters, CaseSensitiveKey);
            var recursive = ResolveBoolOptions(optionalParameters, RecursiveOptionKey);

            Sftp.DownloadFiles(remotePath, remoteMask, localPath, fileTransferMode, fileCopyMode, caseSensitive, recursive);

            return new ValueTask<Value>(Value.Null);
        }

        /// <summary>
        /// Downloads a stream from a remote path
        /// </summary>
        private ValueTask<Value> DownloadStream(IReadOnlyCollection<Value> args)
        {
            // Only the first argument is read. The stream from ISftp is handed to
            // ValueFactory.Binary without being read here.
            var remoteFilename = args.ToList()[0].ToText().Otherwise(string.Empty);
            ValidateParameter(remoteFilename, nameof(remoteFilename));

            var downloadedStream = Sftp.DownloadStream(remoteFilename);
            return new ValueTask<Value>(ValueFactory.Instance.Binary(downloadedStream));
        }

        /// <summary>
        /// Deletes a remote file
        /// </summary>
        private ValueTask<Value> DeleteFile(IReadOnlyCollection<Value> args)
        {
            // First throws InvalidOperationException on an empty argument list.
            var remoteFilePath = args.First().ToText().Otherwise(string.Empty);
            ValidateParameter(remoteFilePath, nameof(remoteFilePath));
            Sftp.DeleteFile(remoteFilePath);
            return new ValueTask<Value>(Value.Null);
        }

        /// <summary>
        /// Get the size of a file or directory
        /// </summary>
        private ValueTask<Value> GetFileSize(IReadOnlyCollection<Value> args)
        {
            var remoteFilePath = args.First().ToText().Otherwise(string.Empty);
            ValidateParameter(remoteFilePath, "remoteFilepath");
            // The value from ISftp.GetFileSize is wrapped unchanged by Value.CreateNumber.
            return new ValueTask<Value>(Value.CreateNumber(Sftp.GetFileSize(remoteFilePath)));
        }

        /// <summary>
        /// Rename a file or directory.
        /// </summary>
        private ValueTask<Value> RenameFile(IReadOnlyCollection<Value> args)
        {
            var list = args.ToList();

            // Positions are old path then new path, and both must be non-empty.
            var oldPath = list[0].ToText().Otherwise(string.Empty);
            ValidateParameter(oldPath, nameof(oldPath));

            var newPath = list[1].ToText().Otherwise(string.Empty);
            ValidateParameter(newPath, nameof(newPath));

            Sftp.RenameFile(oldPath, newPath);

            return new ValueTask<Value>(Value.Null);
        }

        /// <summary>
        /// Copies a file from one path to another.
        /// Is possible to replace an existing file.
        /// Expects complete remote path for source and destination inclusing the file names.
        /// </summary>
        private ValueTask<Value> CopyFile(IReadOnlyCollection<Value> args)
        {
            var list = args.ToList();

            // Positions are source, destination, then options record, and both paths must be
            // non-empty.
            var remoteSourcePath = list[0].ToText().Otherwise(string.Empty);
            ValidateParameter(remoteSourcePath, nameof(remoteSourcePath));

            var remoteDestinationPath= list[1].ToText().Otherwise(string.Empty);
            ValidateParameter(remoteDestinationPath, nameof(remoteDestinationPath));

            list[2].IsRecord(out var optionalParameters);
            // overwriteIfExist falls back to false, so without the option ISftp is told not to
            // replace an existing destination.
            var overwrite = ResolveBoolOptions(optionalParameters, OverwriteIfExistKey);

            Sftp.CopyFile(remoteSourcePath, remoteDestinationPath, overwrite);

            return new ValueTask<Value>(Value.Null);
        }

        /// <summary>
        /// Delete multiple files
        /// </summary>
        private ValueTask<Value> DeleteFiles(IReadOnlyCollection<Value> args)
        {
            var list = args.ToList();

            // Positions are remote path, mask, then options record, and caseSensitive and
            // recursive both default to false.
            var remoteFilePath = list[0].ToText().Otherwise(string.Empty);
            ValidateParameter(remoteFilePath, nameof(remoteFilePath));

            var mask = list[1].ToText().Otherwise(string.Empty);
            ValidateParameter(mask, nameof(mask));

            list[2].IsRecord(out var optionalParameters);
            var caseSensitive = ResolveBoolOptions(optionalParameters, CaseSensitiveKey);
            var recursive = ResolveBoolOptions(optionalParameters, RecursiveOptionKey);

            Sftp.DeleteFiles(remoteFilePath, mask, caseSensitive, recursive);

            return new ValueTask<Value>(Value.Null);
        }

        /// <summary>
        /// This is the shared guard for required text. Null or empty text throws FunctionException
        /// naming the argument, so an empty remotePath gives "remotePath can not be empty", while
        /// whitespace-only text passes.
        /// </summary>
        private static void ValidateParameter(string parameter, string parameterName)
        {
            if (string.IsNullOrEmpty(parameter))
            {
                ThrowException(parameterName);
            }

            static void ThrowException(string parameterName)
            {
                throw new FunctionException($"{parameterName} can not be empty");
            }
        }

        /// <summary>
        /// Returns defaultValue when there is no record or no such key. When the key exists, the
        /// fallback comes from Otherwise on the value's text form. Key lookup uses whatever
        /// comparer the record's dictionary has.
        /// </summary>
        private static string ResolveTextOption(IReadOnlyDictionary<string, Value> optionalParameters, string key, string defaultValue)
        {
            if (optionalParameters != null)
            {
                if (optionalParameters.TryGetValue(key, out var option))
                {
                    return option.ToText().Otherwise(defaultValue);
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// A present number is cast to long, so restartPosition 100 gives 100L. A missing record or
        /// key gives the caller's default, which is -1 for restart position.
        /// </summary>
        private static long ResolveNumberOption(IReadOnlyDictionary<string, Value> optionalParameters, string key, long defaultValue)
        {
            if (optionalParameters != null)
            {
                if (optionalParameters.TryGetValue(key, out var option))
                {
                    return (long)option.ToNumber().Otherwise(defaultValue);
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// There is no default parameter here. A missing record, missing key or value without a
        /// boolean form all give false, so every boolean option in this class is off unless the
        /// script sets it.
        /// </summary>
        private static bool ResolveBoolOptions(IReadOnlyDictionary<string, Value> optionalParameters, string key)
        {
            if (optionalParameters != null)
            {
                if (optionalParameters.TryGetValue(key, out var option))
                {
                    return option.ToBoolean().Otherwise(false);
                }
            }
            return false;
        }

        #endregion

        #region Private fields

        /// <summary>
        /// These are the keys looked up in the script's options record.
        /// </summary>
        private const string FileTransferModeKey = "fileTransferMode";
        private const string FileCopyModeKey = "fileCopyMode";
        private const string RestartPositionKey = "restartPosition";
        private const string CaseSensitiveKey = "caseSensitive";
        private const string OverwriteIfExistKey = "overwriteIfExist";
        private const string RecursiveOptionKey = "recursive";
        /// <summary>
        /// This is the fallback text parsed as FileTransferMode when fileTransferMode is not
        /// supplied.
        /// </summary>
        private const string FileTransferModeDefaultValue = "Overwrite";
        private const string FileCopyModeDefaultValue = nameof(FileCopyMode.Copy);
        private const string FileListOptionKey = "include";
        /// <summary>
        /// This is the value passed to ISftp when restartPosition is not supplied.
        /// </summary>
        private const long RestartPositionDefaultValue = -1L;

        #endregion

        #region Properties

        /// <summary>
        /// Set once by the constructor, and every function hands its remote work to it.
        /// </summary>
        private ISftp Sftp { get; }

        #endregion
    }
}
