using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace Elberix.Connector.Shared
{
    /// <summary>
    /// The HTTP body that carries a connector service message in its wire form.
    /// </summary>
    public class ConnectorServiceMessageContent : ByteArrayContent
    {
        public ConnectorServiceMessageContent(ConnectorServiceMessage message, bool compress, string key, Encoding encoding)
            : base(ConnectorServiceMessage.SerializePayload(message, compress, key, encoding))
        {
            Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
        }
    }
}
