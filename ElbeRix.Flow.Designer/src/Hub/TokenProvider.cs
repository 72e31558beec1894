/*
 * Hands out a bearer token. The stored token bag is reused while it is unexpired; otherwise it is
 * renewed or re-acquired through ITokenUpdater, and each new bag is stored. Logout clears the
 * storage.
 */
using ElbeRix.Flow.Designer;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Framework.Util;
using System;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.Hub
{
    public class TokenProvider : ILogout
    {
        private readonly ITokenUpdater _tokenUpdater;
        private readonly ITokenStorage _tokenStorage;

        public TokenProvider(ITokenUpdater tokenUpdater, ITokenStorage tokenStorage)
        {
            _tokenUpdater = tokenUpdater;
            _tokenStorage = tokenStorage;
        }

        public void Logout()
        {
            _tokenStorage.Clear();
        }

        Exception CreateBearerTokenException()
        {
            return new Exception("You are not logged in.");
        }

        static bool IsStillValid(TokenBag bag)
        {
            // A bag is valid only while its expiry lies strictly in the future by the local clock,
            // with no margin, so a token expiring in one second is still returned.
            return bag.ExpirationDate > DateTimeOffset.Now;
        }

        public async Task<string> GetBearerToken()
        {
            var tokens = _tokenStorage.Read();
            if (tokens.TryGetValue(out var bag))
            {
                if (!IsStillValid(bag))
                {
                    // Renewal is tried first, and if it yields none a full GetToken follows. Only
                    // when both yield none does the call throw "You are not logged in."
                    var maybeBag = await _tokenUpdater.UpdateToken(bag);
                    if (maybeBag.IsNone())
                    {
                        maybeBag = await _tokenUpdater.GetToken();
                    }

                    if (maybeBag.TryGetValue(out bag))
                    {
                        _tokenStorage.Write(bag);
                    }
                    else
                    {
                        throw CreateBearerTokenException();
                    }
                }

                return bag.AccessToken;
            }

            // With no stored bag, a token is acquired directly, and none here throws the same
            // not-logged-in exception.
            var t = await _tokenUpdater.GetToken();

            var newToken = t.OrThrow(CreateBearerTokenException);

            _tokenStorage.Write(newToken);

            return newToken.AccessToken;
        }
    }
}
