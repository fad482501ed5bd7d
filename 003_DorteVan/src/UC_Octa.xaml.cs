/*
 * Starts the single sign-on login from the login screen. The SSO button first checks for an
 * already downloaded mandatory update and, if one is found, offers to install it instead of
 * signing in. Otherwise it opens one modal SSO window prefilled with ValdeVelURL. The window's
 * Closing handler clears the field so the next click can open a new window. The other two handlers
 * switch the login screen to its normal grid or pass the click to the screen's hyperlink handler.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Net.Sockets;
using System.IO;
using System.Windows.Media.Animation;
using SeldaTra;

namespace DorteVan
{
    public partial class UC_Octa : UserControl
    {
        /// <summary>
        /// Non-null while an SSO window is open, which stops a second click from creating another
        /// one.
        /// </summary>
        private SSOAuthenticationWindow SSOAuthWindow;
        public UC_LoginScreen UcLogin
        {
            get; set;
        }
        /// <summary>
        /// Domain text placed in the SSO window's domain box before its OK handler runs.
        /// </summary>
        public String ValdeVelURL = "sso.portal.example";

        public UC_Octa()
        {
            InitializeComponent();
        }

        public void btnValdeVelLogin_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {            
            try
            {
                // cv is true only when forceUpdate is set, a downloaded build path is recorded,
                // and Helper.GetCompareVerionNumber returns true for the client version against
                // the downloaded one. The file must also still exist on disk.
                var cv = DocUserConfig.document.forceUpdate == true && DocUserConfig.document.buildPath_AlreadyDownloaded != string.Empty && (Helper.GetCompareVerionNumber(UcLogin.MainFrameControl.clientVersion, DocUserConfig.document.buildVersion_AlreadyDownloaded));
                if ( cv && File.Exists(DocUserConfig.document.buildPath_AlreadyDownloaded))
                {                                 
                    string caption = string.Format(" {0} Update", UcLogin.resBundle.GetString("CommonResourceBundle", "str_dortevan"));
                    string message = string.Format("A mandatory upgrade of {0} is ready to install. Click \"Install now\" to upgrade your version to {1}.\n\nYou will be unable to sign in until the application upgrades.", UcLogin.resBundle.GetString("CommonResourceBundle", "str_dortevan"), DocUserConfig.document.buildVersion_AlreadyDownloaded);

                    ConnectorHelper.ShowMessage(message, caption, "Install now", "Exclamation", UcLogin.MainFrameControl.mainApplicationWindowObject, resourceName: "", isUserStatusMessage: false, isWindowsNotification: false, closeNotificationBeforeMessageBox: false);

                    // Only a result of YES, compared without regard to case, launches the
                    // downloaded build; a failure to start it is ignored.
                    if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                    {
                        try
                        {
                            Helper.StartProcess(DocUserConfig.document.buildPath_AlreadyDownloaded);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else
                {
                    if (SSOAuthWindow == null)
                    {
                        SSOAuthWindow = new SSOAuthenticationWindow();
                        SSOAuthWindow.Owner = UcLogin.MainFrameControl.mainApplicationWindowObject;
                        SSOAuthWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        SSOAuthWindow.loginScreenControl = UcLogin;
                        SSOAuthWindow.txtDomainURL.Focusable = true;
                        SSOAuthWindow.txtDomainURL.Focus();
                        SSOAuthWindow.txtDomainURL.Text = ValdeVelURL;
                        // The OK handler runs with the prefilled URL before the window is shown.
                        // ShowDialog then blocks until the window closes, so Closing is subscribed
                        // first.
                        SSOAuthWindow.btnOk_Click(null, null);

                        SSOAuthWindow.Closing += SSOAuthWindow_Closing;
                        SSOAuthWindow.ShowDialog();
                        SSOAuthWindow.FocusVisualStyle = null;
                        UcLogin.txtDomainURL.Focusable = true;
                        UcLogin.txtDomainURL.Focus();
                    }
                }
                // Reached when either branch finishes without throwing, so the flag is saved even
                // when only the update prompt was shown.
                DocUserConfig.document.SpecialLogin = true;
                DocUserConfig.SaveUserDocumentConfig();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("buttonSSO_MouseLeftButtonDown" + ex.Message);
            }
        }

        private void SSOAuthWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                SSOAuthWindow = null;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SSOAuthWindow_Closing" + ex.Message);
            }
        }


        /// <summary>
        /// Switches the login screen from this SSO grid to the normal login grid.
        /// </summary>
        private void btnExternal_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                UcLogin.gridNormalLogin.Visibility = Visibility.Visible;
                UcLogin.gridOctaLogin.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("btnExternal_MouseLeftButtonUp" + ex.Message);
            }
        }

        /// <summary>
        /// Passes the click to the login screen's hyperlink handler with null arguments; any
        /// exception is logged.
        /// </summary>
        private void Border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                UcLogin.Hyperlink_Click_1(null, null);

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("buttonSSO_MouseLeftButtonDown" + ex.Message);
            }
        }

    }
}
