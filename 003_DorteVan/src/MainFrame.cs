/*
 * Restores the app's persisted state at startup and hands most runtime work to helper objects.
 * Chat history is read with BinaryFormatter and each message body is decrypted with TripleDES. The
 * dictionary caches are read with SharpSerializer. Other steps open per-session named pipes, build
 * the emoji table from a text file and copy user settings into fields and static constants. Many
 * methods only forward to mainFrameSync, mainFrame_Push_Socket, mainFrame_OfficePlugin,
 * mainFrame_NotificationIcon or updateUI_Login_Logout, and do nothing when that object is null.
 * Most steps catch and log every exception, so a failure keeps earlier state and does not stop the
 * caller.
 */
using DorteVan.Data;
using SeldaTra;
using Microsoft.Win32;
using Polenter.Serialization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Speech.Synthesis;
using System.Threading;
using System.Timers;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Timer = System.Timers.Timer;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for FenroDorSkeleton.xaml
    /// </summary>
    public partial class MainFrame : UserControl, INotifyPropertyChanged, IDisposable
    {
        #region configfilemethods
        /// <summary>
        /// Replaces the shared ConversationRepository.conversationList with the list read from the
        /// chat history file, then prepares each conversation in place. If the file is missing, the
        /// current list is kept. Because the list is assigned before the loop, an exception partway
        /// through leaves it assigned with the later message bodies still encrypted. The exception
        /// is only logged.
        /// </summary>
        public void loadChatHistoryFileconfig()
        {
            try
            {
                // The same path helper is called with true in InitLocalVariables; here false is
                // passed and only the returned path is used.
                String mstrConversationfile = SeldaTra.Helper.GetChatHistoryConfigFile(false);
                if (File.Exists(mstrConversationfile))
                {
                    using (Stream mFilestream = File.Open(mstrConversationfile, FileMode.Open))
                    {
                        // The file must hold a serialized List<ConversationData>; any other graph
                        // makes the cast throw, and the catch below logs it.
                        var filebinaryFormatter = new BinaryFormatter();
                        ConversationRepository.conversationList = (List<ConversationData>)filebinaryFormatter.Deserialize(mFilestream);
                        //Read decrypted file here
                        foreach (ConversationData cd in ConversationRepository.conversationList)
                        {
                            // Members are not restored from the file; every loaded conversation
                            // starts with an empty member list.
                            cd.members = new List<UserData>();
                            foreach (MessageData md in cd.messageList)
                            {
                                // The body is replaced in place using the key and IV from the
                                // helper, so after this loop the repository holds plain text.
                                md.body = SeldaTra.Crypto.TripleDESDecrypt(md.body, SeldaTra.Helper.GetCryptoKey(), SeldaTra.Helper.GetCryptoIV());
                                // The lookup dictionary is created on the first message only, so a
                                // conversation with no messages keeps whatever dictionary value
                                // was deserialized.
                                if (cd.messageListDictionary == null)
                                    cd.messageListDictionary = new Dictionary<string, string>();

                                // Maps message id to owning conversation id. A message with a null
                                // id is skipped, and for a repeated id the first conversation seen
                                // keeps the entry.
                                if (md != null && md.msgID != null && !cd.messageListDictionary.ContainsKey(md.msgID))
                                {
                                    cd.messageListDictionary.Add(md.msgID, cd.id);
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures go only to the log; callers get no signal and the repository keeps
                // whatever state it reached.
                SeldaTra.Helper.WriteToLogFile("loadChatHistoryFileconfig = " + ex.Message, SeldaTra.LoggingLevel.Error);
            }
        }
        
        /// <summary>
        /// Reads the whole history file again, separately from ConversationRepository. It returns
        /// the decrypted messages of the conversation whose id equals pconversation.id. The result
        /// is an empty list when the file is missing, no id matches, or any step throws, so the
        /// caller never receives null.
        /// </summary>
        public List<MessageData> loadChatHistoryFromFile(ConversationData pconversation)
        {
            List<MessageData> messageListCached = new List<MessageData>();
            try
            {
                String mstrConversationfile = SeldaTra.Helper.GetChatHistoryConfigFile(false);
                if (File.Exists(mstrConversationfile))
                {
                    using (Stream mFilestream = File.Open(mstrConversationfile, FileMode.Open))
                    {
                        var filebinaryFormatter = new BinaryFormatter();
                        List<ConversationData> lstConvCached = (List<ConversationData>)filebinaryFormatter.Deserialize(mFilestream);
                        //Read decrypted file here
                        foreach (ConversationData cd in lstConvCached)
                        {
                            // The first conversation with a matching id wins and the loop stops
                            // there; later duplicates are ignored.
                            if (cd.id == pconversation.id)
                            {
                                cd.members = new List<UserData>();
                                foreach (MessageData md in cd.messageList)
                                {
                                    md.body = SeldaTra.Crypto.TripleDESDecrypt(md.body, SeldaTra.Helper.GetCryptoKey(), SeldaTra.Helper.GetCryptoIV());
                                    if (cd.messageListDictionary == null)
                                        cd.messageListDictionary = new Dictionary<string, string>();

                                    if (md != null && md.msgID != null && !cd.messageListDictionary.ContainsKey(md.msgID))
                                    {
                                        cd.messageListDictionary.Add(md.msgID, cd.id);
                                    }
                                }
                                // The returned list is the one inside the freshly deserialized
                                // graph; the rest of that graph is dropped after this method.
                                messageListCached = cd.messageList;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The log text reuses the other loader's name, so entries from both methods look
                // alike in the log.
                SeldaTra.Helper.WriteToLogFile("loadChatHistoryFileconfig = " + ex.Message, SeldaTra.LoggingLevel.Error);
            }

            return messageListCached;
        }

        //imp:2.8.2
        public void loadChatIDFileCache()
        {
            try
            {
                // The true argument selects SharpSerializer's binary mode, so the file must have
                // been written in that mode too.
                SharpSerializer mSharpSerializer = new SharpSerializer(true);
                //Getthe converstion's unique chatid.
                String stuffFile = SeldaTra.Helper.GetConversationChatUniqueConfigFile(false);
                // With no file, FileUtilities.FenrodorUniqueChatID keeps its previous value.
                if (File.Exists(stuffFile))
                {
                    // The deserialized object must be a Dictionary<string, string>; any other type
                    // throws here and is handled in the catch.
                    FileUtilities.FenrodorUniqueChatID = (Dictionary<string, string>)mSharpSerializer.Deserialize(stuffFile);
                }
            }
            catch (Exception ex1)
            {
                // On failure the path helper is called again with true before logging, and the
                // static dictionary is left as it was.
                SeldaTra.Helper.GetConversationChatUniqueConfigFile(true);
                SeldaTra.Helper.WriteToLogFile("loadChatIDFileCache  " + ex1.Message + "::" + ex1.StackTrace, SeldaTra.LoggingLevel.Error);
            }

        }



        /// <summary>
        /// Loads FileUtilities.FenrodorShareChatImages_Cache with the same read-if-present pattern
        /// as loadChatIDFileCache: a missing file changes nothing, and an error calls the path
        /// helper with true and logs.
        /// </summary>
        public void loadChatShareImagesCache()
        {
            try
            {
                //Share the images without re-uploading them.
                SharpSerializer mSharpSerializer = new SharpSerializer(true);
                //Getthe converstion's unique chatid.
                String stuffFile = SeldaTra.Helper.GetDictionaryChatShareImageConfigFile(false);
                if (File.Exists(stuffFile))
                {
                    // This replaces the whole dictionary, so entries added in memory before this
                    // call are lost.
                    FileUtilities.FenrodorShareChatImages_Cache = (Dictionary<string, string>)mSharpSerializer.Deserialize(stuffFile);
                }
            }
            catch (Exception ex1)
            {
                SeldaTra.Helper.GetDictionaryChatShareImageConfigFile(true);
                SeldaTra.Helper.WriteToLogFile("loadChatShareImagesCache  " + ex1.Message + "::" + ex1.StackTrace, SeldaTra.LoggingLevel.Error);
            }
        }

        //imp:2.8.2
        public void loadImagesFileCache()
        {
            // Same pattern for FileUtilities.FenrodorImages_Cache: binary SharpSerializer read
            // when the file exists, path helper called with true and a log entry on error.
            try
            {
                SharpSerializer mSharpImageSerializer = new SharpSerializer(true);
                String stuffImageFile = SeldaTra.Helper.GetSitesDictionaryImageConfigFile(false);
                if (File.Exists(stuffImageFile))
                {
                    FileUtilities.FenrodorImages_Cache = (Dictionary<string, string>)mSharpImageSerializer.Deserialize(stuffImageFile);
                }

            }
            catch (Exception ex1)
            {
                SeldaTra.Helper.GetSitesDictionaryImageConfigFile(true);
                SeldaTra.Helper.WriteToLogFile("loadImagesFileCache  " + ex1.Message + "::" + ex1.StackTrace, SeldaTra.LoggingLevel.Error);
            }
        }
        #endregion configfilemethods

        /// <summary>
        /// set plugin value
        /// </summary>
        public void setOfficePluginValueAtStartup()
        {
            // This public version has no try/catch, so plugin exceptions reach the caller; the
            // private SetOfficePluginValueAtStartup below wraps it and logs.
            if (mainFrame_OfficePlugin != null)
            {
                mainFrame_OfficePlugin.SetOfficePluginValueAtStartup();
            }
        }


        #region DEFAULT_ZIRA_SETTING
        private void loadZiraAsDefaultVoice()
        {
        }
        #endregion DEFAULT_ZIRA_SETTING

        #region START_PIPELINE_SERVER
        /// <summary>
        /// Builds five pipe names and stores them in SeldaTra.Constants, then starts the pipe
        /// server and attaches the data and connection handlers. Every name ends with the current
        /// process's session id, so separate Windows sessions get separate pipes.
        /// </summary>
        private void StartPipeServer()
        {
            try
            {
                // Only the first two names carry the Windows named-pipe prefix; the other three
                // are bare names. For session id 2 this one becomes \\.\pipe\fenrodor9192pipe2.
                SeldaTra.Constants.FENRODORSERVERPIPE = "\\\\.\\pipe\\" + "fenrodor9192pipe" + System.Diagnostics.Process.GetCurrentProcess().SessionId;
                SeldaTra.Constants.FENRODORSERVERPIPEPLUGIN = "\\\\.\\pipe\\" + "fenrodorserverplugin9192pipe" + System.Diagnostics.Process.GetCurrentProcess().SessionId;
                SeldaTra.Constants.FENRODORSERVERPIPEPLUGIN_FROMPLUGIN = "fenrodorserverplugin9192pipe" + System.Diagnostics.Process.GetCurrentProcess().SessionId;           
                SeldaTra.Constants.FENRODORSERVERSYNCPIPE = "fenrodorsync9192pipe" + System.Diagnostics.Process.GetCurrentProcess().SessionId;
                SeldaTra.Constants.FENRODORSERVERPLUGINPIPE = "fenrodorplugin9192pipe" + System.Diagnostics.Process.GetCurrentProcess().SessionId;
                mainFrame_Push_Socket.StartPipeLineServer();
                // These events are static, so the handler is removed before it is added. Removing
                // a handler that is not attached does nothing, so repeated calls leave exactly one
                // subscription.
                PipeLineServer._pipeLineDataReceivedEvent -= mainFrame_Push_Socket.PipeLineServer__pipeLineDataReceivedEvent;
                PipeLineServer._pipeLineDataReceivedEvent += mainFrame_Push_Socket.PipeLineServer__pipeLineDataReceivedEvent;
               
                // Data from the plugin pipe server goes to the same handler as the main pipe
                // server.
                PipeLineServer_Plugin._pipeLineDataReceivedEvent -= mainFrame_Push_Socket.PipeLineServer__pipeLineDataReceivedEvent;
                PipeLineServer_Plugin._pipeLineDataReceivedEvent += mainFrame_Push_Socket.PipeLineServer__pipeLineDataReceivedEvent;

                PipeLineServer._pipeLineConnectionEvent -= mainFrame_Push_Socket.PipeLineServer__pipeLineConnection;
                PipeLineServer._pipeLineConnectionEvent += mainFrame_Push_Socket.PipeLineServer__pipeLineConnection;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("StartPipeServer.cs  :: " + ex.Message + ex.StackTrace, SeldaTra.LoggingLevel.Error);
            }

        }

        #endregion START_PIPELINE_SERVER



        #region SMILEY_LIST__SOUND_FILES
        /// <summary>
        /// Rebuilds Constants.EMOJITABLE from a map file. Each line has three '='-separated fields,
        /// in this order: black image, emoji name, colour image. For example, "a.png=smile=b.png"
        /// gives blackimage a.png, emojiname smile and colorimage b.png. A line with fewer than
        /// three fields throws; the loop then stops, and the rows added before it stay in the
        /// table.
        /// </summary>
        private void loadEmojis()
        {
            try
            {
                // Location is the assembly file path, so "/../" steps out of the file name into
                // its folder. For example, C:\app\x.dll/../Resources resolves to C:\app\Resources.
                smileyMapping = new List<string>(File.ReadAllLines(Assembly.GetExecutingAssembly().Location + "/../Resources/emoji_symbols_map.txt"));
                // The table is replaced before the columns are added, so any earlier emoji rows
                // are discarded.
                Constants.EMOJITABLE = new DataTable();
                Constants.EMOJITABLE = AddColumnsToDT("blackimage", Constants.EMOJITABLE);
                Constants.EMOJITABLE = AddColumnsToDT("emojiname", Constants.EMOJITABLE);
                Constants.EMOJITABLE = AddColumnsToDT("colorimage", Constants.EMOJITABLE);
                foreach (string line in smileyMapping)
                {
                    // Extra fields after the third '=' are ignored, so a name or image that
                    // contains '=' gets cut short.
                    string[] records = line.Split('=');
                    string emojiname = records[1];
                    string blackimage = records[0];
                    string colorimage = records[2];
                    DataRow dr;
                    dr = Constants.EMOJITABLE.NewRow();
                    dr["blackimage"] = blackimage.ToString();
                    dr["emojiname"] = emojiname.ToString();
                    dr["colorimage"] = colorimage.ToString();
                    Constants.EMOJITABLE.Rows.Add(dr);
                }

            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Mainframe.cs loadEmojis :: " + ex.Message + ex.StackTrace, SeldaTra.LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Adds a string column only if no column with that name exists, and returns the same table
        /// instance it was given. Reassigning the result, as loadEmojis does, is therefore equal to
        /// ignoring it. With the default "" argument, new rows get an empty string rather than
        /// DBNull in that column.
        /// </summary>
        public DataTable AddColumnsToDT(string clmName, DataTable pdtDatatable, string defaultvalue = "")
        {
            if (!pdtDatatable.Columns.Contains(clmName))
            {
                var column = new DataColumn(clmName);
                column.DataType = typeof(string);
                column.DefaultValue = defaultvalue;
                pdtDatatable.Columns.Add(column);
            }

            return pdtDatatable;
        }
        private void loadSmileyList() { }

        /// <summary>
        /// Each sound category is set up only when its setting in DocUserConfig.document is
        /// nonzero; zero leaves that category alone. An exception in one setter skips all the
        /// setters after it.
        /// </summary>
        private void loadSoundFiles()
        {
            try
            {
                if (DocUserConfig.document.soundPrivateChat != 0)
                {
                    setPrivateChatSoundFiles();
                }
                if (DocUserConfig.document.soundTeamChat != 0)
                {
                    setTeamChatSoundFiles();
                }
                if (DocUserConfig.document.soundFeedNotification != 0)
                {
                    setFeedNotificationSoundFiles();
                }
                if (DocUserConfig.document.soundPresenceNotification != 0)
                {
                    setPresenceNotificationSoundFiles();
                }
                if (DocUserConfig.document.Reminder_Sound != 0)
                {
                    setReminderNotificationSoundFiles();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Mainframe.cs loadSoundFiles :: " + ex.Message + ex.StackTrace, SeldaTra.LoggingLevel.Error);
            }
        }
        #endregion SMILEY_LIST__SOUND_FILES






        #region SYNC_METHODS
        private void CheckDiskSpace()
        {
            try
            {
                // Forwards to the sync helper only when it exists; exceptions from it are logged
                // here rather than passed on.
                if (mainFrameSync != null)
                {
                    mainFrameSync.CheckDiskSpace();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Mainframe CheckDiskSpace  :: " + ex.Message + ex.StackTrace, SeldaTra.LoggingLevel.Error);
            }

        }
        /// <summary>
        /// Passes the flag through unchanged to mainFrameSync.SetSyncTaskbarConfigure, guarded and
        /// logged like CheckDiskSpace.
        /// </summary>
        private void SetSyncTaskbarConfigure(bool blnpathExists)
        {
            try
            {
                if (mainFrameSync != null)
                {
                    mainFrameSync.SetSyncTaskbarConfigure(blnpathExists);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Mainframe SetSyncTaskbarConfigure  :: " + ex.Message + ex.StackTrace, SeldaTra.LoggingLevel.Error);
            }
        }
        #endregion SYNC_METHODS

        #region CHECKLOGIN_STATE
        private void CheckLogInState()
        {
            // There is no try/catch here, so exceptions from the login helper reach the caller.
            if (updateUI_Login_Logout != null)
            {
                updateUI_Login_Logout.CheckLogInState();
            }

        }
        #endregion CHECKLOGIN_STATE


        #region INIT_FUNCTIONS


        /// <summary>
        /// Starts the broadcast job with 30 and creates a repeating timer of 30000 ms (30 seconds).
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so timer_Elapsed runs off
        /// the UI thread.
        /// </summary>
        private void InitTimer()
        {
            try
            {
                startBroadCastTimerJob(30);
                timer = new System.Timers.Timer(30000);
                timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
                timer.Enabled = true;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Mainframe InitTimer  :: " + ex.Message + ex.StackTrace, SeldaTra.LoggingLevel.Error);
            }

        }
        private void InitMenuSettings()
        {
            try
            {
                // Nothing happens when launchFormOutlook is set: the startup setting is applied
                // and the menu is built only for the normal launch.
                if (!launchFormOutlook)
                {
                    SeldaTra.Helper.Startup(DocUserConfig.document.startApplicationOnWindowStart);
                    chatAddMenuBar.InitMenu();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Mainframe InitMenuSettings  :: " + ex.Message + ex.StackTrace, SeldaTra.LoggingLevel.Error);
            }

        }

        /// <summary>
        /// Copies the path, sort and view settings from DocUserConfig.document into fields. Only an
        /// empty string triggers a fallback; a null location is not equal to string.Empty, so it is
        /// copied through as null.
        /// </summary>
        private void InitFromDocUserConfig_DefaultPath_ChatSortOrder()
        {
            try
            {

                //default path for download and upload
                downloadDefaultPath = DocUserConfig.document.downloadLocation == string.Empty ? Constants.STR_DEFAULT_DOWNLOAD_LOCATION : DocUserConfig.document.downloadLocation;
                // When no upload location is set, the field holds a prompt text instead of a path.
                uploadDefaultPath = DocUserConfig.document.uploadLocation == string.Empty ? "Select location to upload:" : DocUserConfig.document.uploadLocation;
                // The default download folder is created even when downloadDefaultPath came from
                // the config.
                SeldaTra.Helper.createDefaultDownloadFolder();
                isSelectSaveLocationEnable = DocUserConfig.document.isSelectSaveLocationEnable;

                isshowCheckBoxInFileView = DocUserConfig.document.showCheckBoxInFileView;

                // download sort type and default download path
                sortOrder = DocUserConfig.document.sortOrder;
                sortType = DocUserConfig.document.sortType;

                //search sort settings
                SearchsortType = 1;
                // The search sort settings are always reset to 1 and 1 here; no stored value is
                // read for them.
                SearchsortOrder = 1;
            }
            catch (Exception ex)
            {

                SeldaTra.Helper.WriteToLogFile("Mainframe InitFromDocUserConfig_DefaultPath_ChatSortOrder  :: " + ex.Message + ex.StackTrace, SeldaTra.LoggingLevel.Error);
            }

        }

        private void InitFromDocUserConfig_Sound_Notification_Settings()
        {
            // This forwards only; the sound and notification fields are read inside
            // mainFrame_NotificationIcon.
            if (mainFrame_NotificationIcon != null)
            {
                mainFrame_NotificationIcon.InitFromDocUserConfig_Sound_Notification_Settings();
            }
        }

        /// <summary>
        /// Copies cookie, session and user details from CurrentSite into static constants. It does
        /// nothing when CurrentSite is null.
        /// </summary>
        private void InitFfromCurrentSite()
        {
            try
            {
                //get cookies for web call.
                if (CurrentSite != null)
                {
                    SeldaTra.Constants.COOKIE = CurrentSite.Cookies;
                    if (SeldaTra.Constants.COOKIE != string.Empty)
                    {
                        // The session id is the text between the first and second '='. For
                        // example, "sid=abc123" gives "abc123", and "sid=abc=x" gives "abc". A
                        // cookie with no '=' throws here; the user id and name below then stay
                        // unchanged and the error is logged. A null cookie also passes the empty
                        // check and throws on Split.
                        SeldaTra.Constants.SESSION_ID = SeldaTra.Constants.COOKIE.Split('=')[1];
                    }
                    SeldaTra.Constants.LOGGED_IN_USER_ID = CurrentSite.UserPrimaryID;
                    SeldaTra.Constants.LOGGED_IN_USER_NAME = CurrentSite.UserName;

                    // Runs only after the user id and name are stored, and only when no earlier
                    // line threw.
                    setProfileLableAsPerDomainSettings();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Mainframe InitFfromCurrentSite  :: " + ex.Message + ex.StackTrace, SeldaTra.LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Copies settings from DocUserConfig.document into fields. When no site is loaded, it also
        /// tries to rebuild CurrentSite from the saved account configuration.
        /// </summary>
        private void InitFromDocUserConfig()
        {
            try
            {
                // The four bandwidth values are taken from the config only as a group, keyed on
                // the download option being non-null. Otherwise the options default to "1" and
                // both limits to empty.
                if (DocUserConfig.document.syncdownloadbandwidthoption != null)
                {
                    syncDownloadBandwidthSelectedOption = DocUserConfig.document.syncdownloadbandwidthoption;
                    syncUploadBandwidthSelectedOption = DocUserConfig.document.syncuploadbandwidthoption;
                    syncDownloadLimitValue = DocUserConfig.document.syncdonwloadlimitvalue;
                    syncUploadLimitValue = DocUserConfig.document.syncuploadlimitvalue;
                }
                else
                {
                    syncDownloadBandwidthSelectedOption = "1";
                    syncUploadBandwidthSelectedOption = "1";
                    syncDownloadLimitValue = string.Empty;
                    syncUploadLimitValue = string.Empty;
                }

                // The two access tokens, the refresh token and the company name are copied as
                // stored, including null.
                Google_AccessToken = DocUserConfig.document.Google_AccessToken;
                Google_RefreshToken = DocUserConfig.document.Google_RefreshToken;
                Linkedin_AccessToken = DocUserConfig.document.Linkedin_AccessToken;
                Linkedin_CompanyName = DocUserConfig.document.Linkedin_CompanyName;

                var LoggedInUser = DocUserConfig.document.LoggedInUser;
                bool RemenberLoginDataFlag = DocUserConfig.document.RemenberLoginData;

                hyperRealTimeChat = DocUserConfig.document.hyperRealTimeChat;
                customStatusFlag = DocUserConfig.document.customStatusFlag;

                syncOpenFolder = DocUserConfig.document.SyncOpenedFiles;
                SyncTrayIconVisibility = DocUserConfig.document.SyncTrayIconVisibility;
                replaceAttachmentWithLink = DocUserConfig.document.DocumentLinkToOutlook;
                fetchOutlookContactsFlag = DocUserConfig.document.fetchOutlookContacts;

                // Overrides the stored choice: with MSOFFICE_VERSION 12, for example, contact
                // fetching is off even if the config enables it.
                if (SeldaTra.Constants.MSOFFICE_VERSION < 14)
                {
                    fetchOutlookContactsFlag = false;
                }

                // Runs only when no site is loaded yet. A site restored below is not checked again
                // in this call.
                if (CurrentSite == null)
                {
                    //user is LoggedOut.

                    if (!RemenberLoginDataFlag)
                    {
                        SeldaTra.Helper.GetAccountPublishingConfigFile(true);

                        if (loginUserControl != null)
                        {
                            loginUserControl.txtDomainURL.Text = "";
                            loginUserControl.txtLoginID.Text = "";
                            loginUserControl.txtPassword.Password = "";

                            CurrentSite = null;
                            DocUserConfig.document.LoggedInState = 0;
                        }
                    }

                    // Reads the saved account details. If they are present, CurrentSite and the
                    // premium flag are rebuilt from them. If they are absent, LoggedInState is set
                    // to 0.
                    SeldaTra.AccountConfiguration fenrodor_account_configuration = new SeldaTra.AccountConfiguration(false);
                    if (fenrodor_account_configuration != null)
                    {
                        SeldaTra.AccountDocument AccountDoc = fenrodor_account_configuration.GetDocumentDetails();
                        if (AccountDoc != null)
                        {
                            CurrentSite = GetSite(AccountDoc);
                            ISPremiumAccount = AccountDoc.ISPremiumAccount;
                        }
                        else
                        {
                            DocUserConfig.document.LoggedInState = 0; //do logout and show login page. refer this flag
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Mainframe InitFromDocUserConfig :: " + ex.Message + ex.StackTrace, SeldaTra.LoggingLevel.Error);
            }
        }
        private void ConfigureSync()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.ConfigureSync();
            }

        }

        private void InitLocalVariables()
        {
            try
            {
                // InitLocalVariables: calls the chat history path helper with true on every run,
                // then wires the child controls.
                domainID = DocUserConfig.document.domainID;

                #region CREATE_NEW_CONVERSATION_FILECONFIG
                SeldaTra.Helper.GetChatHistoryConfigFile(true);
                #endregion CREATE_NEW_CONVERSATION_FILECONFIG

                // When launchFormOutlook is true, no child control gets the back-reference and the
                // sync sort defaults are not set.
                if (!launchFormOutlook)
                {
                    // Each listed control gets its MainFrameControl set to this instance; add new
                    // child controls to this list if they need it.
                    loginUserControl.MainFrameControl = this;
                    headertabUserControl.MainFrameControl = this;
                    footerUserControl.MainFrameControl = this;
                    mainApplicationWindowObject.MainFrameControl = this;
                    notificationheaderControl.MainFrameControl = this;
                    chatAddMenuBar.MainFrameControl = this;
                    // The sync sort type and order always start at 1 here, whatever was stored
                    // before.
                    syncSortType = 1;
                    syncSortOrder = 1;
                    fileStatusBar.MainFrameControl = this;
                    uploadfileStatusBar.MainFrameControl = this;
                    deletefileStatusBar.MainFrameControl = this;
                    NotificationControl.MainFrameControl = this;
                    NotificationControlMessage.MainFrameControl = this;
                    downloadfileStatusBar.MainFrameControl = this;
                    deletefileStatusBar.MainFrameControl = this;
                    uploadNewVersionfileStatusBar.MainFrameControl = this;
                    chatColleaguesListControl.MainFrameControl = this;
                    inviteColleaguesListControl.MainFrameControl = this;
                    fileSyncControl.MainFrameControl = this;
                    FileSyncHeader.MainFrameControl = this;
                    FileSyncStatusActivity.MainFrameControl = this;
                    fileSyncFooterControl.MainFrameControl = this;
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Mainframe  InitLocalVariables :: " + ex.Message + ex.StackTrace, SeldaTra.LoggingLevel.Error);
            }
        }

        private void SetOfficePluginValueAtStartup()
        {
            try
            {
                // This private wrapper exists to log exceptions that the public
                // setOfficePluginValueAtStartup lets through. Only the stack trace is logged.
                setOfficePluginValueAtStartup();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SetOfficePluginValueAtStartup Ex_::" + ex.StackTrace, SeldaTra.LoggingLevel.Error);
            }
        }

        private void CheckFirstTimeValue()
        {
            try
            {
                // The flag is cleared and saved right away, so the first-time help text is shown
                // on one launch only. The tray icon is set up on that launch too.
                if (DocUserConfig.document.firstTime)
                {
                    showFirstTimeHelpText = true;
                    DocUserConfig.document.firstTime = false;
                    DocUserConfig.SaveUserDocumentConfig();
                    SeldaTra.Helper.WriteToLogFile("Mainframe_Loaded first time start----", SeldaTra.LoggingLevel.Error, null, false);
                    TrayManager.SetAppIconToSystemTray();
                }

            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Mainframe_Loaded.cs  CheckFirstTimeValue:: " + ex.Message + ex.StackTrace, SeldaTra.LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Fills static constants from hardware queries and from DocUserConfig.document, sets the
        /// mute menu text, loads the ignore list and may start auto-destruct.
        /// </summary>
        private void InitConstants()
        {
            try
            {


                SeldaTra.Constants.COMPUTER_HARD_DISK_ID = SeldaTra.Helper.getComputerHardDiskID();
                SeldaTra.Constants.COMPUTER_PROCESSOR_ID = SeldaTra.Helper.getComputerProcessorID();
                SeldaTra.Constants.COMPUTER_NAME = SeldaTra.Helper.getComputerName();
                // The sync machine id is the processor id, "::", then the disk id. For example, P1
                // and D1 give "P1::D1".
                SeldaTra.Constants.SYNC_COMPUTER_UNIQUE_ID = Constants.COMPUTER_PROCESSOR_ID + "::" + Constants.COMPUTER_HARD_DISK_ID;
                // Trailing backslashes are trimmed before the subfolder is added, so there is
                // exactly one separator. For example, "C:\data\" and "C:\data" both become
                // "C:\data\FenroDorSync\". USERFOLDERPATH keeps the untrimmed value.
                Constants.FENRODORSYNCFOLDERPATH = (DocUserConfig.document.syncDonwloadFolder.TrimEnd('\\'));
                Constants.FENRODORSYNCFOLDERPATH += "\\FenroDorSync\\";
                Constants.USERFOLDERPATH = DocUserConfig.document.syncDonwloadFolder;

                // The menu header shows the action the user can take next: when muted, it offers
                // to unmute. pauseVoiceNotificationFlag is kept in step with the header.
                if (DocUserConfig.document.MuteVoiceNotification)
                {
                    mainApplicationWindowObject.mnuPauseSound.Header = "Unmute voice notifcation";
                    pauseVoiceNotificationFlag = true;
                }
                else
                {
                    mainApplicationWindowObject.mnuPauseSound.Header = "Mute voice notifcation";
                    pauseVoiceNotificationFlag = false;
                }
                if (Constants.STR_IGNORE_ITEM_FILE != string.Empty && File.Exists(Constants.STR_IGNORE_ITEM_FILE))
                {
                    // Each line is appended with a trailing ';' onto the existing
                    // STR_IGNORE_ITEM_LIST. For example, lines "*.tmp" and "~$*" add "*.tmp;~$*;".
                    // Calling this again appends the same lines a second time.
                    foreach (var line in File.ReadAllLines(Constants.STR_IGNORE_ITEM_FILE))
                    {
                        Constants.STR_IGNORE_ITEM_LIST = Constants.STR_IGNORE_ITEM_LIST + line + ";";
                    }
                }

                // Auto-destruct starts only after every other constant is set, and only when the
                // account flag is on.
                if (DocUserConfig.document.IsAutoDestructAccount)
                {
                    StartAutoDestruct();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Mainframe_Loaded.cs InitConstants :: " + ex.Message + ex.StackTrace, SeldaTra.LoggingLevel.Error);
            }
        }

        #region Office FenroDor Window Handling
        private void Check_Outlook_OS_Settings()
        {
            // This forwards to the plugin helper only when it exists, with no logging of its own.
            if (mainFrame_OfficePlugin != null)
            {
                mainFrame_OfficePlugin.Check_Outlook_OS_Settings();
            }            
        }
        #endregion Office FenroDor Window Handling

        /// <summary>
        /// Renames the first line that contains "&lt;SecondaryPushUrl&gt;" in the account
        /// publishing file and rewrites the file. Each "SecondaryPushUrl" in that line becomes
        /// "psecondaryPushUrl". For example, "&lt;SecondaryPushUrl&gt;x&lt;/SecondaryPushUrl&gt;"
        /// becomes "&lt;psecondaryPushUrl&gt;x&lt;/psecondaryPushUrl&gt;". The new text no longer
        /// matches the case-sensitive search, so repeated calls leave the file unchanged.
        /// </summary>
        public void checkAndSetTheSecondaryPushURLParameter()
        {
            try
            {
                var filename = SeldaTra.Helper.GetAccountPublishingConfigFile(false);
                if (File.Exists(filename))
                {
                    List<string> lines = new List<string>(File.ReadAllLines(filename));
                    int index = lines.FindIndex(line => line.Contains("<SecondaryPushUrl>"));
                    if (index != -1)
                    {
                        lines[index] = lines[index].Replace("SecondaryPushUrl", "psecondaryPushUrl");
                        // The whole file is written back only when a line changed; a file without
                        // the tag is not touched.
                        File.WriteAllLines(filename, lines);
                    }
                   
                }

            }
            catch (Exception ex)
            {
                // Errors are logged at Warning level with the stack trace only.
                SeldaTra.Helper.WriteToLogFile("Ex_ checkAndSetTheSecondaryPushURLParameter ::" + ex.StackTrace, SeldaTra.LoggingLevel.Warning, null, false);
            }
        }
        #endregion


        #region CHAT_SOCKET
        public void FenroDorSocketConnected()
        {
            // This forwards socket connect and disconnect notices to the push-socket helper when
            // it exists.
            if (mainFrame_Push_Socket != null)
            {
                mainFrame_Push_Socket.FenroDorSocketConnected();
            }
        }

        public void FenroDorSocketDisconnected()
        {
            if (mainFrame_Push_Socket != null)
            {
                mainFrame_Push_Socket.FenroDorSocketDisconnected();
            }
        }
        #endregion CHAT_SOCKET

        #region SYNC_LIST   



        public void FenroDorSync_Folder_Parsing(string token)
        {
            if (mainFrameSync != null)
            {
                // The token is passed through unchanged; without a sync helper the call does
                // nothing.
                mainFrameSync.FenroDorSync_Folder_Parsing(token);
            }
        }
        #endregion Sync list

        #region Bandwidthoption
        /// <summary>
        /// Handles a one-shot timer. It stops the timer first, logs out through the footer's logout
        /// handler if the user is logged in, and then starts the upgrade when a downloaded build
        /// path is recorded.
        /// </summary>
        public void mobjClientUpgradeLogoutTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                SeldaTra.Helper.WriteToLogFile("Inside mobjClientUpgradeLogoutTimer_Tick----", SeldaTra.LoggingLevel.Warning, null, false);
                mobjClientUpgradeLogoutTimer.Stop();
                if (SeldaTra.Constants.loggedInState == 1)
                {
                    SeldaTra.Helper.WriteToLogFile("calling mnuLogout_Click() from mobjClientUpgradeLogoutTimer_Tick----", SeldaTra.LoggingLevel.Error, null, false);
                    // The click handler is called directly with null sender and arguments, so it
                    // must not depend on either.
                    footerUserControl.mnuLogout_Click(null, null);
                }
                // The upgrade step runs whether or not a logout happened above.
                if (DocUserConfig.document.buildPath_AlreadyDownloaded != string.Empty)
                {
                    StartUpgrade(DocUserConfig.document.buildPath_AlreadyDownloaded);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("MainFrame.cs mobjClientUpgradeLogoutTimer_Tick----Ex_"+ex.Message, SeldaTra.LoggingLevel.Error, null, false);

            }
        }
        /// <summary>
        /// This logs, then launches SeldaTra.Constants.UPGARDELOCATION through the explorer helper.
        /// It has no try/catch, so the tick handler above logs its failures.
        /// </summary>
        public void StartUpgrade(string file)
        {

            SeldaTra.Helper.WriteToLogFile("StartUpgrade----::");
            SeldaTra.Helper.startProcessUsingExplorer(SeldaTra.Constants.UPGARDELOCATION);
        }

        public void refreshAfterSyncOpration(bool isUnlinkSync = false)
        {
            // This forwards the unlink flag to the sync helper; it defaults to false.
            if (mainFrameSync != null)
            {
                mainFrameSync.refreshAfterSyncOpration(isUnlinkSync);
            }
        }
        #endregion Bandwidthoption

        #region NetworkUnavailable 
        /// <summary>
        /// This sets three labels to the same foreground colour, read from the CommonResourceBundle
        /// entry. It touches WPF elements directly, so it must run on the UI thread.
        /// </summary>
        public void refreshResourceBundleUI()
        {
            lblWaitProgressBar.Foreground = new SolidColorBrush(SeldaTra.Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            lblChatWaitProgressBar.Foreground = new SolidColorBrush(SeldaTra.Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            lblProgress.Foreground = new SolidColorBrush(SeldaTra.Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
        }
        #endregion NetworkUnavailable

        public void RemoveFromConfigFolder(string folderName)
        {
            // This forwards the folder name to the sync helper and does nothing when that helper
            // is absent.
            if (mainFrameSync != null)
            {
                mainFrameSync.RemoveFromConfigFolder(folderName);
            }
        }




        /// <summary>
        /// When it shows the network is unavailable alert and it is sccompanied
        /// by clearing chatCollDataTable.
        /// </summary>
        public void RemoverowsfromChatCollList()
        {
            // This empties the chat colleague DataTable while holding a Monitor lock on it. It
            // does nothing when the control or its table is null.
            if (chatColleaguesListControl != null)
            {
                if (chatColleaguesListControl.chatColleagueList != null)
                {
                    bool lockTaken = false;
                    // dtTemp records the exact table that was locked, so Exit below releases that
                    // same object even if the field is reassigned meanwhile.
                    System.Data.DataTable dtTemp = null;
                    try
                    {
                        // The ref lockTaken form of Enter sets the flag only once the lock is
                        // really held; the finally block relies on that to decide whether to call
                        // Exit.
                        System.Threading.Monitor.Enter(dtTemp = chatColleaguesListControl.chatColleagueList, ref lockTaken);
                        try
                        {

                            // Invoke runs the removal on the UI thread and blocks until it
                            // finishes, so the lock stays held for the whole removal. Exceptions
                            // thrown inside are re-raised here and logged by the inner catch.
                            this.Dispatcher.Invoke(new UpdateDelegate(() =>
                            {
                                // Select() with no filter returns every row as a separate array.
                                // Removing rows while iterating that array works, whereas removing
                                // from Rows during a foreach over Rows would throw.
                                DataRow[] drarray = chatColleaguesListControl.chatColleagueList.Select();

                                foreach (DataRow drT in drarray)
                                {
                                    chatColleaguesListControl.chatColleagueList.Rows.Remove(drT);
                                }



                            }));
                        }
                        catch (Exception ex)
                        {
                            SeldaTra.Helper.WriteToLogFile("showNetworkUnavailableGrid chatColleagueList.Rows.Remove Lock::" + ex.Message, SeldaTra.LoggingLevel.Error);
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                            System.Threading.Monitor.Exit(dtTemp);
                    }

                }
            }


        }
    }
}
