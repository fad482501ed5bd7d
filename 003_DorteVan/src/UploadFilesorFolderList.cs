namespace DorteVan
{
    /// <summary>
    /// A local file or folder to upload and the name of the folder it goes to.
    /// </summary>
    public class UploadFilesorFolderList
    {
        public string Uploadsrcfilepath { get; set; }
        public string DestiFoldername { get; set; }
    }
}
