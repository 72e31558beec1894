/*
 * Unpacks a NuGet package stream into a target folder. Package metadata is filtered out of the zip
 * entries, and each remaining path is joined to the target and must stay inside it. Each entry is
 * then copied into a new file, with its folders created first. Disposing the archive also closes
 * the caller's stream.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using NuGet.Packaging;

namespace ElbeRix.Flow.Designer
{
    public static class NugetExtractor
    {
        public static void ExtractContents(string target, Stream fileStream, string packageId)
        {
            using (var package = new ZipArchive(fileStream))
            {
                var files = package
                    .GetFiles()
                    .Where(p => IsPackageFile(p, packageId));

                foreach (var file in files)
                {
                    var targetPath = Path.Combine(target, file);
                    // An entry that resolves outside the folder, for example through ..\ segments,
                    // stops the whole extraction with InvalidDataException; files already written
                    // are left in place.
                    if (!IsInsideFolder(target, targetPath))
                    {
                        throw new InvalidDataException("Package entry '" + file + "' lies outside the target folder.");
                    }
                    using (var partStream = package.GetEntry(file).Open())
                    {
                        AddFile(target, targetPath, partStream.CopyTo);
                    }
                }
            }
        }

        private static bool IsInsideFolder(string root, string path)
        {
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(root) ? "." : root);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                // The trailing separator keeps a sibling folder such as out2 from passing as
                // inside out.
                basePath += Path.DirectorySeparatorChar;
            }
            var fullPath = Path.GetFullPath(path);
            // Compared ignoring case; an empty root means the current directory.
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        private static void AddFile(string root, string target, Action<Stream> writeToStream)
        {
            EnsureDirectory(root, Path.GetDirectoryName(target));

            // File.Create overwrites an existing file of the same name.
            using (var targetStream = File.Create(GetFullPath(root, target)))
            {
                writeToStream(targetStream);
            }
        }

        private static void EnsureDirectory(string root, string path)
        {
            path = GetFullPath(root, path);
            Directory.CreateDirectory(path);
        }

        private static string GetFullPath(string root, string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                return Path.Combine(root, path);
            }

            return root;
        }

        private static readonly string[] ExcludePaths = { "_rels", "package" };
        private static bool IsPackageFile(string path, string packageId)
        {
            // Holds the entry's folder part, not an extension. A root-level entry has an empty
            // folder, so these prefixes never exclude it. Any folder starting with package, such
            // as packages, is dropped.
            var extension = Path.GetDirectoryName(path);
            return !ExcludePaths.Any(p => extension.StartsWith(p, StringComparison.OrdinalIgnoreCase))
                   && !IsPackageManifest(path, packageId)
                   && !IsContentPackageFile(path);
        }

        private static readonly string ManifestExtension = ".nuspec";
        private static bool IsPackageManifest(string path, string packageId)
        {
            var fileName = Path.GetFileName(path);
            // With no package id, any .nuspec file counts as the manifest; otherwise only
            // <id>.nuspec does, ignoring case, in any folder.
            if (packageId == null)
            {
                return fileName != null && fileName.EndsWith(ManifestExtension, StringComparison.OrdinalIgnoreCase);
            }
            var expectedName = packageId + ManifestExtension;
            return fileName != null && string.Equals(fileName, expectedName, StringComparison.OrdinalIgnoreCase);
        }

        private static readonly string ContentTypesFile = "[Content_Types].xml";
        private static bool IsContentPackageFile(string path)
        {
            // Matches the whole entry path, so only a [Content_Types].xml at the root is excluded.
            return string.Equals(path, ContentTypesFile, StringComparison.OrdinalIgnoreCase);
        }
    }
}
