// Stand-in for the cloud service (see CloudService.csproj): the answer to one request.
using System.Text;
using Newtonsoft.Json;

namespace CloudService
{
    public class Reply
    {
        public int Status { get; set; } = 200;
        public byte[] Content { get; set; } = new byte[0];
        public string ContentType { get; set; }
        public string ETag { get; set; }

        public static Reply Json(object value, int status = 200) => new Reply
        {
            Status = status, Content = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)), ContentType = "application/json; charset=utf-8"
        };

        public static Reply Text(int status, string text) => new Reply
        {
            Status = status, Content = Encoding.UTF8.GetBytes(text ?? ""), ContentType = "text/plain; charset=utf-8"
        };
    }
}
