using System.Xml;
using System.Xml.Linq;
using System.IO;
using System.Security;

namespace Minotec.BenchmarkUtility
{
    // Since the XElement returned by GetBenchmarkXml() is just a wrapper around the
    // same XML Document scannable by a .NET application the engines produce (they
    // internally use XML Serialization to build the XML tree), a C++ wrapper around
    // the engines will have a nasty time putting the results through a correct XML
    // Schema Validation. For convenience, we are providing the following methods to
    // convert from the library's native formats to the .NET Xml* classes, and serialize
    // to C++ native/const wchar_t-compatible strings.

    public class XmlConversion
    {
        public static XmlDocument ToXmlDocument(XElement xelement)
        {
            XmlDocument doc = new XmlDocument();
            // Loading through the element's reader builds new nodes, so later changes to either
            // tree don't affect the other.
            doc.Load(xelement.CreateReader());
            return doc;
        }

        public static XmlDocument ToXmlDocument(string str)
        {
            XmlDocument doc = new XmlDocument();
            // A null resolver stops external resources such as DTDs or entities referenced by the
            // string from being fetched.
            doc.XmlResolver = null;
            doc.LoadXml(str);

            return doc;
        }

        public static XElement ToXElement(XmlDocument doc)
        {
            return XElement.Load(new XmlNodeReader(doc));
        }

        public static XElement ToXElement(string str)
        {
            // Throws XmlException for malformed input; exactly one root element is required.
            return XElement.Parse(str);
        }

        public static string ToString(XElement xelement)
        {
            return xelement.ToString();
        }

        public static string ToString(XmlDocument doc)
        {
            StringWriter w = new StringWriter();
            // Default formatting adds no indentation, so the output keeps the document's
            // whitespace as loaded.
            XmlTextWriter xw = new XmlTextWriter(w);
            doc.WriteTo(xw);

            return w.ToString();
        }
    }
}
