namespace ElbeRix.Flow.Engine
{
    /// <summary>
    /// The user a workflow runs for, by login.
    /// </summary>
    public class UserIdentity
    {
        public UserIdentity(string login)
        {
            Login = login;
        }

        public string Login { get; }

        public override string ToString() => Login;
    }
}
