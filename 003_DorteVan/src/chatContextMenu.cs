/*
 * Builds and removes one shared right-click menu for three kinds of chat message controls: sent,
 * received and system. Each CreateContextMenu overload stores the target control, replaces the
 * menu, may add a "Delete Message" item whose handler calls that control's deleteMessage, then
 * attaches the menu and opens it at the control. The DeleteContextMenu overloads close the menu
 * and detach it. Because each stored control is overwritten on every call, a click acts on the
 * control most recently passed in for its kind. The GetMenuItem overloads all lead to one builder.
 */
using SeldaTra;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DorteVan
{
    public class chatContextMenu
    {
        /// <summary>
        /// One menu instance is shared by all message kinds. Each Create call clears the old
        /// instance's items and replaces it with a new one.
        /// </summary>
        public ContextMenu mocmContextMenu;
        public UC_ChatSendMessageControl chatSendMessageControl { get; set; }
        public UC_ChatReceiveMessageControl chatReceiveMessageControl { get; set; }
        public UC_ChatSystemMessageControl chatSystemMessageControl { get; set; }

        public chatContextMenu()
        {
        }

        //create sender message contextmenu
        public void CreateContextMenu(UC_ChatSendMessageControl pchatSendMessageControl, bool Attachments = false)
        {
            try
            {
                this.chatSendMessageControl = pchatSendMessageControl;
                if (mocmContextMenu != null)
                {
                    mocmContextMenu.Items.Clear();
                }

                mocmContextMenu = new ContextMenu();

                // Sent messages without attachments always get the delete item. With attachments,
                // it is added only when either file "more" grid is visible; otherwise the menu
                // opens empty.
                if (!Attachments)
                {
                    mocmContextMenu.Items.Add(GetMenuItem(" Delete Message", "", new RoutedEventHandlerDelegate(this.lmiSaveAsMenu_Click)));
                }
                else if (pchatSendMessageControl.FilegridMoreMenu.Visibility == Visibility.Visible || pchatSendMessageControl.FilegridMoreMenuImage.Visibility == Visibility.Visible)
                {
                    mocmContextMenu.Items.Add(GetMenuItem(" Delete Message", "", new RoutedEventHandlerDelegate(this.lmiSaveAsMenu_Click)));
                }

                this.chatSendMessageControl.ContextMenu = mocmContextMenu;
                mocmContextMenu.PlacementTarget = this.chatSendMessageControl;
                mocmContextMenu.IsOpen = true;
            }
            catch (Exception ex)
            {
               SeldaTra.Helper.WriteToLogFile("ContextMenu.GetMenuItem_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        //create system message contextmenu
        public void CreateContextMenu(UC_ChatSystemMessageControl uC_ChatSystemMessageControl)
        {
            try
            {
                this.chatSystemMessageControl = uC_ChatSystemMessageControl;
                if (mocmContextMenu != null)
                {
                    mocmContextMenu.Items.Clear();
                }

                mocmContextMenu = new ContextMenu();
                mocmContextMenu.Items.Add(GetMenuItem(" Delete Message", "", new RoutedEventHandlerDelegate(this.lmiSystem_Click)));
                this.chatSystemMessageControl.ContextMenu = mocmContextMenu;
                mocmContextMenu.PlacementTarget = this.chatSystemMessageControl;
                mocmContextMenu.IsOpen = true;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ContextMenu.GetMenuItem_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        //create receiver message context menu
        public void CreateContextMenu(UC_ChatReceiveMessageControl pchatReceiveMessageControl, bool Attachments = false)
        {
            try
            {
                this.chatReceiveMessageControl = pchatReceiveMessageControl;
                if (mocmContextMenu != null)
                {
                    mocmContextMenu.Items.Clear();
                }

                mocmContextMenu = new ContextMenu();

                // A received message with attachments gets no delete item, so its menu opens
                // empty.
                if (!Attachments)
                {
                    mocmContextMenu.Items.Add(GetMenuItem(" Delete Message", "", new RoutedEventHandlerDelegate(this.lmiReceiveSaveAs_Click)));
                }

                this.chatReceiveMessageControl.ContextMenu = mocmContextMenu;
                mocmContextMenu.PlacementTarget = this.chatReceiveMessageControl;
                mocmContextMenu.IsOpen = true;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ContextMenu.GetMenuItem_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        //system message menu click event
        private void lmiSystem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Acts on the system control stored by the most recent CreateContextMenu or
                // DeleteContextMenu call for system messages.
                this.chatSystemMessageControl.deleteMessage();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ContextMenu.GetMenuItem_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        //received message menu click event
        private void lmiReceiveSaveAs_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.chatReceiveMessageControl.deleteMessage();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ContextMenu.GetMenuItem_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        private void lmiSaveAsMenu_Click(object sender, RoutedEventArgs e)
        {
            try
            {
              this.chatSendMessageControl.deleteMessage();
            } catch(Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ContextMenu.GetMenuItem_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// The short overloads fill in an empty image path and a null name, then pass everything to
        /// the full builder.
        /// </summary>
        public MenuItem GetMenuItem(string pstrHeader, string pstrResourceName, RoutedEventHandlerDelegate poEventHandlerDelegate)
        {
            return GetMenuItem(pstrHeader, pstrResourceName, string.Empty, poEventHandlerDelegate);
        }
        public MenuItem GetMenuItem(string pstrHeader,string pstrResourceName,string pstrImagePath,RoutedEventHandlerDelegate poEventHandlerDelegate)
        {
            return GetMenuItem(pstrHeader, null, pstrResourceName, pstrImagePath, poEventHandlerDelegate);
        }
        public MenuItem GetMenuItem(string pstrHeader,string pstrName,string pstrResourceName,string pstrImagePath,RoutedEventHandlerDelegate poEventHandlerDelegate)
        {
            MenuItem loMenuItem = null;
            try
            {
                loMenuItem = new MenuItem();
                loMenuItem.Header = pstrHeader;
                if (pstrName != null)
                {
                    loMenuItem.Name = pstrName;
                }
                // The style is looked up through the stored sent-message control. Every call in
                // this class passes an empty resource name, so no lookup happens here. If one did
                // without a stored control, the throw would be caught and a partly built item
                // returned.
                if (pstrResourceName != string.Empty)
                {
                    loMenuItem.Style = (Style)this.chatSendMessageControl.FindResource(pstrResourceName);
                }
                if (poEventHandlerDelegate != null)
                {
                    loMenuItem.Click += new System.Windows.RoutedEventHandler(poEventHandlerDelegate);
                }
                // The icon is always set; without an image path it is an empty Image.
                System.Windows.Controls.Image loImage = new System.Windows.Controls.Image();
                if (pstrImagePath != string.Empty)
                {
                    loImage.Source = Helper.GetBitmapImage(pstrImagePath, System.UriKind.RelativeOrAbsolute);
                    loImage.Opacity = 0.8;
                }
                loMenuItem.Icon = loImage;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ContextMenu.GetMenuItem_" + ex.Message.ToString(), LoggingLevel.Error,null,true);
            }
            return loMenuItem;
        }

        /// <summary>
        /// Has the same signature as RoutedEventHandler, which lets GetMenuItem wrap it as the
        /// Click handler.
        /// </summary>
        public delegate void RoutedEventHandlerDelegate(object sender, RoutedEventArgs e);

        public void DeleteContextMenu(UC_ChatSendMessageControl uC_ChatSendMessageControl)
        {
            try
            {
                // Creates an empty menu when none exists, so the property writes below always have
                // an object. The menu is then closed and removed from the control.
                this.chatSendMessageControl = uC_ChatSendMessageControl;
                if (mocmContextMenu != null)
                {
                    mocmContextMenu.Items.Clear();
                }
                else
                {
                    mocmContextMenu = new ContextMenu();
                }

                mocmContextMenu.PlacementTarget = null;
                mocmContextMenu.IsOpen = false;
                uC_ChatSendMessageControl.ContextMenu = null;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ContextMenu.GetMenuItem_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }
        public void DeleteContextMenu(UC_ChatReceiveMessageControl uC_ChatSendMessageControl)
        {
            try
            {
                // The parameter carries a received-message control despite its name, and it
                // becomes the stored received control.
                this.chatReceiveMessageControl = uC_ChatSendMessageControl;
                if (mocmContextMenu != null)
                {
                    mocmContextMenu.Items.Clear();
                }
                else
                {
                    mocmContextMenu = new ContextMenu();
                }
                mocmContextMenu.PlacementTarget = null;
                mocmContextMenu.IsOpen = false;
                chatReceiveMessageControl.ContextMenu = null;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ContextMenu.GetMenuItem_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }
        internal void DeleteContextMenu(UC_ChatSystemMessageControl uC_ChatSystemMessageControl)
        {
            try
            {
                // Same teardown for system messages: the stored system control is replaced, and
                // its menu is closed and detached.
                this.chatSystemMessageControl = uC_ChatSystemMessageControl;
                if (mocmContextMenu != null)
                {
                    mocmContextMenu.Items.Clear();
                }
                else
                {
                    mocmContextMenu = new ContextMenu();
                }
                mocmContextMenu.PlacementTarget = null;
                mocmContextMenu.IsOpen = false;
                chatSystemMessageControl.ContextMenu = null;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ContextMenu.GetMenuItem_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }
    }
}
