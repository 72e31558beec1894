/*
 * Obtains a TokenBag, or an updated one from an existing bag, each as IMaybe.
 */
using System.Threading.Tasks;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Cloud
{
    public interface ITokenUpdater
    {
        Task<IMaybe<TokenBag>> GetToken();
        Task<IMaybe<TokenBag>> UpdateToken(TokenBag token);
    }

}
