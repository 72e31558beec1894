/*
 * Remembers the chosen Installation in SecureStorage under the "installation" key, and keeps it in
 * memory after the first read or any write.
 */
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Framework.Util;
using System;

namespace ElbeRix.Flow.Designer.Hub
{
    class SecureStorageInstallationChoice : IInstallationChoice
    {
        readonly SecureStorage _storage;
        const string InstallationKey = "installation";
        IMaybe<Installation> _cached = Actually.No<Installation>();

        public SecureStorageInstallationChoice(SecureStorage storage)
        {
            _storage = storage;
        }

        public Installation Read()
        {
            if (_cached.TryGetValue(out var value))
            {
                return value;
            }

            // Parses and caches first, then calls Read again, which now finds the cached value. A
            // missing or unparseable stored value becomes Installation.Live.
            _cached = Parse(_storage.GetValue(InstallationKey)).ToSome();
            
            return Read();
        }

        static Installation Parse(string data)
        {
            if (!Enum.TryParse<Installation>(data, out var installationValue))
            {
                return Installation.Live;
            }

            return installationValue;
        }

        public void Write(Installation installation)
        {
            _cached = installation.ToSome();

            // The cache is updated before storage, so Read sees the new value at once.
            _storage.SetValue(InstallationKey, installation.ToString());
        }
    }
}
