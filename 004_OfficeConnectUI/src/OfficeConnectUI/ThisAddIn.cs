using System.Threading;
using Microsoft.Office.Core;
using OfficeConnectUI.MSOffice;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Client.Tests")]

namespace OfficeConnectUI
{
    /// <summary>
    /// The add-in's start: Word calls OnConnection with its application when it loads the add-in,
    /// and Ribbon_Load with the ribbon when it shows the add-in's tab.
    /// </summary>
    public class ThisAddIn
    {
        public OfficeApplication mobjApplication;

        public void OnConnection(object Application)
        {
            mobjApplication = new WordApplication((Microsoft.Office.Interop.Word.Application)Application);
            mobjApplication.AddFirstDocument();
            new Thread(PipeLineServer.createPipeServer) { IsBackground = true }.Start();
        }

        public void Ribbon_Load(IRibbonUI ribbonUI)
        {
            mobjApplication.CurrentRibbon = ribbonUI;
        }
    }
}
