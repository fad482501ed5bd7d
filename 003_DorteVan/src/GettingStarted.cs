namespace DorteVan
{
    /// <summary>
    /// First sign-in from the Office Chat login: the server asks for a new password, so the
    /// change-password dialog is shown; after the change MainFrame_ChangePswd signs in again.
    /// </summary>
    public class GettingStarted : ChangePasswordWindow
    {
        public GettingStarted(OC_Login login, string strpush_url, string secondaryPushUrl) : base(false)
        {
            MainFrameControl = login.oC_UC_Login.uC_LoginScreen.MainFrameControl;
            Owner = MainFrameControl.mainApplicationWindowObject;
            MainFrame.ChangePasswordWindowObj = this;
            Closed += (s, e) => MainFrame.ChangePasswordWindowObj = null;
        }
    }
}
