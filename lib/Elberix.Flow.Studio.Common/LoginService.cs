using System;
using System.Threading.Tasks;
using ElbeRix.Flow.Client;

namespace Elberix.Flow.Studio.Common
{
    /// <summary>
    /// Finds the Flow server the user names. The servers are the stand-in servers reachable by
    /// address (FlowServerRepository.Servers); signing in goes through the contact it returns.
    /// </summary>
    public class LoginService
    {
        private readonly DesignerClientProvider clientProvider;

        public LoginService(DesignerClientProvider clientProvider)
        {
            this.clientProvider = clientProvider;
        }

        /// <summary>
        /// The server address for what the user typed: trimmed, http:// when no scheme is given, no
        /// trailing slash.
        /// </summary>
        public string ResolveUrl(string text)
        {
            var address = text.Trim();
            if (!address.Contains("://"))
                address = "http://" + address;
            return address.TrimEnd('/');
        }

        /// <summary>
        /// The contact of the server at the address, or null when no server answers there.
        /// </summary>
        public Task<FlowServerContact> ConnectToServer(string address)
        {
            FlowServerRepository repository;
            lock (FlowServerRepository.Servers)
            {
                FlowServerRepository.Servers.TryGetValue(address?.TrimEnd('/') ?? string.Empty, out repository);
            }

            return Task.FromResult(repository == null
                ? null
                : new FlowServerContact(address, repository) { ServerAddress = address });
        }
    }
}
