using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A text box with an information text, which its style shows while the box is empty.
    /// </summary>
    public class BraverenInfoTextBox : TextBox
    {
        public static readonly DependencyProperty InfoTextProperty = DependencyProperty.Register(
            "InfoText", typeof(string), typeof(BraverenInfoTextBox), new PropertyMetadata(null));

        public string InfoText
        {
            get { return (string)GetValue(InfoTextProperty); }
            set { SetValue(InfoTextProperty, value); }
        }
    }
}
