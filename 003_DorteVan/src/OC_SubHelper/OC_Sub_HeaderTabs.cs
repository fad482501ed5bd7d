/*
 * Adjusts an existing UC_HeaderTabs control: Init collapses five menu items and gives two others
 * the SimpleTopMenuItem style.
 */
using System.Windows;

namespace DorteVan.OC_SubHelper
{
    public class OC_Sub_HeaderTabs
    {
        UC_HeaderTabs uC_HeaderTabs;
        public OC_Sub_HeaderTabs(UC_HeaderTabs uC_HeaderTabs)
        {
            this.uC_HeaderTabs = uC_HeaderTabs;
        }

        public void Init()
        {
            uC_HeaderTabs.mnuUpdateFollowers.Visibility = Visibility.Collapsed;
            uC_HeaderTabs.mnuUpdateTeam.Visibility = Visibility.Collapsed;
            uC_HeaderTabs.mnuPrivateMessage.Visibility = Visibility.Collapsed;
            uC_HeaderTabs.mnuLevelProgress.Visibility = Visibility.Collapsed;
            uC_HeaderTabs.mnuHome.Visibility = Visibility.Collapsed;

            // FindResource searches up from uC_HeaderTabs and throws if no resource with this key
            // can be found.
            uC_HeaderTabs.mnuConversation.Style = (Style)uC_HeaderTabs.FindResource("SimpleTopMenuItem");
            uC_HeaderTabs.mnuMyProfile.Style = (Style)uC_HeaderTabs.FindResource("SimpleTopMenuItem");
        }
    }
}
