/*
 * Implements the scripting engine's file system interface for the Playground on top of System.IO.
 * Directory and file calls pass straight to Directory and File, zip calls wrap ZipFile, and path
 * combining normalizes each segment before Path.Combine. PDF calls translate the engine's metadata
 * and merge contexts into the Html2Pdf builder's types, call Html2PdfConverter, and copy the
 * resulting stream into a byte array. Images that the HTML references are loaded by key from an
 * Assets folder under the application base directory.
 */
using Connector.EdgeService.Html2Pdf;
using Connector.EdgeService.Html2PdfBuilder;
using Engine.Scripting2.Runtime.Lib.FileSystem;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace ElbeRix.Flow.Designer.Connectors.FileSystem
{
    class PlaygroundFileSystem : global::Engine.Scripting2.Runtime.Lib.FileSystem.IFileSystem
    {
        static readonly string AssetBasePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets");
        /// <summary>
        /// Handed to Html2PdfConverter.GeneratePdf so image keys found during conversion are opened
        /// as files under AssetBasePath.
        /// </summary>
        readonly Func<string, Stream> imageResolver = ResolveImages;

        #region Directory

        public bool DirectoryExists(string path) => Directory.Exists(path);
        public string CreateDirectory(string path) => Directory.CreateDirectory(path).FullName;
        public bool DeleteDirectory(string path, bool deleteSubdirectories)
        {
            // Directory.Delete throws on failure, so true is returned whenever the call returns at
            // all; a non-empty directory with deleteSubdirectories false throws.
            Directory.Delete(path, deleteSubdirectories);
            return true;
        }
        public string[] GetDirectories(string path, string pattern, bool recursive) => Directory.GetDirectories(path, pattern, recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);

        #endregion

        #region File

        public void Write(string path, string content, Encoding encoding) => File.WriteAllText(path, content, encoding);
        public void Write(string path, string[] content, Encoding encoding) => File.WriteAllLines(path, content, encoding);
        public void Write(string path, Stream content)
        {
            // Creates or truncates the file and copies content from its current position; this
            // method does not dispose content.
            using (var fileStream = File.Create(path))
            {
                content.CopyTo(fileStream);
            }
        }
        public string ReadText(string path, Encoding encoding) => File.ReadAllText(path, encoding);
        public string[] ReadLines(string path, Encoding encoding) => File.ReadAllLines(path, encoding);
        public byte[] ReadBinary(string path) => File.ReadAllBytes(path);
        public bool FileExists(string path) => File.Exists(path);
        public string[] GetFiles(string path, string pattern, bool recursive) => Directory.GetFiles(path, pattern, recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
        public bool CopyFile(string source, string destination, bool overwriteIfExist)
        {
            File.Copy(source, destination, overwriteIfExist);
            return true;
        }
        public bool MoveFile(string source, string destination, bool overwriteIfExist)
        {
            // File.Move with two arguments throws if destination exists, so an existing target is
            // deleted first; with overwriteIfExist false an existing destination makes the move
            // throw.
            if (overwriteIfExist && FileExists(destination))
                DeleteFile(destination);
            File.Move(source, destination);
            return true;
        }
        public bool DeleteFile(string path)
        {
            File.Delete(path);
            return true;
        }


        #endregion
        #region Zip

        public string AddFolderToZip(string source, string destination, ZipCompressionLevel compressionLevel )
        {
            CompressionLevel actualCompressionLevel;
            // Only NoCompression and Fastest map directly; every other ZipCompressionLevel value
            // becomes Optimal.
            switch (compressionLevel)
            {
                case ZipCompressionLevel.NoCompression:
                    {
                        actualCompressionLevel = CompressionLevel.NoCompression;
                        break;
                    }
                case ZipCompressionLevel.Fastest:
                    {
                        actualCompressionLevel = CompressionLevel.Fastest;
                        break;
                    }
                default:
                    {
                        actualCompressionLevel = CompressionLevel.Optimal;
                        break;
                    }
            }
            // includeBaseDirectory is true, so entries sit under the source folder's own name,
            // e.g. source C:\data\reports gives entries like reports/a.txt.
            ZipFile.CreateFromDirectory(source, destination, actualCompressionLevel, true);
            return destination;
        }

        public bool ExtractFromZip(string source, string destination, bool overwriteIfExists)
        {
            bool fileExtracted = false;
            // ExtractToDirectory(source, destination) throws on an existing file instead of
            // replacing it, so every entry's target is removed first.
            if(overwriteIfExists)
            {
                // Get destination paths of all entries
                var existingPaths = GetZipEntryPaths(source, destination);
                if( existingPaths.Count > 0 )
                {
                    foreach( var existingPath in existingPaths )
                    {
                        // An entry path can name a file or a folder; a folder is deleted
                        // recursively, so anything else already inside it goes too.
                        if( File.Exists(existingPath) )
                        {
                            File.Delete(existingPath);
                        }
                        else if( Directory.Exists(existingPath) )
                        {
                            Directory.Delete(existingPath, true);
                        }
                    }
                }
                ZipFile.ExtractToDirectory(source, destination);
                fileExtracted = true;
            }
           
            else
            {
                try
                {
                    ZipFile.ExtractToDirectory(source, destination);
                    fileExtracted = true;
                }
                catch (IOException ex)
                {
                    // A conflict is recognised only by the message containing "already exists" in
                    // any case; the method then returns false, while other IOExceptions propagate.
                    if (!ex.Message.ToLowerInvariant().Contains("already exists"))
                    {
                        throw;
                    }
                    fileExtracted = false;
                }
            }
            return fileExtracted;
        }

        #endregion

        #region Path

        public string CombinePath(params string[] contentLines)
        {
            // The UNC mark is taken before ResolveSegments strips slashes; an empty argument list
            // throws here at contentLines[0].
            bool isUnc = contentLines[0].Length >= 2 && contentLines[0].Substring(0, 1) == @"\";

            // Rewrites the caller's array in place. Example: (@"\\srv\share", "dir") becomes
            // ("srv\share", "dir"), Path.Combine gives srv\share\dir, and the prefix restores
            // \\srv\share\dir.
            ResolveSegments(contentLines);
            string combinedPath = Path.Combine(contentLines);
            if (isUnc)
                combinedPath = "\\\\" + combinedPath.TrimStart('\\');
            return combinedPath;
        }

        #endregion

        #region Pdf

        public void Append(string path, string content, Encoding encoding) => File.AppendAllText(path, content, encoding);
        public void Append(string path, string[] content, Encoding encoding) => File.AppendAllLines(path, content, encoding);
        public byte[] ConvertHtmlToPdf(string fileName, string htmlString, string cssString, global::Engine.Scripting2.Runtime.Lib.FileSystem.PdfMetadata metadata)
        {
            var actualMetadata = new global::Connector.EdgeService.Html2PdfBuilder.PdfMetadata()
            {
                // Null orientation defaults to Portrait; otherwise the value is cast through int,
                // so both orientation enums, like both PageSize enums below, must share numbering.
                PageOrientation = metadata.PageOrientation == null ? (global::Connector.EdgeService.Html2Pdf.PageOrientation?)global::Connector.EdgeService.Html2Pdf.PageOrientation.Portrait : (global::Connector.EdgeService.Html2Pdf.PageOrientation?)(int)metadata.PageOrientation,
                PageSize = (PdfSharp.PageSize)(int)metadata.PageSize,
                MarginTop = metadata.MarginTop,
                MarginBottom = metadata.MarginBottom,
                MarginLeft = metadata.MarginLeft,
                MarginRight = metadata.MarginRight,
                ManualXSize = metadata.ManualXSize,
                ManualYSize = metadata.ManualYSize,
                ManualPageLayout = metadata.ManualPageLayout
            };
            System.IO.Stream data = Html2PdfConverter.GeneratePdf(htmlString, cssString, imageResolver, actualMetadata);
            using (MemoryStream memoryStream = new MemoryStream())
            {
                data.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }

        public byte[] MergePdfs(string fileName, PdfMergeContext firstPdf, PdfMergeContext secondPdf)
        {
            var first = new PdfMergeRecord()
            {
                Data = ConvertToStream(firstPdf.Data),
                StartPage = firstPdf.StartPage,
                EndPage = firstPdf.EndPage,
                UseAllPages = firstPdf.UseAllPages
            };
            var second = new PdfMergeRecord()
            {
                Data = ConvertToStream(secondPdf.Data),
                StartPage = secondPdf.StartPage,
                EndPage = secondPdf.EndPage,
                UseAllPages = secondPdf.UseAllPages
            };
            // Both inputs are fresh MemoryStreams at position 0; the merged stream is disposed
            // once copied into the returned array.
            using (var combinedPdf = Html2PdfConverter.MergePdfPages(first, second))
            using (MemoryStream memoryStream = new MemoryStream())
            {
                combinedPdf.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }
            #endregion

            /// <summary>
            /// A missing asset file makes File.OpenRead throw FileNotFoundException.
            /// </summary>
            static Stream ResolveImages(string key) => File.OpenRead(Path.Combine(AssetBasePath, key));

        private static List<string> GetZipEntryPaths(string zipPath, string destinationPath)
        {
            var fullPaths = new List<string>();

            var destinationRoot = Path.GetFullPath(destinationPath);
            // The trailing separator keeps the prefix test exact: root C:\out would otherwise also
            // match C:\out2\x.
            if (!destinationRoot.EndsWith(Path.DirectorySeparatorChar.ToString()))
                destinationRoot += Path.DirectorySeparatorChar;

            using (var archive = ZipFile.OpenRead(zipPath))
            {
                foreach (var entry in archive.Entries)
                {
                    var fullPath = Path.GetFullPath(Path.Combine(destinationPath, entry.FullName));
                    // Entries resolving outside the destination root, e.g. ../x.txt, are left out
                    // and so never deleted; the comparison ignores case.
                    if (!fullPath.StartsWith(destinationRoot, StringComparison.OrdinalIgnoreCase))
                        continue;
                    fullPaths.Add(fullPath);
                }


                return fullPaths;
            }
        }

        private static void ResolveSegments(string[] contentLines)
        {
            for(int i =0; i < contentLines.Length; i++)
            {
                // Stripping leading and trailing slashes keeps any segment from being rooted,
                // since Path.Combine drops all parts before a rooted one.
                string segment = contentLines[i].Trim().Trim('/', '\\');
                // Path.Combine("C:", "temp") yields the drive-relative C:temp, so a bare drive
                // followed by more segments gets a backslash, giving C:\temp.
                if (i == 0 && segment.Length == 2 && Char.IsLetter(segment[0]) && segment[1] == ':' && contentLines.Length > 1)
                    segment = segment + @"\";
                contentLines[i] = segment;
            }
        }


        private static MemoryStream ConvertToStream(global::Engine.Scripting2.Runtime.Value source)
        {
            source.IsBinary(out var bin);
            using (var inStream = bin.Read().Result)
            {
                MemoryStream stream = new MemoryStream();
                inStream.CopyTo(stream);
                // Rewound so the merger reads the copy from its first byte; the stream is handed
                // on to the PdfMergeRecord undisposed.
                stream.Position = 0;
                return stream;
            }
        }

    }
}
