using System.Collections.Generic;
using System.Linq;
using SeldaTra;

namespace OfficeConnectUI.MSOffice
{
    /// <summary>
    /// The side of OfficeApplication the three programs share: the program's application, and one
    /// OfficeDocument for each document the program has open through the add-in, keyed by the
    /// program's own document object; the last one taken in is the current one.
    /// </summary>
    public abstract class OfficeApplication<TApplication, TDocument> : OfficeApplication where TDocument : class
    {
        public TApplication mobjHostApplication;
        public Dictionary<TDocument, OfficeDocument> mobjDocuments = new Dictionary<TDocument, OfficeDocument>();
        private OfficeDocument mobjCurrentDocument;

        protected OfficeApplication(ApplicationType pobjApplicationType, TApplication pobjHostApplication)
        {
            mobjApplicationType = pobjApplicationType;
            mobjHostApplication = pobjHostApplication;
        }

        /// <summary>The document the program shows; null when none is open.</summary>
        protected abstract TDocument ActiveDocument { get; }

        /// <summary>Takes the program's document in; with properties it is a server document, without one a local file.</summary>
        protected abstract void AddDocument(TDocument pobjDocument, DocumentProperties pobjProperties);

        public override OfficeApplication Application
        {
            get { return this; }
        }

        public override OfficeDocument CurrentDocument
        {
            get { return mobjCurrentDocument; }
        }

        /// <summary>Takes in the document the program already shows when the add-in loads.</summary>
        public override void AddFirstDocument()
        {
            TDocument lobjDocument = ActiveDocument;
            if (lobjDocument != null && !mobjDocuments.ContainsKey(lobjDocument))
                AddDocument(lobjDocument, null);
        }

        /// <summary>Keeps the add-in's document for the program's one and makes it the current one.</summary>
        protected void SetCurrentDocument(TDocument pobjDocument, OfficeDocument pobjOfficeDocument)
        {
            mobjDocuments[pobjDocument] = pobjOfficeDocument;
            mobjCurrentDocument = pobjOfficeDocument;
        }

        /// <summary>Drops the document; the last one left becomes the current one.</summary>
        public void RemoveDocument(TDocument pobjDocument)
        {
            mobjDocuments.Remove(pobjDocument);
            mobjCurrentDocument = mobjDocuments.Values.LastOrDefault();
        }

        /// <summary>Without a network no document's timer may keep running.</summary>
        public override void UpdateTimerStatus()
        {
            if (!mblnIsNetworkAvailable)
                foreach (OfficeDocument lobjDocument in mobjDocuments.Values)
                    lobjDocument.EndCoAuthorSession();
        }
    }
}
