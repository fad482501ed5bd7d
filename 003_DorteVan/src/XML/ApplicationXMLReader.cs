using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace DorteVan.XML
{
    /// <summary>
    /// ApplicationXMLReader handles the reading of all the XMLs that are used in the application.
    /// </summary>
    public class ApplicationXMLReader
    {
        public XDocument xmlDocument { get; set; }

        /// <summary>
        /// Constructor for the class  
        /// </summary>
        /// <param name="data">string</param>
        public ApplicationXMLReader(string data)
        {
            // The string is encoded as UTF-8 bytes and parsed. Malformed XML throws from the
            // constructor.
            XmlReader reader = XmlReader.Create(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(data)));
            this.xmlDocument = XDocument.Load(reader);
        }

       


        /// <summary>
        /// ReteriveAttributeValue returns the value of the given attribute, or an empty string.
        /// </summary>
        /// <param name="xmlElement">XElement</param>
        /// <param name="attributeName">string</param>
        /// <returns>string</returns>
        public string ReteriveAttributeValue(XElement xmlElement, string attributeName)
        {
            // A null element and a missing attribute both give an empty string, the same as an
            // attribute present with an empty value.
            string retriveValue = "";
            if (xmlElement != null)
            {
                XAttribute xmlAttribute = xmlElement.Attribute(attributeName);

                if (xmlAttribute != null)
                {
                    retriveValue = xmlAttribute.Value;
                }
            }

            return retriveValue;
        }

        /// <summary>
        /// ReteriveDictionaryFromXML reterives Dictionary from the Generic XML.
        /// </summary>
        /// <param name="filePath">string</param>
        /// <returns>Dictionary</returns>
       
        public static Dictionary<string, string> ReteriveDictionaryFromXML(string filePath)
        {
            Dictionary<string, string> executedMacroCommandDictionary = new Dictionary<string, string>();
            XDocument xmlDocument;
            using (XmlReader reader = XmlReader.Create(filePath))
            {
                xmlDocument = XDocument.Load(reader);
            }

            foreach (var xmlElement in xmlDocument.Root.Descendants())
            {
                executedMacroCommandDictionary.Add(xmlElement.Name.ToString(), xmlElement.Value);
            }

            return executedMacroCommandDictionary;
        }

    }
}
