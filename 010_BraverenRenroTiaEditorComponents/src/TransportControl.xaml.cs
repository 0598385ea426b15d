using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.MediaPlayer
{
    /// <summary>
    /// Transport buttons of the media player, shown and hidden by MediaPlayerControl.
    /// </summary>
    public partial class TransportControl : UserControl
    {
        public TransportControl()
        {
            InitializeComponent();
        }
    }
}
