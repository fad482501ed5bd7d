/*
 * Lets the user edit a custom status string in a popup and keeps the on-screen label, a shared
 * static status value and the main frame in step. Clicking the label opens the popup; when it
 * opens, the text box is filled from the stored status. Enter or the set button closes the popup,
 * and closing it commits the edit. Escape closes it through a flag that skips the commit. Typed
 * text is filtered to an allowed character set, and a remaining-character count is shown as the
 * user types.
 */
using SeldaTra;
using System;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using _Shapes = System.Windows.Shapes;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_CustomStatus.xaml
    /// </summary>
    public partial class UC_CustomStatus : UserControl
    {
        #region Private fields...

        MainFrame mobjMainFrameControl;
        /// <summary>
        /// Set by the Escape key and read once by popup_Closed, which clears it so the next close
        /// commits normally.
        /// </summary>
        bool escapeButtonPressed;

        #endregion

        #region public members..
        /// <summary>
        /// Read only in NewMethod, where both of its branches assign the label the same value.
        /// </summary>
        public bool Profile = false;
        #endregion

        #region Public properties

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
        #endregion



        #region Constructor

        public UC_CustomStatus()
        {
            InitializeComponent();

        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// LoggedInUserCustomStatus_MouseDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoggedInUserCustomStatus_MouseDown(object sender, MouseButtonEventArgs e)
        {
            popup.IsOpen = true;
            statusTxtbox.Focus();
            // Aims to put the caret after the existing text so typing appends to it.
            statusTxtbox.SelectionStart = statusTxtbox.Text.Length + 1;
            MoveCursor();
        }

        private void NewMethod(bool isSaveFlag)
        {

            // Both tests must hold: the text is blank and matches the stored status ignoring case.
            // For example, empty text with an empty stored status restores the placeholder and
            // skips the save.
            if (statusTxtbox.Text.Trim().Length == 0 && statusTxtbox.Text.ToUpper() == Constants.STR_CUSTOMSTATUS_TEXT.ToUpper())
            {
                LoggedInUserCustomStatus.Text = "\"Click to set your custom status\"";
                return;
            }
            // The label may carry surrounding quote characters, as the placeholder does; stripping
            // them lets the comparison below see only the status text.
            string strCustomSatus = LoggedInUserCustomStatus.Text.Trim('"');         //trim Double Quotes            
            // Commits only when the user changed the text. The main frame receives the trimmed
            // value, and the static copy is updated so popup_Opened can refill the box later.
            if (isSaveFlag && statusTxtbox.Text.ToString() != strCustomSatus)
            {
                LoggedInUserCustomStatus.Text = statusTxtbox.Text;
                MainFrameControl.SetCustomStatus(LoggedInUserCustomStatus.Text.Trim());
                Constants.STR_CUSTOMSTATUS_TEXT = LoggedInUserCustomStatus.Text.Trim();
            }

            // Whichever branch runs, the label ends up showing the stored status.
            if (!string.IsNullOrEmpty(Constants.STR_CUSTOMSTATUS_TEXT))
            {
                if (!Profile)
                {
                    LoggedInUserCustomStatus.Text = Constants.STR_CUSTOMSTATUS_TEXT;
                }
                else
                {
                    LoggedInUserCustomStatus.Text = Constants.STR_CUSTOMSTATUS_TEXT;
                }
            }
            else
            {
                LoggedInUserCustomStatus.Text = Constants.STR_CUSTOMSTATUS_TEXT;
            }
            // Clears keyboard focus after the commit.
            Keyboard.ClearFocus();
        }

        /// <summary>
        /// LoggedInUserCustomStatus_KeyUp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoggedInUserCustomStatus_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // The click handler only closes the popup; the save itself happens in
                // popup_Closed.
                popupbtnSetStatus_Click(null, null);
            }
            else if (e.Key == Key.Escape)
            {
                escapeButtonPressed = true;
                popup.IsOpen = false;
            }
        }

        /// <summary>
        /// Popup on load , initialize the copyed string in customstatus textbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void popup_Opened(object sender, EventArgs e)
        {
            // When the label still shows the placeholder, the box starts empty instead of showing
            // the prompt text.
            if(LoggedInUserCustomStatus.Text.Equals("\"Click to set your custom status\""))
            {
                statusTxtbox.Text = "";
            }
            else
            statusTxtbox.Text = Constants.STR_CUSTOMSTATUS_TEXT;
        }
        /// <summary>
        /// Popup Closed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void popup_Closed(object sender, EventArgs e)
        {
            if (!escapeButtonPressed)
            {
                // Any close that was not caused by Escape, such as Enter, the button or clicking
                // away, commits the text.
                NewMethod(true);

            }
            else
            {
                escapeButtonPressed = false;
            }
        }

        #endregion
        #region Method
        /// <summary>
        /// SetProfileSettings
        /// </summary>
        internal void SetProfileSettings()
        {
            // A zero minimum width lets the label shrink to its content.
            LoggedInUserCustomStatus.MinWidth = 0;
        }

        #endregion

        private void popupbtnSetStatus_Click(object sender, RoutedEventArgs e)
        {
            popup.IsOpen = false;


        }

        private void popupbtnSetStatus_MouseEnter(object sender, MouseEventArgs e)
        {
            popupbtnSetStatus.Foreground = Brushes.Black;
        }

        private void popupbtnSetStatus_MouseLeave(object sender, MouseEventArgs e)
        {
            popupbtnSetStatus.Foreground = Brushes.White;
        }

        private void statusTxtbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Matches any character outside ASCII letters, digits, space and the listed
            // punctuation, so accented letters, tabs and other symbols are removed.
            var regex = "[^0-9a-zA-Z ~`!@#$%^&*()+=|\\\\{}':;.,<>/?[\\]\"_-]";
            var tb = (TextBox)sender;
            var selection = tb.SelectionStart;

           

            // Assigning Text here raises TextChanged again; on that second pass nothing matches,
            // so the handler does not loop.
            tb.Text = Regex.Replace(tb.Text, regex, "");

            // Restores the caret position saved before filtering, because replacing Text moves the
            // caret.
            tb.SelectionStart = selection;

            // The label can be null when the event fires before the control tree is fully built.
            if (lblCharacterRemaining != null)
            {
                // For example, MaxLength 100 with 30 characters shows "70".
                lblCharacterRemaining.Content = (tb.MaxLength - tb.Text.Length).ToString();
            }
        }

        private void MoveCursor()
        {
            try
            {
                int nextXCoordinate, nextYCoordinate;
                // Reads the screen pointer position through Windows Forms because WPF does not set
                // it. For example, (400,300) becomes (450,350), 50 pixels right and down.
                System.Drawing.Point point = System.Windows.Forms.Cursor.Position;
                    nextXCoordinate = point.X + 50;
                    nextYCoordinate = System.Windows.Forms.Cursor.Position.Y + 50;
                System.Windows.Forms.Cursor.Position = new System.Drawing.Point(nextXCoordinate, nextYCoordinate);


            }
            catch (Exception ex)
            {
                
            }



        }
    }
}
