/*
 * Code-behind for a settings control shown inside a dialog window; its Cancel and Apply handlers
 * end that dialog with a false or true result.
 */
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.Export.Controls
{
    /// <summary>
    /// Interaction logic for AdvancedSettingsControl.xaml
    /// </summary>
    public partial class AdvancedSettingsControl : UserControl
    {
        public AdvancedSettingsControl()
        {
            InitializeComponent();
        }

        private void Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // GetWindow finds the window that hosts this control, and setting DialogResult on a
            // window opened with ShowDialog closes it and makes ShowDialog return this value.
            System.Windows.Window.GetWindow(this).DialogResult = false;
        }

        private void Apply_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Window.GetWindow(this).DialogResult = true;
        }
    }
}
