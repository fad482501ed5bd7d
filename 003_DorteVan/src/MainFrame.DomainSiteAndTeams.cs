/*
 * Fetches a domain's configuration from the server and turns it into out values, module switches
 * on DocUserConfig.document and a trial date on the main window. It builds CurrentSite from a
 * stored account, loads teams into chattEAMMasterList and the header compose menus, and asks the
 * server for links on a background call whose reply goes to mainFrameSync. Shared state is
 * CurrentSite, chattEAMMasterList, DocUserConfig.document and the static Constants values.
 * GetSite(AccountDocument) must fill CurrentSite before GetTeams, GetMLinkFromServer or
 * InitializeSocketConnection run, since all three read CurrentSite. Most methods log exceptions
 * and return defaults rather than throw.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using DorteVan.WPFWindow;
using SeldaTra;
using Application = System.Windows.Application;
using Cursors = System.Windows.Input.Cursors;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using ListBox = System.Windows.Controls.ListBox;
using Point = System.Windows.Point;

namespace DorteVan {
    public partial class MainFrame : UserControl, INotifyPropertyChanged {
       /// <summary>
       /// Every out value gets a default before the try block, so on any failure the caller still
       /// gets usable values: false for the AD, preference, invitation, moderator and huddles
       /// flags, true for messages, poll, question and status update, and empty strings elsewhere.
       /// An exception part way through leaves the values assigned so far and the defaults for the
       /// rest.
       /// </summary>
       public void getDomainInformation(string pstrServerURL, out bool pstrisAdDomain, out bool pstrDomainPreferences, out bool pblnemployeeInvflag, out bool pblnemployeeModflag, out string pdomainID, out string pdomain_email_name, out string pdomain_plan, out string pdomainenable_sync, out string pdomain_app_type, out string pdomain_setting_delete_chat, out string pdomain_setting_delete_team, out bool pdomain_enable_messages, out bool pdomain_enable_poll, out bool pdomain_enable_question, out bool penable_status_update, out string pprofile_label_singular, out string pprofile_label_plural, out bool phuddlesEnable, out string pstorage_location, out string puser_logged_into_box, out string puser_date_format, out string puser_time_format, out string pDomainStarttrial, out string pDomainEndtrial)
       {
           string jsonResponse = string.Empty;
           // The connector is built from the site URL, and the configuration address passed to it
           // is that URL plus "/api/configuration.xml".
           FenroDorJsonConnector mac = new FenroDorJsonConnector(pstrServerURL);
           pstrisAdDomain = false;
           pstrDomainPreferences = false;
           pblnemployeeInvflag = false;
           pblnemployeeModflag = false;
           pdomainID = string.Empty;
           pdomain_plan = string.Empty;
           pdomainenable_sync = string.Empty;
           pdomain_email_name = string.Empty;
           pdomain_app_type = string.Empty;
           pdomain_setting_delete_chat = string.Empty;
           pdomain_setting_delete_team = string.Empty;
           pdomain_enable_messages = true;
           pdomain_enable_poll = true;
           pdomain_enable_question = true;
           penable_status_update = true;
           pprofile_label_singular = string.Empty;
           pprofile_label_plural = string.Empty;
           phuddlesEnable = false;
           pstorage_location = string.Empty;
           puser_logged_into_box = string.Empty;
           puser_date_format = string.Empty;
           puser_time_format = string.Empty;
           pDomainStarttrial= string.Empty;
           pDomainEndtrial = string.Empty;
           
           try
           {
               string response = string.Empty;
               string strisAdDomain = string.Empty;
               string strconfigdomainUserLinked = string.Empty;
               string strconfigdomainPreferences = string.Empty;
               string strconfigdomainID = string.Empty;
               string strconfigdomainSubscriptionPackage = string.Empty;
               string strconfigdomainEnableSync = string.Empty;
               string strconfigdomainAppType = string.Empty;
               string strconfigdomainEmailName = string.Empty;
               string strconfigdomainDeleteChatSetting = string.Empty;
               string strconfigdomainDeleteTeamSetting = string.Empty;
               string strconfigdomainEnableMessages = "true";
               string strconfigdomainEnablePoll = "true";
               string strconfigdomainEnableQuestion = "true";
               string strconfigenableStatusUpdate = "true";
               string strconfigProfileLabelSingular = string.Empty;
               string strconfigProfileLabelPlural = string.Empty;
               bool blnconfigHuddlesEnable = false;
               string strconfigStorageLocation = string.Empty;
               string strconfigAssignUserToBox = string.Empty;
               string sconfigUserDateFormat = string.Empty;
               string strconfigUserTimeFormat = string.Empty;
               string strconfigDomainStarttrial = string.Empty;
               string strconfigDomainEndtrial = string.Empty;
               // The connector returns the raw configuration text and fills the string outs. The
               // local "true" values above are replaced, because an out argument must always be
               // assigned by the method it is passed to.
               response = mac.getDomainInformation(pstrServerURL + "/api/configuration.xml",
                  out strisAdDomain, out strconfigdomainUserLinked, out strconfigdomainPreferences,
                  out strconfigdomainID, out strconfigdomainEmailName, out strconfigdomainSubscriptionPackage, out strconfigdomainEnableSync,
                  out strconfigdomainAppType, out strconfigdomainDeleteChatSetting, out strconfigdomainDeleteTeamSetting,
                  out strconfigdomainEnableMessages, out strconfigdomainEnablePoll, out strconfigdomainEnableQuestion, out strconfigenableStatusUpdate,
                  out strconfigProfileLabelSingular, out strconfigProfileLabelPlural, out blnconfigHuddlesEnable, out strconfigStorageLocation, out strconfigAssignUserToBox
                   ,out sconfigUserDateFormat, out strconfigUserTimeFormat, out strconfigDomainStarttrial, out strconfigDomainEndtrial);
               // The same response is parsed again as XML into a DataSet so that module columns
               // with no out value, such as enable_chat and enable_people, can be read by column
               // name.
               XmlTextReader reader = new XmlTextReader(new StringReader(response));
               reader.Read();
               DataSet set = new DataSet();
               set.ReadXml(reader, XmlReadMode.Auto);
               // Rows[0] is read without checking the row count; a domain table with no rows
               // throws here, and the catch block keeps every out value from this point on at its
               // default.
               if (set.Tables.Contains("domain") && set.Tables["domain"].Columns.Contains("enable_document_module"))
               {
                   // Only "Y" in any letter case turns the document module on; any other value,
                   // including an empty one, turns it off.
                   DocUserConfig.document.IsDocumentModuleEnabled = set.Tables["domain"].Rows[0]["enable_document_module"].ToString().ToUpper().Equals("Y");
               }
               checkJSONResponseAndSetNetworkUnavailableGrid();
               // Runs after the document flag above; CheckModuleEnable sets File_Module_Enable
               // from the same column with its own rule (off only for "N") and then refreshes the
               // header tabs.
               CheckModuleEnable(set);
               // "Y" in any case gives true; anything else, such as "N" or an empty string, gives
               // false.
               pstrisAdDomain = strisAdDomain.ToUpper() == "Y";
               pstrDomainPreferences = strconfigdomainPreferences.ToUpper() == "Y";
               // The user-linked code sets two flags: "A" gives invitation only, "M" gives both
               // invitation and moderator, and any other code gives neither. For example "m"
               // becomes "M", so both flags are true.
               if (strconfigdomainUserLinked.ToUpper() == "A" || strconfigdomainUserLinked.ToUpper() == "M")
               {
                   pblnemployeeInvflag = true;
               }
               else
               {
                   pblnemployeeInvflag = false;
               }
               if (strconfigdomainUserLinked.ToUpper() == "M")
               {
                   pblnemployeeModflag = true;
               }
               pdomain_setting_delete_chat = strconfigdomainDeleteChatSetting;
               pdomain_setting_delete_team = strconfigdomainDeleteTeamSetting;
               pdomain_email_name = strconfigdomainEmailName;
               pdomainID = strconfigdomainID;
               pdomain_plan = strconfigdomainSubscriptionPackage;
               pdomain_app_type = strconfigdomainAppType;
               phuddlesEnable = blnconfigHuddlesEnable; 
               pstorage_location = strconfigStorageLocation;
               puser_logged_into_box = strconfigAssignUserToBox;
               
               // The four switches start true and are turned off by different words. Messages and
               // questions go off only for "false" in any case; poll and status update go off only
               // for "n". So a poll value of "false" leaves polls on, and a messages value of "N"
               // leaves messages on.
               if (!String.IsNullOrEmpty(strconfigdomainEnableMessages) && strconfigdomainEnableMessages.ToLower() == "false")
               {
                   pdomain_enable_messages = false;
               }
               if (!String.IsNullOrEmpty(strconfigdomainEnablePoll) && strconfigdomainEnablePoll.ToLower() == "n")
               {
                   pdomain_enable_poll = false;
               }
               if (!String.IsNullOrEmpty(strconfigdomainEnableQuestion) && strconfigdomainEnableQuestion.ToLower() == "false")
               {
                   pdomain_enable_question = false;
               }
               if (!String.IsNullOrEmpty(strconfigenableStatusUpdate) && strconfigenableStatusUpdate.ToLower() == "n")
               {
                   penable_status_update = false;
               }
               pprofile_label_singular = strconfigProfileLabelSingular;
               pprofile_label_plural = strconfigProfileLabelPlural;
               puser_date_format = sconfigUserDateFormat;
               puser_time_format =strconfigUserTimeFormat;
               pDomainStarttrial = strconfigDomainStarttrial;
               pDomainEndtrial = strconfigDomainEndtrial;
               // The trial end date is stored in the shared config and shown on the main window
               // only when that window exists; the out value is set either way.
               if (mainApplicationWindowObject != null)
               {
                   DocUserConfig.document.TrialEndDate = strconfigDomainEndtrial;
                   mainApplicationWindowObject.SetTrialDate(strconfigDomainEndtrial);
               }
           }
           catch (Exception ex)
           {
               SeldaTra.Helper.WriteToLogFile("AddNewSite_EditSiteBasedonOpenAPI_" + ex.Message, LoggingLevel.Error);
           }
        }
        /// <summary>
        /// Sets each module switch on DocUserConfig.document from the first row of the "domain"
        /// table, then asks the header tab control to update which modules it shows. When the table
        /// is missing nothing is changed and the header is not refreshed.
        /// </summary>
        void CheckModuleEnable(DataSet ds)
        {
            try
            {
                if (ds.Tables.Contains("domain"))
                {
                    // Chat, messages and people are on unless their column exists and holds
                    // "false" in any case, so a missing column leaves the module on.
                    if (ds.Tables["domain"].Columns.Contains("enable_chat") && ds.Tables["domain"].Rows[0]["enable_chat"].ToString().ToUpper().Equals("FALSE"))
                    {
                        DocUserConfig.document.Chat_Module_Enable = false;
                    }
                    else
                    {
                        DocUserConfig.document.Chat_Module_Enable = true;
                    }
                    if (ds.Tables["domain"].Columns.Contains("enable_messages") && ds.Tables["domain"].Rows[0]["enable_messages"].ToString().ToUpper().Equals("FALSE"))
                    {
                        DocUserConfig.document.Message_Module_Enable = false;
                    }
                    else
                    {
                        DocUserConfig.document.Message_Module_Enable = true;
                    }
                    if (ds.Tables["domain"].Columns.Contains("enable_people") && ds.Tables["domain"].Rows[0]["enable_people"].ToString().ToUpper().Equals("FALSE"))
                    {
                        DocUserConfig.document.People_Module_Enable = false;
                    }
                    else
                    {
                        DocUserConfig.document.People_Module_Enable = true;
                    }
                    // The file module is off only when enable_document_module holds "N" in any
                    // case; a missing column or any other value leaves it on.
                    if (ds.Tables["domain"].Columns.Contains("enable_document_module") && ds.Tables["domain"].Rows[0]["enable_document_module"].ToString().ToUpper().Equals("N"))
                    {
                        DocUserConfig.document.File_Module_Enable = false;
                    }
                    else
                    {
                        DocUserConfig.document.File_Module_Enable = true;
                    }
                    if (ds.Tables["domain"].Columns.Contains("enable_document_module") && ds.Tables["domain"].Rows[0]["enable_document_module"].ToString().ToUpper().Equals("N"))
                    {
                        DocUserConfig.document.File_Module_Enable = false;
                    }
                    else
                    {
                        DocUserConfig.document.File_Module_Enable = true;
                    }
                    // Teams are turned off only when all four of the project, department, group
                    // and crm columns exist and every one holds "N". If one column is missing, or
                    // any one holds another value, teams stay on.
                    if (ds.Tables["domain"].Columns.Contains("enable_project_module") &&
                        ds.Tables["domain"].Columns.Contains("enable_department_module") &&
                        ds.Tables["domain"].Columns.Contains("enable_group_module") &&
                        ds.Tables["domain"].Columns.Contains("enable_crm_module") &&
                        ds.Tables["domain"].Rows[0]["enable_project_module"].ToString().ToUpper().Equals("N") &&
                        ds.Tables["domain"].Rows[0]["enable_department_module"].ToString().ToUpper().Equals("N") &&
                        ds.Tables["domain"].Rows[0]["enable_group_module"].ToString().ToUpper().Equals("N") &&
                        ds.Tables["domain"].Rows[0]["enable_crm_module"].ToString().ToUpper().Equals("N"))
                    {
                        DocUserConfig.document.Team_Module_Enable = false;
                    }
                    else
                    {
                        DocUserConfig.document.Team_Module_Enable = true;
                    }
                    // Called only after every flag above is set, so the header reads one
                    // consistent set of module switches.
                    headertabUserControl.CheckEnableModule();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("CheckModuleEnable" + ex.Message, LoggingLevel.Error);
            }
        }
        #region FUNCTIONS
        /// <summary>
        /// Returns the text after the last '@' in the current site's EmailID. It gives an empty
        /// string when there is no current site, the email is empty or it has no '@'. An email
        /// ending in '@' also gives an empty string, because Substring starts at the end of the
        /// text.
        /// </summary>
        public string getDomainNameFromSelectedSite()
        {
            string strEmailID = string.Empty;
            if (CurrentSite != null)
            {
                strEmailID = CurrentSite.EmailID;
            }
            string userName = string.Empty;
            if (strEmailID != string.Empty && strEmailID.Contains("@"))
            {
                userName = strEmailID.Substring(strEmailID.LastIndexOf("@") + 1);
            }
            return userName;
        }
        /// <summary>
        /// Looks up the photo for a chat colleague or group by id and conversation type in the
        /// colleague master list.
        /// </summary>
        public string GetImagePath(string from, string chattype)
        {
            // This default image is returned only when matching rows exist but all have an empty
            // chatphoto, or when the lookup throws.
            string strChatColleaguePhoto = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
            try
            {
                if (chatColleaguesListControl != null && chatColleaguesListControl.chatColleagueMasterList != null)
                {
                    // The filter is built by putting the id and type inside single quotes in a
                    // DataTable.Select expression, so a value that contains a quote breaks the
                    // expression and the catch returns the default image.
                    DataRow[] drr_find1 = chatColleaguesListControl.chatColleagueMasterList.Select("chatColleagueID='" + from + "' and chatconversation_type='" + chattype + "'");
                    if (drr_find1.Count() > 0)
                    {
                        // The first matching row with a non-empty photo wins; later matches are
                        // not looked at.
                        foreach (DataRow dr_find in drr_find1)
                        {
                            if (dr_find["chatphoto"].ToString() != string.Empty)
                            {
                                strChatColleaguePhoto = dr_find["chatphoto"].ToString();
                                return strChatColleaguePhoto;
                            }
                        }
                    }
                    else
                    {
                        // No matching row gives an empty string rather than the default image, so
                        // callers can tell "unknown colleague" apart from "known but without a
                        // photo".
                        return strChatColleaguePhoto = "";
                    }
                }
                else
                {
                    return strChatColleaguePhoto = "";
                }
            }
            catch (Exception ex)
            {
                return strChatColleaguePhoto;
            }
            return strChatColleaguePhoto;
        }
        /// <summary>
        /// Opens a document info window for a local path, turned into an escaped path relative to
        /// the sync folder.
        /// </summary>
        public void GetInfoLink(string relativePath)
        {
            // Checked on the path as given, before it is rewritten, so the flag is true when no
            // file exists at that local path (a folder or a missing file).
            bool rmlInfo = !File.Exists((relativePath));
            if (relativePath != "")
            {
                // Removes the sync folder prefix and switches to forward slashes. For example
                // "Docs\a b.txt" left after the prefix becomes "Docs/a b.txt".
                relativePath = relativePath.Replace(Constants.FENRODORSYNCFOLDERPATH, "");
                relativePath = relativePath.Replace('\\', '/');
            }
            // EscapeDataString also encodes '/', so "Docs/a b.txt" becomes "Docs%2Fa%20b.txt"; the
            // window receives this encoded form.
            relativePath = System.Uri.EscapeDataString(relativePath);
            WPFWindow.DocumentInfoWindow l = new WPFWindow.DocumentInfoWindow(this, "", relativePath, rmlInfo, "") { Topmost = true };
            l.Show();
        }
        /// <summary>
        /// Asks the sync component for its local drive sync space, and returns 0 when that
        /// component has not been created.
        /// </summary>
        public double GetFenroDorFileLocalDriveSyncSpace()
        {
            double fenrodorfileLocalDriveSyncSpace = 0;
            if (mainFrameSync != null)
            {
                fenrodorfileLocalDriveSyncSpace = mainFrameSync.GetFenroDorFileLocalDriveSyncSpace();
            }
            return fenrodorfileLocalDriveSyncSpace;
        }
        /// <summary>
        /// Prepares a link request and sends it on a background call; the result comes back later
        /// through OnGetMLinkResponse, not as a return value.
        /// </summary>
        public void GetMLink(string relativePath, bool openLink = false)
        {
            try
            {
                if (openLink == true)
                {
                    // For an existing file, the request is made for its containing folder: the
                    // path is cut at its last backslash.
                    if (File.Exists(relativePath))
                    {
                        relativePath = relativePath.Substring(0, relativePath.LastIndexOf("\\"));
                    }
                    if (relativePath != "")
                    {
                        relativePath = relativePath.Replace(Constants.FENRODORSYNCFOLDERPATH, "");
                        relativePath = relativePath.Replace('\\', '/');
                    }
                    relativePath = System.Uri.EscapeDataString(relativePath); 
                    // When openLink is true the server gets the escaped sync-relative folder as a
                    // "path=" query value, built the same way as in GetInfoLink.
                    relativePath = "path=" + relativePath;
                }
                else
                {
                    string mylink = string.Empty;
                    if (relativePath != "")
                    {
                        // When openLink is false the path is converted by Helper.GetRelativePath;
                        // an empty path is sent as an empty string.
                        mylink = Helper.GetRelativePath(relativePath);
                    }
                    relativePath = mylink;
                }
                // BeginInvoke on the delegate runs GetMLinkFromServer off the calling thread, so a
                // slow server does not block the UI. This catch only covers starting that call;
                // errors inside it are logged by GetMLinkFromServer itself.
                DoWorkOneArgDelegate worker = new DoWorkOneArgDelegate(GetMLinkFromServer);
                worker.BeginInvoke(relativePath, openLink, null, null);
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("GetMLink" + ex.Message, LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Event Invoked when get Mlink server call succesfully after GetMLink(string relativePath) called
        /// </summary>
        /// <param name="sender"></param>
        public void OnGetMLinkResponse(Object sender)
        {
            // The response is dropped when no sync component exists, because this class only
            // forwards it.
            if (mainFrameSync != null)
            {
                mainFrameSync.OnGetMLinkResponse(sender);
            }
        }
        /// <summary>
        /// Runs on the background call started by GetMLink. It uses a new connector for
        /// CurrentSite.URL and attaches the response handler before sending, so the reply raises
        /// OnGetMLinkResponse. A null CurrentSite throws here and the error is only logged.
        /// </summary>
        public void GetMLinkFromServer(string relativePath, bool openLink)
        {
            try
            {
                FenroDorJsonConnector fenroDorJsonConnector = new FenroDorJsonConnector(CurrentSite.URL);
                fenroDorJsonConnector.getMLinkResponseEvent += new FenroDorJsonConnector.NotifygetMLinkResponseEvent(OnGetMLinkResponse);
                fenroDorJsonConnector.getMLinkMultipleORSingle(relativePath, openLink, false);
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("GetMLinkFromServer" + ex.Message, LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Maps a presence word, in any case, to the numeric status string used elsewhere: ONLINE
        /// "3", OFFLINE "2", BUSY "4", IDLE "6". Any other word, such as "away", also gives "3".
        /// The input must not be null, since ToUpper is called on it first.
        /// </summary>
        public string GetPresence(string stringPresence)
        {
            stringPresence = stringPresence.ToUpper();
            string strPresenceStatus = string.Empty;
            switch (stringPresence)
            {
                case "ONLINE":
                    strPresenceStatus = "3";
                    break;
                case "OFFLINE":
                    strPresenceStatus = "2";
                    break;
                case "BUSY":
                    strPresenceStatus = "4";
                    break;
                case "IDLE":
                    strPresenceStatus = "6";
                    break;
                default:
                    strPresenceStatus = "3";
                    break;
            }
            return strPresenceStatus;
        }
        /// <summary>
        /// Replaces CurrentSite with a new, empty Site and returns it; any previous site values are
        /// lost.
        /// </summary>
        public SeldaTra.Site GetSite()
        {
            CurrentSite = new Site();
            return CurrentSite;
        }
        /// <summary>
        /// Builds a new CurrentSite from a stored account document, copies the login values into
        /// the static Constants, and returns the site. A null document returns null and leaves
        /// CurrentSite as it was.
        /// </summary>
        public SeldaTra.Site GetSite(SeldaTra.AccountDocument mobjAccDocument)
        {
            if (mobjAccDocument != null)
            {
                CurrentSite = new Site();
                CurrentSite.URL = mobjAccDocument.pstrURL;
                CurrentSite.AuthenticationKey = mobjAccDocument.pstrAuthenticationKey;
                CurrentSite.Cookies = mobjAccDocument.pstrCookies;
                CurrentSite.CurrentSiteNavigationPath = mobjAccDocument.pstrURL;
                CurrentSite.Domain = mobjAccDocument.pstrDomain;
                CurrentSite.isADDomain = mobjAccDocument.pblnisAD;
                CurrentSite.isblnemployeeInvitationFlag = mobjAccDocument.pblnemployeeInvitFlag;
                CurrentSite.isblnemployeeModeratorFlag = mobjAccDocument.pblnemployeeModeratorFlag;
                CurrentSite.isInviteSetting = mobjAccDocument.pblnIsInviteSetting;
                CurrentSite.isFenroDorite = mobjAccDocument.pblnisFenroDorite;
                CurrentSite.Name = mobjAccDocument.pstrName; 
                CurrentSite.Password = mobjAccDocument.pstrPassword;
                CurrentSite.pushURL = mobjAccDocument.ppushURL;
                // A missing secondary push URL is stored as an empty string, so the socket setup
                // later gets "" and not null.
                if (mobjAccDocument.psecondaryPushUrl != null)
                {
                    CurrentSite.secondaryPushUrl = mobjAccDocument.psecondaryPushUrl;
                }
                else
                {
                    CurrentSite.secondaryPushUrl = string.Empty;
                }
                CurrentSite.Rank = mobjAccDocument.pintRank; 
                CurrentSite.SessionID = mobjAccDocument.pSessionID;
                CurrentSite.Status = mobjAccDocument.pblnStatus;
                
                CurrentSite.UserID = mobjAccDocument.pstrUserID;
                
                CurrentSite.UserName = mobjAccDocument.pUserName;
                CurrentSite.UserPhoto = mobjAccDocument.puserPhoto;
                CurrentSite.UserPrimaryID = mobjAccDocument.pUserPrimaryID;

                CurrentSite.EmailID = mobjAccDocument.EmailID;
                CurrentSite.userType = mobjAccDocument.userType;
                CurrentSite.domain_email_name = mobjAccDocument.domain_email_name;
                CurrentSite.domain_setting_delete_chat = mobjAccDocument.domain_setting_delete_chat;
                CurrentSite.domain_setting_delete_team = mobjAccDocument.domain_setting_delete_team;
                CurrentSite.domain_plan = mobjAccDocument.domain_plan;
                CurrentSite.has_default_photo = mobjAccDocument.has_default_photo;
                CurrentSite.userenable_sync = mobjAccDocument.userenable_sync;
                CurrentSite.lastSuccessfullPort = mobjAccDocument.lastSuccessPushURL;
                CurrentSite.domain_enable_messages = mobjAccDocument.domain_enable_messages;
                CurrentSite.domain_enable_poll = mobjAccDocument.domain_enable_poll;
                CurrentSite.domain_enable_question = mobjAccDocument.domain_enable_question;
                CurrentSite.enable_status_update = mobjAccDocument.enable_status_update;
                CurrentSite.profile_label_singular = mobjAccDocument.profile_label_singular;
                CurrentSite.profile_label_plural = mobjAccDocument.profile_label_plural;
                CurrentSite.msg_settings = mobjAccDocument.msg_settings;
                // The security label comes from words in the plan name, in this order: enterprise,
                // then basic, then premium, in any case. A plan such as "premium enterprise" gets
                // "Very High" because enterprise is checked first. A plan with none of these words
                // keeps the Site's default label, and a null plan throws here.
                if (CurrentSite.domain_plan.ToUpper().Contains("enterprise".ToUpper()))
                {
                    CurrentSite.security_level = "Very High";
                }
                else if (CurrentSite.domain_plan.ToUpper().Contains("basic".ToUpper()))
                {
                    CurrentSite.security_level = "Standard";
                }
                else if (CurrentSite.domain_plan.ToUpper().Contains("premium".ToUpper()))
                {
                    CurrentSite.security_level = "High";
                }

                // These static values let code without a reference to CurrentSite read the active
                // login. They are set only after the site fields above are copied without error.
                Constants.CURRENT_URL = mobjAccDocument.pstrURL;
                Constants.CURRENT_USERID = mobjAccDocument.pstrUserID;
                Constants.CURRENT_PASSWORD = mobjAccDocument.pstrPassword;
                Constants.CURRENT_DOMAIN_PLAN = mobjAccDocument.domain_plan;
                Constants.CURRENT_ISPREMIUMACCOUNT = mobjAccDocument.ISPremiumAccount;
                Constants.CURRENT_USER_PRIMARY_ID = mobjAccDocument.pUserPrimaryID;
                CurrentSite.user_date_format = mobjAccDocument.user_date_format;
                CurrentSite.user_time_format = mobjAccDocument.user_time_format;
                return CurrentSite;
            }
            return null;
        }
        /// <summary>
        /// Get Team List
        /// </summary>
        /// <param name="SearchText"></param>
        /// <param name="ISSearchCall"></param>
        public void GetTeams(string SearchText = "", bool ISSearchCall = false)
        {
            FenroDorJsonConnector mobjJsonConectorForGetUserInfo = null;
            string StrUserInfoResult;
            DataTable dtV = null;
            DataRow dr = null; DataRow dr_2;
            try
            {
                mobjJsonConectorForGetUserInfo = null;
                mobjJsonConectorForGetUserInfo = new FenroDorJsonConnector(CurrentSite.URL);
                // Cleared at the start of each call so that a failure from an earlier call does
                // not remain; every failure path below sets it again.
                IsTeamSearchTeamFailed = false;
                string ItemAll_teams = mobjJsonConectorForGetUserInfo.getTeamALL(SearchText);
                DataTable dt_temp = new DataTable();
                // dt_temp gets the same list columns as the colleague list; it collects one small
                // row per team (id, type, remote image URL) for the thumbnail refresh.
                dt_temp = chatColleaguesListControl.InitializeDatatable_listview(dt_temp);
                if (ItemAll_teams != string.Empty)
                {
                    DataSet ds_all_team = mobjJsonConectorForGetUserInfo.GetDataSetFromJSON(ItemAll_teams);
                    if (ds_all_team.Tables["teams"] != null)
                    {
                        DataTable dt_all_teams = ds_all_team.Tables["teams"];
                        // Teams with can_post = 'N' are removed first. Select returns an array, so
                        // rows can be removed while looping over it without changing the
                        // collection being enumerated.
                        DataRow[] _dr = dt_all_teams.Select("can_post = 'N'");
                        foreach (DataRow chkDr in _dr)
                        {
                            dt_all_teams.Rows.Remove(chkDr);
                        }
                        // The master list is emptied before rebuilding, so a search call replaces
                        // the whole list with only the matching teams.
                        chattEAMMasterList.Rows.Clear();
                        for (int i = 0; i < dt_all_teams.Rows.Count; i++)
                        {
                            // A logout during the loop stops the rebuild, leaving only the teams
                            // added so far; the events and thumbnail refresh after the loop still
                            // run.
                            if (Constants.loggedInState == (int)Constants.FenroDorState.LoggedOut)
                            {
                                if (chattEAMMasterList != null)
                                {
                                    break;
                                }
                            }
                            string id = dt_all_teams.Rows[i]["id"].ToString();
                            DataRow[] eamNwCntxtDr = chattEAMMasterList.Select("chatColleagueID='" + id + "' and chatconversation_type='groupchat'");
                            // Because the list was cleared above, this only skips a team whose id
                            // appears more than once in the same response; the first occurrence is
                            // kept.
                            if (eamNwCntxtDr.Length == 0)
                            {
                                dr = chattEAMMasterList.NewRow();
                                dr_2 = dt_temp.NewRow();
                                dr["chatconversation_id"] = id;
                                dr["creator_id"] = dt_all_teams.Rows[i]["creator_id"].ToString();
                                dr["chatconversation_type"] = "groupchat";
                                dr["chatColleagueID"] = dt_all_teams.Rows[i]["id"];
                                dr["conv_sub_type"] = dt_all_teams.Rows[i]["conv_sub_type"];
                                dr_2["chatColleagueID"] = dt_all_teams.Rows[i]["id"];
                                dr_2["chatconversation_type"] = "groupchat";
                                dr["NetworkContactsType"] = (int)NetworkContactsType.All;
                                string chatDisplayText = string.Empty;
                                string strBackupName = string.Empty;
                                if (dt_all_teams.Rows[i]["name"] != null)
                                {
                                    chatDisplayText = SeldaTra.Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(dt_all_teams.Rows[i]["name"])));
                                    dr["chatScreenname"] = chatDisplayText;
                                }
                                chatColleaguesListControl.setImageOrProfilePlaceHolderRow(dt_all_teams, dr, i, chatDisplayText, "groupchat");
                                // The master row always shows the built-in group image at first;
                                // the remote image URL is kept in chatWebURL and passed on in dr_2
                                // for the thumbnail thread.
                                dr["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultgroup.png";
                                dr_2["chatPhoto"] = dt_all_teams.Rows[i]["image_url"];
                                dr["chatWebURL"] = dt_all_teams.Rows[i]["image_url"];
                                
                                chatColleaguesListControl.setGroupPresenceIconVisibility(dr);
                                if (dt_all_teams.Columns.Contains("has_guest_users"))
                                {
                                    dr["has_guest_users"] = dt_all_teams.Rows[i]["has_guest_users"];

                                }
                                else
                                {
                                    // Responses without a has_guest_users column get the string
                                    // "false" so the column is never left empty.
                                    dr["has_guest_users"] = "false";
                                }
                                // The add is locked on the table itself, so it is coordinated only
                                // with other code that locks the same object. If the add fails,
                                // the error is logged and the team is missing from the master
                                // list, but its row is still added to dt_temp.
                                lock (chattEAMMasterList)
                                {
                                    try
                                    {
                                        chattEAMMasterList.Rows.Add(dr);
                                    }
                                    catch (Exception lockEx)
                                    {
                                        SeldaTra.Helper.WriteToLogFile("GetTeams chattEAMMasterList.Rows.Add Lock::" + lockEx.Message, LoggingLevel.Error);
                                    }
                                }
                                dt_temp.Rows.Add(dr_2);
                            }
                        }
                       
                        {
                            // Only full loads notify ALLTeamCompleted listeners and rebuild the compose menus.
                            // Search calls only change the list and thumbnails.
                            if (!ISSearchCall)
                            {
                                if (ALLTeamCompleted != null)
                                {
                                    ALLTeamCompleted.Invoke(this, null);
                                }
                                addTeamToHeaderMenu(); 
                            }
                            // An empty list after filtering, such as a search with no matches or a
                            // user who can post to no team, counts as a failed search.
                            if (chattEAMMasterList.Rows.Count == 0)
                            {
                                IsTeamSearchTeamFailed = true;
                            }
                            // Runs for both full loads and searches, with only the teams added in
                            // this call.
                            StartRefreshImageThumbnail_TeamsThread(dt_temp , ISSearchCall);
                        }
                    }
                    else if (ds_all_team.Tables["teams"] == null)
                    {
                        IsTeamSearchTeamFailed = true;
                    }
                }
                else
                {
                    IsTeamSearchTeamFailed = true;
                }
            }
            catch (Exception ex)
            {
                // Any exception, for example a null CurrentSite or a missing column in a team row,
                // marks the search as failed and leaves the master list as far as it was rebuilt.
                IsTeamSearchTeamFailed = true;
                SeldaTra.Helper.WriteToLogFile("Mainframe.cs GetTeams --Exception: " + ex.Message, LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Rebuilds the update-team, ask-question and create-poll menus in the header from
        /// chattEAMMasterList, with one item per team in each menu.
        /// </summary>
        public void addTeamToHeaderMenu()
        {

            // The work is queued on the control's dispatcher because WPF menu items must be
            // created and changed on the UI thread. The method returns before the menus are
            // rebuilt, and it reads the master list as it is when the queued work runs.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    headertabUserControl.mnuUpdateTeam.Items.Clear();
                    headertabUserControl.mnuAskQuestionToTeam.Items.Clear();
                    headertabUserControl.mnuCreatePollInTeam.Items.Clear();
                    //To Sort all team name in alphabetical ordering
                    DataRow[] drTeamNewOrder = chattEAMMasterList.Select("", "chatScreenname ASC");
                    //for Compose window team item
                    if (drTeamNewOrder != null && drTeamNewOrder.Length > 0)
                    {
                        for (int i = 0; i < drTeamNewOrder.Length; i++)
                        {
                            System.Windows.Controls.MenuItem mnu = new System.Windows.Controls.MenuItem();
                            System.Windows.Controls.MenuItem mnu1 = new System.Windows.Controls.MenuItem();
                            System.Windows.Controls.MenuItem mnu2 = new System.Windows.Controls.MenuItem();
                            string val = drTeamNewOrder[i]["chatScreenname"].ToString();
                            string val1 = drTeamNewOrder[i]["chatColleagueID"].ToString();
                            mnu.Header = val;
                            mnu.ToolTip = val;
                            BitmapImage bmpimg = null;
                            try
                            {
                                // One bitmap per team is shared by its three menu items; if
                                // loading the row's photo throws, the built-in group image is
                                // used.
                                bmpimg = Helper.GetBitmapImage(drTeamNewOrder[i]["chatPhoto"].ToString(), System.UriKind.RelativeOrAbsolute);
                            }
                            catch (Exception ex)
                            {
                                bmpimg = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultgroup.png", System.UriKind.RelativeOrAbsolute);
                            }
                            mnu.Icon = new System.Windows.Controls.Image
                            {
                                Source = bmpimg,
                                Width = 30,
                                Height = 30,
                                Stretch = System.Windows.Media.Stretch.UniformToFill
                            };
                            // The first item gets the top style and the last the bottom style,
                            // with middle items in between. With only one team, i is 0, so it gets
                            // the top style.
                            if (i == 0)
                            {
                                mnu.Style = (Style)this.FindResource("SimpleTopMenuItem");
                            }
                            else if (i == (drTeamNewOrder.Length - 1))
                            {
                                mnu.Style = (Style)this.FindResource("SimpleBottomMenuItem");
                            }
                            else
                            {
                                mnu.Style = (Style)this.FindResource("SimpleMenuItem");
                            }
                            mnu.Click += new RoutedEventHandler(teamMenuitem_Click);
                            // The tag holds the team id, then '#', then a menu constant;
                            // teamMenuitem_Click splits it on '#' to tell the three menus apart.
                            mnu.Tag = val1 + "#" + "MNUUPDATETEAM";
                            headertabUserControl.mnuUpdateTeam.Items.Add(mnu);

                            mnu1.Header = val;
                            mnu1.ToolTip = val;
                            mnu1.Icon = new System.Windows.Controls.Image
                            {
                                Source = bmpimg,
                                Width = 30,
                                Height = 30,
                                Stretch = System.Windows.Media.Stretch.UniformToFill
                            };
                            if (i == 0)
                            {
                                mnu1.Style = (Style)this.FindResource("SimpleTopMenuItem");
                            }
                            else if (i == (drTeamNewOrder.Length - 1))
                            {
                                mnu1.Style = (Style)this.FindResource("SimpleBottomMenuItem");
                            }
                            else
                            {
                                mnu1.Style = (Style)this.FindResource("SimpleMenuItem");
                            }
                            mnu1.Click += new RoutedEventHandler(teamMenuitem_Click);
                            mnu1.Tag = val1 + "#" + "MNUASKQUESTIONTOTEAM";
                            headertabUserControl.mnuAskQuestionToTeam.Items.Add(mnu1);

                            mnu2.Header = val;
                            mnu2.ToolTip = val;
                            mnu2.Icon = new System.Windows.Controls.Image
                            {
                                Source = bmpimg,
                                Width = 30,
                                Height = 30,
                                Stretch = System.Windows.Media.Stretch.UniformToFill
                            };
                            if (i == 0)
                            {
                                mnu2.Style = (Style)this.FindResource("SimpleTopMenuItem");
                            }
                            else if (i == (drTeamNewOrder.Length - 1))
                            {
                                mnu2.Style = (Style)this.FindResource("SimpleBottomMenuItem");
                            }
                            else
                            {
                                mnu2.Style = (Style)this.FindResource("SimpleMenuItem");
                            }
                            mnu2.Click += new RoutedEventHandler(teamMenuitem_Click);
                            mnu2.Tag = val1 + "#" + "MNUCREATEPOLLINTEAM";
                            headertabUserControl.mnuCreatePollInTeam.Items.Add(mnu2);


                        }//for loop
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged at debug level, and the menus may be left partly filled.
                    Helper.WriteToLogFile("MainFrameControl_ALLTeamCompleted Ex::" + ex.Message, LoggingLevel.Debug, null, false);
                }
            }));
            //Team list binding ends...
        }
        /// <summary>
        /// Opens the compose window for a team menu item. The window gets the part of the tag after
        /// '#' (the menu constant, e.g. MNUUPDATETEAM) as its second argument and the part before
        /// it, lowercased, as its third.
        /// </summary>
        private void teamMenuitem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            string strTag = item.Tag.ToString();
            string[] arrTemp = strTag.Split(('#'));
            string id = arrTemp[1];
            string tag = arrTemp[0].ToLower();
            // Only one compose window is kept: if one is already open it is brought forward as it
            // is, and the clicked team and menu are not passed to it.
            if (headertabUserControl.composewindow == null)
            {
                headertabUserControl.composewindow = new ComposeWindow(this, id, tag, "", "", "");
                // The Closed handler is attached only when the window is created.
                headertabUserControl.composewindow.Closed += new EventHandler(headertabUserControl.composewindow_Closed);
                headertabUserControl.composewindow.Show();
            }
            else
            {
                headertabUserControl.composewindow.Activate();
                headertabUserControl.composewindow.Show();
            }
        }
        /// <summary>
        /// Hides the status bar, resets its progress bar to 0 and restores the normal arrow cursor.
        /// </summary>
        public void HideStatusBar()
        {
            gridStatusBar.Visibility = Visibility.Collapsed;
            fileStatusBar.prgBarStatus1.Value = 0;
            this.Cursor = Cursors.Arrow;
        }
        private void InvalidSessionHandler_restartPushEngine(object sender)
        {
            // Reconnects the push socket with the current site's push URLs and user values and the
            // session id stored in Constants.
            SeldaTra.Helper.WriteToLogFile("Mainframe INside InvalidSessionHandler_restartPushEngine.cs  :: ", LoggingLevel.Error);
            InitializeSocketConnection(CurrentSite.pushURL, CurrentSite.UserPrimaryID, CurrentSite.UserName, CurrentSite.UserPhoto, Constants.SESSION_ID, CurrentSite.secondaryPushUrl);
        }
        /// <summary>
        /// Reuses the existing push socket object if there is one, or creates it first, then
        /// connects with the given URLs and the site's last successful port.
        /// </summary>
        public void InitializeSocketConnection(string strpush_url, string strUserID, string strUserName, string strUserImgSourceFile, string strSessionID, string secondaryPushUrl)
        {
            try
            {
                if (mainFrame_Push_Socket != null)
                {
                    mainFrame_Push_Socket.InitializeSocketConnection(strpush_url, strUserID, strUserName, strUserImgSourceFile, strSessionID, secondaryPushUrl, CurrentSite.lastSuccessfullPort);
                }
                else
                {
                    SeldaTra.Helper.WriteToLogFile("******Mainframe INside mainFrame_Push_Socket = null:: ", LoggingLevel.Error);

                    mainFrame_Push_Socket = new MainFrame_Push_Socket(this);
                    mainFrame_Push_Socket.InitializeSocketConnection(strpush_url, strUserID, strUserName, strUserImgSourceFile, strSessionID, secondaryPushUrl, CurrentSite.lastSuccessfullPort);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("******Mainframe INside mainFrame_Push_Socket = null LOGOUT  :: ", LoggingLevel.Error);
                // If creating or connecting the socket throws, the user is logged out through the
                // footer's logout handler, called with null sender and arguments.
                footerUserControl.mnuLogout_Click(null, null);

            }
        }
        /// <summary>
        /// Asks the sync component whether the path is a root sync folder; returns false when that
        /// component does not exist.
        /// </summary>
        public bool IsRootSyncFolder(string relativePathstring)
        {
            bool issyncmarkforservice = false;
            if (mainFrameSync != null)
            {
                issyncmarkforservice = mainFrameSync.IsRootSyncFolder(relativePathstring);
            }
            return issyncmarkforservice;
        }
        /// <summary>
        /// Opens the product pricing page by giving its address to Process.Start as the file name,
        /// so the system's handler for that address opens it.
        /// </summary>
        public void launchFenroDorPricingPage()
        {
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo();
                string myPricingstring = "http://product.example/pricing";
                psi.FileName = myPricingstring;
                try
                {
                    // A failure to start the process is logged and not shown to the user.
                    Process.Start(psi);
                }
                catch (Exception ex)
                {
                    SeldaTra.Helper.WriteToLogFile("launchFenroDorPricingPage ex_1::" + ex.Message, LoggingLevel.Error);
                }
            }
            catch (Exception startEx)
            {
            }
        }
        #endregion
    }
}
