/*
 * Acts as the public entry point that other parts of the client, such as the Office plugin, file
 * search, Explorer and socket code, call on the main frame. Most methods forward to the sync,
 * push-socket, Office-plugin or change-password helper objects and do nothing when that helper is
 * null. The rest run their own logic on the WPF dispatcher: the upgrade-to-Enterprise response,
 * the daily upgrade timer, the email of zipped logs through Outlook, the sync tray-icon animation
 * and opening or reusing chat tabs. Dispose unhooks and clears the timers, including the static
 * ones shared by every instance, and releases held references.
 */
using DorteVan.Data;
using DorteVan.HelperClasses;
using DorteVan.Properties;
using DorteVan.WPFWindow;
using SeldaTra;
using Microsoft.Office.Core;
using Polenter.Serialization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net.WebSockets;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using WebSocketSharp;
using Unity;

namespace DorteVan
{
	public partial class MainFrame : UserControl, INotifyPropertyChanged, IDisposable
	{
		/// <summary>
		/// Sets the bar value from the percentage and sets the status text to "&lt;label&gt;
		/// &lt;transferred&gt; / &lt;total&gt;", with sizes formatted by Helper.GetFileSize. The
		/// array holds the total at index 0 and the transferred amount at index 1. With a null
		/// array, both sizes stay empty, so "Uploading" yields "Uploading  / ". The text goes
		/// through the text box's GetDottedPath before it is shown.
		/// </summary>
		public static void SetProgressBarStatus(string pstrUploadOrDownload, UC_FileStatusBar pobjProgressBarWindow, int pintProgressPercentage, long[] plngarrProgressdata)
		{
			pobjProgressBarWindow.prgBarStatus1.Value = (double)pintProgressPercentage;
			string totalSize = string.Empty;
			string transferredSize = string.Empty;
			if (plngarrProgressdata != null)
			{
				totalSize = Helper.GetFileSize((double)plngarrProgressdata[0]);
				transferredSize = Helper.GetFileSize((double)plngarrProgressdata[1]);
			}
			pobjProgressBarWindow.txtStatus.Text = pobjProgressBarWindow.txtStatus.GetDottedPath(pstrUploadOrDownload + " " + transferredSize + " / " + totalSize);
		}

		/// <summary>
		/// Like the sync wrappers that follow, this only forwards to mainFrameSync and silently
		/// does nothing when no sync component exists.
		/// </summary>
		public void ResetSyncMenuProcess()
		{
			if (this.mainFrameSync != null)
			{
				this.mainFrameSync.ResetSyncMenuProcess();
			}
		}

		/// <summary>
		/// Forwards to the push-socket helper and does nothing when it is absent.
		/// </summary>
		public void AfterSocketConnect()
		{
			if (this.mainFrame_Push_Socket != null)
			{
				this.mainFrame_Push_Socket.AfterSocketConnect();
			}
		}

		public void calculateSycedFolderList(string[] psyncedDirList)
		{
			if (this.mainFrameSync != null)
			{
				this.mainFrameSync.calculateSycedFolderList(psyncedDirList);
			}
		}

		/// <summary>
		/// Forwards to the Office plugin helper and is a no-op when that helper is null.
		/// </summary>
		public void CallChatfromOfficePlugin(string chatColleagueID, string chatScreenname, string chatType, string conv_sub_type)
		{
			if (this.mainFrame_OfficePlugin != null)
			{
				this.mainFrame_OfficePlugin.CallChatfromOfficePlugin(chatColleagueID, chatScreenname, chatType, conv_sub_type);
			}
		}

		public void CallDocumentInfofromOfficePlugin(string FileId, string FileName)
		{
			if (this.mainFrame_OfficePlugin != null)
			{
				this.mainFrame_OfficePlugin.CallDocumentInfofromOfficePlugin(FileId, FileName);
			}
		}

		public void CallForceSyncFromExplorer(string relativePath, bool Isfile)
		{
			if (this.mainFrameSync != null)
			{
				this.mainFrameSync.CallForceSyncFromExplorer(relativePath, Isfile);
			}
		}

		/// <summary>
		/// Runs pending finalizers first, so objects they release can be reclaimed by the
		/// collection that follows. Any exception is only logged.
		/// </summary>
		public void callGC()
		{
			try
			{
				GC.WaitForPendingFinalizers();
				GC.Collect();
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("callGC()----Exception: " + ex.Message, LoggingLevel.ErrorLogs, null, true);
			}
		}

		public void CallNewShareWindowfromOfficePlugin(string FileId, string FileName, string ShareLink, bool IsSharePublic, bool IsShare)
		{
			if (this.mainFrame_OfficePlugin != null)
			{
				this.mainFrame_OfficePlugin.CallNewShareWindowfromOfficePlugin(FileId, FileName, ShareLink, IsSharePublic, IsShare);
			}
		}

		/// <summary>
		/// Opens the share window for a search result. The local-path existence check runs before
		/// the path is rewritten, so it sees the full local path.
		/// </summary>
		public void CallShareWindowfromFileSearch(string FileId, string FileName, string ShareLink, string relativePath = "")
		{
			try
			{
				bool fileExists = false;
				if (relativePath != "")
				{
					fileExists = File.Exists(relativePath);
					// Strips the sync root and turns backslashes into slashes. For example, "<sync
					// root>\Docs\a b.txt" becomes "\Docs\a b.txt" and then "/Docs/a b.txt",
					// assuming the constant has no trailing separator.
					relativePath = relativePath.Replace(Constants.FENRODORSYNCFOLDERPATH, "");
					relativePath = relativePath.Replace('\\', '/');
				}
				// Percent-encodes the whole path, slashes included, so "/Docs/a b.txt" becomes
				// "%2FDocs%2Fa%20b.txt". An empty path stays empty.
				relativePath = Uri.EscapeDataString(relativePath);
				new ShareFileWindow(this, FileId, FileName, ShareLink, fileExists, relativePath)
				{
					Topmost = true
				}.Show();
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("CallShareWindowfromFileSearch  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.ErrorLogs, null, true);
			}
		}

		/// <summary>
		/// BeginInvoke queues the window creation on the control's dispatcher thread, where WPF
		/// windows must be created. The call returns before the window appears.
		/// </summary>
		public void CallShareWindowfromOfficePlugin(string FileId, string FileName, string ShareLink, string relativePath = "")
		{
			base.Dispatcher.BeginInvoke(new Action(delegate
				{
					new ComposeWindowTeamColleagues(this, FileId, FileName, ShareLink, relativePath)
						.Show();
				}), new object[0]);
		}

		public void OnCallUnLinkSyncApiResponse(object sender)
		{
			if (this.mainFrameSync != null)
			{
				this.mainFrameSync.OnCallUnLinkSyncApiResponse(sender);
			}
		}

		public void callUnlinkSyncAPIandUpdateUI(object windowObject)
		{
			if (this.mainFrameSync != null)
			{
				this.mainFrameSync.CallUnlinkSyncAPIandUpdateUI(windowObject);
			}
		}

		/// <summary>
		/// Handles the upgrade API reply on the dispatcher at Background priority, and all
		/// exceptions are logged.
		/// </summary>
		public void OnCallUpgradeToEnterpriseAPIResponse(object sender)
		{
			base.Dispatcher.BeginInvoke(new Action(delegate
				{
					try
					{
						SoldaFen soldaFen = (SoldaFen)sender;
						// Unsubscribes first, so this handler runs only once for each
						// subscription, even if the connector raises the event again.
						soldaFen.mobjConnector.callUpgradeToEnterpriseAPIResponseEvent -= this.OnCallUpgradeToEnterpriseAPIResponse;
						string strResponse = soldaFen.requestData.strResponse;
						object window = soldaFen.requestData.associateObject;
						// When the reply carries an "error" table and the domain is suspended or
						// the user is deactivated, logout is started and the method returns
						// without reaching nullifySoldaFenDataObject. An error reply that is not a
						// suspension falls through to the normal handling below.
						if (strResponse != string.Empty && soldaFen.mobjConnector.GetDataSetFromJSON(strResponse).Tables["error"] != null)
						{
							DataSet tempDataSet = soldaFen.mobjConnector.GetDataSetFromJSON(strResponse);
							bool isSuspended = this.checkDomainSuspendedOrUserDeActivated(tempDataSet);
							if (isSuspended)
							{
								this.Dispatcher.BeginInvoke(new Action(delegate
									{
										try
										{
											MainFrame.UpdateNotificationUIDelegate updateNotificationUIDelegate = new MainFrame.UpdateNotificationUIDelegate(this.footerUserControl.doLogout);
											// Calling BeginInvoke on the delegate runs doLogout
											// asynchronously, so getErrorMessageString runs
											// without waiting for the logout to finish.
											updateNotificationUIDelegate.BeginInvoke(null, null);
											this.getErrorMessageString(tempDataSet);
										}
										catch (Exception ex)
										{
											Helper.WriteToLogFile("MainFrame.cs  OnCallUpgradeToEnterpriseAPIResponse Ex_" + ex.Message, LoggingLevel.ErrorLogs, null, false);
										}
									}), new object[0]);
								return;
							}
						}
						ProcessStartInfo processStartInfo = new ProcessStartInfo();
						// An empty response skips both the browser and the message and goes
						// straight to releasing the request data.
						if (strResponse != string.Empty)
						{
							string upgradeUrl = string.Empty;
							string message = "Unable to fetch information. Please try again after some time.";
							DataSet dataSetFromJSON = soldaFen.mobjConnector.GetDataSetFromJSON(strResponse);
							// Reads upgrade_url and message only from the first row of
							// ms_response. Without that table, the fallback message is kept and
							// the URL stays empty.
							if (dataSetFromJSON.Tables["ms_response"] != null)
							{
								DataTable dataTable = dataSetFromJSON.Tables["ms_response"];
								upgradeUrl = dataTable.Rows[0]["upgrade_url"].ToString();
								message = dataTable.Rows[0]["message"].ToString();
							}
							if (upgradeUrl != null && upgradeUrl != string.Empty)
							{
								if (!upgradeUrl.StartsWith("http"))
								{
									upgradeUrl = "https://" + upgradeUrl;
								}
								processStartInfo.FileName = upgradeUrl;
								try
								{
									// Starting a process with a URL as FileName hands it to the
									// shell, which opens it in the default browser. A failure is
									// only logged.
									Process.Start(processStartInfo);
								}
								catch (Exception ex2)
								{
									Helper.WriteToLogFile("OnCallUpgradeToEnterpriseAPIResponse ex_1::" + ex2.Message, LoggingLevel.ErrorLogs, null, true);
								}
							}
							else
							{
								// With no URL, the server message or the fallback text is shown in
								// a dialog owned by the window passed along with the request.
								ConnectorHelper.ShowMessage(message, "Upgrade to Enterprise Plan", "OK", "GreenCheckMark", (Window)window, string.Empty, false, false, false);
							}
						}
						soldaFen.nullifySoldaFenDataObject(soldaFen);
					}
					catch (Exception ex3)
					{
						Helper.WriteToLogFile("MainFrame.cs  OnCallUpgradeToEnterpriseAPIResponse Ex_" + ex3.Message, LoggingLevel.ErrorLogs, null, false);
					}
				}), System.Windows.Threading.DispatcherPriority.Background, new object[0]);
		}

		/// <summary>
		/// The window argument is not used; the call acts as if the header's Upgrade Now menu item
		/// had been clicked.
		/// </summary>
		public void callUpgradeToEnterpriseAPI(object windowObject)
		{
			this.headertabUserControl.mnuUpgradeNow_Click(null, null);
		}

		public void ChangePassword(string strNewPassword, string currentPassword)
		{
			if (this.mainFrame_ChangePswd != null)
			{
				this.mainFrame_ChangePswd.ChangePassword(strNewPassword, currentPassword);
			}
		}

		public void ChangePasswordFlowUI(bool isAskedForOldPassword = false)
		{
			if (this.mainFrame_ChangePswd != null)
			{
				this.mainFrame_ChangePswd.ChangePasswordFlowUI(isAskedForOldPassword);
			}
		}

		public void checkandsetSyncedFoldersAreValid()
		{
			if (this.mainFrameSync != null)
			{
				this.mainFrameSync.CheckandsetSyncedFoldersAreValid();
			}
		}

		public void CheckConfigFileProp()
		{
			if (this.mainFrameSync != null)
			{
				this.mainFrameSync.CheckConfigFileProp();
			}
		}

		public bool checkFolderPresentInFenroDorSync(string folderName)
		{
			bool result = false;
			if (this.mainFrameSync != null)
			{
				result = this.mainFrameSync.CheckFolderPresentInFenroDorSync(folderName);
			}
			return result;
		}

		/// <summary>
		/// Queues an empty delegate on the dispatcher, so calling it has no visible effect.
		/// </summary>
		public void checkJSONResponseAndSetNetworkUnavailableGrid()
		{
			base.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(delegate
				{
				}), new object[0]);
		}

		public bool checkSyncConfiguredOrNot()
		{
			// With no sync component, this reports sync as configured (true), while
			// checkFolderPresentInFenroDorSync reports false.
			bool result = true;
			if (this.mainFrameSync != null)
			{
				result = this.mainFrameSync.CheckSyncConfiguredOrNot();
			}
			return result;
		}

		/// <summary>
		/// Schedules the periodic upgrade check from the stored app start time. The timer is static
		/// and is created only once, so later calls leave an existing timer untouched.
		/// </summary>
		public void ChkUpgrade()
		{
			try
			{
				if (DocUserConfig.document.appTimeStarted != null && DocUserConfig.document.appTimeStarted != string.Empty)
				{
					DateTime dateTime = Convert.ToDateTime(DocUserConfig.document.appTimeStarted);
					// The span is measured from the stored start time to now. Started 5 hours ago
					// gives Days 0 and Hours 5, so the first tick comes after 19 hours. Started 30
					// hours ago gives Days 1, so old log files are deleted and the interval is a
					// full 24 hours.
					TimeSpan timeSpan = new TimeSpan(DateTime.Now.Ticks - dateTime.Ticks);
					bool dayElapsed = false;
					if (timeSpan.Days >= 1)
					{
						this.deleteOldLogFiles();
						dayElapsed = true;
					}
					if (MainFrame.mobjClientUpgradeTimer == null)
					{
						MainFrame.mobjClientUpgradeTimer = new DispatcherTimer();
						int hoursLeft = 24 - timeSpan.Hours;
						// Keeps the interval at least one hour.
						if (hoursLeft <= 0)
						{
							hoursLeft = 1;
						}
						MainFrame.mobjClientUpgradeTimer.Interval = (dayElapsed ? TimeSpan.FromHours(24.0) : TimeSpan.FromHours((double)hoursLeft));
						MainFrame.mobjClientUpgradeTimer.Tick += this.mobjClientUpgradeTimer_Tick;
						MainFrame.mobjClientUpgradeTimer.Start();
					}
				}
				else
				{
					// On the first run, no start time is stored yet, so the current time is saved
					// to the user config and the timer starts with a plain 24-hour interval.
					DocUserConfig.document.appTimeStarted = DateTime.Now.ToString();
					DocUserConfig.SaveUserDocumentConfig();
					if (MainFrame.mobjClientUpgradeTimer == null)
					{
						MainFrame.mobjClientUpgradeTimer = new DispatcherTimer();
						MainFrame.mobjClientUpgradeTimer.Interval = TimeSpan.FromHours(24.0);
						MainFrame.mobjClientUpgradeTimer.Tick += this.mobjClientUpgradeTimer_Tick;
						MainFrame.mobjClientUpgradeTimer.Start();
					}
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("ChkUpgrade ex=" + ex.Message, LoggingLevel.FinerDebugging, null, false);
			}
		}

		/// <summary>
		/// A null preferences window falls back to the static one held by UC_HeaderTabs before the
		/// version check runs. The button argument is not used here.
		/// </summary>
		public void chkversionforfenrodor(System.Windows.Controls.Button btnCheckUpgrade, FenroDorPreferencesWindow windowObj, bool userClickUpgrade = false)
		{
			try
			{
				UpgradeVersion upgradeVersion = new UpgradeVersion();
				if (windowObj == null)
				{
					windowObj = UC_HeaderTabs.preferenceWindow;
				}
				upgradeVersion.chkversion(this, windowObj, userClickUpgrade);
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("chkversionforfenrodor ex=" + ex.Message, LoggingLevel.FinerDebugging, null, false);
			}
		}

		public void ClearMangoSyncCFGFile()
		{
			if (this.mainFrameSync != null)
			{
				this.mainFrameSync.ClearMangoSyncCFGFile();
			}
		}

		public void ClearMangoSyncDBFile()
		{
			if (this.mainFrameSync != null)
			{
				this.mainFrameSync.ClearMangoSyncDBFile();
			}
		}

		public void ClearMangoSyncSummary()
		{
			if (this.mainFrameSync != null)
			{
				this.mainFrameSync.ClearMangoSyncSummary();
			}
		}

		public void ClearRuntimeData()
		{
			if (this.mainFrameSync != null)
			{
				this.mainFrameSync.ClearRuntimeData();
			}
		}

		public void ClearSyncData()
		{
			if (this.mainFrameSync != null)
			{
				this.mainFrameSync.ClearSyncData();
			}
		}

		/// <summary>
		/// Builds an Outlook mail to support containing environment details and the zipped log
		/// folder. The static errorInAttachingLogFile decides whether the mail is shown: this
		/// method sets it to -1 for an oversized zip and to 1 for a failure, and leaves it
		/// unchanged otherwise.
		/// </summary>
		public void createEMailwithLogs(string pstrDomain, string pstrUserID)
		{
			string logFolderPath = Constants.STR_DEFAULT_DOWNLOAD_LOCATION + LOG_FOLDER;
			DirectoryInfo directoryInfo = new DirectoryInfo(logFolderPath);
			try
			{
				MainFrame.createEmailwithLogsIsInProcess = true;
				Microsoft.Office.Interop.Outlook.Application application = new Microsoft.Office.Interop.Outlook.Application();
				Microsoft.Office.Interop.Outlook.MailItem mailItem = null;
				mailItem = (Microsoft.Office.Interop.Outlook.MailItem)application.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem);
				mailItem.To = Constants.SupportEmail;
				string str = "Office Chat";
				str += this.getEnvironmentVariableValue(pstrDomain, pstrUserID);
				str += "\r\nLog files attached.";
				mailItem.Body = str;
				// The zip path is stored statically, so the failure message in the catch block can
				// point the user to it.
				string zipFilePath = Helper.createLogFolderAsZIP(str);
				MainFrame.emailLogFilePath = zipFilePath;
				if (File.Exists(zipFilePath))
				{
					FileInfo fileInfo = new FileInfo(zipFilePath);
					long fileLength = fileInfo.Length;
					// Zips larger than 20 MiB (20 × 1024 × 1024 bytes) are not attached and mark
					// the flag as -1.
					if (fileLength > 20971520L)
					{
						MainFrame.errorInAttachingLogFile = -1;
					}
					else
					{
						try
						{
							FileInfo attachmentInfo = new FileInfo(zipFilePath);
							mailItem.Attachments.Add(attachmentInfo.FullName, Missing.Value, Missing.Value, Missing.Value);
						}
						catch (Exception ex)
						{
							Helper.WriteToLogFile("MainFrame createEMailwithLogs--1 =" + ex.Message, LoggingLevel.ErrorLogs, null, true);
							MainFrame.errorInAttachingLogFile = 1;
						}
					}
				}
				// The mail is displayed only while the flag is 0. When the zip file does not
				// exist, no attachment is added, but the mail is still shown if the flag is 0.
				if (MainFrame.errorInAttachingLogFile == 0)
				{
					mailItem.Subject = this.resBundle.GetString("CommonResourceBundle", "str_dortevan") + " Log Files";
					mailItem.Display(Missing.Value);
					GoogleAnalyticsLogger.LogEvent("Global Actions", "Email Logs to Support", "Attaching Log File SUCCESS", null, false);
				}
				else
				{
					mailItem = null;
					GoogleAnalyticsLogger.LogEvent("Global Actions", "Email Logs to Support", "Attaching Log File Failed", null, false);
				}
			}
			catch (Exception ex2)
			{
				Helper.WriteToLogFile("Main Frame createEMailwithLogs =" + ex2.Message, LoggingLevel.ErrorLogs, null, true);
				MainFrame.errorInAttachingLogFile = 1;
				// Any interop failure, such as Outlook being unavailable, sets the flag to 1 and
				// shows the fallback message with the zip location.
				this.DisplayDefaultEmailLogsFailMessage(MainFrame.emailLogFilePath);
			}
		}

		public void CreateFolderConfigFile(StreamWriter sw, string createFolder, string folderName, string folderID, bool disable = false)
		{
			if (this.mainFrameSync != null)
			{
				this.mainFrameSync.CreateFolderConfigFile(sw, createFolder, folderName, folderID, disable);
			}
		}

		public void CreateFenroDorSyncRootFolderFile(string folderID)
		{
			if (this.mainFrameSync != null)
			{
				this.mainFrameSync.CreateFenroDorSyncRootFolderFile(folderID);
			}
		}

		public void CreateSyncFolderFile(string folderName, string folderID)
		{
			if (this.mainFrameSync != null)
			{
				this.mainFrameSync.CreateSyncFolderFile(folderName, folderID);
			}
		}

		/// <summary>
		/// Builds an id/filename/is_folder table of only the items whose role allows sharing. A
		/// single item is read from the "file" table, and several items from the "files" table.
		/// </summary>
		public DataTable CreateTableForAttachementControl(DataSet dataTableList, bool isFolder, bool singleFile_Folder)
		{
			DataTable dataTable = new DataTable();
			this.AddNewColumn(dataTable, "id");
			this.AddNewColumn(dataTable, "filename");
			this.AddNewColumn(dataTable, "is_folder");
			DataTable fileTable = dataTableList.Tables["file"];
			if (!singleFile_Folder)
			{
				fileTable = dataTableList.Tables["files"];
			}
			DataTable roleTable = dataTableList.Tables["role"];
			for (int i = 0; i < fileTable.Rows.Count; i++)
			{
				string fileID = fileTable.Rows[i]["file_Id"].ToString();
				// Quotes in the id are doubled to fit DataTable.Select filter syntax. Each file is
				// expected to have at least one matching role row, and only the first is read.
				DataRow[] roleRows = roleTable.Select("file_Id='" + fileID.Replace("'", "''") + "'");
				bool canShare = Convert.ToBoolean(roleRows[0]["can_share"].ToString());
				if (canShare)
				{
					DataRow dataRow = dataTable.NewRow();
					dataRow["id"] = (string)fileTable.Rows[i]["id"];
					dataRow["filename"] = (string)fileTable.Rows[i]["filename"];
					// For a list, is_folder is copied from each row. For a single item, it comes
					// from the isFolder argument as "true" or "false".
					if (!singleFile_Folder)
					{
						dataRow["is_folder"] = (string)fileTable.Rows[i]["is_folder"];
					}
					else if (singleFile_Folder)
					{
						if (isFolder)
						{
							dataRow["is_folder"] = "true";
						}
						else
						{
							dataRow["is_folder"] = "false";
						}
					}
					dataTable.Rows.Add(dataRow);
				}
			}
			return dataTable;
		}

		public void delete_fenrodorsync_config_folder_data()
		{
			if (this.mainFrameSync != null)
			{
				this.mainFrameSync.delete_fenrodorsync_config_folder_data();
			}
		}

		public void DeleteDatabase(string folderPath)
		{
			if (this.mainFrameSync != null)
			{
				this.mainFrameSync.DeleteDatabase(folderPath);
			}
		}

		public void deleteFoldersWhichAreNotSynced()
		{
			if (this.mainFrameSync != null)
			{
				this.mainFrameSync.deleteFoldersWhichAreNotSynced();
			}
		}

		public void deleteFenroDorSyncRelatedFiles()
		{
			if (this.mainFrameSync != null)
			{
				this.mainFrameSync.deleteFenroDorSyncRelatedFiles();
			}
		}

		/// <summary>
		/// Updates the sync tray icon on each tick, checking in priority order: socket down,
		/// resuming, paused, sync error, in progress, finished.
		/// </summary>
		public void dispatcherTimer_Tick(object sender, EventArgs e)
		{
			try
			{
				if (!this.isSocketAvailable)
				{
					this.RefreshFenroDorSyncIcons(false);
				}
				else if (Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS == "Sync Resuming")
				{
					this.SetNotificationIcon("Sync Resuming");
				}
				else if (this.mainApplicationWindowObject.pause || Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS == "Sync Paused")
				{
					this.SetNotificationIcon("Sync Paused");
				}
				else if (Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS == "Error in sync - ")
				{
					this.SetNotificationIcon("Error in sync - ");
				}
				else if (Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS != "EndSync" && Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS != "Up to date")
				{
					// While sync is in progress, each tick flips processSync and switches between
					// the sync4 and sync5 icons, which animates the tray icon. The flag still
					// flips when no tray icon exists.
					if (this.processSync)
					{
						if (this.SyncTaskBarIconHandle != null && this.SyncTaskBarIconHandle.MyNotifyIconSync != null)
						{
							this.SyncTaskBarIconHandle.MyNotifyIconSync.Icon = DorteVan.Properties.Resources.sync4;
						}
						this.processSync = false;
					}
					else
					{
						if (this.SyncTaskBarIconHandle != null && this.SyncTaskBarIconHandle.MyNotifyIconSync != null)
						{
							this.SyncTaskBarIconHandle.MyNotifyIconSync.Icon = DorteVan.Properties.Resources.sync5;
						}
						this.processSync = true;
					}
				}
				else
				{
					this.SetNotificationIcon("EndSync");
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("MainFrame dispatcherTimer_Tick ex=" + ex.Message, LoggingLevel.ErrorLogs, null, true);
			}
		}

		/// <summary>
		/// Opens a private-message compose window for the given user.
		/// </summary>
		private void PrivateMessage(string id, string name, string image)
		{
			ComposeWindow composeWindow = new ComposeWindow(this, "PRIVATEMESSAGE", id, name, image, "False");
			composeWindow.Show();
		}

		/// <summary>
		/// Set during the single retry in DisplayChatScreen, so a second failure is only logged
		/// instead of recursing again.
		/// </summary>
		private bool displayChatScreenRetrying;

		/// <summary>
		/// Shows the chat for a conversation, either by reusing the cached conversation and its
		/// open tab or by creating a new ChatScreen. Returns the screen in use, or null if the
		/// outer handler catches an exception.
		/// </summary>
		public ChatScreen DisplayChatScreen(ConversationData conversation)
		{
			try
			{
				ChatScreen chatScreen = null;
				bool newScreen = false;
				ConversationData displayedConversation = null;
				try
				{
					string chatKey = string.Empty;
					ConversationData existingConversation;
					// The lookup key is the conversation id when it is present, and the user id
					// otherwise.
					if (conversation.id != string.Empty)
					{
						existingConversation = ConversationRepository.GetConversation(conversation.id);
						chatKey = conversation.id;
					}
					else
					{
						existingConversation = ConversationRepository.GetConversationWithUserID(conversation.userID);
						chatKey = conversation.userID;
					}
					displayedConversation = existingConversation;
					if (existingConversation != null)
					{
						if (existingConversation.userName == string.Empty && conversation.userName != string.Empty)
						{
							existingConversation.userName = conversation.userName;
						}
						// Fields from the incoming conversation overwrite the cached one, but the
						// cached user name is replaced only when it is empty.
						existingConversation.mute = conversation.mute;
						existingConversation.mute_end_time = conversation.mute_end_time;
						existingConversation.has_default_photo = conversation.has_default_photo;
						existingConversation.sub_type = conversation.sub_type;
						bool creatorMissing = false;
						// Remembers whether the cached creator was unknown before it is
						// overwritten, so the more menu can be enabled once below.
						if (existingConversation.creator_id == string.Empty)
						{
							creatorMissing = true;
						}
						existingConversation.creator_id = conversation.creator_id;
						if (existingConversation.type == "groupchat" || existingConversation.type == "huddle")
						{
							// Group chats and huddles get a new screen only when no tab is open
							// for their id. Otherwise the existing tab is selected, and the tab
							// host is created on first use.
							if (!ChatManager.conversationList.Contains(existingConversation.id))
							{
								chatScreen = new ChatScreen(existingConversation, this, null);
							}
							else
							{
								if (this.tabchatscreen == null)
								{
									this.tabchatscreen = new TabChatScreen(this);
								}
								this.tabchatscreen.SetChatScreenObject(chatKey, null);
							}
							if (creatorMissing)
							{
								if (this.tabchatscreen != null && this.tabchatscreen.ChatTabControl.SelectedItem != null)
								{
									TabItem tabItem = this.tabchatscreen.ChatTabControl.SelectedItem as TabItem;
									if (tabItem != null)
									{
										ChatScreen selectedChatScreen = tabItem.Content as ChatScreen;
										if (selectedChatScreen != null)
										{
											selectedChatScreen.setMoreMenuVisibility(true);
										}
									}
								}
								creatorMissing = false;
							}
						}
						else if (!ChatManager.conversationList.Contains(existingConversation.id) && !ChatManager.conversationList.Contains(existingConversation.userID))
						{
							chatScreen = new ChatScreen(existingConversation, this, null);
						}
						else
						{
							// For an open one-to-one chat, the tab key is the user id whenever one
							// is set, and falls back to the conversation id.
							if (existingConversation.id == string.Empty)
							{
								chatKey = existingConversation.userID;
							}
							else
							{
								if (existingConversation.userID != string.Empty)
								{
									chatKey = existingConversation.userID;
								}
								else
								{
									chatKey = existingConversation.id;
								}
							}
							if (this.tabchatscreen == null)
							{
								this.tabchatscreen = new TabChatScreen(this);
							}
							this.tabchatscreen.SetChatScreenObject(chatKey, existingConversation);
						}
					}
					else
					{
						// The "#NEW#" placeholder user id selects the new-chat tab, and newScreen
						// tells showTabChatScreen to treat it as such.
						if (conversation.userID == "#NEW#")
						{
							this.tabchatscreen.SetChatScreenObject("#NEW#", existingConversation);
							newScreen = true;
						}
						else
						{
							// An unknown conversation is added to the repository before its screen
							// is built, so later calls find it there.
							displayedConversation = conversation;
							ConversationRepository.AddConversation(conversation);
							chatScreen = new ChatScreen(conversation, this, null);
						}
					}
					this.showTabChatScreen(chatScreen, true, newScreen);
				}
				catch (Exception ex)
				{
					Helper.WriteToLogFile("DisplayChatScreen Ex_::" + ex.Message, LoggingLevel.FinerDebugging, null, false);
					// On failure, the cached conversation is removed and the whole display runs
					// once more from scratch, which adds it back as a new conversation.
					if (conversation != null && !this.displayChatScreenRetrying)
					{
						ConversationRepository.conversationList.Remove(conversation);
						this.displayChatScreenRetrying = true;
						try
						{
							return this.DisplayChatScreen(conversation);
						}
						finally
						{
							this.displayChatScreenRetrying = false;
						}
					}
				}
				// When an existing tab was reused, the returned screen is whatever ChatScreen the
				// selected tab now holds.
				if (chatScreen == null && this.tabchatscreen != null)
				{
					TabItem currentTabItem = this.tabchatscreen.ChatTabControl.SelectedItem as TabItem;
					if (currentTabItem != null)
					{
						chatScreen = (currentTabItem.Content as ChatScreen);
					}
				}
				// Pending removeIDs are applied to the screen's menu once and then cleared, so a
				// later call does not apply them again.
				if (conversation.removeIDs != string.Empty)
				{
					chatScreen.setMenuBaseOnRemoveIDs(conversation.removeIDs);
					conversation.removeIDs = string.Empty;
				}
				// Messages are refreshed when the conversation shown is muted.
				if (displayedConversation != null && displayedConversation.mute)
				{
					chatScreen.RefreshChatMessages();
				}
				return chatScreen;
			}
			catch (Exception ex2)
			{
				Helper.WriteToLogFile("DisplayChatScreen11 Ex_::" + ex2.Message, LoggingLevel.FinerDebugging, null, false);
			}
			return null;
		}

		/// <summary>
		/// Unhooks each timer's Tick or Elapsed handler before stopping it and clearing the field,
		/// so no handler runs on a half-disposed frame. The upgrade, upgrade-logout and broadcast
		/// timers are static, so disposing one MainFrame also clears them for every other instance.
		/// </summary>
		public void Dispose()
		{
			if (this.updateUI_Login_Logout != null)
			{
				this.updateUI_Login_Logout.ClearMentionsData();
			}
			if (this.showAnimationTimer != null)
			{
				this.showAnimationTimer.Tick -= this.showAnimationTimerFetchingWait_Tick;
				this.showAnimationTimer.Stop();
				this.showAnimationTimer.IsEnabled = false;
				this.showAnimationTimer = null;
			}
			if (this.MessageGridHideTimer != null)
			{
				this.MessageGridHideTimer.Tick -= this.MessageGridHideTimer_Tick;
				this.MessageGridHideTimer.Stop();
				this.MessageGridHideTimer.IsEnabled = false;
				this.MessageGridHideTimer = null;
			}
			if (this.MessageComposeGridHideTimer != null)
			{
				this.MessageComposeGridHideTimer.Tick -= this.MessageComposeGridHideTimer_Tick;
				this.MessageComposeGridHideTimer.Stop();
				this.MessageComposeGridHideTimer.IsEnabled = false;
				this.MessageComposeGridHideTimer = null;
			}
			if (this.MessageInvitecollGridHideTimer != null)
			{
				this.MessageInvitecollGridHideTimer.Tick -= this.MessageInvitecollGridHideTimer_Tick;
				this.MessageInvitecollGridHideTimer.Stop();
				this.MessageInvitecollGridHideTimer.IsEnabled = false;
				this.MessageInvitecollGridHideTimer = null;
			}
			if (MainFrame.mobjClientUpgradeTimer != null)
			{
				MainFrame.mobjClientUpgradeTimer.Tick -= this.mobjClientUpgradeTimer_Tick;
				MainFrame.mobjClientUpgradeTimer.Stop();
				MainFrame.mobjClientUpgradeTimer.IsEnabled = false;
				MainFrame.mobjClientUpgradeTimer = null;
			}
			// The sync icon timer is cleared later on the dispatcher thread. Its handler is
			// removed before mainApplicationWindowObject is cleared, because dispatcherTimer_Tick
			// reads that object.
			base.Dispatcher.BeginInvoke(new Action(delegate
				{
					if (this.SyncdispatcherTimer != null)
					{
						this.SyncdispatcherTimer.Tick -= this.dispatcherTimer_Tick;
						this.SyncdispatcherTimer.Stop();
						this.SyncdispatcherTimer.IsEnabled = false;
						this.SyncdispatcherTimer = null;
					}
					this.mainApplicationWindowObject = null;
				}), new object[0]);
			// The System.Timers timer is also disposed, which releases its underlying timer.
			if (this.timer != null)
			{
				this.timer.Elapsed -= this.timer_Elapsed;
				this.timer.Stop();
				this.timer.Enabled = false;
				this.timer.Dispose();
				this.timer = null;
			}
			if (MainFrame.mBroadcastTimer != null)
			{
				MainFrame.mBroadcastTimer.Elapsed -= this.mBroadcastTimer_Elapsed;
				MainFrame.mBroadcastTimer.Stop();
				MainFrame.mBroadcastTimer.Enabled = false;
				MainFrame.mBroadcastTimer = null;
			}
			if (MainFrame.mobjClientUpgradeLogoutTimer != null)
			{
				MainFrame.mobjClientUpgradeLogoutTimer.Tick -= this.mobjClientUpgradeLogoutTimer_Tick;
				MainFrame.mobjClientUpgradeLogoutTimer.Stop();
				MainFrame.mobjClientUpgradeLogoutTimer.IsEnabled = false;
				MainFrame.mobjClientUpgradeLogoutTimer = null;
			}
			// An Office plugin thread that is still running is aborted.
			if (this.Officepluginthread != null && this.Officepluginthread.IsAlive)
			{
				this.Officepluginthread.Abort();
			}
			this.ribbon = null;
			MainFrame.lastPopupMenu = null;
			if (this.disbaleFolderList != null)
			{
				this.disbaleFolderList.Clear();
				this.disbaleFolderList = null;
			}
			this.LoggedInUserProfileWindow = null;
			this.OtherUserProfileWindow = null;
			this.mobjConnector = null;
			MainFrame.ChangePasswordWindowObj = null;
			this.CurrentSite = null;
			if (this.tabchatscreen != null)
			{
				this.tabchatscreen.Dispose();
				this.tabchatscreen = null;
			}
			this.fenrodorsyncHandler = null;
			this.adhocHuddleWindow = null;
			MainFrame.muteConvo = null;
			// The shared synced-folder list is emptied but kept, because the field is static and
			// other code may still hold it.
			if (MainFrame.syncedDirList != null)
			{
				MainFrame.syncedDirList.Clear();
			}
			if (this.strerrorMessage != null)
			{
				this.strerrorMessage.Clear();
				this.strerrorMessage = null;
			}
			this.loginUserControl = null;
		}

		/// <summary>
		/// Once an upload finishes, only the status bar is hidden.
		/// </summary>
		public void FileUploadUpdateUI()
		{
			this.HideStatusBar();
		}
	}
}
