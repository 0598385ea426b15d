/*
 * Shows or collapses its single child as the IsHidden dependency property changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A decorator that hides its child while IsHidden is set.
    /// </summary>
    public class HideDecorator : Decorator
    {
        public static readonly DependencyProperty IsHiddenProperty = DependencyProperty.Register(
            "IsHidden", typeof(bool), typeof(HideDecorator), new PropertyMetadata(false, OnIsHiddenChanged));

        public bool IsHidden
        {
            get { return (bool)GetValue(IsHiddenProperty); }
            set { SetValue(IsHiddenProperty, value); }
        }

        private static void OnIsHiddenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HideDecorator decorator = (HideDecorator)d;
            // Without a child the change does nothing.
            if (decorator.Child != null)
            {
                // The child is set to Collapsed, not Hidden, so a hidden child takes no layout
                // space. Clearing IsHidden sets Visible, replacing whatever Visibility the child
                // had before.
                decorator.Child.Visibility = (bool)e.NewValue ? Visibility.Collapsed : Visibility.Visible;
            }
        }
    }
}
