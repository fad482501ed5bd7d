namespace FenroDorCommons.Interfaces
{
    /// <summary>
    /// A view model of a window; CloseTrigger is set when the window is to close.
    /// </summary>
    public interface IUserWindow
    {
        bool CloseTrigger { get; }
    }
}
