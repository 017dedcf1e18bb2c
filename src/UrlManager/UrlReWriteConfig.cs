/*
 * Configuration section handler that turns the section's XML into a RewriterConfiguration object
 * by running XmlSerializer over a reader on the node.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Configuration;

namespace ixdavan.UrlManager 
{
    public class UrlReWriteConfig: IConfigurationSectionHandler {
        public object Create(object parent, object configContext, XmlNode section) {
            XmlSerializer deserializer = new XmlSerializer(typeof(RewriterConfiguration));
            return deserializer.Deserialize(new XmlNodeReader(section));
        }
    }
}
