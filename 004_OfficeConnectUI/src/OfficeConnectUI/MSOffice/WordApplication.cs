using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SeldaTra;
using Word = Microsoft.Office.Interop.Word;

namespace OfficeConnectUI.MSOffice
{
    /// <summary>
    /// Word's side of OfficeApplication: one WordDocument for each document Word has open through
    /// the add-in; the last one opened is the current one.
    /// </summary>
    public class WordApplication : OfficeApplication
    {
        public Word.Application mobjWordApplication;
        public Dictionary<Word.Document, OfficeDocument> mobjDocuments = new Dictionary<Word.Document, OfficeDocument>();
        private OfficeDocument mobjCurrentDocument;

        public WordApplication(Word.Application pobjWordApplication)
        {
            mobjApplicationType = ApplicationType.Word;
            mobjWordApplication = pobjWordApplication;
        }

        public override OfficeApplication Application
        {
            get { return this; }
        }

        public override OfficeDocument CurrentDocument
        {
            get { return mobjCurrentDocument; }
        }

        /// <summary>
        /// Opens the file in Word; with properties it is a server document, without one a local file.
        /// </summary>
        public override void Open(string pstrFileURL, DocumentProperties pobjProperties, bool IsExcelReview = false)
        {
            object lobjPath = pstrFileURL;
            object lobjMissing = Missing.Value;
            AddDocument(mobjWordApplication.Documents.Open(ref lobjPath, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing,
                ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing), pobjProperties);
        }

        /// <summary>Takes in the document Word already shows when the add-in loads.</summary>
        public override void AddFirstDocument()
        {
            if (mobjWordApplication.ActiveDocument != null && !mobjDocuments.ContainsKey(mobjWordApplication.ActiveDocument))
                AddDocument(mobjWordApplication.ActiveDocument, null);
        }

        private void AddDocument(Word.Document pobjDocument, DocumentProperties pobjProperties)
        {
            WordDocument lobjDocument = new WordDocument
            {
                mobjDocument = pobjDocument,
                mobjApplication = this,
                mobjProperties = pobjProperties,
                mblnIsServerDocument = pobjProperties != null,
                mstrFilePath = pobjDocument.FullName,
                CurrentDocumentName = System.IO.Path.GetFileName(pobjDocument.FullName)
            };
            mobjDocuments[pobjDocument] = lobjDocument;
            mobjCurrentDocument = lobjDocument;
            lobjDocument.InitializeDocument();
        }

        /// <summary>Drops the document; the last one left becomes the current one.</summary>
        public void RemoveDocument(Word.Document pobjDocument)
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
