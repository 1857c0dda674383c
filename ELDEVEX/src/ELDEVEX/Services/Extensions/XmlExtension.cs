/*
 * Turns objects into XML text and back with XmlSerializer. Serialize writes compact, unindented
 * XML with no declaration. Deserialize lets the caller choose the root element name, so one
 * element type can be read from files whose root tags differ, such as the GUI layout read under
 * "gui".
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace ELDEVEX.Services.Extensions
{
    public static class XmlExtension
    {
        public static string Serialize<T>(this T body) where T : class
        {
            var serializer = new XmlSerializer(typeof(T));
            string xmlString = "";
            using (var stringWriter = new StringWriter())
            {
                // No indentation and no XML declaration, so the result is a single element string,
                // unlike Common.Serialize, which indents.
                var xmlWriterSettings = new XmlWriterSettings { Indent = false, OmitXmlDeclaration = true, Encoding = Encoding.GetEncoding("ISO-8859-1") };
                using (var xmlWriter = XmlWriter.Create(stringWriter, xmlWriterSettings))
                {
                    serializer.Serialize(xmlWriter, body);
                    xmlString = stringWriter.ToString();
                }
            }
            return xmlString;
        }

        public static T Deserialize<T>(this string input, string rootName) where T : class, new()
        {
            // The caller's root name replaces any root name the type declares, so the input's
            // outer tag must match rootName exactly or deserialization throws.
            XmlRootAttribute xRoot = new XmlRootAttribute { ElementName = rootName, IsNullable = true };
            var serializer = new XmlSerializer(typeof(T), xRoot);
              using (var stringReader = new StringReader(input))
            {
                return (T)serializer.Deserialize(stringReader);
            }
        }
    }
}
