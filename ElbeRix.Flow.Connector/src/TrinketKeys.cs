/*
 * Names of the input entries from which EmailConnectorTask reads the evaluated task fields; they
 * match the parameter template names that the task declares.
 */
namespace ElbeRix.Flow.Connector
{
    internal static class TrinketKeys
    {
        public const string FROM = "from";
        public const string TO = "to";
        public const string CC = "cc";
        public const string BCC = "bcc";
        public const string BODY = "body";
        public const string SUBJECT = "subject";
        public const string ATTACHMENTS = "attachments";
    }
}
