using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace DorteVan
{
    /// <summary>
    /// A message with one button. Show(message, title, button, icon) fills it; ShowDialog shows it.
    /// </summary>
    public partial class MessageWindow : Window
    {
        public MessageWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// pstrIcon names the system icon: "Error", "Exclamation", "Question"; anything else shows
        /// the information icon.
        /// </summary>
        public void Show(string pstrMessage, string pstrTitle, string pstrButton, string pstrIcon)
        {
            txtMessage.Text = pstrMessage;
            Title = pstrTitle;
            btnOk.Content = pstrButton;
            System.Drawing.Icon icon = pstrIcon == "Error" ? System.Drawing.SystemIcons.Error
                : pstrIcon == "Exclamation" ? System.Drawing.SystemIcons.Exclamation
                : pstrIcon == "Question" ? System.Drawing.SystemIcons.Question
                : System.Drawing.SystemIcons.Information;
            imgIcon.Source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
