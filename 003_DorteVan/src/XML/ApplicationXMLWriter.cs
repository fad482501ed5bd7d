using System.IO;
using System.Text;
using System.Xml;

namespace DorteVan.XML
{
    /// <summary>
    /// ApplicationXMLWriter calss is used to write the XML elements and returns string output.
    /// </summary>
    public class ApplicationXMLWriter
    {
        private XmlWriter writer;
        private StringBuilder stream;

        /// <summary>
        /// Constructor foythe class
        /// </summary>
        public ApplicationXMLWriter()
        {
            this.stream = new StringBuilder();
            // The output goes into a StringBuilder, so GetXML returns a .NET string and the
            // Encoding setting does not change it. With the declaration omitted,
            // WriteStartDocument writes nothing but still allows only one root element.
            XmlWriterSettings settings = new XmlWriterSettings() { Indent = true, Encoding = Encoding.UTF8, OmitXmlDeclaration = true };
            this.writer = XmlWriter.Create(stream, settings);
            this.writer.WriteStartDocument();
        }

        /// <summary>
        /// Destrcutor for the class
        /// </summary>
        ~ApplicationXMLWriter()
        {
            // The finalizer runs on the finalizer thread at a time set by the garbage collector.
            this.writer.Close();
        }

        /// <summary>
        /// AddXMLElementnValue is used to write XML element Onlyvalue.
        /// The output is <xmlelementname>xmlelementvalue</xmlelementname>
        /// </summary>
        /// <param name="xmlElementName">string</param>
        /// <param name="xmlElementValue">string</param>
        public void AddXMLElementnValue(string xmlElementName, string xmlElementValue)
        {
            this.StartXMLElement(xmlElementName);
            this.AddXMLValue(xmlElementValue);
            this.EndXMLElement();
        }

        /// <summary>
        /// StartXMLElement is used to write XML element only and accepts singel input and represents the XML element.
        /// The output is <xmlelementname>
        /// </summary>
        /// <param name="xmlElementName">string</param>
        public void StartXMLElement(string xmlElementName)
        {
            this.writer.WriteStartElement(xmlElementName);
        }

        /// <summary>
        /// AddXMLAttribute is used to add XML attribute to the XML element. it will accept attribue name and value
        /// The output would be <Element attributeName=attributeValue>
        /// </summary>
        /// <param name="xmlAttributeName">string</param>
        /// <param name="xmlAttributeValue">string</param>
        public void AddXMLAttribute(string xmlAttributeName, string xmlAttributeValue)
        {
            // Valid only right after StartXMLElement, before any value or child of that element.
            // Otherwise XmlWriter throws InvalidOperationException.
            this.writer.WriteAttributeString(xmlAttributeName, xmlAttributeValue);
        }

        /// <summary>
        /// AddXMLvalue will add value to the open XML element
        /// </summary>
        /// <param name="xmlValue">string</param>
        public void AddXMLValue(string xmlValue)
        {
            // Text is escaped by the writer, so &, < and > in the value come out as entities.
            this.writer.WriteValue(xmlValue);
        }

        /// <summary>
        /// EndXMLElemment is used to close the XML element. It will write </element> is the form of string.
        /// </summary>
        public void EndXMLElement()
        {
            this.writer.WriteEndElement();
        }

        /// <summary>
        /// CloseDocument will close the xml document.
        /// </summary>
        public void CloseDocument()
        {
            // WriteEndDocument also closes any elements still open.
            this.writer.WriteEndDocument();
            // The writer buffers output, so without Flush the StringBuilder may hold only part of
            // the document.
            this.writer.Flush();
        }

        /// <summary>
        /// GetXML will return the string of the XML document.
        /// </summary>
        /// <returns>A string containing XML document.</returns>
        public string GetXML()
        {
            string XML = null;
            // Returns only what has been flushed. Before CloseDocument the result can be
            // incomplete.
            XML = this.stream.ToString();
            return XML;
        }
    }
}
