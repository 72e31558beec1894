/*
 * Sends an HTTP request built on demand by a caller-supplied factory, using a client created from
 * the injected IHttpClientFactory.
 */
using System.Net.Http;
using System.Threading.Tasks;


namespace Engine.Scripting2.Runtime.Lib;

public class DefaultHttpSender : IHttpSender {
    private readonly IHttpClientFactory _clientFactory;

    public DefaultHttpSender(IHttpClientFactory clientFactory) {
        _clientFactory = clientFactory;
    }

    public async Task<HttpResponseMessage> SendAsync(Func<ValueTask<HttpRequestMessage>> messageFactory, OpenIDConnectParameters authParameters, CancellationToken cancellationToken) {
        // The request is disposed after sending finishes, so the factory must return a message
        // that nothing else keeps using.
        using var message = await messageFactory();
        return await _clientFactory.CreateClient().SendAsync(message, cancellationToken);
    }
}
