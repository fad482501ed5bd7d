// The Office host's part, played by the stand-in Word: load the add-in, open a document, save it.
using System;
using System.ComponentModel;
using System.IO;
using Microsoft.Office.Core;
using OfficeConnectUI;
using OfficeConnectUI.MSOffice;
using SeldaTra;

class Program
{
    class Ribbon : IRibbonUI
    {
        public void Invalidate() { }
        public void InvalidateControl(string ControlID) { }
    }

    static void Main()
    {
        ThisAddIn addin = new ThisAddIn();
        addin.OnConnection(new Microsoft.Office.Interop.Word.Application());
        addin.Ribbon_Load(new Ribbon());

        string file = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "AddinExample")).FullName + "\\Example.docx";
        File.WriteAllText(file, "Example");
        SiteOffice site = new SiteOffice { URL = "http://localhost", Name = "Example" };
        addin.mobjApplication.Open(file, new DocumentProperties { ID = "1", FileName = "Example.docx", LocalFileURL = file, objSite = site });

        BackgroundWorker worker = null;
        bool saved = addin.mobjApplication.CurrentDocument.Save("", "", site, ref worker);
        Console.WriteLine("Saved " + file + "; upload handed to the desktop program: " + saved);
    }
}
