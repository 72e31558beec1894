/*
 * Converts an XmlElement to a separate XElement by reparsing its outer XML; null input gives null.
 */
using System.Xml;
using System.Xml.Linq;

namespace ElbeRix.Flow.Designer.Extensions
{
    public static class XmlElementExtensions
    {
        public static XElement ToXElement(this XmlElement element)
        {
            XElement xml = null;
            if (element != null)
                xml = XElement.Parse(element.OuterXml);
            return xml;
        }
    }
}
