/*
 * A WPF header bar for the colleagues list that refreshes the list, opens the co-worker invite
 * dialog, runs an inline search and offers sort and filter menus for the people and team sections.
 * Menu handlers keep their checkable items mutually exclusive, write the choice into
 * DocUserConfig.document and then have MainFrameControl.chatColleaguesListControl rebuild its sort
 * string or row filter. TeamExpended and PeopleExpended swap which menu items are visible and
 * re-sync the check marks from the stored config. Search keystrokes are forwarded to the footer
 * control, which does the searching. Nearly every handler reaches the main frame through
 * MainFrameControl, so it must be assigned before the bar is used.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SeldaTra;
using DorteVan.WPFWindow;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;

namespace DorteVan
{
   /// <summary>
   /// Interaction logic for UC_ChatAddMenuBar.xaml
   /// </summary>
   public partial class UC_ChatAddMenuBar : UserControl
   {
      #region Variables
      /// <summary>
      /// Backing field for MainFrameControl, null until a caller assigns the property. Several
      /// handlers and both Init routines dereference it without a null check.
      /// </summary>
      MainFrame mobjMainFrameControl;
      public bool autoFetchContact_Outlook = false;
      public bool fetchOutlookContactsFromInviteScreen = false;
      /// <summary>
      /// Invite window tracked by invitecall_Closed, which detaches, disposes and clears it when
      /// the window closes.
      /// </summary>
      public InviteColleagues invitecall;
      public ResourceBundle resBundle = ResourceBundle.GetInstance();
      // Order of the team list kept in DocUserConfig.document.chatSortOrderTeam (default 1, descending).
      enum SortTypeTeam { TEAM_ASCENDING = 0, TEAM_DESCENDING = 1 }
      #endregion Variables

      #region Constructor

      //Constructor initializes component
      public UC_ChatAddMenuBar()
      {
         // InitializeComponent must run first because InitStrings writes to XAML-named menu items.
         // refreshResourceBundleUI is empty, so this call has no effect.
         InitializeComponent();
         refreshResourceBundleUI();
         InitStrings();

      }
      /// <summary>
      /// No caller can have set MainFrameControl while the constructor is still running, so from
      /// there only the fixed headers, the hidden level badge and the style are applied. The
      /// site-labelled headers are filled only when a main frame with a CurrentSite exists.
      /// </summary>
      private void InitStrings()
      {
         if (MainFrameControl != null && MainFrameControl.CurrentSite != null)
         {
            mnuDisable1.Header = string.Format("Sort {0} by", MainFrameControl.CurrentSite.profile_label_plural);
            mnuOffline.Header = string.Format("Show Offline {0}", MainFrameControl.CurrentSite.profile_label_plural);
            mnuteamDisable.Header = string.Format("Sort {0} by", "Groups");

         }
         mnuInviteColleagues.Header = "Invite Co-workers";
         mnuLevelBadge.Visibility = Visibility.Collapsed;
         // FindResource throws if the key is not found, and "as Style" yields null if the resource
         // is some other type.
         mnuOnlinePresence.Style = this.FindResource("SimpleBottomMenuItem") as Style;
      }

      public MainFrame MainFrameControl
      {
         get { return mobjMainFrameControl; }
         set { mobjMainFrameControl = value; }
      }
      #endregion Constructor

      #region UserEvent
      // To Hide ChatAddmenuBar and show EmptyColleaguesPanel control on close button press
      public void imgCancelColleagueView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
      {
         // Closing hides the empty-state panel and this bar, resets selectedChatScreen to 0 and
         // cancels any search still running in the footer.
         MainFrameControl.emptyColleaguesPanel.Visibility = Visibility.Collapsed;
         MainFrameControl.chatAddMenuBar.Visibility = Visibility.Collapsed;
         MainFrameControl.selectedChatScreen = 0;
         MainFrameControl.footerUserControl.CancelSearch();
      }

      private void imgCancelSearch_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
      {
         MainFrameControl.footerUserControl.CancelSearch();
      }
      //to show Invite colleagues screen

      public void mnuInviteColleagues_Click(object sender, RoutedEventArgs e)
      {
         ShowInviteColleagues();

      }

      private void ShowInviteColleagues()
      {
         try
         {
            // A new InviteColleagues_Email is built on every call and stored on the main frame.
            // ShowDialog blocks until it closes. Any failure is logged and not rethrown.
            MainFrameControl.inviteColleagues = new InviteColleagues_Email(MainFrameControl);
            MainFrameControl.inviteColleagues.ShowDialog();
         }
         catch(Exception ex)
         {
            Helper.WriteToLogFile("ChatScreen.ShowInviteColleagues():- " + ex.Message, LoggingLevel.Production, null, true);
         }
      }

      void invitecall_Closed(object sender, EventArgs e)
      {
         // The handler unsubscribes itself before disposing. The field is then nulled so the
         // closed window is never reused. invitecall must be non-null when this runs.
         invitecall.Closed -= invitecall_Closed;
         invitecall.Dispose();
         invitecall = null;
      }
      //To call chatcolleagueslistcontrol create list methopd on refresh click
      public void imgRefresh_MouseLeftButtonUp(object sender, RoutedEventArgs e)
      {
         try
         {
            // Outlook auto-fetch is considered only for Office version 14 or later, and only for
            // sites with the employee invitation flag or a userType of "S". Otherwise the list
            // refreshes without changing the flag.
            if (Constants.MSOFFICE_VERSION >= 14)
            {
               if (MainFrameControl.CurrentSite.isblnemployeeInvitationFlag || MainFrameControl.CurrentSite.userType == "S")
               {
                  // A null e marks a programmatic call (imgRefresh_MouseLeftButtonUp_1 passes
                  // null). That path fetches only when the last fetch is old enough, and leaves
                  // the flag as it is if auto-fetch is already on.
                  if (e == null && MainFrameControl.fetchOutlookContactsFlag && !MainFrameControl.chatColleaguesListControl.autoFetchContact_Outlook)
                  {
                     string lastOutlookFetchTime = DocUserConfig.document.timeLastOutlookFetch;
                     if (lastOutlookFetchTime != null && lastOutlookFetchTime != string.Empty)
                     {
                        // The stored value is a tick count. A non-numeric string makes
                        // Convert.ToInt64 throw, the outer catch logs it, and the animation and
                        // list rebuild below are skipped.
                        DateTime parsedDate = new DateTime(Convert.ToInt64(lastOutlookFetchTime));
                        DateTime d2 = DateTime.Now;
                        TimeSpan diff2 = d2.Subtract(parsedDate);
                        // TimeSpan.Days counts whole days only. A fetch 23 hours ago gives 0 and
                        // no fetch; one 30 hours ago gives 1 and turns the flag on.
                        if (diff2.Days >= 1)
                        {
                           MainFrameControl.chatColleaguesListControl.autoFetchContact_Outlook = true;
                        }
                        else
                        {
                           MainFrameControl.chatColleaguesListControl.autoFetchContact_Outlook = false;
                        }
                     }
                     else
                     {
                        // No recorded fetch time at all counts as stale, so fetching is enabled.
                        MainFrameControl.chatColleaguesListControl.autoFetchContact_Outlook = true;
                     }
                  }
                  else if (e != null && MainFrameControl.fetchOutlookContactsFlag)
                  {
                     MainFrameControl.chatColleaguesListControl.autoFetchContact_Outlook = true;
                  }
               }
            }

            // The list is disabled and the waiting animation shown before the rebuild starts, so
            // it cannot be used while createChatList runs.
            MainFrameControl.emptyColleaguesPanel.Visibility = Visibility.Collapsed;
            MainFrameControl.gridChatFetchWaitingAnimation.Visibility = Visibility.Visible;
            MainFrameControl.chatColleaguesListControl.IsEnabled = false;
            MainFrameControl.showAnimationTimer.Start();

               Action updateUIAction = () =>
               {
                  MainFrameControl.chatColleaguesListControl.createChatList();
               };

               // createChatList runs on a thread-pool thread and is not awaited. This method
               // returns at once, and exceptions inside the task do not reach this catch block.
               System.Threading.Tasks.Task.Run(updateUIAction);

            // The analytics event is logged as soon as the rebuild is scheduled, before it
            // finishes.
            GoogleAnalyticsLogger.LogEvent("Colleagues List", "Manual Refresh");
         }
         catch (Exception ex)
         {
            Helper.WriteToLogFile("ChatScreen.imgRefresh_MouseLeftButtonUp():- " + ex.Message, LoggingLevel.Production, null, true);
         }
      }// end imgRefresh_MouseLeftButtonUp method

      //to refresh resource bundle UI
      public void refreshResourceBundleUI()
      {
      }
      #endregion UserEvent

      private void imgInviteCollegaue_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
      {
         // Reuses the menu click handler. Its arguments are not read, so passing nulls is fine.
         mnuInviteColleagues_Click(null, null);

      }

      private void imgRefresh_MouseLeftButtonUp_1(object sender, MouseButtonEventArgs e)
      {
         Helper.WriteToLogFile("calling colleaguelist imgRefresh_MouseLeftButtonUp---8");
         // Null arguments route the refresh through the time-based Outlook fetch check rather than
         // the forced one.
         imgRefresh_MouseLeftButtonUp(null, null);
      }

      #region SortFunctionality
      /// <summary>
      /// Only NAME selects the name item. LAST_ACTIVITY and any unrecognised stored value fall
      /// through to last activity. Check marks and the label are left alone when launched from
      /// Outlook.
      /// </summary>
      private void InitSortChatTypeTeam()
      {
         try
         {
            switch (DocUserConfig.document.sortTypeTeam)
            {
               case (int)Constants.TeamSortType.NAME:
                  if (!mobjMainFrameControl.launchFormOutlook)
                  {
                     mnuNameTeam.IsChecked = true;
                     mnuLastActivity.IsChecked = false;
                     mnuSelected.Text = mnuNameTeam.Header.ToString();
                  }
                  break;
               case (int)Constants.TeamSortType.LAST_ACTIVITY:
               default:
                  if (!mobjMainFrameControl.launchFormOutlook)
                  {
                     mnuNameTeam.IsChecked = false;
                     mnuLastActivity.IsChecked = true;
                     mnuSelected.Text = mnuLastActivity.Header.ToString();
                  }
                  break;
            }

         }
         catch (Exception ex)
         {
            Helper.WriteToLogFile("UC_ChatMenuBar - InitSortChatTypeTeam " + ex.Message, LoggingLevel.Production, null, true);
         }
      }
      /// <summary>
      /// The default label sits with ONLINE_PRESENCE, so a stored value matching no case selects
      /// online presence. LEVEL_BADGE is still matched even though it comes after default, because
      /// C# switch matching does not depend on case order.
      /// </summary>
      private void InitSortChatType()
      {
         try
         {
            switch (DocUserConfig.document.sortChatListType)
            {
               case (int)Constants.SortType.NAME:
                  if (!mobjMainFrameControl.launchFormOutlook)
                  {
                     mnuName.IsChecked = true;
                     mnuOnlinePresence.IsChecked = false;
                     mnuLevelBadge.IsChecked = false;
                     mnuSelected.Text = mnuName.Header.ToString();
                  }
                  // Unlike the check marks, the main frame's chatSortType is set even when
                  // launched from Outlook, so sorting follows the stored choice either way.
                  mobjMainFrameControl.chatSortType = (int)Constants.SortType.NAME;
                  break;
               case (int)Constants.SortType.ONLINE_PRESENCE:
               default:
                  if (!mobjMainFrameControl.launchFormOutlook)
                  {
                     mnuName.IsChecked = false;
                     mnuOnlinePresence.IsChecked = true;
                     mnuLevelBadge.IsChecked = false;
                     mnuSelected.Text = mnuOnlinePresence.Header.ToString();
                  }
                  mobjMainFrameControl.chatSortType = (int)Constants.SortType.ONLINE_PRESENCE;
                  break;
               case (int)Constants.SortType.LEVEL_BADGE:
                  if (!mobjMainFrameControl.launchFormOutlook)
                  {
                     mnuName.IsChecked = false;
                     mnuOnlinePresence.IsChecked = false;
                     mnuLevelBadge.IsChecked = true;
                     mnuSelected.Text = mnuLevelBadge.Header.ToString();
                  }
                  mobjMainFrameControl.chatSortType = (int)Constants.SortType.LEVEL_BADGE;
                  break;
            }
            // The sort direction is always copied from config, whichever sort type was chosen.
            mobjMainFrameControl.chatSortOrder = DocUserConfig.document.chatSortOrder;

         }
         catch (Exception ex)
         {
            Helper.WriteToLogFile("UC_ChatMenuBar InitSortType  :: " + ex.Message + ex.StackTrace, LoggingLevel.Production, null, true);
         }
      }

      #region save menu check status

      /// <summary>
      /// Writes all nine settings and saves once. Each call overwrites every field, so a caller
      /// must pass the current value of any setting it means to keep. Every caller here passes
      /// false for the colleagues, team, adhoc and contact-source flags.
      /// </summary>
      public void saveMenuSettings(bool pshowColleaguesList, bool pshowTeamList,
                                                bool pshowOfflineList, bool pshowAdhocList,
                                                int psortChatListType, int pchatSortOrder,
                                                bool pbshowOutlookContact, bool pbshowLinkedinContact,
                                                bool pbshowGoogleContact)
      {

         DocUserConfig.document.showColleaguesList = pshowColleaguesList;
         DocUserConfig.document.showTeamList = pshowTeamList;
         DocUserConfig.document.showAdhocList = pshowAdhocList;
         DocUserConfig.document.showOfflineList = pshowOfflineList;
         DocUserConfig.document.bshowOutlookContact = pbshowOutlookContact;
         DocUserConfig.document.sortChatListType = psortChatListType;
         DocUserConfig.document.chatSortOrder = pchatSortOrder;
         DocUserConfig.document.bshowLinkedinContact = pbshowLinkedinContact;
         DocUserConfig.document.bshowGoogleContact = pbshowGoogleContact;
         DocUserConfig.SaveUserDocumentConfig();
      }
      #endregion

      private void mnuAll_Click(object sender, RoutedEventArgs e)
      {
         try
         {
            // Gives only two outcomes: NAME when mnuName is checked, otherwise ONLINE_PRESENCE.
            int psortChatListType = mnuName.IsChecked ? (int)Constants.SortType.NAME : (int)Constants.SortType.ONLINE_PRESENCE;

            mnuOffline.IsChecked = false;
            mnuAll.IsChecked = true;
            // "All" maps to showOfflineList true, so offline colleagues are listed.
            saveMenuSettings(false, false, true, false, psortChatListType,
                                       MainFrameControl.chatSortOrder, false, false, false);
            MainFrameControl.chatColleaguesListControl.blnshowOffline = true;
            // The row filter is rebuilt from the list control's own getter after blnshowOffline
            // changes, so the new offline flag takes effect.
            MainFrameControl.chatColleaguesListControl.SetRowFilterToDataRowView(MainFrameControl.chatColleaguesListControl.GetRowFilterToDataRowView());
            GoogleAnalyticsLogger.LogEvent("Colleagues List", "Filter", "All IsChecked : " + mnuOffline.IsChecked);
         }
         catch (Exception ex)
         {
            Helper.WriteToLogFile("UC_ChatMenuBar mnuAll_Click  :: " + ex.Message + ex.StackTrace, LoggingLevel.Production, null, true);
         }
      }

      private void mnuOffline_Click(object sender, RoutedEventArgs e)
      {
         try
         {
            // Same two-way sort derivation as in mnuAll_Click.
            int psortChatListType = mnuName.IsChecked ? (int)Constants.SortType.NAME : (int)Constants.SortType.ONLINE_PRESENCE;

            // A checked "Offline" item means offline colleagues are hidden, as the analytics text
            // "Only Online" shows. showOfflineList and blnshowOffline are both set false to match.
            mnuOffline.IsChecked = true;
            mnuAll.IsChecked = false;
            saveMenuSettings(false, false, false, false, psortChatListType,
                                       MainFrameControl.chatSortOrder, false, false, false);
            MainFrameControl.chatColleaguesListControl.blnshowOffline = false;
            MainFrameControl.chatColleaguesListControl.SetRowFilterToDataRowView(MainFrameControl.chatColleaguesListControl.GetRowFilterToDataRowView());
            GoogleAnalyticsLogger.LogEvent("Colleagues List", "Filter", "Only Online IsChecked : " + mnuOffline.IsChecked);
         }
         catch (Exception ex)
         {
            Helper.WriteToLogFile("UC_ChatMenuBar mnuOffline_Click  :: " + ex.Message + ex.StackTrace, LoggingLevel.Production, null, true);
         }
      }

      private void mnuNameTeam_Click(object sender, RoutedEventArgs e)
      {
         try
         {
            // Re-checks the item if the click left it unchecked, so exactly one of the two team
            // sort items stays checked.
            if (!mnuNameTeam.IsChecked)
            {
               mnuNameTeam.IsChecked = true;
            }
            mnuLastActivity.IsChecked = false;
            // Only the in-memory document changes. No save call is made in this handler. The value
            // is written before the sort string is requested.
            DocUserConfig.document.sortTypeTeam = (int)Constants.TeamSortType.NAME;
            string sortString = mobjMainFrameControl.chatColleaguesListControl.GetSortFilterToDataRowViewTeam();
            // An empty sort string leaves the team list's current sort in place.
            if (sortString != String.Empty)
            {
               mobjMainFrameControl.chatColleaguesListControl.SetSortFilterToDataRowView_Team(sortString, false);
            }
            mnuSelected.Text = mnuNameTeam.Header.ToString();

         }
         catch (Exception ex)
         {
            Helper.WriteToLogFile("UC_ChatMenuBar - mnuNameTeam_Click " + ex.Message, LoggingLevel.Production, null, true);
         }
      }

      private void mnuLastActivity_Click(object sender, RoutedEventArgs e)
      {
         try
         {
            // Mirror of mnuNameTeam_Click for the last-activity choice, with the same re-check and
            // in-memory-only write.
            if (!mnuLastActivity.IsChecked)
            {
               mnuLastActivity.IsChecked = true;
            }
            mnuNameTeam.IsChecked = false;
            DocUserConfig.document.sortTypeTeam = (int)Constants.TeamSortType.LAST_ACTIVITY;
            string sortString = mobjMainFrameControl.chatColleaguesListControl.GetSortFilterToDataRowViewTeam();
            if (sortString != String.Empty)
            {
               MainFrameControl.chatColleaguesListControl.SetSortFilterToDataRowView_Team(sortString, false);
            }
            mnuSelected.Text = mnuLastActivity.Header.ToString();

         }
         catch (Exception ex)
         {
            Helper.WriteToLogFile("UC_ChatMenuBar - mnuLastActivity_Click " + ex.Message, LoggingLevel.Production, null, true);
         }
      }

      /// <summary>
      /// Unlike the team handlers this has no try/catch, so an exception here reaches the caller.
      /// </summary>
      private void mnuName_Click(object sender, RoutedEventArgs e)
      {
         int psortChatListType = (int)Constants.SortType.NAME;

         if (!mnuName.IsChecked)
         {
            mnuName.IsChecked = true;
         }

         mnuOnlinePresence.IsChecked = false;
         mnuLevelBadge.IsChecked = false;
         // The offline flag is passed as the inverse of mnuOffline, which keeps showOfflineList
         // consistent with the current filter while only the sort type changes.
         saveMenuSettings(false, false, !mnuOffline.IsChecked, false, psortChatListType,
                                    MainFrameControl.chatSortOrder, false, false, false);
         // chatSortType is set on the main frame after saving and before the sort string is built,
         // so the rebuilt sort uses the new type.
         mobjMainFrameControl.chatSortType = psortChatListType;
         string sortString = mobjMainFrameControl.chatColleaguesListControl.GetSortFilterToDataRowView();
         if (sortString != String.Empty)
         {
            mobjMainFrameControl.chatColleaguesListControl.SetSortFilterToDataRowView(sortString, false);
         }

         mnuSelected.Text = mnuName.Header.ToString();
      }

      /// <summary>
      /// Same flow as mnuName_Click with ONLINE_PRESENCE, clearing the other two sort items.
      /// </summary>
      private void mnuOnlinePresence_Click(object sender, RoutedEventArgs e)
      {
         int psortChatListType = (int)Constants.SortType.ONLINE_PRESENCE;

         if (!mnuOnlinePresence.IsChecked)
         {
            mnuOnlinePresence.IsChecked = true;
         }

         mnuName.IsChecked = false;
         mnuLevelBadge.IsChecked = false;
         saveMenuSettings(false, false, !mnuOffline.IsChecked, false, psortChatListType,
                                    MainFrameControl.chatSortOrder, false, false, false);
         mobjMainFrameControl.chatSortType = psortChatListType;
         string sortString = mobjMainFrameControl.chatColleaguesListControl.GetSortFilterToDataRowView();
         if (sortString != String.Empty)
         {
            mobjMainFrameControl.chatColleaguesListControl.SetSortFilterToDataRowView(sortString, false);
         }
         mnuSelected.Text = mnuOnlinePresence.Header.ToString();
      }

      /// <summary>
      /// Flips the people sort direction between 1 and 2. Any other value, such as 0, becomes 1.
      /// The main frame's sortOrder is copied into config unchanged, the config is saved, and the
      /// list re-sorts if the list control exists.
      /// </summary>
      private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
      {

         try
         {
            if (MainFrameControl.chatSortOrder == 1)
            {
               MainFrameControl.chatSortOrder = 2;
            }
            else
            {
               MainFrameControl.chatSortOrder = 1;
            }
            DocUserConfig.document.sortOrder = MainFrameControl.sortOrder;
            DocUserConfig.document.chatSortOrder = MainFrameControl.chatSortOrder;
            DocUserConfig.SaveUserDocumentConfig();
            if (mobjMainFrameControl.chatColleaguesListControl != null)
            {
               string sortString = mobjMainFrameControl.chatColleaguesListControl.GetSortFilterToDataRowView();
               if (sortString != String.Empty)
               {
                  mobjMainFrameControl.chatColleaguesListControl.SetSortFilterToDataRowView(sortString, false);
               }
            }
         }
         catch (Exception ex)
         {
            Helper.WriteToLogFile("UC_ChatMenuBar - TextBlock_MouseLeftButtonDown " + ex.Message, LoggingLevel.Production, null, true);
         }
      }


      /// <summary>
      /// Same flow as the other people-sort handlers, with LEVEL_BADGE, and likewise has no
      /// try/catch.
      /// </summary>
      private void mnuLevelBadge_Click(object sender, RoutedEventArgs e)
      {

         int psortChatListType = (int)Constants.SortType.LEVEL_BADGE;

         if (!mnuLevelBadge.IsChecked)
         {
            mnuLevelBadge.IsChecked = true;
         }
         mnuName.IsChecked = false;
         mnuOnlinePresence.IsChecked = false;
         saveMenuSettings(false, false, !mnuOffline.IsChecked, false, psortChatListType,
                                    MainFrameControl.chatSortOrder, false, false, false);
         mobjMainFrameControl.chatSortType = psortChatListType;
         string sortString = mobjMainFrameControl.chatColleaguesListControl.GetSortFilterToDataRowView();
         if (sortString != String.Empty)
         {
            mobjMainFrameControl.chatColleaguesListControl.SetSortFilterToDataRowView(sortString, false);
         }
         mnuSelected.Text = mnuLevelBadge.Header.ToString();
      }
      #endregion

      #region ShowHide
      /// <summary>
      /// Switches the menu to team mode: team sort items shown, people filter and sort items
      /// hidden. sepTeam is set twice and ends up collapsed. Afterwards the team check marks and
      /// label are re-synced from config.
      /// </summary>
      internal void TeamExpended()
      {
         try
         {

            mnuNameTeam.Visibility = System.Windows.Visibility.Visible;
            mnuLastActivity.Visibility = System.Windows.Visibility.Visible;
            sepTeam.Visibility = System.Windows.Visibility.Visible;
            mnuteamDisable.Visibility = System.Windows.Visibility.Visible;
            mnuDisable.Visibility = System.Windows.Visibility.Collapsed;
            mnuAll.Visibility = System.Windows.Visibility.Collapsed;
            sepTeam.Visibility = System.Windows.Visibility.Collapsed;
            mnuOffline.Visibility = System.Windows.Visibility.Collapsed;
            sepPeople.Visibility = System.Windows.Visibility.Collapsed;
            mnuDisable1.Visibility = System.Windows.Visibility.Collapsed;
            mnuName.Visibility = System.Windows.Visibility.Collapsed;
            mnuOnlinePresence.Visibility = System.Windows.Visibility.Collapsed;
            mnuLevelBadge.Visibility = System.Windows.Visibility.Collapsed;
            InitSortChatTypeTeam();
         }
         catch (Exception)
         {
            Helper.WriteToLogFile("ChatAddMenuBar TeamExpended");
         }
      }
      /// <summary>
      /// Reverse of TeamExpended. The level badge item stays hidden, online presence gets the
      /// bottom-item style again, and InitSortChatType also resets the main frame's sort type and
      /// order from config.
      /// </summary>
      internal void PeopleExpended()
      {
         try
         {
            mnuteamDisable.Visibility = System.Windows.Visibility.Collapsed;
            mnuNameTeam.Visibility = System.Windows.Visibility.Collapsed;
            mnuLastActivity.Visibility = System.Windows.Visibility.Collapsed;
            sepTeam.Visibility = System.Windows.Visibility.Collapsed;
            mnuDisable.Visibility = System.Windows.Visibility.Visible;
            mnuAll.Visibility = System.Windows.Visibility.Visible;
            mnuOffline.Visibility = System.Windows.Visibility.Visible;
            sepPeople.Visibility = System.Windows.Visibility.Visible;
            mnuDisable1.Visibility = System.Windows.Visibility.Visible;
            mnuName.Visibility = System.Windows.Visibility.Visible;
            mnuOnlinePresence.Visibility = System.Windows.Visibility.Visible;
            mnuLevelBadge.Visibility = System.Windows.Visibility.Collapsed;
            mnuOnlinePresence.Style = this.FindResource("SimpleBottomMenuItem") as Style;
            InitSortChatType();
         }
         catch (Exception)
         {
            Helper.WriteToLogFile("ChatAddMenuBar TeamExpended");
         }
      }
      #endregion

      /// <summary>
      /// Flips the team sort direction between the enum's two values. Any other stored value
      /// becomes descending. As in the team sort handlers, only the in-memory document changes.
      /// </summary>
      private void ChatOrderTeam_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
      {
         try
         {
            if (DocUserConfig.document.chatSortOrderTeam == (int)SortTypeTeam.TEAM_DESCENDING)
            {
               DocUserConfig.document.chatSortOrderTeam = (int)SortTypeTeam.TEAM_ASCENDING;
            }
            else
            {
               DocUserConfig.document.chatSortOrderTeam = (int)SortTypeTeam.TEAM_DESCENDING;
            }

            // Guards against a missing list control before re-sorting. An empty sort string leaves
            // the current order.
            if (mobjMainFrameControl.chatColleaguesListControl != null)
            {
               string sortString = mobjMainFrameControl.chatColleaguesListControl.GetSortFilterToDataRowViewTeam();
               if (sortString != String.Empty)
               {
                  mobjMainFrameControl.chatColleaguesListControl.SetSortFilterToDataRowView_Team(sortString, false);
               }
            }
         }
         catch (Exception ex)
         {
            Helper.WriteToLogFile("UC_ChatMenuBar - ChatOrderTeam_MouseLeftButtonDown " + ex.Message, LoggingLevel.Production, null, true);
         }
      }

      #region Menu Events
     
      /// <summary>
      /// Syncs both sort menus from config on load. If the main frame is not set yet, each Init
      /// routine catches and logs its own exception.
      /// </summary>
      private void UserControl_Loaded(object sender, RoutedEventArgs e)
      {
         try
         {
            InitSortChatType();
            InitSortChatTypeTeam();
            try
            {
               // A failure to build the header brush is swallowed without logging. The header then
               // keeps the background it already had.
               gridChatHeader.Background = new SolidColorBrush(Helper.returnBrushColor("#FFEEEEEE"));
            }
            catch (Exception) { }
         }
         catch (Exception ex)
         {
            Helper.WriteToLogFile("UC_ChatMenuBar - UserControl_Loaded " + ex.Message, LoggingLevel.Production, null, true);
         }
      }

      private void Menu_MouseEnter(object sender, MouseEventArgs e)
      {
         try
         {
            // Hover swaps the label colour for a resource looked up on the main frame and switches
            // the arrow to its hover image. Menu_MouseLeave restores both.
            mnuSelected.Foreground = (System.Windows.Media.SolidColorBrush)MainFrameControl.FindResource("DefaultMSForegroundColor");
            imgDownArrow.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/HeaderMenu_DownArrowHover.png"));
         }
         catch (Exception ex)
         {
            Helper.WriteToLogFile("Menu_MouseEnter  " + ex.Message + "::" + ex.StackTrace);
         }
      }
      private void Menu_MouseLeave(object sender, MouseEventArgs e)
      {
         try
         {
            mnuSelected.Foreground = new System.Windows.Media.SolidColorBrush(Helper.returnBrushColor("#FF777777"));
            imgDownArrow.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/HeaderMenu_DownArrow.png"));
         }
         catch (Exception ex)
         {
            Helper.WriteToLogFile("Menu_MouseLeave  " + ex.Message + "::" + ex.StackTrace);
         }
      }
      private void Menu_MouseUp(object sender, MouseButtonEventArgs e)
      {
         try
         {
            // Opens the sort and filter submenu on mouse-up over the header.
            mnuSyncfilterMenuname.IsSubmenuOpen = true;
         }
         catch (Exception ex)
         {
            Helper.WriteToLogFile("Menu_MouseUp  " + ex.Message + "::" + ex.StackTrace);
         }

      }

      /// <summary>
      /// Enters search mode: the label and menu are hidden, the textbox and cancel icon shown, and
      /// focus is moved to the textbox. ClearSearchUI is the exact inverse.
      /// </summary>
      public void gridSearch_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
      {
         try
         {
            txtSearch.Visibility = System.Windows.Visibility.Collapsed;
            gridMenu.Visibility = System.Windows.Visibility.Collapsed;
            imgCancelSearch.Visibility = System.Windows.Visibility.Visible;
            txtboxSearch.Visibility = System.Windows.Visibility.Visible;
            txtboxSearch.Focus();
         }
         catch (Exception ex)
         {
            Helper.WriteToLogFile("gridSearch_MouseLeftButtonUp  " + ex.Message + "::" + ex.StackTrace);
         }

      }
      private void txtSearch_GotFocus(object sender, RoutedEventArgs e)
      {

      }
      private void txtSearch_LostFocus_1(object sender, RoutedEventArgs e)
      {
         // The placeholder is hidden only when no text has been entered.
         if (txtSearch.Text == string.Empty)
         {
            txtSearch.Visibility = System.Windows.Visibility.Collapsed;
            txtSearch.Text = string.Empty;
         }
      }

      public void txtSearch_PreviewKeyDown(object sender, KeyEventArgs e)
      {
         try
         {
            if (MainFrameControl != null && MainFrameControl.footerUserControl != null)
            {
               // PreviewKeyDown fires before the textbox inserts the pressed key. So for typed
               // "ab" then "c", the footer receives "ab", not "abc".
               MainFrameControl.footerUserControl.txtSearch.Text = txtboxSearch.Text;
               MainFrameControl.footerUserControl.txtSearch_PreviewKeyDown(sender, e);
            }
         }
         catch (Exception ex)
         {
            Helper.WriteToLogFile("txtSearch_PreviewKeyDown  " + ex.Message + "::" + ex.StackTrace);
         }

      }

      public void imgCancelSearch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
      {
         try
         {
            // Nothing happens if the main frame or its footer is missing. Otherwise the footer
            // search is cancelled and this bar and each existing header's search UI are reset
            // together, so no view is left in search mode.
            if (MainFrameControl != null && MainFrameControl.footerUserControl != null)
            {
               MainFrameControl.footerUserControl.CancelSearch();
               ClearSearchUI();
               if (MainFrameControl.notificationheaderControl != null)
               {
                  MainFrameControl.notificationheaderControl.ClearSearchUI();
               }
               if (MainFrameControl.NotificationControlMessage != null)
               {
                  MainFrameControl.NotificationControlMessage.ClearSearchUI();
               }
               if (MainFrameControl.InboxControl != null)
               {
                  MainFrameControl.InboxControl.ClearSearchUI();
               }
               if (MainFrameControl.FileSyncHeader != null)
               {
                  MainFrameControl.FileSyncHeader.ClearSearchUI();
               }
            }
         }
         catch (Exception ex)
         {
            Helper.WriteToLogFile("UC_NotificationHeader txtSearch_PreviewKeyDown  " + ex.Message + "::" + ex.StackTrace);
         }
      }

      /// <summary>
      /// Returns the header to its non-search layout and empties the textbox, so the next search
      /// starts blank.
      /// </summary>
      internal void ClearSearchUI()
      {
         try
         {
            txtSearch.Visibility = System.Windows.Visibility.Visible;
            gridMenu.Visibility = System.Windows.Visibility.Visible;
            txtboxSearch.Visibility = System.Windows.Visibility.Collapsed;
            imgCancelSearch.Visibility = System.Windows.Visibility.Collapsed;
            txtboxSearch.Text = string.Empty;
         }
         catch (Exception ex)
         {
            Helper.WriteToLogFile("UC_NotificationHeader ClearSearchUI  " + ex.Message + "::" + ex.StackTrace);
         }

      }
      #endregion

      /// <summary>
      /// Maps stored showOfflineList true to "All" checked and false to "Offline" checked, then
      /// copies the flag to the list control. The row filter is not rebuilt here.
      /// </summary>
      internal void InitMenu()
      {
         try
         {
            if (DocUserConfig.document.showOfflineList)
            {
               mnuOffline.IsChecked = false;
               mnuAll.IsChecked = true;
            }
            else
            {
               mnuOffline.IsChecked = true;
               mnuAll.IsChecked = false;
            }

            mobjMainFrameControl.chatColleaguesListControl.blnshowOffline = DocUserConfig.document.showOfflineList;
         }
         catch (Exception ex)
         {
            Helper.WriteToLogFile("UC_NotificationHeader InitMenu  " + ex.Message + "::" + ex.StackTrace);
         }
      }

      private void DataRefresh_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
      {
         try
         {
            // Passes the real event args through, so the refresh takes the forced Outlook fetch
            // branch whenever its conditions hold.
            imgRefresh_MouseLeftButtonUp(sender,e);
         }
         catch (Exception ex)
         {
            Helper.WriteToLogFile("UC_NotificationHeader DataRefresh_MouseLeftButtonUp  " + ex.Message + "::" + ex.StackTrace);
         }
      }

      private delegate void UpdateChatColleagueUIDelegate();
   }// End of Class UC_ChatAddMenuBar
}// End of namespace DorteVan
