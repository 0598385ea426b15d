/*
 * A TabItem with two dependency properties, a Caption string that defaults to null and an
 * IsClosable flag that defaults to false, so both can be set from styles and bindings.
 */
using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A tab of a settings panel.
    /// </summary>
    public class SettingsTab : TabItem
    {
        /// <summary>
        /// Bindings and styles set the value without going through the CLR wrapper, so code added
        /// to the setter would not run for them.
        /// </summary>
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register(
            "Caption", typeof(string), typeof(SettingsTab), new PropertyMetadata(null));

        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        public static readonly DependencyProperty IsClosableProperty = DependencyProperty.Register(
            "IsClosable", typeof(bool), typeof(SettingsTab), new PropertyMetadata(false));

        public bool IsClosable
        {
            get { return (bool)GetValue(IsClosableProperty); }
            set { SetValue(IsClosableProperty, value); }
        }
    }
}
