using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace SeldaTra
{
    /// <summary>
    /// The stored account of the signed-in user (one document), saved in the account config file
    /// with its secrets encrypted.
    /// </summary>
    public class AccountDocument
    {
        public string pstrName { get; set; }
        public string pstrURL { get; set; }
        public string pstrUserID { get; set; }
        public string pstrPassword { get; set; }
        public string pstrDomain { get; set; }
        public string pstrAuthenticationKey { get; set; }
        public int pintRank { get; set; }
        public bool pblnStatus { get; set; }
        public bool pblnisAD { get; set; }
        public bool pblnIsInviteSetting { get; set; }
        public bool pblnemployeeInvitFlag { get; set; }
        public bool pblnemployeeModeratorFlag { get; set; }
        public string pstrCookies { get; set; }
        public bool pblnisFenroDorite { get; set; }
        public string puserPhoto { get; set; }
        public string pUserName { get; set; }
        public string pUserPrimaryID { get; set; }
        public string pSessionID { get; set; }
        public string ppushURL { get; set; }
        public string EmailID { get; set; }
        public string userType { get; set; }
        public string domain_email_name { get; set; }
        public string domain_plan { get; set; }
        public string domainenable_sync { get; set; }
        public string has_default_photo { get; set; }
        public string userenable_sync { get; set; }
        public string psecondaryPushUrl { get; set; }
        public int lastSuccessPushURL { get; set; }
        public bool ISPremiumAccount { get; set; }
        public string pstrUsersDomainURLS { get; set; }
        public string domain_setting_delete_chat { get; set; }
        public string domain_setting_delete_team { get; set; }
        public bool domain_enable_messages { get; set; }
        public bool domain_enable_poll { get; set; }
        public bool domain_enable_question { get; set; }
        public bool enable_status_update { get; set; }
        public string profile_label_singular { get; set; }
        public string profile_label_plural { get; set; }
        public bool msg_settings { get; set; }
        public bool huddle_enabled { get; set; }
        public string storage_location { get; set; }
        public string user_logged_into_box { get; set; }
        public string user_date_format { get; set; }
        public string user_time_format { get; set; }
        public string DomainStarttrial { get; set; }
        public string DomainEndtrial { get; set; }

        [XmlIgnore]
        public bool pblnisRalvoLiaSite { get { return pblnisFenroDorite; } set { pblnisFenroDorite = value; } }

        internal void Crypt(Func<string, byte[], string> pobjCrypt)
        {
            byte[] key = new SHA256Managed().ComputeHash(Encoding.ASCII.GetBytes("<ENCRYPTION_PASSPHRASE>"));
            pstrPassword = pobjCrypt(pstrPassword, key);
            pstrCookies = pobjCrypt(pstrCookies, key);
            pSessionID = pobjCrypt(pSessionID, key);
            pstrAuthenticationKey = pobjCrypt(pstrAuthenticationKey, key);
        }
    }

    /// <summary>
    /// Reads and writes the stored account. Add replaces it with the values given, in the order of
    /// AccountDocument's fields.
    /// </summary>
    public class AccountConfiguration
    {
        /// <summary>pblnDelete removes the stored account first.</summary>
        public AccountConfiguration(bool pblnDelete = false)
        {
            Helper.GetAccountPublishingConfigFile(pblnDelete);
        }

        /// <summary>The stored account, null when there is none or it can't be read.</summary>
        public AccountDocument GetDocumentDetails()
        {
            try
            {
                string file = Helper.GetAccountPublishingConfigFile();
                AccountDocument document = File.Exists(file) ? Serializer.Read<AccountDocument>(file) : null;
                document?.Crypt(AESCrypto.Decrypt);
                return document;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("AccountConfiguration.GetDocumentDetails " + ex.Message, LoggingLevel.Errors);
                return null;
            }
        }

        public bool Add(string pstrName, string pstrURL, string pstrUserID, string pstrPassword, string pstrDomain, string pstrAuthenticationKey,
            int pintRank, bool pblnStatus, bool pblnisAD, bool pblnIsInviteSetting, bool pblnemployeeInvitFlag, bool pblnemployeeModeratorFlag,
            string pstrCookies, bool pblnisFenroDorite, string puserPhoto, string pUserName, string pUserPrimaryID, string pSessionID,
            string ppushURL, string EmailID, string userType, string domain_email_name, string domain_plan, string domainenable_sync,
            string has_default_photo, string userenable_sync, string psecondaryPushUrl, int lastSuccessPushURL, bool ISPremiumAccount,
            string pstrUsersDomainURLS, string domain_setting_delete_chat, string domain_setting_delete_team, bool domain_enable_messages,
            bool domain_enable_poll, bool domain_enable_question, bool enable_status_update, string profile_label_singular,
            string profile_label_plural, bool msg_settings, bool huddle_enabled, string storage_location, string user_logged_into_box,
            string user_date_format, string user_time_format, string DomainStarttrial, string DomainEndtrial)
        {
            AccountDocument document = new AccountDocument
            {
                pstrName = pstrName, pstrURL = pstrURL, pstrUserID = pstrUserID, pstrPassword = pstrPassword, pstrDomain = pstrDomain,
                pstrAuthenticationKey = pstrAuthenticationKey, pintRank = pintRank, pblnStatus = pblnStatus, pblnisAD = pblnisAD,
                pblnIsInviteSetting = pblnIsInviteSetting, pblnemployeeInvitFlag = pblnemployeeInvitFlag, pblnemployeeModeratorFlag = pblnemployeeModeratorFlag,
                pstrCookies = pstrCookies, pblnisFenroDorite = pblnisFenroDorite, puserPhoto = puserPhoto, pUserName = pUserName,
                pUserPrimaryID = pUserPrimaryID, pSessionID = pSessionID, ppushURL = ppushURL, EmailID = EmailID, userType = userType,
                domain_email_name = domain_email_name, domain_plan = domain_plan, domainenable_sync = domainenable_sync,
                has_default_photo = has_default_photo, userenable_sync = userenable_sync, psecondaryPushUrl = psecondaryPushUrl,
                lastSuccessPushURL = lastSuccessPushURL, ISPremiumAccount = ISPremiumAccount, pstrUsersDomainURLS = pstrUsersDomainURLS,
                domain_setting_delete_chat = domain_setting_delete_chat, domain_setting_delete_team = domain_setting_delete_team,
                domain_enable_messages = domain_enable_messages, domain_enable_poll = domain_enable_poll, domain_enable_question = domain_enable_question,
                enable_status_update = enable_status_update, profile_label_singular = profile_label_singular, profile_label_plural = profile_label_plural,
                msg_settings = msg_settings, huddle_enabled = huddle_enabled, storage_location = storage_location, user_logged_into_box = user_logged_into_box,
                user_date_format = user_date_format, user_time_format = user_time_format, DomainStarttrial = DomainStarttrial, DomainEndtrial = DomainEndtrial
            };
            document.Crypt(AESCrypto.Encrypt);
            return Serializer.Save(document, Helper.GetAccountPublishingConfigFile());
        }
    }
}
