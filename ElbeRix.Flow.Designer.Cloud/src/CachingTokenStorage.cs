/*
 * Wraps another token storage and caches its result in memory, with null meaning "not read yet".
 * Write updates the cache before the inner store, and Clear resets the cache to null so the next
 * Read asks the inner store again.
 */
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Cloud
{
    internal class CachingTokenStorage : ITokenStorage
    {
        private readonly ITokenStorage _inner;
        private IMaybe<TokenBag> _cached;

        public CachingTokenStorage(ITokenStorage inner)
        {
            _inner = inner;
        }
        
        public IMaybe<TokenBag> Read()
        {
            if (_cached == null)
                _cached = _inner.Read();
            return _cached;
        }

        public void Write(TokenBag bag)
        {
            _cached = bag.ToSome();
            _inner.Write(bag);
        }

        public void Clear()
        {
            _inner.Clear();
            _cached = null;
        }
    }

    public static class TokenStorageExtensions
    {
        public static ITokenStorage WithCache(this ITokenStorage storage)
        {
            return new CachingTokenStorage(storage);
        }
    }
}
