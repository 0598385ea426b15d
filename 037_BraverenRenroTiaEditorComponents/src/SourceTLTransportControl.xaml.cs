/*
 * Code-behind for the XAML transport panel used by both the source and the timeline transport
 * views; it only loads its markup.
 */
using System.Windows.Controls;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Interaction logic for SourceTLTransportControl.xaml
    /// </summary>
    public partial class SourceTLTransportControl : UserControl
    {
        public SourceTLTransportControl()
        {
            InitializeComponent();
        }
    }
}
