using System;
using System.IO;
using ElbeRix.Framework.DotNet.ApplicationSettings;
using ElbeRix.Framework.Json.BackwordCompatibility;

namespace ElbeRix.Framework.DotNet.UserSettings
{
    /// <summary>
    /// Keeps T as JSON in the user's application data folder, under the program's ApplicationKey.
    /// The file is read on the first use of Settings; with no file a new T is used.
    /// </summary>
    public class UserSettings<T> : IUserSettings<T> where T : BcObject, new()
    {
        private readonly string _filePath;
        private T _settings;

        public UserSettings(IApplicationSettings applicationSettings)
        {
            var folder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "ElbeRix",
                applicationSettings.ApplicationKey);
            _filePath = Path.Combine(folder, typeof(T).Name + ".json");
        }

        public T Settings
        {
            get
            {
                if (_settings == null)
                {
                    _settings = File.Exists(_filePath)
                        ? BcSerializer.Deserialize<T>(File.ReadAllText(_filePath))
                        : new T();
                }
                return _settings;
            }
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
            File.WriteAllText(_filePath, BcSerializer.Serialize(Settings));
        }
    }
}
