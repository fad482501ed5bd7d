using System.Data;

namespace DorteVan
{
    /// <summary>
    /// The contact picker of the e-mail invitation window, fed from Outlook's contacts.
    /// </summary>
    public class InviteColleagues_Outlook : InviteColleagues_Gmail
    {
        public InviteColleagues_Outlook(InviteColleagues_Email emailWindow) : base(emailWindow)
        {
            Title = "Outlook contacts";
        }

        protected override DataTable Contacts()
        {
            return emailWindow.MainControl.chatColleaguesListControl.chatOutlookColleagueMasterList;
        }

        protected override void FetchContacts()
        {
            emailWindow.MainControl.chatColleaguesListControl.StartFetchOutllokContactThread();
        }
    }
}
