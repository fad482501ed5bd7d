using Hardcodet.Wpf.TaskbarNotification;
using DorteVan.HelperClasses;
using SeldaTra;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace DorteVan.WPFWindow
{
    /// <summary>
    /// Interaction logic for InviteColleagues.xaml
    /// </summary>
    /// 
    public partial class InviteColleagues : Window, IDisposable
    {
        #region "Declare and Intialize"

        #region Declaration
        /// <summary>
        /// Owning frame. It supplies the contact master tables, access tokens and current site
        /// settings, plus the message area and refresh handler that IsSuccessInvitation updates
        /// after a send.
        /// </summary>
        MainFrame MainFrameControl;
        /// <summary>
        /// Parameterless work item started with delegate BeginInvoke, which queues it on a
        /// thread-pool thread on .NET Framework, so refreshes and Outlook fetches do not block the
        /// window.
        /// </summary>
        private delegate void DoWorkDelegate();
        /// <summary>
        /// Message timers. Once started, each ticks once, stops itself in its Tick handler and
        /// hides its tab's refresh message. The constructor creates only the Outlook timer; the
        /// Google and LinkedIn refresh methods start theirs only when the field is non-null.
        /// </summary>
        public DispatcherTimer GoogleSuccessFailedTimer;
        public DispatcherTimer LinkedinSuccessFailedTimer;
        public DispatcherTimer OutlookSuccessFailedTimer;
        /// <summary>
        /// Full contact table per tab as built by GetContacts. Each list box's DataContext holds a
        /// separate, shorter page copied from it. A null table means the tab had no rows:
        /// SetListboxTab then shows the connect or no-contacts panel, and CustomChatTeamCompleted
        /// uses the null to retry loading.
        /// </summary>
        private DataTable Outlookcontacts;
        public DataTable Googlecontacts;
        public DataTable Linkedincontacts;
        /// <summary>
        /// Autocomplete pool behind TeamSearch. AddTeamControl takes an entry out when it becomes a
        /// chip, and RemoveTeamControl appends it again when the chip is closed.
        /// </summary>
        private List<Invitecolleagueslist> Invitecolllist = new List<Invitecolleagueslist>();
        /// <summary>
        /// Filter fragments appended directly after the presence-type test in GetContacts, giving
        /// for example chatPresenceType='8'AND chatType='3'. The chatType values 3, 18 and 19 are
        /// the ones SetEmailTypeImageinAutocompleteBox maps to the Outlook, Google and LinkedIn
        /// icons.
        /// </summary>
        private string Outlookquery = "AND chatType='" + 3 + "'";
        private string Googlequery = "AND chatType='" + 18 + "'";
        private string Linkedinquery = "AND chatType='" + 19 + "'";
        /// <summary>
        /// Name of the tab on screen, written only by the tab click handlers on the dispatcher.
        /// Until the first of them runs it is empty, so GetSelectedTabListView and
        /// GetSelectedTabMainDataTable return null, which stops paging and checkbox lookup.
        /// </summary>
        private string SelectedTab = string.Empty;
        /// <summary>
        /// Tab to load first and select when the window loads; the constructor overwrites this
        /// default with its argument.
        /// </summary>
        public string DefaultSelectedTab = "Outlook";
        private BrushConverter bc = new BrushConverter();
        /// <summary>
        /// Paging guard. Listbox_ScrollChanged sets it before queuing a page import, and every exit
        /// of GetNRowsFromDataTable clears it, so only one page load is pending at a time.
        /// </summary>
        private bool isInScrollBarFetchingList;
        /// <summary>
        /// Page size. The first bind shows up to 30 rows, and each scroll to the bottom adds up to
        /// 30 more.
        /// </summary>
        private int Fetchcount = 30;
        /// <summary>
        /// Counts the pages loaded, starting at 1. Listbox_ScrollChanged stops paging once it
        /// equals 2000.
        /// </summary>
        public int offsetValue = 1;
        /// <summary>
        /// Pack URIs of the source icons shown next to autocomplete entries. EmptyImage is used
        /// when chatType is not 3, 18 or 19.
        /// </summary>
        private string LinkedinImage = "pack://application:,,,/Resources/UserControl/contact_linkedin.png";
        private string OutlookImage = "pack://application:,,,/Resources/UserControl/contact_outlook.png";
        private string GoogleImage = "pack://application:,,,/Resources/UserControl/contact_google.png";
        private string EmptyImage = "pack://application:,,,/Resources/UserControl/Empty.png";
        /// <summary>
        /// Re-entry guards. Each is set before its tab's refresh starts and cleared after the merge
        /// returns, so a second click while a refresh is running is ignored.
        /// </summary>
        private bool ISGoogleRefreshflag = false;
        private bool ISLinkedinRefreshflag = false;
        private bool ISOutlookRefreshflag = false;
        /// <summary>
        /// Result of the last LinkedIn mailbox post, "Success" or "#error". The _Other field holds
        /// the same for the second recipient group.
        /// </summary>
        private string LinkedinResponceinvite = string.Empty;
        private string LinkedinResponceinvite_Other = string.Empty;
        /// <summary>
        /// Result text of the current send, shared by the send workers, the response handler and
        /// IsSuccessInvitation. An empty value, or one containing UNAUTHORIZED, #error or Error, is
        /// shown as a failure; the text before #error is the message shown.
        /// </summary>
        private string lstrInviteUserJSON = string.Empty;
        /// <summary>
        /// Contacts argument of the last IsSuccessInvitation call. On success it is passed to
        /// RemoveInvitedGoogleandOutlookContacts; an empty value skips that step.
        /// </summary>
        private string GoogleandOutlookInvitedContacts = string.Empty;
        /// <summary>
        /// Set by IsSameDomainorOther before each send. btnShareMessage_Click goes on only while it
        /// is true, and while it is true GetTeamOrGroupIDs accepts addresses outside the site
        /// domain.
        /// </summary>
        private bool IsotherdomainAllowed = true;
        /// <summary>
        /// Signature of CallInvitecollService, so it can be started with BeginInvoke and the email
        /// list as its argument.
        /// </summary>
        private delegate void DoWorkOneArgDelegate(string EmailIDs);
        /// <summary>
        /// LinkedIn mailbox-item XML documents built by GetTeamOrGroupIDs: LinkedinIDs holds type 8
        /// recipients and LinkedinIDs_Other holds type 10 ones. Both are empty when there are no
        /// such recipients.
        /// </summary>
        private string LinkedinIDs = string.Empty;
        private string LinkedinIDs_Other = string.Empty;
        /// <summary>
        /// Set by OnPaste and used up by the next TextChanged, so only pasted text, and not
        /// ordinary typing, is turned into chips at once.
        /// </summary>
        private bool IsPasteDone = false;
        /// <summary>
        /// Number of send operations still running. It is raised when a send starts and lowered by
        /// each worker; IsSuccessInvitation acts only when it is zero.
        /// </summary>
        private int Invitecount = 0;
        /// <summary>
        /// Shared resource bundle. It supplies the button colour and the application title used in
        /// the domain message.
        /// </summary>
        public ResourceBundle resBundle = ResourceBundle.GetInstance();
        /// <summary>
        /// Matches the footer's doLogout so it can be started with BeginInvoke after a
        /// suspended-domain response.
        /// </summary>
        private delegate void UpdateNotificationUIDelegate();
        #endregion

        /// <summary>
        /// Custom constructor used to create Invite Contact
        /// </summary>
        /// <param name="MainFrameControl"></param>

        public InviteColleagues(MainFrame MainFrameControl, string DefaultSelectedTab)
        {
            // Named elements exist only after InitializeComponent, so every control access below
            // must come after it.
            InitializeComponent();
            // The Google tab is shown and the LinkedIn tab hidden, whatever DefaultSelectedTab
            // says.
            tabGoogle.Visibility = Visibility.Visible;
            tabLinkedin.Visibility = Visibility.Collapsed;
            lblGoogle.Text = "Office Chat one-click connection with Google allows you to ";
            lblGoogle_third.Text = "conversation without leaving Office Chat";
            lblOutlook.Text = "Office Chat one-click connection with Outlook allows you to ";
            lblOutlook_third.Text = "conversation without leaving Office Chat";
            // Paints the four action buttons with the resource bundle colour.
            refreshResourceBundleUI();
            // Stored before the window loads, because TeamSearch_Loaded reads it to decide which
            // tab to load first and select.
            this.DefaultSelectedTab = DefaultSelectedTab;
            this.MainFrameControl = MainFrameControl;
            // 5000 ms timer. A status message from RefreshOutlookContatcts stays about five
            // seconds before OutlookSuccessFailedTimer_Tick hides it.
            OutlookSuccessFailedTimer = new DispatcherTimer();
            OutlookSuccessFailedTimer.Interval = TimeSpan.FromMilliseconds(5000);
            OutlookSuccessFailedTimer.Tick += OutlookSuccessFailedTimer_Tick;
            // Subscribes only when the colleague list control exists; Dispose removes the handler
            // again.
            if (MainFrameControl.chatColleaguesListControl != null)
            {
                // The handler runs on whatever thread the control raises the event from.
                // SetListbox marshals its control work to the dispatcher itself.
                MainFrameControl.chatColleaguesListControl.CustomChatTeamCompleted += chatColleaguesListControl_CustomChatTeamCompleted;
            }
            // Logs the screen view under the runtime type name, InviteColleagues.
            SeldaTra.GoogleAnalyticsLogger.LogScreen(this.GetType().Name);
        }
        #endregion

        /// <summary>
        /// CustomChatTeamCompleted event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void chatColleaguesListControl_CustomChatTeamCompleted(object sender, EventArgs e)
        {
            // Runs when the colleague list control finishes a load. Only tabs whose table is still
            // null are rebuilt; filled tables are updated by the refresh methods instead. The
            // layout is redrawn only for the tab on screen, so a tab that showed its empty panel
            // switches to its list.
            try
            {
                if (Outlookcontacts == null)
                {
                    SetListbox("Outlook");
                    if (SelectedTab == "Outlook")
                    {
                        SetListboxTab("Outlook");
                    }
                }
                
                // Google is checked in the same way; a tab whose table is already filled is left
                // alone.
                if (Googlecontacts == null)
                {
                    SetListbox("Google");
                    if (SelectedTab == "Google")
                    {
                        SetListboxTab("Google");
                    }
                }
                if (Linkedincontacts == null)
                {
                    SetListbox("Linkedin");
                    if (SelectedTab == "Linkedin")
                    {
                        SetListboxTab("Linkedin");
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("chatColleaguesListControl_CustomChatTeamCompleted" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// LoadedEvent of autocomplete box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TeamSearch_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The AutoCompleteBox keeps its editable TextBox as the template part named Text.
                // The paste handler must sit on that inner box to see clipboard data before the
                // text changes.
                TextBox internalBox = TeamSearch.Template.FindName("Text", TeamSearch) as TextBox;
                if (internalBox != null)
                {
                    DataObject.AddPastingHandler(internalBox, OnPaste);
                }
                // Loading runs on a new thread so that building three tables does not freeze the
                // window. Every control change inside goes back to the UI thread through
                // Dispatcher.Invoke, which waits until the change has run.
                ThreadStart thStart = delegate
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        try
                        {
                            // Spinner on and invite image off while the tables load.
                            AutocompleteProgressBar.Visibility = Visibility.Visible;
                            imgInvitecoll.Visibility = Visibility.Collapsed;
                        }
                        catch (Exception ex)
                        {
                            SeldaTra.Helper.WriteToLogFile("InviteColleagues.cs  TeamSearch_Loaded Ex_" + ex.Message, LoggingLevel.Error, null, false);
                        }
                    }), DispatcherPriority.Background);
                    // Loads and selects the default tab first so it appears before the others.
                    // With DefaultSelectedTab "Google", Google is loaded and selected, then
                    // Outlook and LinkedIn are loaded in that order. A name that matches none of
                    // the three loads all three here and selects no tab.
                    SetDefaultSelectedTab();
                    // Skips the tab SetDefaultSelectedTab already loaded, so no tab is built
                    // twice.
                    if (DefaultSelectedTab != "Outlook")
                    {
                        SetListbox("Outlook");
                    }
                    if (DefaultSelectedTab != "Google")
                    {
                        SetListbox("Google");
                    }
                    if (DefaultSelectedTab != "Linkedin")
                    {
                        SetListbox("Linkedin");
                    }
                    // Spinner off once every table is built. Each SetListbox call has already
                    // bound its list by now, because its Dispatcher.Invoke waits.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        try
                        {
                            AutocompleteProgressBar.Visibility = Visibility.Collapsed;
                            imgInvitecoll.Visibility = Visibility.Visible;
                        }
                        catch (Exception ex)
                        {
                            SeldaTra.Helper.WriteToLogFile("InviteColleagues.cs  TeamSearch_Loaded Ex1_" + ex.Message, LoggingLevel.Error, null, false);
                        }
                    }), DispatcherPriority.Background);
                };
                Thread thread = new Thread(thStart);
                // The apartment state must be set before Start; it cannot be changed once the
                // thread runs.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("TeamSearch_Loaded" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// SetDefaultSelectedTab for activated tab
        /// </summary>
        public void SetDefaultSelectedTab()
        {
            // Loads the table for DefaultSelectedTab, then calls that tab's click handler with
            // null arguments. The handlers ignore both arguments and only queue work on the
            // dispatcher, so this can run on the loader thread. Any other value does nothing.
            try
            {
                if (DefaultSelectedTab == "Outlook")
                {
                    SetListbox("Outlook");
                    txtOutlook_MouseLeftButtonUp(null, null);
                }
                else if (DefaultSelectedTab == "Linkedin")
                {
                    SetListbox("Linkedin");
                    txtLinkedin_MouseLeftButtonUp(null, null);
                }
                else if (DefaultSelectedTab == "Google")
                {
                    SetListbox("Google");
                    txtGoogle_MouseLeftButtonUp(null, null);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetDefaultSelectedTab" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }
        
        /// <summary>
        /// Load contacts ass per existing query
        /// </summary>
        /// <param name="SelectTab"></param>
        /// <returns></returns>
        public DataTable GetContacts(string Query, DataTable ContactMasterDataTable)
        {
            // Combines four slices of a master table into one list. The slices are: type 7 rows;
            // type 8 rows that match Query, sorted by chatScreenname; type 9 rows; and type 10
            // rows that match Query, sorted the same way. Types 7 and 9 are selected without Query
            // and are read only when their type 8 or type 10 partner slice has rows. The 9/10 pair
            // is read only when the site's isInviteSetting is on. Returns null for a null master
            // table, an empty result or any exception.
            try
            {
                Helper.WriteToLogFile("GetContacts ---1::" + Query, LoggingLevel.Information, null, false);
                if (ContactMasterDataTable != null)
                {
                    // Each slice stays null when it has no rows and is then skipped in the merge
                    // below.
                    DataTable sameothers = null;
                    DataTable semainTable = null;
                    DataTable sameOrg = null;
                    DataTable otherOrg = null;
                    //get secure connections with the same domain email
                    DataRow[] dataRows = ContactMasterDataTable.Select("chatPresenceType='" + 8 + "'" + Query);
                    Helper.WriteToLogFile("GetContacts ---2::" + dataRows.Length, LoggingLevel.Information, null, false);
                    if (dataRows.Length > 0)
                    {
                        // CopyToDataTable needs at least one row, which the Length check above
                        // guarantees.
                        semainTable = dataRows.CopyToDataTable();
                        if (semainTable != null)
                        {
                            //sort the columns ASC
                            semainTable.DefaultView.Sort = "chatScreenname ASC";
                            // Setting the view sort and calling ToTable gives a new table in
                            // ascending chatScreenname order, and the unsorted copy is dropped.
                            // Example: rows Zoe, Adam become Adam, Zoe.
                            semainTable = semainTable.DefaultView.ToTable();
                        }
                        Helper.WriteToLogFile("GetContacts ---3::" + dataRows.Length, LoggingLevel.Information, null, false);
                        //Get secure connections without the same domain email
                        DataRow[] dataRows3 = ContactMasterDataTable.Select("chatPresenceType='" + 7 + "'");
                        if (dataRows3.Length > 0)
                        {
                            sameothers = dataRows3.CopyToDataTable();
                        }
                        Helper.WriteToLogFile("GetContacts ---4::" + dataRows3.Length, LoggingLevel.Information, null, false);
                    }
                    // Types 10 and 9 are included only when the current site has isInviteSetting
                    // on.
                    if (MainFrameControl.CurrentSite.isInviteSetting)
                    {
                        Helper.WriteToLogFile("GetContacts ---5::", LoggingLevel.Information, null, false);
                        //Get invited colleagues with the same domain email
                        DataRow[] dataRows1 = ContactMasterDataTable.Select("chatPresenceType='" + 10 + "'" + Query);
                        if (dataRows1.Length > 0)
                        {
                            Helper.WriteToLogFile("GetContacts ---6::" + dataRows1.Length, LoggingLevel.Information, null, false);
                            
                            sameOrg = dataRows1.CopyToDataTable();
                            if (sameOrg != null)
                            {
                                //sort the columns ASC
                                sameOrg.DefaultView.Sort = "chatScreenname ASC";
                                sameOrg = sameOrg.DefaultView.ToTable();
                            }
                            //Get invited colleagues without the same domain email
                            DataRow[] dataRows2 = ContactMasterDataTable.Select("chatPresenceType='" + 9 + "'");
                            if (dataRows2.Length > 0)
                            {
                                otherOrg = dataRows2.CopyToDataTable();
                            }

                            Helper.WriteToLogFile("GetContacts ---6::" + dataRows2.Length, LoggingLevel.Information, null, false);
                        }
                    }
                    DataTable contacts = null;
                    // The parts are merged into an empty table in the order 7, 8, 9, 10, and the
                    // first Merge gives the table its columns. The refresh methods keep this
                    // layout: they insert new type 8 rows at index 1 and append the other rows.
                    contacts = new DataTable();
                    if (sameothers != null)
                    {
                        try
                        {
                            // A failing Merge is logged and that part is left out; the remaining
                            // parts still go in.
                            contacts.Merge(sameothers);
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("InviteColleague Outlookcontacts1.Merge Ex1::" + ex.Message.ToString(), LoggingLevel.Error, null, true);
                        }
                    }
                    if (semainTable != null)
                    {
                        try
                        {
                            contacts.Merge(semainTable);
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("InviteColleague Outlookcontacts2.Merge Ex1::" + ex.Message.ToString(), LoggingLevel.Error, null, true);
                        }
                    }
                    if (otherOrg != null)
                    {
                        try
                        {
                            contacts.Merge(otherOrg);
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("InviteColleague Outlookcontacts3.Merge Ex1::" + ex.Message.ToString(), LoggingLevel.Error, null, true);
                        }
                    }
                    if (sameOrg != null)
                    {
                        try
                        {
                            contacts.Merge(sameOrg);
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("InviteColleague Outlookcontacts4.Merge Ex1::" + ex.Message.ToString(), LoggingLevel.Error, null, true);
                        }
                    }
                    // A combined table with no rows is returned as null, so callers treat the tab
                    // as empty.
                    if (contacts.Rows.Count <= 0)
                    {
                        contacts = null;
                    }
                    return contacts;
                }
                return null;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetOutlookContacts Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
                return null;
            }
        }

        /// <summary>
        /// Set listbox SelectTabID
        /// </summary>
        /// <param name="SelectTab"></param>
        /// <returns></returns>
        public void SetListbox(string SelectTabID)
        {
            // Rebuilds one tab's full table from its master list on the calling thread. Then, on
            // the UI thread, it binds the first Fetchcount rows and feeds every row to the
            // autocomplete pool. If GetContacts returns null, the field becomes null but the list
            // keeps its previous DataContext. Nothing happens for an unknown tab name or when the
            // colleague control is null.
            try
            {
                //SelectTabID => Outlook
                if (SelectTabID == "Outlook" && MainFrameControl.chatColleaguesListControl != null)
                {
                    // Outlook reads the control's Outlook master list, Google reads
                    // GoogleContatctTable and LinkedIn reads LinkedinContatctTable.
                    Outlookcontacts = GetContacts(Outlookquery, MainFrameControl.chatColleaguesListControl.chatOutlookColleagueMasterList);
                    if (Outlookcontacts != null)
                    {
                        // Dispatcher.Invoke blocks this thread until the bind has run, so the
                        // loader thread finishes one tab before it starts the next.
                        Dispatcher.Invoke(new Action(() =>
                        {
                            try
                            {
                                // DataContext is cleared first, so the list box drops its old page
                                // before the new table is set.
                                colleagueoutlokListView.DataContext = null;
                                // A null page table makes GetNRowsFromDataTable build a new one:
                                // rows 0 to 29, or all rows when there are fewer. When the end is
                                // reached, it also tags the list box as complete.
                                colleagueoutlokListView.DataContext = GetNRowsFromDataTable(Outlookcontacts, null, 0, Fetchcount, colleagueoutlokListView);
                                // Appends every row of the full table, not only the shown page, to
                                // the autocomplete pool. The pool is not checked for existing
                                // entries, so loading the same tab again adds them again.
                                SetAutocompletebox(Outlookcontacts);
                            }
                            catch (Exception ex)
                            {
                                SeldaTra.Helper.WriteToLogFile("InviteColleagues.cs  SetListbox Ex_" + ex.Message, LoggingLevel.Error, null, false);
                            }
                        }), DispatcherPriority.Background);
                    }
                }
                //SelectTabID => Google
                else if (SelectTabID == "Google" && MainFrameControl.chatColleaguesListControl != null)
                {
                    Googlecontacts = GetContacts(Googlequery, MainFrameControl.chatColleaguesListControl.GoogleContatctTable);
                    if (Googlecontacts != null)
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                                try
                                {
                                    colleagueGoogleListView.DataContext = null;
                                    colleagueGoogleListView.DataContext = GetNRowsFromDataTable(Googlecontacts, null, 0, Fetchcount, colleagueGoogleListView);
                                    SetAutocompletebox(Googlecontacts);
                                }
                                catch (Exception ex)
                                {
                                    SeldaTra.Helper.WriteToLogFile("InviteColleagues.cs  SetListbox Ex1_" + ex.Message, LoggingLevel.Error, null, false);
                                }
                        }), DispatcherPriority.Background);
                    }
                }
                //SelectTabID => Linkedin
                else if (SelectTabID == "Linkedin" && MainFrameControl.chatColleaguesListControl != null)
                {
                    Linkedincontacts = GetContacts(Linkedinquery, MainFrameControl.chatColleaguesListControl.LinkedinContatctTable);
                    if (Linkedincontacts != null)
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            try
                            {
                                colleagueLinkedinListView.DataContext = null;
                                colleagueLinkedinListView.DataContext = GetNRowsFromDataTable(Linkedincontacts, null, 0, Fetchcount, colleagueLinkedinListView);                                
                                SetAutocompletebox(Linkedincontacts);
                            }
                            catch (Exception ex)
                            {
                                SeldaTra.Helper.WriteToLogFile("InviteColleagues.cs  SetListbox Ex2_" + ex.Message, LoggingLevel.Error, null, false);
                            }
                        }), DispatcherPriority.Background);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetListbox Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Servce to Fetch more. contacts on scrolling
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Listbox_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Loads the next page when the visible list is scrolled to the bottom. The guard skips
            // the work once offsetValue reaches 2000, while a page load is queued, or when the
            // list box Tag is set; GetNRowsFromDataTable sets the Tag when the last row has been
            // shown.
            try
            {
                ListBox TabListbox = (sender as ListBox);
                if ((offsetValue != 2000) && !isInScrollBarFetchingList && TabListbox.Tag == null)
                {
                    ScrollViewer scrollviewer = null;
                    if (e != null)
                    {
                        // The event is routed up from the list's inner ScrollViewer, so
                        // OriginalSource is the viewer whose offsets are read.
                        scrollviewer = e.OriginalSource as ScrollViewer;
                    }
                    else
                    {
                        // With no event arguments, the Google list's viewer is searched for
                        // instead.
                        scrollviewer = (ScrollViewer)this.FindVisualChild<ScrollViewer>(colleagueGoogleListView);
                    }
                    // At the bottom means a visible vertical scroll bar and an offset within one
                    // unit of ScrollableHeight. A list short enough to show no scroll bar never
                    // pages this way.
                    if ((scrollviewer.ComputedVerticalScrollBarVisibility != Visibility.Collapsed) && (scrollviewer.VerticalOffset >= (scrollviewer.ScrollableHeight - 1)))
                    {
                        // Rows come from the selected tab's full table. Only the list on screen
                        // can be scrolled, so this is the sender's table.
                        DataTable TabSelectedMainDataTable = GetSelectedTabMainDataTable();
                        if (TabListbox != null && TabSelectedMainDataTable != null && TabListbox.DataContext != null)
                        {
                            int StartRow = 0;
                            int EndRow = 0;
                            DataTable ListboxDataTable = (TabListbox.DataContext as DataTable);
                            if (ListboxDataTable != null && ListboxDataTable.Rows != null)
                            {
                                // The next page starts where the shown rows end. Example: 30 rows
                                // shown from a full table of 75 gives rows 30 to 59. The next
                                // scroll asks for 60 to 89, which is clamped to 75 and tags the
                                // list as complete.
                                StartRow = ListboxDataTable.Rows.Count;
                                EndRow = (ListboxDataTable.Rows.Count + Fetchcount);
                            }
                            if (StartRow < TabSelectedMainDataTable.Rows.Count)
                            {
                                // The flag is raised before queuing, so further scroll events are
                                // ignored until GetNRowsFromDataTable clears it.
                                isInScrollBarFetchingList = true;
                                offsetValue = offsetValue + 1;
                                // The thread only queues the import with BeginInvoke. Rows are
                                // copied on the UI thread into the table that is already bound, so
                                // the list grows in place.
                                ThreadStart thStart = delegate
                                {
                                    this.Dispatcher.BeginInvoke((Action)delegate
                                    {
                                        try
                                        {
                                            GetNRowsFromDataTable(TabSelectedMainDataTable, ListboxDataTable, StartRow, EndRow, TabListbox);
                                        }
                                        catch (Exception ex)
                                        {
                                            SeldaTra.Helper.WriteToLogFile("InviteColleagues.cs  Listbox_ScrollChanged Ex_" + ex.Message, LoggingLevel.Error, null, false);
                                        }
                                    }, DispatcherPriority.Background);
                                };
                                Thread thread = new Thread(thStart) { };
                                thread.SetApartmentState(ApartmentState.STA);
                                thread.Start();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Listbox_ScrollChanged Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Fetch N numbers of rows from MainDatatable
        /// </summary>
        /// <param name='MainDataTable'>MainDataTable from fetching</param>
        /// <param name='startRow'>Fetching startrow count</param>
        /// <param name='EndRow'>Fetching Endrow count</param>
        /// <param name='Listbox'>For set tag property</param>
        /// <returns>DataTable</returns>
        public DataTable GetNRowsFromDataTable(DataTable MainDataTable, DataTable ListboxDataTable, int startRow, int EndRow, ListBox TabListbox)
        {
            // Copies rows from startRow up to, but not including, EndRow of MainDataTable. With a
            // null ListboxDataTable it returns a new table with the same columns; otherwise it
            // appends into ListboxDataTable and returns that same instance. Every exit clears
            // isInScrollBarFetchingList, and on an exception it logs and returns null.
            try
            {
                // EndRow is clamped to the row count, and the list box is tagged so
                // Listbox_ScrollChanged stops asking for pages. Example: a 20-row table with a
                // request for 0 to 30 copies rows 0 to 19 and sets the tag.
                if (EndRow >= MainDataTable.Rows.Count)
                {
                    EndRow = MainDataTable.Rows.Count;
                    TabListbox.Tag = "Succses";
                }
                //ListboxDataTable null => Need to create datatable
                if (ListboxDataTable == null)
                {
                    // Clone copies only the schema. ImportRow then copies each row's values, so
                    // page rows are separate objects from the full table's rows and later edits
                    // must be made in both.
                    DataTable returnDataTable = MainDataTable.Clone();
                    if (returnDataTable != null)
                    {
                        for (int i = startRow; i < EndRow; i++)
                        {
                            returnDataTable.ImportRow(MainDataTable.Rows[i]);
                        }
                    }
                    isInScrollBarFetchingList = false;
                    return returnDataTable;
                }
                else
                {
                    // The appended rows go into the table the list box is bound to, so they show
                    // without rebinding.
                    for (int i = startRow; i < EndRow; i++)
                    {
                        ListboxDataTable.ImportRow(MainDataTable.Rows[i]);
                    }
                    isInScrollBarFetchingList = false;
                    return ListboxDataTable;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetNRowsFromDataTable Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
            isInScrollBarFetchingList = false;
            return null;
        }

        #region "Tab Functionality"

        /// <summary>
        /// Tab Refresh images MouseLeftButtonUp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Refreshimg_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Runs RefreshContatcs on a thread-pool thread so the fetch does not block the click.
            DoWorkDelegate doWork = new DoWorkDelegate(RefreshContatcs);
            doWork.BeginInvoke(null, null);
        }

        /// <summary>
        /// Refresh contacts from server
        /// </summary>
        public void RefreshContatcs()
        {
            // Refreshes the tab on screen. Google and LinkedIn need a non-empty access token, a
            // loaded master list and no refresh already running. They then show the refreshing
            // message, set the control's auto-fetch flag, fetch synchronously on this thread and
            // merge the new rows into the tab. Outlook goes through fetchOutlookContact, which has
            // its own guard; any other tab does nothing.
            try
            {

                if (SelectedTab == "Google".ToString())
                {
                    if ((MainFrameControl.Google_AccessToken != null) && (MainFrameControl.Google_AccessToken != string.Empty) && (MainFrameControl.chatColleaguesListControl != null) && (MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null) && (ISGoogleRefreshflag != true))
                    {
                        // The guard is raised before the fetch and lowered after the merge, so
                        // overlapping clicks are ignored.
                        ISGoogleRefreshflag = true;
                        VisibleRefreshAlert(gridGoogleRefreshMessage, txtMessageinvite_Google, "Refreshing Google Contacts..");
                        MainFrameControl.chatColleaguesListControl.autoFetchContact_Google = true;
                        // The fetch finishes before RefreshGoogleContatcts reads the master table,
                        // because both run in order on this thread.
                        MainFrameControl.chatColleaguesListControl.GetGoogleContacts(MainFrameControl.Google_AccessToken, true);
                        RefreshGoogleContatcts();
                        ISGoogleRefreshflag = false;
                    }
                }
                else if (SelectedTab == "Linkedin".ToString())
                {
                    if ((MainFrameControl.Linkedin_AccessToken != null) && (MainFrameControl.Linkedin_AccessToken != string.Empty) && (MainFrameControl.chatColleaguesListControl != null) && (MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null) && (ISLinkedinRefreshflag != true))
                    {
                        ISLinkedinRefreshflag = true;
                        VisibleRefreshAlert(gridLinkedinRefreshMessage, txtMessageinvite_Linkedin, "Refreshing Linkedin Contacts..");
                        MainFrameControl.chatColleaguesListControl.autoFetchContact_Linkedin = true;
                        // LinkedIn fetch, then the LinkedIn merge, in the same order as Google.
                        MainFrameControl.chatColleaguesListControl.GetLinkedinContacts(MainFrameControl.Linkedin_AccessToken);
                        RefreshLinkedinContatcts();
                        ISLinkedinRefreshflag = false;
                    }
                }
                else if (SelectedTab == "Outlook".ToString())
                {
                    fetchOutlookContact();
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("RefreshContatcs Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary
        /// Refresh Linkedin Display image on exixting contacts to master datatable
        /// </summary>
        public void RefreshLinkeidnDownloadImages(string collid, string Preview_URL)
        {
            // Writes a downloaded photo URI into chatPhoto of the LinkedIn row with this
            // chatColleagueID. The full table is updated on the calling thread, then the list's
            // page table on the UI thread; both are needed because page rows are copies. Only the
            // first matching row in each table changes, and nothing happens while the LinkedIn
            // table is null.
            try
            {
                if (Linkedincontacts != null)
                {
                    DataRow[] dataRowresult = Linkedincontacts.Select("chatColleagueID = '" + collid + "'");
                    if (dataRowresult.Length > 0)
                    {
                        dataRowresult[0]["chatPhoto"] = Preview_URL;
                    }
                    this.Dispatcher.Invoke(new MainFrame.UpdateDelegate(() =>
                    {
                        try
                        {
                            if ((colleagueLinkedinListView != null) && (colleagueLinkedinListView.DataContext != null))
                            {
                                DataTable ListboxDataTable = (colleagueLinkedinListView.DataContext as DataTable);
                                if (ListboxDataTable != null)
                                {
                                    DataRow[] dataRowresult1 = ListboxDataTable.Select("chatColleagueID = '" + collid + "'");
                                    if (dataRowresult1.Length > 0)
                                    {
                                        dataRowresult1[0]["chatPhoto"] = Preview_URL;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            SeldaTra.Helper.WriteToLogFile("RefreshLinkeidnDownloadImages Ex_colleagueLinkedinListView" + ex.Message.ToString(), LoggingLevel.Error, null, true);
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("RefreshLinkeidnDownloadImages Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Same as RefreshLinkeidnDownloadImages for the Google tab, but rows are matched on
        /// chatEmailID instead of chatColleagueID.
        /// </summary>
        public void RefreshGoogleDownloadImages(string collugid, string Preview_URL)
        {
            try
            {
                if (Googlecontacts != null)
                {
                    DataRow[] dataRowresult = Googlecontacts.Select("chatEmailID = '" + collugid + "'");
                    if (dataRowresult.Length > 0)
                    {
                        dataRowresult[0]["chatPhoto"] = Preview_URL;
                    }
                    this.Dispatcher.Invoke(new MainFrame.UpdateDelegate(() =>
                    {
                        try
                        {
                            if ((colleagueGoogleListView != null) && (colleagueGoogleListView.DataContext != null))
                            {
                                DataTable ListboxDataTable = (colleagueGoogleListView.DataContext as DataTable);
                                if (ListboxDataTable != null)
                                {
                                    DataRow[] dataRowresult1 = ListboxDataTable.Select("chatEmailID = '" + collugid + "'");
                                    if (dataRowresult1.Length > 0)
                                    {
                                        dataRowresult1[0]["chatPhoto"] = Preview_URL;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            SeldaTra.Helper.WriteToLogFile("RefreshGoogleDownloadImages Ex_ListboxDataTable" + ex.Message.ToString(), LoggingLevel.Error, null, true);
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("RefreshGoogleDownloadImages Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }
        /// <summary
        /// Refresh Outlook Display image on exixting contacts to master datatable
        /// </summary>
        public void RefreshOutlookContatcts()
        {
            // Merges a newly built Outlook table into the one on screen. Rows are matched on
            // chatEmailID, the user's own address is skipped, and only rows not yet present are
            // added. Type 8 rows go to index 1 under the same-domain header; others are appended
            // under the other-group header, in both the full table and the page. When either table
            // is null it shows a five-second status message instead.
            try
            {     
                Helper.WriteToLogFile("RefreshOutlookContatcts ---1", LoggingLevel.Error, null, false);
                DataTable Outlookcontacts_refresh = GetContacts(Outlookquery, MainFrameControl.chatColleaguesListControl.chatOutlookColleagueMasterList);
                if ((Outlookcontacts_refresh != null) && (Outlookcontacts != null))
                {
                    // Empty copy of the schema that collects only the rows added in this pass.
                    DataTable tempdatatable = Outlookcontacts_refresh.Clone();
                    DataTable ListboxDataTable = null;
                    // Invoke waits, so ListboxDataTable holds the bound page before the loop reads
                    // it. The refresh message is hidden in the same step.
                    this.Dispatcher.Invoke(new MainFrame.UpdateDelegate(() =>
                    {
                        try
                        {
                            CollapsedRefreshAlert(gridOutlookRefreshMessage, txtMessageinvite_Outlook, "");
                            if ((colleagueoutlokListView != null) && (colleagueoutlokListView.DataContext != null))
                            {
                                ListboxDataTable = (colleagueoutlokListView.DataContext as DataTable);
                            }
                        }
                        catch (Exception ex)
                        {
                            SeldaTra.Helper.WriteToLogFile("InviteColleagues.cs  RefreshOutlookContatcts Ex_" + ex.Message, LoggingLevel.Error, null, false);
                        }
                    }));
                    for (int i = 0; i < Outlookcontacts_refresh.Rows.Count; i++)
                    {
                        // Sets the row's image and placeholder visibility fields from its
                        // chatPhoto before the row is copied anywhere.
                        DisplayPlaceHolder(Outlookcontacts_refresh.Rows[i]);
                        // A case-insensitive compare with the signed-in user's ID keeps the user's
                        // own address out of the list.
                        if ((Outlookcontacts_refresh.Rows[i]["chatEmailID"] != null) && (Outlookcontacts_refresh.Rows[i]["chatEmailID"].ToString().ToLower() != MainFrameControl.CurrentSite.UserID.ToLower()))
                        {
                            string chatcolleagueId = Outlookcontacts_refresh.Rows[i]["chatEmailID"].ToString();
                            DataRow[] dataRowresult = Outlookcontacts.Select("chatEmailID = '" + chatcolleagueId + "'");
                            // Only addresses not yet in the table are added, so a second refresh
                            // with the same data adds nothing.
                            if (dataRowresult.Length == 0)
                            {
                                // tempdatatable collects just the new rows, so the autocomplete
                                // pool receives each of them once.
                                tempdatatable.Rows.Add(Outlookcontacts_refresh.Rows[i].ItemArray);
                                DataRow dr = Outlookcontacts.NewRow();
                                dr.ItemArray = Outlookcontacts_refresh.Rows[i].ItemArray;
                                // Type 8 rows belong to the same-domain group at the top. When no
                                // type 7 row exists yet, the colleague control first adds the
                                // header at position 0. The row then goes to index 1, directly
                                // under it, so the newest same-domain contact is listed first.
                                if (Outlookcontacts_refresh.Rows[i]["chatPresenceType"].ToString() == (8).ToString())
                                {
                                    DataRow[] dataRowresult1 = Outlookcontacts.Select("chatPresenceType = '" + 7 + "'");
                                    if (dataRowresult1.Length == 0)
                                    {
                                        MainFrameControl.chatColleaguesListControl.AddoutlooksamegroupheaderAtZeroPos(Outlookcontacts, MainFrameControl.chatColleaguesListControl.GetSameGroupDomainNameHeader());
                                    }
                                    Outlookcontacts.Rows.InsertAt(dr, 1);
                                    // Invoke runs the page update before the loop moves on. The
                                    // lambda reads the shared loop variable i, so it must run
                                    // while i still points at this row.
                                    this.Dispatcher.Invoke(new MainFrame.UpdateDelegate(() =>
                                    {
                                        try
                                        {
                                            if (ListboxDataTable != null)
                                            {
                                                // A new row of the page table gets the same values,
                                                // because rows cannot belong to two tables.
                                                DataRow dr2 = ListboxDataTable.NewRow();
                                                dr2.ItemArray = Outlookcontacts_refresh.Rows[i].ItemArray;
                                                DataRow[] dataRowresult2 = ListboxDataTable.Select("chatPresenceType = '" + 7 + "'");
                                                if (dataRowresult2.Length == 0)
                                                {
                                                    MainFrameControl.chatColleaguesListControl.AddoutlooksamegroupheaderAtZeroPos(ListboxDataTable, MainFrameControl.chatColleaguesListControl.GetSameGroupDomainNameHeader());
                                                }
                                                ListboxDataTable.Rows.InsertAt(dr2, 1);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            SeldaTra.Helper.WriteToLogFile("InviteColleagues.cs  RefreshOutlookContatcts Ex1_" + ex.Message, LoggingLevel.Error, null, false);
                                        }
                                    }));
                                }
                                else
                                {
                                    // Other rows are appended at the end. The page gets the row
                                    // only when it already shows the whole table, with counts
                                    // taken before the full table grows; otherwise a later scroll
                                    // pages it in. Example: full 40 and page 40 adds the row to
                                    // both; page 30 adds it only to the full table.
                                    if (Outlookcontacts.Rows.Count == ListboxDataTable.Rows.Count)
                                    {
                                        DataRow[] dataRowresult2 = ListboxDataTable.Select("chatPresenceType = '" + 9 + "'");
                                        if (dataRowresult2.Length == 0)
                                        {
                                            MainFrameControl.chatColleaguesListControl.AddoutlookOthergroupheader(ListboxDataTable);
                                        }
                                        ListboxDataTable.Rows.Add(Outlookcontacts_refresh.Rows[i].ItemArray);
                                    }
                                    // The other-group header is added once, before the first
                                    // appended row.
                                    DataRow[] dataRowresult1 = Outlookcontacts.Select("chatPresenceType = '" + 9 + "'");
                                    if (dataRowresult1.Length == 0)
                                    {
                                        MainFrameControl.chatColleaguesListControl.AddoutlookOthergroupheader(Outlookcontacts);
                                    }
                                    Outlookcontacts.Rows.Add(dr);
                                }
                            }
                        }
                    }
                    // Only new rows reach the autocomplete pool, so existing entries are not added
                    // again.
                    if (tempdatatable != null && tempdatatable.Rows.Count > 0)
                    {
                        SetAutocompletebox(tempdatatable);
                    }

                    //Refresh the control
                    this.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(() =>
                    {
                        try
                        {                       
                            // Forces the list to re-read its items after the inserts and appends
                            // above.
                            if ((colleagueoutlokListView != null) && (colleagueoutlokListView.Items != null))
                            {
                                colleagueoutlokListView.Items.Refresh();
                            }
                        }
                        catch (Exception ex)
                        {
                            SeldaTra.Helper.WriteToLogFile("InviteColleagues.cs  RefreshOutlookContatcts Ex2_" + ex.Message, LoggingLevel.Error, null, false);
                        }
                    }));
                }
                else
                {
                    this.Dispatcher.Invoke(new MainFrame.UpdateDelegate(() =>
                    {
                        try
                        {
                            // The status depends on the Outlook master list. A list that exists
                            // but is empty gives the no-contacts text; anything else, null or
                            // holding rows, gives the fetching text. The timer hides it after five
                            // seconds.
                            if (OutlookSuccessFailedTimer != null)
                            {
                                OutlookSuccessFailedTimer.Start();
                                string status = "Fetching outlook contacts. Please wait..";
                                if ((MainFrameControl.chatColleaguesListControl.chatOutlookColleagueMasterList != null) && (MainFrameControl.chatColleaguesListControl.chatOutlookColleagueMasterList.Rows.Count == 0))
                                {
                                    status = "No Outlook contacts present.";
                                }
                                VisibleRefreshAlert(gridOutlookRefreshMessage, txtMessageinvite_Outlook, status);
                            }
                        }
                        catch (Exception ex)
                        {
                            SeldaTra.Helper.WriteToLogFile("InviteColleagues.cs  RefreshOutlookContatcts Ex3_" + ex.Message, LoggingLevel.Error, null, false);
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("RefreshLinkeidnDownloadImages Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Display image and in invisible imagepath
        /// </summary>
        /// <param name="dataRow"></param>
        private void DisplayPlaceHolder(DataRow dataRow)
        {
            // These columns hold visibility names as strings. A row shows its photo only when
            // chatPhoto is non-empty and is not the default user image; otherwise the placeholder
            // shows.
            dataRow["gridProfileImageVisibility"] = "Collapsed";
            dataRow["gridProfilePlaceHolderVisibility"] = "Visible";
            if (!string.IsNullOrEmpty(dataRow["chatPhoto"].ToString()) && !dataRow["chatphoto"].ToString().Equals("pack://application:,,,/Resources/UserControl/chat_defaultuser.png"))
            {
                dataRow["gridProfileImageVisibility"] = "Visible";
                dataRow["gridProfilePlaceHolderVisibility"] = "Collapsed";
            }
        }

        /// <summary
        /// Set visible refresh control alert ( when refreshig result ok)
        /// </summary>
        public void VisibleRefreshAlert(Grid RefreshGrid, TextBlock txtmessageblock, string Title)
        {
            // Queues the change with BeginInvoke, so it can be called from any thread and returns
            // before the message appears. Non-empty text also makes SetListboxTab show this grid
            // again when the tab is selected later.
            this.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(() =>
            {
                try
                {
                    txtmessageblock.Text = Title;
                    RefreshGrid.Visibility = Visibility.Visible;
                }
                catch (Exception ex)
                {
                    SeldaTra.Helper.WriteToLogFile("InviteColleagues.cs  VisibleRefreshAlert Ex_" + ex.Message, LoggingLevel.Error, null, false);
                }
            }));
        }

        /// <summary
        /// Set Collapsed refresh control alert ( when refreshig result ok)
        /// </summary>
        public void CollapsedRefreshAlert(Grid RefreshGrid, TextBlock txtmessageblock, string Title)
        {
            // Queued like VisibleRefreshAlert. Callers pass an empty title, which stops
            // SetListboxTab from showing the grid again on a later tab switch.
            this.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(() =>
            {
                try
                {
                    txtmessageblock.Text = Title;
                    RefreshGrid.Visibility = Visibility.Collapsed;
                }
                catch (Exception ex)
                {
                    SeldaTra.Helper.WriteToLogFile("InviteColleagues.cs  CollapsedRefreshAlert Ex_" + ex.Message, LoggingLevel.Error, null, false);
                }
            }));
        }

        /// <summary>
        /// DispatcherTimer ticks on the UI thread. Stopping the timer makes each start give a
        /// single tick, which then hides the Outlook message and clears its text.
        /// </summary>
        private void OutlookSuccessFailedTimer_Tick(object sender, EventArgs e)
        {
            Helper.WriteToLogFile("Inside OutlookSuccessFailedTimer_Tick ----", LoggingLevel.Information, null, false);
            this.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(() =>
            {
                try
                {
                    if (OutlookSuccessFailedTimer != null)
                    {
                        OutlookSuccessFailedTimer.Stop();
                        CollapsedRefreshAlert(gridOutlookRefreshMessage, txtMessageinvite_Outlook, "");
                    }
                }
                catch (Exception ex)
                {
                    SeldaTra.Helper.WriteToLogFile("InviteColleagues.cs  OutlookSuccessFailedTimer_Tick Ex_" + ex.Message, LoggingLevel.Error, null, false);
                }
            }));
        }

        /// <summary>
        /// Same as OutlookSuccessFailedTimer_Tick, for the LinkedIn message.
        /// </summary>
        private void LinkedinSuccessFailedTimer_Tick(object sender, EventArgs e)
        {
           
            this.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(() =>
            {
                try
                {
                    if (LinkedinSuccessFailedTimer != null)
                    {
                        LinkedinSuccessFailedTimer.Stop();
                        CollapsedRefreshAlert(gridLinkedinRefreshMessage, txtMessageinvite_Linkedin, "");
                    }
                }
                catch (Exception ex)
                {
                    SeldaTra.Helper.WriteToLogFile("InviteColleagues.cs  LinkedinSuccessFailedTimer_Tick Ex_" + ex.Message, LoggingLevel.Error, null, false);
                }
            }));
            
        }

        /// <summary
        /// Refreshing listview as per selected tab
        /// </summary>
        /// <param name="TabID"></param>
        private void SetListboxTab(string TabID)
        {
            // Queues a layout switch for one tab on the UI thread. A tab with a table shows its
            // own list and hides the other lists, the three connect panels and NoContacts. A tab
            // without one shows its connect panel, except that Google and LinkedIn show NoContacts
            // when their token differs from the empty string, which a null token also does. Each
            // tab shows only its own refresh grid, and only when its message text is non-empty.
            try
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        if (TabID == "Outlook")
                        {
                            // Outlook with contacts: only the Outlook list is visible.
                            if (Outlookcontacts != null)
                            {
                                Google.Visibility =Visibility.Collapsed;
                                Outlook.Visibility = Visibility.Collapsed;
                                Linkedin.Visibility = Visibility.Collapsed;
                                colleagueLinkedinListView.Visibility = Visibility.Collapsed;
                                colleagueGoogleListView.Visibility = Visibility.Collapsed;
                                colleagueoutlokListView.Visibility = Visibility.Visible;
                                NoContacts.Visibility = Visibility.Collapsed;
                            }
                            else
                            {
                                colleagueLinkedinListView.Visibility = Visibility.Collapsed;
                                colleagueGoogleListView.Visibility = Visibility.Collapsed;
                                colleagueoutlokListView.Visibility = Visibility.Collapsed;
                                Google.Visibility = Visibility.Collapsed;
                                Outlook.Visibility = Visibility.Visible;
                                Linkedin.Visibility = Visibility.Collapsed;
                                NoContacts.Visibility = Visibility.Collapsed;
                                
                            }
                            // A pending message stays visible after switching back to this tab; an
                            // empty message hides all three grids.
                            if (txtMessageinvite_Outlook.Text != "")
                            {
                                gridLinkedinRefreshMessage.Visibility = Visibility.Collapsed;
                                gridGoogleRefreshMessage.Visibility = Visibility.Collapsed;
                                gridOutlookRefreshMessage.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                gridLinkedinRefreshMessage.Visibility = Visibility.Collapsed;
                                gridGoogleRefreshMessage.Visibility = Visibility.Collapsed;
                                gridOutlookRefreshMessage.Visibility = Visibility.Collapsed;
                            }
                        }
                        else if (TabID == "Google")
                        {
                            if (Googlecontacts != null)
                            {
                                Google.Visibility = Visibility.Collapsed;
                                Outlook.Visibility = Visibility.Collapsed;
                                Linkedin.Visibility = Visibility.Collapsed;
                                colleagueLinkedinListView.Visibility = Visibility.Collapsed;
                                colleagueGoogleListView.Visibility = Visibility.Visible;
                                colleagueoutlokListView.Visibility = Visibility.Collapsed;
                                NoContacts.Visibility = Visibility.Collapsed;
                            }
                            else
                            {
                                colleagueLinkedinListView.Visibility = Visibility.Collapsed;
                                colleagueGoogleListView.Visibility = Visibility.Collapsed;
                                colleagueoutlokListView.Visibility = Visibility.Collapsed;
                                // A stored Google token means the account is connected but gave no
                                // rows, so NoContacts is shown instead of the connect panel.
                                if (MainFrameControl.Google_AccessToken != string.Empty)
                                {                                    
                                    Google.Visibility = Visibility.Collapsed;
                                    NoContacts.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    
                                    Google.Visibility = Visibility.Visible;
                                    NoContacts.Visibility = Visibility.Collapsed;
                                }
                                Outlook.Visibility = Visibility.Collapsed;
                                Linkedin.Visibility = Visibility.Collapsed;
                            }
                            if (txtMessageinvite_Google.Text != "")
                            {
                                gridLinkedinRefreshMessage.Visibility = Visibility.Collapsed;
                                gridGoogleRefreshMessage.Visibility = Visibility.Visible;
                                gridOutlookRefreshMessage.Visibility = Visibility.Collapsed;
                            }
                            else
                            {
                                gridLinkedinRefreshMessage.Visibility = Visibility.Collapsed;
                                gridGoogleRefreshMessage.Visibility = Visibility.Collapsed;
                                gridOutlookRefreshMessage.Visibility = Visibility.Collapsed;
                            }
                        }
                        else if (TabID == "Linkedin")
                        {
                            if (Linkedincontacts != null)
                            {
                                Google.Visibility = Visibility.Collapsed;
                                Outlook.Visibility = Visibility.Collapsed;
                                Linkedin.Visibility = Visibility.Collapsed;
                                colleagueLinkedinListView.Visibility = Visibility.Visible;
                                colleagueGoogleListView.Visibility = Visibility.Collapsed;
                                colleagueoutlokListView.Visibility = Visibility.Collapsed;
                                NoContacts.Visibility = Visibility.Collapsed;
                            }
                            else
                            {
                                colleagueLinkedinListView.Visibility = Visibility.Collapsed;
                                colleagueGoogleListView.Visibility = Visibility.Collapsed;
                                colleagueoutlokListView.Visibility = Visibility.Collapsed;
                                Google.Visibility = Visibility.Collapsed;
                                Outlook.Visibility = Visibility.Collapsed;
                                // Same token test for LinkedIn.
                                if (MainFrameControl.Linkedin_AccessToken != string.Empty)
                                {
                                    Linkedin.Visibility = Visibility.Collapsed;
                                    NoContacts.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    Linkedin.Visibility = Visibility.Visible;
                                    NoContacts.Visibility = Visibility.Collapsed;
                                }
                            }
                            if (txtMessageinvite_Linkedin.Text != "")
                            {
                                gridLinkedinRefreshMessage.Visibility = Visibility.Visible;
                                gridGoogleRefreshMessage.Visibility = Visibility.Collapsed;
                                gridOutlookRefreshMessage.Visibility = Visibility.Collapsed;
                            }
                            else
                            {
                                gridLinkedinRefreshMessage.Visibility = Visibility.Collapsed;
                                gridGoogleRefreshMessage.Visibility = Visibility.Collapsed;
                                gridOutlookRefreshMessage.Visibility = Visibility.Collapsed;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        SeldaTra.Helper.WriteToLogFile("InviteColleagues.cs  SetListboxTab Ex_" + ex.Message, LoggingLevel.Error, null, false);
                    }
                }), DispatcherPriority.Background, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetListboxTab Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }
        #endregion "Tab Functionality" End

        #region "Outlook,Google,Linkedin button click"

        /// <summary>
        /// Google button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Google_Click(object sender, RoutedEventArgs e)
        {
            // Hands the Google connect action to the colleague list control once its master list
            // exists; otherwise nothing happens.
            try
            {
                if (MainFrameControl.chatColleaguesListControl != null && MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
                {
                    MainFrameControl.chatColleaguesListControl.btnGoogle_Click(null,null);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Google_Click Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Outlook button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Outlook_Click(object sender, RoutedEventArgs e)
        {
            // Starts fetchOutlookContact on a thread-pool thread.
            DoWorkDelegate doWork = new DoWorkDelegate(fetchOutlookContact);
            doWork.BeginInvoke(null, null);

        }
        /// <summary>
        /// Runs only when the colleague control and its master list exist and no Outlook refresh is
        /// running. It shows the refreshing message, sets the control's Outlook flags and starts
        /// its fetch thread. It then at once merges whatever the Outlook master list holds through
        /// RefreshOutlookContatcts, which shows the fetching status if a table is not ready.
        /// </summary>
        public void fetchOutlookContact()
        {
            if (MainFrameControl.chatColleaguesListControl != null && MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null && ISOutlookRefreshflag != true)
            {
                // Raised before the fetch starts and lowered after the merge returns, so repeated
                // clicks during a refresh do nothing.
                ISOutlookRefreshflag = true;
                VisibleRefreshAlert(gridOutlookRefreshMessage, txtMessageinvite_Outlook, "Refreshing Outlook Contacts..");
                MainFrameControl.chatColleaguesListControl.autoFetchContact_Outlook = true;
                MainFrameControl.chatColleaguesListControl.fetchOutlookContactsFromInviteScreen = true;
                MainFrameControl.chatColleaguesListControl.StartFetchOutllokContactThread();
                RefreshOutlookContatcts();
                ISOutlookRefreshflag = false;
            }
        }
        /// <summary>
        /// Linkedin button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Linkedin_Click(object sender, RoutedEventArgs e)
        {
            // Hands the LinkedIn connect action to the colleague list control once its master list
            // exists.
            try
            {
                if (MainFrameControl.chatColleaguesListControl != null && MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
                {
                    MainFrameControl.chatColleaguesListControl.btnLinkedin_Click(null, null);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Linkedin_Click Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }
        #endregion

        #region "Tab Click Event"
        /// <summary>
        /// The tab click handlers queue their work on the dispatcher, so SetDefaultSelectedTab can
        /// call them from the loader thread with null arguments. Each one highlights its own
        /// header, clears the other two and records SelectedTab, which paging, checkbox lookup and
        /// refresh all read.
        /// </summary>
        private void txtOutlook_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    setOutlookTabVisiblity(true);
                    SelectedTab = "Outlook";
                    setLinkedinTabVisiblity(false);
                    setGoogleTabVisiblity(false);
                    SetListboxTab("Outlook");
                }
                catch (Exception ex)
                {
                    SeldaTra.Helper.WriteToLogFile("InviteColleagues.cs  txtOutlook_MouseLeftButtonUp Ex_" + ex.Message, LoggingLevel.Error, null, false);
                }
            }),DispatcherPriority.Background,null);
        }

        private void txtGoogle_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // SetListboxTab only queues another dispatcher item, so it still runs after
                    // SelectedTab is set below.
                    SetListboxTab("Google");
                   
                    SelectedTab = "Google";
                    setOutlookTabVisiblity(false);
                    setLinkedinTabVisiblity(false);
                    setGoogleTabVisiblity(true);
                }
                catch (Exception ex)
                {
                    SeldaTra.Helper.WriteToLogFile("InviteColleagues.cs  txtGoogle_MouseLeftButtonUp Ex_" + ex.Message, LoggingLevel.Error, null, false);
                }

            }), DispatcherPriority.Background, null);
        }

        private void txtLinkedin_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    SetListboxTab("Linkedin");
                    SelectedTab = "Linkedin";
                    setOutlookTabVisiblity(false);
                    setLinkedinTabVisiblity(true);
                    setGoogleTabVisiblity(false);
                }
                catch (Exception ex)
                {
                    SeldaTra.Helper.WriteToLogFile("InviteColleagues.cs  txtLinkedin_MouseLeftButtonUp Ex_" + ex.Message, LoggingLevel.Error, null, false);
                }

            }), DispatcherPriority.Background, null);
        }

        /// <summary>
        /// Marks the header as selected with a solid #FF432C7E background, or clears it to
        /// transparent. The LinkedIn and Google versions below do the same for their headers.
        /// </summary>
        private void setOutlookTabVisiblity(bool pisVisible)
        {
            if (pisVisible == true)
            {
                gridTabOutlook.Background = ((Brush)bc.ConvertFrom("#FF432C7E"));
            }
            else
            {
                gridTabOutlook.Background = Brushes.Transparent;
            }
        }

        private void setLinkedinTabVisiblity(bool pisVisible)
        {
            if (pisVisible == true)
            {
                gridTabLinkedin.Background = ((Brush)bc.ConvertFrom("#FF432C7E"));
            }
            else
            {
                gridTabLinkedin.Background = Brushes.Transparent;
            }
        }

        private void setGoogleTabVisiblity(bool pisVisible)
        {
            if (pisVisible == true)
            {
                gridTabGoogle.Background = ((Brush)bc.ConvertFrom("#FF432C7E"));
            }
            else
            {
                gridTabGoogle.Background = Brushes.Transparent;
            }
        }
        #endregion

        #region "Autocomplete Functionality"

        /// <summary>
        /// Queued on the UI thread. It appends the table's contact rows to the pool, then sets
        /// ItemsSource to null and back so the box re-reads the plain List, which raises no change
        /// events itself. With a null table it only rebinds.
        /// </summary>
        public void SetAutocompletebox(DataTable contactstable)
        {
            try
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        if (contactstable != null)
                        {
                            Autocompleteserchcontacts(contactstable);
                        }

                        TeamSearch.ItemsSource = null;
                        TeamSearch.ItemsSource = Invitecolllist;
                    }
                    catch (Exception ex)
                    {
                        SeldaTra.Helper.WriteToLogFile("InviteColleagues.cs  SetAutocompletebox Ex_" + ex.Message, LoggingLevel.Error, null, false);
                    }
                }), DispatcherPriority.Background, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetAutocompletebox Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Set Autocompletebox contacts
        /// </summary>
        /// <param name="Outlookcontacts"></param>
        public void Autocompleteserchcontacts(DataTable Outlookcontacts)
        {
            // Turns each row into an autocomplete entry with ID, name, photo, email, chatType and
            // presence type, and appends it to Invitecolllist. Rows of type 7 and 9 are skipped,
            // since the refresh methods treat them as group headers. The parameter is used for
            // every tab's table, not only Outlook.
            try
            {
                if (Outlookcontacts != null)
                {
                    DataRowCollection datarow = Outlookcontacts.Rows;
                    Invitecolleagueslist Autocompletecoll;
                    BitmapImage img;
                    foreach (DataRow dr in datarow)
                    {
                            if (dr["chatPresenceType"].ToString() != 7.ToString())
                            {
                                if (dr["chatPresenceType"].ToString() != 9.ToString())
                                {
                                    Autocompletecoll = new Invitecolleagueslist();
                                    Autocompletecoll.ID = dr["chatColleagueID"].ToString();
                                    Autocompletecoll.Name = dr["chatScreenname"].ToString();
                                    Autocompletecoll.ImageFilePath = dr["chatPhoto"].ToString();
                                    Autocompletecoll.EmailId = dr["chatEmailID"].ToString();
                                    Autocompletecoll.InviteTypeID = dr["chatType"].ToString();
                                    Autocompletecoll.InviteDomainType = dr["chatPresenceType"].ToString();
                                    // Source icon chosen from the row's chatType.
                                    SetEmailTypeImageinAutocompleteBox(Autocompletecoll);
                                    img = null;
                                    try
                                    {
                                        // If loading the photo throws, the default user image is
                                        // loaded instead. An exception from that second load ends
                                        // the whole loop through the outer catch.
                                        img = Helper.GetBitmapImage(Autocompletecoll.ImageFilePath, UriKind.RelativeOrAbsolute);
                                    }
                                    catch (Exception ex)
                                    {
                                        img = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultuser.png", UriKind.RelativeOrAbsolute);
                                    }
                                    Autocompletecoll.Imagebitmap = img;
                                    Invitecolllist.Add(Autocompletecoll);
                                }
                            }

                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Autocompleteserchcontacts Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Picks the source icon from InviteTypeID: 3 is Outlook, 19 LinkedIn, 18 Google, and
        /// anything else gets the empty image. Entries built by CreateControl never set
        /// InviteTypeID, so typed addresses always get the empty image.
        /// </summary>
        public void SetEmailTypeImageinAutocompleteBox(Invitecolleagueslist invitecollegueobj)
        {
            if (invitecollegueobj != null)
            {
                if (invitecollegueobj.InviteTypeID == 3.ToString()) // Outlook
                {
                    invitecollegueobj.ImageEmailType = OutlookImage;
                }
                else if (invitecollegueobj.InviteTypeID == 19.ToString()) //Linkedin
                {
                    invitecollegueobj.ImageEmailType = LinkedinImage;
                }
                else if (invitecollegueobj.InviteTypeID == 18.ToString()) //Google
                {
                    invitecollegueobj.ImageEmailType = GoogleImage;
                }
                else
                {
                    invitecollegueobj.ImageEmailType = EmptyImage;
                }
            }
        }

        /// <summary>
        /// Itemselection changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TeamSearch_DropDownClosing(object sender, RoutedPropertyChangingEventArgs<bool> e)
        {
            // When the drop-down closes on a pick whose Name equals the trimmed text, that contact
            // becomes a chip. Otherwise CreateControl parses the text as addresses. Nothing
            // happens when no item is selected.
            if (TeamSearch.SelectedItem != null)
            {
                if (TeamSearch.Text.Trim() == (TeamSearch.SelectedItem as Invitecolleagueslist).Name)
                {
                    AddTeamControl(TeamSearch.SelectedItem as Invitecolleagueslist);
                }
                else
                {
                    CreateControl();
                }
            }
        }

        /// <summary>
        /// Keyup event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TeamSearch_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter, Tab, Oem1 (the semicolon key on a US layout), Space and comma each end an
            // entry. CreateControl then parses the whole text, not only the last entry.
            if (e.Key == Key.Return || e.Key == Key.Tab || e.Key == Key.Oem1 || e.Key == Key.Space || e.Key == Key.OemComma)
            {
                CreateControl();
            }
        }

        /// <summary>
        /// Paste event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            // Only text pastes set the flag. The paste lands before TextChanged fires, and that
            // handler then turns the pasted list into chips.
            bool isText = e.SourceDataObject.GetDataPresent(System.Windows.DataFormats.Text, true);
            if (!isText)
            {
                return;
            }
            string text = e.SourceDataObject.GetData(System.Windows.DataFormats.Text) as string;
            IsPasteDone = true;
        }
        /// <summary>
        /// TextChanged event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TeamSearch_TextChanged(object sender, RoutedEventArgs e)
        {
            // The first text change after a paste uses up the flag, which is cleared either way,
            // so typing alone never calls CreateControl here.
            if (IsPasteDone)
            {
                IsPasteDone = false;
                CreateControl();
            }
            IsPasteDone = false;
        }

        /// <summary>
        /// Create control and convert to email ids.
        /// </summary>
        public void CreateControl()
        {
            string SearchDataString = TeamSearch.Text.Trim();
            string[] EmailidsSplit = SearchDataString.Split(new char[] { ';', ',' });
            Invitecolleagueslist Autocompletecoll;
            BitmapImage img;
            foreach (string EmailID in EmailidsSplit)
            {
                if (IsEmailaddressValid(EmailID) == true)
                {
                    try
                    {
                        Autocompletecoll = new Invitecolleagueslist();
                        Autocompletecoll.ID = EmailID;
                        Autocompletecoll.Name = EmailID;
                        Autocompletecoll.ImageFilePath = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                        Autocompletecoll.EmailId = EmailID;
                        SetEmailTypeImageinAutocompleteBox(Autocompletecoll);
                        img = null;
                        try
                        {
                            img = Helper.GetBitmapImage(Autocompletecoll.ImageFilePath, UriKind.RelativeOrAbsolute);
                        }
                        catch (Exception ex)
                        {
                            img = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultuser.png", UriKind.RelativeOrAbsolute);
                        }
                        Autocompletecoll.Imagebitmap = img;
                        // The entry is added to the pool only for AddTeamControl to remove it
                        // again, so it ends up as a chip and not in the pool.
                        Invitecolllist.Add(Autocompletecoll);
                        AddTeamControl(Autocompletecoll);
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("TeamSearch_KeyUp Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
                    }
                }
            }
        }

        public bool IsEmailaddressValid(string EmailId)
        {
            string strRegex = EmailId;
            Regex re = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,4})+)$");
            Match match = re.Match(strRegex);
            if (match.Success)
            {
                return true;
            }
            return false;
        }
         /// <summary>
         /// Looks up the checkbox only in the list of the tab on screen.
         /// </summary>
         public CheckBox GetCheckbox(string ChatcolleaguesID)
         {         
            return GetOutlookcolleaguesChekbox(ChatcolleaguesID);
         }
        /// <summary>
        /// Get Check box from selected row 
        /// </summary>
        /// <param name="Outlookcontacts"></param>
        /// <returns></returns>
        public CheckBox GetOutlookcolleaguesChekbox(string ChatcolleaguesID)
        {
            // Finds the data row with this chatColleagueID among the selected list's items, then
            // takes its generated ListBoxItem, that item's first ContentPresenter, and the
            // template part chkBoxsameoutlookItem. When the row has no generated container the
            // lookups fail, the error is logged and null is returned. Null is also returned when
            // no row matches or no tab is selected.
            try
            {
                ListBox TabSelectedListBox = GetSelectedTabListView();
                if (TabSelectedListBox != null)
                {
                    foreach (DataRowView datarowview in TabSelectedListBox.Items)
                    {
                        if(datarowview.Row["chatColleagueID"].ToString() == ChatcolleaguesID )
                        {
                            ListBoxItem lbi = (ListBoxItem)(TabSelectedListBox.ItemContainerGenerator.ContainerFromItem(datarowview));
                            ContentPresenter cp = this.FindVisualChild<ContentPresenter>(lbi);
                            DataTemplate dataTemplate = cp.ContentTemplate;
                            // The checkbox is found by name inside the presenter's data template.
                            return (CheckBox)dataTemplate.FindName("chkBoxsameoutlookItem", cp);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetOutlookcolleaguesChekbox Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
            return null;
        }
        /// <summary>
        /// Get Tab selected Tablist view
        /// </summary>
        public ListBox GetSelectedTabListView()
        {
            // Maps SelectedTab to its list box; null while no tab has been selected.
            if (this.SelectedTab == "Outlook")
            {
                return colleagueoutlokListView;
            }
            else if (this.SelectedTab == "Google")
            {
                return colleagueGoogleListView;
            }
            else if (this.SelectedTab == "Linkedin")
            {
                return colleagueLinkedinListView;
            }
            return null;
        }
        /// <summary>
        /// Get Tab selected Full Datatable
        /// </summary>
        public DataTable GetSelectedTabMainDataTable()
        {
            // Maps SelectedTab to its full contact table; null while no tab is selected or the tab
            // has no contacts.
            if (this.SelectedTab == "Outlook")
            {
                return Outlookcontacts;
            }
            else if (this.SelectedTab == "Google")
            {
                return Googlecontacts;
            }
            else if (this.SelectedTab == "Linkedin")
            {
                return Linkedincontacts;
            }
            return null;
        }

        /// <summary>
        /// Depth-first search that tests each child before its descendants and returns the first
        /// element of the requested type. A null or failing start is logged and gives null.
        /// </summary>
        private childItem FindVisualChild<childItem>(DependencyObject obj)
    where childItem : DependencyObject
        {
            try
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                    if ((child != null) && child is childItem)
                    {
                        return (childItem)child;
                    }
                    else
                    {
                        childItem childOfChild = FindVisualChild<childItem>(child);
                        if (childOfChild != null)
                            return childOfChild;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FindVisualChild Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
            return null;
        }

        /// <summary>
        /// Add team control
        /// </summary>
        /// <param name="Teamselecteditem">Teame selected Item</param>
        public void AddTeamControl(Invitecolleagueslist Teamselecteditem)
        {
            // Creates a chip for the entry and inserts it just before the panel's last item, which
            // holds the search box. Example: [box] becomes [chip, box], and [A, box] becomes [A,
            // chip, box]. The entry leaves the pool before its checkbox is ticked, so the Checked
            // handler finds no pool match and adds no second chip. The selection is then recorded
            // as "true" in chatweburl in every tab table.
            try
            {
                ComposeTeamControl AddTeamControl = new ComposeTeamControl();
                AddTeamControl.HorizontalAlignment = HorizontalAlignment.Left;
                AddTeamControl.VerticalAlignment = VerticalAlignment.Center;                
                AddTeamControl.DataContext = Teamselecteditem;
                // The close grid's Tag is read back as the chip in imgCloseGrid_MouseLeftButtonUp.
                AddTeamControl.imgCloseGrid.MouseLeftButtonUp += new MouseButtonEventHandler(imgCloseGrid_MouseLeftButtonUp);
                TeamWrapPanel.Items.Insert((TeamWrapPanel.Items.Count - 1), AddTeamControl);
                Invitecolllist.Remove(Teamselecteditem);
                // Text is cleared and ItemsSource rebound, so the drop-down no longer offers the
                // chosen entry.
                TeamSearch.Text = "";
                TeamSearch.ItemsSource = null;
                TeamSearch.ItemsSource = Invitecolllist;
                // Ticking raises the Checked handler, which finds nothing in the pool for this ID.
                CheckBox temcollcheck = GetCheckbox(Teamselecteditem.ID);
                if (temcollcheck != null)
                {
                    temcollcheck.IsChecked = true;
                }
                SetcolleaguesChekbox(Teamselecteditem.ID, "true");
                IsInviteColleaguesEnable();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("AddTeamControl Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Writes value, "true" or "false", into chatweburl of every row with this chatColleagueID.
        /// This is done in each non-null full table on the calling thread and in each list's page
        /// table on the UI thread, since page rows are separate copies. The ID is matched in all
        /// three tabs, not only the one on screen.
        /// </summary>
        public void SetcolleaguesChekbox(string ChatcolleaguesID,string value)
        {
            //SelectTabID => Outlook
            try
            {
                if (Outlookcontacts != null)
                {
                    DataRow[] drresult = Outlookcontacts.Select("chatColleagueID = '" + ChatcolleaguesID + "'");
                    if (drresult.Length > 0)
                    {
                        foreach (DataRow dr in drresult)
                        {
                            dr["chatweburl"] = value.ToString();
                        }
                    }
                    // Invoke waits, so the page rows are updated before the next tab is handled.
                    this.Dispatcher.Invoke(new MainFrame.UpdateDelegate(() =>
                    {
                        try
                        {
                            if ((colleagueoutlokListView != null) && (colleagueoutlokListView.DataContext != null))
                            {
                                DataTable ListboxcolleagueOutlookDataTable = (colleagueoutlokListView.DataContext as DataTable);
                                if (ListboxcolleagueOutlookDataTable != null)
                                {
                                    DataRow[] drfilterresult = ListboxcolleagueOutlookDataTable.Select("chatColleagueID = '" + ChatcolleaguesID + "'");
                                    if (drfilterresult.Length > 0)
                                    {
                                        foreach (DataRow dr in drfilterresult)
                                        {
                                            dr["chatweburl"] = value.ToString();
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            SeldaTra.Helper.WriteToLogFile("InviteColleagues.cs  SetcolleaguesChekbox Ex_" + ex.Message, LoggingLevel.Error, null, false);
                        }
                    }));
                }
                //SelectTabID => Google
                if (Googlecontacts != null)
                {
                    DataRow[] drresult = Googlecontacts.Select("chatColleagueID = '" + ChatcolleaguesID + "'");
                    if (drresult.Length > 0)
                    {
                        foreach (DataRow dr in drresult)
                        {
                            dr["chatweburl"] = value.ToString();
                        }                      
                    }
                    this.Dispatcher.Invoke(new MainFrame.UpdateDelegate(() =>
                    {
                        try
                        {
                            if ((colleagueGoogleListView != null) && (colleagueGoogleListView.DataContext != null))
                            {
                                DataTable ListboxcolleagueGoogleDataTable = (colleagueGoogleListView.DataContext as DataTable);
                                if (ListboxcolleagueGoogleDataTable != null)
                                {
                                    DataRow[] drfilterresult = ListboxcolleagueGoogleDataTable.Select("chatColleagueID = '" + ChatcolleaguesID + "'");
                                    if (drfilterresult.Length > 0)
                                    {
                                        foreach (DataRow dr in drfilterresult)
                                        {
                                            dr["chatweburl"] = value.ToString();
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            SeldaTra.Helper.WriteToLogFile("InviteColleagues.cs  SetcolleaguesChekbox Ex1_" + ex.Message, LoggingLevel.Error, null, false);
                        }
                    }));
                }
                //SelectTabID => Linkedin
                
                if (Linkedincontacts != null)
                {
                    DataRow[] drresult = Linkedincontacts.Select("chatColleagueID = '" + ChatcolleaguesID + "'");
                    if (drresult.Length > 0)
                    {
                        foreach (DataRow dr in drresult)
                        {
                            dr["chatweburl"] = value.ToString();
                        }
                    }
                    this.Dispatcher.Invoke(new MainFrame.UpdateDelegate(() =>
                    {
                        try
                        {
                            if ((colleagueLinkedinListView != null) && (colleagueLinkedinListView.DataContext != null))
                            {
                                DataTable ListboxcolleagueLinkedinDataTable = (colleagueLinkedinListView.DataContext as DataTable);
                                if (ListboxcolleagueLinkedinDataTable != null)
                                {
                                    DataRow[] drfilterresult = ListboxcolleagueLinkedinDataTable.Select("chatColleagueID = '" + ChatcolleaguesID + "'");
                                    if (drfilterresult.Length > 0)
                                    {
                                        foreach (DataRow dr in drfilterresult)
                                        {
                                            dr["chatweburl"] = value.ToString();
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            SeldaTra.Helper.WriteToLogFile("InviteColleagues.cs  SetcolleaguesChekbox Ex2_" + ex.Message, LoggingLevel.Error, null, false);
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetcolleaguesChekbox Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }    
        }

        /// <summary>
        /// MouseLeftButton event to remove the previous control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void imgCloseGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The sender's Tag is expected to be the owning chip. After the chip is removed, the
            // caret goes back to the search box.
            Grid imgbtn = sender as Grid;
            ComposeTeamControl ConTeamControl = imgbtn.Tag as ComposeTeamControl;
            RemoveTeamControl(ConTeamControl);
            FocusAutocompletebox();
        }

        /// <summary>
        /// Remove team control
        /// </summary>
        /// <param name="Teamcontrol">Teame selected control</param>
        public void RemoveTeamControl(ComposeTeamControl Teamcontrol)
        {
            // Reverses AddTeamControl: it removes the chip, appends the entry to the end of the
            // pool, rebinds and clears the selection, unticks the list checkbox and writes "false"
            // to chatweburl. The chip is gone before the checkbox changes, so the Unchecked
            // handler finds nothing more to remove. A null control only runs
            // IsInviteColleaguesEnable again.
            if (Teamcontrol != null)
            {
                TeamWrapPanel.Items.Remove(Teamcontrol);
                // The entry returns at the end of the pool, not at its former position.
                Invitecolllist.Add((Teamcontrol.DataContext as Invitecolleagueslist));
                TeamSearch.ItemsSource = null;
                TeamSearch.ItemsSource = Invitecolllist;
                TeamSearch.SelectedItem = null;
                CheckBox temcollcheck = GetCheckbox((Teamcontrol.DataContext as Invitecolleagueslist).ID);
                if (temcollcheck != null)
                {
                    temcollcheck.IsChecked = false;
                }
                SetcolleaguesChekbox((Teamcontrol.DataContext as Invitecolleagueslist).ID, "false");
            }            
            IsInviteColleaguesEnable();
        }
        /// <summary>
        /// Share Message send button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnShareMessage_Click(object sender, RoutedEventArgs e)
        {
            // Send path. The domain check runs first, then GetTeamOrGroupIDs collects the email
            // list. A send starts only when there is at least one chip and the list is non-empty.
            // A selection of LinkedIn contacts only gives an empty list and takes the else branch,
            // which only sets the result text.
            try
            {
                IsotherdomainAllowed = true;
                IsSameDomainorOther();
                if (IsotherdomainAllowed == true)
                {
                    string InviteUersIds = GetTeamOrGroupIDs();
                    if (IsInviteColleaguesEnable() == true && InviteUersIds != string.Empty)
                    {
                        btnShareMessage.Visibility = Visibility.Collapsed;
                        SearchProgressBar.Visibility = Visibility.Visible;
                        // The counter is raised before the worker starts, so IsSuccessInvitation
                        // cannot see zero while this request is pending.
                        Invitecount = Invitecount + 1;
                        DoWorkOneArgDelegate doWork = new DoWorkOneArgDelegate(CallInvitecollService);
                        doWork.BeginInvoke(InviteUersIds, null, null);

                        // Log when the InvitesSent event happens
                        String category = "Invitations";
                        String action = "Invitations Sent";
                        String lable = "Count : " + InviteUersIds.Split(',').GetLength(0);
                        SeldaTra.GoogleAnalyticsLogger.LogEvent(category, action, lable, null, false);
                    }
                    else
                    {
                        lstrInviteUserJSON = "Success";
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure before the worker starts restores the send button.
                SearchProgressBar.Visibility = Visibility.Collapsed;
                btnShareMessage.Visibility = Visibility.Visible;
                Helper.WriteToLogFile("btnShareMessage_Click Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// LinkedIn Invitation
        /// </summary>
        /// <param name="LinkedinEmailIDs"></param>
        public void SendLinkedinInvitation(string LinkedinEmailIDs)
        {
            // Posts the XML mailbox item to the LinkedIn mailbox endpoint with the stored access
            // token, and treats a "Created" reply as success. Either way the pending count is
            // lowered and IsSuccessInvitation is called with an empty string, so no contacts are
            // removed from the colleague list.
            try
            {
                AuthenticationAccesstoken objAuthenticationAccesstoken = new AuthenticationAccesstoken(MainFrameControl);
                LinkedinResponceinvite = string.Empty;
                string tempvalue = objAuthenticationAccesstoken.LinkedinWebRequest("POST", "https://api.linkedin.com/v1/people/~/mailbox?oauth2_access_token=" + MainFrameControl.Linkedin_AccessToken, LinkedinEmailIDs, string.Empty);
                Invitecount = Invitecount - 1;
                if (tempvalue == "Created")
                {
                    tempvalue = "Success";
                }
                else
                {
                    tempvalue = "#error";
                }
                LinkedinResponceinvite = tempvalue;
                IsSuccessInvitation("");
            }
            catch (Exception ex)
            {
                LinkedinResponceinvite = "#error";
                Invitecount = Invitecount - 1;
                IsSuccessInvitation("");
                Helper.WriteToLogFile("SendLinkedinInvitation Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Same as SendLinkedinInvitation for the second recipient group; the result goes to
        /// LinkedinResponceinvite_Other.
        /// </summary>
        public void SendLinkedinInvitation_Other(string LinkedinEmailIDs_Other)
        {
            try
            {
                AuthenticationAccesstoken objAuthenticationAccesstoken = new AuthenticationAccesstoken(MainFrameControl);
                LinkedinResponceinvite_Other = string.Empty;
                string tempvalue = objAuthenticationAccesstoken.LinkedinWebRequest("POST", "https://api.linkedin.com/v1/people/~/mailbox?oauth2_access_token=" + MainFrameControl.Linkedin_AccessToken, LinkedinEmailIDs_Other, string.Empty);
                Invitecount = Invitecount - 1;
                if (tempvalue == "Created")
                {
                    tempvalue = "Success";
                }
                else
                {
                    tempvalue = "#error";
                }
                LinkedinResponceinvite_Other = tempvalue;
                IsSuccessInvitation("");
            }
            catch (Exception ex)
            {
                LinkedinResponceinvite_Other = "#error";
                Invitecount = Invitecount - 1;
                IsSuccessInvitation("");
                Helper.WriteToLogFile("SendLinkedinInvitation_Other Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Invitation service response
        /// </summary>
        public void OnSendFenroDorInvitationResponseResponse(object sender)
        {
            // Runs on the main frame's dispatcher. It removes itself from the connector's event
            // first, so each connector calls it once. If checkDomainSuspendedOrUserDeActivated
            // accepts an error table, the window closes, logout starts asynchronously, the error
            // is shown, and IsSuccessInvitation is never reached. Any other error message becomes
            // "<message>#error", and the request's strOffsetValue is passed on as the contacts to
            // remove.
            MainFrameControl.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    var Responcesender = (SoldaFen)sender;
                    Responcesender.mobjConnector.SendFenroDorInvitationResponseEvent -= OnSendFenroDorInvitationResponseResponse;
                    lstrInviteUserJSON = Responcesender.requestData.strResponse;
                    if (lstrInviteUserJSON != string.Empty)
                    {
                        var tempDataSet2 = Responcesender.mobjConnector.GetDataSetFromJSON(lstrInviteUserJSON);

                        // DataTableCollection returns null for a missing name, so a response
                        // without an error table skips this block.
                        if ((tempDataSet2.Tables["error"] != null))
                        {
                            var result = MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet2);
                            if (result == true)
                            {
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    try
                                    {
                                        // The window closes first. Logout then runs through
                                        // delegate BeginInvoke on a pool thread while the main
                                        // frame shows the error.
                                        this.Close(); //InviteColleagues
                                        UpdateNotificationUIDelegate doWorkNotification = new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout);
                                        doWorkNotification.BeginInvoke(null, null);

                                        MainFrameControl.getErrorMessageString(tempDataSet2);
                                    }
                                    catch (Exception ex)
                                    {
                                        SeldaTra.Helper.WriteToLogFile("InviteColleagues.cs  OnSendFenroDorInvitationResponseResponse Ex1_" + ex.Message, LoggingLevel.Error, null, false);
                                    }
                                }));
                                return;
                            }
                        }
                    }

                    var tempDataSet = Responcesender.mobjConnector.GetDataSetFromJSON(lstrInviteUserJSON);

                    if (tempDataSet != null && tempDataSet.Tables.Contains("error"))
                    {
                        DataTable table = tempDataSet.Tables["error"];
                        // Reads the first error row. Example: message "Limit reached" gives "Limit
                        // reached#error", and IsSuccessInvitation later shows Limit reached.
                        String tempstring = table.Rows[0]["message"].ToString();
                        if (tempstring != string.Empty)
                        {
                            lstrInviteUserJSON = tempstring + "#error";
                        }
                    }
                    string offsetvalue = Responcesender.requestData.strOffsetValue;
                    IsSuccessInvitation(offsetvalue);
                    // Releases the connector's request data after the result has been handed on.
                    Responcesender.nullifySoldaFenDataObject(Responcesender);
                }
                catch (Exception ex)
                {
                    SeldaTra.Helper.WriteToLogFile("InviteColleagues.cs  OnSendFenroDorInvitationResponseResponse Ex_" + ex.Message, LoggingLevel.Error, null, false);
                }
            }), DispatcherPriority.Background, null);
        }

        /// <summary>
        /// calling Invitation service
        /// </summary>
        /// <param name="dataSetGlobal">global colletion dataset</param>
        public void CallInvitecollService(string EmailIDs)
        {
            try
            {
                // A new connector for each send, pointed at the current site and using the form
                // name AddAccount.
                FenroDorJsonConnector objFenroDorJsonConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                objFenroDorJsonConnector.FormName = "AddAccount";
                lstrInviteUserJSON = string.Empty;
                // The handler is attached before the request is sent, so a response raised during
                // sendFenroDorInvitation is not missed.
                objFenroDorJsonConnector.SendFenroDorInvitationResponseEvent += OnSendFenroDorInvitationResponseResponse;
                lstrInviteUserJSON = objFenroDorJsonConnector.sendFenroDorInvitation(MainFrameControl.CurrentSite.URL + "/api/users.json", EmailIDs, "", false);
                // On success, IsSuccessInvitation is reached through
                // OnSendFenroDorInvitationResponseResponse and not from here. Here only the pending
                // count is lowered.
                Invitecount = Invitecount - 1;
            }
            catch (Exception ex)
            {
                // On an exception the error marker is stored and IsSuccessInvitation is called
                // directly with no contacts to remove, so the button returns once the count
                // reaches zero.
                lstrInviteUserJSON = "#error";
                Invitecount = Invitecount - 1;
                IsSuccessInvitation("");
                Helper.WriteToLogFile("CallInvitecollService Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// IS Success invitation
        /// </summary>
        public void IsSuccessInvitation(string emailids)
        {
            // Records which contacts to remove, then acts only when Invitecount is zero, meaning
            // every send that was started has reported. It restores the send button and treats an
            // empty result, or one containing UNAUTHORIZED, #error or Error, as a failure;
            // anything else is a success. The analytics event is logged whenever the count is
            // zero, whatever the outcome.
            try
            {
                GoogleandOutlookInvitedContacts = emailids;
                if (Invitecount == 0)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            SearchProgressBar.Visibility = Visibility.Collapsed;
                            btnShareMessage.Visibility = Visibility.Visible;
                            if (lstrInviteUserJSON == string.Empty || lstrInviteUserJSON.Contains("UNAUTHORIZED") || lstrInviteUserJSON.Contains("#error") || lstrInviteUserJSON.Contains("Error"))
                            {
                                if (lstrInviteUserJSON.Contains("#error"))
                                {
                                    // Shows the text before the marker. Example: "Bad
                                    // address#error" shows Bad address, while a bare "#error"
                                    // shows an empty message.
                                    ConnectorHelper.ShowMessage(lstrInviteUserJSON.Substring(0, lstrInviteUserJSON.IndexOf("#error")), "Error", "OK", "Error", this, "", false, false, false);
                                }
                                else
                                {
                                    ConnectorHelper.ShowMessage("Invitation did not send. Please wait a minute and try again.", "Error", "OK", "Error", this, "", false, false, false);
                                }
                            }
                            else
                            {
                                string Message = "Invitation Sent";
                                // A JSON reply with a success table supplies the first row's
                                // message; an empty message falls back to Invitation Sent.
                                if (lstrInviteUserJSON != string.Empty)
                                {
                                    FenroDorJsonConnector objFenroDorJsonConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                                    var tempDataSet2 = objFenroDorJsonConnector.GetDataSetFromJSON(lstrInviteUserJSON);
                                    if (tempDataSet2.Tables.Contains("success"))
                                    {
                                        Message = tempDataSet2.Tables["success"].Rows[0]["message"].ToString();
                                    }
                                }
                                if (Message == string.Empty)
                                {
                                    Message = "Invitation Sent";
                                }
                                if (GoogleandOutlookInvitedContacts != string.Empty)
                                {
                                    // Removes the contacts named by the response's offset value
                                    // from the colleague list.
                                    MainFrameControl.chatColleaguesListControl.RemoveInvitedGoogleandOutlookContacts(GoogleandOutlookInvitedContacts);
                                }
                                // In moderator mode, users of type S see the server message.
                                // Others are told the request went to the administrator, worded
                                // with the site's singular label or Co-worker. Example: label
                                // Partner gives Invite request for Partner(s) has been sent to the
                                // administrator.
                                if (MainFrameControl.CurrentSite.isblnemployeeModeratorFlag)
                                {
                                    if (MainFrameControl.CurrentSite.userType == "S")
                                    {
                                        MainFrameControl.txtMessageinvite.Text = Message;
                                    }
                                    else
                                    {
                                        string forIndividualOrganization = string.Empty;
                                        if (MainFrameControl.CurrentSite == null || string.IsNullOrEmpty(MainFrameControl.CurrentSite.profile_label_singular))
                                            forIndividualOrganization = "Co-worker";
                                        else
                                            forIndividualOrganization = MainFrameControl.CurrentSite.profile_label_singular;

                                        MainFrameControl.txtMessageinvite.Text = string.Format("Invite request for {0}(s) has been sent to the administrator.", forIndividualOrganization);
                                    }
                                }
                                else
                                {
                                    MainFrameControl.txtMessageinvite.Text = Message;
                                }


                                // A minimized main window gets a tray balloon. Otherwise the main
                                // frame's invite message grid is shown and its hide timer started.
                                // Both paths call the main frame's refresh handler with null
                                // arguments and close this window.
                                if (MainFrameControl.mainApplicationWindowObject.WindowState == WindowState.Minimized)
                                {
                                    MainFrameControl.mainApplicationWindowObject.MyNotifyIcon.ShowBalloonTip("Office Chat", "Invitation sent", BalloonIcon.Info);
                                    SeldaTra.Helper.WriteToLogFile("calling colleaguelist imgRefresh_MouseLeftButtonUp---16", LoggingLevel.Error, null, false);
                                    MainFrameControl.chatAddMenuBar.imgRefresh_MouseLeftButtonUp(null, null);
                                    this.Close();
                                }
                                else
                                {
                                    MainFrameControl.gridInviteCollMessage.Visibility = Visibility.Visible;
                                    MainFrameControl.MessageInvitecollGridHideTimer.Start();
                                    SeldaTra.Helper.WriteToLogFile("calling colleaguelist imgRefresh_MouseLeftButtonUp---17", LoggingLevel.Error, null, false);
                                    MainFrameControl.chatAddMenuBar.imgRefresh_MouseLeftButtonUp(null, null);
                                    this.Close();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            SeldaTra.Helper.WriteToLogFile("InviteColleagues.cs  IsSuccessInvitation Ex_" + ex.Message, LoggingLevel.Error, null, false);
                        }
                    }), DispatcherPriority.Background);
                    SeldaTra.GoogleAnalyticsLogger.LogEvent("Global Actions", "Invite Colleagues", null, null, false);
                }
            }
            catch (Exception ex)
            {
                // If the check itself fails, only the send button is restored.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        SearchProgressBar.Visibility = Visibility.Collapsed;
                        btnShareMessage.Visibility = Visibility.Visible;
                    }
                    catch (Exception ex1)
                    {
                        SeldaTra.Helper.WriteToLogFile("InviteColleagues.cs  IsSuccessInvitation Ex1_" + ex1.Message, LoggingLevel.Error, null, false);
                    }
                }), DispatcherPriority.Background, null);
                Helper.WriteToLogFile("IsSuccessInvitation Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        public bool IsSameDomainEmail(string Email)
        {
            string currentemail = Email;
            bool ISsamedomain = true;
            try
            {
                string domainname = MainFrameControl.CurrentSite.domain_email_name;
                if (domainname != string.Empty && (currentemail.Contains(domainname)))
                {
                    ISsamedomain = true;
                }
                else
                {
                    ISsamedomain = false;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("IsSameDomainEmail Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
            return ISsamedomain;
        }

        /// <summary>
        /// Walks the chips and lists those outside the organisation: LinkedIn type 10 entries by
        /// name, and non-LinkedIn entries whose ID fails IsSameDomainEmail. IsotherdomainAllowed is
        /// set to true in both branches at the end.
        /// </summary>
        public void IsSameDomainorOther()
        {
            try
            {
                string diffdomain = string.Empty;
                bool IsDiffdomain = false;
                for (int i = 0; i < TeamWrapPanel.Items.Count; i++)
                {
                    ComposeTeamControl TemplbCategoryCOntrol = TeamWrapPanel.Items[i] as ComposeTeamControl;
                    if (TemplbCategoryCOntrol != null)
                    {
                        Invitecolleagueslist tempinvitedata = (TemplbCategoryCOntrol.DataContext as Invitecolleagueslist);

                        if (tempinvitedata.ID != string.Empty)
                        {
                            // LinkedIn type 10 entries are listed by name and skip the email test
                            // below.
                            if (tempinvitedata.InviteTypeID == 19.ToString() && tempinvitedata.InviteDomainType == 10.ToString())
                            {
                                diffdomain = diffdomain + " " + tempinvitedata.Name + ",";
                                IsDiffdomain = true;
                                continue;
                            }
                        }

                        if ((tempinvitedata.ID != string.Empty) && (tempinvitedata.InviteTypeID != 19.ToString()) && (IsSameDomainEmail(tempinvitedata.ID) == false))
                        {
                            diffdomain = diffdomain + " " + tempinvitedata.ID + ",";
                            IsDiffdomain = true;
                        }
                    }
                }
                diffdomain = diffdomain.TrimEnd(new char[] { ',' }).Trim();

                if (IsDiffdomain == true)
                {
                    string domainname = MainFrameControl.CurrentSite.domain_email_name;
                    string Suresmessage = string.Empty;
                    // With no site domain, the empty {1} leaves "organization ." in the sentence,
                    // and the Replace closes it up to "organization.".
                    if (domainname == string.Empty)
                    {
                        Suresmessage = string.Format("Some email addresses ({0}) do not belong to your organization {1}. Are you sure you want to add them to your {2} network?", diffdomain, domainname, resBundle.GetString("CommonResourceBundle", "appTitle"));
                        Suresmessage = Suresmessage.Replace(" .", ".");
                    }
                    else
                    {
                        // With a domain, it is shown in parentheses, for example (sub.org).
                        domainname = "(" + domainname + ")";
                        Suresmessage = string.Format("Some email addresses ({0}) do not belong to your organization {1}. Are you sure you want to add them to your {2} network?", diffdomain, domainname, resBundle.GetString("CommonResourceBundle", "appTitle"));
                    }
                    IsotherdomainAllowed = true;
                }
                else
                {
                    IsotherdomainAllowed = true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("IsSameDomainorOther Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Get Team OR Group employee IDS
        /// </summary>
        /// <param name="currentSite">current site</param>
        /// <returns>team or group employee IDS</returns>
        public string GetTeamOrGroupIDs()
        {
            // Builds the recipient data for a send from the chips. LinkedIn type 8 and type 10 IDs
            // become recipient XML in two groups, stored in LinkedinIDs and LinkedinIDs_Other.
            // Every other chip with a non-empty ID joins the returned email list, provided its
            // domain matches or IsotherdomainAllowed is true. Only the email list is returned;
            // after an exception, whatever was built so far is returned.
            string TeamID = string.Empty;
            LinkedinIDs_Other = string.Empty;
            LinkedinIDs = string.Empty;
           
            string ColleaguesIdslinkedinNew = string.Empty;
            string Colleagues_other = string.Empty;
            string Colleagues_tagsNew = string.Empty;
            try
            {
                for (int i = 0; i < TeamWrapPanel.Items.Count; i++)
                {
                    ComposeTeamControl TemplbCategoryCOntrol = TeamWrapPanel.Items[i] as ComposeTeamControl;
                    if (TemplbCategoryCOntrol != null)
                    {
                        Invitecolleagueslist invitecolleg = (TemplbCategoryCOntrol.DataContext as Invitecolleagueslist);
                        if (invitecolleg.InviteTypeID == 19.ToString() && invitecolleg.InviteDomainType == 8.ToString()) //Linkedin
                        {
                            if (invitecolleg.ID == string.Empty)
                            {
                                continue;
                            }
                            // Each recipient adds one recipient element whose person path is
                            // /people/ followed by the ID.
                            ColleaguesIdslinkedinNew = ColleaguesIdslinkedinNew + string.Format("<recipient><person path='/people/{0}'/></recipient>", invitecolleg.ID);
                            // The greeting uses the first word of the first LinkedIn recipient's
                            // name, with a leading space. A second LinkedIn recipient turns it
                            // into Noname, which is cleared below. Example: Jane Doe alone gives "
                            // Jane"; Jane Doe and Sam Lee give an empty greeting.
                            if (Colleagues_tagsNew == string.Empty)
                            {
                                string tempnamearry = string.Empty;
                                string[] Invitesplitresult = invitecolleg.Name.Split(' ');
                                tempnamearry = invitecolleg.Name;
                                if (Invitesplitresult != null)
                                {
                                    if (Invitesplitresult.Length > 0)
                                    {
                                        tempnamearry = Invitesplitresult[0];
                                    }
                                }
                                Colleagues_tagsNew = " " + tempnamearry;
                            }
                            else
                            {
                                Colleagues_tagsNew = "Noname";
                            }                             
                        }
                        else if (invitecolleg.InviteTypeID == 19.ToString() && invitecolleg.InviteDomainType == 10.ToString()) //Linkedin
                        {
                            // Type 10 entries with an empty ID still take part in the greeting
                            // count but add no recipient.
                            if (invitecolleg.ID != string.Empty)
                            {
                                Colleagues_other = Colleagues_other + string.Format("<recipient><person path='/people/{0}'/></recipient>", invitecolleg.ID);
                            }
                            if (Colleagues_tagsNew == string.Empty)
                            {
                                string tempnamearry = string.Empty;
                                string[] Invitesplitresult = invitecolleg.Name.Split(' ');
                                tempnamearry = invitecolleg.Name;
                                if (Invitesplitresult != null)
                                {
                                    if (Invitesplitresult.Length > 0)
                                    {
                                        tempnamearry = Invitesplitresult[0];
                                    }
                                }
                                Colleagues_tagsNew = " " + tempnamearry;
                            }
                            else
                            {
                                Colleagues_tagsNew = "Noname";
                            }
                        }
                        else if (invitecolleg.ID != string.Empty) // email invitation
                        {
                            if ((IsSameDomainEmail(invitecolleg.ID) == true) || (IsotherdomainAllowed == true))
                            {
                                // Quotes the list: a then b gives "a","b" once the closing quote
                                // is added below.
                                if (TeamID == string.Empty)
                                {
                                    TeamID = "\"" + invitecolleg.ID;
                                }
                                else
                                {
                                    TeamID = TeamID + "\",\"" + invitecolleg.ID;
                                }
                            }
                        }
                    }
                }
                if (TeamID != string.Empty)
                {
                    TeamID = TeamID + "\"";
                }
                // More than one LinkedIn recipient leaves the greeting name empty.
                if (Colleagues_tagsNew == "Noname")
                {
                    Colleagues_tagsNew = string.Empty;
                }

                // linked colleagues
                if (ColleaguesIdslinkedinNew != string.Empty)
                {
                    if (MainFrameControl.CurrentSite.URL.StartsWith("http"))
                    {
                        Uri myUri = new Uri(MainFrameControl.CurrentSite.URL);
                        String subject = string.Empty;
                        if (myUri.Host != null)
                        {
                            subject = myUri.Host;
                        }
                        string mediumbodylinkedin = string.Format("Join me on {0}", subject);
                        string tempString = Helper.SetSpecialCharactersFromString(Uri.UnescapeDataString("Hello {0},\n I have signed up for Office Chat, a simple & secure messaging app for Co-workers.\n\nPlease join our company network and to have secure private and group conversations.\n\nOffice Chat is free and can be found on the Windows Desktop Store, Apple App Store or the Google Play Store.\n \nYou can also visit the following link to download and get started - {1} Thanks! \n {2} \n\n Sent from Office Chat"));
                        // Fills the greeting name, the download link and the user's name into the
                        // body template.
                        tempString = string.Format(tempString, Colleagues_tagsNew, "http://app-download.example", MainFrameControl.CurrentSite.UserName);
                        // Wraps recipients, subject and body in a mailbox-item XML document.
                        LinkedinIDs = string.Format("<?xml version='1.0' encoding='UTF-8'?><mailbox-item><recipients>{0}</recipients><subject>{1}</subject><body>{2}</body></mailbox-item>", ColleaguesIdslinkedinNew, mediumbodylinkedin, tempString);
                    }
                    else
                    {
                        Uri myUri = new Uri("https://" + MainFrameControl.CurrentSite.URL);
                        String subject = string.Empty;
                        if (myUri.Host != null)
                        {
                            subject = myUri.Host;
                        }
                        string mediumbodylinkedin = string.Format("Join me on {0}", subject);
                        string tempString = Helper.SetSpecialCharactersFromString(Uri.UnescapeDataString("Hello {0},\n I have signed up for Office Chat, a simple & secure messaging app for Co-workers.\n\nPlease join our company network and to have secure private and group conversations.\n\nOffice Chat is free and can be found on the Windows Desktop Store, Apple App Store or the Google Play Store.\n \nYou can also visit the following link to download and get started - {1} Thanks! \n {2} \n\n Sent from Office Chat"));
                        tempString = string.Format(tempString, Colleagues_tagsNew, "http://app-download.example", MainFrameControl.CurrentSite.UserName);
                        LinkedinIDs = string.Format("<?xml version='1.0' encoding='UTF-8'?><mailbox-item><recipients>{0}</recipients><subject>{1}</subject><body>{2}</body></mailbox-item>", ColleaguesIdslinkedinNew, mediumbodylinkedin, tempString);
                    }
                }

                // linked other colleagues
                if (Colleagues_other != string.Empty)
                {
                    // Same construction for the type 10 group, stored in LinkedinIDs_Other.
                    if (MainFrameControl.CurrentSite.URL.StartsWith("http"))
                    {
                        Uri myUri = new Uri(MainFrameControl.CurrentSite.URL);
                        String subject = string.Empty;
                        if (myUri.Host != null)
                        {
                            subject = myUri.Host;
                        }
                        string mediumbodylinkedin = string.Format("Join me on {0}", subject);
                        string tempString = Helper.SetSpecialCharactersFromString(Uri.UnescapeDataString("Hello {0},\n I have signed up for Office Chat, a simple & secure messaging app for Co-workers.\n\nPlease join our company network and to have secure private and group conversations.\n\nOffice Chat is free and can be found on the Windows Desktop Store, Apple App Store or the Google Play Store.\n \nYou can also visit the following link to download and get started - {1} Thanks! \n {2} \n\n Sent from Office Chat"));
                        tempString = string.Format(tempString, Colleagues_tagsNew, "http://app-download.example", MainFrameControl.CurrentSite.UserName);
                        LinkedinIDs_Other = string.Format("<?xml version='1.0' encoding='UTF-8'?><mailbox-item><recipients>{0}</recipients><subject>{1}</subject><body>{2}</body></mailbox-item>", Colleagues_other, mediumbodylinkedin, tempString);
                    }
                    else
                    {
                        Uri myUri = new Uri("https://" + MainFrameControl.CurrentSite.URL);
                        String subject = string.Empty;
                        if (myUri.Host != null)
                        {
                            subject = myUri.Host;
                        }
                        string mediumbodylinkedin = string.Format("Join me on {0}", subject);
                        string tempString = Helper.SetSpecialCharactersFromString(Uri.UnescapeDataString("Hello {0},\n I have signed up for Office Chat, a simple & secure messaging app for Co-workers.\n\nPlease join our company network and to have secure private and group conversations.\n\nOffice Chat is free and can be found on the Windows Desktop Store, Apple App Store or the Google Play Store.\n \nYou can also visit the following link to download and get started - {1} Thanks! \n {2} \n\n Sent from Office Chat"));
                        tempString = string.Format(tempString, Colleagues_tagsNew, "http://app-download.example", MainFrameControl.CurrentSite.UserName);
                        LinkedinIDs_Other = string.Format("<?xml version='1.0' encoding='UTF-8'?><mailbox-item><recipients>{0}</recipients><subject>{1}</subject><body>{2}</body></mailbox-item>", Colleagues_other, mediumbodylinkedin, tempString);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetTeamOrGroupIDs Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
            return TeamID;
        }

        /// <summary>
        /// Is Invite colleagues Enable
        /// </summary>
        /// <returns></returns>
        public bool IsInviteColleaguesEnable()
        {
            // Chips are inserted before the search box, which is the panel's last item, so more
            // than one item means at least one chip.
            if (TeamWrapPanel.Items.Count > 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #region "Outlook Checkbox Events"

        /// <summary>
        /// Checked event for outlook item checkbox
        /// </summary>        
        private void chkBoxsameoutlookItem_Checked(object sender, RoutedEventArgs e)
        {
            // The checkbox Tag carries the row's chatColleagueID. The loop must break after
            // AddTeamControl, because that call removes the entry from Invitecolllist and
            // enumerating the changed list further would throw. An ID no longer in the pool, such
            // as one already shown as a chip, adds nothing.
            CheckBox chkBox =sender as CheckBox;
            string ChatcolletagssId = chkBox.Tag as string;
            foreach (Invitecolleagueslist invitecolleg in Invitecolllist)
            {
                if (invitecolleg.ID == ChatcolletagssId)
                {
                    AddTeamControl(invitecolleg);
                    FocusAutocompletebox();
                    break;
                }

            }
        }
        /// <summary>
        /// UnChecked event for checkbox
        /// </summary>        
        private void chkBoxsameoutlookItem_Unchecked(object sender, RoutedEventArgs e)
        {
            // Removes the chip with this ID if one exists. When RemoveTeamControl itself unticked
            // the box, the chip is already gone and nothing happens.
            CheckBox chkBox = sender as CheckBox;
            string ChatcolletagssId = chkBox.Tag as string;
            ComposeTeamControl ConTeamControl = GetInviteCalligueControl(ChatcolletagssId);
            if (ConTeamControl != null)
            {
                RemoveTeamControl(ConTeamControl);
                FocusAutocompletebox();
            }
        }

        /// <summary>
        /// UnChecked invite control funcationality
        /// </summary>
        /// <param name="chatColleagueID">chatColleagueID to the invite collegue</param>
        public ComposeTeamControl GetInviteCalligueControl(string chatColleagueID)
        {
            // Returns the first chip whose entry ID matches, or null.
            for (int i = 0; i < TeamWrapPanel.Items.Count; i++)
            {
                ComposeTeamControl TemplbCategoryCOntrol = TeamWrapPanel.Items[i] as ComposeTeamControl;
                if (TemplbCategoryCOntrol != null)
                {
                    Invitecolleagueslist invitecolleg = (TemplbCategoryCOntrol.DataContext as Invitecolleagueslist);
                    if (invitecolleg.ID == chatColleagueID)
                    {
                        return TemplbCategoryCOntrol;
                    }
                }
            }
            return null;
        }
        #endregion

        #endregion

        #region "Lable Lending Action"

        /// <summary>
        /// Selection change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void colleagueoutlokListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clicking a row of type 8 or 10 toggles its checkbox, whose handlers add or remove
            // the chip; header rows of other types are ignored. SelectedIndex is reset to -1 so
            // clicking the same row again raises SelectionChanged again. The event raised by that
            // reset finds no selected row.
            try
            {
                ListBox TabSelectedListBox = GetSelectedTabListView();
                if (TabSelectedListBox != null)
                {
                    //get the whole row that was selected
                    DataRowView row = TabSelectedListBox.SelectedItem as DataRowView;
                    if (row != null)
                    {
                        DataRow item = row.Row;
                        if (item != null)
                        {
                            if (item["chatPresenceType"].ToString() == 8.ToString() || item["chatPresenceType"].ToString() == 10.ToString())
                            {
                                ListBoxItem lbi = (ListBoxItem)(TabSelectedListBox.ItemContainerGenerator.ContainerFromItem(row));
                                ContentPresenter cp = this.FindVisualChild<ContentPresenter>(lbi);
                                DataTemplate dataTemplate = cp.ContentTemplate;
                                CheckBox chkBx = (CheckBox)dataTemplate.FindName("chkBoxsameoutlookItem", cp);
                                if (chkBx.IsChecked.Value)
                                {
                                    chkBx.IsChecked = false;
                                }
                                else
                                {
                                    chkBx.IsChecked = true;
                                }
                            }
                        }
                    }
                    TabSelectedListBox.SelectedIndex = -1;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("colleagueoutlokListView_SelectionChanged Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Ticks the checkbox of every type 8 row in the selected list that has a generated
        /// container, and each Checked event adds a chip. Type 10 rows and rows without a container
        /// are left as they are.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ListBox TabSelectedListBox = GetSelectedTabListView();
            if (TabSelectedListBox != null)
            {
                //get the whole row that was selected
                foreach (DataRowView row in TabSelectedListBox.Items)
                {
                    DataRow item = row.Row;
                    if (item != null)
                    {
                        if (item["chatPresenceType"].ToString() == 8.ToString())
                        {
                            ListBoxItem lbi = (ListBoxItem)(TabSelectedListBox.ItemContainerGenerator.ContainerFromItem(row));
                            if (lbi != null)
                            {
                                ContentPresenter cp = this.FindVisualChild<ContentPresenter>(lbi);
                                DataTemplate dataTemplate = cp.ContentTemplate;
                                CheckBox chkBx = (CheckBox)dataTemplate.FindName("chkBoxsameoutlookItem", cp);
                                chkBx.IsChecked = true;
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region "Control Button Mouse Enter Events"

        /// <summary>
        /// Hover colours for the send button: black text on enter, white on leave. The Google,
        /// LinkedIn and Outlook handlers below do the same for their button text.
        /// </summary>
        private void btnSendMessage_MouseEnter(object sender, MouseEventArgs e)
        {
            btnShareMessage.Foreground = Brushes.Black;           
        }

        private void btnSendMessage_MouseLeave(object sender, MouseEventArgs e)
        {
            btnShareMessage.Foreground = Brushes.White; 
        }

        /// <summary>
        /// MouseLeave event for google button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnGoogle_MouseLeave(object sender, MouseEventArgs e)
        {            
            btnGoogleTextBlock.Foreground = Brushes.White;            
        }

        /// <summary>
        /// MouseEnter event for google button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnGoogle_MouseEnter(object sender, MouseEventArgs e)
        {            
            btnGoogleTextBlock.Foreground = Brushes.Black;            
        }

        /// <summary>
        /// MouseEnter event for Linkedin button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLinkedin_MouseEnter(object sender, MouseEventArgs e)
        {            
            btnLinkedinTextBlock.Foreground = Brushes.Black;            
        }

        /// <summary>
        ///  MouseLeave event for Linkedin button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLinkedin_MouseLeave(object sender, MouseEventArgs e)
        {            
            btnLinkedinTextBlock.Foreground = Brushes.White;           
        }

        /// <summary>
        /// MouseEnter event for Outlook button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Outlook_MouseEnter(object sender, MouseEventArgs e)
        {
            btnOutlookTextBlock.Foreground = Brushes.Black;
        }

        /// <summary>
        ///  MouseLeave event for Outlook button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Outlook_MouseLeave(object sender, MouseEventArgs e)
        {
            btnOutlookTextBlock.Foreground = Brushes.White;
        }
        #endregion

        #region "Autocomplete Box Events"

        /// <summary>
        /// Clears the grey placeholder on focus and selects the panel's last item, the search box,
        /// so arrow and delete keys start from there.
        /// </summary>
        private void TeamSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            if (TeamSearch.Text == "Type name or email")
            {
                TeamSearch.Text = "";
                TeamSearch.Foreground =Brushes.Black;
            }
            TeamWrapPanel.SelectedIndex = TeamWrapPanel.Items.Count - 1;
        }

        /// <summary>
        /// Leaving the box turns any typed text into chips before the placeholder check.
        /// </summary>
        private void TeamSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            CreateControl();
            SetDefaultTextAutoComplete();
        }

        public void SetDefaultTextAutoComplete()
        {
            // The placeholder is written back only when there are no chips and the drop-down is
            // closed or an item is selected.
            if (TeamSearch.IsDropDownOpen == false || TeamSearch.SelectedItem != null)
            {
                if (TeamWrapPanel.Items.Count == 1) // avoid remove mail
                {
                    TeamSearch.Text = "Type name or email";
                    TeamSearch.Foreground = Brushes.Gray;
                }
            }
        }

        private void TeamWrapPanel_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Delete)
            {
                // Delete removes the selected chip. The item now at the same index is either the
                // next chip, which gets selected, or the search box, which gets focus. Example:
                // [A, B, box] with A at 0 leaves [B, box] with B selected.
                ComposeTeamControl SelectedItem = TeamWrapPanel.SelectedItem as ComposeTeamControl;
                if (SelectedItem != null)
                {
                    var index = TeamWrapPanel.SelectedIndex;
                    RemoveTeamControl(SelectedItem);

                    var item = TeamWrapPanel.Items[index] as ComposeTeamControl;
                    if (item != null)
                    {
                        TeamWrapPanel.SelectedIndex = index;
                    }
                    else
                    {
                        this.FocusAutocompletebox();
                    }
                }
            }
            else if (e.Key == System.Windows.Input.Key.Back)
            {
                // Backspace on a chip removes it and moves to the chip before it, or to the search
                // box when it was the first chip.
                ComposeTeamControl SelectedItem = TeamWrapPanel.SelectedItem as ComposeTeamControl;
                if (SelectedItem != null)
                {
                    var index = TeamWrapPanel.SelectedIndex;
                    RemoveTeamControl(SelectedItem);

                    if (index != 0)
                    {
                        TeamWrapPanel.SelectedIndex = index - 1;
                        var item = TeamWrapPanel.Items[TeamWrapPanel.SelectedIndex] as ComposeTeamControl;
                        var lbitem = TeamWrapPanel.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                        Keyboard.Focus(lbitem);
                    }
                    else
                    {
                        this.FocusAutocompletebox();
                    }
                }
                else
                {
                    // With the search box selected and its text empty, Backspace removes the chip
                    // just before it. Example: [A, B, box] at index 2 removes B.
                    if (String.IsNullOrEmpty(TeamSearch.Text))
                    {
                        var index = TeamWrapPanel.SelectedIndex - 1;

                        if (index > -1)
                        {
                            var item = TeamWrapPanel.Items[index] as ComposeTeamControl;
                            RemoveTeamControl(item);
                        }
                    }
                }
            }
            else if (e.Key == System.Windows.Input.Key.Left)
            {
                // Left from the search box with no search text selects and focuses the last chip;
                // Left from a chip moves to the previous one. Handled stops the key from also
                // moving the caret.
                if ((TeamWrapPanel.SelectedIndex == TeamWrapPanel.Items.Count - 1))
                {
                    if (String.IsNullOrEmpty(TeamSearch.SearchText) && TeamWrapPanel.Items.Count > 1 && TeamWrapPanel.SelectedIndex != -1)
                    {
                        var item = TeamWrapPanel.Items[TeamWrapPanel.SelectedIndex - 1] as ComposeTeamControl;
                        if (item != null)
                        {
                            TeamWrapPanel.SelectedIndex = TeamWrapPanel.SelectedIndex - 1;
                            var lbitem = TeamWrapPanel.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                            Keyboard.Focus(lbitem);
                            e.Handled = true;
                        }
                    }
                }
                else if (TeamWrapPanel.Items.Count > 1 && TeamWrapPanel.SelectedIndex > 0)
                {
                    var item = TeamWrapPanel.Items[TeamWrapPanel.SelectedIndex - 1] as ComposeTeamControl;
                    if (item != null)
                    {
                        TeamWrapPanel.SelectedIndex = TeamWrapPanel.SelectedIndex - 1;
                        var item1 = TeamWrapPanel.Items[TeamWrapPanel.SelectedIndex] as ComposeTeamControl;
                        var lbitem1 = TeamWrapPanel.ItemContainerGenerator.ContainerFromItem(item1) as ListBoxItem;
                        Keyboard.Focus(lbitem1);
                        e.Handled = true;
                    }
                }
            }
            else if (e.Key == System.Windows.Input.Key.Right)
            {
                // Right from the last chip, at index Count - 2, returns to the search box; from an
                // earlier chip it moves to the next one.
                if (TeamWrapPanel.Items.Count > 1 && TeamWrapPanel.SelectedIndex == TeamWrapPanel.Items.Count - 2)
                {
                    FocusAutocompletebox();
                    e.Handled = true;
                }
                else if (TeamWrapPanel.Items.Count > 1 && TeamWrapPanel.SelectedIndex > -1 && TeamWrapPanel.SelectedIndex != TeamWrapPanel.Items.Count - 1)
                {
                    var item = TeamWrapPanel.Items[TeamWrapPanel.SelectedIndex + 1] as ComposeTeamControl;
                    if (item != null)
                    {
                        TeamWrapPanel.SelectedIndex = TeamWrapPanel.SelectedIndex + 1;
                        var item1 = TeamWrapPanel.Items[TeamWrapPanel.SelectedIndex] as ComposeTeamControl;
                        var lbitem1 = TeamWrapPanel.ItemContainerGenerator.ContainerFromItem(item1) as ListBoxItem;
                        Keyboard.Focus(lbitem1);
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// When keyboard focus reaches the ListBoxItem that wraps the search box, focus is passed
        /// on to the box's inner TextBox so typing goes there.
        /// </summary>
        private void TeamWrapPanel_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var container = e.NewFocus;
            if (container != null )
            {
                var ctr = container as ListBoxItem;
                if (ctr != null)
                {
                   var autotextbox = ctr.Content as AutoCompleteBox;
                   if (autotextbox != null)
                   {
                       FocusAutocompletebox();
                       e.Handled = true;
                   }
                }
            }
        }

        /// <summary>
        /// A click anywhere in the chip area puts the caret in the search box.
        /// </summary>
        private void TeamWrapPanel_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            FocusAutocompletebox();
        }
        
        /// <summary>
        /// focus with autocompletebox
        /// </summary>
        public void FocusAutocompletebox()
        {
            // Focuses the template part named Text; nothing happens if the template has not been
            // applied.
            TextBox internalBox = TeamSearch.Template.FindName("Text", TeamSearch) as TextBox;

            if (internalBox != null)
            {
                internalBox.Focus();
            }
        }
        #endregion

        /// <summary>
        /// Cleanup is queued on the dispatcher, so it can be called from the finalizer thread. It
        /// unhooks the Outlook timer and the colleague list event, empties and drops the pool,
        /// unbinds the three lists, drops the tables, unhooks every chip's close handler and clears
        /// the panel.
        /// </summary>
        public void Dispose()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (OutlookSuccessFailedTimer != null)
                    {
                        OutlookSuccessFailedTimer.Tick -= OutlookSuccessFailedTimer_Tick;
                        OutlookSuccessFailedTimer = null;
                    }
                    MainFrameControl.chatColleaguesListControl.CustomChatTeamCompleted -= chatColleaguesListControl_CustomChatTeamCompleted;
                    if (Invitecolllist != null)
                    {
                        Invitecolllist.Clear();
                        Invitecolllist = null;
                    }
                    if (colleagueLinkedinListView != null)
                    {
                        colleagueLinkedinListView.DataContext = null;
                    }
                    if (colleagueGoogleListView != null)
                    {
                        colleagueGoogleListView.DataContext = null;
                    }
                    if (colleagueoutlokListView != null)
                    {
                        colleagueoutlokListView.DataContext = null;
                    }
                    Outlookcontacts = null;
                    Googlecontacts = null;
                    Linkedincontacts = null;
                    TeamSearch.ItemsSource = null;
                    // Each chip's close handler is removed before the panel is cleared.
                    foreach (var TeamWrapPanelItem in TeamWrapPanel.Items)
                    {
                        if (TeamWrapPanelItem is ComposeTeamControl)
                        {
                            ComposeTeamControl item = (ComposeTeamControl)TeamWrapPanelItem;
                            item.imgCloseGrid.MouseLeftButtonUp -= new MouseButtonEventHandler(imgCloseGrid_MouseLeftButtonUp);
                        }
                    }
                    if (TeamWrapPanel.Items != null && TeamWrapPanel.Items.Count > 0)
                    {
                        TeamWrapPanel.Items.Clear();
                    }
                    TeamWrapPanel.ItemsSource = null;
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("InviteColleagues Dispose() Ex::" + ex.Message.ToString(), LoggingLevel.Error, null, true);
                }
            }));
        }

        /// <summary>
        /// All four buttons take the same DefaultMSForegroundColor entry as their background.
        /// </summary>
        public void refreshResourceBundleUI()
        {
            btnShareMessage.Background = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            btnGoogle.Background = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            btnLinkedin.Background = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            btnOutlook.Background = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
        }

        /// <summary>
        /// The finalizer only queues Dispose's work, which runs only if the window's dispatcher
        /// still processes items.
        /// </summary>
        ~InviteColleagues()
        {
            Dispose();
        }

        /// <summary>
        /// Google version of RefreshOutlookContatcts, with rows matched on chatEmailID and the same
        /// header and page handling. On failure it shows No Contacts Found.. when the colleague
        /// control reports Zero, and a retry message otherwise. It does so only when
        /// GoogleSuccessFailedTimer has been assigned, and the constructor does not create it.
        /// </summary>
        public void RefreshGoogleContatcts()
        {
            try
            {
                DataTable Googlecontacts_refresh = GetContacts(Googlequery, MainFrameControl.chatColleaguesListControl.GoogleContatctTable);
                if ((Googlecontacts_refresh != null) && (Googlecontacts != null))
                {
                    DataTable tempdatatable = Googlecontacts_refresh.Clone();
                    DataTable ListboxDataTable = null;
                    this.Dispatcher.Invoke(new MainFrame.UpdaterDelegateNew(() =>
                    {
                        try
                        {
                            CollapsedRefreshAlert(gridGoogleRefreshMessage, txtMessageinvite_Google, "");
                            if ((colleagueGoogleListView != null) && (colleagueGoogleListView.DataContext != null))
                            {
                                ListboxDataTable = (colleagueGoogleListView.DataContext as DataTable);
                            }
                        }
                        catch (Exception ex)
                        {
                            SeldaTra.Helper.WriteToLogFile("InviteColleagues.cs  RefreshGoogleContatcts Ex_" + ex.Message, LoggingLevel.Error, null, false);
                        }
                    }));
                    for (int i = 0; i < Googlecontacts_refresh.Rows.Count; i++)
                    {
                        DisplayPlaceHolder(Googlecontacts_refresh.Rows[i]);
                        if ((Googlecontacts_refresh.Rows[i]["chatEmailID"] != null) && (Googlecontacts_refresh.Rows[i]["chatEmailID"].ToString().ToLower() != MainFrameControl.CurrentSite.UserID.ToLower()))
                        {
                            string chatcolleagueId = Googlecontacts_refresh.Rows[i]["chatEmailID"].ToString();
                            DataRow[] dataRowresult = Googlecontacts.Select("chatEmailID = '" + chatcolleagueId + "'");
                            if (dataRowresult.Length == 0)
                            {
                                tempdatatable.Rows.Add(Googlecontacts_refresh.Rows[i].ItemArray);
                                DataRow dr = Googlecontacts.NewRow();
                                dr.ItemArray = Googlecontacts_refresh.Rows[i].ItemArray;
                                if (Googlecontacts_refresh.Rows[i]["chatPresenceType"].ToString() == (8).ToString())
                                {
                                    DataRow[] dataRowresult1 = Googlecontacts.Select("chatPresenceType = '" + 7 + "'");
                                    if (dataRowresult1.Length == 0)
                                    {
                                        MainFrameControl.chatColleaguesListControl.AddoutlooksamegroupheaderAtZeroPos(Googlecontacts, MainFrameControl.chatColleaguesListControl.GetSameGroupDomainNameHeader());
                                    }
                                    Googlecontacts.Rows.InsertAt(dr, 1);
                                    this.Dispatcher.Invoke(new MainFrame.UpdaterDelegateNew(() =>
                                    {
                                        try
                                        {
                                            if (ListboxDataTable != null)
                                            {
                                                DataRow dr2 = ListboxDataTable.NewRow();
                                                dr2.ItemArray = Googlecontacts_refresh.Rows[i].ItemArray;
                                                DataRow[] dataRowresult2 = ListboxDataTable.Select("chatPresenceType = '" + 7 + "'");
                                                if (dataRowresult2.Length == 0)
                                                {
                                                    MainFrameControl.chatColleaguesListControl.AddoutlooksamegroupheaderAtZeroPos(ListboxDataTable, MainFrameControl.chatColleaguesListControl.GetSameGroupDomainNameHeader());
                                                }
                                                ListboxDataTable.Rows.InsertAt(dr2, 1);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            SeldaTra.Helper.WriteToLogFile("InviteColleagues.cs  RefreshGoogleContatcts Ex1_" + ex.Message, LoggingLevel.Error, null, false);
                                        }
                                    }));
                                }
                                else
                                {
                                    // Same page rule as the Outlook refresh: the row goes into the
                                    // page only while the page already holds the whole table.
                                    if (Googlecontacts.Rows.Count == ListboxDataTable.Rows.Count)
                                    {
                                        DataRow[] dataRowresult2 = ListboxDataTable.Select("chatPresenceType = '" + 9 + "'");
                                        if (dataRowresult2.Length == 0)
                                        {
                                            MainFrameControl.chatColleaguesListControl.AddoutlookOthergroupheader(ListboxDataTable);
                                        }
                                        ListboxDataTable.Rows.Add(Googlecontacts_refresh.Rows[i].ItemArray);
                                    }
                                    DataRow[] dataRowresult1 = Googlecontacts.Select("chatPresenceType = '" + 9 + "'");
                                    if (dataRowresult1.Length == 0)
                                    {
                                        MainFrameControl.chatColleaguesListControl.AddoutlookOthergroupheader(Googlecontacts);
                                    }
                                    Googlecontacts.Rows.Add(dr);
                                }
                            }
                        }
                    }
                    if (tempdatatable != null && tempdatatable.Rows.Count > 0)
                    {
                        SetAutocompletebox(tempdatatable);
                    }

                    //Refresh the control
                    this.Dispatcher.BeginInvoke(new MainFrame.UpdaterDelegateNew(() =>
                    {
                        try
                        {
                            if ((colleagueGoogleListView != null) && (colleagueGoogleListView.Items != null))
                            {
                                colleagueGoogleListView.Items.Refresh();
                            }
                        }
                        catch (Exception ex)
                        {
                            SeldaTra.Helper.WriteToLogFile("InviteColleagues.cs  RefreshGoogleContatcts Ex2_" + ex.Message, LoggingLevel.Error, null, false);
                        }
                    }));
                }
                else
                {
                    this.Dispatcher.BeginInvoke(new MainFrame.UpdaterDelegateNew(() =>
                    {
                        try
                        {
                            if (GoogleSuccessFailedTimer != null)
                            {
                                if (MainFrameControl.chatColleaguesListControl.IsGoogleContactsZero == "Zero")
                                {
                                    GoogleSuccessFailedTimer.Start();
                                    VisibleRefreshAlert(gridGoogleRefreshMessage, txtMessageinvite_Google, "No Contacts Found..");
                                }
                                else
                                {
                                    GoogleSuccessFailedTimer.Start();
                                    VisibleRefreshAlert(gridGoogleRefreshMessage, txtMessageinvite_Google, "Refresh Failed..Please Try again..");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            SeldaTra.Helper.WriteToLogFile("InviteColleagues.cs  RefreshGoogleContatcts Ex3_" + ex.Message, LoggingLevel.Error, null, false);
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("RefreshLinkeidnDownloadImages Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// LinkedIn version of the refresh. Rows are matched on chatColleagueID, which is also
        /// compared with the user's ID to skip the user, and same-domain headers come from
        /// GetLinkedinSameGroupDomainNameHeader. Its failure branch waits with Invoke and shows a
        /// message only when LinkedinSuccessFailedTimer has been assigned.
        /// </summary>
        public void RefreshLinkedinContatcts()
        {
            try
            {
                DataTable Linkedincontacts_refresh = GetContacts(Linkedinquery, MainFrameControl.chatColleaguesListControl.LinkedinContatctTable);
                if ((Linkedincontacts_refresh != null) && (Linkedincontacts != null))
                {
                    DataTable tempdatatable = Linkedincontacts_refresh.Clone();
                    DataTable ListboxDataTable = null;
                    this.Dispatcher.Invoke(new MainFrame.UpdaterDelegateNew(() =>
                    {
                        try
                        {
                            CollapsedRefreshAlert(gridLinkedinRefreshMessage, txtMessageinvite_Linkedin, "");
                            if ((colleagueLinkedinListView != null) && (colleagueLinkedinListView.DataContext != null))
                            {
                                ListboxDataTable = (colleagueLinkedinListView.DataContext as DataTable);
                            }
                        }
                        catch (Exception ex)
                        {
                            SeldaTra.Helper.WriteToLogFile("InviteColleagues.cs  RefreshLinkedinContatcts Ex_" + ex.Message, LoggingLevel.Error, null, false);
                        }
                    }));
                    for (int i = 0; i < Linkedincontacts_refresh.Rows.Count; i++)
                    {
                        DisplayPlaceHolder(Linkedincontacts_refresh.Rows[i]);
                        if ((Linkedincontacts_refresh.Rows[i]["chatColleagueID"] != null) && (Linkedincontacts_refresh.Rows[i]["chatColleagueID"].ToString().ToLower() != MainFrameControl.CurrentSite.UserID.ToLower()))
                        {
                            string chatcolleagueId = Linkedincontacts_refresh.Rows[i]["chatColleagueID"].ToString();
                            DataRow[] dataRowresult = Linkedincontacts.Select("chatColleagueID = '" + chatcolleagueId + "'");
                            if (dataRowresult.Length == 0)
                            {
                                tempdatatable.Rows.Add(Linkedincontacts_refresh.Rows[i].ItemArray);
                                DataRow dr = Linkedincontacts.NewRow();
                                dr.ItemArray = Linkedincontacts_refresh.Rows[i].ItemArray;
                                if (Linkedincontacts_refresh.Rows[i]["chatPresenceType"].ToString() == (8).ToString())
                                {
                                    DataRow[] dataRowresult1 = Linkedincontacts.Select("chatPresenceType = '" + 7 + "'");
                                    if (dataRowresult1.Length == 0)
                                    {
                                        // LinkedIn rows take their same-domain header text from
                                        // the LinkedIn-specific helper.
                                        MainFrameControl.chatColleaguesListControl.AddoutlooksamegroupheaderAtZeroPos(Linkedincontacts, MainFrameControl.chatColleaguesListControl.GetLinkedinSameGroupDomainNameHeader());
                                    }
                                    Linkedincontacts.Rows.InsertAt(dr, 1);
                                    this.Dispatcher.Invoke(new MainFrame.UpdaterDelegateNew(() =>
                                    {
                                        try
                                        {
                                            if (ListboxDataTable != null)
                                            {
                                                DataRow dr2 = ListboxDataTable.NewRow();
                                                dr2.ItemArray = Linkedincontacts_refresh.Rows[i].ItemArray;
                                                DataRow[] dataRowresult2 = ListboxDataTable.Select("chatPresenceType = '" + 7 + "'");
                                                if (dataRowresult2.Length == 0)
                                                {
                                                    MainFrameControl.chatColleaguesListControl.AddoutlooksamegroupheaderAtZeroPos(ListboxDataTable, MainFrameControl.chatColleaguesListControl.GetLinkedinSameGroupDomainNameHeader());
                                                }
                                                ListboxDataTable.Rows.InsertAt(dr2, 1);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            SeldaTra.Helper.WriteToLogFile("InviteColleagues.cs  RefreshLinkedinContatcts Ex1_" + ex.Message, LoggingLevel.Error, null, false);
                                        }
                                    }));
                                }
                                else
                                {
                                    if (Linkedincontacts.Rows.Count == ListboxDataTable.Rows.Count)
                                    {
                                        DataRow[] dataRowresult2 = ListboxDataTable.Select("chatPresenceType = '" + 9 + "'");
                                        if (dataRowresult2.Length == 0)
                                        {
                                            MainFrameControl.chatColleaguesListControl.AddoutlookOthergroupheader(ListboxDataTable);
                                        }
                                        ListboxDataTable.Rows.Add(Linkedincontacts_refresh.Rows[i].ItemArray);
                                    }
                                    DataRow[] dataRowresult1 = Linkedincontacts.Select("chatPresenceType = '" + 9 + "'");
                                    if (dataRowresult1.Length == 0)
                                    {
                                        MainFrameControl.chatColleaguesListControl.AddoutlookOthergroupheader(Linkedincontacts);
                                    }
                                    Linkedincontacts.Rows.Add(dr);
                                }
                            }
                        }
                    }
                    if (tempdatatable != null && tempdatatable.Rows.Count > 0)
                    {
                        SetAutocompletebox(tempdatatable);
                    }

                    //Refresh the control
                    this.Dispatcher.BeginInvoke(new MainFrame.UpdaterDelegateNew(() =>
                    {
                        try
                        {
                            if ((colleagueLinkedinListView != null) && (colleagueLinkedinListView.Items != null))
                            {
                                colleagueLinkedinListView.Items.Refresh();
                            }
                        }
                        catch (Exception ex)
                        {
                            SeldaTra.Helper.WriteToLogFile("InviteColleagues.cs  RefreshLinkedinContatcts Ex2_" + ex.Message, LoggingLevel.Error, null, false);
                        }
                    }));
                }
                else
                {
                    this.Dispatcher.Invoke(new MainFrame.UpdaterDelegateNew(() =>
                    {
                        try
                        {
                            if (LinkedinSuccessFailedTimer != null)
                            {
                                if (MainFrameControl.chatColleaguesListControl.IsGoogleContactsZero == "Zero")
                                {
                                    LinkedinSuccessFailedTimer.Start();
                                    VisibleRefreshAlert(gridLinkedinRefreshMessage, txtMessageinvite_Linkedin, "No Contacts Found..");
                                }
                                else
                                {
                                    LinkedinSuccessFailedTimer.Start();
                                    VisibleRefreshAlert(gridLinkedinRefreshMessage, txtMessageinvite_Linkedin, "Refresh Failed..Please Try again..");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            SeldaTra.Helper.WriteToLogFile("InviteColleagues.cs  RefreshLinkedinContatcts Ex3_" + ex.Message, LoggingLevel.Error, null, false);
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("RefreshLinkedinContatcts Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Sets the window title from the site's plural profile label, or Co-workers when there is
        /// no site or label. Example: Partners gives Invite Partners.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string tempPageTitle = string.Empty;
            if (MainFrameControl.CurrentSite == null || string.IsNullOrEmpty(MainFrameControl.CurrentSite.profile_label_plural))
                tempPageTitle = "Co-workers";
            else
                tempPageTitle = MainFrameControl.CurrentSite.profile_label_plural;
            this.Title = string.Format("Invite {0}", tempPageTitle);
        }
    }
}
