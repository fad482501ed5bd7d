/*
 * Describes one entry in a list of people or groups that can be invited, holding its id, name,
 * email, invite type fields and an avatar image. Only the image raises PropertyChanged, so bound
 * views refresh when it is loaded later.
 */
using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace DorteVan.WPFWindow
{
    public class Invitecolleagueslist : INotifyPropertyChanged, IDisposable
    {
        private BitmapImage _imageBitmap;
        public bool IsGroup { get; set; }
        public string ID { get; set; }
        public string ImageFilePath { get; set; }
        public string Name { get; set; }
        public string EmailId { get; set; }


        public string InviteTypeID { get; set; }
        public string InviteDomainType { get; set; }
        /// <summary>
        /// Setting this always raises the change event, even when the same bitmap is assigned
        /// again.
        /// </summary>
        public BitmapImage Imagebitmap
        {
            get
            {
                return _imageBitmap;
            }
            set
            {
                _imageBitmap = value;
                NotifyPropertyChanged("Imagebitmap");
            }
        }

        public string ImageEmailType { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        /// <summary>
        /// Only drops the reference to the bitmap. No event is raised, and the other properties are
        /// left unchanged.
        /// </summary>
        public void Dispose()
        {
            _imageBitmap = null;
        }
        public Invitecolleagueslist()
        {
        }
    }
}
