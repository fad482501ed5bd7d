/*
 * Loads Outlook contacts into the colleague list and polls for new chat messages so that chat tabs
 * open for them. A background thread runs fetchOutlookContact, and
 * createColleagueItemFromOutlookContacts turns Outlook items into colleague rows with presence
 * type 8 for the user's own domain or 10 for other domains. MergeOutlookcontacts copies the type-8
 * rows into a parent table on the UI thread. A second thread runs WhtsnewChat, whose reply arrives
 * in OnWhatsNewChatFetched; for each message it either refreshes an open tab or goes through
 * CheckCalliigueorGroupID and CrateTabChatScreen. SeldaTra.Constants.LAST_MESSAGE_RECEIVE_TIME is
 * shared between the request and the reply, and ConversationRepository.conversationList is pruned
 * along the way.
 */
using Microsoft.CSharp;
using DorteVan.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Threading;

namespace DorteVan
{
	public partial class UC_ChatColleaguesList : UserControl, IDisposable
	{
		/// <summary>
		/// Writes a level badge image URL into the current_level_img column of each given row. A
		/// null or empty array does nothing.
		/// </summary>
		private void UpdateLevelBadgesImageToMasterList(System.Data.DataRow[] datarowParam, string url)
		{
			if ((datarowParam == null ? false : datarowParam.Length > 0))
			{
				// Invoke is synchronous, so the rows are changed on the UI thread before this
				// method returns. Bound views may be listening to these rows.
				this.Dispatcher.Invoke(new UC_ChatColleaguesList.UpdaterDelegate(() =>
				{
					foreach (System.Data.DataRow dataRow in 
                        from dataRow in (IEnumerable<System.Data.DataRow>)datarowParam
						where dataRow != null
						select dataRow)
					{
						// A failure on one row is logged and does not stop the rest of the rows
						// from being updated.
						try
						{
							dataRow["current_level_img"] = url;
						}
						catch (Exception exception)
						{
							SeldaTra.Helper.WriteToLogFile(string.Concat("UpdateLevelBadgesImageToMasterList", url, "::", exception.Message), SeldaTra.LoggingLevel.Error, null, true);
						}
					}
				}), new object[0]);
			}
		}

		public void StartwhtsnewChatThread()
		{
            ThreadStart threadStart = null;
			try
			{
				// A running poll thread is aborted before a new one takes its place, so only one
				// poll runs from this control at a time.
				if (this.whtsnewThread != null
					&& this.whtsnewThread.IsAlive)
				{
					this.whtsnewThread.Abort();
				}

                UC_ChatColleaguesList object2 = this;
				object2.whtsnewThread = new Thread(threadStart ?? (threadStart = () => this.WhtsnewChat()));
				this.whtsnewThread.SetApartmentState(ApartmentState.STA);
				// If the user is not logged in, the field still holds a new thread, but it is
				// never started.
				if (SeldaTra.Constants.loggedInState == 1)
				{
					this.whtsnewThread.Start();
				}
			}
			catch (Exception ex)
			{
				SeldaTra.Helper.WriteToLogFile(string.Concat("StartwhtsnewChatThread", ex.Message.ToString()), SeldaTra.LoggingLevel.Error, null, true);
			}
		}

		public void StartFetchOutllokContactThread()
		{
            ThreadStart threadStart = null;
			try
			{
				// Users of type "G" never fetch Outlook contacts.
				if (this.MainFrameControl.CurrentSite.userType != "G")
				{
					// A fetch thread that is still running is aborted before its replacement is
					// created.
					if (this.outlookContactThread != null
						&& this.outlookContactThread.IsAlive)
					{
						this.outlookContactThread.Abort();
					}

                    UC_ChatColleaguesList object2 = this;
					object2.outlookContactThread = new Thread(threadStart ?? (threadStart = delegate()
					{
						// This inner catch logs errors thrown on the worker thread. The outer
						// catch only covers setting up the thread.
						try
						{
							this.fetchOutlookContact();
						}
						catch (Exception ex)
						{
							SeldaTra.Helper.WriteToLogFile(string.Concat("StartFetchOutllokContactThread - inside Ex_::", ex.Message.ToString()), SeldaTra.LoggingLevel.Error, null, true);
						}
					}));
					this.outlookContactThread.SetApartmentState(ApartmentState.STA);
					if (SeldaTra.Constants.loggedInState == 1)
					{
						this.outlookContactThread.Start();
					}
				}
			}
			catch (Exception ex2)
			{
				Exception exception = ex2;
				SeldaTra.Helper.WriteToLogFile(string.Concat("StartFetchOutllokContactThread", exception.Message.ToString()), SeldaTra.LoggingLevel.Error, null, true);
			}
		}

		public void fetchOutlookContact()
		{
			try
			{
				// Contacts are loaded only when employee invitation is enabled or the user type is
				// "S". The Office version reported by MSOFFICE_VERSION must also be 14 or higher.
				if (this.MainFrameControl.CurrentSite.isblnemployeeInvitationFlag
					|| this.MainFrameControl.CurrentSite.userType == "S")
				{
					if (SeldaTra.Constants.MSOFFICE_VERSION >= 14)
					{
						this.CreateOutlookContactList(this.chatColleagueMasterList);
					}
				}
			}
			catch (Exception ex)
			{
				SeldaTra.Helper.WriteToLogFile(string.Concat("inside CreateChatList createOutlookContactList Ex_", ex.Message.ToString()), SeldaTra.LoggingLevel.Error, null, true);
			}
		}

		/// <summary>
		/// Copies the same-domain Outlook rows (presence type 8) into pParentMasterList. It then
		/// logs to Google Analytics how many same-domain and other-domain (type 10) contacts were
		/// fetched.
		/// </summary>
		public void MergeOutlookcontacts(System.Data.DataTable pParentMasterList)
		{
			try
			{
				if (this.chatOutlookColleagueMasterList != null
					&& this.chatOutlookColleagueMasterList.Rows.Count > 0)
				{
					System.Data.DataRow[] dataRowArray = this.chatOutlookColleagueMasterList.Select(string.Concat("chatPresenceType='", 8, "'"));
					if (dataRowArray.Length > 0)
					{
						// CopyToDataTable creates a separate table, so the merge below takes
						// detached copies and not the source rows.
						System.Data.DataTable dataTable = dataRowArray.CopyToDataTable<System.Data.DataRow>();
						if (dataTable != null)
						{
							dataTable = dataTable.DefaultView.ToTable();
							System.Data.DataRow[] dataRowArray1 = this.chatColleagueMasterList.Select(string.Concat("chatPresenceType = '", 7, "'"));
							// A group header row is added only when the colleague list has no
							// type-7 row yet. This keeps the header from being added twice when
							// the merge runs again.
							if (dataRowArray1.Length == 0)
							{
								this.Addoutlooksamegroupheader(pParentMasterList, string.Empty);
							}
							object obj = null;
							try
							{
								// Taking the lock on chatColleagueMasterList serializes this merge
								// with any other code that locks the same table. The merge itself
								// still runs on the UI thread through Invoke.
								Monitor.Enter(obj = this.chatColleagueMasterList);
								this.Dispatcher.Invoke(new UC_ChatColleaguesList.UpdaterDelegate(() =>
								{
									try
									{
										pParentMasterList.Merge(dataTable);
									}
									catch (Exception exception)
									{
										SeldaTra.Helper.WriteToLogFile(string.Concat("MergeOutlookcontacts Ex_pParentMasterList.Merge", exception.Message.ToString()), SeldaTra.LoggingLevel.Error, null, true);
									}
								}), new object[0]);
							}
							finally
							{
								if (obj != null)
								{
									Monitor.Exit(obj);
								}
							}
						}
					}
					// The counts are taken from the full Outlook list, so they are logged even
					// when there were no type-8 rows to merge.
					int num = this.chatOutlookColleagueMasterList.Select(string.Concat("chatPresenceType='", 8, "'")).Length;
					SeldaTra.GoogleAnalyticsLogger.LogEvent("Colleagues List", "Fetched", "Outlook Same Domain", new int?(num), false);
					int num1 = this.chatOutlookColleagueMasterList.Select(string.Concat("chatPresenceType='", 10, "'")).Length;
					SeldaTra.GoogleAnalyticsLogger.LogEvent("Colleagues List", "Fetched", "Outlook Other Domain", new int?(num1), false);
				}
			}
			catch (Exception ex1)
			{
				Exception exception = ex1;
				SeldaTra.Helper.WriteToLogFile(string.Concat("MergeOutlookcontacts Ex_", exception.Message.ToString()), SeldaTra.LoggingLevel.Error, null, true);
			}
		}

		/// <summary>
		/// Adds one row to pParentMasterList for each qualifying Outlook contact and returns how
		/// many were same-domain and how many were other-domain. An address that is null, equals
		/// the user's own UserID (ignoring case) or is already in the list is skipped.
		/// </summary>
		public void createColleagueItemFromOutlookContacts(Microsoft.Office.Interop.Outlook.Items OutlookItems, System.Data.DataTable pParentMasterList, System.Data.DataTable pChatParentMasterList, out int psameDomainContactCount, out int potherDomainContactCount)
		{
			SeldaTra.Helper.WriteToLogFile("createColleagueItemFromOutlookContacts---1 ::", SeldaTra.LoggingLevel.Information, null, false);
            
			System.Data.DataRow dataRow;
			int num = 0;
			int num1 = 0;
			string str = this.MainFrameControl.CurrentSite.domain_email_name;
			// Outlook collections are 1-based, so the loop counts from 0 and reads item i + 1. Any
			// item that throws, for example when it cannot be cast to ContactItem, is logged and
			// skipped.
			for (int i = 0; i < OutlookItems.Count; i++)
			{
				try
				{
                    Microsoft.Office.Interop.Outlook.ContactItem outlookContacts = (Microsoft.Office.Interop.Outlook.ContactItem)OutlookItems[i + 1];
					SeldaTra.Helper.WriteToLogFile(string.Concat("createColleagueItemFromOutlookContacts---2 ::", outlookContacts.FullName), SeldaTra.LoggingLevel.Information, null, false);

					if ((outlookContacts.Email1Address != null
						&& outlookContacts.Email1Address.ToLower() != this.MainFrameControl.CurrentSite.UserID.ToLower()))
					{
                        // Single quotes are doubled so that an address such as o'neil@x works
                        // inside the quoted DataTable.Select filter.
                        System.Data.DataRow[] dataRowArray = pParentMasterList.Select(string.Concat("chatEmailID = '", outlookContacts.Email1Address.Replace("'", "''"), "'"));
						if (dataRowArray.Length == 0)
						{
							dataRow = pParentMasterList.NewRow();
							dataRow["chatColleagueID"] = outlookContacts.Email1Address;
							dataRow["chatWebURL"] = "false";
							dataRow["chatEmailID"] = outlookContacts.Email1Address;
							string contactName = UC_ChatColleaguesList.GetContactName(outlookContacts);
							if (outlookContacts.HasPicture)
							{
								dataRow["chatPhoto"] = UC_ChatColleaguesList.GetContactPicturePath(outlookContacts, string.Concat(SeldaTra.Helper.GetFenroDorDataPath(), "\\Temp\\"));
								dataRow["gridProfileImageVisibility"] = "Visible";
								dataRow["gridProfilePlaceHolderVisibility"] = "Collapsed";
							}
							else
							{
								dataRow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
								dataRow["ProfileNameForPlaceholder"] = SeldaTra.Helper.GetUserNameForPlaceHolder(contactName, "chat").ToUpper();
								// Next(0, 9) returns 0 through 8, which picks one of the first
								// nine placeholder colours at random.
								dataRow["gridProfilePlaceHolderColor"] = SeldaTra.Helper.ProfilePlaceHolderGridColor[Convert.ToInt16((new Random()).Next(0, 9))];
								dataRow["gridProfileImageVisibility"] = "Collapsed";
								dataRow["gridProfilePlaceHolderVisibility"] = "Visible";
							}
							dataRow["chatPresence"] = 0;
							dataRow["NetworkContactsType"] = 2;
							dataRow["chatPresenceString"] = "Outlook";
							dataRow["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/contact_outlook.png";
							dataRow["chatconversation_type"] = "groupchat";
							dataRow["customStatusText"] = "Offline";
							if ((str != string.Empty
								&& outlookContacts.Email1Address.Contains(str)))
							{
								num++;
								dataRow["chatScreenname"] = SeldaTra.Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(contactName)));
								dataRow["chatPresenceType"] = 8;
								dataRow["chatPresenceImageVisibility"] = "Collapsed";
								dataRow["chatPresenceImageMobileVisibility"] = "Collapsed";
								dataRow["chatPresenceImageTeamVisibility"] = "Collapsed";
								dataRow["chatPresenceImageOutlookVisibility"] = "Visible";
								dataRow["chatType"] = (int)ChatType.Directchat;
								pParentMasterList.Rows.Add(dataRow);
							}
							else if (this.MainFrameControl.CurrentSite.isInviteSetting)
							{
								num1++;
								string fullName = outlookContacts.FullName;
								// The display name is "First Last" when both parts are non-null.
								// Otherwise it is FullName, and the email address if FullName is
								// empty.
								if ((outlookContacts.FirstName != null
									&& outlookContacts.LastName != null))
								{
									fullName = string.Concat(outlookContacts.FirstName, " ", outlookContacts.LastName);
								}
								if (string.IsNullOrEmpty(fullName))
								{
									fullName = outlookContacts.Email1Address;
								}
								dataRow["chatScreenname"] = SeldaTra.Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(fullName)));
								dataRow["chatPresenceType"] = 10;
								dataRow["chatPresenceImageVisibility"] = "Collapsed";
								dataRow["chatPresenceImageMobileVisibility"] = "Collapsed";
								dataRow["chatPresenceImageTeamVisibility"] = "Collapsed";
								dataRow["chatPresenceImageOutlookVisibility"] = "Visible";
								dataRow["chatType"] = (int)ChatType.Directchat;
								pParentMasterList.Rows.Add(dataRow);
							}
						}
					}
				}
				catch (Exception ex)
				{
					Exception exception = ex;
					SeldaTra.Helper.WriteToLogFile(string.Concat("createColleagueItemFromOutlookContacts Ex_", exception.Message.ToString()), SeldaTra.LoggingLevel.Error, null, true);
				}
			}
			psameDomainContactCount = num;
			potherDomainContactCount = num1;
		}

		/// <summary>
		/// Handles the reply to the what's-new request. It unsubscribes right away so that this
		/// handler runs only once per request, and it releases the request object at the end.
		/// </summary>
		public void OnWhatsNewChatFetched(object sender)
		{
			SoldaFen soldaFen = (SoldaFen)sender;
			soldaFen.mobjConnector.WhtsNewChatResponseEvent -= new FenroDorJsonConnector.NotifyWhtsNewChatResponseEvent(this.OnWhatsNewChatFetched);
			FenroDorJsonConnector fenroDorJsonConnector = new FenroDorJsonConnector(this.MainFrameControl.CurrentSite.URL);
			string str = soldaFen.requestData.strResponse;
			System.Data.DataSet dataSetFromJSON = null;
			// An empty reply is only released and is not parsed.
			if (!(str != string.Empty))
			{
				soldaFen.nullifySoldaFenDataObject(soldaFen);
			}
			else
			{
				dataSetFromJSON = fenroDorJsonConnector.GetDataSetFromJSON(str);
				// && binds tighter than ||, so the timeout test applies only when requestData is
				// not null. Either of the two refused-connection texts alone is enough to show the
				// error and return.
				if ((str.ToLower().Contains("no connection could be made because the target machine actively refused it")
					|| str.ToLower().Contains("the remote name could not be resolved")
					|| soldaFen.requestData != null
					&& soldaFen.requestData.strServerError == "SERVERTIMEOUT"))
				{
					SeldaTra.Helper.WriteToLogFile(string.Concat("createChatList calling ShowRequestProcessingError 6= ", soldaFen.mobjConnector.serverError), SeldaTra.LoggingLevel.Error, null, false);
					this.ShowRequestProcessingError(true);
					return;
				}
				else if (dataSetFromJSON.Tables["messages"] != null)
				{
					System.Data.DataTable item = dataSetFromJSON.Tables["messages"];
					// After sorting newest first, row 0 holds the latest created_at. That value
					// becomes the starting point for the next poll.
					item.DefaultView.Sort = "created_at DESC";
					item = item.DefaultView.ToTable();
					if (item.Rows.Count > 0)
					{
						SeldaTra.Constants.LAST_MESSAGE_RECEIVE_TIME = item.Rows[0]["created_at"].ToString();
					}
					for (int i = 0; i < item.Rows.Count; i++)
					{
						SeldaTra.Constants.LAST_MESSAGE_RECEIVE_TIME = item.Rows[0]["created_at"].ToString();
						bool IsTabscreenOpen = false;
						string str1 = item.Rows[i]["id"].ToString();
						string str2 = item.Rows[i]["user_id"].ToString();
						string str3 = item.Rows[i]["user_name"].ToString();
						string str4 = item.Rows[i]["to_user_id"].ToString();
						if (this.MainFrameControl.tabchatscreen != null)
						{
							// Invoke blocks until RefreshChatScreen returns, so IsTabscreenOpen is
							// set before the test below reads it.
							this.Dispatcher.Invoke(new UC_ChatColleaguesList.UpdaterDelegate(() =>
							{
								try
								{
									IsTabscreenOpen = this.MainFrameControl.tabchatscreen.RefreshChatScreen(str1);
								}
								catch (Exception exception1)
								{
									Exception exception = exception1;
									SeldaTra.Helper.WriteToLogFile(string.Concat("WhtsnewChat  Ex_", exception.Message.ToString()), SeldaTra.LoggingLevel.Error, null, true);
								}
							}), new object[0]);
						}
						if (!IsTabscreenOpen)
						{
							// For one-to-one messages, any cached conversation is found by the
							// sender's user_id and then by the row id, and it is removed. For
							// group messages only the row id is used, and it is also passed on as
							// the conversation ID.
							if (item.Rows[i]["is_group"].ToString().ToLower() == "false")
							{
								ConversationData conversationDatum = ConversationRepository.GetConversationWithUserID(str2);
								if (conversationDatum == null)
								{
									conversationDatum = ConversationRepository.GetConversation(str1);
								}
								if (conversationDatum != null)
								{
									ConversationRepository.conversationList.Remove(conversationDatum);
								}
								this.CheckCalliigueorGroupID(str2, str3, item.Rows[i]["is_group"].ToString(), str4);
							}
							else
							{
								ConversationData conversation = ConversationRepository.GetConversation(str1);
								if (conversation != null)
								{
									ConversationRepository.conversationList.Remove(conversation);
								}
								this.CheckCalliigueorGroupID(str1, str3, item.Rows[i]["is_group"].ToString(), str4);
							}
						}
					}
					// When more than ten messages arrive in one reply, the tab chat window is
					// maximized.
					if (item.Rows.Count > 10)
					{
						this.Dispatcher.BeginInvoke(new System.Action(() => this.mobjMainFrameControl.tabchatscreen.WindowState = WindowState.Maximized), new object[0]);
					}
				}
				soldaFen.nullifySoldaFenDataObject(soldaFen);
			}
		}

		/// <summary>
		/// Nothing is requested until a last-message time has been recorded. The reply goes to
		/// OnWhatsNewChatFetched through the connector's event.
		/// </summary>
		public void WhtsnewChat()
		{
			if ((SeldaTra.Constants.LAST_MESSAGE_RECEIVE_TIME != string.Empty
				&& !SeldaTra.Constants.LAST_MESSAGE_RECEIVE_TIME.Equals("")))
			{
				FenroDorJsonConnector fenroDorJsonConnector = null;
				fenroDorJsonConnector = new FenroDorJsonConnector(this.MainFrameControl.CurrentSite.URL);
				fenroDorJsonConnector.WhtsNewChatResponseEvent += new FenroDorJsonConnector.NotifyWhtsNewChatResponseEvent(this.OnWhatsNewChatFetched);
				fenroDorJsonConnector.getWhatsNewChatList(this.MainFrameControl.domainID, SeldaTra.Constants.LAST_MESSAGE_RECEIVE_TIME);
			}
		}

		/// <summary>
		/// Opens a chat tab for a message. An existing 'chat' row for ID is used if there is one
		/// and ID is not the current user; otherwise a new row is filled in.
		/// </summary>
		public void CheckCalliigueorGroupID(string ID, string chatorGroupName, string Isgroup, string to_user_ID)
		{
			// Quotes are doubled for the Select filter, and a null ID stays null.
			string escapedID = ID == null ? null : ID.Replace("'", "''");
			if ((this.chatColleagueMasterList != null
				&& this.MainFrameControl.CurrentSite.UserPrimaryID != ID
				&& this.chatColleagueMasterList.Select(string.Concat("chatColleagueID='", escapedID, "' and chatconversation_type='chat'")).Length > 0))
			{
                System.Data.DataRow[] strArrays = this.chatColleagueMasterList.Select(string.Concat("chatColleagueID='", escapedID, "' and chatconversation_type='chat'"));
				if (strArrays != null
					&& strArrays.Length > 0)
				{
					System.Data.DataRow dataRow = strArrays[0];
					if (dataRow != null)
					{
						this.CrateTabChatScreen(dataRow);
					}
				}
			}
			else
			{
				System.Data.DataRow newRow = null;
				if (this.chatColleagueMasterList != null)
				{
					// NewRow only creates a row with the table's schema. The row is never added to
					// chatColleagueMasterList and only carries values to CrateTabChatScreen.
					newRow = this.chatColleagueMasterList.NewRow();
				}
				if (newRow != null)
				{
					if ((Isgroup.ToLower() != "false"
						|| this.MainFrameControl.CurrentSite.UserPrimaryID != ID))
					{
						newRow["chatColleagueID"] = ID;
					}
					else if (to_user_ID == string.Empty)
					{
						newRow["chatColleagueID"] = ID;
					}
					else
					{
						newRow["chatColleagueID"] = to_user_ID;
						ConversationData conversationWithUserID = ConversationRepository.GetConversationWithUserID(to_user_ID);
						if (conversationWithUserID != null)
						{
							ConversationRepository.conversationList.Remove(conversationWithUserID);
						}
					}

                    System.Data.DataRow obj = newRow;
					if ((obj["chatColleagueID"] != null))
					{
						newRow["chatScreenname"] = SeldaTra.Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(chatorGroupName)));
						// Only an exact "true" (ignoring case) marks the row as an ad-hoc group
						// chat. Any other value leaves chatType at its default.
						if (Isgroup.ToLower() == "true")
						{
							newRow["chatType"] = (int)ChatType.GroupChat;
							newRow["conv_sub_type"] = "ADHOC";
						}
						this.CrateTabChatScreen(newRow);
						return;
					}
				}
			}
		}

		/// <summary>
		/// Builds ConversationData from a colleague row and opens it through InitiliazeChatScreen
		/// on the UI thread.
		/// </summary>
		public void CrateTabChatScreen(System.Data.DataRow row)
		{
			ConversationData conversationDatum = new ConversationData(string.Empty)
			{
				userID = row["chatColleagueID"].ToString(),
				userName = row["chatScreenname"].ToString()
			};
			// Both the GroupChat enum value, compared as its number in text form, and the text
			// "huddle" count as group conversations.
			if ((row["chatType"].ToString() == ((int)ChatType.GroupChat).ToString()
				|| row["chatType"].ToString() == "huddle".ToString()))
			{
				// The object is created with an empty id, so group conversations take the
				// colleague ID as their id.
				if (conversationDatum.id == string.Empty)
				{
					conversationDatum.id = conversationDatum.userID;
				}
				conversationDatum.type = "groupchat";
				conversationDatum.sub_type = row["conv_sub_type"].ToString();
			}
			else
			{
				conversationDatum.type = "chat";
			}
			this.Dispatcher.Invoke(new UC_ChatColleaguesList.UpdaterDelegate(() => this.InitiliazeChatScreen(conversationDatum)), new object[0]);
		}
	}
}
