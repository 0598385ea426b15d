/*
 * Code-behind for the audio controls; the constructor only loads the XAML content.
 */
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// Interaction logic for PreviewMediaPlayerAudioControls.xaml
    /// </summary>
    public partial class PreviewMediaPlayerAudioControls : UserControl
    {
        public PreviewMediaPlayerAudioControls()
        {
            InitializeComponent();
        }
    }
}
