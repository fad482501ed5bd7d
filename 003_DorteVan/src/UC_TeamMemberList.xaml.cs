/*
 * Hosts the member list and its popup menu. Releasing the mouse on the menu button opens
 * MemberListPopup, and leaving the popup closes it and sets the root grid's style to the
 * GridWithBackground resource. The popup border colour comes from the resource bundle's
 * DefaultMSForegroundColor string. Disposing the control disposes every list item that implements
 * IDisposable.
 */
using DorteVan.Data;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using SeldaTra;
using DorteVan.WPFWindow;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_TeamMemberList.xaml
    /// </summary>
    public partial class UC_TeamMemberList : UserControl, IDisposable
    {
        public MainFrame MainFrameControl
        {
            get;
            set;
        }
        public ChatScreen ChatScreenObject
        {
            get;
            set;
        }
        public ResourceBundle resBundle = ResourceBundle.GetInstance();

        public UC_TeamMemberList()
        {
            InitializeComponent();
            // The border colour is applied once at construction; call refreshResourceBundleUI
            // again to pick up a changed colour. The selection starts cleared at -1.
            refreshResourceBundleUI();
            lbMemberList.SelectedIndex = -1;
        }
        private void MemberMenuButton_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MemberListPopup.IsOpen = true;
        }

        private void MemberListPopup_MouseLeave(object sender, MouseEventArgs e)
        {
            MemberListPopup.IsOpen = false;
            LayoutRoot.Style = (Style)this.FindResource("GridWithBackground");
        }

        ~UC_TeamMemberList()
        {
            // Dispose runs from the finalizer only when CheckAccess reports that the current
            // thread is the control's Dispatcher thread.
            if (CheckAccess())
            {
                Dispose();
            }
        }

        public void Dispose()
        {
            // Items that do not implement IDisposable are left alone, and the list itself is not
            // cleared.
            if (this.lbMemberList != null)
            {
                foreach (var item in this.lbMemberList.Items)
                {
                    if (item is IDisposable)
                    {
                        IDisposable obj = item as IDisposable;
                        obj.Dispose();
                    }
                }
            }
        }

        public void refreshResourceBundleUI()
        {
            PopupBorder.BorderBrush = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
        }
    }
}
