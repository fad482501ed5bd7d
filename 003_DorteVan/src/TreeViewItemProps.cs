/*
 * Declares three attached true/false flags, IsLoading, IsLoaded and IsCanceled, each defaulting to
 * false, that can be put on any DependencyObject. Only setters are defined here, so code that
 * reads a flag calls GetValue with the matching public property field.
 */
using System.Windows;

namespace DorteVan
{
    /// <summary>
    /// Loading state of a folder node in the sync setup tree, kept on its TreeViewItem.
    /// </summary>
    public static class TreeViewItemProps
    {
        /// <summary>
        /// Registered as attached properties owned by this static class, so they can be put on
        /// TreeViewItems or any other element without subclassing; an element never set reads back
        /// the false default.
        /// </summary>
        public static readonly DependencyProperty IsLoadingProperty = DependencyProperty.RegisterAttached("IsLoading", typeof(bool), typeof(TreeViewItemProps), new PropertyMetadata(false));
        public static readonly DependencyProperty IsLoadedProperty = DependencyProperty.RegisterAttached("IsLoaded", typeof(bool), typeof(TreeViewItemProps), new PropertyMetadata(false));
        public static readonly DependencyProperty IsCanceledProperty = DependencyProperty.RegisterAttached("IsCanceled", typeof(bool), typeof(TreeViewItemProps), new PropertyMetadata(false));

        /// <summary>
        /// SetValue stores a local value on the given item, which overrides the false default until
        /// it is set again or cleared.
        /// </summary>
        public static void SetIsLoading(DependencyObject pobjItem, bool pblnValue)
        {
            pobjItem.SetValue(IsLoadingProperty, pblnValue);
        }

        public static void SetIsLoaded(DependencyObject pobjItem, bool pblnValue)
        {
            pobjItem.SetValue(IsLoadedProperty, pblnValue);
        }

        public static void SetIsCanceled(DependencyObject pobjItem, bool pblnValue)
        {
            pobjItem.SetValue(IsCanceledProperty, pblnValue);
        }
    }
}
