using System.Windows;

namespace DorteVan.WPFWindow
{
    /// <summary>
    /// The premium features window as MainFrame opens it.
    /// </summary>
    public interface IPremiumFeatures
    {
        Window Owner { get; set; }
        bool IsActive { get; }
        bool Activate();
        void Show();
        void SetSelectedTab(string selectedTab);
    }
}
