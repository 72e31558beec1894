/*
 * Read-only holders describing one HTTP exchange for trace logging: HttpLog pairs a request
 * snapshot and a response snapshot with the elapsed duration. Headers are lists of name-to-values
 * pairs, so one name can carry several values and the order is kept. The lists are stored by
 * reference as passed, so later changes by the caller show through.
 */
using System;
using System.Collections.Generic;

namespace Engine.Scripting2.Runtime.Lib.Logging;

public class HttpLog(TimeSpan duration, HttpRequestLog request, HttpResponseLog response)
{
    public TimeSpan Duration { get; } = duration;
    public HttpRequestLog Request { get; } = request;
    public HttpResponseLog Response { get; } = response;
}

public class HttpRequestLog(
    DateTimeOffset timeSent,
    string method,
    string body,
    List<KeyValuePair<string, List<string>>> headers,
    string url)
{
    public DateTimeOffset TimeSent { get; } = timeSent;
    public string Method { get; } = method;
    public string Body { get; } = body;
    public List<KeyValuePair<string, List<string>>> Headers { get; } = headers;
    public string Url { get; } = url;
}

public class HttpResponseLog(
    DateTimeOffset timeReceived,
    string body,
    List<KeyValuePair<string, List<string>>> headers,
    int status,
    string reasonPhrase)
{
    public DateTimeOffset TimeReceived { get; } = timeReceived;
    public string Body { get; } = body;
    public List<KeyValuePair<string, List<string>>> Headers { get; } = headers;
    public int StatusCode { get; } = status;
    public string ReasonPhrase { get; } = reasonPhrase;
}
