using System.Reflection;
using SeldaTra;
using Excel = Microsoft.Office.Interop.Excel;

namespace OfficeConnectUI.MSOffice
{
    /// <summary>
    /// Excel's side of OfficeApplication: one ExcelDocument for each workbook Excel has open through
    /// the add-in.
    /// </summary>
    public class ExcelApplication : OfficeApplication<Excel.Application, Excel.Workbook>
    {
        public ExcelApplication(Excel.Application pobjExcelApplication)
            : base(ApplicationType.Excel, pobjExcelApplication)
        {
        }

        protected override Excel.Workbook ActiveDocument
        {
            get { return mobjHostApplication.ActiveWorkbook; }
        }

        /// <summary>
        /// Opens the file in Excel; with properties it is a server workbook, without one a local file.
        /// </summary>
        public override void Open(string pstrFileURL, DocumentProperties pobjProperties, bool IsExcelReview = false)
        {
            object lobjMissing = Missing.Value;
            AddDocument(mobjHostApplication.Workbooks.Open(pstrFileURL, lobjMissing, lobjMissing, lobjMissing, lobjMissing, lobjMissing, lobjMissing, lobjMissing,
                lobjMissing, lobjMissing, lobjMissing, lobjMissing, lobjMissing, lobjMissing, lobjMissing), pobjProperties);
        }

        protected override void AddDocument(Excel.Workbook pobjDocument, DocumentProperties pobjProperties)
        {
            SetCurrentDocument(pobjDocument, new ExcelDocument(pobjDocument, pobjProperties != null, false, pobjDocument.FullName, pobjProperties, this));
        }
    }
}
