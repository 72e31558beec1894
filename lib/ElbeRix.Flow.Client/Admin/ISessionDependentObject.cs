namespace ElbeRix.Flow.Client.Admin
{
    /// <summary>
    /// An object that needs the current session and lets go of it when the session ends.
    /// </summary>
    public interface ISessionDependentObject
    {
        void ProvideSession(AdminSession adminSession);

        void SessionEnded(bool hard);

        bool TryUnloadSessionDependencies();
    }
}
