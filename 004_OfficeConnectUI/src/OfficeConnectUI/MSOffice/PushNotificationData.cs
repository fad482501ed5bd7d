/*
 * Holds one push notification as public string fields: attachment, status, the user's ID, name and
 * photo, message text and file version number.
 */
using SeldaTra;
using Newtonsoft.Json;
using Microsoft.Office.Interop.PowerPoint;
using System.Windows.Forms;
using Microsoft.Office.Core;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography;
using System.Windows.Interop;

namespace OfficeConnectUI.MSOffice
{
    public class PushNotificationData
    {

        #region Variables
        public string attachmentID;
        public string status;
        public string userID;
        public string userName;
        public string message;
        public string photo;
        public string fileVersionNo;
        #endregion
        #region Constructor
        /// <summary>
        /// Sets every field to string.Empty, so a new instance has no null fields.
        /// </summary>
        public PushNotificationData()
        {

            attachmentID = string.Empty;
            message = string.Empty;
            photo = string.Empty;
            status = string.Empty;
            userID = string.Empty;
            userName = string.Empty;
            fileVersionNo = string.Empty;
        }
    }
    #endregion
}
