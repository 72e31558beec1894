/*
 * Holds XML tag names for the e-mail task settings and a helper that reads the secure transport
 * flag from an element.
 */
using System;
using System.Xml.Linq;

namespace ElbeRix.Flow.Connector
{
    class EmailHelper
    {
        public const string CONFIG_TO_TAG = "to";
        public const string CONFIG_CC_TAG = "cc";
        public const string CONFIG_BCC_TAG = "bcc";

        public const string CONFIG_SUBJECT_TAG = "subject";
        public const string CONFIG_BODY_TAG = "body";
        public const string CONFIG_IS_HTML_TAG = "isHTML";

        public const string CONFIG_ATTACHMENTS_TAG = "attachments";
        public const string CONFIG_VARIABLE_TAG = "variable";
        public const string CONFIG_NAME_TAG = "name";

        internal static bool ParseTransport(XElement el, XNamespace ns)
        {
            // A missing attribute means no secure transport. Otherwise the value must parse as a
            // boolean: "True" gives true, while "YES" fails to parse and gives false.
            if (el.Attribute("secureTransport") == null)
                return false;
            bool res;
            return Boolean.TryParse(el.Attribute("secureTransport").Value, out res) && res;
        }
    }
}
