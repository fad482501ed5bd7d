// Stand-in for the Office host's shared library (office.dll, Microsoft.Office.Core), holding only the
// members the add-in calls: the ribbon the host hands to the add-in, the add-in's side of the ribbon
// (its markup and the control a callback is called for), the accessibility object the host's windows
// expose, and the tri-state value.
namespace Microsoft.Office.Core
{
    public enum MsoTriState { msoTrue = -1, msoTriStateMixed = -2 }

    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string ControlID);
    }

    /// <summary>What an add-in gives the host for its ribbon: the ribbon's markup.</summary>
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    /// <summary>The control of the add-in's ribbon a callback is called for.</summary>
    public interface IRibbonControl
    {
        string Id { get; }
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
