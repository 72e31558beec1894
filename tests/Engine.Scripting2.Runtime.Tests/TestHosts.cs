/*
 * Supplies the host services that tests hand the runtime: a file system on the real disk,
 * in-memory local storage, a recording trace logger and a plain HTTP client factory, plus two
 * senders that answer without a network. Each class implements one runtime interface and reaches
 * the runtime through a RuntimeOptions builder or a sender constructor. State lives only inside
 * each instance, so a test that wants to see what a script did keeps its own reference.
 */
using System.Net;
using System.Net.Http;
using System.Text;
using Engine.Scripting2.Runtime.Lib.FileSystem;
using Engine.Scripting2.Runtime.Lib.LocalStorage;
using Engine.Scripting2.Runtime.Lib.Logging;

namespace Engine.Scripting2.Runtime.Tests;

/// <summary>
/// The file system a host hands the runtime (the designer hands in PlaygroundFileSystem): the
/// local disk, for the operations the tests use.
/// </summary>
internal sealed class DiskFileSystem : IFileSystem
{
    public bool DirectoryExists(string path) => Directory.Exists(path);
    public string CreateDirectory(string path) => Directory.CreateDirectory(path).FullName;
    /// <summary>
    /// The bool-returning operations report true whenever the underlying call returns; a failure
    /// surfaces as that call's exception rather than as false.
    /// </summary>
    public bool DeleteDirectory(string path, bool deleteSubdirectories) { Directory.Delete(path, deleteSubdirectories); return true; }
    public void Write(string path, string content, Encoding encoding) => File.WriteAllText(path, content, encoding);
    public void Write(string path, string[] content, Encoding encoding) => File.WriteAllLines(path, content, encoding);
    /// <summary>
    /// The stream is copied from its current position, and the file handle is closed when the
    /// method ends.
    /// </summary>
    public void Write(string path, Stream content) { using var file = File.Create(path); content.CopyTo(file); }
    public string ReadText(string path, Encoding encoding) => File.ReadAllText(path, encoding);
    public string[] ReadLines(string path, Encoding encoding) => File.ReadAllLines(path, encoding);
    public byte[] ReadBinary(string path) => File.ReadAllBytes(path);
    /// <summary>
    /// The recursive flag chooses between AllDirectories and TopDirectoryOnly, and the pattern
    /// follows the wildcard rules of Directory.GetFiles.
    /// </summary>
    public string[] GetFiles(string path, string pattern, bool recursive) => Directory.GetFiles(path, pattern, recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
    public string[] GetDirectories(string path, string pattern, bool recursive) => Directory.GetDirectories(path, pattern, recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
    public bool FileExists(string path) => File.Exists(path);
    public bool CopyFile(string source, string destination, bool overwriteIfExist) { File.Copy(source, destination, overwriteIfExist); return true; }
    public bool MoveFile(string source, string destination, bool overwriteIfExist) { File.Move(source, destination); return true; }
    public bool DeleteFile(string path) { File.Delete(path); return true; }
    public string AddFolderToZip(string source, string destination, ZipCompressionLevel compressionLevel) => throw new NotSupportedException();
    public bool ExtractFromZip(string source, string destination, bool overwriteIfExists) => throw new NotSupportedException();
    public string CombinePath(params string[] segments) => Path.Combine(segments);
    public void Append(string path, string content, Encoding encoding) => File.AppendAllText(path, content, encoding);
    public void Append(string path, string[] content, Encoding encoding) => File.AppendAllLines(path, content, encoding);
    public byte[] ConvertHtmlToPdf(string fileName, string htmlString, string cssString, PdfMetadata metadata) => throw new NotSupportedException();
    public byte[] MergePdfs(string fileName, PdfMergeContext firstPdf, PdfMergeContext secondPdf) => throw new NotSupportedException();
}

/// <summary>Local storage kept in memory, by partition and key.</summary>
internal sealed class MemoryLocalStorage : ILocalStorage
{
    /// <summary>
    /// Entries are keyed by the (partition, key) pair, so equal keys in different partitions stay
    /// apart.
    /// </summary>
    private readonly Dictionary<(string, string), Entry> _entries = new();

    /// <summary>
    /// A missing key gives a null entry, not an exception.
    /// </summary>
    public ValueTask<Entry> Get(string partition, string key) => new(_entries.TryGetValue((partition, key), out var entry) ? entry : null);
    /// <summary>
    /// Every write replaces the entry with version "1" and reports success.
    /// </summary>
    public ValueTask<bool> Set(string partition, string key, string value) { _entries[(partition, key)] = new Entry { Version = "1", Value = value }; return new(true); }
    public ValueTask<bool> Exists(string partition, string key) => new(_entries.ContainsKey((partition, key)));
    public ValueTask<bool> Delete(string partition, string key) => new(_entries.Remove((partition, key)));
    /// <summary>
    /// The keys are copied to a list first because removing entries while enumerating the
    /// dictionary would throw. All is true when every removal succeeds, and also for an empty
    /// partition.
    /// </summary>
    public ValueTask<bool> DeleteAll(string partition) => new(_entries.Keys.Where(k => k.Item1 == partition).ToList().All(_entries.Remove));
    public ValueTask<string[]> ListKeys(string partition) => new(_entries.Keys.Where(k => k.Item1 == partition).Select(k => k.Item2).ToArray());
}

/// <summary>Keeps the messages scripts log through the Trace module.</summary>
internal sealed class RecordingTraceLogger : ITraceLogger
{
    public List<string> Messages { get; } = new();
    /// <summary>
    /// HTTP logging reports itself disabled, and LogHttp returns a completed task without calling
    /// getMessage, so no HTTP log entry is built here.
    /// </summary>
    public bool LoggingHttpEnabled => false;
    public bool LoggingTraceModuleEnabled => true;

    /// <summary>
    /// Each message is stored in printed form, with "?" when the value has no printed form.
    /// </summary>
    public async ValueTask Log(Value message) => Messages.Add((await message.ToPrintedExpression(int.MaxValue)).Otherwise("?"));
    public ValueTask LogHttp(Func<ValueTask<HttpLog>> getMessage) => default;
}

/// <summary>The client factory the designer's playground gives DefaultHttpSender, without the sign-in token.</summary>
internal sealed class PlainHttpClientFactory : IHttpClientFactory
{
    /// <summary>
    /// Each call returns a new HttpClient with default settings and no added handlers.
    /// </summary>
    public HttpClient CreateClient(string name) => new();
}

/// <summary>Answers every request with the Content-Type of its body, without a network.</summary>
internal sealed class ContentTypeEchoSender : Lib.IHttpSender
{
    /// <summary>
    /// The response body is the request content's Content-Type header as text, so the media type
    /// and charset come back exactly as the runtime set them.
    /// </summary>
    public async Task<HttpResponseMessage> SendAsync(Func<ValueTask<HttpRequestMessage>> messageFactory, Lib.OpenIDConnectParameters authParameters, CancellationToken cancellationToken)
        => new(HttpStatusCode.OK) { Content = new StringContent((await messageFactory()).Content.Headers.ContentType.ToString()) };
}

/// <summary>Answers after a pause with the body of the request, without a network.</summary>
internal sealed class DelayedEchoSender : Lib.IHttpSender
{
    public async Task<HttpResponseMessage> SendAsync(Func<ValueTask<HttpRequestMessage>> messageFactory, Lib.OpenIDConnectParameters authParameters, CancellationToken cancellationToken)
    {
        var request = await messageFactory();
        // The pause honours the cancellation token, so cancelling during it throws before any
        // response is made.
        await Task.Delay(20, cancellationToken);
        return new(HttpStatusCode.OK) { Content = new StringContent(await request.Content.ReadAsStringAsync()) };
    }
}
