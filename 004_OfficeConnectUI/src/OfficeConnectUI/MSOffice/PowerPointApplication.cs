using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using SeldaTra;

namespace OfficeConnectUI.MSOffice
{
    /// <summary>
    /// PowerPoint's side of OfficeApplication: one PowerPointDocument for each presentation
    /// PowerPoint has open through the add-in.
    /// </summary>
    public class PowerPointApplication : OfficeApplication<PowerPoint.Application, PowerPoint.Presentation>
    {
        public PowerPointApplication(PowerPoint.Application pobjPowerPointApplication)
            : base(ApplicationType.PowerPoint, pobjPowerPointApplication)
        {
        }

        /// <summary>PowerPoint has no active presentation to give while none is open.</summary>
        protected override PowerPoint.Presentation ActiveDocument
        {
            get { return mobjHostApplication.Presentations.Count > 0 ? mobjHostApplication.ActivePresentation : null; }
        }

        /// <summary>
        /// Opens the file in PowerPoint; with properties it is a server presentation, without one a local file.
        /// </summary>
        public override void Open(string pstrFileURL, DocumentProperties pobjProperties, bool IsExcelReview = false)
        {
            AddDocument(mobjHostApplication.Presentations.Open(pstrFileURL), pobjProperties);
        }

        protected override void AddDocument(PowerPoint.Presentation pobjDocument, DocumentProperties pobjProperties)
        {
            SetCurrentDocument(pobjDocument, new PowerPointDocument(pobjDocument, pobjProperties != null, false, pobjDocument.FullName, pobjProperties, this));
        }
    }
}
