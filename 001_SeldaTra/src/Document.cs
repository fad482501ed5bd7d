/*
 * Holds every per-user setting as a public read/write property, so XmlSerializer can write the
 * object out and read it back. The parameterless constructor supplies the value each property
 * keeps when the file lacks it. Eleven string properties are changed in place by Encrypt and
 * restored by Decrypt: the proxy details, the upload and download locations, appTimeStarted, the
 * password rules and lastUserIDOfSync. Decrypt reads isAESEncrypted to choose between AES and a
 * TripleDES scheme, and leaves the flag true either way. GetPasswordBytes derives the AES key by
 * hashing a passphrase with SHA-256.
 */
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.Windows.Controls;
using System;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Windows;
using System.Windows.Markup;
using SeldaTra;
using System.Windows.Forms;
using Microsoft.Win32.TaskScheduler;


namespace SeldaTra
{
    /// <summary>
	/// This is a basic class which will hold all the data related to a
	/// particular Document.
	/// </summary>
    public class Document
    {

        /// <summary>
        /// XmlSerializer runs this constructor and then overwrites only the properties it finds in
        /// the file, so each value set here is what a partial file falls back to. Properties not
        /// assigned here keep the CLR default. CanCreateGroup, ReplaceAttachmentAsLink,
        /// AddAsNewVersion, bshowOutlookContact and SyncTrayIconVisibility start false.
        /// feeds_tab_orders, IsSpellCheckEnabled and IsDocumentModuleEnabled start null.
        /// </summary>
        public Document()
        {

            showTour                        = true;
            LibraryValidationRules          = false;
            DocumentLinkToOutlook           = false;
            PromptSaveAttachment            = false;
            // The three state settings store enum values as plain ints, so the XML holds only the
            // number. Readers must cast back to LoggingLevel, ApplicationState and UserState.
            LogLevel                        = (int) LoggingLevel.Errors;
            LoggedInState                   = (int) ApplicationState.NotLoggedIn;
            LoggedInUser                    = (int) UserState.None;
            notificationSound               = true;
            ChatSound                       = true;
            ChatTeamSound                   = true;
            PresenceSound                   = false;
            pvtchatpopup                    = true;
            teamchatpopup                   = true;
            presencepopup                   = false;
            notificationpopup               = true;
            startApplicationOnWindowStart   = true;
            showCheckBoxInFileView          = true;
            // Proxy choices are strings, not enums or flags. All five proxy values set here are
            // among the fields Encrypt rewrites, so the empty ones still pass through
            // AESCrypto.Encrypt, which has no empty check in front of it.
            isNoProxySelected               = "InternetProxy";
            proxyType                       = "HTTP";
            proxyServerURL                  = string.Empty;
            proxyServerPort                 = string.Empty;
            isProxyRequiresPassword         = false;
            proxyUserName                   = string.Empty;
            proxyUserPassword               = string.Empty;
            isInDockState                   = false;
            isEnableOutlook                 = false;
            isSelectSaveLocationEnable      = false;
            // Sort settings are plain ints with no range check here, so any number read from the
            // file is accepted as it stands.
            sortType                        = 2;
            sortOrder                       = 2;
            sortTypeTeam                    = 1;
            sortOrderTeam                   = 2;
            // downloadLocation and uploadLocation are also encrypted fields, so between Encrypt
            // and Decrypt they hold ciphertext, not paths.
            downloadLocation                = Constants.STR_DEFAULT_DOWNLOAD_LOCATION;
            uploadLocation                  = "Select location to upload:";
            firstTime                       = true;
            showColleaguesList              = true;
            showTeamList                    = true;
            showOfflineList                 = true;
            sortChatListType                = 1;
            domainID                        = string.Empty;
            chatSortOrder                   = 1;
            chatSortOrderTeam               = 1;
            lastMessageReceiveTime          = string.Empty;
            launchApplicationPath           = Constants.STR_LAUNCH_APPLICATION_PATH;
            fenroDorApplicationPath        = Constants.STR_FENRODOR_APPLICATION_PATH;
            RemenberLoginData               = true;
            fetchOutlookContacts            = false;
            firstTimefetchOutlookContacts   = true;
            isEnableOfficeplugin            = false;
            IsonlineSavemode                = true;
            hyperRealTimeChat               = false;
            buildPath_AlreadyDownloaded     = string.Empty;
            buildVersion_AlreadyDownloaded  = string.Empty;
            forceUpdate                     = false;
            timeLastOutlookFetch            = string.Empty;
            showAdhocList                   = true;
            // Bandwidth options and limits are kept as numeric strings ("1", "50", "10"). Callers
            // must parse them and cope with text that is not a number.
            syncdownloadbandwidthoption     = "1";
            syncuploadbandwidthoption       = "1";
            syncdonwloadlimitvalue          = "50";
            syncuploadlimitvalue            = "10";
            isFenroDorSyncEnabled          = false;
            syncDonwloadFolder              = Constants.USERFOLDERPATH;
            pause                           = false;
            // Stored as an int cast of SyncOpenedFilesSettings, like the state settings above.
            SyncOpenedFiles                 = (int)SyncOpenedFilesSettings.UploadOnly;
            // The window position is one string of two comma-separated numbers, starting at "0,0".
            // It is not split or validated here.
            MainWindowPos                   = "0,0";
            RemainDiskSpaceEnable           = true;
            // The disk-space limit is a string as well, so it needs parsing before any comparison.
            RemainDiskSpaceLimit            = "5";
            customStatusFlag                = true;
            DeleteConfirmationMessagePreference = false;
            appTimeStarted                  = string.Empty;
            MinPasswordLength               = string.Empty;
            PasswordComplexity              = string.Empty;
            ConfiguredFontSize              = 12;
            lastUserIDOfSync                = string.Empty;
            ChatScreenAutoOpenOnMessage     = true;
            SyncUniqueId                    = string.Empty;
            SyncFilterOnFolder              = "All Synced Folders";
            SyncFilterOnStatus              = "All";
            Linkedin_AccessToken            = string.Empty;
            Linkedin_CompanyName            = string.Empty;
            Google_AccessToken              = string.Empty;
            Google_RefreshToken             = string.Empty;
            bshowGoogleContact = false;
            bshowLinkedinContact = true;
            IsDisplayDomainURL              = true;
            // Starts false, so a Decrypt called before any Encrypt takes the TripleDES branch.
            // XmlSerializer also leaves it false when a file has no such element, which sends such
            // files down the same branch.
            isAESEncrypted                  = false;
            push_on_desktop                 = true;
            push_secondary_feed             = true;
            autoLockOfficeDocument          = true;
            enableCoAuthoring               = false;
            FirstTimeAllOfUs                = true;
            openFenroDorTab                = true;
            // The feed filter and the four sound choices hold Feeds_Tab and
            // SoundNotificationOption values as ints.
            lastFeedFilterSelected          = (int)Feeds_Tab.All_OF_US;
            soundFeedNotification           = (int)SoundNotificationOption.Default;
            soundPrivateChat                = (int)SoundNotificationOption.Default;
            soundTeamChat                   = (int)SoundNotificationOption.Default;
            soundPresenceNotification       = (int)SoundNotificationOption.Default;
            useAdvanceSocketToConnect       = false;
            SilentUpgrade                   = false;
            AutoUpgradeClient               = true;
            CRC                             = string.Empty;
            SpecialLogin                    = false;
            UpgratedFrom                    = "2.0.0";
            Inbox_Filter_Unread             = false;
            voicenotificationpopupForPinnedFeeds    = false;
            voicenotificationpopupForMentionsFeeds  = false;
            // The selected voice starts at -1, the volume at 50 and the rate at 1. These are ints
            // with no range enforced in this class.
            voicenotificationpopupSelectedVoice     = -1;
            voicenotificationpopupForAllFeeds       = false;
            voicenotificationpopupForPrivateMessage = false;
            voicenotificationpopupForPrivateChatMessage = false;
            voicenotificationpopupForTeamChatMessage = false;
            voicenotificationVolumeLevel = 50;
            voicenotificationRateLevel = 1;
            Reminder_Enable_Notification = false;
            Reminder_Enable_Sound = false;
            Reminder_Enable_Sync = false;
            Reminder_Sound = (int)SoundNotificationOption.Default;
            ShowRegistryEnrtyDialog = false;
            showVoiceNotificationConfirmation = false;
            IsAutoDestructAccount = false;
            AutoDestructDuration = "N";
            AutoDestructMessage_ChatScreen = false;
            Istrial = false;
            AllowUntrustNetwork = false;
            NotificationUnreadOnly = false;
            NewFeedSetting = "0";
            EnableGIF = false;
            TrialEndDate = string.Empty;
            NotificationMessage_Filter = "0";
            MuteVoiceNotification = false;
            Chat_Module_Enable = true;
            Message_Module_Enable = true;
            People_Module_Enable = true;
            Team_Module_Enable = true;
            File_Module_Enable = true;
            ShareAnUpdate_Module_Enable = true;
            NotificationToasterDntAutoHide = true;
            // Bubble colours are eight-digit hex strings in #AARRGGBB order, so the two digits
            // after # are the alpha channel. FF there means fully opaque.
            ConfiguredChatSendBubbleColor = "#FF8C64E8";
            ConfiguredChatReceiveBubbleColor = "#FFE8E8E8";
            ConfiguredChatSendBubbleForegroundColor = "#FFFFFFFF";
            ConfiguredChatReceiveForegroundBubbleColor = "#FF000000";
            UpgratedFrom = "2.0.0";
        }

        public bool Chat_Module_Enable { get; set; }
        public bool Message_Module_Enable { get; set; }
        public bool People_Module_Enable { get; set; }
        public bool Team_Module_Enable { get; set; }
        public bool File_Module_Enable { get; set; }
        public bool ShareAnUpdate_Module_Enable { get; set; }
        
        /// <summary>
        /// A plain string; no date format is enforced in this class.
        /// </summary>
        public string TrialEndDate { get; set; }
        public string NotificationMessage_Filter { get; set; }
        public bool EnableGIF { get; set; }
        public bool NotificationUnreadOnly { get; set; }
        public bool CanCreateGroup { get; set; }
        public bool AllowUntrustNetwork { get; set; }
        public string NewFeedSetting { get; set; }
        public bool Istrial { get; set; }
        public bool AutoDestructMessage_ChatScreen { get; set; }
        public string AutoDestructDuration { get; set; }
        public bool IsAutoDestructAccount { get; set; }
        public bool ShowRegistryEnrtyDialog { get; set; }
        public bool showVoiceNotificationConfirmation { get; set; }
        public bool MuteVoiceNotification { get; set; }

        public int Reminder_Sound { get; set; }
        public bool Reminder_Enable_Notification { get; set; }
        public bool Reminder_Enable_Sound { get; set; }
        public bool Reminder_Enable_Sync { get; set; }
        public bool Inbox_Filter_Unread { get; set; }
        public string UpgratedFrom { get; set; }
        public bool SpecialLogin { get; set; }
        public bool AutoUpgradeClient { get; set; }
        public bool SilentUpgrade { get; set; }
        public string CRC { get; set; }
        public string ConfiguredChatSendBubbleColor { get; set; }
        public string ConfiguredChatReceiveBubbleColor { get; set; }
        public string ConfiguredChatSendBubbleForegroundColor { get; set; }
        public string ConfiguredChatReceiveForegroundBubbleColor { get; set; }
        
        public bool showTour { get; set; }

        public string SyncFilterOnFolder { get; set; }
        public string SyncFilterOnStatus { get; set; }
        public int SyncOpenedFiles { get; set; }
        public bool ReplaceAttachmentAsLink { get; set; }
        public bool AddAsNewVersion { get; set; }
        public bool IsonlineSavemode { get; set; }

        public bool LibraryValidationRules { get; set; }
        public bool DocumentLinkToOutlook { get; set; }
        public bool PromptSaveAttachment { get; set; }
        /// <summary>
        /// One of the encrypted fields, so it is not a readable value while the object is in its
        /// encrypted state.
        /// </summary>
        public string appTimeStarted { get; set; }  

        public int                      LogLevel                       {get;   set;}
        public int                      LoggedInState                  {get;   set;}
        public int                      LoggedInUser                   {get;   set;}
        public bool                     notificationSound              {get;   set;}
        public bool                     ChatSound                      {get;   set;}
        public bool                     FirstTimeAllOfUs               {get;   set;}
        public bool                     ChatTeamSound                  {get;   set;}
        public bool                     PresenceSound                  {get;   set;}
        public bool                     notificationpopup              {get;   set;}
        public bool                     pvtchatpopup                   {get;   set;}
        public bool                     teamchatpopup                  {get;   set;}
        public bool                     presencepopup                  {get;   set;}
        public bool                     startApplicationOnWindowStart  {get;   set;}
		public bool                     showCheckBoxInFileView         {get;   set;}
        
                
        //Proxy related Settings
        public string                   isNoProxySelected              {get;   set;}
        public string                   proxyType                      {get;   set;}
        public string                   proxyServerURL                 {get;   set;}
        public string                   proxyServerPort                {get;   set;}


        //Download location
        public string                   downloadLocation               {get;   set;}
        public string                   uploadLocation                 {get;   set;}

        /// <summary>
        /// Nullable and never set by the constructor, so readers must handle null separately from
        /// false.
        /// </summary>
        public bool?                    IsSpellCheckEnabled            {get;   set;}
        public int                      ConfiguredFontSize             {get;   set;}
        public bool                     isProxyRequiresPassword        {get;   set;}
        public string                   proxyUserName                  {get;   set;}
        /// <summary>
        /// Encrypted along with proxyUserName. Decrypt passes both to the decryptor without an
        /// empty check.
        /// </summary>
        public string                   proxyUserPassword              {get;   set;}
        public bool                     isInDockState                  {get;   set;}

        //Document Link to Outlook
        public bool                     isEnableOutlook                {get;   set;}
        public bool                     isSelectSaveLocationEnable     {get; set;}

        //Sources-Sorting order
        public int                      sortType                       {get;   set;}
        public int                      sortOrder                      {get;   set;}

        //Teams-Sorting order
        public int                      sortTypeTeam                   {get;   set;}
        public int                      sortOrderTeam                  {get;   set;}

        //Common to all
        public bool                     firstTime                      {get;   set;}


        //Chat Sources
        public bool                     showColleaguesList             {get;   set;}
        public bool                     showTeamList                   {get;   set;}
        public bool                     showOfflineList                {get;   set;}

        public int                      sortChatListType               {get; set;}
        public string                   domainID                       {get;   set;}
        public int                      chatSortOrder                  {get;   set;}
        public int                      chatSortOrderTeam              {get;   set;}
        public string                   lastMessageReceiveTime         { get; set; }
        public string                   launchApplicationPath          { get; set; }
        public string                   fenroDorApplicationPath       { get; set; }
        public bool                     RemenberLoginData              { get; set; }
        public bool                     fetchOutlookContacts           { get; set; }
        public bool                     firstTimefetchOutlookContacts  { get; set; }
        public bool                     isEnableOfficeplugin           { get; set; }
        public bool                     hyperRealTimeChat              { get; set; }
        public string                   buildVersion_AlreadyDownloaded { get; set; }
        public string                   buildPath_AlreadyDownloaded    { get; set; }
        public bool                     forceUpdate                    { get; set; }

        public string                   timeLastOutlookFetch           { get; set; }
		public bool                     showAdhocList                  { get; set; }

        public bool                     bshowOutlookContact            { get; set; }
        public bool                     bshowGoogleContact             { get; set; }
        public bool                     bshowLinkedinContact           { get; set; }

        //Sync bandwidth
        public string                   syncdownloadbandwidthoption    {get;   set;}
        public string                   syncuploadbandwidthoption      {get;   set;}
        public string                   syncdonwloadlimitvalue         {get;   set;}
        public string                   syncuploadlimitvalue           {get;   set;}

        public bool                     isFenroDorSyncEnabled         {get;   set;}
        /// <summary>
        /// Nullable with no constructor default, so it stays null until assigned or read from the
        /// file.
        /// </summary>
        public bool? IsDocumentModuleEnabled                           {get;   set;}
        public string                   syncDonwloadFolder             {get;   set;}
        public bool                     pause                          { get; set; }

        //Window position
        public string                   MainWindowPos                  { get; set; }

        public bool                     RemainDiskSpaceEnable          { get; set; }
        public string                   RemainDiskSpaceLimit           { get; set; }
        public bool                     customStatusFlag               { get; set; }
        public bool                     DeleteConfirmationMessagePreference { get; set; }
        /// <summary>
        /// Both password rules are strings and encrypted fields. On the way back, Decrypt turns an
        /// empty stored value into string.Empty instead of decrypting it.
        /// </summary>
        public string                   MinPasswordLength              { get; set; }
        public string                   PasswordComplexity             { get; set; }

        /// <summary>
        /// Encrypted like the password rules, with the same empty-value handling in Decrypt.
        /// </summary>
        public string                   lastUserIDOfSync               { get; set; }
        
        //Sync tray icon visibility
        public bool                     SyncTrayIconVisibility         { get; set; }

        public bool                     ChatScreenAutoOpenOnMessage    { get; set; }
        public bool                     NotificationToasterDntAutoHide { get; set; }

        public string                   SyncUniqueId                   { get; set; }
        
        public string                   Linkedin_AccessToken           { get; set; }
        public string                   Linkedin_CompanyName           { get; set; }
        public string                   Google_AccessToken             { get; set; }
        public string                   Google_RefreshToken            { get; set; }
        public bool                     IsDisplayDomainURL             { get; set; }
 
        
        /// <summary>
        /// Serialized marker of the scheme the encrypted fields currently use; Decrypt branches on
        /// it.
        /// </summary>
        public bool                     isAESEncrypted                 { get; set; }
                
        //Push Notifications
        public bool                     push_on_desktop                { get; set; }
        public bool                     push_secondary_feed            { get; set; }
        public bool                     autoLockOfficeDocument         { get; set; }
        public bool                     enableCoAuthoring              { get; set; }

        public int                      lastFeedFilterSelected         { get; set; }
        /// <summary>
        /// Not set by the constructor, so it is null until assigned or read from the file.
        /// </summary>
        public string                   feeds_tab_orders               { get; set; }
        
        public bool                     openFenroDorTab               { get; set; }

        public int                      soundPrivateChat               { get; set; }
        public int                      soundTeamChat                  { get; set; }
        public int                      soundFeedNotification          { get; set; }
        public int                      soundPresenceNotification      { get; set; }

        public bool                     useAdvanceSocketToConnect      { get; set; }

        public int                      voicenotificationpopupSelectedVoice               { get; set; }
        public bool                     voicenotificationpopupForPrivateMessage           { get; set; }
        public bool                     voicenotificationpopupForAllFeeds                 { get; set; }
        public bool                     voicenotificationpopupForMentionsFeeds            { get; set; }
        public bool                     voicenotificationpopupForPinnedFeeds              { get; set; }
        public bool                     voicenotificationpopupForPrivateChatMessage       { get; set; }
        public bool                     voicenotificationpopupForTeamChatMessage          { get; set; }
        public int voicenotificationVolumeLevel { get; set; }
        public int voicenotificationRateLevel { get; set; }

        public void Encrypt()
        {
            // Derives the key once and rewrites each of the eleven fields in place. Calling
            // Encrypt twice with no Decrypt between would encrypt text that is already encrypted,
            // so calls must alternate with Decrypt.
            byte[] k                  = this.GetPasswordBytes();
            proxyType                   = AESCrypto.Encrypt(proxyType, k);
            proxyServerURL              = AESCrypto.Encrypt(proxyServerURL, k);
            proxyServerPort             = AESCrypto.Encrypt(proxyServerPort, k);
            proxyUserName               = AESCrypto.Encrypt(proxyUserName, k);
            proxyUserPassword           = AESCrypto.Encrypt(proxyUserPassword, k);
            uploadLocation              = AESCrypto.Encrypt(uploadLocation, k);
            downloadLocation            = AESCrypto.Encrypt(downloadLocation, k);
            appTimeStarted              = AESCrypto.Encrypt(appTimeStarted, k);
            MinPasswordLength           = AESCrypto.Encrypt(MinPasswordLength, k);
            PasswordComplexity          = AESCrypto.Encrypt(PasswordComplexity, k);
            lastUserIDOfSync            = AESCrypto.Encrypt(lastUserIDOfSync, k);
            // Marks the values as AES-encoded, so the Decrypt that follows takes the AES branch.
            isAESEncrypted              = true;
        }

        public void Decrypt()
        {
            // A false flag means the values are decoded as TripleDES, using the key and IV from
            // Helper. After each field is decrypted the flag is set true, so the next Encrypt and
            // Decrypt round uses AES. For example, a file read with the flag false is decoded
            // here, and anything the next Encrypt writes is AES-encoded.
            if (!isAESEncrypted)
            {
                proxyType = Crypto.TripleDESDecrypt(proxyType, Helper.GetCryptoKey(), Helper.GetCryptoIV());
                proxyServerURL = Crypto.TripleDESDecrypt(proxyServerURL, Helper.GetCryptoKey(), Helper.GetCryptoIV());
                proxyServerPort = Crypto.TripleDESDecrypt(proxyServerPort, Helper.GetCryptoKey(), Helper.GetCryptoIV());
                proxyUserName = Crypto.TripleDESDecrypt(proxyUserName, Helper.GetCryptoKey(), Helper.GetCryptoIV());
                proxyUserPassword = Crypto.TripleDESDecrypt(proxyUserPassword, Helper.GetCryptoKey(), Helper.GetCryptoIV());
                uploadLocation = Crypto.TripleDESDecrypt(uploadLocation, Helper.GetCryptoKey(), Helper.GetCryptoIV());
                downloadLocation = Crypto.TripleDESDecrypt(downloadLocation, Helper.GetCryptoKey(), Helper.GetCryptoIV());
                appTimeStarted = Crypto.TripleDESDecrypt(appTimeStarted, Helper.GetCryptoKey(), Helper.GetCryptoIV());
                // Only these last three fields are checked first. A null or empty value becomes
                // string.Empty instead of being handed to TripleDESDecrypt.
                MinPasswordLength = (!string.IsNullOrEmpty(MinPasswordLength)) ? Crypto.TripleDESDecrypt(MinPasswordLength, Helper.GetCryptoKey(), Helper.GetCryptoIV()) : string.Empty;
                PasswordComplexity = (!string.IsNullOrEmpty(PasswordComplexity)) ? Crypto.TripleDESDecrypt(PasswordComplexity, Helper.GetCryptoKey(), Helper.GetCryptoIV()) : string.Empty;
                lastUserIDOfSync = (!string.IsNullOrEmpty(lastUserIDOfSync)) ? Crypto.TripleDESDecrypt(lastUserIDOfSync, Helper.GetCryptoKey(), Helper.GetCryptoIV()) : string.Empty;
                isAESEncrypted = true;
            }
            else
            {
                // AES branch. It rebuilds the key the same way Encrypt does, so the values decode
                // correctly as long as the passphrase is unchanged between the two calls.
                byte[] k                  = this.GetPasswordBytes();
                proxyType                   = AESCrypto.Decrypt(proxyType, k);
                proxyServerURL              = AESCrypto.Decrypt(proxyServerURL, k);
                proxyServerPort             = AESCrypto.Decrypt(proxyServerPort, k);
                proxyUserName               = AESCrypto.Decrypt(proxyUserName, k);
                proxyUserPassword           = AESCrypto.Decrypt(proxyUserPassword, k);
                uploadLocation              = AESCrypto.Decrypt(uploadLocation, k);
                downloadLocation            = AESCrypto.Decrypt(downloadLocation, k);
                appTimeStarted              = AESCrypto.Decrypt(appTimeStarted, k);
                // The same three fields get the null-or-empty guard here as in the TripleDES
                // branch. The other eight are always passed to AESCrypto.Decrypt.
                MinPasswordLength           = (!string.IsNullOrEmpty(MinPasswordLength)) ? AESCrypto.Decrypt(MinPasswordLength, k) : string.Empty;
                PasswordComplexity          = (!string.IsNullOrEmpty(PasswordComplexity)) ? AESCrypto.Decrypt(PasswordComplexity, k) : string.Empty;
                lastUserIDOfSync            = (!string.IsNullOrEmpty(lastUserIDOfSync)) ? AESCrypto.Decrypt(lastUserIDOfSync, k) : string.Empty;
            }
        }
        /// <summary>
        /// Builds the key used by Encrypt and Decrypt. It collects the passphrase bytes and returns
        /// their SHA-256 digest, so the key length does not depend on the passphrase length. The
        /// method is marked unsafe because it walks an unmanaged buffer with raw pointers.
        /// </summary>
        private unsafe byte[] GetPasswordBytes()
        {
            byte[] ph = null;

            // The length check chooses what gets hashed: a fixed eight-byte array, or the ANSI
            // bytes of the passphrase.
            if ("<ENCRYPTION_PASSPHRASE>".Length == 0)
            {
                ph = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 };
            }
            else
            {
                System.Security.SecureString sstr = new System.Security.SecureString();
                sstr = Helper.convertToSecureString("<ENCRYPTION_PASSPHRASE>");
                // SecureStringToGlobalAllocAnsi returns a zero-terminated ANSI copy in unmanaged
                // memory. That is why the loop below scans for the 0 byte to find the end.
                IntPtr convPtr = Marshal.SecureStringToGlobalAllocAnsi(sstr);
                try
                {
                    Byte* pByte = (Byte*)convPtr.ToPointer();
                    Byte* pByteEnd = pByte;
                    while (*pByteEnd != 0) pByteEnd++;

                    // The length is the pointer difference. A 10-character ASCII passphrase stops
                    // the scan at offset 10 and gives 10 bytes. A character that converts to byte
                    // 0 would end the scan early and shorten the input.
                    int length = (int)(pByteEnd - pByte);

                    ph = new Byte[length];

                    for (Int32 i = 0; i < length; i++)
                    {
                        Byte b = pByte[i];
                        ph[i] = b;
                    }
                }
                finally
                {
                    // Zeroes and frees the unmanaged copy even if the copy loop throws.
                    Marshal.ZeroFreeGlobalAllocAnsi(convPtr);
                }
            }
            SHA256Managed hash = new SHA256Managed();
            // SHA-256 always yields 32 bytes, so the 10-byte example above still becomes a 32-byte
            // key.
            return hash.ComputeHash(ph);
        }
    }
}
