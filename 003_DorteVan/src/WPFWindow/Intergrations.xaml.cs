/*
 * Shows a window listing the integrations for the current chat conversation, fetched in the
 * background so the window stays responsive. The constructor shows a progress bar, hides the list
 * grid and starts an STA thread running GetInterations, which requests the integrations through
 * FenroDorJsonConnector and parses the JSON into a DataSet. Each UI change from that thread goes
 * through a dispatcher. SetData then adds one UC_Integrations card per domain-enabled row via
 * GetItem and reveals the list. Configure opens the site's external-systems page and closes the
 * window, and Cancel_Click only closes it.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using SeldaTra;

namespace DorteVan.WPFWindow
{
    /// <summary>
    /// Interaction logic for Intergrations.xaml
    /// </summary>
    public partial class Intergrations : Window
    {
        /// <summary>
        /// The owning chat screen, which supplies the site URL, the conversation id, the dispatcher
        /// and the message banner used for errors.
        /// </summary>
        private ChatScreen chatScreen;
        public Intergrations(ChatScreen chatScreen)
        {
            InitializeComponent();
            this.chatScreen = chatScreen;
            progressBar.Visibility = Visibility.Visible;
            gridIntegration.Visibility = Visibility.Hidden; 
            // The network call runs off the UI thread, and the grid stays hidden until data
            // arrives or the fetch ends.
            Thread thread = new Thread(() => GetInterations());
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

        }

        #region GetInterations
        /// <summary>
        /// Parameterless delegate type that wraps the anonymous blocks handed to Dispatcher.Invoke
        /// and BeginInvoke.
        /// </summary>
        private delegate void UpdaterDelegate();
        private void GetInterations()
        {
            try
            {
                FenroDorJsonConnector con = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
                string deleteFileResponse = con.GetIntegrations(chatScreen.conversation.id);
                // The raw response string is kept because the branch without the table later
                // searches its text.
                DataSet dt = con.GetDataSetFromJSON(deleteFileResponse);
                // An empty string means no error. Only a null DataSet sets text here, and the last
                // dispatcher block then shows that text in the chat banner.
                string SuccessorErrormsg = string.Empty;
                if (dt != null)
                {
                    if (dt.Tables.Contains("integrations"))
                    {
                        // Invoke blocks this thread until SetData finishes on the UI thread.
                        // SetData's errors are logged here rather than ending the worker.
                        chatScreen.Dispatcher.Invoke(new UpdaterDelegate(delegate
                        {
                            try
                            {
                                SetData(dt);
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("Integrations.cs  GetInterations Ex_" + ex.Message + "", LoggingLevel.LoginError);
                            }
                        }));
                    }
                    else
                    {
                        chatScreen.Dispatcher.Invoke(new UpdaterDelegate(delegate
                        {
                            // With no "integrations" table, the empty list is shown only if the
                            // raw response still names it. Otherwise the list stays hidden.
                            progressBar.Visibility = Visibility.Collapsed;
                            if (deleteFileResponse.Contains("integrations"))
                            {
                                gridIntegration.Visibility = Visibility.Visible;
                            }
                        }));
                    }
                }
                else
                {
                    SuccessorErrormsg = "Sorry! Unable to delete conversation message at this time. Please try again!";
                }

                // Runs on every path that reaches it without an exception, and does nothing unless
                // SuccessorErrormsg was set.
                chatScreen.Dispatcher.Invoke(new UpdaterDelegate(delegate
                {
                    try
                    {
                        if (SuccessorErrormsg != string.Empty)
                        {
                            // Hides the spinner, puts the error text in the chat screen's message
                            // grid and starts its hide timer. The integrations grid stays hidden.
                            progressBar.Visibility = Visibility.Collapsed;
                            chatScreen.gridChatMessage.Visibility = Visibility.Visible;
                            chatScreen.txtChatMessage.Text = SuccessorErrormsg;
                            chatScreen.ChatMessageGridHideTimer.Start();
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("Integrations.cs  GetInterations Ex1_" + ex.Message + "", LoggingLevel.LoginError);
                    }
                }));
            }
            catch (Exception ex)
            {
                // A failure in the request or parsing is logged and only the progress bar is
                // removed, so the window shows neither a list nor a message. BeginInvoke queues
                // the update on this window's dispatcher without waiting.
                Helper.WriteToLogFile("Intergrations.cs GetInterations :: " + ex.Message, LoggingLevel.LoginError, null, true);
                Dispatcher.BeginInvoke(new UpdaterDelegate(delegate
                {
                    progressBar.Visibility = Visibility.Collapsed;
                }));
            }
        }
        #endregion

        #region SetData
        /// <summary>
        /// Runs on the UI thread. Rows whose domain_enabled is false are skipped, and group_enabled
        /// only decides whether a card's enable grid shows. If Convert.ToBoolean throws on a value,
        /// the loop stops, the error is logged and the spinner stays visible.
        /// </summary>
        private void SetData(DataSet dt)
        {
            try
            {
                if (dt.Tables.Contains("integrations"))
                {
                    DataTable testDT = dt.Tables["integrations"];
                    foreach (DataRow dr in testDT.Rows)
                    {
                        string name = dr["name"].ToString();
                        string image = chatScreen.MainFrameControl.CurrentSite.URL + dr["image"].ToString();
                        string description = dr["desc"].ToString();
                        bool domain_enabled = Convert.ToBoolean(dr["domain_enabled"]);
                        bool group_enabled = Convert.ToBoolean(dr["group_enabled"]);
                        if (domain_enabled)
                        {
                            GetItem(name, description, image, group_enabled);
                        }
                    }
                    progressBar.Visibility = Visibility.Collapsed;
                    gridIntegration.Visibility = Visibility.Visible;
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Intergrations.cs SetData :: " + ex.Message, LoggingLevel.LoginError, null, true);
            }
        }
        #endregion
        #region GetItem
        /// <summary>
        /// Builds one UC_Integrations card with this window as owner and appends it to
        /// listIntergration in call order. If the Uri constructor throws, the error is logged and
        /// the card is not added.
        /// </summary>
        public void GetItem(string name, string description, string image, bool enable)
        {
            try
            {
                UC_Integrations ucIntegration = new UC_Integrations(this);
                ucIntegration.name.Text = name;
                ucIntegration.desc.Text = description;
                // Contains matches the scheme anywhere in the string, not only at the start. A
                // match skips the prefix, so a string that is not absolute can still reach the Uri
                // constructor.
                if (!image.Contains("https://") && !image.Contains("http://"))
                {
                    image = "https://" + image;
                }
                ucIntegration.image.Source = new BitmapImage(new Uri(image, UriKind.Absolute));
                if (enable)
                {
                    ucIntegration.gridEnable.Visibility = Visibility.Visible;
                }
                listIntergration.Children.Add(ucIntegration);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Intergrations.cs GetItem :: " + ex.Message, LoggingLevel.LoginError, null, true);
            }
        }
        #endregion
        #region Configure 
        private void Configure(object sender, RoutedEventArgs e)
        {
            try
            {
                string configureLink = chatScreen.MainFrameControl.CurrentSite.URL + "/ce/pulse/user/teams/group/external_systems?project_id=" + chatScreen.conversation.id;
                if (!configureLink.Contains("https://") && !configureLink.Contains("http://"))
                {
                    configureLink = "https://" + configureLink;
                }
                // If Process.Start throws, Close is skipped and the window stays open.
                Process.Start(configureLink);
                Close();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Intergrations.cs Configure :: " + ex.Message, LoggingLevel.LoginError, null, true);
            }

        }
        #endregion

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
