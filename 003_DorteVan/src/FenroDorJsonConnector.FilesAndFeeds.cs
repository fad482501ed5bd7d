/*
 * Builds HTTP requests for a file-sharing and notification server and sends each through a
 * SoldaFenWrapper instance created for the target URL. Requests go one of two ways. Sharing,
 * invitation, logout, make-public and notification-feed calls hand a hand-built JSON body and a
 * TransactionType to GetResponseUsingQueue and return an empty string without reading any reply
 * here. Folder listing, folder creation, domain lookup, uploads and downloads call GetResponse,
 * HttpUploadFile or GetResponseStream and return what the server sends back. Every method reads
 * the shared mstrServerURL and mblnIsTimerRequest, and most also pass FormName and write the
 * shared serverError. GetList also records mstrRelativeFolderPath and the mdtStart/mdtEnd timing.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using SeldaTra;
using FenroDorCommons;
using System.Windows;
using FenroDorCommons.Interfaces;
using System.Net;
using System.Net.NetworkInformation;

namespace DorteVan
{
    public partial class FenroDorJsonConnector : IMangoDataService
    {
        #region HTTP METHODS

        #region NotificationFeed
        /// <summary>
        /// Posts an invitation note for the given addresses through the queue. pstrEmailIDs is
        /// placed inside the JSON array brackets exactly as passed, so it must already be in
        /// array-element form, such as quoted and comma-separated addresses. The method returns an
        /// empty string on success and on failure alike.
        /// </summary>
        public string sendFenroDorInvitation(string pstrRequestURL, string pstrEmailIDs, string pstrMessage, bool isRetry = false)
        {
            string lstrValidateResponse = string.Empty;

            try
            {

                // Order matters. CRLF pairs become LF first, then quotes become an HTML entity,
                // then everything is percent-encoded. For example, Hi "Bo"<CRLF> becomes Hi
                // &#34;Bo&#34;<LF> and then Hi%20%26%2334%3BBo%26%2334%3B%0A. If encoding came
                // first, no quote would be left for the entity step to replace.
                pstrMessage = pstrMessage.Replace("\r\n", "\n");
                // Quotes are replaced with an entity rather than backslash-escaped. After
                // percent-encoding, the note can no longer contain a bare quote that would end the
                // personal_note string early.
                pstrMessage = pstrMessage.Replace("\"", "&#34;");
                pstrMessage = Uri.EscapeDataString(pstrMessage);

                // Only the note is escaped. pstrEmailIDs goes into the array as it was passed.
                string lstrServerXml = "{\"ms_request\":{\"user\":{\"personal_note\":\"" + pstrMessage + "\",\"email\":{\"ids\":[" + pstrEmailIDs + "]}}}}";

                // The wrapper is created for this request URL. The form name and the offset value
                // are set on it before the queued call.
                SoldaFenWrapper loSoldaFen = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, pstrRequestURL);
                loSoldaFen.mstrFormName = FormName;
                // The email list is stored as the offset value, so it travels with the queued
                // ETransInviteResponse request.
                loSoldaFen.strOffsetValue = pstrEmailIDs;
                loSoldaFen.GetResponseUsingQueue(POST_METHOD, lstrServerXml, serverError, TransactionType.ETransInviteResponse, false);
                return string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Shares files with users, teams or groups. user_ids, conv_ids and file_id are sent as
        /// quoted strings, and role_id is sent unquoted, so roleId must already be a valid JSON
        /// value such as a number. The reply is not read, so the method returns an empty string.
        /// </summary>
        public string sendShareFile(string pstrRequestURL, string pstrUserIds, string attachementsiDs, string roleId, string TeamorGroupIds, string pstrMessage)
        {
            string lstrServerXml = string.Empty;
            string lstrReturnstring = string.Empty;

            try
            {
                // Backslashes and tabs are escaped, and CRLF pairs and lone LFs are converted to the
                // two characters backslash and n, which JSON
                // reads as a newline. Unlike the invitation note, the message is not
                // percent-encoded.
                pstrMessage = pstrMessage.Replace("\\", "\\\\");
                // The backslash doubling must run first. Otherwise the backslashes added by the
                // newline and tab steps would be doubled again, turning a newline into \\n. For
                // example, a\b becomes a\\b.
                pstrMessage = pstrMessage.Replace("\"", "&#34;");
                // CRLF is handled before the lone LF. If the LF step ran first, CRLF would become
                // a raw CR followed by \n, and the CR would stay inside the JSON string.
                pstrMessage = pstrMessage.Replace("\r\n", "\\n");
                pstrMessage = pstrMessage.Replace("\n", "\\n");
                pstrMessage = pstrMessage.Replace("\t", "\\t");

                // The body depends on which recipient lists are non-empty. If both are set, it
                // includes conv_ids and user_ids. If only one is set, it includes only that key.
                if (pstrUserIds != string.Empty && TeamorGroupIds != string.Empty)
                {
                    // Example: user ids 5,6, team id 9, file 12, role 2 give file_id "12",
                    // conv_ids "9", message, role_id 2 and user_ids "5,6".
                    lstrServerXml = "{\"ms_request\":{\"file_id\":\"" + attachementsiDs + "\",\"conv_ids\":\"" + TeamorGroupIds + "\",\"message\":\"" + pstrMessage + "\",\"role_id\":" + roleId + ",\"user_ids\":\"" + pstrUserIds + "\"}}";
                }
                else if (pstrUserIds != string.Empty)
                {
                    lstrServerXml = "{\"ms_request\":{\"file_id\":\"" + attachementsiDs + "\",\"message\":\"" + pstrMessage + "\",\"role_id\":" + roleId + ",\"user_ids\":\"" + pstrUserIds + "\"}}";
                }
                else if (TeamorGroupIds != string.Empty)
                {
                    lstrServerXml = "{\"ms_request\":{\"file_id\":\"" + attachementsiDs + "\",\"conv_ids\":\"" + TeamorGroupIds + "\",\"message\":\"" + pstrMessage + "\",\"role_id\":" + roleId + "}}";
                }

                // The queued call uses ETransShareFileResponse. The overload without a file id
                // uses ETransShareFile1Response instead.
                SoldaFenWrapper loSoldaFen = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, pstrRequestURL);
                loSoldaFen.mstrFormName = FormName;
                loSoldaFen.GetResponseUsingQueue(POST_METHOD, lstrServerXml, serverError, TransactionType.ETransShareFileResponse, false);
            }
            catch (Exception)
            {
                return string.Empty;
            }
            return lstrReturnstring;

            
        }

        /// <summary>
        /// Asks the server to make files public, or to issue a new public link. The reply comes
        /// back through the ETransMakePublic queued transaction. The method itself returns an empty
        /// string.
        /// </summary>
        public string MakePublicService(string pstrRequestURL, string attachementsiDs, bool Is_download, bool RegenPublicLink)
        {
            string lstrServerXml = string.Empty;
            string lstrReturnstring = string.Empty;

            try
            {
                // bool.ToString() gives True or False, and ToLower turns these into the JSON
                // literals true and false. For example, Is_download=true and RegenPublicLink=false
                // give "is_download":true,"regen":false.
                lstrServerXml = "{\"ms_request\":{\"is_download\":" + Is_download.ToString().ToLower() + ",\"file_ids\":\"" + attachementsiDs + "\",\"regen\":" + RegenPublicLink.ToString().ToLower() + "}}";

                SoldaFenWrapper loSoldaFen = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, pstrRequestURL);
                loSoldaFen.mstrFormName = FormName;
                loSoldaFen.GetResponseUsingQueue(POST_METHOD, lstrServerXml, serverError, TransactionType.ETransMakePublic, false);

            }
            catch (Exception)
            {
                return string.Empty;
            }
            return lstrReturnstring;

           
        }
        /// <summary>
        /// Unlike the overload above, user_ids and conv_ids are inserted without quotes while
        /// role_id is quoted. Callers must therefore pass user and team ids already formed as JSON
        /// values, such as [5,6].
        /// </summary>
        public string sendShareFile(string pstrRequestURL, string pstrUserIds, string roleId, string TeamorGroupIds, string pstrMessage)
        {
            string lstrServerXml;
            string lstrReturnstring = string.Empty;
            try
            {

                // Same escaping as the other overload.
                pstrMessage = pstrMessage.Replace("\\", "\\\\");
                // Same order as above: backslashes first, then quotes, CRLF, lone LF and tabs.
                pstrMessage = pstrMessage.Replace("\"", "&#34;");
                pstrMessage = pstrMessage.Replace("\r\n", "\\n");
                pstrMessage = pstrMessage.Replace("\n", "\\n");
                pstrMessage = pstrMessage.Replace("\t", "\\t");

                // All four keys are always sent here, whichever lists are empty. An empty
                // pstrUserIds would leave "user_ids": with no value.
                lstrServerXml = "{\"ms_request\":{\"user_ids\":" + pstrUserIds + ",\"role_id\":\"" + roleId + "\",\"conv_ids\":" + TeamorGroupIds + ",\"message\":\"" + pstrMessage + "\"}}";

                SoldaFenWrapper loSoldaFen = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, pstrRequestURL);
                loSoldaFen.mstrFormName = FormName;
                loSoldaFen.GetResponseUsingQueue(POST_METHOD, lstrServerXml, serverError, TransactionType.ETransShareFile1Response, false);
            }
            catch (Exception)
            {
                return string.Empty;
            }

            return lstrReturnstring;
            
        }

        /// <summary>
        /// Sends a POST with an empty body to the logout URL through the queue. The method returns
        /// an empty string whether the call succeeds or throws.
        /// </summary>
        public string LogoutSession(string pstrRequestURL, bool isRetry = false)
        {
            string pstrServerXml;
            string lstrReturnstring = string.Empty;
            try
            {
                // The body is empty. The request URL alone identifies the session to end.
                pstrServerXml = string.Empty;
                SoldaFenWrapper loSoldaFen = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, pstrRequestURL);
                loSoldaFen.mstrFormName = FormName;
                loSoldaFen.GetResponseUsingQueue(POST_METHOD, pstrServerXml, serverError, TransactionType.ETransLogout, false);
               }
            catch (Exception)
            {
                return string.Empty;
            }
           
            return lstrReturnstring;
        }

        /// <summary>
        /// Fetches domain settings with a synchronous GET and reads them out of the reply into the
        /// out parameters. On success the raw reply is returned. On any exception, including a
        /// missing table, column or row, the method returns an empty string, and the out values
        /// keep whatever had been assigned before the failure.
        /// </summary>
        public string getDomainInformation(string pstrRequestURL, out string is_synched_domain, out string invitation_privacy, out string can_invite_without_company_email, out string domain_id, out string domain_email_name, out string domain_plan, out string enable_sync, out string domain_app_type, out string domain_setting_delete_chat, out string domain_setting_delete_team,
            out string domain_enable_messages, out string domain_enable_poll, out string domain_enable_question, out string enable_status_update, out string profile_label_singular, out string profile_label_plural, out bool huddlesEnable, out string storage_location, out string user_logged_into_box, out string user_date_format, out string user_time_format,
             out string DomainStarttrial, out string DomainEndtrial)
        {
            // All out parameters get a value before the try block, because the catch path returns
            // and C# requires every out parameter to be assigned on every return.
            is_synched_domain = string.Empty;
            invitation_privacy = string.Empty;
            can_invite_without_company_email = string.Empty;
            string pstrServerXml;
            string lstrReturnstring = string.Empty;
            domain_id = string.Empty;
            domain_email_name = string.Empty;
            domain_plan = string.Empty;
            enable_sync = string.Empty;
            domain_app_type = string.Empty;
            domain_setting_delete_chat = string.Empty;
            domain_setting_delete_team = string.Empty;
            // The four enable flags default to "true", so a reply without those columns leaves the
            // features on. The other text settings default to empty and huddlesEnable defaults to
            // false.
            domain_enable_messages = "true";
            domain_enable_poll = "true";
            domain_enable_question = "true";
            enable_status_update = "true";
            profile_label_singular = string.Empty;
            profile_label_plural = string.Empty;
            huddlesEnable = false;
            storage_location = string.Empty;
            user_logged_into_box = string.Empty;
            user_date_format = string.Empty;
            user_time_format = string.Empty;
            DomainStarttrial = string.Empty;
            DomainEndtrial = string.Empty;
            try
            {
                pstrServerXml = string.Empty;
                SoldaFenWrapper loSoldaFen = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, pstrRequestURL);
                loSoldaFen.mstrFormName = FormName;
                // GetResponse blocks until the reply arrives. The reply is then parsed as XML, not
                // JSON.
                lstrReturnstring = loSoldaFen.GetResponse(GET_METHOD, pstrServerXml, out serverError);
                string lstrResponseXML = lstrReturnstring;

                StringReader xmlSR;
                xmlSR = new System.IO.StringReader(lstrResponseXML);
                System.Xml.XmlTextReader xmlText;
                xmlText = new System.Xml.XmlTextReader(xmlSR);
                // With the resolver set to null, the reader resolves no external entities or DTDs
                // while parsing the reply.
                xmlText.XmlResolver = null;
                // Moves the reader onto the first node before DataSet.ReadXml takes over.
                xmlText.Read();
                DataSet objDS = new DataSet();
                // XmlReadMode.Auto infers the schema, so nested elements become tables. An element
                // that has both text and attributes becomes a table with a column named after it
                // plus _Text, which is why domain_id is read from the domain_id table's
                // domain_id_Text column.
                objDS.ReadXml(xmlText, XmlReadMode.Auto);
                // Only the first domain row is read. Each optional column is checked before it is
                // read.
                if (objDS != null && objDS.Tables.Contains("domain"))
                {
                    if (objDS.Tables["domain"].Columns.Contains("domain_email_name"))
                    {
                        domain_email_name = objDS.Tables["domain"].Rows[0]["domain_email_name"].ToString();
                    }
                    // These four reads are not guarded. If the domain_id table or any of these
                    // columns is missing, an exception is thrown and the catch returns an empty
                    // string.
                    domain_id = objDS.Tables["domain_id"].Rows[0]["domain_id_Text"].ToString();
                    is_synched_domain = objDS.Tables["domain"].Rows[0]["is_synched_domain"].ToString();
                    invitation_privacy = objDS.Tables["domain"].Rows[0]["invitation_privacy"].ToString();
                    can_invite_without_company_email = objDS.Tables["domain"].Rows[0]["can_invite_without_company_email"].ToString();
                    if (objDS.Tables["domain"].Columns.Contains("domain_plan"))
                    {
                        domain_plan = objDS.Tables["domain"].Rows[0]["domain_plan"].ToString();
                    }
                    if (objDS.Tables["domain"].Columns.Contains("enable_sync"))
                    {
                        enable_sync = objDS.Tables["domain"].Rows[0]["enable_sync"].ToString();
                    }
                    if (objDS.Tables["domain"].Columns.Contains("domain_app_type"))
                    {
                        domain_app_type = objDS.Tables["domain"].Rows[0]["domain_app_type"].ToString();
                    }
                    if (objDS.Tables["domain"].Columns.Contains("delete_private_chat_setting"))
                    {
                        domain_setting_delete_chat = objDS.Tables["domain"].Rows[0]["delete_private_chat_setting"].ToString();
                    }
                    if (objDS.Tables["domain"].Columns.Contains("delete_team_chat_setting"))
                    {
                        domain_setting_delete_team = objDS.Tables["domain"].Rows[0]["delete_team_chat_setting"].ToString();
                    }

                    if (objDS.Tables["domain"].Columns.Contains("enable_messages"))
                    {
                        domain_enable_messages = objDS.Tables["domain"].Rows[0]["enable_messages"].ToString();
                    }
                    if (objDS.Tables["domain"].Columns.Contains("enable_poll_app"))
                    {
                        domain_enable_poll = objDS.Tables["domain"].Rows[0]["enable_poll_app"].ToString();
                    }
                    if (objDS.Tables["domain"].Columns.Contains("enable_question_app"))
                    {
                        domain_enable_question = objDS.Tables["domain"].Rows[0]["enable_question_app"].ToString();
                    }
                    if (objDS.Tables["domain"].Columns.Contains("enable_status_update"))
                    {
                        enable_status_update = objDS.Tables["domain"].Rows[0]["enable_status_update"].ToString();
                    }
                    if (objDS.Tables["domain"].Columns.Contains("huddle_enabled"))
                    {
                        // Convert.ToBoolean accepts "true" or "false" in any letter case. Any
                        // other text throws, which sends the method to the empty-string return.
                        huddlesEnable = Convert.ToBoolean(objDS.Tables["domain"].Rows[0]["huddle_enabled"]);
                    }
                    if (objDS.Tables.Contains("module"))
                    {
                        // Finds the module row whose key is People and takes its singular and
                        // plural labels from the first match. If there is no match, both labels
                        // stay empty.
                        DataRow[] drModule = objDS.Tables["module"].Select("key='People'");
                        if (drModule.Length > 0)
                        {
                            profile_label_singular = drModule[0]["singular_name"].ToString();
                            profile_label_plural = drModule[0]["plural_name"].ToString();
                        }
                    }
                    if (objDS.Tables["domain"].Columns.Contains("storage_location"))
                    {
                        storage_location = objDS.Tables["domain"].Rows[0]["storage_location"].ToString();
                    }
                    if (objDS.Tables["domain"].Columns.Contains("user_logged_into_box"))
                    {
                        user_logged_into_box = objDS.Tables["domain"].Rows[0]["user_logged_into_box"].ToString();
                    }

                    if (objDS.Tables["domain"].Columns.Contains("date_format"))
                    {
                        user_date_format = objDS.Tables["domain"].Rows[0]["date_format"].ToString();
                    }
                    if (objDS.Tables["domain"].Columns.Contains("time_format"))
                    {
                        user_time_format = objDS.Tables["domain"].Rows[0]["time_format"].ToString();
                    }
                    if (objDS.Tables["domain"].Columns.Contains("domain_created_at"))
                    {
                        DomainStarttrial = objDS.Tables["domain"].Rows[0]["domain_created_at"].ToString();
                    }
                    if (objDS.Tables["domain"].Columns.Contains("trial_end_date"))
                    {
                        DomainEndtrial = objDS.Tables["domain"].Rows[0]["trial_end_date"].ToString();
                    }
                    if (objDS.Tables["domain"].Columns.Contains("domain_cust_support_email"))
                    {
                        // These two lines write to global Constants rather than to out parameters,
                        // so the support email and brand name change for every other user of those
                        // constants.
                        Constants.SupportEmail = objDS.Tables["domain"].Rows[0]["domain_cust_support_email"].ToString();
                    }
                    if (objDS.Tables["domain"].Columns.Contains("branding_network_name"))
                    {
                        Constants.BrandName_Support = objDS.Tables["domain"].Rows[0]["branding_network_name"].ToString();
                    }
                }
            }
            catch (Exception)
            {
                // Any parse or lookup failure ends up here, and callers cannot tell it apart from
                // an empty reply.
                return string.Empty;
            }
            return lstrReturnstring;
        }

        #endregion

        #region FOLDER & FILE METHODS

        /// <summary>
        /// Function to get the list of files and folders based on the folder id   
        /// </summary>
        /// <param name="pstrRelativeFolderPath">Folder id</param>
        /// <param name="pstrFileType">Type of File</param>
        /// <param name="pstrSiteName">Name of the site</param>
        /// <param name="pblnIsRefresh">Indicated force refresh from the server</param>
        /// <param name="pstrOffset">-1 for getting all the data, 1 for getting data from first page</param>
        /// <param name="pSortType">-1 for Default, 1 for File Name, 2 Publish Date</param>
        /// <param name="pSortOrder">-1 for Default, 1 for Ascending, 2 Discending</param>
        /// <returns></returns>
        public string GetList(string pstrRelativeFolderPath, string pstrFileType, string pstrSiteName, bool pblnIsRefresh, string pstrOffset, int pSortType, int pSortOrder)
        {
            // The listing URL is chosen by whether a folder id is given. The root uses
            // folders.json with optional sort parameters. A folder uses its files.json with paging
            // and sort parameters. The request is synchronous and its reply is returned.
            SoldaFenWrapper loSoldaFen;
            string lstrURL;
            string lstrList = string.Empty;
            string lstrListnew = string.Empty;
            string lstrErrorMsg = string.Empty;
            // Stored in shared state before the request, so other members can see which folder was
            // last listed even if the request fails.
            mstrRelativeFolderPath = pstrRelativeFolderPath;
            if (pstrRelativeFolderPath == string.Empty)
            {
                lstrURL = mstrServerURL + "/api/folders.json";
            }
            else
            {
                // For a folder id this URL is always replaced below by the files.json form, in
                // every offset case.
                lstrURL = mstrServerURL + "/api/folders/" + pstrRelativeFolderPath + ".json";
            }
            
            if (pstrRelativeFolderPath == string.Empty)
            {
                // At the root the sort type adds the "?" that starts the query string. Sort
                // order then appends with "&", or starts the query string itself if no sort type was given.
                switch (pSortType)
                {
                    // Example: pSortType 2 with pSortOrder 1 gives
                    // /api/folders.json?order_by=updated_at&order=asc. pSortType -1 with
                    // pSortOrder 2 gives /api/folders.json?order=desc.
                    case 1:
                        lstrURL += "?order_by=filename";
                        break;
                    case 2:
                        lstrURL += "?order_by=updated_at";
                        break;
                }
                switch (pSortOrder)
                {
                    case 1:
                        lstrURL += (lstrURL.Contains("?") ? "&" : "?") + "order=asc";
                        break;
                    case 2:
                        lstrURL += (lstrURL.Contains("?") ? "&" : "?") + "order=desc";
                        break;
                }
                // mdtStart and mdtEnd bracket the blocking call, so their difference is the
                // request time.
                loSoldaFen = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, lstrURL);
                mdtStart = default(DateTime);
                mdtStart = DateTime.Now;
                lstrList = loSoldaFen.GetResponse(GET_METHOD, string.Empty, out serverError);
                mdtEnd = DateTime.Now;
                lstrListnew = string.Empty;

            }
            else
            {
                // Word, Excel and PowerPoint types get the same URL forms as every other type.
                if (pstrFileType.Trim().ToUpper() == "WORD" || pstrFileType.Trim().ToUpper() == "EXCEL" || pstrFileType.Trim().ToUpper() == "POWERPOINT")
                {
                    // Offset "1" requests the first page with no page parameter. "-1" requests up
                    // to 1000 items in one call. Any other value is sent as the page number, so
                    // "3" gives page=3.
                    switch (pstrOffset)
                    {
                        case "1":
                            lstrURL = mstrServerURL + "/api/folders/" + pstrRelativeFolderPath + "/files.json?include_folders=1&list_view=1";
                            break;
                        case "-1":
                            lstrURL = mstrServerURL + "/api/folders/" + pstrRelativeFolderPath + "/files.json?include_folders=1&limit=1000&list_view=1";
                            break;
                        default:
                            lstrURL = mstrServerURL + "/api/folders/" + pstrRelativeFolderPath + "/files.json?include_folders=1&page=" + pstrOffset + "&list_view=1";
                            break;
                    }
                }
                else
                {
                    switch (pstrOffset)
                    {
                        case "1":
                            lstrURL = mstrServerURL + "/api/folders/" + pstrRelativeFolderPath + "/files.json?include_folders=1&list_view=1";
                            break;
                        case "-1":
                            lstrURL = mstrServerURL + "/api/folders/" + pstrRelativeFolderPath + "/files.json?include_folders=1&limit=1000&list_view=1";
                            break;
                        default:
                            lstrURL = mstrServerURL + "/api/folders/" + pstrRelativeFolderPath + "/files.json?include_folders=1&page=" + pstrOffset + "&list_view=1";
                            break;
                    }

                }

                // These URLs already contain "?", so the sort parameters always start with "&".
                switch (pSortType)
                {
                    case 1:
                        lstrURL += "&order_by=filename";
                        break;
                    case 2:
                        // For the RECENT folder, sort type 2 sorts by access_time instead of
                        // updated_at.
                        if (pstrRelativeFolderPath.ToUpper() == "RECENT")
                        {
                            lstrURL += "&order_by=access_time";
                        }
                        else
                        {
                            lstrURL += "&order_by=updated_at";
                        }
                        break;
                }
                // Example: folder 42, offset "-1", sort type 1, order 2 give
                // /api/folders/42/files.json?include_folders=1&limit=1000&list_view=1&order_by=filename&order=desc.
                switch (pSortOrder)
                {
                    case 1:
                        lstrURL += "&order=asc";
                        break;
                    case 2:
                        lstrURL += "&order=desc";
                        break;
                }
                
                // The timing fields are set the same way as in the root branch, without being
                // reset to default first.
                loSoldaFen = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, lstrURL);
                mdtStart = DateTime.Now;
                
                lstrListnew = loSoldaFen.GetResponse(GET_METHOD, string.Empty, out serverError);
                mdtEnd = DateTime.Now;

                
            }
            string finalstring;
            finalstring = null;
            // Only one of the two strings is filled, depending on the branch. The root reply wins
            // when it is non-empty. If it is empty, the empty lstrListnew is returned.
            finalstring = lstrList != string.Empty ? lstrList : lstrListnew;
            

            return finalstring;
        }

        /// <summary>
        /// Function to create a new folder on the server
        /// </summary>
        /// <param name="pstrFolderName">Name of the Folder</param>
        /// <param name="pstrParentFolderPath">Path of the parent folder under which new folder should be created</param> 
        /// <returns>Returns the response from the server</returns>
        public string createFolder(string pstrFolderName, string pstrParentFolderPath)
        {
            SoldaFenWrapper loSoldaFen;
            string lstrResponse = string.Empty;
            // Folders are always created by POSTing to folders.json. Where the folder goes depends
            // on the body.
            string lstrURL = mstrServerURL + "/api/folders.json";
            string lstrServerXml = string.Empty;

            // The parent "CLOUD", in any letter case, means top level, so the body has no parent
            // key.
            if (pstrParentFolderPath.ToUpper() == "CLOUD")//if folder create from top component
            {
                lstrServerXml = "{\"ms_request\":{\"folder\":{\"body\":\"" + string.Empty + "\",\"name\":\"" + pstrFolderName + "\"}}}";
            }
            else
            {
                // Otherwise the parent path is sent as the parent value. The folder name is
                // inserted unchanged in both bodies.
                lstrServerXml = "{\"ms_request\":{\"folder\":{\"body\":\"" + string.Empty + "\",\"parent\":\"" + pstrParentFolderPath + "\",\"name\":\"" + pstrFolderName + "\"}}}";
            }

            loSoldaFen = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, lstrURL);
            loSoldaFen.mstrFormName = FormName;
            // Synchronous POST. The server's reply is returned as is.
            lstrResponse = loSoldaFen.GetResponse(POST_METHOD, lstrServerXml, out serverError);

            return lstrResponse;
        }

        /// <summary>
        /// Upload file to server.
        /// </summary>
        /// <param name="pstrLocalFile">local file to server</param>
        /// <param name="pstrConversationID">conversation id</param>
        /// <param name="userID"> user id</param>
        /// <param name="userName">user name</param>
        /// <param name="pobjBackgroundWorker">backgroundworker</param>
        /// <returns></returns>
        public string UploadFile(string pstrLocalFile, string pstrConversationID, string userID, string userName, ref BackgroundWorker pobjBackgroundWorker, string ackRequired = "", string ackType = "", string body = "")
        {

            SoldaFenWrapper loSoldaFen;
            string lstrResponse = string.Empty;
            string extension = string.Empty;
            
            // The file name and extension come from the local path. The extension chooses the
            // content type sent with the upload.
            string lstrFileName = Path.GetFileName(pstrLocalFile);
            extension = Path.GetExtension(pstrLocalFile);
            try
            {
                string _UploadURL = string.Empty; 
                // Acknowledgement parameters are added only when ackRequired is "true" in any
                // letter case and ackType is non-empty. Otherwise the method falls through to the
                // plain forms below.
                if (!string.IsNullOrEmpty(ackRequired) && ackRequired.ToUpper() == "TRUE" && !string.IsNullOrEmpty(ackType))
                {
                    // An empty body sends the conversation id. A non-empty body sends the session
                    // value from Constants.COOKIE in place of the conversation id. The same rule
                    // applies in the non-acknowledgement branch.
                    if (body == string.Empty)
                    {
                        _UploadURL = mstrServerURL + string.Format("/fu?attachment_type=IM&felix_id={0}&conversation_id={1}&user_name={2}&upload_type=UFO&get_response=Y&is_ack_required={3}&ack_type={4}", userID, pstrConversationID, Helper.UrlEncode(userName.Trim()), ackRequired, ackType);
                    }
                    else
                    {
                        _UploadURL = mstrServerURL + string.Format("/fu?attachment_type=IM&felix_id={0}&user_name={1}&_felix_session_id={2}&upload_type=UFO&get_response=Y&is_ack_required={3}&ack_type={4}", userID, Helper.UrlEncode(userName.Trim()), Constants.COOKIE, ackRequired, ackType);
                    }
                }

                else if (body == string.Empty)
                {
                    // Only the user name is trimmed and URL-encoded. The user and conversation ids
                    // are inserted as passed.
                    _UploadURL = mstrServerURL + string.Format("/fu?attachment_type=IM&felix_id={0}&conversation_id={1}&user_name={2}&upload_type=UFO&get_response=Y", userID, pstrConversationID, Helper.UrlEncode(userName.Trim()));
                }
                else
                {
                    _UploadURL = mstrServerURL + string.Format("/fu?attachment_type=IM&felix_id={0}&user_name={1}&_felix_session_id={2}&upload_type=UFO&get_response=Y", userID, Helper.UrlEncode(userName.Trim()), Constants.COOKIE);
                }

                loSoldaFen = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, _UploadURL);
                // HttpUploadFile sends the file under the form field "file" and reports progress
                // through the worker passed by reference.
                lstrResponse = loSoldaFen.HttpUploadFile(pstrLocalFile, lstrFileName, "file", Helper.GetContentType(extension), ref pobjBackgroundWorker);
            }
            catch (System.Net.WebException webEx)
            {
                // A timeout message box appears only while the network is marked connected and the
                // status is Timeout. WebExceptionStatus.Timeout.ToString() upper-cased is TIMEOUT.
                if (mblnIsNetWorkConnected)
                {
                    if (webEx.Status.ToString().ToUpper() == "TIMEOUT")
                    {
                        System.Windows.Forms.MessageBox.Show("Operation timed out. Please try again.", "Operation Timedout", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                }
                // The exception is always rethrown after any message, so callers still see the
                // failure.
                throw;
            }
            catch (Exception ex)
            {
                // Other exceptions are logged with their message and rethrown. The final return is
                // reached only when the upload succeeds.
                Helper.WriteToLogFile("Connector.cs -  UploadFile()  " + ex.Message, LoggingLevel.ERROR);
                throw;
            }
            return lstrResponse;
        }

        /// <summary>
        /// Upload file to server.
        /// </summary>
        /// <param name="pstrLocalFile">local file to server</param>
        /// <param name="pstrFolderID">folder id</param>
        /// <param name="launchFormOutlook"> boolean for outlook</param>
        /// <returns></returns>
        public string UploadFile(string pstrLocalFile, string pstrFolderID, string pstrHeaderFileName, bool launchFormOutlook, ref BackgroundWorker pobjBackgroundWorker)
        {
            SoldaFenWrapper loSoldaFen;
            string lstrResponse = string.Empty;
            string extension = string.Empty;

            extension = Path.GetExtension(pstrLocalFile);
            try
            {

                // Both URLs upload into the given folder as attachment type FA. They differ only
                // in the platform value sent.
                if (launchFormOutlook)
                {
                    loSoldaFen = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, mstrServerURL + "/fu?folder_id=" + pstrFolderID + "&attachment_type=FA&generateFeed=Y&platform=Outlook&intelliUpload=Y");
                }
                else
                {
                    loSoldaFen = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, mstrServerURL + "/fu?folder_id=" + pstrFolderID + "&attachment_type=FA&generateFeed=Y&platform=windows client&intelliUpload=Y");
                }
                // The stored file name is pstrHeaderFileName rather than the local file's name.
                // The local path is used only to read the file and find its extension.
                lstrResponse = loSoldaFen.HttpUploadFile(pstrLocalFile, pstrHeaderFileName, "file", Helper.GetContentType(extension), ref pobjBackgroundWorker);

            }
            catch (System.Net.WebException webEx)
            {
                // Same timeout handling as the chat upload: an optional message box, then a
                // rethrow.
                if (mblnIsNetWorkConnected)
                {
                    if (webEx.Status.ToString().ToUpper() == "TIMEOUT")
                    {
                        System.Windows.Forms.MessageBox.Show("Operation timed out. Please try again.", "Operation Timedout", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                }
               throw;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Connector.cs -  UploadFile()  " + ex.Message, LoggingLevel.ERROR);
                throw;
            }
            return lstrResponse;
        }

        public string UploadcomposeFile(string pstrLocalFile, string UserID, ref BackgroundWorker pobjBackgroundWorker)
        {

            SoldaFenWrapper loSoldaFen;
            string lstrResponse = string.Empty;
            string extension = string.Empty;

            string lstrFileName = Path.GetFileName(pstrLocalFile);
            extension = Path.GetExtension(pstrLocalFile);
            try
            {
                // Compose uploads send only the attachment type FA and the user id. There is no
                // folder or conversation.
                string _UploadURL = mstrServerURL + string.Format("/fu?attachment_type=FA&felix_id={0}", UserID);
                loSoldaFen = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, _UploadURL);
                lstrResponse = loSoldaFen.HttpUploadFile(pstrLocalFile, lstrFileName, "file", Helper.GetContentType(extension), ref pobjBackgroundWorker);
            }
            catch (System.Net.WebException webEx)
            {
                if (mblnIsNetWorkConnected)
                {
                    if (webEx.Status.ToString().ToUpper() == "TIMEOUT")
                    {
                        System.Windows.Forms.MessageBox.Show("Operation timed out. Please try again.", "Operation Timedout", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                }
                throw;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Connector.cs -  UploadcomposeFile()  " + ex.Message, LoggingLevel.ERROR);
                throw;
            }
            return lstrResponse;
        }

        /// <summary>
        /// Get the file from server and write it to local path
        /// </summary>
        /// <param name="pstrFileURL">File URL</param>
        /// <param name="pstrLocalPath">FIle path</param>
        /// <param name="pintVersionNo">version no</param>
        /// <param name="lobjBackgroundWorker">backgroundworker</param>
        /// <returns></returns>
        public string DownloadFile(string pstrFileURL, string pstrLocalPath, out int pintVersionNo, ref BackgroundWorker lobjBackgroundWorker)//for dowload file from server
        {
            Stream lstrStream = null;
            FileStream fs = null;
            SoldaFenWrapper loSoldaFen;
            string lstrResponse = string.Empty;
            string lstrResponse1 = string.Empty;
            int numRead = 0;
            // Each read takes at most DOWNLOAD_PACKET_SIZE bytes into this reused buffer.
            Byte[] arrReadBytes = new Byte[Constants.DOWNLOAD_PACKET_SIZE];
            int iResponseCode = 0;
            // Starts at -1. GetResponseStream assigns it, so the value reflects the server's reply
            // once that call returns.
            pintVersionNo = -1;
            int receivedBytes = 0;
            long fileSize = 0;
            // Progress state passed to ReportProgress: element 0 holds the total size and element
            // 1 the bytes received so far.
            long[] status = new long[2];
            
            try
            {
                // The session value from Constants.COOKIE is appended unless the URL already
                // carries _felix_session_id. The separator is "&" if the URL already has a query
                // and "?" otherwise.
                if (!pstrFileURL.Contains("_felix_session_id"))
                {
                    if (pstrFileURL.Contains("?"))
                    {
                        pstrFileURL += "&" + Constants.COOKIE;
                    }
                    else
                    {
                        pstrFileURL += "?" + Constants.COOKIE;
                    }
                }
                loSoldaFen = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, pstrFileURL);

                // Besides the stream, this call returns a response code, the version number, a
                // fallback response text and the file size.
                lstrStream = loSoldaFen.GetResponseStream(GET_METHOD, string.Empty, out iResponseCode, out pintVersionNo, ref lstrResponse1, out fileSize);

                if (null != lstrStream)
                {
                    // A read timeout of Int32.MaxValue milliseconds, about 24.8 days, keeps slow
                    // downloads from timing out while reading.
                    lstrStream.ReadTimeout = Int32.MaxValue;
                    // Code 0 means the stream is file content to be saved. Any other code means
                    // the stream holds a text reply, which is read and returned.
                    if (iResponseCode == 0)
                    {
                        // The total size is recorded once, before any bytes are read.
                        status[0] = fileSize;

                        if (lobjBackgroundWorker == null)
                        {
                            fs = new FileStream(pstrLocalPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
                            numRead = lstrStream.Read(arrReadBytes, 0, arrReadBytes.Length);
                        }
                        else
                        {
                            // If cancellation is already pending, no file is created and numRead
                            // stays 0. The loop is skipped and the method returns an empty string.
                            if (lobjBackgroundWorker.CancellationPending)
                            {
                            }
                            else
                            {
                                fs = new FileStream(pstrLocalPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
                                numRead = lstrStream.Read(arrReadBytes, 0, arrReadBytes.Length);
                            }
                        }

                        // The loop runs until Read returns 0, which marks the end of the stream.
                        while (numRead > 0)
                        {
                            if (lobjBackgroundWorker != null)
                            {
                                if (!lobjBackgroundWorker.CancellationPending)
                                {
                                    if (numRead > 0)
                                    {
                                        fs.Write(arrReadBytes, 0, numRead);
                                        receivedBytes = receivedBytes + numRead;
                                        numRead = lstrStream.Read(arrReadBytes, 0, arrReadBytes.Length);

                                        status[1] = receivedBytes;
                                        // The percentage uses a long multiply to avoid int
                                        // overflow. For example, 524288 of 2097152 bytes gives 25.
                                        // A file size of 0 reports 0.
                                        lobjBackgroundWorker.ReportProgress(fileSize > 0 ? Convert.ToInt32((100L * receivedBytes) / fileSize) : 0, status);
                                    }
                                }
                                else
                                {
                                    // Cancellation during the transfer returns at once. The file
                                    // written so far stays on disk, and the finally block closes
                                    // both streams.
                                    return "REQUESTCANCELED";
                                }
                            }
                            else
                            {
                                // Without a worker, each chunk is written and the next one read,
                                // with no progress reports and no cancellation checks.
                                if (lobjBackgroundWorker != null && lobjBackgroundWorker.CancellationPending)
                                {
                                    return "REQUESTCANCELED";
                                }
                                else if (numRead > 0)
                                {
                                    fs.Write(arrReadBytes, 0, numRead);
                                    numRead = lstrStream.Read(arrReadBytes, 0, arrReadBytes.Length);
                                    receivedBytes = receivedBytes + numRead;
                                    status[1] = receivedBytes;
                                }
                                else
                                {
                                    return "Operation Cancelled"; 

                                }

                            }
                        }
                        // After a complete download the returned string is empty. The file at
                        // pstrLocalPath holds the content.
                        return lstrResponse;
                    }
                    else
                    {
                        // For a non-zero code the body is read as text. If it is empty, the
                        // fallback text from GetResponseStream is returned instead.
                        using (StreamReader sr = new StreamReader(lstrStream))
                        {
                            lstrResponse = sr.ReadToEnd();
                            sr.Close();
                            if (lstrResponse == string.Empty && lstrResponse1 != string.Empty)
                            {
                                lstrResponse = lstrResponse1;
                            }
                            return lstrResponse;
                        }
                    }
                }
                else
                    lstrResponse = "Operation Cancelled";
            }
            catch (System.Net.WebException webEx)
            {
                if (mblnIsNetWorkConnected)
                {

                    string fileName = pstrLocalPath.Substring(pstrLocalPath.LastIndexOf('\\') + 1);
                    // A RequestCanceled status shows a download-failed message, and Timeout shows
                    // the timeout message. The exception is rethrown in every case.
                    if (webEx.Status.ToString().ToUpper() == "REQUESTCANCELED")
                    {
                        System.Windows.Forms.MessageBox.Show("An unknown error has occurred. The file '" + fileName + "' could not be downloaded. Please try again", "Download Canceled", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                    else if (webEx.Status.ToString().ToUpper() == "TIMEOUT")
                    {
                        System.Windows.Forms.MessageBox.Show("Operation timed out. Please try again.", "Operation Timedout", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                }
                throw;
                
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Connector.cs 1 -  DownloadFile()  " + ex.StackTrace, LoggingLevel.ERROR);
                throw;
            }
            finally
            {
                // Runs on every return and exception, so the network stream and the file handle
                // are always closed.
                if (lstrStream != null)
                {
                    lstrStream.Close();
                }
                if (fs != null)
                {
                    fs.Close();
                }
            }
            // Reached only when GetResponseStream returns no stream. In that case the method
            // returns "Operation Cancelled".
            return lstrResponse;
        }

        /// <summary>
        /// Upload new version of the file to server
        /// </summary>
        /// <param name="pstrLocalFile">Local path</param>
        /// <param name="pstrClientVersionNo">version of the local file</param>
        /// <param name="pstrHeaderFileName">File header name </param>
        /// <param name="pobjBackgroundWorker">backgroundworker</param>
        /// <param name="pstrComments">comments</param>
        /// <returns></returns>
        public string UploadFileNewVersion(string pstrLocalFile, string pstrFileID, string pstrClientVersionNo, string pstrHeaderFileName, ref BackgroundWorker pobjBackgroundWorker, string pstrComments = null)
        {
            SoldaFenWrapper loSoldaFen;
            string lstrResponse = string.Empty;
            string extension = string.Empty;

            extension = Path.GetExtension(pstrLocalFile);
            try
            {
                // The new version replaces the attachment named by pstrFileID. The client's
                // version number is sent along with it.
                string lstrRequestURL = mstrServerURL + "/fu?fileAction=upload_new_version&replace_attachment_id=" + pstrFileID + "&client_version_no="
                                         + pstrClientVersionNo;

                loSoldaFen = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, lstrRequestURL);
                lstrResponse = loSoldaFen.HttpUploadFile(pstrLocalFile, pstrHeaderFileName, "file", Helper.GetContentType(extension), ref pobjBackgroundWorker);
            }
            catch (System.Net.WebException webEx)
            {
                // Unlike the other uploads, both catch blocks swallow the exception. A failed
                // upload returns an empty string instead of throwing.
                if (mblnIsNetWorkConnected)
                {
                    if (webEx.Status.ToString().ToUpper() == "TIMEOUT")
                    {
                        System.Windows.Forms.MessageBox.Show("Operation timed out. Please try again.", "Operation Timedout", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged with its message only. Nothing is rethrown.
                Helper.WriteToLogFile("Connector.cs -  UploadFileNewVersion()  " + ex.Message, LoggingLevel.ERROR);
            }
            return lstrResponse;
        }
        public string getNotificationFeedList(string pstrOffset, int Page, bool pblnupdateUI)
        {
            SoldaFenWrapper loSoldaFen;
            string lstrOrgStructXml = string.Empty;
            string lstrURL = string.Empty;

            // Page-based v2 notifications, 20 items per page. Example: Page 3 requests
            // limit=20&page=3.
            lstrURL = mstrServerURL + "/api/v2/users/notifications.json?limit=20&page=" +Page;



            string lstrServerXml = string.Empty;
            loSoldaFen = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, lstrURL);

            loSoldaFen.mstrFormName = FormName;
            loSoldaFen.updateUI = pblnupdateUI;
            loSoldaFen.strOffsetValue = pstrOffset;
            // The page number is also stored as strUpdated_at text, so it travels with the queued
            // request.
            loSoldaFen.strUpdated_at = Page+"";
            // Queued under ETransNotificationFeedList, so the reply is not read here and the
            // method returns an empty string.
            loSoldaFen.GetResponseUsingQueue(GET_METHOD, lstrServerXml, serverError, TransactionType.ETransNotificationFeedList, false);
            return lstrOrgStructXml;

        }
        public string getNotificationFeedList_Unread(string pstrOffset, int Page, bool pblnupdateUI)
        {
            SoldaFenWrapper loSoldaFen;
            string lstrOrgStructXml = string.Empty;
            string lstrURL = string.Empty;

            // Same as getNotificationFeedList except for the unread path. It uses the same
            // transaction type, so both replies arrive as the same kind of queued transaction.
            lstrURL = mstrServerURL + "/api/v2/users/notifications/unread.json?limit=20&page=" + Page;



            string lstrServerXml = string.Empty;
            loSoldaFen = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, lstrURL);

            loSoldaFen.mstrFormName = FormName;
            loSoldaFen.updateUI = pblnupdateUI;
            loSoldaFen.strOffsetValue = pstrOffset;
            loSoldaFen.strUpdated_at = Page + "";
            loSoldaFen.GetResponseUsingQueue(GET_METHOD, lstrServerXml, serverError, TransactionType.ETransNotificationFeedList, false);
            return lstrOrgStructXml;
        }

        public string getPrivateMessageFeedList(int Page, bool Refresh = false, string filter = "ALL")
        {
            SoldaFenWrapper loSoldaFen;
            string lstrOrgStructXml = string.Empty;
            string lstrURL = string.Empty;
            
            // The filter is matched case-insensitively. UNREAD adds filter=U and PINED adds
            // filter=P. Any other value, including the default ALL, sends no filter.
            if (filter.ToUpper().Equals("UNREAD"))
            {
                lstrURL = mstrServerURL + "/api/v2/users/notifications/direct_messages.json?limit=20&page=" + Page+"&filter=U";
            }
            else if(filter.ToUpper().Equals("PINED"))
            {
                lstrURL = mstrServerURL + "/api/v2/users/notifications/direct_messages.json?limit=20&page=" + Page + "&filter=P";
            }
            else
            {
                lstrURL = mstrServerURL + "/api/v2/users/notifications/direct_messages.json?limit=20&page=" + Page;
            }

            string lstrServerXml = string.Empty;
            loSoldaFen = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, lstrURL);

            loSoldaFen.mstrFormName = FormName;
            loSoldaFen.strUpdated_at = Page + "";
            // Passes the caller's Refresh flag to the wrapper. Unlike the other feed calls, this
            // one sets no offset value.
            loSoldaFen.Refresh = Refresh;
            loSoldaFen.GetResponseUsingQueue(GET_METHOD, lstrServerXml, serverError, TransactionType.ETransNotificationFeedList, false);
            return lstrOrgStructXml;

        }
        /// <summary>
        /// Offset-based requests to the older /api/users notifications endpoint, queued as
        /// ETransNotificationUnReadFeedList. The method always returns an empty string.
        /// </summary>
        public string getNotificationUnReadFeedList(string pstrOffset, string updated_at)
        {
            SoldaFenWrapper loSoldaFen;
            string lstrOrgStructXml = string.Empty;
            string lstrURL = string.Empty;

            // An empty offset means the first request: limit 20 and no updated_from.
            if (pstrOffset == string.Empty)
            {
                lstrURL = mstrServerURL + "/api/users/notifications.json?all_comments=N&limit=20&msg_limit=300";
            }
            else if (pstrOffset.ToString() != "10")
            {
                // Other offsets page with limit 50 from updated_at. Example: offset 30 gives
                // offset=30&limit=50&msg_limit=300&updated_from= followed by updated_at.
                lstrURL = mstrServerURL + "/api/users/notifications.json?all_comments=N&offset=" + pstrOffset + "&limit=50&msg_limit=300&updated_from=" + updated_at;
            }
            else
            {
                // Offset "10" is the one case sent with no limit parameter.
                lstrURL = mstrServerURL + "/api/users/notifications.json?all_comments=N&offset=" + pstrOffset + "&msg_limit=300&updated_from=" + updated_at;
            }
            string lstrServerXml = string.Empty;
            loSoldaFen = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, lstrURL);

            loSoldaFen.mstrFormName = FormName;
            loSoldaFen.strOffsetValue = pstrOffset;
            // The offset is stored on the wrapper, so it travels with the queued request.
            loSoldaFen.GetResponseUsingQueue(GET_METHOD, lstrServerXml, serverError, TransactionType.ETransNotificationUnReadFeedList, false);
            return lstrOrgStructXml;

        }
        #endregion


        #endregion
    }
}
