namespace ElbeRix.Framework.DotNet.ApplicationSettings
{
    /// <summary>
    /// Names the program, so its stored settings get a place of their own.
    /// </summary>
    public interface IApplicationSettings
    {
        string ApplicationKey { get; }
    }
}
