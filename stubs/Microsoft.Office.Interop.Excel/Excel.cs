// Stand-in for the Office host (Microsoft Excel's object model), holding only the members the add-in
// calls. A workbook is the bytes of its file: opening reads them (and tells the add-in it was opened),
// saving writes them, and merging another workbook takes that workbook's bytes.
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFixedFormatType { xlTypeXPS }
    public enum XlSaveAsAccessMode { xlShared }
    public enum XlSearchOrder { xlByRows, xlByColumns }
    public enum XlSearchDirection { xlPrevious }

    public delegate void AppEvents_WorkbookOpenEventHandler(Workbook Wb);

    public class Application
    {
        public Workbooks Workbooks { get; }
        /// <summary>Raised when a workbook is opened.</summary>
        public event AppEvents_WorkbookOpenEventHandler WorkbookOpen;
        /// <summary>The workbook opened last; null when none is open.</summary>
        public Workbook ActiveWorkbook { get { return Workbooks.mobjOpen.Count > 0 ? Workbooks.mobjOpen[Workbooks.mobjOpen.Count - 1] : null; } }
        public RecentFiles RecentFiles { get; } = new RecentFiles();
        public bool Visible { get; set; }
        public bool DisplayAlerts { get; set; }

        public Application()
        {
            Workbooks = new Workbooks(this);
        }

        internal void RaiseWorkbookOpen(Workbook pobjWorkbook)
        {
            WorkbookOpen?.Invoke(pobjWorkbook);
        }

        public void Quit()
        {
            Workbooks.mobjOpen.Clear();
        }
    }

    public class RecentFiles
    {
        private readonly List<string> mobjFiles = new List<string>();

        public void Add(string Document)
        {
            mobjFiles.Remove(Document);
            mobjFiles.Insert(0, Document);
        }
    }

    public class Workbooks
    {
        internal readonly List<Workbook> mobjOpen = new List<Workbook>();
        private readonly Application mobjApplication;

        internal Workbooks(Application pobjApplication)
        {
            mobjApplication = pobjApplication;
        }

        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password, object WriteResPassword,
            object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable, object Notify, object Converter, object AddToMru,
            object Local, object CorruptLoad)
        {
            Workbook book = new Workbook(mobjApplication, Filename);
            mobjOpen.Add(book);
            mobjApplication.RaiseWorkbookOpen(book);
            return book;
        }
    }

    public class Workbook
    {
        private byte[] mbytContent;
        private string mstrFullName;

        internal Workbook(Application pobjApplication, string pstrFullName)
        {
            Application = pobjApplication;
            mstrFullName = pstrFullName;
            mbytContent = File.ReadAllBytes(pstrFullName);
        }

        public Application Application { get; }
        public string Name { get { return Path.GetFileName(mstrFullName); } }
        public string FullName { get { return mstrFullName; } }
        public bool CheckCompatibility { get; set; }
        public bool Saved { get; private set; } = true;

        public void Save()
        {
            File.WriteAllBytes(mstrFullName, mbytContent);
            Saved = true;
        }

        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode)
        {
            mstrFullName = Filename.ToString();
            Save();
        }

        public void MergeWorkbook(object Filename)
        {
            mbytContent = File.ReadAllBytes(Filename.ToString());
            Saved = false;
        }

        /// <summary>Writes the workbook's bytes where the fixed-format file would go.</summary>
        public void ExportAsFixedFormat(XlFixedFormatType Type, object Filename, object Quality, object IncludeDocProperties, object IgnorePrintAreas,
            object From, object To, object OpenAfterPublish, object FixedFormatExtClassPtr)
        {
            File.WriteAllBytes(Filename.ToString(), mbytContent);
        }

        /// <summary>Closing drops the workbook; true as the first argument saves it first.</summary>
        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            if (SaveChanges is bool && (bool)SaveChanges)
                Save();
            Application.Workbooks.mobjOpen.Remove(this);
        }
    }

    public class Worksheet
    {
        public Range Cells { get; } = new Range();
    }

    /// <summary>The stand-in keeps no cell values, so a search finds nothing, as in an empty sheet.</summary>
    public class Range
    {
        public int Row { get; }
        public int Column { get; }

        public Range Find(object What, object After, object LookIn, object LookAt, XlSearchOrder SearchOrder, XlSearchDirection SearchDirection,
            bool MatchCase, object MatchByte, object SearchFormat)
        {
            return null;
        }
    }
}
