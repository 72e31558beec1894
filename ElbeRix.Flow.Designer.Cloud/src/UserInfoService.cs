/*
 * Resolves user details through the studio API, checking a dictionary keyed by user id before
 * calling the client. Any exception from the client goes to the supplied callback and becomes an
 * empty result instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Cloud
{
    public class UserInfoService : IUserInfoService
    {
        private readonly IStudioApiClient _client;
        private readonly Action<Exception> _handleError;

        private readonly Dictionary<Guid, UserInfo> _cache = new Dictionary<Guid, UserInfo>();

        public UserInfoService(IStudioApiClient client, Action<Exception> handleError)
        {
            _client = client;
            _handleError = handleError;
        }

        public async Task<IMaybe<UserInfo>> GetUserInfo(Guid orgId, Guid id)
        {
            // The lookup uses only the user id, so orgId plays no part in a hit.
            if (_cache.TryGetValue(id, out var userInfo))
            {
                return userInfo.ToSome();
            }

            try
            {
                var dto = await _client.GetUserInfo(orgId, id);
                // Combines the requested id with the dto's name and email; a null dto throws here
                // and is handled by the catch below.
                return new UserInfo(id, dto.name, dto.email).ToSome();
            }
            catch (Exception ex)
            {
                // The caller sees only an empty IMaybe; the exception details reach just the
                // callback.
                _handleError(ex);
                return Actually.No<UserInfo>();
            }
        }
    }
}
