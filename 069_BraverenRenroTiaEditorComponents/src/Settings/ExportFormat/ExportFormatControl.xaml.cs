/*
 * Keeps the extension combo box's selected value in step with its selected index by looking the
 * index up in the Extensions list of the ExportFormatView that serves as DataContext.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.ExportFormat
{
    /// <summary>
    /// Interaction logic for ExportFormatControl.xaml
    /// </summary>
    public  partial class ExportFormatControl : UserControl
    {
        public static int count = 0;
        public ExportFormatControl()
        {
            InitializeComponent();
        }

        private void extentionCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combox = sender as ComboBox;
            if (combox != null)
            {
                ExportFormatView view = this.DataContext as ExportFormatView;
                if (view != null)
                {
                    // SelectedIndex is -1 when nothing is selected, and the upper check stops a
                    // lookup past the end of Extensions.
                    if (combox.SelectedIndex >= 0 && combox.SelectedIndex < view.Extensions.Count)
                    {
                        combox.SelectedValue = view.Extensions[combox.SelectedIndex];
                    }
                }
            }
        }
    }
}
