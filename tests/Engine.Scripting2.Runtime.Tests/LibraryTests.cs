/*
 * Exercises the runtime's library modules by running small scripts through Playground and
 * comparing their printed results. Where a module needs the host, the test hands in a disk file
 * system, a local HTTP server, in-memory storage, a recording logger or an echo sender through the
 * RuntimeOptions builders.
 */
using System.Net;
using System.Text;
using Xunit;

namespace Engine.Scripting2.Runtime.Tests;

public class LibraryTests
{
    /// <summary>
    /// Each row names its module, a script and the printed result expected. The date row uses the
    /// leap year 2024, so 29 February is valid and lies one day before 1 March.
    /// </summary>
    [Theory]
    [InlineData("text", "return Text.contains('abcdef', 'cd')", "true")]
    [InlineData("math", "return Math.sqrt(16) + Math.abs(-2)", "6")]
    [InlineData("seq", "return Seq.map([1, 2, 3], x => x * 2)", "[2, 4, 6]")]
    [InlineData("json", "return JSON.serialize(JSON.deserialize<{a: number, b: boolean*}>('{\"a\": 5, \"b\": [true]}'))", "\"{\\\"a\\\":5,\\\"b\\\":[true]}\"")]
    [InlineData("xml", "return XML.parse('<a x=\"1\"><b>t</b></a>').root.elements", "[{type: \"element\", name: {namespace: \"\", localName: \"b\"}, elements: [], attributes: [], value: \"t\"}]")]
    [InlineData("csv", "return CSV.serialize(CSV.deserialize<{a: number, b: text}>('a,b\\n1,x\\n2,y', ','), ';')", "\"a;b\\n1;x\\n2;y\\n\"")]
    [InlineData("date-time", "let d = DateTime.createDate(2024, 2, 29)\nreturn [DateTime.getDayOfWeek(d), DateTime.differenceInDays(d, DateTime.createDate(2024, 3, 1))]", "[\"thursday\", 1]")]
    [InlineData("crypto", "return base64Encode(Crypto.sha256(encodeText('abc', 'utf-8')))", "\"ungWv48Bz+pBQUDeXa4iI7ADYaOWF3qctBD/YfIAFa0=\"")]
    [InlineData("records", "return Record.fromMembers(Record.getMembers({k: 2, m: 'x'}))", "{k: 2, m: \"x\"}")]
    [InlineData("tables", "return select name, total from [{name: 'b', total: 7}, {name: 'a', total: 9}, {name: 'c', total: 3}] where total > 5 order by name", "[{name: \"a\", total: 9}, {name: \"b\", total: 7}]")]
    [InlineData("tables join", "return select x.a, y.c from [{a: 1}, {a: 2}] as x join [{a: 2, c: 'two'}] as y on x.a = y.a", "[{a: 2, c: \"two\"}]")]
    [InlineData("context params", "let ignored = ContextParams.set('region', 'north')\nreturn ContextParams.get('region')", "\"north\"")]
    [InlineData("try", "return [Try.run(() => error 'boom'), Try.run(() => 41 + 1)]", "[{error: \"boom\", result: null}, {error: null, result: 42}]")]
    public async Task EachLibraryModuleAnswersAScript(string module, string script, string expected)
    {
        // The module name is the failure message, so a failing row says which module broke.
        Assert.True(expected == await Playground.Print(script), module);
    }

    [Fact]
    public async Task TheFileSystemModuleWritesAndReadsThroughTheHostsFileSystem()
    {
        // A GUID in N format makes the folder name unique, so parallel or repeated runs do not
        // share files.
        var dir = Path.Combine(Path.GetTempPath(), "es2-runtime-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        try
        {
            // Backslashes become slashes because the path is pasted into a quoted script string,
            // where a backslash starts an escape such as \n.
            var path = Path.Combine(dir, "note.txt").Replace("\\", "/");
            var script = $"let ignored = FileSystem.writeText('{path}', 'hello')\nreturn [FileSystem.fileExists('{path}'), FileSystem.readText('{path}')]";

            var printed = await Playground.Print(script, options: RuntimeOptions.Default.WithFileSystem(new DiskFileSystem()));

            Assert.Equal("[true, \"hello\"]", printed);
            Assert.Equal("hello", File.ReadAllText(path));
        }
        finally
        {
            // The recursive delete in finally removes the folder and note.txt even when an
            // assertion fails.
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public async Task TheHttpModuleTalksToALocalServer()
    {
        // The listener takes a port found free on loopback, so the test needs no fixed port.
        var port = FreePort();
        using var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        // Serves exactly one request in the background. It echoes the method, the path and the
        // X-Test header with status 201, so each part of the request can be checked in the reply.
        var served = Task.Run(async () =>
        {
            var context = await listener.GetContextAsync();
            var body = Encoding.UTF8.GetBytes($"{context.Request.HttpMethod} {context.Request.Url.AbsolutePath} {context.Request.Headers["X-Test"]}");
            context.Response.StatusCode = 201;
            context.Response.ContentType = "text/plain";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        });

        // Doubled braces in the interpolated string become the script's literal record braces.
        var script = $"let r = HTTP.request('http://127.0.0.1:{port}/items', {{ method: 'GET', headers: {{ 'X-Test': 'yes' }} }})\nreturn [r.statusCode, r.asText()]";
        var printed = await Playground.Print(script, options: RuntimeOptions.Default.WithHttpSender(new Lib.DefaultHttpSender(new PlainHttpClientFactory())));
        // Awaiting the server task makes an exception in the handler fail the test.
        await served;

        Assert.Equal("[201, \"GET /items yes\"]", printed);
    }

    [Fact]
    public async Task LocalStorageKeepsAValueBetweenRuns()
    {
        var storage = new MemoryLocalStorage();
        var options = RuntimeOptions.Default.WithLocalStorage(storage);

        // Run is enough here because only the stored side effect matters; the second script uses
        // the same options, and so the same storage.
        await Playground.Run("return LocalStorage.set('settings', 'limit', { n: 3 })", options: options);
        var printed = await Playground.Print("return [LocalStorage.exists('settings', 'limit'), LocalStorage.listKeys('settings')]", options: options);

        Assert.Equal("[true, [\"limit\"]]", printed);
        Assert.Equal("{\"n\":3}", (await storage.Get("settings", "limit")).Value);
    }

    [Fact]
    public async Task TheTraceModuleLogsThroughTheHostsLogger()
    {
        var logger = new RecordingTraceLogger();

        // The logged record arrives at the logger in printed form, as {step: 1}.
        await Playground.Run("let ignored = Trace.log({ step: 1 })\nreturn 0", options: RuntimeOptions.Default.WithLogger(logger));

        Assert.Equal(new[] { "{step: 1}" }, logger.Messages);
    }

    /// <summary>
    /// Start 5 lies past the end of the three-letter text, and mid gives empty text rather than an
    /// error.
    /// </summary>
    [Fact]
    public async Task MidFromAStartPastTheEndGivesEmptyText()
        => Assert.Equal("\"\"", await Playground.Print("return mid('abc', 5, 1)"));

    [Fact]
    public async Task AnEncodingNameIsTakenInAnyCase()
        => Assert.Equal("\"é\"", await Playground.Print("return decodeText(encodeText('é', 'UTF-8'), 'Utf-8')"));

    /// <summary>
    /// The second call shares the first argument but not the second, so a cache keyed on one
    /// argument alone would answer [3, 3].
    /// </summary>
    [Fact]
    public async Task AMemoizedFunctionKeepsOneResultPerArgument()
        => Assert.Equal("[3, 4]", await Playground.Print("let f = memoize((a, b) => a + b)\nreturn [f(1, 2), f(1, 3)]"));

    /// <summary>
    /// One radian is 180/π degrees, printed to fifteen significant digits, so the fraction has to
    /// survive the conversion.
    /// </summary>
    [Fact]
    public async Task ToDegreesKeepsTheFractionOfADegree()
        => Assert.Equal("57.2957795130823", await Playground.Print("return Math.toDegrees(1)"));

    /// <summary>
    /// ContentTypeEchoSender answers with the body's Content-Type header, so the result shows
    /// exactly what the runtime sent, charset included.
    /// </summary>
    [Fact]
    public async Task AContentTypeWithACharsetIsSentAsGiven()
        => Assert.Equal("\"text/plain; charset=utf-8\"", await Playground.Print("return HTTP.request('http://127.0.0.1/', { method: 'POST', body: HTTP.textContent('text/plain; charset=utf-8', 'x') }).asText()",
            options: RuntimeOptions.Default.WithHttpSender(new ContentTypeEchoSender())));

    [Fact]
    public async Task BlankCsvLinesHoldNoRecord()
        => Assert.Equal("[{a: 1, b: \"x\"}, {a: 2, b: \"y\"}]", await Playground.Print("return CSV.deserialize<{a: number, b: text}>('a,b\\n1,x\\n\\n2,y\\n\\n', ',')"));

    [Fact]
    public async Task ACsvLineWithTooFewFieldsIsRefused()
    {
        // The line "1" has one field against two header columns, so deserialization stops with a
        // located script error.
        var error = await Assert.ThrowsAsync<ScriptException>(() => Playground.Run("return CSV.deserialize<{a: text, b: text}>('a,b\\n1\\n2,y', ',')"));

        Assert.Equal("Invalid CSV data", error.LocatedMessage.Item);
    }

    /// <summary>
    /// Port 0 lets the operating system pick a free loopback port. The probe is then stopped, so
    /// the listener can take that port.
    /// </summary>
    private static int FreePort()
    {
        var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }
}
