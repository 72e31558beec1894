// Stand-in for the cloud service (see CloudService.csproj): a request the service refuses with a status.
using System;

namespace CloudService
{
    public class ApiException : Exception
    {
        public ApiException(int statusCode, string message) : base(message)
        {
            StatusCode = statusCode;
        }

        public int StatusCode { get; }
    }
}
