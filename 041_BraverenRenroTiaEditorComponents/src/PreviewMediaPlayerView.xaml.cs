/*
 * Code-behind for the preview player control; PreviewMediaPlayerView fills its PlayerHolder.
 */
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// Interaction logic for PreviewMediaPlayer.xaml
    /// </summary>
    public partial class PreviewMediaPlayerControl : UserControl
    {
    	public PreviewMediaPlayerControl()
    	{
            InitializeComponent();
    	}
    }
}
