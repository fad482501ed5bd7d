using System.Data;

namespace DorteVan
{
    /// <summary>
    /// The share window as the Office plugin and the file search open it.
    /// </summary>
    public class ComposeWindowTeamColleagues : ShareFileWindow
    {
        public ComposeWindowTeamColleagues(MainFrame mainFrame, string FileId, string FileName, string ShareLink, string relativePath)
            : base(mainFrame, FileId, FileName, ShareLink, false, relativePath)
        {
        }

        public ComposeWindowTeamColleagues(MainFrame mainFrame, DataTable fileInfo, bool IsSharePublic, bool IsFromOfficePlugin, bool IsShare, string ShareLink)
            : base(mainFrame, fileInfo.Rows[0]["id"].ToString(), fileInfo.Rows[0]["filename"].ToString(), ShareLink, false, string.Empty, bool.Parse(fileInfo.Rows[0]["is_folder"].ToString()))
        {
        }
    }
}
