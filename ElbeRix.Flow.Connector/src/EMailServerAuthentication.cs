/*
 * Pairs a user name and password for SMTP login; the values are set only through the constructor
 * and may be null.
 */
namespace ElbeRix.Flow.Connector
{
    public class EMailServerAuthentication
    {
        public string UserName { get; private set; }
        public string Password { get; private set; }

        public EMailServerAuthentication() { }
        public EMailServerAuthentication(string userName,string password) : this()
        {
            UserName = userName;
            Password = password;
        }
    }
}
