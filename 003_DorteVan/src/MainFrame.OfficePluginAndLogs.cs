/*
 * Adapts the main frame to the current domain's settings and keeps several background chores
 * running. It relabels UI text from the site's profile labels and opens the premium and security
 * windows as single reusable owned windows. Timer handlers hide message banners, prune old log
 * files, refresh domain configuration once a day and rescan the sync folder. Most sync calls are
 * forwarded to mainFrameSync and do nothing when it is null. The Office plugin is switched by
 * running FenroDor.exe, which counts as success only on exit code 100. Log bundles are zipped and
 * copied to the desktop, with CurrentSite, emailLogFilePath and createEmailwithLogsIsInProcess
 * shared between these paths.
 */
using Hardcodet.Wpf.TaskbarNotification;
using FenroDorCommons;
using DrareTo;
using SeldaTra;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using WF = System.Windows.Forms;

namespace DorteVan
{
	public partial class MainFrame : UserControl, INotifyPropertyChanged, IDisposable
	{
		/// <summary>
		/// Takes the plural and singular labels from CurrentSite and falls back to "Co-workers" and
		/// "Co-worker" when there is no site or a label is empty; the plural feeds the invite
		/// tooltip and the list header, the singular the name prompt.
		/// </summary>
		public void setProfileLableAsPerDomainSettings()
		{
			string strPluralProfileLabelSingular = string.Empty;        
			if (null != CurrentSite && !string.IsNullOrEmpty(CurrentSite.profile_label_plural))
			{
				strPluralProfileLabelSingular = CurrentSite.profile_label_plural;
			}
			else
			{
				strPluralProfileLabelSingular = "Co-workers";
			}

			this.chatAddMenuBar.mnuInviteColleagues.ToolTip = string.Format("Invite {0}", strPluralProfileLabelSingular);
			string strSingularProfileLabelSingular = string.Empty;
			if (null != CurrentSite && !string.IsNullOrEmpty(CurrentSite.profile_label_singular))
			{
				strSingularProfileLabelSingular = CurrentSite.profile_label_singular;
			}
			else
			{
				strSingularProfileLabelSingular = "Co-worker";
			}

			// Replaces the shared format string in place with its text formatted with the singular
			// label, rather than keeping a separate formatted copy.
			Constants.STR_ENTER_COLLEAGUE_NAME_TEAM_NAME = string.Format(Constants.STR_ENTER_COLLEAGUE_NAME_TEAM_NAME, strSingularProfileLabelSingular);
			this.chatColleaguesListControl.UpdateString(string.Format("{0} & Groups", strPluralProfileLabelSingular));
		}
		/// <summary>
		/// Answers an invalid-session event from the inbox tab by reloading the chat inbox
		/// silently, without showing anything to the user.
		/// </summary>
		public void InvalidSessionHandler_invalidSessionEventInboxTab(object sender)
		{
			this.SilentRefreshChatInbox();
		}

		/// <summary>
		/// Like the other sync wrappers below, this only forwards to mainFrameSync and quietly does
		/// nothing when no sync component exists.
		/// </summary>
		public void SetSyncTaskBarIconVisible(bool isSyncConfigured)
		{         
			if (null != mainFrameSync)
			{
				mainFrameSync.SetSyncTaskBarIconVisible(isSyncConfigured);
			}
		}

		public void updateSyncStatus()
		{
			if (null != mainFrameSync)
			{
				mainFrameSync.updateSyncStatus();
			}
		}

		/// <summary>
		///  Method to open premium feature info window
		/// </summary>
		internal void OpenPremiumFeatureWindow(string selectedTab)
		{
			// The window is created once and reused on later calls; setting Owner ties it to the
			// main application window, so it stays above that window and closes with it.
			if (PremiumFeaturesWindow == null)
			{
				PremiumFeaturesWindow = new PremiumFeaturesOCW(this);
				PremiumFeaturesWindow.Owner = this.mainApplicationWindowObject;
			}
			if (!PremiumFeaturesWindow.IsActive)
			{
				PremiumFeaturesWindow.Activate();
			}

			// The tab is selected before Show, so a reused window comes up on the requested tab
			// instead of the last one used.
			PremiumFeaturesWindow.SetSelectedTab(selectedTab);
			PremiumFeaturesWindow.Show();
		}
		/// <summary>
		///  Method to open Security Info window
		/// </summary>
		internal void OpenSecurityLevelInfoWindow()
		{
			// Uses the same create-once, reuse pattern as the premium window, but any failure is
			// logged instead of reaching the caller.
			try
			{
				if (SecurityLevelInfoWindow == null)
				{
					SecurityLevelInfoWindow = new SecurityLevelInfo(this);
					SecurityLevelInfoWindow.Owner = this.mainApplicationWindowObject;
				}
				if (!SecurityLevelInfoWindow.IsActive)
				{
					SecurityLevelInfoWindow.Activate();
				}
				SecurityLevelInfoWindow.Show();
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("UpdateSuccessfullLoginUI OpenSecurityLevelInfoWindow.cs ex::" + ex.Message, LoggingLevel.Level1, null, true);
			}
		}

		/// <summary>
		/// The finalizer runs Dispose on the finalizer thread whenever the object is collected, and
		/// not only when callers dispose it explicitly.
		/// </summary>
		~MainFrame()
		{
			Dispose();
		}
		/// <summary>
		/// Background-worker body that sends a ping message through SocketEngine; a send failure is
		/// logged and the worker ends normally.
		/// </summary>
		private void BroadcastJob_DoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				SocketEngine.Send("mfwtosync=ping");
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("MAinframe BroadcastJob_DoWork ex=" + ex.Message, LoggingLevel.Level1, null, true);
			}
		}

		/// <summary>
		/// Removes log files three or more days old from the application-data log folder, keeping
		/// any file whose name starts with "ErrorlogSyncRegHandler".
		/// </summary>
		private void deleteOldLogFiles()
		{

			try
			{
				string STR_LOGFILE_PATH = Helper.GetBelveTecApplicationDataPath() + LOG_FOLDER;
				DirectoryInfo directory = new DirectoryInfo(STR_LOGFILE_PATH);
				// Only the top level of the folder is listed; a missing folder or a failed Delete
				// jumps to the outer catch, and the remaining files are left unchecked.
				FileInfo[] fileinfo = directory.GetFiles();
				DateTime todate = DateTime.Now;
				DateTime logcreationdate = DateTime.Now;
				foreach (FileInfo info in fileinfo)
				{
					if (!info.Name.StartsWith("ErrorlogSyncRegHandler"))
					{
						logcreationdate = info.CreationTimeUtc;

						var difference = new TimeSpan(DateTime.Now.Ticks - logcreationdate.Ticks);
						// TimeSpan.Days truncates, so an age of 2 days 23 hours counts as 2 and
						// the file is kept until the next run.
						if (difference.Days >= 3)
						{
							info.Delete();
						}
					}
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("deleteOldLogFiles " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Level1, null, true);
			}
		}

		/// <summary>
		/// Adds every file and then every directory under path, searched recursively, to the
		/// caller's list; nothing is caught here, so an unreadable folder throws to the caller.
		/// </summary>
		private void FetchAllFilesFolders(String path, List<String> errorPath)
		{
			String[] files = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories);
			String[] dirs = Directory.GetDirectories(path, "*.*", SearchOption.AllDirectories);
			foreach (var file in files)
			{
				errorPath.Add(file);
			}
			foreach (var dir in dirs)
			{
				errorPath.Add(dir);
			}
		}
		/// <summary>
		/// Adds only the files directly inside folderPath to the list; subfolders and their
		/// contents are not included.
		/// </summary>
		public void IgnoreFiles(string folderPath, List<String> errorPaths)
		{
			String[] fileEntries = Directory.GetFiles(folderPath);
			foreach (var entry in fileEntries)
			{
				errorPaths.Add(entry);
			}
		}
		/// <summary>
		/// Reports false when no sync component exists, so every folder counts as unsynced in that
		/// case.
		/// </summary>
		private bool isSyncedFolder(string folderPath)
		{
			bool areSyncedFolder = false;
			if (null != mainFrameSync)
			{
				areSyncedFolder = mainFrameSync.isSyncedFolder(folderPath);
			}
			return areSyncedFolder;
		}
		private void Mainframe_Unloaded(object sender, RoutedEventArgs e)
		{

		}
		/// <summary>
		/// Passes the broadcast timer tick to the push-socket object when there is one; exceptions
		/// from it are logged and go no further.
		/// </summary>
		private void mBroadcastTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			try
			{
				if (mainFrame_Push_Socket != null)
				{
					mainFrame_Push_Socket.mBroadcastTimer_Elapsed(sender, e);
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("MAinframe mBroadcastTimer_Elapsed ex=" + ex.Message, LoggingLevel.Level1, null, true);
			}
		}


		#region EVENTHANDLER

		/// <summary>
		/// Each banner timer handler hides its grid and then stops its own timer, so a banner hides
		/// once per Start instead of on every interval.
		/// </summary>
		void MessageComposeGridHideTimer_Tick(object sender, EventArgs e)
		{
			try
			{
				Helper.WriteToLogFile("Inside MessageComposeGridHideTimer_Tick----", LoggingLevel.Level4, null, false);
				gridComposeMessage.Visibility = System.Windows.Visibility.Hidden;
				this.MessageComposeGridHideTimer.Stop();
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("MessageComposeGridHideTimer_Tick" + ex.Message, LoggingLevel.Level1, null, true);
			}
		}

		/// <summary>
		/// Same one-shot hide for the general message grid shown by the log-email flow and other
		/// messages.
		/// </summary>
		void MessageGridHideTimer_Tick(object sender, EventArgs e)
		{
			try
			{
				Helper.WriteToLogFile("Inside mainframe MessageGridHideTimer_Tick----", LoggingLevel.Level4, null, false);
				gridMessage.Visibility = System.Windows.Visibility.Hidden;
				this.MessageGridHideTimer.Stop();
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("MessageGridHideTimer_Tick" + ex.Message, LoggingLevel.Level1, null, true);
			}
		}

		/// <summary>
		/// Same one-shot hide for the import-contacts banner; unlike its neighbours, this handler
		/// writes no trace line first.
		/// </summary>
		void MessageImportContactscollGridHideTimer_Tick(object sender, EventArgs e)
		{
			try
			{
				gridImportContatsMessage.Visibility = Visibility.Hidden;
				MessageImportContactscollGridHideTimer.Stop();
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("MessageImportContactscollGridHideTimer_Tick" + ex.Message, LoggingLevel.Level1, null, true);
			}
		}


		/// <summary>
		/// Same one-shot hide for the invite-colleagues banner.
		/// </summary>
		void MessageInvitecollGridHideTimer_Tick(object sender, EventArgs e)
		{
			try
			{
				Helper.WriteToLogFile("Inside MessageInvitecollGridHideTimer_Tick----", LoggingLevel.Level4, null, false);
				gridInviteCollMessage.Visibility = Visibility.Hidden;
				MessageInvitecollGridHideTimer.Stop();
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("MessageInvitecollGridHideTimer_Tick" + ex.Message, LoggingLevel.Level1, null, true);
			}
		}

		void mobjClientUpgradeTimer_Tick(object sender, EventArgs e)
		{
			try
			{
				Helper.WriteToLogFile("Inside mobjClientUpgradeTimer_Tick----", LoggingLevel.Level4, null, false);
				// The timer is restarted with a 24-hour interval, so whatever the first interval
				// was, log pruning and the config refresh then run once a day.
				mobjClientUpgradeTimer.Stop();
				mobjClientUpgradeTimer.Interval = TimeSpan.FromHours(24);
				mobjClientUpgradeTimer.Start();
				deleteOldLogFiles();
				// The configuration call is made only when loggedInState is 1, while old log files
				// are deleted whatever the login state.
				if (Constants.loggedInState == 1)
				{
					callConfigurationAPIAndUpdateUI();
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("mobjClientUpgradeTimer_Tick MainFram.cs ex::" + ex.Message, LoggingLevel.Level1, null, true);
			}
		}
		/// <summary>
		/// Fetches domain settings, writes them into the stored account configuration together with
		/// its existing credentials and session, rebuilds CurrentSite from the saved document and
		/// queues a UI refresh only when a visible setting changed.
		/// </summary>
		public void callConfigurationAPIAndUpdateUI()
		{
			try
			{
				bool callConfigAPIPremium = false;
				string product_url = string.Empty;
				bool domain_enable_prefetch = false;
				bool delete_sync_status = false;
				string cssLinkForProduct = string.Empty;
				string product_external_Gif_link = string.Empty;
				string strEnableDeleteChat = string.Empty;
				bool premiumPlanType = false;
				string strEnableMessages = string.Empty;

				string strEnablePolls, strEnableKnowledgeBase, strEnableStatusUpdate, strEnableKnowledge;
				strEnablePolls = strEnableKnowledgeBase = strEnableStatusUpdate = strEnableKnowledge = string.Empty;

				// The feature flags start as true and the labels as empty; getDomainInformation
				// sets every one of them through its out parameters.
				bool domain_enable_messages = true;
				bool domain_enable_poll = true;
				bool domain_enable_question = true;
				bool enable_status_update = true;
				bool showTrending = false;

				string profile_label_singular = string.Empty;
				string profile_label_plural = string.Empty;

				string domain_enable_office_file_collaboration = string.Empty;
				string domain_enable_office_online_file_collaboration = string.Empty;
				string enable_office_live_server_file_collaboration = string.Empty;
				string source_integration_plugin = string.Empty;

				// The domain to query is the current site's URL, or Constants.CURRENT_URL when no
				// site is loaded yet.
				string strBrandingDomainURLtoDisplay = Constants.CURRENT_URL;

				if (CurrentSite != null)
				{
					strBrandingDomainURLtoDisplay = CurrentSite.URL;
				}
				getDomainInformation(strBrandingDomainURLtoDisplay, out callConfigAPIPremium, out domain_enable_prefetch, out delete_sync_status, out premiumPlanType,
					out cssLinkForProduct, out strEnableDeleteChat, out product_url, out product_external_Gif_link, out strEnableMessages,
					out strEnablePolls, out strEnableKnowledgeBase, out domain_enable_messages, out domain_enable_poll, out domain_enable_question,
					out enable_status_update, out profile_label_singular, out profile_label_plural, out showTrending, out strEnableStatusUpdate,
					out strEnableKnowledge, out domain_enable_office_file_collaboration, out domain_enable_office_online_file_collaboration,
					out enable_office_live_server_file_collaboration, out source_integration_plugin);

				AccountConfiguration oAccConfig = new AccountConfiguration(false);
				AccountDocument objAccountDocument = oAccConfig.GetDocumentDetails();

				// Values read from objAccountDocument are written back unchanged, so credentials,
				// cookies, session and push URLs stay as they were; only the domain-derived
				// arguments carry new values.
				oAccConfig.Add("FenroDor", objAccountDocument.pstrURL, objAccountDocument.pstrUserID,
					objAccountDocument.pstrPassword, string.Empty, string.Empty, 0, true, callConfigAPIPremium, domain_enable_prefetch,
					delete_sync_status, premiumPlanType, objAccountDocument.pstrCookies, true,
					objAccountDocument.puserPhoto, objAccountDocument.pUserName, objAccountDocument.pUserPrimaryID,
					objAccountDocument.pSessionID, objAccountDocument.ppushURL, objAccountDocument.EmailID, objAccountDocument.userType,
					objAccountDocument.domain_email_name, product_url, product_external_Gif_link, objAccountDocument.has_default_photo,
					objAccountDocument.userenable_sync, objAccountDocument.psecondaryPushUrl, objAccountDocument.lastSuccessPushURL,
					objAccountDocument.ISPremiumAccount, objAccountDocument.pstrUsersDomainURLS, objAccountDocument.domain_setting_delete_chat,
					objAccountDocument.domain_setting_delete_team, domain_enable_messages, domain_enable_poll, domain_enable_question, enable_status_update,
					profile_label_singular, profile_label_plural, objAccountDocument.msg_settings, showTrending, strEnableStatusUpdate, strEnableKnowledge,
					domain_enable_office_file_collaboration, domain_enable_office_online_file_collaboration,
					enable_office_live_server_file_collaboration, source_integration_plugin);


				// The document is read again so that GetSite below is built from what was just
				// saved.
				objAccountDocument = oAccConfig.GetDocumentDetails();

				bool isUIUpdateRequired = false;
				// Compares the old CurrentSite with the new values before it is replaced; if
				// CurrentSite is null this throws, the catch logs it, and the site is not updated.
				if (CurrentSite.domain_enable_messages != domain_enable_messages ||
					CurrentSite.domain_enable_poll != domain_enable_poll ||
					CurrentSite.domain_enable_question != domain_enable_question ||
					CurrentSite.enable_status_update != enable_status_update ||
					CurrentSite.profile_label_singular != profile_label_singular ||
					CurrentSite.profile_label_plural != profile_label_plural ||
					CurrentSite.domain_plan != product_url)
				{
					isUIUpdateRequired = true;
				}


				CurrentSite = GetSite(objAccountDocument);
				Constants.LOGGED_IN_USER_ID = CurrentSite.UserPrimaryID;


				if (isUIUpdateRequired)
				{
					// BeginInvoke queues the UI rebuild on the dispatcher thread and returns
					// without waiting for it to finish.
					this.Dispatcher.BeginInvoke((Action)(() =>
					{
						UpdateSuccessfullLoginUI();
					}));
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("callConfigurationAPIAndUpdateUI MainFram.cs ex::" + ex.Message, LoggingLevel.Level1, null, true);
			}
		}
		/// <summary>
		/// For each row, downloads the chat photo and, for group chats, writes the local path into
		/// the team master list under a lock; each row has its own try, so one failure does not
		/// stop the rest.
		/// </summary>
		private void RefreshImageThumbnail_Teams(DataTable prefresh_previewURL_dataTable, bool IsSearchCall)
		{
			try
			{
				int count = prefresh_previewURL_dataTable.Rows.Count;

				string strChatColleagueId = string.Empty;
				string strDownloadedPhotoPath = string.Empty;
				string strConversationType = string.Empty;
				for (int i = 0; i < count; i++)
				{
					try
					{
						// Stops processing as soon as the user is logged out (loggedInState 0) and
						// skips any remaining rows.
						if (Constants.loggedInState == 0) break;

						strConversationType = string.Empty;
						strDownloadedPhotoPath = string.Empty;
						string photo_URL = prefresh_previewURL_dataTable.Rows[i].Field<string>("chatPhoto");
						// This variable holds the row's chatconversation_type value; the check
						// below compares it with "groupchat".
						string use_default_colleague_photo = prefresh_previewURL_dataTable.Rows[i].Field<string>("chatconversation_type");

						strChatColleagueId = prefresh_previewURL_dataTable.Rows[i].Field<string>("chatColleagueID");
						if (photo_URL != null)
							strDownloadedPhotoPath = ImageThumbnail.DownlodChatImage(strChatColleagueId, photo_URL);

						// The master-list update happens only for group chats whose photo
						// downloaded to a non-empty path and only while the master list has rows.
						if ((strDownloadedPhotoPath != null) && (!strDownloadedPhotoPath.Equals(string.Empty)) && (use_default_colleague_photo == "groupchat")
								&& (null != chattEAMMasterList) && (0 < chattEAMMasterList.Rows.Count))
						{

							DataRow[] dr = chattEAMMasterList.Select("chatColleagueID='" + strChatColleagueId + "' and chatconversation_type='groupchat'");
							if (dr.Length > 0)
							{
								bool isCustomPhotoGroup = dr[0]["has_default_photo"].ToString().ToUpper() == "FALSE";
							}

							bool lockTaken = false;
							// The table reference is copied to a local so that Monitor.Exit
							// releases the same object that was locked, even if the field is
							// pointed at another table in the meantime.
							DataTable lockedMasterList = chattEAMMasterList;
							try
							{
								// Monitor.Enter with lockTaken sets the flag only once the lock is
								// held, so the finally block releases it only when it was actually
								// taken.
								Monitor.Enter(lockedMasterList, ref lockTaken);
								UpdateImageToMasterList_Teams(dr, strDownloadedPhotoPath, IsSearchCall);
							}
							finally
							{
								if (lockTaken)
									Monitor.Exit(lockedMasterList);
							}
						}
					}
					catch (Exception ex)
					{
						Helper.WriteToLogFile("RefreshImageThumbnail_Teams MainFram.cs ex::" + strChatColleagueId + "::" + strDownloadedPhotoPath + "::" +  ex.Message, LoggingLevel.Level1, null, true);
					}
				}
				// For non-search refreshes, the compose window's team member combo is rebuilt on
				// the UI thread, and Invoke waits until that is done.
				if (!IsSearchCall)
				{
					this.Dispatcher.Invoke((Action)(() =>
					{
						if (null != headertabUserControl && null != headertabUserControl.composewindow)
						{
							headertabUserControl.composewindow.SetTeamMemberCombo();
						}
					}));
				}

			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("RefreshImageThumbnail_Teams MainFram.cs ex::" + ex.Message, LoggingLevel.Level1, null, true);
			}
		}


		#endregion

		public void RefreshFenroDorSyncIcons(Boolean socketConnection)
		{

			// When the refresh comes from a socket connection and SocketEngineStatus says the
			// engine is down, the icons are left unchanged.
			if (socketConnection && !SocketEngineStatus.GetStatus())
				return;
			if (null != mainFrameSync)
			{
				mainFrameSync.RefreshFenroDorSyncIcons(socketConnection);
			}
		}
		/// <summary>
		/// Forwards to the login/logout UI helper when it exists; without it the menu is not
		/// touched.
		/// </summary>
		public void SetPremiumFeatureMenu()
		{
			if (updateUI_Login_Logout != null)
				updateUI_Login_Logout.SetPremiumFeatureMenu();
		}

		/// <summary>
		/// Opens the advanced settings as if the menu item were clicked; the click handler receives
		/// null sender and arguments.
		/// </summary>
		public void CallSettingswindowfromOfficeplugin()
		{
			this.headertabUserControl.mnuAdvanceSetting_Click(null, null);
		}
		/// <summary>
		/// Opens the preferences window directly on its About tab.
		/// </summary>
		public void CallAboutScreenFromOfficePlugin()
		{
			headertabUserControl.OpenPrefrenceWindow("SettingAboutTab");
		}

		/// <summary>
		/// Returns an empty list when no sync component exists or when traversal throws; the
		/// exception is logged without the flag that other handlers in this file pass.
		/// </summary>
		List<String> StartTraversing(String rootPath)
		{
			List<String> errorPaths = new List<string>();
			try
			{
				if (null != mainFrameSync)
				{
					errorPaths = mainFrameSync.StartTraversing(rootPath);
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("MainFrame---StartTraversing Ex_" + ex.Message, LoggingLevel.Level1, null, false);
			}
			return errorPaths;
		}

		/// <summary>
		/// The task text goes to the sync component unchanged; "quit" is used when the caller gives
		/// none.
		/// </summary>
		public void StopFenroDorSync(string task = "quit")
		{
			if (null != mainFrameSync)
			{
				mainFrameSync.StopFenroDorSync(task);
			}
		}

		public static bool IsRunningOnBattery
		{
			get
			{
				// True only when Windows reports the power line as Offline; Online and Unknown
				// both give false.
				return WF.SystemInformation.PowerStatus.PowerLineStatus == WF.PowerLineStatus.Offline;
			}
		}
		private void timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// The timer is stopped during the scan so a slow scan cannot overlap the next Elapsed
			// event, and it is started again at the end even after an exception.
			timer.Stop();
			try
			{
				// If the first run uses 30000 ms, it switches the timer to 120000 ms, so the scan
				// runs after 30 seconds and then every two minutes.
				if (timer.Interval == 30000)
				{
					timer.Interval = 120000;
				}

				if (isFenroDorSyncConfigured && Directory.Exists(Constants.FENRODORSYNCFOLDERPATH))
				{
					List<String> errorAttribsPaths = StartTraversing(Constants.FENRODORSYNCFOLDERPATH);
					if (null != errorAttribsPaths && 0 < errorAttribsPaths.Count)
					{
						foreach (String errorpath in errorAttribsPaths)
						{
							try
							{
								// Each reported path has its shell state refreshed separately, and
								// an error on one path is ignored so the others are still
								// processed.
								fenrodorsyncHandler.UpdateShell(errorpath);
							}
							catch (Exception)
							{

							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("MainFrame---timer_Elapsed Ex_" + ex.Message, LoggingLevel.Level1, null, false);
			}
			timer.Start();
		}

		/// <summary>
		/// Returns false when no sync component exists, and TraverseFolders below reads false as a
		/// reason to look into subfolders.
		/// </summary>
		bool TraverseFiles(string folderPath, List<String> errorPaths)
		{
			bool isEmptyFolder = false;
			if (null != mainFrameSync)
			{
				isEmptyFolder = mainFrameSync.TraverseFiles(folderPath, errorPaths);
			}
			return isEmptyFolder;
		}


		List<string> TraverseFolders(string folderPath, List<String> errorPaths)
		{
			String[] folderEntries = Directory.GetDirectories(folderPath);

			// Subfolders are visited only when TraverseFiles returns false for the root, and then
			// only the immediate subfolders, each through TraverseFiles alone with no deeper
			// recursion.
			if (!TraverseFiles(folderPath, errorPaths))
			{
				foreach (var subFolderPath in folderEntries)
				{
					TraverseFiles(subFolderPath, errorPaths);
				}
			}
			return errorPaths;
		}

		void UpdateSyncSummary(List<string> errorPaths)
		{
			if (null != mainFrameSync)
			{
				mainFrameSync.UpdateSyncSummary(errorPaths);
			}
		}

		/// <summary>
		/// Switches the Office plugin on or off; the preference window drops Topmost while dialogs
		/// are shown so it cannot hide them, and gets it back when the method finishes without
		/// throwing.
		/// </summary>
		public void SetEnableDisableOfflicePlugin(Boolean NewPluginValue, bool doSilently = false)
		{
			try
			{
				Boolean blnSuzccess = false;
				if (null != UC_HeaderTabs.preferenceWindow) UC_HeaderTabs.preferenceWindow.Topmost = false;

				if (doSilently == false)
				{
					// Disabling asks for a Yes/No confirmation first, while enabling goes straight
					// to the helper process.
					if (NewPluginValue == false)
					{
						string strMessage = String.Format("Are you sure you want to disable {0} Office Plugin and Outlook?", resBundle.GetString("CommonResourceBundle", "appTitle"));
						SeldaTra.ConnectorHelper.ShowMessage(strMessage, "Office Plugin", "YesNo", "Question", mainApplicationWindowObject);
						if (SeldaTra.ConnectorHelper.mstrResult.ToUpper() == "YES")
						{
							blnSuzccess = StartExeforEnableOrDisableOfficePlugin(NewPluginValue);
						}
						else
						{
							blnSuzccess = false;
						}
					}
					else
					{
						blnSuzccess = StartExeforEnableOrDisableOfficePlugin(NewPluginValue);
					}
					// On success the setting is saved, and if Word, Excel or PowerPoint processes
					// are running, the user is told to restart Office for the change to take
					// effect.
					if (blnSuzccess == true)
					{
						SeldaTra.DocUserConfig.document.isEnableOfficeplugin = NewPluginValue;
						SeldaTra.DocUserConfig.SaveUserDocumentConfig();
						Process[] prcWordapp = Process.GetProcessesByName("winword");
						Process[] prcExcelApp = Process.GetProcessesByName("excel");
						Process[] prcPPTApp = Process.GetProcessesByName("powerpoint");
						if (prcWordapp.Length > 0 || prcExcelApp.Length > 0 || prcPPTApp.Length > 0)
						{
							string strMessage = "";
							if (NewPluginValue)
							{
								strMessage = string.Format("Please close and relaunch Office to {0} {1} for Windows Office add-in.", "enable", resBundle.GetString("CommonResourceBundle", "appTitle"));
							}
							else
							{
								strMessage = string.Format("Please close and relaunch Office to {0} {1} for Windows Office add-in.", "disable", resBundle.GetString("CommonResourceBundle", "appTitle"));
							}
							SeldaTra.ConnectorHelper.ShowMessage(strMessage, resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "GreenCheckMark");
						}

					}
				}
				else
				{
					// The silent path skips confirmation, does not save the user config and shows
					// no restart notice; it only runs the helper.
					blnSuzccess = StartExeforEnableOrDisableOfficePlugin(NewPluginValue, doSilently);
				}

				if (null != UC_HeaderTabs.preferenceWindow) UC_HeaderTabs.preferenceWindow.Topmost = true;
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("SetEnableDisableOfflicePlugin Ex1_ " + ex.Message, LoggingLevel.Level1, null, true);
			}
		}
		/// <summary>
		/// Runs FenroDor.exe with "STARTSERVICE" from the running executable's folder, elevated
		/// through "runas" unless this is a per-user installation, and waits for it to exit.
		/// </summary>
		public Boolean StartExeforServiceStart()
		{
			try
			{
				string strAppPath = Environment.GetCommandLineArgs()[0];
				// Cuts the path after its last backslash to keep the folder and trailing
				// separator, so "dir\app.exe" becomes "dir\".
				strAppPath = strAppPath.Substring(0, strAppPath.LastIndexOf("\\") + 1);
				ProcessStartInfo startInfo = new ProcessStartInfo(strAppPath + "FenroDor.exe", "STARTSERVICE");

				if (!Helper.isPerUserInstallation())
				{
					startInfo.Verb = "runas";
				}
				Process process = Process.Start(startInfo);
				// WaitForExit blocks the calling thread until the helper ends; only exit code 100
				// counts as success.
				process.WaitForExit();
				if (process.ExitCode == 100)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("SetEnableDisableOfflicePlugin Ex2_" + ex.Message, LoggingLevel.Level1, null, true);
			}
			return false;
		}
		public Boolean StartExeforEnableOrDisableOfficePlugin(Boolean NewPluginValue, bool doSilently = false)
		{
			try
			{
				string strAppPath = Environment.GetCommandLineArgs()[0];
				strAppPath = strAppPath.Substring(0, strAppPath.LastIndexOf("\\") + 1);
				Helper.WriteToLogFile("StartExeforEnableOrDisableOfficePlugin::" + strAppPath, LoggingLevel.Level1, null, false);
				// The plugin state reaches the helper as bool.ToString(), so the argument is
				// "True" or "False".
				ProcessStartInfo startInfo = new ProcessStartInfo(strAppPath + "FenroDor.exe", NewPluginValue.ToString());
				if (!SeldaTra.Helper.isPerUserInstallation())
				{
					startInfo.Verb = "runas";
				}
				Process process = Process.Start(startInfo);
				process.WaitForExit();
				// Exit code 100 sets isEnableOutlook to the requested value, and any other code
				// sets it to false; this method only changes the in-memory document and does not
				// save it.
				if (process.ExitCode == 100)
				{
					if (NewPluginValue == true)
					{
						SeldaTra.DocUserConfig.document.isEnableOutlook = true;
						Helper.WriteToLogFile("StartExeforEnableOrDisableOfficePlugin:: Enable outlook" + strAppPath, LoggingLevel.Level1, null, false);
					}
					else
					{
						SeldaTra.DocUserConfig.document.isEnableOutlook = false;

						Helper.WriteToLogFile("StartExeforEnableOrDisableOfficePlugin:: Disable outllook" + strAppPath, LoggingLevel.Level1, null, false);
					}
					return true;
				}
				else
				{
					SeldaTra.DocUserConfig.document.isEnableOutlook = false;
					return false;
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("SetEnableDisableOfflicePlugin Ex3_" + ex.Message, LoggingLevel.Level1, null, true);
				// The error dialog is shown only for non-silent calls; both paths return false.
				if (doSilently == false)
				{
					SeldaTra.ConnectorHelper.ShowMessage("The request to Enable/Disable the OfficePlugin failed", resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error");
				}
			}
			return false;
		}
		public void StartSetEnableDisableOfflicePluginThread(Boolean NewPluginValue)
		{
			try
			{
				// A still-running earlier toggle is aborted with Thread.Abort before a new one
				// starts, so at most one toggle thread is kept in Officepluginthread.
				if (this.Officepluginthread != null && this.Officepluginthread.IsAlive == true)
				{
					this.Officepluginthread.Abort();
				}
				this.Officepluginthread = new Thread(() => SetEnableDisableOfflicePlugin(NewPluginValue));
				// STA apartment lets the message boxes shown during the toggle run on this worker
				// thread.
				this.Officepluginthread.SetApartmentState(ApartmentState.STA);
				this.Officepluginthread.Start();
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("StartSetEnableDisableOfflicePluginThread" + ex.Message, LoggingLevel.Level1, null, true);
			}
		}


		public void DisplayDefaultEmailLogsFailMessage(string strFileName = null)
		{

			// Without a file name, the zip is built asynchronously from the login form's URL and
			// ID and ends in displayEmailLogFailMessage; with a file name, that file is copied to
			// the desktop on the UI thread.
			if (string.IsNullOrEmpty(strFileName))
			{
				string url = string.Empty;
				string loginID = string.Empty;
				try
				{
					url = loginUserControl.txtDomainURL.Text;
					loginID = loginUserControl.txtLoginID.Text;
				}
				catch (Exception ex1)
				{
					Helper.WriteToLogFile("DisplayDefaultEmailLogsFailMessage--1 ex=" + ex1.Message, LoggingLevel.Level1, null, true);
				}
				DoLogWorkWithTwoArg worker = new DoLogWorkWithTwoArg(createLOGZIPFolder);
				// The delegate's BeginInvoke runs createLOGZIPFolder on a thread-pool thread with
				// openLocation false, so the fail message is the step that follows.
				worker.BeginInvoke(url, loginID, false, null, null);
			}
			else
			{
				errorInAttachingLogFile = 0;
				this.Dispatcher.BeginInvoke((Action)(() =>
				{
					try
					{
						if (null != UC_HeaderTabs.preferenceWindow)
						{
							UC_HeaderTabs.preferenceWindow.emailProgressBar.Visibility = Visibility.Hidden;
							UC_HeaderTabs.preferenceWindow.btnEmailLog.IsEnabled = true;
						}

						gridMessage.Visibility = Visibility.Hidden;
						createEmailwithLogsIsInProcess = false;
						emailLogFilePath = string.Empty;						
						string logFolderZipFile = strFileName;
						string mprstrFile = System.IO.Path.GetFileName(logFolderZipFile);
						string mprstrPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\" + mprstrFile;
						// File.Copy does not overwrite, so an existing file of the same name on
						// the desktop throws; that is logged and the message is not shown.
						System.IO.File.Copy(logFolderZipFile, mprstrPath);
						string strMessageSuccessfulAttachments = string.Format(Constants.STR_EMAILLOG_FAIL_MESSAGE, mprstrFile);
						SeldaTra.ConnectorHelper.ShowMessage(strMessageSuccessfulAttachments, resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", mainApplicationWindowObject);
					}
					catch (Exception ex)
					{
						Helper.WriteToLogFile("MainFrame.cs  DisplayDefaultEmailLogsFailMessage Ex_" + ex.Message, LoggingLevel.Level1, null, false);
					}
				}), DispatcherPriority.Normal);
			}

			try
			{
				// The log folder under the default download location is deleted recursively on
				// both paths once the work above has been started or queued.
				string folderLog = SeldaTra.Constants.STR_DEFAULT_DOWNLOAD_LOCATION + LOG_FOLDER;

				DirectoryInfo removableDirectory = new DirectoryInfo(folderLog);

				if (Directory.Exists(folderLog))
				{
					removableDirectory.Delete(true);
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("DisplayDefaultEmailLogsFailMessage ex=" + ex.Message, LoggingLevel.Level1, null, true);
			}

		}


		public void createLOGZIPFolder(string pstrURL, string pstrLoginID, bool openLocation)
		{
			// Zips the logs together with the report text from getEnvironmentVariableValue, stores
			// the path in emailLogFilePath, then queues either the fail message or opening the
			// folder on the UI thread.
			emailLogFilePath = Helper.createLogFolderAsZIP(getEnvironmentVariableValue(pstrURL, pstrLoginID));
			if (!openLocation)
			{
				this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DoLogWork(displayEmailLogFailMessage));
			}
			else
			{
				this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DoLogWork(OpenLogZIPFileLocation));
			}
		}

		/// <summary>
		/// Resets the preference window's progress bar and button, copies the zip in
		/// emailLogFilePath to the desktop and shows the fail message.
		/// </summary>
		public void displayEmailLogFailMessage()
		{
			if (null != UC_HeaderTabs.preferenceWindow)
			{
				UC_HeaderTabs.preferenceWindow.emailProgressBar.Visibility = Visibility.Hidden;
				UC_HeaderTabs.preferenceWindow.btnEmailLog.IsEnabled = true;
			}

			errorInAttachingLogFile = 0;
			try
			{
				string mprstrFile = System.IO.Path.GetFileName(emailLogFilePath);

				string mprstrPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\" + mprstrFile;
				System.IO.File.Copy(emailLogFilePath, mprstrPath);
				string strMessageSuccessfulAttachments = string.Format(Constants.STR_EMAILLOG_FAIL_MESSAGE, mprstrFile);
				SeldaTra.ConnectorHelper.ShowMessage(strMessageSuccessfulAttachments, resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", mainApplicationWindowObject);
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("MainFrame.cs  displayEmailLogFailMessage Ex_" + ex.Message, LoggingLevel.Level1, null, false);
			}
			// These resets run after the try, so the grid is hidden and the state is cleared even
			// when the copy or the message fails.
			gridMessage.Visibility = Visibility.Hidden;
			createEmailwithLogsIsInProcess = false;
			emailLogFilePath = string.Empty;
		}

		/// <summary>
		/// Builds the plain-text report header from CurrentSite and then appends EnvironmentInfo's
		/// text; with no site loaded, only the environment text is returned.
		/// </summary>
		public string getEnvironmentVariableValue(string pstrDomain, string pstrUserID)
		{
			try
			{
				string lstrText = string.Empty;
				if (CurrentSite != null)
				{
					lstrText = "Received report from " + CurrentSite.UserName + "\r\n\r\n";
					string lstrDomain = string.Empty;
					string lstrUserID = string.Empty;
					string lstrEmailID = string.Empty;

					lstrDomain = CurrentSite.URL;
					lstrUserID = CurrentSite.UserID;
					lstrEmailID = CurrentSite.EmailID;

					if (lstrUserID != string.Empty)
					{
						// The e-mail goes in brackets only when it is set and differs from the
						// user ID, e.g. user ID A with e-mail B gives "User Email: A(B)".
						if ((lstrEmailID != string.Empty) && (lstrUserID != lstrEmailID))
						{
							lstrText = lstrText + "User Email: " + lstrUserID + "(" + lstrEmailID + ")\r\n";
						}
						else
						{
							lstrText = lstrText + "User Email: " + lstrUserID + "\r\n";
						}
					}

					if (lstrDomain != string.Empty)
					{
						lstrText = lstrText + "Domain URL: " + lstrDomain + "\r\n";
					}
					// userType "S" is reported as Admin, and any other value as Network user.
					if (CurrentSite.userType == "S")
					{
						lstrText += "User Role: Admin \r\n\r\n";
					}
					else
					{
						lstrText += "User Role: Network user \r\n\r\n";
					}

					lstrText += "Product Name: Office Chat \r\n";
				}
				lstrText += EnvironmentInfo.EnvironmentToString();
				return lstrText;
			}
			catch
			{
				// Any exception while building the report returns an empty string, so the caller
				// receives no report text instead of an error.
				return "";
			}
		}
	}
}
