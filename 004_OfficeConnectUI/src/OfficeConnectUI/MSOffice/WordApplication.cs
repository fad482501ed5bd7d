using System.Reflection;
using SeldaTra;
using Word = Microsoft.Office.Interop.Word;

namespace OfficeConnectUI.MSOffice
{
    /// <summary>
    /// Word's side of OfficeApplication: one WordDocument for each document Word has open through
    /// the add-in.
    /// </summary>
    public class WordApplication : OfficeApplication<Word.Application, Word.Document>
    {
        public WordApplication(Word.Application pobjWordApplication)
            : base(ApplicationType.Word, pobjWordApplication)
        {
        }

        /// <summary>Word has no active document to give while none is open.</summary>
        protected override Word.Document ActiveDocument
        {
            get { return mobjHostApplication.Documents.Count > 0 ? mobjHostApplication.ActiveDocument : null; }
        }

        /// <summary>
        /// Opens the file in Word; with properties it is a server document, without one a local file.
        /// </summary>
        public override void Open(string pstrFileURL, DocumentProperties pobjProperties, bool IsExcelReview = false)
        {
            object lobjPath = pstrFileURL;
            object lobjMissing = Missing.Value;
            AddDocument(mobjHostApplication.Documents.Open(ref lobjPath, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing,
                ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing), pobjProperties);
        }

        /// <summary>The document is made the current one before it initializes, as it reads the current one.</summary>
        protected override void AddDocument(Word.Document pobjDocument, DocumentProperties pobjProperties)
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
            SetCurrentDocument(pobjDocument, lobjDocument);
            lobjDocument.InitializeDocument();
        }
    }
}
