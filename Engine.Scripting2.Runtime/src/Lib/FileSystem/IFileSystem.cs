using System.Text;

namespace Engine.Scripting2.Runtime.Lib.FileSystem;

/// <summary>
/// Abstraction over the platform file system used by Fs library functions.
/// </summary>
public interface IFileSystem
{
    /// <summary>Returns true when a directory exists at <paramref name="path"/>.</summary>
    bool DirectoryExists(string path);

    /// <summary>Creates the directory at <paramref name="path"/> and returns its path.</summary>
    string CreateDirectory(string path);

    /// <summary>Deletes the directory at <paramref name="path"/>.</summary>
    bool DeleteDirectory(string path, bool deleteSubdirectories);

    /// <summary>Writes <paramref name="content"/> to the file at <paramref name="path"/> using the specified <paramref name="encoding"/>.</summary>
    void Write(string path, string content, Encoding encoding);

    /// <summary>Writes each line of <paramref name="content"/> to the file at <paramref name="path"/> using the specified <paramref name="encoding"/>.</summary>
    void Write(string path, string[] content, Encoding encoding);

    /// <summary>Writes the stream content to the file at <paramref name="path"/>.</summary>
    void Write(string path, System.IO.Stream content);

    /// <summary>Reads the file at <paramref name="path"/> as text using the specified <paramref name="encoding"/>.</summary>
    string ReadText(string path, Encoding encoding);

    /// <summary>Reads the file at <paramref name="path"/> as lines using the specified <paramref name="encoding"/>.</summary>
    string[] ReadLines(string path, Encoding encoding);

    /// <summary>Reads the file at <paramref name="path"/> as binary data.</summary>
    byte[] ReadBinary(string path);

    /// <summary>Returns the paths of files under <paramref name="path"/>, matching search <paramref name="pattern"/>.</summary>
    string[] GetFiles(string path, string pattern, bool recursive);

    /// <summary>Returns the paths of directories under <paramref name="path"/>, matching search <paramref name="pattern"/>.</summary>
    string[] GetDirectories(string path, string pattern, bool recursive);

    /// <summary>Returns true when a file exists at <paramref name="path"/>.</summary>
    bool FileExists(string path);

    /// <summary>Copies the file from <paramref name="source"/> to <paramref name="destination"/>.</summary>
    bool CopyFile(string source, string destination, bool overwriteIfExist);

    /// <summary>Moves the file from <paramref name="source"/> to <paramref name="destination"/>.</summary>
    bool MoveFile(string source, string destination, bool overwriteIfExist);

    /// <summary>Deletes the file at <paramref name="path"/>.</summary>
    bool DeleteFile(string path);

    /// <summary>Compresses the folder at <paramref name="source"/> into a zip at <paramref name="destination"/>.</summary>
    string AddFolderToZip(string source, string destination, ZipCompressionLevel compressionLevel);

    /// <summary>Extracts the zip at <paramref name="source"/> into <paramref name="destination"/>.</summary>
    bool ExtractFromZip(string source, string destination, bool overwriteIfExists);

    /// <summary>Combines path segments into a single path.</summary>
    string CombinePath(params string[] segments);

    /// <summary>Appends <paramref name="content"/> to the file at <paramref name="path"/> using the specified <paramref name="encoding"/>.</summary>
    void Append(string path, string content, Encoding encoding);

    /// <summary>Appends each line of <paramref name="content"/> to the file at <paramref name="path"/> using the specified <paramref name="encoding"/>.</summary>
    void Append(string path, string[] content, Encoding encoding);

    /// <summary>Converts an HTML string to a PDF using the given CSS and metadata, returning the PDF bytes.</summary>
    byte[] ConvertHtmlToPdf(string fileName, string htmlString, string cssString, PdfMetadata metadata);

    /// <summary>Merges two PDF documents into one, returning the combined PDF bytes.</summary>
    byte[] MergePdfs(string fileName, PdfMergeContext firstPdf, PdfMergeContext secondPdf);
}

/// <summary>
/// Specifies the orientation for a PDF page.
/// </summary>
public enum PageOrientation
{
    /// <summary>
    /// Portrait is zero, so an unset orientation is Portrait.
    /// </summary>
    Portrait,
    Landscape
}

/// <summary>
/// Members take values from zero in the order declared, so reordering them changes any stored or
/// cast numbers.
/// </summary>
public enum ZipReplaceModes
{
    /// <summary>
    /// Always is zero, so a mode that is never assigned behaves as Always.
    /// </summary>
    Always,
    Never,
    Newer,
    ReportError
}

/// <summary>
/// Numbers here differ from System.IO.Compression.CompressionLevel, where Optimal is zero and
/// NoCompression is two. Map members by name, because casting the number would pick the wrong
/// level.
/// </summary>
public enum ZipCompressionLevel
{
    /// <summary>
    /// NoCompression is zero, so a level that is never assigned means no compression.
    /// </summary>
    NoCompression,
    Fastest,
    Optimal,
    SmallestSize
}
