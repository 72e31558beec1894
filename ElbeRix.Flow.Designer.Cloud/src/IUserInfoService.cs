/*
 * Asynchronously looks up UserInfo for a user id within an organization.
 */
using System;
using System.Threading.Tasks;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Cloud
{
    public interface IUserInfoService
    {
        Task<IMaybe<UserInfo>> GetUserInfo(Guid orgId, Guid id);
    }
}
