/*
 * Holds the token bag in a field for the life of the object. It starts empty, and Clear resets it
 * to an empty Maybe rather than to null.
 */
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Cloud
{
    public class InMemoryTokenStorage: ITokenStorage
    {
        public Framework.Util.IMaybe<TokenBag> Read()
        {
            return _value;
        }

        public void Write(TokenBag bag)
        {
            _value = bag.ToSome();
        }

        public void Clear()
        {
            _value = Framework.Util.Actually.No<TokenBag>();
        }

        private Framework.Util.IMaybe<TokenBag> _value = Framework.Util.Actually.No<TokenBag>();
    }
}
