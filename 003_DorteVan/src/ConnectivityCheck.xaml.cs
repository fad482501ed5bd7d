/*
 * Checks whether the current site's push servers can be reached and shows the result in this
 * window. When the window loads, a background thread waits two seconds and then tries a TCP
 * connection, first to the primary push address and then to the secondary one. Each address has
 * the form host:port. The outcome goes to the UI thread, which shows either the connected grid
 * with a Done button or the failed grid with a Check Now button that runs the same sequence again.
 * The proxy button opens the preferences proxy tab and closes this window.
 */
using Hardcodet.Wpf.TaskbarNotification;
using SeldaTra;
using System;
using System.Net.Sockets;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for ConnectivityCheck.xaml
    /// </summary>
    public partial class ConnectivityCheck : Window
    {
        // --------- To Get Reference of Setting Tabs - because now setting is also Opening via userControlHeaderTab.OpenSetting()
        MainFrame mobjMainFrameControl;
        /// <summary>
        /// The expected form is host:port. StartConnecting splits the value on ':' and takes the
        /// port from the second part.
        /// </summary>
        private string strpush_url = string.Empty;
        private string secondaryPushUrl = string.Empty;

        public ConnectivityCheck(MainFrame mobjMainFrameControl)
        {
            InitializeComponent();
            this.mobjMainFrameControl = mobjMainFrameControl;
            Loaded += ConnectivityCheck_Loaded;
            // Both addresses are copied once, here, so every check made from this window uses the
            // site values from the time it opened.
            strpush_url = mobjMainFrameControl.CurrentSite.pushURL;
            secondaryPushUrl = mobjMainFrameControl.CurrentSite.secondaryPushUrl;
        }

        private void ConnectivityCheck_Loaded(object sender, RoutedEventArgs e)
        {
            // Puts the window in its in-progress state. Check Now also runs this handler, so any
            // earlier yes or no result has to be hidden here.
            gridConnectivityChange.Visibility = Visibility.Visible;
            gridConnectivityYes.Visibility = System.Windows.Visibility.Hidden;
            gridConnectivityNo.Visibility = System.Windows.Visibility.Hidden;
            progressBar.progressColor.Stroke = new SolidColorBrush(Helper.returnBrushColor("#FF432C7E"));

            // Both Connect calls run on this thread, so a slow or unreachable server does not
            // freeze the window; StartConnecting hands only the control updates to the dispatcher.
            Thread t = new Thread(() =>
            {
                // Keeps the in-progress view on screen for at least two seconds, even when a
                // server answers at once.
                Thread.Sleep(2000);
                try
                {
                    StartConnecting();
                }
                catch (Exception Ex)
                {
                    Helper.WriteToLogFile("ConnectivityCheck.cs  ConnectivityCheck_Loaded Ex_" + Ex.Message, LoggingLevel.Error, null, false);
                }
            });
            // The apartment state has to be set before Start, because it can't be changed once the
            // thread is running.
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
        }

        private void StartConnecting()
        {
            try
            {
                TcpClient tcpc = new TcpClient();
                bool primaryStatus = false;
                bool secondaryStatus = false;

                try
                {

                    // For a value like host:5222, part 0 is the host and part 1 converts to port
                    // 5222. An empty value or one with no colon has no part 1, so the index throws
                    // and the catch marks the server unreachable. A non-numeric port or a refused
                    // connection ends up the same way.
                    string[] strPushUrl = strpush_url.Split(':');
                    // Connect blocks this background thread until the connection succeeds or
                    // fails.
                    tcpc.Connect(strPushUrl[0], Convert.ToInt32(strPushUrl[1]));
                    primaryStatus = true;
                }
                catch (Exception)
                {
                    primaryStatus = false;
                }
                // A fresh client is used for the secondary attempt, so it doesn't reuse the client
                // that may already hold the primary connection.
                tcpc = new TcpClient();
                try
                {

                    string[] strsecondaryPushUrl = secondaryPushUrl.Split(':');
                    tcpc.Connect(strsecondaryPushUrl[0], Convert.ToInt32(strsecondaryPushUrl[1]));
                    secondaryStatus = true;
                }
                catch (Exception)
                {
                    secondaryStatus = false;
                }
                // Reaching either server counts as connected. The controls are set on the
                // dispatcher thread; Invoke hands an error there back to the catch below.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (primaryStatus || secondaryStatus)
                    {
                        tblkInfo.Text = String.Format("You are connected to {0}", "OfficeChat");
                        gridConnectivityYes.Visibility = System.Windows.Visibility.Visible;
                        btnDone.Visibility = System.Windows.Visibility.Visible;
                        btnCheckNow.Visibility = System.Windows.Visibility.Hidden;
                        gridConnectivityChange.Visibility = Visibility.Hidden;
                        gridConnectivityNo.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else
                    {
                        gridConnectivityYes.Visibility = System.Windows.Visibility.Hidden;
                        gridConnectivityChange.Visibility = Visibility.Hidden;
                        gridConnectivityNo.Visibility = System.Windows.Visibility.Visible;
                        btnCheckNow.Visibility = System.Windows.Visibility.Visible;
                        btnDone.Visibility = System.Windows.Visibility.Hidden;
                    }
                }));
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("GettingStarted StartConnecting" + Ex.Message, LoggingLevel.Error, null, true);
            }



        }

        private void btnDone_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnCheckNow_Click(object sender, RoutedEventArgs e)
        {
            // The handler ignores sender and e, so passing nulls is enough to reset the view and
            // start a new background check.
            ConnectivityCheck_Loaded(null, null);
        }

        private void SetProxy_Click(object sender, RoutedEventArgs e)
        {
            // The proxy tab is opened through the main frame's header control kept from the
            // constructor.
            mobjMainFrameControl.headertabUserControl.OpenPrefrenceWindow("SettingProxyTab");
            this.Close();
        }

        private void HelpArtical_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnDone_MouseEnter(object sender, MouseEventArgs e)
        {
            btnDone.Foreground = System.Windows.Media.Brushes.White;
        }

        private void btnDone_MouseLeave(object sender, MouseEventArgs e)
        {
            btnDone.Foreground = System.Windows.Media.Brushes.White;
        }

    }
}
