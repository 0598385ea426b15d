using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The program's tab control.
    /// </summary>
    public class ExtendedTabControl : TabControl
    {
        /// <summary>
        /// Raised by the control's add-tab button.
        /// </summary>
        public event RoutedEventHandler AddNewTabClick;

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ExtendedTabItem();
        }

        protected void OnAddNewTabClick()
        {
            if (AddNewTabClick != null)
            {
                AddNewTabClick(this, new RoutedEventArgs());
            }
        }

    }
}
