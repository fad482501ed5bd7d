using System;
using System.Collections.Generic;
using System.Data;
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
        // Shared state and texts of the desktop program.
        public enum LoggedInStatus { LoggedOut = 0 }
        public enum FenroDorState { LoggedOut = 0 }
        public static class LoggedState { public static int LOGGEDIN_OFFLINE = 2; }
        public enum SortType { NAME = 0, ONLINE_PRESENCE = 1, LEVEL_BADGE = 2 }
        public enum TeamSortType { NAME = 0, LAST_ACTIVITY = 1 }
        public enum chatType { SUGGESTED = 0, FRIEND = 1, CHATROOM = 2, LINKEDIN = 3, OUTLOOK = 4, OUTLOOK_SAME_GROUP = 5, OTHER_OUTLOOK_CONTACT = 6 }
        public enum chatPresenceType { ONLINE = 1, BUSY = 2, IDLE = 3, ONLINE_ON_MOBILE = 4, OFFLINE = 5, TEAM = 6, EXTERNALUSERSHAREDDOMAIN = 7, NETWORKCONTACT = 8, EXTERNALUSEROTHERDOMAIN = 9, EXTERNALUSER = 10 }

        public static int loggedInState = 0;
        public static LoggingLevel loggingLevel = LoggingLevel.Errors;
        public static string COOKIE = string.Empty;
        public static string SESSION_ID = string.Empty;
        public static string CURRENT_URL = string.Empty;
        public static string CURRENT_USERID = string.Empty;
        public static string CURRENT_PASSWORD = string.Empty;
        public static string CURRENT_USER_PRIMARY_ID = string.Empty;
        public static string CURRENT_DOMAIN_PLAN = string.Empty;
        public static bool CURRENT_ISPREMIUMACCOUNT = false;
        public static string LOGGED_IN_USER_ID = string.Empty;
        public static string LOGGED_IN_USER_NAME = string.Empty;
        public static int LOGIN_METHOD = 0;
        public static string LOGIN_METHOD_GOOGLE_API = "google_api";
        public static string LOGIN_ACCESS_ERROR = string.Empty;
        public static DateTime LAST_LOGIN_REQUEST_TIME = DateTime.MinValue;
        public static string LAST_MESSAGE_RECEIVE_TIME = string.Empty;
        public static bool ISACCOUNTSUSPENT = false;
        public static string ACCOUNTUPGRADEURL = string.Empty;
        public static string ACCOUNT_SUSPENDED_MESSAGE = "ACCOUNT_SUSPENDED";
        public static string ACCOUNT_DEACTIVATED_MESSAGE = "ACCOUNT_DEACTIVATED";
        public static string APPLICATION_VERSION = string.Empty;
        public static string OC_DEFAULT_DOMAINURL = "https://localhost";
        public static string AppPresence = "Online";
        public static string ApppPreviousPresence = string.Empty;
        public static bool InProcessPresence = false;
        public static string STR_CUSTOMSTATUS_TEXT = string.Empty;
        public static string ChatWindowPos = string.Empty;
        public static string SEARCH_TEXTBOX_STRING = string.Empty;
        public static bool refreshCurrentTab = false;
        public static bool SERVER_ACTION_RELOGIN_FLAG = false;
        public static string SERVER_ACTION_SOCKET_INTERVAL = string.Empty;
        public static string SupportEmail = "support@localhost";
        public static string BrandName_Support = "Office Chat";
        public static DataTable EMOJITABLE = new DataTable();
        public static Dictionary<string, string> MangoappsDateFormat = new Dictionary<string, string>();
        public static Dictionary<string, string> MangoappsTimeFormat = new Dictionary<string, string>();
        public static Dictionary<string, string> FenrodorDateFormat = MangoappsDateFormat;
        public static Dictionary<string, string> FenrodorTimeFormat = MangoappsTimeFormat;
        public static int MSOFFICE_VERSION = 0;
        public static int UPLOAD_PACKET_SIZE = 4096;
        public static int DOWNLOAD_PACKET_SIZE = 4096;
        public static string CRC = string.Empty;

        public static string COMPUTER_NAME = string.Empty;
        public static string COMPUTER_PROCESSOR_ID = string.Empty;
        public static string COMPUTER_HARD_DISK_ID = string.Empty;
        public static string SYNC_COMPUTER_UNIQUE_ID = string.Empty;

        public static string HEARTBEAT_MESSAGE_FORMAT = "<iq type=\"get\" from=\"{0}\" id=\"{1}\"><ping/></iq>";
        public static string AFTER_SOCKET_CONNECTED_PUSH = "<connected";
        public static string SOCKET_MSSUB001_PUSH = "<iq type=\"result\" id=\"mssub001\"";
        public static string SOCKET_MSSUB001_PUSH_TYPE2 = "<iq id=\"mssub001\" type=\"result\"";
        public static Queue<string> FenroDorSync_Events = new Queue<string>();
        public static Queue<string> FenroDorPlugin_Events = new Queue<string>();
        public static bool FenroDorSync_Socket_Connected = false;

        public static string FENRODOR_APPDATA_PATH = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        public static string MANGOAPPSSYNCFOLDERPATH = USERFOLDERPATH + "MangoAppsSync\\";
        public static string FENRODORSYNC_CONFIG_FOLDER_PATH = Path.Combine(FENRODOR_APPDATA_PATH, "FenroDorSync");
        public static string MANGOAPPSSYNC_CONFIG_FOLDER_PATH = Path.Combine(FENRODOR_APPDATA_PATH, "MangoAppsSync");
        public static string FAVOURATIE_PATH = USERFOLDERPATH + "Favorites";
        public static string STR_FENRODORSYNC_APPLICATION_PATH = STR_FENRODOR_APPLICATION_PATH;
        public static string STR_APPLICATION_ICON_PATH = STR_LAUNCH_APPLICATION_PATH;
        public static string STR_IGNORE_ITEM_FILE = string.Empty;
        public static string STR_IGNORE_ITEM_LIST = string.Empty;
        public static string STR_GETTING_STARTED_FILE_PATH = string.Empty;
        public static string STR_MAINFOLDER_ICON_PATH = string.Empty;
        public static string STR_DEFAULT_IMAGE_PATH = string.Empty;
        public static string STR_PATH_RESORCE_COMMAN = "pack://application:,,,/Resources/Common/";
        public static string STR_PATH_RESORCE_USERCONTROL = "pack://application:,,,/Resources/UserControl/";
        public static string UPGARDELOCATION = string.Empty;
        public static string UPGARDELOCATIONZIP = string.Empty;
        public static string CLEANUPLOCATION = string.Empty;
        public static string MAPREREGISTRY = string.Empty;
        public static bool IsInSyncMoveFolderProcess = false;

        public static DataTable FENRODORSYNC_ACTIVITY = new DataTable();
        public static string FENRODORSYNC_CURRENT_SYNCING_STATUS = string.Empty;
        public static string FENRODORSYNC_CURRENT_SYNCING_ERRORSTATUS = string.Empty;
        public static string FENRODORSYNC_PAUSED_STATUS = string.Empty;
        public static bool FENRODORSYNC_ISUPTODATE = false;
        public static string FENRODORSYNC_CURRENT_OPERATION = string.Empty;
        public static DateTime FENRODOR_STARTSYNC_TIME = new DateTime();
        public static List<string> FENRODORSYNC_CURRENTFILESYNCED_PATH = new List<string>();
        public static int FENRODORSYNC_CURRENTFILESYNCED_TOTALFILECOUNT = 0;
        public static int FENRODORSYNC_CURRENTFILESYNCED_CURRENTFILECOUNT = 0;
        public static decimal FENRODORSYNC_CURRENTFILESYNCED_TOTALFILESIZE = 0;
        public static decimal FENRODORSYNC_CURRENTFILESYNCED_CURRENTFILESIZE = 0;
        public static string FENRODORSYNC_CURRENTFILESYNCED_TOTALFILESIZE_TYPE = string.Empty;
        public static string FENRODORSYNC_CURRENTFILESYNCED_CURRENTFILESIZE_TYPE = string.Empty;
        public static string FENRODORSYNC_CURRENTFILESYNCED_REMAININGTIME = string.Empty;
        public static string FENRODORSYNC_CURRENTFILESYNCED_CURRENTTRANSMISSIONSPEED = string.Empty;
        public static string FENRODORSYNC_TXTCURRENTSYNCING_SINGLEFILE = string.Empty;
        public static string SUMMARYERRORSYNCSTRING = string.Empty;
        public static string NotificationIcon_ToolTip_Status = "Syncing {0}";
        public static string NotificationIcon_ToolTip_Status_rename = "{0} {1}";
        public static string NotificationIcon_ToolTip_Progress = "{0} {1} of {2}";

        public static string OFFICE_CHAT = "Office Chat";
        public static string STR_OFFICECHAT = "Office Chat";
        public static string STR_OK = "OK";
        public static string STR_ERROR = "Error";
        public static string GOTO_INTRANET = "Go to Intranet";
        public static string STRTEXT_SUPPORT = "Contact {0} Support";
        public static string LOGINBOX = "Please sign in to Box from the web to share files in chat.";
        public static string STR_UNEXPECTED_ERROR = "Unable to connect to the server. Please check your network connection and try again.";
        public static string STR_DEFAULT_UNEXPECTED_ERROR = "An unexpected error occurred. Please try again.";
        public static string UNEXPECTED_ERROR_MESSAGE = "An unexpected error occurred. Please try again.";
        public static string STR_REPORT_TO_SUPPORT_MSG = "Unable to open the report window. Please email the logs to support.";
        public static string STR_EMAILLOG_FAIL_MESSAGE = "Unable to send the logs by email. The file {0} was saved on your desktop; please send it to support.";
        public static string STR_ENTER_COLLEAGUE_NAME_TEAM_NAME = "Enter {0} or group name";
        public static string STR_TXTCOWORKER = "coworker";
        public static string STR_UNKNOWNUSER = "Unknown User";
        public static string STR_MESSAGEDELETE_R = "Messages are deleted once read";
        public static string STR_MESSAGEDELETE_TIME = "Messages are deleted after {0} {1}";
        public static string FENRODORSYNCFOLDERPATH = USERFOLDERPATH + "Office Chat Sync";

        // The server the sign-up wizard creates domains and accounts on.
        public static string SIGNUP_URL_Selected = "https://ms.chatservice.example";

        // Added for 003 sync summary (area D): id of the cloud root folder, upper case.
        public static string CLOUD_FOLDER_ID = "CLOUD";
    }
}
