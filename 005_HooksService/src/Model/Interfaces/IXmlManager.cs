/*
 * Abstracts parsing XML text into a document and reading a value by key.
 */
using System.Xml;

namespace HooksService.Model.Interfaces
{
    public interface IXmlManager
    {
        XmlDocument LoadFrom(string xmlData);
        string GetXmlValue(XmlDocument document, string key);
    }
}
