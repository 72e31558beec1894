/*
 * Holds a server string and a login string as two settable properties.
 */
namespace ElbeRix.Flow.Designer.Startup
{
    public class LastLoginData
    {
        public string Server { get; set; }

        public string Login { get; set; }
    }
}
