/*
 * Shows the contact table of the e-mail window's colleague list as a picker. The constructor loads
 * it, the fetch button refreshes the source and reloads the view, and Add hands each selected name
 * and address to the e-mail window, then closes. Contacts and FetchContacts are virtual, so a
 * subclass can change the source and keep this flow.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;

namespace DorteVan
{
    /// <summary>
    /// Picks contacts read from Google and adds them as rows of the e-mail invitation window.
    /// </summary>
    public partial class InviteColleagues_Gmail : Window
    {
        protected InviteColleagues_Email emailWindow;

        public InviteColleagues_Gmail(InviteColleagues_Email emailWindow)
        {
            InitializeComponent();
            this.emailWindow = emailWindow;
            Owner = emailWindow;
            LoadContacts();
        }

        protected virtual DataTable Contacts()
        {
            return emailWindow.MainControl.chatColleaguesListControl.GoogleContatctTable;
        }

        /// <summary>
        /// Signs in to Google in the browser; the colleague list then reads the contacts.
        /// </summary>
        protected virtual void FetchContacts()
        {
            WebbrowserAuthenticate browser = new WebbrowserAuthenticate(emailWindow.MainControl) { Owner = this };
            browser.GetGoogleContacts();
            browser.ShowDialog();
        }

        private void LoadContacts()
        {
            DataTable contacts = Contacts();
            // Only rows with a non-empty chatEmailID are listed, sorted by screen name; a null
            // table clears the list and shows the empty notice.
            lstContacts.ItemsSource = contacts == null ? null : new DataView(contacts, "chatEmailID <> ''", "chatScreenname ASC", DataViewRowState.CurrentRows);
            tblkEmpty.Visibility = lstContacts.Items.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        private void btnFetch_Click(object sender, RoutedEventArgs e)
        {
            // Contacts is read again after the fetch, so a table that the fetch replaced is picked
            // up too.
            FetchContacts();
            LoadContacts();
        }

        /// <summary>
        /// Shows a contact photo the colleague list has just downloaded.
        /// </summary>
        public void RefreshGoogleDownloadImages(string userId, string filepath)
        {
            // BeginInvoke lets this be called from any thread; the rows change on the UI thread
            // that owns the view.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                DataView contacts = lstContacts.ItemsSource as DataView;
                if (contacts != null)
                {
                    foreach (DataRowView contact in contacts)
                    {
                        // A contact matches by e-mail or by colleague id, and every match gets the
                        // photo.
                        if (contact["chatEmailID"].ToString() == userId || contact["chatColleagueID"].ToString() == userId)
                        {
                            contact.Row["chatPhoto"] = filepath;
                        }
                    }
                }
            }));
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            foreach (DataRowView contact in lstContacts.SelectedItems.Cast<DataRowView>())
            {
                emailWindow.AddContact(contact["chatScreenname"].ToString(), contact["chatEmailID"].ToString());
            }
            Close();
        }
    }
}
