/*
 * Manages an import folder under the parent of the application data path: clearing it, extracting
 * a package archive into it, and zipping its top-level files into a new archive. Extraction
 * records where the server package description and each .fso file landed, taking the .fso version
 * id from the entry name. Zipping picks up whatever is in the folder, so the expected order is
 * clear, extract, then zip.
 */
using Elberix.Framework.Common;
using Newtonsoft.Json;
using ElbeRix.Flow.Designer.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using ElbeRix.Flow.Designer.Presenter.ApplicationPackage;
using ElbeRix.Framework.DotNet;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Services.ApplicationPackage;

public class ApplicationPackageStudioFileService
{
    /// <summary>
    /// Tested as a substring anywhere in a file path, not as a true extension.
    /// </summary>
    private const string APPLICATION_PACKAGE_FILE_EXTENSION = "apppkg";
    private const string FSO_FILE_EXTENSION = ".fso";

    public ApplicationPackageZipEntriesInfo UnzipAndGetZipEntriesInfo(string importFilePath)
    {
        var result = new ApplicationPackageZipEntriesInfo();
        try
        {
            using (var archive = ZipFile.OpenRead(importFilePath))
            {
                var importRootPath = Path.GetFullPath(ApplicationPackageImportPath);
                if (!importRootPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    // The trailing separator keeps the prefix test below from accepting a sibling
                    // folder such as "ApplicationPackageImportX".
                    importRootPath += Path.DirectorySeparatorChar;
                }

                foreach (var entry in archive.Entries)
                {
                    var entryFilePath = Path.Combine(ApplicationPackageImportPath, entry.FullName);
                    // GetFullPath resolves ".." segments, so an entry like "../x" lands outside
                    // the root and is rejected before anything is written.
                    var entryFullPath = Path.GetFullPath(entryFilePath);
                    if (!entryFullPath.StartsWith(importRootPath, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new IOException($"Archive entry '{entry.FullName}' is outside of the import folder.");
                    }

                    // This ExtractToFile overload does not overwrite, so a name already present in
                    // the folder makes it throw.
                    entry.ExtractToFile(entryFilePath);
                    if (entry.FullName.EndsWith("ServerApplicationPackageFile.json"))
                    {
                        result.ServerApplicationPackageFilePath = entryFilePath;
                    }
                    else if (entry.FullName.EndsWith(FSO_FILE_EXTENSION))
                    {
                        result.FsoFileInfos.Add(new ApplicationPackageFsoFileInfo
                        {
                            FilePath = entryFilePath,
                            VersionId = entry.FullName.Replace(FSO_FILE_EXTENSION, string.Empty).ParseShortGuid()
                        });
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Every failure, including the outside-folder check, surfaces as a plain Exception
            // that carries only the message, without the inner exception.
            throw new Exception($"Get application package archive entries exception: {ex.Message}");
        }

        return result;
    }

    public void ZipUpdatedFiles(string importUpdatedFilePath)
    {
        try
        {
            // File.Create truncates any existing file at this path.
            using (var fs = File.Create(importUpdatedFilePath))
            {
                // leaveOpen true leaves closing fs to its own using block, which runs after the
                // archive has written its central directory.
                using (var archive = new ZipArchive(fs, ZipArchiveMode.Create, true))
                {
                    // Only top-level files are listed, so anything extracted into subfolders is
                    // not repacked.
                    var files = Directory.GetFiles(ApplicationPackageImportPath);
                    foreach (var file in files)
                    {
                        if (!file.Contains(APPLICATION_PACKAGE_FILE_EXTENSION))
                        {
                            // Entries are stored under the bare file name.
                            archive.CreateEntryFromFile(file, Path.GetFileName(file));
                        }  
                    }
                }
            }
        }
        catch (Exception ex)
        {
            throw new Exception($"Zip application package exception: {ex.Message}");
        }
    }

    public void CleanImportPath()
    {
        if (Directory.Exists(ApplicationPackageImportPath))
        {
            // Recursive delete removes subfolders too, then an empty folder is recreated.
            Directory.Delete(ApplicationPackageImportPath, true);
        }

        Directory.CreateDirectory(ApplicationPackageImportPath);
    }

    private static string ApplicationPackageImportPath
    {
        get
        {
            // GetDirectoryName yields the parent of ApplicationDataPath; a null result, as for a
            // root path, becomes an InvalidOperationException.
            var assemblyPath = Path.GetDirectoryName(Paths.ApplicationDataPath) ?? throw new InvalidOperationException("Unable to get ApplicationData SpecialFolder");
            return Path.Combine(assemblyPath, "ApplicationPackageImport");
        }
    }

    public string GetImportUpdatedFilePath()
    {
        // A new short guid per call gives each rezipped package a distinct name in the folder.
        var shortGuid = Guid.NewGuid().ToShortGuid();
        return Path.Combine(ApplicationPackageImportPath, $"{shortGuid}.apppkg");
    }

    public virtual string ReadFsoFileData(string fsoFilePath)
    {
        return File.ReadAllText(fsoFilePath);
    }
}

/// <summary>
/// Result of one extraction: the description path stays null when no entry ends with
/// ServerApplicationPackageFile.json, and FsoFileInfos starts as an empty list.
/// </summary>
public class ApplicationPackageZipEntriesInfo
{
    public string ServerApplicationPackageFilePath { get; set; }
    public List<ApplicationPackageFsoFileInfo> FsoFileInfos { get; set; } = new();
}
