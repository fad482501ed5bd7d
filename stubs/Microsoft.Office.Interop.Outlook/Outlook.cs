// Stand-in for the Office host (Microsoft Outlook's object model), holding only the members the
// desktop program calls. There is no Outlook here: the contacts folder is empty and a mail item
// that is displayed only keeps what was put in it.
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// Each default folder is made empty on first request and kept per folder kind, so a contact
    /// search finds no items; CreateItem ignores its argument and always gives a mail item.
    /// </summary>
    public enum OlItemType { olMailItem = 0 }

    public enum OlDefaultFolders { olFolderContacts = 10, olFolderSuggestedContacts = 30 }

    public class Application
    {
        public NameSpace Session { get; } = new NameSpace();

        public NameSpace GetNamespace(string type) { return Session; }

        public object CreateItem(OlItemType itemType) { return new MailItemClass(); }
    }

    public class NameSpace
    {
        private readonly Dictionary<OlDefaultFolders, MAPIFolder> folders = new Dictionary<OlDefaultFolders, MAPIFolder>();

        public MAPIFolder GetDefaultFolder(OlDefaultFolders folder)
        {
            if (!folders.ContainsKey(folder))
                folders[folder] = new MAPIFolder();
            return folders[folder];
        }
    }

    public class MAPIFolder
    {
        public Items Items { get; } = new Items();
    }

    /// <summary>Outlook's collections count from 1.</summary>
    public class Items : IEnumerable
    {
        private readonly List<object> items = new List<object>();

        public int Count { get { return items.Count; } }

        public object this[object index] { get { return items[(int)index - 1]; } }

        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public class ContactItem
    {
        public string EntryID { get; set; }
        public string FullName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email1Address { get; set; }
        public Attachments Attachments { get; } = new Attachments();
        /// <summary>
        /// Any attachment counts as a picture here, while Outlook's HasPicture tells only whether a
        /// contact picture was added.
        /// </summary>
        public bool HasPicture { get { return Attachments.Count > 0; } }
    }

    public class Attachment
    {
        internal string Source;
        public string DisplayName { get; set; }

        public void SaveAsFile(string path) { File.Copy(Source, path, true); }
    }

    public class Attachments : IEnumerable
    {
        private readonly List<Attachment> attachments = new List<Attachment>();

        public int Count { get { return attachments.Count; } }

        public Attachment Add(object source, object type = null, object position = null, object displayName = null)
        {
            Attachment attachment = new Attachment { Source = (string)source, DisplayName = displayName as string ?? Path.GetFileName((string)source) };
            attachments.Add(attachment);
            return attachment;
        }

        public IEnumerator GetEnumerator() { return attachments.GetEnumerator(); }
    }

    public interface _MailItem
    {
        string To { get; set; }
        string Subject { get; set; }
        string Body { get; set; }
        Attachments Attachments { get; }
        void Display(object modal = null);
    }

    public interface MailItem : _MailItem { }

    public class MailItemClass : MailItem
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public Attachments Attachments { get; } = new Attachments();
        /// <summary>
        /// Nothing is shown here, while Outlook opens the item in a window.
        /// </summary>
        public void Display(object modal = null) { }
    }
}
