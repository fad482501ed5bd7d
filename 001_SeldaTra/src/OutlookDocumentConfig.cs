using System.Collections.Generic;

namespace SeldaTra
{
    /// <summary>
    /// Root of the Outlook document config.
    /// </summary>
    public class OutlookDocumentConfig
    {
        public OutlookDocumentConfig()
        {
            OutlookDocuments = new OutlookDocuments();
        }

        public OutlookDocuments OutlookDocuments { get; set; }

        // An OutlookDocument holds no secret value yet, so there is nothing to encrypt.
        public void Encrypt() { }

        public void Decrypt() { }
    }

    public class OutlookDocuments : List<OutlookDocument> { }

    public class OutlookDocument { }
}
