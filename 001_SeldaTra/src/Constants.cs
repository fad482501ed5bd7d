using System;
using System.IO;

namespace SeldaTra
{
    /// <summary>
    /// Names and paths shared by the parts. The desktop program sets the pipe names with its
    /// session id when it starts its pipe servers; the defaults are the base names.
    /// </summary>
    public class Constants
    {
        public static string FENRODORSERVERPIPE = "fenrodor9192pipe";
        public static string FENRODORSERVERPIPEPLUGIN = "fenrodorserverplugin9192pipe";
        public static string FENRODORSERVERPIPEPLUGIN_FROMPLUGIN = "fenrodorserverplugin9192pipe";
        public static string FENRODORSERVERSYNCPIPE = "fenrodorsync9192pipe";
        public static string FENRODORSERVERPLUGINPIPE = "fenrodorplugin9192pipe";

        public static string STR_DEFAULT_DOWNLOAD_LOCATION = Path.Combine(Helper.GetFenroDorDataPath(), "Downloads");
        public static string STR_LAUNCH_APPLICATION_PATH = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Office Chat.exe");
        public static string STR_FENRODOR_APPLICATION_PATH = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FenroDorSync.exe");
        public static string USERFOLDERPATH = Environment.ExpandEnvironmentVariables("%USERPROFILE%") + "\\";
        public static string FENRODORSYNCFOLDERPATH = USERFOLDERPATH + "Office Chat Sync";

        // The server the sign-up wizard creates domains and accounts on.
        public static string SIGNUP_URL_Selected = "https://ms.chatservice.example";
    }
}
