// Stand-in for the Office host (Microsoft PowerPoint's object model), holding only the members the
// add-in calls. A presentation is the bytes of its file: opening reads them (and tells the add-in it
// was opened) and saving writes them.
using System.Collections.Generic;
using System.IO;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpSaveAsFileType { ppSaveAsDefault }

    public delegate void EApplication_PresentationOpenEventHandler(Presentation Pres);

    public class Application
    {
        public Presentations Presentations { get; }
        /// <summary>Raised when a presentation is opened.</summary>
        public event EApplication_PresentationOpenEventHandler PresentationOpen;
        /// <summary>The presentation opened last; PowerPoint has none to give while none is open.</summary>
        public Presentation ActivePresentation { get { return Presentations.mobjOpen[Presentations.mobjOpen.Count - 1]; } }

        public Application()
        {
            Presentations = new Presentations(this);
        }

        internal void RaisePresentationOpen(Presentation pobjPresentation)
        {
            PresentationOpen?.Invoke(pobjPresentation);
        }
    }

    public class Presentations
    {
        internal readonly List<Presentation> mobjOpen = new List<Presentation>();
        private readonly Application mobjApplication;

        internal Presentations(Application pobjApplication)
        {
            mobjApplication = pobjApplication;
        }

        public int Count { get { return mobjOpen.Count; } }

        public Presentation Open(string FileName)
        {
            Presentation pres = new Presentation(mobjApplication, FileName);
            mobjOpen.Add(pres);
            mobjApplication.RaisePresentationOpen(pres);
            return pres;
        }
    }

    public class Presentation
    {
        private byte[] mbytContent;
        private string mstrFullName;

        internal Presentation(Application pobjApplication, string pstrFullName)
        {
            Application = pobjApplication;
            mstrFullName = pstrFullName;
            mbytContent = File.ReadAllBytes(pstrFullName);
        }

        public Application Application { get; }
        public string Name { get { return Path.GetFileName(mstrFullName); } }
        public string FullName { get { return mstrFullName; } }
        public MsoTriState Saved { get; private set; } = MsoTriState.msoTrue;

        public void Save()
        {
            File.WriteAllBytes(mstrFullName, mbytContent);
            Saved = MsoTriState.msoTrue;
        }

        public void SaveAs(string FileName, PpSaveAsFileType FileFormat, MsoTriState EmbedTrueTypeFonts)
        {
            mstrFullName = FileName;
            Save();
        }

        public void Close()
        {
            mbytContent = null;
            Application.Presentations.mobjOpen.Remove(this);
        }
    }
}
