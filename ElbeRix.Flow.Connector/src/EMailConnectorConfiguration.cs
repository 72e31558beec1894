/*
 * Holds the SMTP connector's stored settings and derives from them the transport and credential
 * choices that EmailExecutor reads when sending. Each user-set property carries a UserConfigurable
 * key and a display order. The YES/NO strings become booleans only through the computed properties
 * EncryptedTransport, Authentication and RequiresAuthentication.
 */
namespace ElbeRix.Flow.Connector
{
    public class EMailConnectorConfiguration : ConnectorConfiguration
    {
        public const string CONFIG_HOST_TAG = "host";
        public const string CONFIG_PORT_TAG = "port";
        public const string CONFIG_FROM_TAG = "from";

        public const string CONFIG_REQUIRES_AUTHENTICATION_TAG = "requiresAuthentication";
        public const string CONFIG_SECURE_TRANSPORT_TAG = "secureTransport";

        public const string CONFIG_USER_NAME_TAG = "userName";
        public const string CONFIG_PASSWORD_TAG = "password";
          
        [UserConfigurable("host",1, "SMTP Server", false)]
        public string Host { get; set; } = string.Empty;

        [UserConfigurable("port", 2, "Port Number (default: 25)", true)]
        public int Port { get; set; } = 25;

        [UserConfigurable("from", 3, "From Address", false)]
        public string From { get; set; } = string.Empty;

        [UserConfigurable("userName", 6, "Authentication User ID", true)]
        public string UserName { get; set; }

        [UserConfigurable("password", 7, "Authentication Password", true)]
        [ConfigurationDataType(ConnectorConfigurationKey.DataType.EncodedString)]
        public string Password { get; set; }

        [UserConfigurable("requiresAuthentication", 5, "Use Authentication", false)]
        [AllowedValue("YES", "Yes")]
        [AllowedValue("NO", "No")]
        public string UseAuthentication { get; set; }

        [UserConfigurable("secureTransport", 4, "Use Secure Transport", false)]
        [AllowedValue("YES", "Yes")]
        [AllowedValue("NO", "No")]
        public string UseSecureEncryptedTransport { get; set; }

        /// <summary>
        /// False when the setting is null or blank, so an unset value never turns SSL on; otherwise
        /// the YES/NO key decides.
        /// </summary>
        public bool EncryptedTransport { get { return !string.IsNullOrWhiteSpace(UseSecureEncryptedTransport) && ConnectorConfigurationKey.YesNoEnumerationKeyToBool(UseSecureEncryptedTransport); } }

        public EMailServerAuthentication Authentication
        {
            get
            {
                // A new object is built on every read and holds whatever UserName and Password are
                // stored, which may be null; a null result means no credentials are set on the
                // SMTP client.
                return !string.IsNullOrWhiteSpace(UseAuthentication) && ConnectorConfigurationKey.YesNoEnumerationKeyToBool(UseAuthentication) ? new EMailServerAuthentication(UserName, Password) : null;
            }
        }

        public override bool RequiresAuthentication
        {
            // True only when authentication is switched on but the stored user name or password is
            // empty. For example, YES with UserName set and Password null gives true, so the
            // credentials must be supplied at run time.
            get { return Authentication != null && (string.IsNullOrEmpty(Authentication.UserName) || string.IsNullOrEmpty(Authentication.Password)); }
        }
    }
}
