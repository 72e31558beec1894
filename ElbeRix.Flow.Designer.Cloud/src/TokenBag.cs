/*
 * Holds one set of sign-in values, access, identity and refresh tokens plus an expiry time, as
 * read-only properties set once by the constructor.
 */
using System;

namespace ElbeRix.Flow.Designer.Cloud
{
    public class TokenBag
    {
        public TokenBag(string accessToken, string identityToken, string refreshToken, DateTimeOffset expirationDate)
        {
            AccessToken = accessToken;
            IdentityToken = identityToken;
            RefreshToken = refreshToken;
            ExpirationDate = expirationDate;
        }

        public string AccessToken { get; }
        public string IdentityToken { get; }
        public string RefreshToken { get; }
        public DateTimeOffset ExpirationDate { get; }
    }
}
