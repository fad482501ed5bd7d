// Stand-in for the Office host's shared library (office.dll, Microsoft.Office.Core), holding only the
// members the add-in calls: the ribbon the host hands to the add-in, the accessibility object the host's
// windows expose, and the tri-state value.
namespace Microsoft.Office.Core
{
    public enum MsoTriState { msoTrue = -1, msoTriStateMixed = -2 }

    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string ControlID);
    }

    public interface IAccessible
    {
        int accChildCount { get; }
        string this[object varChild] { get; }
        object get_accRole(object varChild = null);
        object get_accState(object varChild = null);
        void accDoDefaultAction(object varChild);
    }
}
