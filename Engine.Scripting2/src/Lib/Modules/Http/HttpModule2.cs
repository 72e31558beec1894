/*
 * Defines the HTTP module as script source, supplied through the Name and Source overrides of its
 * InLanguageModule base. The script declares the body, content-header, OpenID Connect and response
 * shapes, then binds the host operation with provide and wraps it in request. textContent,
 * binaryContent and multipart only build body records and leave boundary and the content headers
 * unset. runRequest makes one call and returns the body its callback read, plus the headers,
 * status code and reason phrase of that same response. getText, getBinary and delete default
 * headers to an empty record; head, post, put and patch require them.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Reactive.Linq;
using System.ComponentModel.Design;
using Engine.Scripting2.Typing;
using Cysharp.Text;
using System.Collections.Immutable;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Net.Http.Headers;

namespace Engine.Scripting2.Lib.Modules.Http;

/// <summary>
/// HTTP module written in the script language on top of a single host-provided 'request' operation.
/// Every helper goes through request, so the error-on-failure rule applies uniformly.
/// </summary>
public class HttpModule2 : InLanguageModule
{
    /// <summary>
    /// The class declares no fields, so the context is the only construction input and goes
    /// straight to the base; the module's behaviour is defined by the Name and Source overrides
    /// below.
    /// </summary>
    public HttpModule2(ModuleContext context) : base(context) { }

    /// <summary>
    /// Scripts use this name to reach the module, so renaming it breaks existing scripts.
    /// </summary>
    protected override string Name => "HTTP";

    /// <summary>
    /// In request, the response is closed before the error is raised, so a failed call that stops
    /// the script still releases the connection. autoError raises an error by default and stays
    /// silent only when continueOnError is present and true. runRequest always passes
    /// continueOnError: true, which means the get, post, put, patch, head and delete helpers never
    /// raise on non-2xx status codes. Callers must inspect statusCode instead. In runRequest, the
    /// readResponseBody callback decides whether the body is read as text or as binary, and head
    /// and delete skip reading the body entirely.
    /// </summary>
    protected override string Source => 
    @"
    
        type RequestBody = text | binary | MultipartBody | null;

        type ContentHeaders = {
            optional contentType: text,
            optional contentDisposition: text,
            optional contentId: text,
            optional contentTransferEncoding: text,
            optional additionalHeaders: Record<text>
        }

        type InlineContent = { content: text | binary } + ContentHeaders;

        type MultipartBody = {
            subtype: text,
            optional boundary: text?,
            contents: MultipartContent*
        } + ContentHeaders;

        type MultipartContent = InlineContent | MultipartBody;

        function textContent(contentType: text, content: text): InlineContent =>
            { contentType, content };

        function binaryContent(contentType: text, content: binary): InlineContent =>
            { contentType, content };

        function multipart(subtype: text, ...contents: MultipartContent*): MultipartBody =>
            { subtype, contents };

        type Method = 'GET' | 'POST' | 'PUT' | 'DELETE' | 'PATCH' | 'HEAD' | 'OPTIONS';

        /** OpenID Connect authentication parameters for making authenticated HTTP requests. */
        type OpenIDConnectParameters = {
            /** The OAuth 2.0 client identifier. */
            clientId: text,
            /** The OIDC authority/issuer URL (e.g., 'https://login.microsoftonline.com/tenant-id'). */
            authority: text,
            /** Space-separated list of requested scopes (e.g., 'openid profile email'). */
            scope: text,
            /** Human-readable name identifying the system being connected to (displayed to the end user). */
            optional name: text,
            /** Optional response type (defaults to 'code'). */
            optional responseType: text,
            /** Optional response mode (e.g., 'query', 'fragment'). */
            optional responseMode: text,
            /** List of additional base URLs to trust for OIDC endpoints (used when endpoints are hosted on different domains). */
            optional additionalEndpointBaseAddresses: text*,
            /** Whether to validate the issuer claim in tokens (defaults to true). */
            optional validateIssuer: boolean,
            /** Whether to validate the audience claim in tokens (defaults to true). */
            optional validateAudience: boolean,
            /** Whether to validate token expiration (defaults to true). */
            optional validateLifetime: boolean,
            /** Whether to validate the OIDC endpoints (defaults to true). */
            optional validateEndpoints: boolean,
            /** Whether to require HTTPS for metadata discovery (defaults to true). */
            optional requireHttpsMetadata: boolean,
            /** Whether to open the browser in a private/incognito session (defaults to false). */
            optional privateSession: boolean,
            /** Whether to send the user's email address as a login hint (defaults to false). */
            optional prefillUserEmail: boolean,
            /** Optional record for any additional provider-specific parameters. */
            optional additionalParameters: Record<text>
        }

        type RequestOptions = {
            /** HTTP method to use for the request (defaults to 'GET'). */
            optional method: Method,
            
            /** Headers to include in the request. */
            optional headers: Record<text>,
            
            /** Body of the request; can be text, binary, multipart, or null for no body. */
            optional body: RequestBody,
            
            /** Whether to continue processing even if the response has a non-2xx status code (defaults to false). */
            optional continueOnError: boolean,
            
            /** OpenID Connect authentication parameters for making authenticated requests. */
            optional authParameters: OpenIDConnectParameters
        }

        type Response = {
            /** The response status code (e.g., 200, 404). */
            statusCode: number,

            /** The response reason phrase (e.g., 'OK', 'Not Found'). */
            reasonPhrase: text,

            /** The response headers as a sequence named header can have multiple values. */
            headers: { name: text, values: text* }*,

            /** Whether the response status code indicates success (2xx). */
            ok: boolean,

            /** Reads the response body as text. */
            asText: () -> text,

            /** Reads the response body as binary. */
            asBinary: () -> binary,
            
            /** Closes the response and releases any associated resources without reading the body. */
            close: () -> null
        }

        private let _request = provide<(url: text, options: RequestOptions) -> Response>('request');

        private function autoError(options: RequestOptions) =>
            case when options has continueOnError
                      then not options.continueOnError
            else true
            end;

        /** Makes an HTTP request to the given URL with the given options. If the response has a non-2xx status code and the `continueOnError` option is not set to true, an error is raised. */
        function request(url: text, options: RequestOptions = {}): Response {
            let response = _request(url, options);
            if not response.ok and autoError(options) {
                do response.close();
                error `The request failed with status code {response.statusCode}: {response.reasonPhrase} and the continueOnError option was not set.`;
            }
            return response;
        }

        private function runRequest<T>(method: Method, url: text, headers: {}, body: RequestBody, readResponseBody: Response -> T) =>
            { contents, headers, statusCode, reasonPhrase } given {
                contents = readResponseBody(response),
                headers = response.headers,
                statusCode = response.statusCode,
                reasonPhrase = response.reasonPhrase,
                response = request(url, { method, headers, body, continueOnError: true })
                }; 

        /** Makes a GET request to the given URL and returns the response body as text. */
        function getText(url: text, headers: Record<text> = {}) =>
            runRequest('GET', url, headers, null, response => response.asText());

        /** Makes a GET request to the given URL and returns the response body as binary. */
        function getBinary(url: text, headers: Record<text> = {}) =>
            runRequest('GET', url, headers, null, response => response.asBinary());

        /** Makes a POST request to the given URL with the given body and returns the response body as binary. */
        function postBinary(url: text, headers: Record<text>, body: binary) =>
            runRequest('POST', url, headers, body, response => response.asBinary());

        /** Makes a POST request to the given URL with the given body and returns the response body as text. */
        function postText(url: text, headers: Record<text>, body: text) =>
            runRequest('POST', url, headers, body, response => response.asText());

        /** Makes a PATCH request to the given URL with the given body and returns the response body as text. */
        function patchText(url: text, headers: Record<text>, body: text) =>
            runRequest('PATCH', url, headers, body, response => response.asText());

        /** Makes a PATCH request to the given URL with the given body and returns the response body as binary. */
        function patchBinary(url: text, headers: Record<text>, body: binary) =>
            runRequest('PATCH', url, headers, body, response => response.asBinary());

        /** Makes a PUT request to the given URL with the given body and returns the response body as text. */
        function putText(url: text, headers: Record<text>, body: text) =>
            runRequest('PUT', url, headers, body, response => response.asText());

        /** Makes a PUT request to the given URL with the given body and returns the response body as binary. */
        function putBinary(url: text, headers: Record<text>, body: binary) =>
            runRequest('PUT', url, headers, body, response => response.asBinary());

        /** Makes a HEAD request to the given URL. */
        function head(url: text, headers: Record<text>) =>
            runRequest('HEAD', url, headers, null, response => null);

        /** Makes a DELETE request to the given URL. */
        function delete(url: text, headers: Record<text> = {}) =>
            runRequest('DELETE', url, headers, null, response => null);
    ";
}
