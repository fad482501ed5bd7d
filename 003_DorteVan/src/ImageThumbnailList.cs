using System;
using System.Windows.Controls;

namespace DorteVan
{
    /// <summary>
    /// One profile picture for ImageThumbnail to fetch: whose it is, its server URL, the image
    /// control (and the control holding it) to fill, and the local file or error it ends with.
    /// </summary>
    public class ImageThumbnailList
    {
        public string SenderUserId { get; set; }
        public string SenderUserProfileImageURL { get; set; }
        public string ImageFilePath { get; set; }
        public Image ImageControl { get; set; }
        public object userControl { get; set; }
        public Exception imageException { get; set; }
        public ProfileWindow profile { get; set; }
    }
}
