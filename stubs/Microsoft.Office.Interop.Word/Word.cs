// Stand-in for the Office host (Microsoft Word's object model), holding only the members the add-in
// calls. A document is the bytes of its file: opening reads them (and tells the add-in it was opened),
// saving writes them, reloading reads them again, and a merge takes the revised document's bytes.
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// A document is a byte array: Open adds it, reads its file and raises DocumentOpen, and Save
    /// writes it back. MergeDocuments copies the revised document's bytes over the original or over
    /// a new unnamed document, with no revision marks, while Word marks the differences as
    /// revisions.
    /// </summary>
    public enum WdCompareDestination { wdCompareDestinationOriginal, wdCompareDestinationNew }
    public enum WdGranularity { wdGranularityWordLevel }
    public enum WdMergeFormatFrom { wdMergeFormatFromRevised }
    public enum WdSaveFormat { wdFormatXPS }
    public enum WdSaveOptions { wdDoNotSaveChanges }

    public delegate void ApplicationEvents4_DocumentOpenEventHandler(Document Doc);

    public class Application
    {
        public Documents Documents { get; }
        /// <summary>Raised when a document is opened.</summary>
        public event ApplicationEvents4_DocumentOpenEventHandler DocumentOpen;
        public bool Visible { get; set; }
        /// <summary>Saves finish before they return here, so none is ever running in the background.</summary>
        public int BackgroundSavingStatus { get { return 0; } }
        /// <summary>
        /// With no document open this gives null, while Word raises an error.
        /// </summary>
        public Document ActiveDocument { get { return Documents.mobjOpen.Count > 0 ? Documents.mobjOpen[Documents.mobjOpen.Count - 1] : null; } }

        public Application()
        {
            Documents = new Documents(this);
        }

        internal void RaiseDocumentOpen(Document pobjDocument)
        {
            DocumentOpen?.Invoke(pobjDocument);
        }

        public Document MergeDocuments(Document OriginalDocument, Document RevisedDocument, WdCompareDestination Destination, WdGranularity Granularity,
            bool CompareFormatting, bool CompareCaseChanges, bool CompareWhitespace, bool CompareTables, bool CompareHeaders, bool CompareFootnotes,
            bool CompareTextboxes, bool CompareFields, bool CompareComments, bool CompareMoves, string OriginalAuthor, string RevisedAuthor, WdMergeFormatFrom FormatFrom)
        {
            Document target = Destination == WdCompareDestination.wdCompareDestinationNew ? Documents.Add(null) : OriginalDocument;
            target.mbytContent = RevisedDocument.mbytContent;
            return target;
        }

        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            // Documents are dropped unsaved whatever SaveChanges holds, while Word saves, discards
            // or prompts as that argument says.
            Documents.mobjOpen.Clear();
        }
    }

    public class Documents
    {
        internal readonly List<Document> mobjOpen = new List<Document>();
        private readonly Application mobjApplication;

        internal Documents(Application pobjApplication)
        {
            mobjApplication = pobjApplication;
        }

        public int Count { get { return mobjOpen.Count; } }

        internal Document Add(string pstrFullName)
        {
            Document doc = new Document(mobjApplication, pstrFullName);
            mobjOpen.Add(doc);
            return doc;
        }

        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles, ref object PasswordDocument,
            ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument, ref object WritePasswordTemplate, ref object Format,
            ref object Encoding, ref object Visible, ref object OpenAndRepair, ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            Document doc = Add(FileName.ToString());
            doc.Reload();
            mobjApplication.RaiseDocumentOpen(doc);
            return doc;
        }
    }

    public class Document
    {
        internal byte[] mbytContent = new byte[0];

        internal Document(Application pobjApplication, string pstrFullName)
        {
            Application = pobjApplication;
            FullName = pstrFullName;
        }

        public Application Application { get; }
        public string FullName { get; private set; }
        public bool TrackRevisions { get; set; }
        public bool ShowRevisions { get; set; }

        public void Save()
        {
            File.WriteAllBytes(FullName, mbytContent);
        }

        public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password, ref object AddToRecentFiles,
            ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat, ref object SaveFormsData,
            ref object SaveAsAOCELetter, ref object Encoding, ref object InsertLineBreaks, ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks)
        {
            FullName = FileName.ToString();
            Save();
        }

        public void Reload()
        {
            mbytContent = File.ReadAllBytes(FullName);
        }

        /// <summary>A merge already leaves the revised text in place, so there is nothing left to accept.</summary>
        public void AcceptAllRevisions()
        {
        }

        /// <summary>Closing drops the document without saving it.</summary>
        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            Application.Documents.mobjOpen.Remove(this);
        }
    }
}
