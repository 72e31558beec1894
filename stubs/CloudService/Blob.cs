// Stand-in for the cloud service (see CloudService.csproj): stored content with the ETag it was given.
namespace CloudService
{
    public class Blob
    {
        public Blob(byte[] content, string contentType, string etag)
        {
            Content = content;
            ContentType = contentType;
            ETag = etag;
        }

        public byte[] Content { get; }
        public string ContentType { get; }
        /// <summary>Quoted, as sent in the ETag header.</summary>
        public string ETag { get; }
    }
}
