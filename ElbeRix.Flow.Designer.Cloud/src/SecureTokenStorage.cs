/*
 * Stores one token bag per domain in the encrypted storage, serialized as JSON under the key
 * "token_" followed by the domain. Read yields no value when the key is absent or the stored text
 * comes back empty. Write and Clear both delete the existing entry first.
 */
using ElbeRix.Framework.Json;
using ElbeRix.Framework.Serialization;
using ElbeRix.Framework.Util;
using System.Runtime.InteropServices.ComTypes;

namespace ElbeRix.Flow.Designer.Cloud
{
    public class SecureTokenStorage : ITokenStorage
    {
        private readonly SecureStorage _secureStorage;
        private readonly string _tokenKey;

        public SecureTokenStorage(SecureStorage secureStorage, string domain)
        {
            _secureStorage = secureStorage;
            _tokenKey = "token_" + domain;
        }

        public IMaybe<TokenBag> Read()
        {
            if (_secureStorage.HasKey(_tokenKey))
            {
                // GetValue returns an empty string when reading or decryption fails, so the filter
                // turns an unreadable entry into no token instead of a deserialization attempt.
                return _secureStorage
                    .GetValue(_tokenKey)
                    .ToMaybe()
                    .Where(t => !string.IsNullOrEmpty(t))
                    .Select(t => new JsonDotNetSerializer().Deserialize<TokenBag>(t));
            }

            return Actually.No<TokenBag>();
        }

        public void Write(TokenBag bag)
        {
            _secureStorage.DeleteKey(_tokenKey);
            _secureStorage.SetValue(_tokenKey, new JsonDotNetSerializer().Serialize(bag));
        }

        public void Clear()
        {
            _secureStorage.DeleteKey(_tokenKey);
        }
    }
}
