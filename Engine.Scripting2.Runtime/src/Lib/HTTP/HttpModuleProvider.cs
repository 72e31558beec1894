/*
 * Implements the scripting runtime's HTTP request function: Provide hands out Request, which reads
 * a URL and an options record from script values, builds a request with body and headers, and
 * sends it through the environment's HttpSender along with optional OpenID Connect parameters. The
 * result is a record holding status, reason phrase, ok flag and headers plus asText, asBinary and
 * close functions that share one consumed flag. The first of those three calls logs the exchange
 * when HTTP logging is on and disposes the response. After that, reads throw and close does
 * nothing. ToContent and AddContentHeaders turn text, binary and record values into request
 * content, including multipart.
 */
using System.Net.Http.Headers;
using Engine.Scripting2.Runtime.Lib.Logging;
using Engine.Scripting2.Runtime.Util;
using Engine.Scripting2.Typing;
using Engine.Scripting2.Runtime.Values;
using Http = System.Net.Http;

namespace Engine.Scripting2.Runtime.Lib.HTTP;

public class HttpModuleProvider
{
    public static HttpModuleProvider Instance { get; } = new();

    private HttpModuleProvider() { }

    /// <summary>
    /// The three result functions share these signatures across all requests; each sets only a
    /// return type.
    /// </summary>
    private static readonly IFunctionSignature AsTextSignature = new FunctionSignatureBuilder()
        .SetReturnType(Tau.Text)
        .Build();
    private static readonly IFunctionSignature AsBinarySignature = new FunctionSignatureBuilder()
        .SetReturnType(Tau.Binary)
        .Build();
    private static readonly IFunctionSignature CloseSignature = new FunctionSignatureBuilder()
        .SetReturnType(Tau.Null)
        .Build();

    /// <summary>
    /// Only "request" is served; any other name throws, so callers must ask for exactly that name.
    /// </summary>
    public Func<IReadOnlyList<Value>, IFunctionCallContext, ValueTask<Value>> Provide(string name)
    {
        if (name == "request")
        {
            return Request;
        }

        throw new InvalidOperationException($"Unable to provide function '{name}'");
    }

    /// <summary>
    /// Expects at least two arguments: a URL and an options record. A non-text URL or non-record
    /// options fall back to defaults instead of throwing.
    /// </summary>
    private async ValueTask<Value> Request(IReadOnlyList<Value> args, IFunctionCallContext context)
    {
        if (context.Options.HttpSender == null)
        {
            throw new FunctionException("HTTP requests are not supported in this environment.");
        }

        var url = Coerce.ToText(args[0]).Otherwise("");
        var options = args[1].ToRecord().Otherwise(Record.Empty);

        // The method defaults to GET when absent or not coercible to text. The body stays a Maybe
        // so an absent body and an explicit null can both be skipped later.
        var method = options.Member("method").Bind(Coerce.ToText).Otherwise("GET");
        var headers = options.Member("headers").Bind(m => m.ToRecord()).Otherwise(Record.Empty);
        var body = options.Member("body");
        var conf = await ParseAuthParameters(options);

        // Taken before sending, so the logged duration covers building and sending the request but
        // not reading the body.
        DateTimeOffset sentTime = DateTimeOffset.Now;

        // --- SEND REQUEST ---
        async ValueTask<Http.HttpRequestMessage> GetRequest()
        {
            var req = new Http.HttpRequestMessage(new Http.HttpMethod(method), url);

            if (body.TryGetValue(out var value) && !value.IsNull())
            {
                req.Content = await ToContent(value);
            }

            AddHeaders(headers, req);
            context.DisposalBag.Add(req);
            return req;
        }

        // receivedTime is taken as soon as SendAsync completes, before asText or asBinary read any
        // content.
        var response = await context.Options.HttpSender.SendAsync(GetRequest, conf, context.CancellationToken);
        context.DisposalBag.Add(response);
        DateTimeOffset receivedTime = DateTimeOffset.Now;


        var statusCode = Value.CreateNumber(new decimal((int)response.StatusCode));
        var reasonPhrase = Value.CreateText(response.ReasonPhrase);
        // Response headers and content headers are merged into one sequence, response headers
        // first.
        var responseHeaders = ConvertHeaders(response.Headers, response.Content.Headers);
        var ok = Value.CreateBoolean(response.IsSuccessStatusCode);
        // Shared by the three result functions and ReadResponseIsAllowed; it is flipped only
        // inside OutputResponseConsumed.
        var responseConsumed = false;

        // Runs its logging and disposal at most once per response. close passes a null value, so a
        // response closed without reading is logged as "stream-content" unless that value coerces
        // to text. The flag is set after Dispose, so if logging throws, the response stays
        // unconsumed.
        async Task OutputResponseConsumed(Value? value)
        {
            if (responseConsumed)
            {
                return;
            }

            if (context.Options.Logger?.LoggingHttpEnabled == true)
            {
                await context.Options.Logger.LogHttp(() => ValueTask.FromResult(ToLog(sentTime, receivedTime, body.Where(v => !v.IsNull()), headers, url, method, response, value)));
            }

            response.Dispose();
            responseConsumed = true;
        }

        return Value.CreateRecord(new Record(new Dictionary<string, Value>()
        {
            ["statusCode"] = statusCode,
            ["reasonPhrase"] = reasonPhrase,
            ["ok"] = ok,
            ["headers"] = responseHeaders,
            ["asText"] = new FunctionValue(new FuncFunctionImplementation(AsTextSignature, async (_, ctx, signature) =>
            {
                // The check runs before reading so a second read fails with a script error instead
                // of touching a disposed response.
                ReadResponseIsAllowed();
                Value text = Value.CreateText(await response.Content.ReadAsStringAsync());
                await OutputResponseConsumed(text);
                return text;
            })),
            ["asBinary"] = new FunctionValue(new FuncFunctionImplementation(AsBinarySignature, async (_, ctx, signature) =>
            {
                ReadResponseIsAllowed();
                var content = await response.Content.ReadAsByteArrayAsync();
                Value binary = Value.CreateBinary(new InMemoryBinary(content));
                await OutputResponseConsumed(binary);
                return binary;
            })),
            ["close"] = new FunctionValue(new FuncFunctionImplementation(CloseSignature, async (_, ctx, signature) =>
            {
                await OutputResponseConsumed(Values.NullValue.Instance);
                return (Value)Values.NullValue.Instance;
            }))
        }));

        // Local function shared by asText and asBinary. Calling close first also makes a later
        // read throw.
        void ReadResponseIsAllowed()
        {
            if (responseConsumed)
            {
                throw new FunctionException($"An HTTP response can only be read once.");
            }
        }
    }

    /// <summary>
    /// Returns null when authParameters is missing or is not a record, and the request is then sent
    /// without auth parameters. Otherwise clientId, authority and scope are always set. Each
    /// optional field overwrites the object's default only when present and coercible to its type.
    /// </summary>
    private static async Task<OpenIDConnectParameters?> ParseAuthParameters(Record options)
    {
        // --- AUTH ---
        if (!options.Member("authParameters").TryGetValue(out var authValue) || authValue.ToRecord().TryGetValue(out var authParams) != true)
        {
            return null;
        }

        var clientId = authParams.CoerceMember("clientId", Coerce.ToText);
        var authority = authParams.CoerceMember("authority", Coerce.ToText);
        var scope = authParams.CoerceMember("scope", Coerce.ToText);
        var result = new OpenIDConnectParameters
        {
            ClientId = clientId,
            Authority = authority,
            Scope = scope
        };

        if (authParams.Member("name").Bind(Coerce.ToText).TryGetValue(out var name)) { result.Name = name; }


        if (authParams.Member("responseType").Bind(Coerce.ToText).TryGetValue(out var responseType)) { result.ResponseType = responseType; }
        if (authParams.Member("responseMode").Bind(Coerce.ToText).TryGetValue(out var responseMode)) { result.ResponseMode = responseMode; }

        if (authParams.Member("validateIssuer").Bind(Coerce.ToBoolean).TryGetValue(out var validateIssuer)) { result.ValidateIssuer = validateIssuer; }
        if (authParams.Member("validateAudience").Bind(Coerce.ToBoolean).TryGetValue(out var validateAudience)) { result.ValidateAudience = validateAudience; }
        if (authParams.Member("validateLifetime").Bind(Coerce.ToBoolean).TryGetValue(out var validateLifetime)) { result.ValidateLifetime = validateLifetime; }
        if (authParams.Member("validateEndpoints").Bind(Coerce.ToBoolean).TryGetValue(out var validateEndpoints)) { result.ValidateEndpoints = validateEndpoints; }
        if (authParams.Member("requireHttpsMetadata").Bind(Coerce.ToBoolean).TryGetValue(out var requireHttpsMetadata)) { result.RequireHttpsMetadata = requireHttpsMetadata; }
        if (authParams.Member("privateSession").Bind(Coerce.ToBoolean).TryGetValue(out var privateSession)) { result.PrivateSession = privateSession; }
        if (authParams.Member("prefillUserEmail").Bind(Coerce.ToBoolean).TryGetValue(out var prefillUserEmail)) { result.PrefillUserEmail = prefillUserEmail; }

        if (authParams.Member("additionalEndpointBaseAddresses").TryGetValue(out var additionalEndpointValue) &&
            additionalEndpointValue.ToSequence().TryGetValue(out var additionalEndpointSeq))
        {
            result.AdditionalEndpointBaseAddresses = await additionalEndpointSeq.Rows().Choose(Coerce.ToText).ToListAsync();
        }

        if (authParams.Member("additionalParameters").TryGetValue(out var additionalParamsValue) &&
            additionalParamsValue.ToRecord().TryGetValue(out var additionalParamsRecord))
        {
            // Members whose values do not coerce to text are silently dropped rather than failing
            // the request.
            var additionalParams = new Dictionary<string, string>();
            foreach (var kv in additionalParamsRecord.Members)
            {
                if (Coerce.ToText(kv.Value).TryGetValue(out string strVal))
                {
                    additionalParams[kv.Key] = strVal;
                }
            }
            result.AdditionalParameters = additionalParams;
        }

        return result;
    }

    // --- Helpers ---
    private static bool IsContentHeader(string name)
    {
        var lowerName = name.ToLowerInvariant();
        return lowerName.StartsWith("content-");
    }

    /// <summary>
    /// Headers whose values do not coerce to text are skipped. Content headers go to the content
    /// object: Remove then Add replaces any value the content already set, such as StringContent's
    /// default Content-Type. Add validates the value and can throw on a malformed one. When there
    /// is no body, Content is null and content headers are dropped. Other headers are added without
    /// validation, and a rejected one is ignored.
    /// </summary>
    private static void AddHeaders(Record headers, Http.HttpRequestMessage request)
    {
        foreach (var kv in headers.Members)
        {
            var maybeString = Coerce.ToText(kv.Value);
            if (maybeString.TryGetValue(out string strVal))
            {
                if (IsContentHeader(kv.Key))
                {
                    request.Content?.Headers.Remove(kv.Key);
                    request.Content?.Headers.Add(kv.Key, strVal);
                }
                else
                {
                    request.Headers.TryAddWithoutValidation(kv.Key, strVal);
                }
            }
        }
    }


    /// <summary>
    /// Text becomes string content and binary becomes stream content over the binary's stream. A
    /// record with "content" wraps its inner content and applies its header fields, for example
    /// {content: "hi", contentType: "application/json"}. This case is tested first, so a record
    /// that also has subtype and contents is treated as single-part. Anything else throws
    /// ArgumentException.
    /// </summary>
    private static async ValueTask<Http.HttpContent> ToContent(Value value)
    {
        if (value.IsText(out var text))
        {
            return new Http.StringContent(text);
        }
        if (value.IsBinary(out var binary))
        {
            return new Http.StreamContent(await binary.Read());
        }
        if (value.IsRecord(out var record) &&
            record.TryGetValue("content", out var content))
        {
            var inner = await ToContent(content);
            AddContentHeaders(record, inner);
            return inner;
        }
        if (value.IsRecord(out record) &&
             record.TryGetValue("subtype", out var subtypeValue) &&
             record.TryGetValue("contents", out var contentsValue))
        {
            // A non-text subtype falls back to "mixed", and a missing boundary lets
            // MultipartContent generate one. A contents value that is not a sequence yields a
            // multipart with no parts.
            var subtype = subtypeValue.ToText().Otherwise("mixed");
            var boundary = record.GetOrNone("boundary").Bind(Coerce.ToText).TryGetValue(out var b) ? b : null;

            var seq = contentsValue.ToSequence().Otherwise(new Sequence([], Tau.Unknown));

            var multipart = boundary != null
                ? new Http.MultipartContent(subtype, boundary)
                : new Http.MultipartContent(subtype);

            await foreach (var part in seq.Rows())
            {
                // Each part goes through ToContent again, so parts can carry their own headers or
                // be nested multiparts.
                multipart.Add(await ToContent(part));
            }

            AddContentHeaders(record, multipart);
            return multipart;
        }

        throw new ArgumentException("Unsupported content type");
    }


    private static void AddContentHeaders(IReadOnlyDictionary<string, Value> record, Http.HttpContent content)
    {
        // contentType and contentDisposition must already be text, as they are not coerced, and
        // Parse throws FormatException on a malformed value. Content-ID, Content-Transfer-Encoding
        // and additionalHeaders are added without validation; rejected values are ignored.
        if (record.TryGetValue("contentType", out var contentTypeValue) &&
            contentTypeValue.IsText(out var contentType))
        {
            content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
        }

        if (record.TryGetValue("contentDisposition", out var contentDispositionValue) &&
            contentDispositionValue.IsText(out var contentDisposition))
        {
            content.Headers.ContentDisposition = ContentDispositionHeaderValue.Parse(contentDisposition);
        }

        if (record.TryGetValue("contentId", out var contentIdValue) &&
            contentIdValue.IsText(out var contentId))
        {
            content.Headers.TryAddWithoutValidation("Content-ID", contentId);
        }

        if (record.TryGetValue("contentTransferEncoding", out var contentTransferValue) &&
            contentTransferValue.IsText(out var contentTransfer))
        {
            content.Headers.TryAddWithoutValidation("Content-Transfer-Encoding", contentTransfer);
        }

        if (record.TryGetValue("additionalHeaders", out var additionalHeadersValue) &&
            additionalHeadersValue.IsRecord(out var additionalHeaders))
        {
            foreach (var kv in additionalHeaders)
            {
                if (Coerce.ToText(kv.Value).TryGetValue(out var strVal))
                {
                    content.Headers.TryAddWithoutValidation(kv.Key, strVal);
                }
            }
        }
    }

    /// <summary>
    /// Produces one {name, values} record per header, so a header with several values keeps them
    /// together in one record.
    /// </summary>
    private static Value ConvertHeaders(HttpResponseHeaders headers, HttpContentHeaders contentHeaders)
        => Value.CreateSequence(new Sequence([..headers.Select(p => Value.CreateRecord(new Record(new Dictionary<string, Value>()
             {
                 ["name"] = Value.CreateText(p.Key),
                 ["values"] = Value.CreateSequence(new Sequence([.. p.Value.Select(Value.CreateText)], Tau.Text))
             }))), ..contentHeaders.Select(p => Value.CreateRecord(new Record(new Dictionary<string, Value>()
             {
                 ["name"] = Value.CreateText(p.Key),
                 ["values"] = Value.CreateSequence(new Sequence([.. p.Value.Select(Value.CreateText)], Tau.Text))
             })))], Tau.Unknown));

    /// <summary>
    /// The request side logs the headers as the script supplied them. A binary body is logged as
    /// "stream-content", another body as its text coercion, and a missing or non-coercible body as
    /// "-". The response side logs response headers only, not content headers.
    /// </summary>
    private static HttpLog ToLog(DateTimeOffset timeSent, DateTimeOffset timeReceived, Maybe<Value> requestBody, Record requestHeaders, string requestUri, string requestMethod, Http.HttpResponseMessage response, Maybe<Value> responseBody)
    {
        var requestLog = new HttpRequestLog(
            timeSent,
            requestMethod,
            requestBody.Where(v => v.IsBinary(out _)).Select(_ => "stream-content").OrElse(requestBody.Bind(Coerce.ToText)).Otherwise("-"),
            ToLogHeaders(requestHeaders).ToList(),
            requestUri
        );
        var responseLog = new HttpResponseLog(
            timeReceived,
            responseBody.Bind(Coerce.ToText).Otherwise("stream-content"),
            response.Headers.Select(h => new KeyValuePair<string, List<string>>(h.Key, h.Value.ToList())).ToList(),
            (int)response.StatusCode,
            response.ReasonPhrase ?? string.Empty);
        return new HttpLog(timeReceived - timeSent, requestLog, responseLog);
    }

    /// <summary>
    /// Each header becomes a one-element value list; a value that does not coerce to text is logged
    /// as an empty string.
    /// </summary>
    private static IEnumerable<KeyValuePair<string, List<string>>> ToLogHeaders(Record headers) => headers.Members.Select(h => new KeyValuePair<string, List<string>>(h.Key, Coerce.ToText(h.Value).Otherwise("").Yield().ToList()));
}
