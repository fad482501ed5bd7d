// Stand-in for the Office host (Microsoft PowerPoint's object model), holding only the members the
// add-in calls. A presentation is the bytes of its file: opening reads them and saving writes them.
using System.IO;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpSaveAsFileType { ppSaveAsDefault }

    public class Application
    {
    }

    public class Presentation
    {
        private byte[] mbytContent;
        private string mstrFullName;

        /// <summary>Opens the file in the given host, as PowerPoint does when the user opens it.</summary>
        public Presentation(Application pobjApplication, string pstrFullName)
        {
            Application = pobjApplication;
            mstrFullName = pstrFullName;
            mbytContent = File.ReadAllBytes(pstrFullName);
        }

        public Application Application { get; }
        public string Name { get { return Path.GetFileName(mstrFullName); } }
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
        }
    }
}
