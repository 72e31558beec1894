/*
 * Pairs a value with the ETag of the server version it came from.
 */
namespace ElbeRix.Flow.Designer.Cloud
{
    public class ETagged<T>
    {
        public ETagged(T data, string etag)
        {
            Data = data;
            ETag = etag;
        }

        public T Data { get; }
        public string ETag { get; }
    }
}
