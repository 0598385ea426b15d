using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A combo box entry that can be marked as the default choice, for its template to show.
    /// </summary>
    public class DescriptionComboBoxItem : ComboBoxItem
    {
        public static readonly DependencyProperty IsDefaultProperty =
            DependencyProperty.Register("IsDefault", typeof(bool), typeof(DescriptionComboBoxItem), new PropertyMetadata(false));

        public bool IsDefault
        {
            get { return (bool)GetValue(IsDefaultProperty); }
            set { SetValue(IsDefaultProperty, value); }
        }
    }
}
