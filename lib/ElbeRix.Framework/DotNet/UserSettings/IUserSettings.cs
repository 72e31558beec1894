using ElbeRix.Framework.Json.BackwordCompatibility;

namespace ElbeRix.Framework.DotNet.UserSettings
{
    /// <summary>
    /// One user's settings of type T, kept between runs.
    /// </summary>
    public interface IUserSettings<T> where T : BcObject, new()
    {
        T Settings { get; }

        void Save();
    }
}
