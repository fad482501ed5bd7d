using System.Collections.Generic;

namespace SeldaTra
{
    /// <summary>
    /// Root of the document settings config.
    /// </summary>
    public class DocumentsConfig
    {
        public DocumentsConfig()
        {
            Documents = new List<Document>();
        }

        public List<Document> Documents { get; set; }

        public void Encrypt()
        {
            foreach (Document document in Documents)
                document.Encrypt();
        }

        public void Decrypt()
        {
            foreach (Document document in Documents)
                document.Decrypt();
        }
    }
}
