/*
 * Parses XML text into an XmlDocument and reads the inner text of the first node that an XPath
 * expression selects under the root.
 */
namespace HooksService.Model
{
    using System.Xml;
    using Interfaces;

    public class XmlManager : IXmlManager
    {
        public XmlDocument LoadFrom(string xmlData)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(xmlData);

            // May throw XmlException
            return document;
        }

        public string GetXmlValue(XmlDocument document, string key)
        {
            // Returns null if there is no root element or no node matches. For example, key
            // Version on <r><Version>2</Version></r> gives 2.
            return document.DocumentElement?.SelectSingleNode(key)?.InnerText;
        }
    }
}
