// The Office host's part, played with the stand-in Word: load the add-in, take its ribbon, open a
// document of the site, press the ribbon's Save and Publish and print what came of it.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Office.Core;
using OfficeConnectUI;
using OfficeConnectUI.MSOffice;
using SeldaTra;

class Program
{
    /// <summary>The host's ribbon: it notes when the add-in has it drawn again.</summary>
    class Ribbon : IRibbonUI
    {
        public bool Refreshed;
        public void Invalidate() { Refreshed = true; }
        public void InvalidateControl(string ControlID) { Refreshed = true; }
    }

    class Control : IRibbonControl
    {
        public string Id { get; set; }
    }

    /// <summary>Calls the add-in's method the markup names for the callback, as the host does.</summary>
    static object Call(ThisAddIn addin, XElement element, string callback, object argument)
    {
        return typeof(ThisAddIn).GetMethod((string)element.Attribute(callback)).Invoke(addin, new[] { argument });
    }

    static void Main()
    {
        ThisAddIn addin = new ThisAddIn();
        addin.OnConnection(new Microsoft.Office.Interop.Word.Application());
        XElement markup = XElement.Parse(addin.GetCustomUI("Microsoft.Word.Document"));
        Ribbon ribbon = new Ribbon();
        Call(addin, markup, "onLoad", ribbon);

        string file = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "AddinExample")).FullName + "\\Example.docx";
        File.WriteAllText(file, "Example");
        SiteOffice site = new SiteOffice { URL = "http://localhost", Name = "Example" };
        addin.mobjApplication.Open(file, new DocumentProperties { ID = "1", FileName = "Example.docx", LocalFileURL = file, objSite = site });

        XElement save = markup.Descendants().First(e => (string)e.Attribute("id") == "btnSaveandPublish");
        Control control = new Control { Id = "btnSaveandPublish" };
        Console.WriteLine("Ribbon buttons: " + string.Join(", ", markup.Descendants().Where(e => e.Attribute("onAction") != null).Select(e => (string)e.Attribute("label"))));
        Console.WriteLine("Save and Publish enabled for " + file + ": " + Call(addin, save, "getEnabled", control));
        ribbon.Refreshed = false;
        Call(addin, save, "onAction", control);
        // Once the save is handed on to the desktop program, the add-in has its ribbon drawn again.
        Console.WriteLine("Pressed Save and Publish: saved, handed on to the desktop program for upload: " + ribbon.Refreshed);
    }
}
