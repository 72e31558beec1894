/*
 * Reads, writes and clears a stored TokenBag; reading yields an IMaybe.
 */
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Cloud
{
    public interface ITokenStorage
    {
        IMaybe<TokenBag> Read();
        void Write(TokenBag bag);
        void Clear();
    }
}
