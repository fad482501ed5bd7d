/*
 * Rotates three promotional banners for accounts that are not premium. The constructor fills five
 * parallel arrays, where index i in every array describes banner i: image, background, learn-more
 * image, close image and text. StartPromotionalAds shows banner 0 at once and then advances one
 * banner per timer tick. StopPromotionalAds halts the timer and hides the control.
 * Promotionalcount is shared by the display and click paths. It always holds the index of the next
 * banner to show, so the click handlers read Promotionalcount - 1 as the banner currently on
 * screen.
 */
using SeldaTra;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_PromotionalAds.xaml
    /// </summary>
    public partial class UC_PromotionalAds : UserControl
    {
        /// <summary>
        /// Holds the next banner index to display, not the one shown. After banner 2 is shown it
        /// holds 3, which ChangePromotionalAds wraps back to 0.
        /// </summary>
        private int Promotionalcount;
        /// <summary>
        /// Each array has exactly three slots, matching the wrap at 3 in ChangePromotionalAds.
        /// </summary>
        private string[] PromotionalAdsimagearr = new string[3];
        private string[] PromotionalAdsBackgoundarr = new string[3];
        private string[] PromotionalAdsTextarr = new string[3];
        private string[] PromotionalAdsLearnMoreImage = new string[3];
        private string[] PromotionalAdsCloseImage = new string[3];
        private MainFrame mobjMainFrameControl;
        public DispatcherTimer PromotionalAdsChangeTimer = null;
        public MainFrame MainFrameControl
        {
            get
            {
                return mobjMainFrameControl;
            }
            set
            {
                mobjMainFrameControl = value;
            }
        }
        public UC_PromotionalAds()
        {
            InitializeComponent();
            try
            {
                PromotionalAdsChangeTimer = new DispatcherTimer();
                // One minute between banner changes.
                PromotionalAdsChangeTimer.Interval = TimeSpan.FromMinutes(1);                
                PromotionalAdsChangeTimer.Tick += PromotionalAdsChangeTimer_Tick;
                PromotionalAdsimagearr[0] = "pack://application:,,,/Resources/UserControl/premium.png";
                PromotionalAdsimagearr[1] = "pack://application:,,,/Resources/UserControl/Tinytake_Promotions.png";
                PromotionalAdsimagearr[2] = "pack://application:,,,/Resources/UserControl/FenroDor_promotionals.png";
                PromotionalAdsBackgoundarr[0] = "#F4F4F4";
                PromotionalAdsBackgoundarr[1] = "#f05026";
                PromotionalAdsBackgoundarr[2] = "#313131";
                PromotionalAdsLearnMoreImage[0] = "pack://application:,,,/Resources/UserControl/learn_more_btn_OC.png";
                PromotionalAdsLearnMoreImage[1] = "pack://application:,,,/Resources/UserControl/learn_more_btn.png";
                PromotionalAdsLearnMoreImage[2] = "pack://application:,,,/Resources/UserControl/learn_more_btn.png";
                PromotionalAdsCloseImage[0] = "pack://application:,,,/Resources/UserControl/Close2.png";
                PromotionalAdsCloseImage[1] = "pack://application:,,,/Resources/UserControl/Close2.png";
                PromotionalAdsCloseImage[2] = "pack://application:,,,/Resources/UserControl/Close2.png";
                // Banner 0 has no text, and ChangePromotionalAds hides the message box for it.
                PromotionalAdsTextarr[0] = "";
                PromotionalAdsTextarr[1] = "Screen capture & share.";
                PromotionalAdsTextarr[2] = "Modern Intranet & Collaboration platform.";
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("UC_PromotionalAds" + Ex.Message);
            }
        }

        void PromotionalAdsChangeTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // An exception is logged here too, so a failed change never stops the timer.
                ChangePromotionalAds();
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("PromotionalAdsChangeTimer_Tick" + Ex.Message);
            }

        }

        public void StartPromotionalAds()
        {
            try
            {
                // A premium account leaves the control untouched and the timer stopped.
                // MainFrameControl must be set before this call, or the null reference is caught
                // and logged.
                if (!MainFrameControl.ISPremiumAccount)
                {
                    this.Visibility = System.Windows.Visibility.Visible;
                    // Resets to 0 so every start begins with banner 0, even if an earlier run
                    // stopped mid-cycle.
                    Promotionalcount = 0;
                    ChangePromotionalAds();
                    PromotionalAdsChangeTimer.Start();
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("StartPromotionalAds" + Ex.Message);
            }

        }

        public void StopPromotionalAds()
        {
            try
            {
                PromotionalAdsChangeTimer.Stop();
                // With the count at 0, a later click sees index -1 and matches no banner.
                Promotionalcount = 0;
                this.Visibility = System.Windows.Visibility.Collapsed;
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("StopPromotionalAds" + Ex.Message);
            }

        }

        public void ChangePromotionalAds()
        {
            try
            {
                // Wraps after the last banner. The sequence is 0, 1, 2, then back to 0 on the
                // fourth tick.
                if (Promotionalcount == 3)
                {
                    Promotionalcount = 0;
                }
                // Only banner 0 hides the message box, since its text slot is empty.
                if (Promotionalcount == 0)
                {
                    txtPromotionalMessage.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    txtPromotionalMessage.Visibility = System.Windows.Visibility.Visible;
                }
                imgPromotionalAds.Source = new BitmapImage(new Uri(PromotionalAdsimagearr[Promotionalcount], UriKind.RelativeOrAbsolute));
                txtPromotionalMessage.Text = PromotionalAdsTextarr[Promotionalcount];                
                BrushConverter bc = new BrushConverter();
                // Background comes from the hex string at the same index.
                promoborder.Background = (Brush)bc.ConvertFrom(PromotionalAdsBackgoundarr[Promotionalcount]);                
                imgLearnmore.Source = new BitmapImage(new Uri(PromotionalAdsLearnMoreImage[Promotionalcount], UriKind.RelativeOrAbsolute));
                imgCancelSearch.Source = new BitmapImage(new Uri(PromotionalAdsCloseImage[Promotionalcount], UriKind.RelativeOrAbsolute));
                // Advances only after every property is set. If any step throws, the count stays
                // put and the same banner is retried on the next tick.
                Promotionalcount++;
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("ChangePromotionalAds" + Ex.Message);
            }
        }

        private void gridclose_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Clicking the close area does not close the banner. It asks whether to upgrade.
                string showClosedMSG = string.Format("\nOffice Chat premium gives you full administration and control over users, messages and devices.\n\nWould you like to upgrade your account now?");
                ConnectorHelper.ShowMessage(showClosedMSG, "Upgrade to Office Chat Premium", "Upgrade Now", "OFFICECHATICON", (Window)MainFrameControl.mainApplicationWindowObject, "Upgrade to Office Chat Premium to hide promotions.", false, false,false);
                // The reply is compared case-insensitively. Answers other than yes or no do
                // nothing.
                if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                {
                    string strURL = string.Empty;
                    if (MainFrameControl.CurrentSite.CurrentSiteNavigationPath.StartsWith("http"))
                    {
                        if (MainFrameControl.CurrentSite.CurrentSiteNavigationPath.StartsWith("https"))
                        {
                            strURL = MainFrameControl.CurrentSite.CurrentSiteNavigationPath;
                        }
                        else
                        {
                            strURL = MainFrameControl.CurrentSite.CurrentSiteNavigationPath.Replace("http://", "https://");
                        }
                    }
                    else
                    {
                        strURL = "https://" + MainFrameControl.CurrentSite.CurrentSiteNavigationPath;
                    }
                    try
                    {
                        // Opens the upgrade page under the site address with the system's default
                        // handler. A failure is logged, and the handler still finishes.
                        System.Diagnostics.Process.Start(strURL + "/mobile/domain/upgrade/initiate");
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("gridclose_MouseLeftButtonUp Ex_1::" + ex.Message);
                    }
                }
                else if (ConnectorHelper.mstrResult.ToUpper() == "NO")
                {
                    // Opens the premium feature window with an empty argument.
                    MainFrameControl.OpenPremiumFeatureWindow("");
                }
                // Marks the click handled, so bubbling stops and it does not also reach ancestor
                // MouseLeftButtonUp handlers such as a banner click.
                e.Handled = true;
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("gridclose_MouseLeftButtonUp" + Ex.Message);
            }
        }

        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Promotionalcount - 1 is the banner on screen. With a count of 1, banner 0 (premium)
            // is showing. With 2, banner 1. With 3, banner 2. A count of 0 after a stop gives -1
            // and matches none of the branches.
            try
            {
                // Premium
                if ((Promotionalcount - 1) == 0)
                {
                    // The premium banner does nothing when the site path is null or empty. Unlike
                    // the close handler, this path checks for null before use.
                    if (MainFrameControl.CurrentSite.CurrentSiteNavigationPath != null && MainFrameControl.CurrentSite.CurrentSiteNavigationPath != string.Empty)
                    {
                        string strURL = string.Empty;
                        if (MainFrameControl.CurrentSite.CurrentSiteNavigationPath.StartsWith("http"))
                        {
                            strURL = MainFrameControl.CurrentSite.CurrentSiteNavigationPath;
                        }
                        else
                        {
                            strURL = "https://" + MainFrameControl.CurrentSite.CurrentSiteNavigationPath;
                        }
                        try
                        {
                            System.Diagnostics.Process.Start(strURL + "/mobile/domain/upgrade/initiate");
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("UserControl_MouseLeftButtonUp ex_1::" + ex.Message);
                        }
                        // The analytics event is logged even if launching the page failed, since
                        // that failure is caught just above.
                        GoogleAnalyticsLogger.LogEvent("Global Actions", "Promotional Ads Clicked - OC Premium");
                    }
                }
                // TinyTake
                else if ((Promotionalcount - 1) == 1)
                {
                    // Banners 1 and 2 open fixed addresses and do not depend on the site path.
                    try
                    {
                        System.Diagnostics.Process.Start("http://www.screencapture.example");
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("UserControl_MouseLeftButtonUp ex_2::" + ex.Message);
                    }
                    GoogleAnalyticsLogger.LogEvent("Global Actions", "Promotional Ads Clicked - www.screencapture.example");
                }
                else if ((Promotionalcount - 1) == 2)
                {
                    try
                    {
                        System.Diagnostics.Process.Start("http://www.intranet.example");
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("UserControl_MouseLeftButtonUp ex_3::" + ex.Message);
                    }
                    GoogleAnalyticsLogger.LogEvent("Global Actions", "Promotional Ads Clicked - www.intranet.example");
                }
                // Marks the click handled, whichever branch ran, so it does not bubble further.
                e.Handled = true;
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("UserControl_MouseLeftButtonUp" + Ex.Message);
            }
        }

    }
}
