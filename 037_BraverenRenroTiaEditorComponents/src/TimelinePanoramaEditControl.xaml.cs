using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class TimelinePanoramaEditControl : UserControl
    {
        public TimelinePanoramaEditControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Marking the click handled stops it bubbling to the containing tab and accordion.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }
    }
}
