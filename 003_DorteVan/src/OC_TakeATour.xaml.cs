/*
 * Shows a tour window that cycles five preview images. Every six seconds it fades one image in,
 * fades the others out and fills the matching ellipse, and it also takes an email address to pass
 * to the main window's sign-up screen. The field previewNo is the shared position: the timer tick
 * and the ellipse clicks set it, and ShowPreview and ChangeEllipseColor both follow it. The static
 * Instance creates the window on demand, and the Closed handler clears it so the next access
 * builds a new window. MainControl must be set by the caller, or sign-up and login do nothing.
 */
using SeldaTra;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Forms;
using System.Windows.Threading;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for OC_TakeATour.xaml
    /// </summary>
    public partial class OC_TakeATour : Window
    {
        /// <summary>
        /// Created by InitializedTimer and set to null when the window unloads.
        /// </summary>
        DispatcherTimer timerImageChange;
        /// <summary>
        /// Runs from 1 to totalPreviews. The value 1 shows imgFirst and highlights ellipse1.
        /// </summary>
        private int previewNo = 1;
        private static OC_TakeATour instance;
        /// <summary>
        /// The switches in ShowPreview and ChangeEllipseColor only handle 1 to 5, so a larger count
        /// would give ticks that change nothing on screen.
        /// </summary>
        private int totalPreviews = 5;
        /// <summary>
        /// Not assigned in this file. While it is null, ShowSignUpScreen and ShowLoginScreen skip
        /// their work, and Window_Closing logs the resulting exception.
        /// </summary>
        private MainWindow SMControl;
        public MainWindow MainControl
        {
            get { return SMControl; }
            set { SMControl = value; }
        }
        /// <summary>
        /// Has no locking, so it relies on being called from the UI thread, where a WPF window has
        /// to be created anyway.
        /// </summary>
        public static OC_TakeATour Instance
        {
            get 
            {
                if (instance == null)
                {
                    instance = new OC_TakeATour();
                }
                return OC_TakeATour.instance;
            }
        }

        public OC_TakeATour()
        {
            InitializeComponent();

            // Fades images two to five out at start-up so that only imgFirst is visible, which
            // matches previewNo 1.
            Storyboard myStoryboard1 = (Storyboard)this.Resources["FadeOutFast"];
            Storyboard storyBoardImageChange1 = myStoryboard1.Clone();
            storyBoardImageChange1.Begin(this.imgSecond);
            storyBoardImageChange1.Begin(this.imgThird);
            storyBoardImageChange1.Begin(this.imgFour);
            storyBoardImageChange1.Begin(this.imgFive);

            InitializedTimer();

            // A closed WPF window can't be shown again, so the handler drops the cached instance.
            this.Closed += OC_TakeATour_Closed;

            txtEmail.Focus();

            // Leaves no text selected in the email box after it takes focus.
            this.txtEmail.SelectionLength = 0;

            ChangeEllipseColor();

            // The flag is cleared and saved as soon as the window is built, before any preview has
            // been seen.
            SeldaTra.DocUserConfig.document.showTour = false;
            DocUserConfig.SaveUserDocumentConfig();
        }

        /// <summary>
        /// Fills the ellipse for previewNo with the highlight brush and the other four with gray.
        /// Any value outside 1 to 5 leaves all fills unchanged.
        /// </summary>
        private void ChangeEllipseColor()
        {
            switch (previewNo)
            {
                case 1:

                    ellipse1.Fill = new SolidColorBrush(SeldaTra.Helper.returnBrushColor("#FF2F0072"));//purple
                    ellipse2.Fill = Brushes.Gray;
                    ellipse3.Fill = Brushes.Gray;
                    ellipse4.Fill = Brushes.Gray;
                    ellipse5.Fill = Brushes.Gray;
                    break;
                case 2:

                    ellipse2.Fill = new SolidColorBrush(SeldaTra.Helper.returnBrushColor("#FF2F0072"));//purple
                    ellipse1.Fill = Brushes.Gray;
                    ellipse3.Fill = Brushes.Gray;
                    ellipse4.Fill = Brushes.Gray;
                    ellipse5.Fill = Brushes.Gray;
                    break;
                case 3:

                    ellipse3.Fill = new SolidColorBrush(SeldaTra.Helper.returnBrushColor("#FF2F0072"));//purple
                    ellipse2.Fill = Brushes.Gray;
                    ellipse1.Fill = Brushes.Gray;
                    ellipse4.Fill = Brushes.Gray;
                    ellipse5.Fill = Brushes.Gray;
                    break;
                case 4:

                    ellipse4.Fill = new SolidColorBrush(SeldaTra.Helper.returnBrushColor("#FF2F0072"));//purple
                    ellipse5.Fill = Brushes.Gray;
                    ellipse2.Fill = Brushes.Gray;
                    ellipse3.Fill = Brushes.Gray;
                    ellipse1.Fill = Brushes.Gray;
                    break;
                case 5:

                    ellipse5.Fill = new SolidColorBrush(SeldaTra.Helper.returnBrushColor("#FF2F0072"));//purple
                    ellipse4.Fill = Brushes.Gray;
                    ellipse2.Fill = Brushes.Gray;
                    ellipse3.Fill = Brushes.Gray;
                    ellipse1.Fill = Brushes.Gray;
                    break;

            }
        }

        void OC_TakeATour_Closed(object sender, EventArgs e)
        {
            // The next read of Instance then constructs a fresh window.
            instance = null;
        }

        /// <summary>
        /// Replaces any existing timer. The old one is stopped and its handler removed so it can't
        /// keep advancing previewNo alongside the new one. Because an ellipse click calls this too,
        /// a manual choice gets a full six seconds before the next change.
        /// </summary>
        private void InitializedTimer()
        {
            if (timerImageChange != null)
            {
                timerImageChange.Stop();
                timerImageChange.Tick -= timerImageChange_Tick;
                timerImageChange = null;
            }

            timerImageChange = new DispatcherTimer();
            timerImageChange.Interval = new TimeSpan(0, 0, 6);
            timerImageChange.Tick += timerImageChange_Tick;
            timerImageChange.IsEnabled = true;
        }

        /// <summary>
        /// Advances and wraps around. For example, previewNo 4 becomes 5, and 5 becomes 1.
        /// </summary>
        void timerImageChange_Tick(object sender, EventArgs e)
        {
            if (this.previewNo < this.totalPreviews)
                this.previewNo++;
            else
                this.previewNo = 1;

            ShowPreview();
        }

        /// <summary>
        /// Fades out the four other images with a clone of FadeOut and fades in the current one
        /// with the shared FadeIn resource, then updates the ellipses. For example, with previewNo
        /// 3, imgFour, imgFirst, imgSecond and imgFive fade out while imgThird fades in.
        /// </summary>
        private void ShowPreview()
        {
            switch (previewNo)
            {
                case 1:
                    Storyboard storyBoardFadeOut = (Storyboard)this.Resources["FadeOut"];
                    Storyboard storyBoardImageChange = storyBoardFadeOut.Clone();
                    storyBoardImageChange.Begin(this.imgSecond);
                    storyBoardImageChange.Begin(this.imgThird);
                    storyBoardImageChange.Begin(this.imgFour);
                    storyBoardImageChange.Begin(this.imgFive);

                    Storyboard storyBoardFadeIn = (Storyboard)this.Resources["FadeIn"];
                    storyBoardFadeIn.Begin(this.imgFirst);
                    break;
                case 2:
                    Storyboard storyBoardFadeOut2 = (Storyboard)this.Resources["FadeOut"];
                    Storyboard storyBoardImageChange2 = storyBoardFadeOut2.Clone();
                    storyBoardImageChange2.Begin(this.imgFirst);
                    storyBoardImageChange2.Begin(this.imgThird);
                    storyBoardImageChange2.Begin(this.imgFour);
                    storyBoardImageChange2.Begin(this.imgFive);

                    Storyboard storyBoardFadeIn2 = (Storyboard)this.Resources["FadeIn"];
                    storyBoardFadeIn2.Begin(this.imgSecond);

                    break;
                case 3:

                    Storyboard storyBoardFadeOut3 = (Storyboard)this.Resources["FadeOut"];
                    Storyboard storyBoardImageChange3 = storyBoardFadeOut3.Clone();
                    storyBoardImageChange3.Begin(this.imgFour);
                    storyBoardImageChange3.Begin(this.imgFirst);
                    storyBoardImageChange3.Begin(this.imgSecond);
                    storyBoardImageChange3.Begin(this.imgFive);

                    Storyboard storyBoardFadeIn3 = (Storyboard)this.Resources["FadeIn"];
                    storyBoardFadeIn3.Begin(this.imgThird);

                    break;
                case 4:
                    Storyboard storyBoardFadeOut4 = (Storyboard)this.Resources["FadeOut"];
                    Storyboard storyBoardImageChange4 = storyBoardFadeOut4.Clone();
                    storyBoardImageChange4.Begin(this.imgThird);
                    storyBoardImageChange4.Begin(this.imgFirst);
                    storyBoardImageChange4.Begin(this.imgSecond);
                    storyBoardImageChange4.Begin(this.imgFive);

                    Storyboard storyBoardFadeIn4 = (Storyboard)this.Resources["FadeIn"];
                    storyBoardFadeIn4.Begin(this.imgFour);
                    break;
                case 5:

                    Storyboard storyBoardFadeOut5 = (Storyboard)this.Resources["FadeOut"];
                    Storyboard storyBoardImageChange5 = storyBoardFadeOut5.Clone();
                    storyBoardImageChange5.Begin(this.imgThird);
                    storyBoardImageChange5.Begin(this.imgFirst);
                    storyBoardImageChange5.Begin(this.imgSecond);
                    storyBoardImageChange5.Begin(this.imgFour);

                    Storyboard storyBoardFadeIn5 = (Storyboard)this.Resources["FadeIn"];
                    storyBoardFadeIn5.Begin(this.imgFive);

                    break;
            }

            ChangeEllipseColor();
        }

        /// <summary>
        /// Sets the field to null so that a later InitializedTimer call starts from a clean state.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            this.timerImageChange.IsEnabled = false;
            this.timerImageChange.Stop();
            this.timerImageChange = null;
        }

        /// <summary>
        /// Requires non-empty text whose foreground is not gray. Gray marks text the user hasn't
        /// edited yet, which txtEmail_KeyDown clears. Errors are logged rather than shown.
        /// </summary>
        private void GoToSignUp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The trimmed value is written back, so the sign-up screen receives it without
                // surrounding spaces.
                txtEmail.Text = txtEmail.Text.Trim();

                if (txtEmail.Text.Length > 0 && txtEmail.Foreground!=Brushes.Gray)
                {
                    // The whole text must match. The classes list only lowercase letters, and the
                    // ignore-case option lets capitals match them as well.
                    if (System.Text.RegularExpressions.Regex.IsMatch(txtEmail.Text, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                    {
                        ShowSignUpScreen();
                    }
                    else
                    {
                        SeldaTra.ConnectorHelper.ShowMessage("Please enter your valid Email ID.", "Office Chat", "OK", "Error", this);
                    }
                }
                else
                {
                    SeldaTra.ConnectorHelper.ShowMessage("Please enter your Email ID.", "Office Chat", "OK", "Error", this);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("GoToSignUp_Click" + ex.Message, SeldaTra.LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Closes the tour first, which raises Closing (calling mnuOpen_Click_1) and then Closed
        /// (clearing the instance). The email is still read from txtEmail after that. If any link
        /// in the MainControl chain is null, nothing happens and the tour stays open.
        /// </summary>
        private void ShowSignUpScreen()
        {
            try
            {
                if (MainControl != null && MainControl.MainFrameControl != null && MainControl.MainFrameControl.loginUserControl != null && MainControl.MainFrameControl.loginUserControl.oC_UC_Login != null)
                {
                    this.Close();
                    MainControl.MainFrameControl.loginUserControl.oC_UC_Login.ShowSignUpWithEmail(this.txtEmail.Text);

                    // Restores and activates the main window so the sign-up screen is shown to the
                    // user.
                    MainControl.WindowState = WindowState.Normal;
                    MainControl.Activate();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ShowSignUpScreen" + ex.Message, SeldaTra.LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Enter anywhere in the window runs the same validation as the button. The null arguments
        /// are harmless because GoToSignUp_Click doesn't read them.
        /// </summary>
        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    GoToSignUp_Click(null, null);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Window_KeyDown" + ex.Message, SeldaTra.LoggingLevel.Error);
            }
        }

        private void Login_Click(object sender, RoutedEventArgs e)
        {
            ShowLoginScreen();
        }

        /// <summary>
        /// Uses the same null chain as ShowSignUpScreen, but leaves the main window's state as it
        /// is.
        /// </summary>
        private void ShowLoginScreen()
        {
            try
            {
                if (MainControl != null && MainControl.MainFrameControl != null && MainControl.MainFrameControl.loginUserControl != null && MainControl.MainFrameControl.loginUserControl.oC_UC_Login != null)
                {
                    this.Close();
                        MainControl.MainFrameControl.loginUserControl.oC_UC_Login.ShowLogin();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ShowLoginScreen" + ex.Message, SeldaTra.LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Runs for every close, including those started by sign-up and login. An exception here,
        /// such as from a null MainControl, is logged and doesn't cancel the close.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                MainControl.mnuOpen_Click_1(null, null);
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Tour Window_Closing" + ex.Message, SeldaTra.LoggingLevel.Error);
            }
        }

        /// <summary>
        /// The first key press on gray text empties the box and turns the text black, after which
        /// GoToSignUp_Click accepts the input.
        /// </summary>
        private void txtEmail_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (txtEmail.Foreground == Brushes.Gray)
            {
                this.txtEmail.Text = "";
                this.txtEmail.Foreground = Brushes.Black;
            }
        }

        /// <summary>
        /// Chooses the preview from the ellipse's Name. An unknown name keeps the current previewNo
        /// but still restarts the timer and shows that preview again.
        /// </summary>
        private void ellipse1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Ellipse ellipseSelected = sender as Ellipse;

            if (ellipseSelected != null)
            {
                switch (ellipseSelected.Name)
                {
                    case "ellipse1":
                        previewNo = 1;
                        break;
                    case "ellipse2":
                        previewNo = 2;
                        break;
                    case "ellipse3":
                        previewNo = 3;
                        break;
                    case "ellipse4":
                        previewNo = 4;
                        break;
                    case "ellipse5":
                        previewNo = 5;
                        break;
                }
                InitializedTimer();
                ShowPreview();
            }
        }

        /// <summary>
        /// A left click clears the gray text just as a key press does. The handler ignores its
        /// arguments, so nulls are passed.
        /// </summary>
        private void txtEmail_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            txtEmail_KeyDown(null, null);
        }

        /// <summary>
        /// A right click clears the gray text in the same way.
        /// </summary>
        private void txtEmail_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            txtEmail_KeyDown(null, null);
        }
    }
}
