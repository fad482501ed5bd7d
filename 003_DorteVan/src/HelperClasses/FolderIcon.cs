using System;
using System.IO;
using SeldaTra;

namespace DorteVan.HelperClasses
{
    /// <summary>
    /// Gives a folder its own icon and tooltip in File Explorer through its desktop.ini.
    /// </summary>
    public class FolderIcon
    {
        private readonly string mstrFolderPath;

        public FolderIcon(string pstrFolderPath)
        {
            mstrFolderPath = pstrFolderPath;
        }

        /// <summary>
        /// Explorer reads desktop.ini only in a read-only or system folder, and the file itself is
        /// hidden and system.
        /// </summary>
        public void CreateFolderIcon(string pstrIconPath, string pstrInfoTip)
        {
            try
            {
                if (!Directory.Exists(mstrFolderPath))
                    return;
                string lstrIniPath = Path.Combine(mstrFolderPath, "desktop.ini");
                if (File.Exists(lstrIniPath))
                    File.SetAttributes(lstrIniPath, FileAttributes.Normal);
                File.WriteAllText(lstrIniPath, "[.ShellClassInfo]\r\nIconResource=" + pstrIconPath + ",0\r\nIconFile=" + pstrIconPath + "\r\nIconIndex=0\r\nInfoTip=" + pstrInfoTip + "\r\n");
                File.SetAttributes(lstrIniPath, FileAttributes.Hidden | FileAttributes.System);
                DirectoryInfo folder = new DirectoryInfo(mstrFolderPath);
                folder.Attributes |= FileAttributes.ReadOnly;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FolderIcon CreateFolderIcon " + ex.Message, LoggingLevel.Error, null, false);
            }
        }
    }
}
