/*
 * Sends an HTTP request, built on demand by an asynchronous factory rather than passed ready-made,
 * using OpenID Connect parameters and a cancellation token.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Engine.Scripting2.Runtime;
using Engine.Scripting2.Runtime.Lib;

namespace Engine.Scripting2.Runtime.Lib;

public interface IHttpSender
{
    Task<HttpResponseMessage> SendAsync(
        Func<ValueTask<HttpRequestMessage>> messageFactory,
        OpenIDConnectParameters authParameters,
        CancellationToken cancellationToken);
}
